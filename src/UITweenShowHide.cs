using UnityEngine;
using FENVIBEX.Common;
using System.Collections;

/// <summary>
/// Manages tween showing and hiding of any of the derived classes.
/// </summary>
public class UITweenShowHide : MonoBehaviour {
	public GameObject InputBlocker;
	public UITweener Tweener;

	protected Coroutine _coroutineTween;
	protected bool _isTweeningForward;
	protected bool _isVisible = false;

	
	public event VisibilityChangingDelegate VisibilityChanging;
	public delegate void VisibilityChangingDelegate(bool isVisible);
	public event VisibilityChangeFinishedDelegate VisibilityChangeFinished;
	public delegate void VisibilityChangeFinishedDelegate(bool forward, bool wasInterrupted);
	
	public bool IsVisible()
	{
		return _isVisible;
	}

	public void ShowTween()
	{
		Show(true);
	}

	public virtual void Show(bool tween)
	{
		// Check if the UI is currently visible and not in the process
		// of animating away (we can use the null condition for an indicator of this)
		if (_isVisible && _coroutineTween == null)
		{
			return;
		}
		// Notify
		if (VisibilityChanging != null)
		{
			VisibilityChanging(true);
		}
		// Enable components
		gameObject.SetActive(true);
		if (tween && gameObject.activeInHierarchy)
		{
			// CoroutineTween
			StartCoroutine(CoroutineTween(true));
			return;
		}
		// else
		// Set final state
		if (Tweener != null)
		{
			Tweener.Sample(1.0f, false);
		}
		_isVisible = true;
	}
	
	public void HideTween()
	{
		Hide(true);
	}
	
	public virtual void Hide(bool tween)
	{
		// Check if the UI is currently NOT visible and is not animating
		// (we can use the null condition for an indicator of this)
		if (_isVisible == false && _coroutineTween == null)
		{
			return;
		}
		AudioController.PlaySound(SoundID.UI_Button1);
		// Notify
		if (VisibilityChanging != null)
		{
			VisibilityChanging(false);
		}
		// Enable components
		gameObject.SetActive(true);
		if (tween && gameObject.activeInHierarchy)
		{
			// CoroutineTween
			StartCoroutine(CoroutineTween(false));
			return;
		}
		// else
		// Reset to theInitial state
		if (Tweener != null)
		{
			Tweener.ResetToBeginning();
		}
		_isVisible = false;
		// Disable components
		gameObject.SetActive(false);
	}
	
	protected virtual void OnVisibilityChangeFinished(bool isVisible)
	{
		// Override
	}
	
	protected IEnumerator CoroutineTween(bool forward)
	{
		// A new tween interrupts the one playing; listeners get a finished event with
		// wasInterrupted true and the old direction.
		if (_coroutineTween != null)
		{
			StopCoroutine(_coroutineTween);
			_coroutineTween = null;
			OnVisibilityChangeFinished(_isTweeningForward);
			if (VisibilityChangeFinished != null)
			{
				VisibilityChangeFinished(_isTweeningForward, true);
			}
		}
		if (Tweener != null)
		{
			// Activate InputBlocker
			if (InputBlocker != null)
			{
				// The input blocker stays on for the whole tween so the panel cannot be clicked
				// mid-animation.
				InputBlocker.SetActive(true);
			}
			
			// Play tween
			_isTweeningForward = forward;
			_coroutineTween = StartCoroutine(FENVIBEXTools.CoroutinePlay(Tweener, forward));
			yield return _coroutineTween;
			_coroutineTween = null;
			OnVisibilityChangeFinished(_isTweeningForward);
			if (VisibilityChangeFinished != null)
			{
				VisibilityChangeFinished(forward, false);
			}
		}
		// Deactivate InputBlocker
		if (InputBlocker != null)
		{
			InputBlocker.SetActive(false);
		}
		// Also reached without a Tweener, so the state still flips at once.
		_isVisible = forward;
		if (_isVisible == false)
		{
			gameObject.SetActive(false);
		}
	}
}
