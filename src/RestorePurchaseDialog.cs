/*
 * Runs the restore-purchases dialog: Show plays the fade and scale-in tweens, shows a spinner with
 * pending text and starts a ten-second timer. RestoreFailed, RestoreSuccess and the timer's
 * ResultTimedOut set the status text and colour, then call RestoreDone to swap the spinner for a
 * check or cross icon and mark the restore complete. Hide does nothing until then, so the dialog
 * stays open while a restore is pending. Result handlers change the view only while the dialog is
 * active in the hierarchy.
 */
using FENVIBEX.Common;

using System.Collections;

using UnityEngine;
using UnityEngine.Purchasing;

public class RestorePurchaseDialog : MonoBehaviour
{	
	public TweenAlpha MainAlpha;
	public TweenScale MainScale;

	public UISprite Sprite_Loading;
	public UISprite Sprite_LoadDone;

	public UILabel StatusText;

	private const string _restorePending = "UI_RESTORE_PENDING";
	private const string _restoreSuccess = "UI_RESTORE_SUCCESS";
	private const string _restoreFailed = "UI_RESTORE_FAILED";
	private const string _restoreTimeOut = "UI_RESTORE_TIMEDOUT";

	/// <summary>
	/// Reset to false by Show and set to true only by RestoreDone; it gates Hide.
	/// </summary>
	private bool _restoreComplete;
	/// <summary>
	/// Kept so StopTimeOut can cancel the timer when a result arrives within ten seconds.
	/// </summary>
	private Coroutine _timeOutCoroutine;

	public void Show()
	{
		AudioController.PlaySound(SoundID.UI_Button2);
		_restoreComplete = false;

		this.gameObject.SetActive(true);
		Sprite_Loading.gameObject.SetActive(true);
		Sprite_LoadDone.gameObject.SetActive(false);

		StatusText.color = Color.white;
		StatusText.text = Localization.Get(_restorePending, true);

		StartCoroutine(CoroutineShow());

		_timeOutCoroutine = StartCoroutine(CoroutineTimeOut());
	}

	private IEnumerator CoroutineShow()
	{
		MainAlpha.PlayForward();
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(MainScale));
	}

	public void Hide()
	{
		if (!_restoreComplete)
			return;
		
		AudioController.PlaySound(SoundID.UI_Button2);
		StartCoroutine(CoroutineHide());
	}

	private IEnumerator CoroutineHide()
	{
		MainAlpha.PlayReverse();
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(MainScale));
		this.gameObject.SetActive(false);
	}

	public void RestoreFailed(Product p, PurchaseFailureReason error)
	{
		if (this.gameObject.activeInHierarchy)
		{
			StopTimeOut();
			// The failure reason is appended as its integer value after the localized text.
			StatusText.text = Localization.Get(_restoreFailed, true) + ((int)error).ToString();
			StatusText.color = Color.red; 

			RestoreDone(false);
		}
	}
	
	public void ResultTimedOut()
	{
		if (this.gameObject.activeInHierarchy)
		{
			StatusText.text = Localization.Get(_restoreTimeOut, true);
			StatusText.color = Color.red;

			RestoreDone(false);
		}
	}

	public void RestoreSuccess(string sku)
	{
		if (this.gameObject.activeInHierarchy)
		{
			StopTimeOut();
			StatusText.text = Localization.Get(_restoreSuccess, true);
			StatusText.color = Color.green;

			RestoreDone(true);

			// Also stops any other coroutine on this component, such as an unfinished show
			// animation.
			StopAllCoroutines();			
		}
		// Runs whether or not the dialog is active, unlike the display updates above.
		UserCollectionManager.LoadUserCollection();
	}

	private void StopTimeOut()
	{
		if (_timeOutCoroutine != null)
		{
			StopCoroutine(_timeOutCoroutine);
			_timeOutCoroutine = null;
		}
	}

	private void RestoreDone(bool resultSuccess)
	{
		if(resultSuccess)
		{
			Sprite_LoadDone.spriteName = "Collection_Check";
		}
		else
		{
			Sprite_LoadDone.spriteName = "Collection_X";
		}
		
		_restoreComplete = true;
		StatusText.gameObject.SetActive(true);
		Sprite_Loading.gameObject.SetActive(false);
		Sprite_LoadDone.gameObject.SetActive(true);
	}
	
	private IEnumerator CoroutineTimeOut()
	{
		yield return new WaitForSeconds(10);
		ResultTimedOut();
	}
}
