/*
 * A list-backed deck whose index 0 is the top card, so DrawCard and PeekNextCard read from the
 * front. Empty fires when drawing or peeking finds no cards, and a listener may refill the deck
 * before the count is checked again. BecameEmpty fires when a removal leaves no cards.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using System;
using System.Text;
using Random = UnityEngine.Random;

public class DeckGeneric<T>
{
	public delegate void DeckEventHandler();

	protected List<T> cards = new List<T>();
    /// <summary>
    /// Starting with a no-op delegate lets the events be invoked without a null check.
    /// </summary>
    public event DeckEventHandler BecameEmpty = delegate { };
    public event DeckEventHandler Empty = delegate { };

	public void AddCard( T toAdd )
	{
		cards.Add( toAdd );
	}

	public void AddCards( IEnumerable<T> cardsToAdd )
	{
		cards.AddRange( cardsToAdd );
	}

	public List<T> GetAllCards()
	{
		return new List<T>( cards );
	}

	public void AddCardAtIndex( int insertIndex, T toAdd )
	{
		// Out-of-range indexes are clamped, so -3 inserts at the top and Count+5 at the bottom.
		if( insertIndex > cards.Count )
		{
			insertIndex = cards.Count;
		}
		else if( insertIndex < 0 )
		{
			insertIndex = 0;
		}

	    cards.Insert( insertIndex, toAdd );
	}

	public void RemoveCard( T toRemove )
	{
		cards.Remove( toRemove );
		if( cards.Count <= 0 )
		{
            BecameEmpty();
        }
    }

	public void RemoveAll()
	{
		cards.Clear();
	}

	public bool Contains( T contains )
	{
		return cards.Contains( contains );
	}

	public void Shuffle()
	{
		List<T> source = cards;
		List<T> random = new List<T>();
		foreach( T card in source )
		{
			// Random.Range with ints excludes the maximum, so each card lands in one of Count+1
			// slots of the growing list: for A, B, C, A goes at 0, B at 0 or 1, and C at 0 to 2.
			random.Insert( UnityEngine.Random.Range( 0, random.Count + 1 ), card );
		}
		cards = random;
	}

	public T DrawCard()
	{
		if( cards.Count <= 0 )
		{
            Empty();
            if ( cards.Count <= 0 )
            {
                return default( T );
            }
        }
		
		T toDraw = cards[ 0 ];
		cards.Remove( toDraw );
		if( cards.Count <= 0 )
		{
		    BecameEmpty();
        }
		return toDraw;
	}

	public int Count()
	{
		return cards.Count;
	}

	public T PeekNextCard( int skipQty )
	{
		if( cards.Count <= 0 )
		{
            Empty();
            if ( cards.Count <= 0 )
            {
                return default( T );
            }
        }
		
		if( skipQty >= cards.Count )
		{
            return default( T );
        }
		return cards[ skipQty ];
	}

    public void RemoveEventListeners()
    {
        Empty = () => { };
        BecameEmpty = () => { };
    }

    public void AddCardRandomlyInDeck( T toAdd )
    {
        // Range(0, Count) picks an index before an existing card, never the last slot; on an empty
        // deck it gives 0.
        cards.Insert( Random.Range( 0, cards.Count ), toAdd );
    }

    public override string ToString()
    {
        if ( cards == null )
        {
            return null;
        }

        StringBuilder sb = new StringBuilder();
        foreach ( T card in cards )
        {
            sb.AppendLine( card.ToString() );
        }

        return sb.ToString();
    }

    protected void FireEmptyEvent()
    {
        Empty();
    }


    protected void FireBecameEmptyEvent()
    {
        BecameEmpty();
    }
}
