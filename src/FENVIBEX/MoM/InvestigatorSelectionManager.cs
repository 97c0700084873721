/*
 * Builds the investigator choice screen and counts the filled party seats. SetUpInvestigatorPages
 * rebuilds a scrolling grid of pages from the database's available investigators, empties every
 * party seat and subscribes to each seat's and tile's Selected event. Clicking a tile puts it in
 * the first free seat, or takes it out if it is already seated. Clicking a seat empties it.
 * _curNumSelected counts the filled seats and enables ButtonNext at two or more. The
 * centre-on-child callback keeps the page index, the page indicator and the arrow buttons in step
 * with the scroll view.
 */
using FENVIBEX.Common;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace FENVIBEX.MoM;

public class InvestigatorSelectionManager : MonoBehaviour
{
	public delegate void SelectedInvestigatorDelegate(InvestigatorSelectionSlot myInvestigator);

	public delegate void SelectedPartyDelegate(InvestigatorPartySlot myInvestigator);

	public InvestigatorPartySlot[] PartyInvestigators;

	public TweenPosition InvestigatorTweenPos;

	public TweenPosition PartyTweenPos;

	public TweenAlpha PanelTweenAlpha;

	public UIButton ButtonBack;

	public UIButton ButtonNext;

	public PageIndicator InvPageIndicator;

	public InvestigatorSelectionSlot InvSelectionSlotPrefab;

	public UITable InvestigatorPagePrefab;

	private List<InvestigatorSelectionSlot> _selectionInvestigators = new List<InvestigatorSelectionSlot>();

	/// <summary>
	/// Number of filled party seats. It goes up only when a seat takes an investigator, goes down
	/// on each removal, and is reset to zero by a rebuild.
	/// </summary>
	private int _curNumSelected = 0;

	private List<UITable> _investigatorPages;

	private IEnumerable<InvestigatorModel> _availableInvestigators;

	public UIButton ButtonLeft;

	public UIButton ButtonRight;

	public GameObject InvestigatorGridPrefab;

	public UIScrollView InvestigatorScrollView;

	private UICenterOnChild _investigatorCenter;

	private UIGrid _pageGrid;

	public List<GameObject> ScrollViewChildren = new List<GameObject>();

	/// <summary>
	/// Index of the centred page within ScrollViewChildren. OnCenter sets it, and PageNext and
	/// PagePrev read it.
	/// </summary>
	private int _currentIndex;

	private void ResetInvestigatorPages()
	{
		// DestroyImmediate removes the old grid at once, so the rebuild in the same frame adds its
		// pages to an empty scroll view. OnCenter is unsubscribed first so the destroyed component
		// keeps no handler.
		if (_pageGrid != null)
		{
			_investigatorCenter.onCenter -= OnCenter;
			Object.DestroyImmediate(_pageGrid.gameObject);
			_pageGrid = null;
		}
		_currentIndex = 0;
		ScrollViewChildren = new List<GameObject>();
		_selectionInvestigators = new List<InvestigatorSelectionSlot>();
		_availableInvestigators = MoMDBManager.DB.GetAvailableInvestigators();
		_investigatorPages = new List<UITable>();
	}

