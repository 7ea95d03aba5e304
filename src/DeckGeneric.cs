/*
 * Generic ordered card pile backed by a list, with index 0 as the top. Draw and peek first raise
 * Empty when the pile has no cards, so a listener can refill it before the read. BecameEmpty fires
 * when a removal leaves the pile empty. Both events start as no-op delegates, so invoking them
 * never needs a null check.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class DeckGeneric<T> {

	public delegate void DeckEventHandler();
	
	public event DeckEventHandler BecameEmpty = delegate {} ;
	public event DeckEventHandler Empty = delegate {} ;

	protected List<T> cards = new List<T>();

	public void AddCard( T toAdd ){
		cards.Add( toAdd );
	}

	public void AddCards( IEnumerable<T> cardsToAdd ){
		cards.AddRange( cardsToAdd );
	}

	public List<T> GetAllCards(){
		// Returns a copy, so callers can change the list without touching the deck.
		return new List<T>(cards);
	}

	public void AddCardAtIndex( int insertIndex, T toAdd ){
		// Out-of-range indexes are clamped: with 3 cards, 7 inserts at 3 (the bottom) and -2
		// inserts at 0 (the top).
		if( insertIndex > cards.Count ){
			insertIndex = cards.Count;
		}else if( insertIndex < 0 ){
			insertIndex = 0;
		}
		cards.Insert( insertIndex, toAdd );
	}

	public void RemoveCard( T toRemove ){
		cards.Remove( toRemove );
		if (cards.Count <= 0) {
			BecameEmpty.Invoke();
		}
	}

	public void RemoveAll(){
		cards.Clear();
	}

	public bool Contains( T card ){
		return cards.Contains( card );
	}

	public void Shuffle(){
		List<T> shuffledDeck = new List<T>();
	
		foreach( T card in cards ){
			// Random.Range with ints excludes its max, so each card lands in one of Count+1 slots,
			// anywhere from top to bottom.
			shuffledDeck.Insert( UnityEngine.Random.Range( 0, shuffledDeck.Count + 1 ), card );
		}
		cards = shuffledDeck;
	}

	public T DrawCard(){
		//if the deck is empty, then we need to do something
		if ( cards.Count <= 0 ) Empty.Invoke();
		
		//if the deck is STILL empty, return nothing
		if ( cards.Count <= 0 ) return default(T);

		T drawnCard = cards[ 0 ];
		cards.Remove( drawnCard );

		//if the deck is empty after drawing, then also notify
		if ( cards.Count <= 0 ) BecameEmpty.Invoke();

		return drawnCard;
	}

    public int Count()
    {
        return cards.Count;
    }

	public T PeekNextCard( int skipQty ){
		if( cards.Count <= 0 ) Empty.Invoke();
		if ( cards.Count <= 0 ) return default(T); //card did not exist

		if( skipQty >= cards.Count ) return default(T); //this card did not exist

		return cards[skipQty];
	}

	public void RemoveEventListeners(  ){
		Empty = delegate {};
		BecameEmpty = delegate {};
	}
	
	public void AddCardRandomlyInDeck( T toAdd ){
		cards.Insert( UnityEngine.Random.Range( 0, cards.Count + 1 ), toAdd );
	}

	public override string ToString ()
	{
		if (cards == null) return null;

		var cardSB = new StringBuilder();

		foreach (var card in cards)
		{
			cardSB.AppendLine(card.ToString());
		}
		return cardSB.ToString();
	}

	protected void FireEmptyEvent()
	{
		Empty.Invoke();
	}

	protected void FireBecameEmptyEvent()
	{
		BecameEmpty.Invoke();
	}
}
