/*
 * Tests a settings wrapper and a generic deck. The wrapper must keep a stored value when the host
 * is pointed back at the same data directory, and must turn away an empty key on both write and
 * read. The deck must hand out cards in the order they were added and raise its events so that a
 * handler can refill it in the middle of a draw.
 */
using System.Collections.Generic;
using FENVIBEX.Common;
using Xunit;

public class BasicsTests
{
	[Fact]
	public void PlayerPrefsWrapperKeepsValuesAcrossAReloadAndRefusesEmptyKeys()
	{
		string dir = Fresh.Engine();
		Assert.True(FENVIBEXPlayerPrefs.SetString("PREF_LANGUAGE", "fr"));
		Assert.False(FENVIBEXPlayerPrefs.SetInt("", 3));
		UnityEngine.Host.SetDataPath(dir);
		Assert.Equal("fr", FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", "en"));
		// An empty key gives null here, not the "en" default.
		Assert.Null(FENVIBEXPlayerPrefs.GetString("", "en"));
	}

	[Fact]
	public void DeckDrawsFromTheTopAndLetsAnEmptyListenerRefill()
	{
		Fresh.Engine();
		var deck = new DeckGeneric<int>();
		deck.AddCards(new[] { 1, 2 });
		int emptied = 0;
		// BecameEmpty fires when the last card is drawn. Empty fires on a draw from a deck that is
		// already empty, and this handler adds 9 in time for that same draw to return it.
		deck.BecameEmpty += () => emptied++;
		deck.Empty += () => deck.AddCard(9);
		Assert.Equal(1, deck.DrawCard());
		Assert.Equal(2, deck.DrawCard());
		Assert.Equal(1, emptied);
		Assert.Equal(9, deck.DrawCard());
	}
}
