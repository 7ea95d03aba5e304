/*
 * Pairs a draw pile with a discard pile and recycles discards automatically. The draw pile raises
 * Empty when DrawCard or a peek finds it empty, and the handler then moves every discard into it
 * and shuffles. So a draw with 0 draw cards and 3 discards returns one card and leaves 2 to draw.
 */
using System.Collections.Generic;

public class DiscardDeckGeneric<T> {

	private DeckGeneric<T> drawCards = new DeckGeneric<T>();
	private DeckGeneric<T> discardCards = new DeckGeneric<T>();

	public DiscardDeckGeneric(IEnumerable<T> startingDeck)
	{
		// Removing before adding keeps the handler subscribed exactly once.
		drawCards.Empty -= HandleDrawDeckEmpty;
		drawCards.Empty += HandleDrawDeckEmpty;

		if (startingDeck != null){
			drawCards.AddCards( startingDeck );
            drawCards.Shuffle();
		}
	}

	/// <summary>
	/// Unlike the single-list constructor, this keeps the given draw order and does not shuffle.
	/// </summary>
	public DiscardDeckGeneric(IEnumerable<T> drawDeck, IEnumerable<T> discardDeck )
	{
		drawCards.Empty -= HandleDrawDeckEmpty;
		drawCards.Empty += HandleDrawDeckEmpty;

		if (drawDeck != null)
		{
			drawCards.AddCards(drawDeck);
		}
		if (discardDeck != null)
		{
			discardCards.AddCards(discardDeck);
		}
	}

	public void AddDrawCards(IEnumerable<T> cardsToAdd )
    {
		if(cardsToAdd != null) drawCards.AddCards( cardsToAdd );
	}

	public void AddDiscardCards(IEnumerable<T> cardsToAdd ){
		if(cardsToAdd != null) discardCards.AddCards( cardsToAdd );
	}

	public T DrawCard(){
		return drawCards.DrawCard();
	}

	public List<T> GetDiscardCards(){
		return new List<T>( discardCards.GetAllCards() );
	}

	public List<T> GetDrawCards(){
		return new List<T>( drawCards.GetAllCards() );
	}

	public T GetDiscardCardAtIndex(int index)
	{
		return discardCards.PeekNextCard(index);
	}

	public T GetDrawCardAtIndex(int index)
	{
		return drawCards.PeekNextCard(index);
	}

	public int GetDiscardCount(){
		return discardCards.Count();
	}

	public int GetDrawCount()
	{
		return drawCards.Count();
	}

	public void ShuffleDraw(){
		drawCards.Shuffle();
	}

	public void DiscardCard( T toDiscard ){
		discardCards.AddCard( toDiscard );
	}

	public void ClearDeck(){
		drawCards.RemoveAll();
		discardCards.RemoveAll();
	}

	public void MoveCardFromDiscardToDraw( T toMove, int newIndex ){
		if( !discardCards.Contains( toMove ) ) return;
		discardCards.RemoveCard( toMove );
		// AddCardAtIndex clamps newIndex, so an oversized index puts the card at the bottom.
		drawCards.AddCardAtIndex( newIndex, toMove );
	}

	public void MoveCardFromDrawToDiscard( T toMove, int newIndex ){
		if( !drawCards.Contains( toMove ) ) return;
		drawCards.RemoveCard( toMove );
		discardCards.AddCardAtIndex( newIndex, toMove );
	}

	private void HandleDrawDeckEmpty(){
		drawCards.AddCards( discardCards.GetAllCards() );
		// Clearing after the copy means each card ends up in only one pile.
		discardCards.RemoveAll();
		drawCards.Shuffle();
	}

	
}