	public void SetUpInvestigatorPages()
	{
		ResetInvestigatorPages();
		GameObject gridObject = NGUITools.AddChild(InvestigatorScrollView.gameObject, InvestigatorGridPrefab);
		UIGrid grid = gridObject.GetComponent<UIGrid>();
		UICenterOnChild center = gridObject.GetComponent<UICenterOnChild>();
		if (grid == null)
		{
			return;
		}
		if (center == null)
		{
			return;
		}
		_pageGrid = grid;
		_investigatorCenter = center;
		// Removing the handler before adding it keeps a single subscription.
		_investigatorCenter.onCenter -= OnCenter;
		_investigatorCenter.onCenter += OnCenter;
		UITable currentPage = null;
		bool pageFull = false;
		int slotsOnPage = 0;
		foreach (InvestigatorModel availableInvestigator in _availableInvestigators)
		{
			if (currentPage == null || pageFull)
			{
				if (currentPage != null)
				{
					currentPage.Reposition();
				}
				UITable newPage = Object.Instantiate(InvestigatorPagePrefab);
				_investigatorPages.Add(newPage);
				_pageGrid.AddChild(newPage.transform);
				ScrollViewChildren.Add(newPage.gameObject);
				newPage.transform.localScale = Vector3.one;
				currentPage = newPage;
				pageFull = false;
				slotsOnPage = 0;
			}
			// The check runs before the increment, so a page takes eight slots. The eighth item
			// sees slotsOnPage 7, sets pageFull and still lands on this page, and the ninth opens
			// a new one. Ten investigators give pages of eight and two.
			if (slotsOnPage >= 7)
			{
				pageFull = true;
			}
			slotsOnPage++;
			InvestigatorSelectionSlot investigatorSelectionSlot = SetupInvestigator(availableInvestigator);
			_selectionInvestigators.Add(investigatorSelectionSlot);
			investigatorSelectionSlot.transform.parent = currentPage.transform;
			investigatorSelectionSlot.transform.localScale = Vector3.one;
		}
		// Final layout pass, because the last page never reaches the Reposition call inside the
		// loop.
		InvestigatorScrollView.ResetPosition();
		currentPage.Reposition();
		_pageGrid.Reposition();
		InvPageIndicator.Initialize(ScrollViewChildren.Count);
		_curNumSelected = 0;
		InvestigatorPartySlot[] partyInvestigators = PartyInvestigators;
		foreach (InvestigatorPartySlot investigatorPartySlot in partyInvestigators)
		{
			// Empties every seat on rebuild, so the selection count starts again from zero.
			investigatorPartySlot.Unload();
			RegisterPartySlot(investigatorPartySlot);
		}
		foreach (InvestigatorSelectionSlot selectionInvestigator in _selectionInvestigators)
		{
			RegisterSelectionSlot(selectionInvestigator);
		}
	}

	private InvestigatorSelectionSlot SetupInvestigator(InvestigatorModel investigator)
	{
		InvestigatorSelectionSlot investigatorSelectionSlot = Object.Instantiate(InvSelectionSlotPrefab);
		investigatorSelectionSlot.Initialize(investigator);
		return investigatorSelectionSlot;
	}

	public IEnumerator CoroutineShow()
	{
		UIPanel panel = base.gameObject.GetComponent<UIPanel>();
		panel.alpha = 1f;
		// Next is only offered with at least two investigators seated, the same threshold
		// OnSelectionSlotSelected uses.
		if (_curNumSelected >= 2)
		{
			ButtonNext.isEnabled = true;
		}
		else
		{
			ButtonNext.isEnabled = false;
		}
		base.gameObject.SetActive(true);
		if (!InvPageIndicator.isRepositioned)
		{
			InvPageIndicator.IndicatorTable.Reposition();
			InvPageIndicator.UpdatePageHighlight(0);
			InvPageIndicator.isRepositioned = true;
		}
		StartCoroutine(FENVIBEXTools.CoroutinePlayForward(InvestigatorTweenPos));
		// The sound plays 0.4 s into the slide, and Back stays disabled until a full second has
		// passed.
		yield return new WaitForSeconds(0.4f);
		AudioController.PlaySound(SoundID.UI_UISlideIn);
		yield return new WaitForSeconds(0.6f);
		ButtonBack.isEnabled = true;
	}

