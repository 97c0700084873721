/*
 * Runs an auto-scrolling credits panel that pages between several credit lists. Show hides every
 * list, fades the panel in and displays the first list. The arrow buttons step through the lists
 * and wrap around at either end. Each frame, Update scrolls the clipped content until it passes
 * the active list's end, then snaps it back to the start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Credits : MonoBehaviour
{
    public UIPanel PanelClip;
    public float ScrollSpeed;
    public UIScrollView ScrollView;
    public TweenAlpha TweenVisible;
    public float ScrollBegin;
    public UILabel CreditName;

    private int _curIndex;
    public MoM_CreditList[] CreditLists;
    private Transform _scrollTransform;
    private Vector3 _newScrollPos;
    private bool _isHiding;
    private float _scrollAmt;
    private Vector2 _clipOffset;
    private float _scrollEnd;

    public void Show()
    {
        // -99 marks that no list is active yet, so the next ShowCreditList call skips deactivating
        // a previous one.
        _curIndex = -99;

        foreach (MoM_CreditList creditList in CreditLists)
        {
            creditList.gameObject.SetActive(false);
        }

        FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_Button1);
        _isHiding = false;
        _scrollTransform = PanelClip.transform;
        gameObject.SetActive(true);
        TweenVisible.PlayForward();
        ScrollView.ResetPosition();
        ShowCreditList(0);
    }

    public void ShowCreditList(int newCreditIndex)
    {
        if (_curIndex != -99)
        {
            CreditLists[_curIndex].gameObject.SetActive(false);
        }

        _curIndex = newCreditIndex;

        // Any index outside 0 to Length-1 falls back to the first list, e.g. asking for 5 with
        // three lists shows list 0.
        if (_curIndex < 0 || _curIndex > CreditLists.Length - 1)
        {
            Debug.LogWarning("Requesting Credits outside of index! Displaying core credits.");
            _curIndex = 0;
        }

        CreditLists[_curIndex].gameObject.SetActive(true);
        _scrollEnd = CreditLists[_curIndex].ScrollEnd;
        CreditName.text = Localization.Get(CreditLists[_curIndex].CreditNameKey) ;
        ScrollView.ResetPosition();
    }


    public void ButtonLeft()
    {
        FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_Button1);

        if (_curIndex > 0)
        {
            ShowCreditList(_curIndex - 1);
        }
        else
        {
            // Stepping left from the first list wraps to the last one.
            ShowCreditList(CreditLists.Length - 1);
        }
    }

    public void ButtonRight()
    {
        FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_Button1);

        if (_curIndex < CreditLists.Length - 1)
        {
            ShowCreditList(_curIndex + 1);
        }
        else
        {
            // Stepping right from the last list wraps back to the first.
            ShowCreditList(0);
        }
    }

    public void Hide()
    {
        // A hide already marked in progress is not started again; the fade-out coroutine
        // deactivates the object only after the reverse tween has finished.
        if (_isHiding)
        {
            return;
        }

        FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_Button1);
        StartCoroutine(CoroutineHide());
    }

    private void Update()
    {
        if (ScrollView.isDragging)
        {
            return;
        }

        // Unscaled time keeps the credits moving even when the game's time scale is zero; nothing
        // scrolls while the user is dragging.
        _scrollAmt = Time.unscaledDeltaTime * ScrollSpeed;
        _newScrollPos = _scrollTransform.localPosition; 
        _newScrollPos.y += _scrollAmt;
        _scrollTransform.localPosition = _newScrollPos;
        // The panel moves up and its clip offset moves down by the same amount, so the visible
        // window stays in place on screen while the content scrolls through it.
        _clipOffset = PanelClip.clipOffset;
        _clipOffset.y -= _scrollAmt;
        PanelClip.clipOffset = _clipOffset;

        // Once the offset drops below the current list's ScrollEnd or rises above ScrollBegin, the
        // view resets, so the credits loop.
        if (PanelClip.clipOffset.y < _scrollEnd || PanelClip.clipOffset.y > ScrollBegin)
        {

            ScrollView.ResetPosition();
            
        }
    }

    private IEnumerator CoroutineHide()
    {
        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));
        gameObject.SetActive(false);
    }
}
