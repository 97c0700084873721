/*
 * Pairs a draw pile and a discard pile, each a DeckGeneric. Drawing or peeking an empty draw pile
 * raises its Empty event, which this class handles by moving every discarded card into the draw
 * pile and shuffling. The draw then proceeds from the refilled pile, and if both piles are empty
 * the result is default(T).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DiscardDeckGeneric<T>
{
    private DeckGeneric<T> drawCards = new DeckGeneric<T>();
    private DeckGeneric<T> discardCards = new DeckGeneric<T>();

    public DiscardDeckGeneric( IEnumerable<T> startingDeck )
    {
        // Removing before adding keeps the handler subscribed once.
        drawCards.Empty -= HandleDrawDeckEmpty;
        drawCards.Empty += HandleDrawDeckEmpty;
        if ( startingDeck != null )
        {
            drawCards.AddCards( startingDeck );
            drawCards.Shuffle();
        }
    }

    /// <summary>
    /// Unlike the single-list constructor, this one keeps both given orders and does not shuffle.
    /// </summary>
    public DiscardDeckGeneric( IEnumerable<T> drawDeck, IEnumerable<T> discardDeck )
    {
        drawCards.Empty -= HandleDrawDeckEmpty;
        drawCards.Empty += HandleDrawDeckEmpty;

        if ( drawDeck != null )
        {
            drawCards.AddCards( drawDeck );
        }
        if ( discardDeck != null )
        {
            discardCards.AddCards( discardDeck );
        }
    }

    public void AddDrawCards( IEnumerable<T> cardsToAdd )
    {
        if ( cardsToAdd != null )
        {
            drawCards.AddCards( cardsToAdd );
        }
    }

    public void AddDiscardCards( IEnumerable<T> cardsToAdd )
    {
        if ( cardsToAdd != null )
        {
            discardCards.AddCards( cardsToAdd );
        }
    }
	
    public T DrawCard()
    {
        return drawCards.DrawCard();
    }

    public List<T> GetDiscardCards()
    {
        return new List<T>( discardCards.GetAllCards() );
    }

    public List<T> GetDrawCards()
    {
        return new List<T>( drawCards.GetAllCards() );
    }

    /// <summary>
    /// Peeking an empty discard pile returns default(T), since no Empty handler is attached to that
    /// pile.
    /// </summary>
    public T GetDiscardCardAtIndex( int index )
    {
        return discardCards.PeekNextCard( index );
    }

    /// <summary>
    /// On an empty draw pile this triggers the refill from the discard pile before peeking.
    /// </summary>
    public T GetDrawCardAtIndex( int index )
    {
        return drawCards.PeekNextCard( index );
    }

    public int GetDiscardCount()
    {
        return discardCards.Count();
    }

    public int GetDrawCount()
    {
        return drawCards.Count();
    }

    public void ShuffleDraw()
    {
        drawCards.Shuffle();
    }

    public void DiscardCard( T toDiscard )
    {
        discardCards.AddCard( toDiscard );
    }

    public void ClearDeck()
    {
        drawCards.RemoveAll();
        discardCards.RemoveAll();
    }

    /// <summary>
    /// Only the first matching card is moved, and newIndex is clamped by AddCardAtIndex.
    /// </summary>
    public void MoveCardFromDiscardToDraw( T toMove, int newIndex )
    {
        if ( !discardCards.Contains( toMove ) )
        {
            return;
        }

        discardCards.RemoveCard( toMove );
        drawCards.AddCardAtIndex( newIndex, toMove );
    }

    public void MoveCardFromDrawToDiscard( T toMove, int newIndex )
    {
        if ( !drawCards.Contains( toMove ) )
        {
            return;
        }

        drawCards.RemoveCard( toMove );
        discardCards.AddCardAtIndex( newIndex, toMove );
    }

    void HandleDrawDeckEmpty()
    {
        // The discard cards are copied before the pile is cleared, so the discard pile ends empty
        // and the draw pile, empty when this runs, holds them in shuffled order.
        drawCards.AddCards( discardCards.GetAllCards() );
        discardCards.RemoveAll();
        drawCards.Shuffle();

        drawCards.Count();
    }
}