	public IEnumerator CoroutineHide()
	{
		ButtonBack.isEnabled = false;
		ButtonNext.isEnabled = false;
		StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(InvestigatorTweenPos));
		AudioController.PlaySound(SoundID.UI_UISlideOut);
		// Waits 1.6 s for the reverse tween so the slide-out is seen before the object is
		// deactivated.
		yield return new WaitForSeconds(1.6f);
		base.gameObject.SetActive(false);
	}

	public IEnumerator CoroutineProceedToItems()
	{
		ButtonBack.isEnabled = false;
		ButtonNext.isEnabled = false;
		AudioController.PlaySound(SoundID.UI_UISlideOut);
		PanelTweenAlpha.PlayForward();
		// Unlike CoroutineHide, this waits for the reverse tween coroutine itself to finish.
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(InvestigatorTweenPos));
		base.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		InvestigatorPartySlot[] partyInvestigators = PartyInvestigators;
		foreach (InvestigatorPartySlot slot in partyInvestigators)
		{
			UnregisterPartySlot(slot);
		}
		foreach (InvestigatorSelectionSlot selectionInvestigator in _selectionInvestigators)
		{
			UnregisterSelectionSlot(selectionInvestigator);
		}
		_investigatorCenter.onCenter -= OnCenter;
	}

	public void PageNext()
	{
		// Does nothing on the last page. _currentIndex only changes later, when OnCenter fires.
		if (_currentIndex < ScrollViewChildren.Count - 1)
		{
			_investigatorCenter.CenterOn(ScrollViewChildren[_currentIndex + 1].transform);
			AudioController.PlaySound(SoundID.UI_Button1);
		}
	}

	public void PagePrev()
	{
		if (_currentIndex > 0)
		{
			_investigatorCenter.CenterOn(ScrollViewChildren[_currentIndex - 1].transform);
			AudioController.PlaySound(SoundID.UI_Button1);
		}
	}

	public void OnCenter(GameObject obj)
	{
		// The arrows hide at either end. With three pages, index 0 hides Left and index 2 hides
		// Right.
		_currentIndex = ScrollViewChildren.IndexOf(obj);
		InvPageIndicator.UpdatePageHighlight(_currentIndex);
		ButtonLeft.gameObject.SetActive(_currentIndex != 0);
		ButtonRight.gameObject.SetActive(_currentIndex != ScrollViewChildren.Count - 1);
	}

	private void OnPartySlotSelected(InvestigatorPartySlot partyInvestigator)
	{
		if (!(partyInvestigator == null))
		{
			AudioController.PlaySound(SoundID.UI_SoftButton);
			partyInvestigator.Unload();
			_curNumSelected--;
			// Dropping to one or zero seated investigators disables Next again.
			if (_curNumSelected <= 1)
			{
				ButtonNext.isEnabled = false;
			}
		}
	}

	private void OnSelectionSlotSelected(InvestigatorSelectionSlot newInvestigator)
	{
		if (newInvestigator == null)
		{
			return;
		}
		// A tile that is already seated toggles off. It goes through the seat's removal path, so
		// the count and colours are restored in one place.
		InvestigatorPartySlot partySlot = GetPartySlot(newInvestigator.Model);
		if (partySlot != null)
		{
			OnPartySlotSelected(partySlot);
			return;
		}
		AudioController.PlaySound(SoundID.UI_Button2);
		// Seats fill in array order. If every seat is taken, the loop finds none and only the
		// click sound plays.
		for (int i = 0; i < PartyInvestigators.Length; i++)
		{
			if (!PartyInvestigators[i].isSelected)
			{
				// Counted only when a seat takes the investigator.
				_curNumSelected++;
				ButtonNext.isEnabled = _curNumSelected >= 2;
				PartyInvestigators[i].Load(newInvestigator);
				// Dims the tile to 30% to show it is seated. Unload sets it back to white.
				newInvestigator.InvestigatorPortrait.color = new Color(0.3f, 0.3f, 0.3f);
				newInvestigator.InvestigatorFrame.color = new Color(0.3f, 0.3f, 0.3f);
				break;
			}
		}
	}

	private InvestigatorPartySlot GetPartySlot(InvestigatorModel model)
	{
		if (PartyInvestigators == null)
		{
			return null;
		}
		for (int i = 0; i < PartyInvestigators.Length; i++)
		{
			if (PartyInvestigators[i] != null && PartyInvestigators[i].myInvestigator != null && PartyInvestigators[i].myInvestigator.Model == model)
			{
				return PartyInvestigators[i];
			}
		}
		return null;
	}

	private void RegisterPartySlot(InvestigatorPartySlot slot)
	{
		if (slot != null)
		{
			// Unsubscribing first means registering twice leaves one handler, since
			// SetUpInvestigatorPages registers every seat again on each rebuild.
			UnregisterPartySlot(slot);
			slot.Selected += OnPartySlotSelected;
		}
	}

	private void RegisterSelectionSlot(InvestigatorSelectionSlot slot)
	{
		if (slot != null)
		{
			UnregisterSelectionSlot(slot);
			slot.Selected += OnSelectionSlotSelected;
		}
	}

	private void UnregisterPartySlot(InvestigatorPartySlot slot)
	{
		if (slot != null)
		{
			slot.Selected -= OnPartySlotSelected;
		}
	}

	private void UnregisterSelectionSlot(InvestigatorSelectionSlot slot)
	{
		if (slot != null)
		{
			slot.Selected -= OnSelectionSlotSelected;
		}
	}
}
