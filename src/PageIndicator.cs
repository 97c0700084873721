using UnityEngine;

public class PageIndicator : MonoBehaviour 
{
	public enum	PageIndicatorType
	{
		Pips = 0,
		Text
	}

	// Serialized Properties
	public PageIndicatorType IndicatorType;
	// Pip Style Indicator
	public GameObject		 SpriteEmptyPrefab;		// Sprite Prefabs to Instantiate for Posting Pips
	public UISprite			 SpriteHighlight;		// Reference to Highlight Sprite Object
	public UITable			 IndicatorTable;		// Reference to Empty Table Object
	// Text Style Indicator
	public UILabel			 LabelPageIndicator;	// Reference to PageIndicator Text Object
	public UIButton[]		 PageArrows;			// Reference to the PageArrows
	
	// Private Properties
	private GameObject[]	EmptyPageSprites;		// Array of Instantiated Indicators

	private int				_curPageLength = 0;

	[HideInInspector]
	public bool isRepositioned = false;

	/// <summary>
	/// newPageNum is zero-based. In Pips mode, an index outside the pip array throws.
	/// </summary>
	public void UpdatePageHighlight( int newPageNum )
	{
		switch( IndicatorType )
		{
		case PageIndicatorType.Pips:
			if ( EmptyPageSprites != null && EmptyPageSprites[newPageNum] != null )
			{
				// Move the PageHighlights	
				SpriteHighlight.transform.position = EmptyPageSprites[newPageNum].transform.position;
			}
			break;
		case PageIndicatorType.Text:
			if ( LabelPageIndicator != null )
			{
				// The label shows the page one-based. Page index 0 of 5 is passed as "1" and "5".
				LabelPageIndicator.text = Localization.Format( "UI_PAGE_INDICATOR", ( 1 + newPageNum ).ToString(), _curPageLength.ToString() );
			}
			break;
		}
	}

	public void Initialize( int numOfPages )
	{
		if ( IndicatorType == PageIndicatorType.Pips )
		{
			// With zero or one page there are no pips and no arrows. The early return skips the
			// common tail, so the arrows stay hidden.
			if ( numOfPages == 1 || numOfPages == 0 )
			{
				DestroyPipIndicators();
				TogglePageArrows( false );
				// Shut off Highlight Sprite
				SpriteHighlight.alpha = 0.0f;
				_curPageLength = numOfPages;
				return;
			}
			else if ( numOfPages == _curPageLength )
			{
				// Just reset Highlight
				UpdatePageHighlight( 0 );
				return;
			}
			else
			{
				DestroyPipIndicators();
				// This first Reposition runs before Destroy has taken effect at frame end; the old
				// pips are already detached from the table.
				IndicatorTable.Reposition();
				// Create Sprites as child Sprites to Table Object
				EmptyPageSprites = new GameObject[numOfPages];
				for ( int i = 0; i < numOfPages; i++ )
				{
					GameObject newPipObj = NGUITools.AddChild( IndicatorTable.gameObject, SpriteEmptyPrefab );
	
					EmptyPageSprites[i] = newPipObj;
				}
	
				IndicatorTable.Reposition();
				SetIndicatorsVisible( true );
			}
		}
		
		// Text mode comes here directly and always shows the arrows, even with one page.
		_curPageLength = numOfPages;
		UpdatePageHighlight( 0 );
		TogglePageArrows( true );
	}

	private void TogglePageArrows( bool toggle )
	{
		// Show or Hide the arrows
		foreach ( UIButton pageArrow in PageArrows )
		{
			if ( pageArrow != null )
			{
				pageArrow.gameObject.SetActive( toggle );
			}
		}
	}

	private void DestroyPipIndicators()
	{
		// Destroy any Sprite Children
		if ( EmptyPageSprites != null )
		{
			for ( int i = 0; i < EmptyPageSprites.Length; i++ )
			{
				// Every entry must be non-null, or this throws. The array itself is kept, still
				// holding destroyed objects, until it is replaced.
				if (EmptyPageSprites[i] != null) EmptyPageSprites[i].transform.parent = null;
				Destroy( EmptyPageSprites[i].gameObject );
			}
		}
	}

	private void SetIndicatorsVisible( bool isVisible )
	{
		for ( int i = 0; i < EmptyPageSprites.Length; i++ )
		{
			if ( EmptyPageSprites[i] != null )
			{
				SpriteHighlight.GetComponent<UISprite>().alpha = isVisible ? 1 : 0;	
			}	
		}
		
		SpriteHighlight.alpha = isVisible ? 1 : 0;
	}
}
