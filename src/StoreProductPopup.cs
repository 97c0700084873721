/*
 * Popup for one StoreItem. Show records the item's ID and large image and activates the popup.
 * CoroutineShow then waits for the image to load before playing the sounds and the alpha and scale
 * tweens. Hide runs CoroutineHide, which reverses the tweens, releases the image and deactivates
 * the popup. OnMoreInfoClicked opens the web page that matches the shown ID.
 */
using UnityEngine;
using FENVIBEX.Common;
using System.Collections;

/// <summary>
/// Store product popup
/// </summary>
public class StoreProductPopup : MonoBehaviour
{		
	public TweenAlpha 	TweenStoreAlpha;
	public TweenScale 	TweenStoreScale;
	public UITexture 	MarketingImage;
	
	private StoreItem.ItemID ShownItem;
	
	/// <summary>
	/// This is set only during CoroutineHide, so repeated Hide calls start a single fade-out.
	/// </summary>
	private bool isTweening = false;
	
	private RuntimeTexture _marketingImageResource;
	
	public void Show(StoreItem item)
	{
		ShownItem = item.MyID;
		_marketingImageResource = item.LargeImage;
		gameObject.SetActive(true);
		StartCoroutine(CoroutineShow());
	}
	
	public void Hide()
	{
		if(isTweening != true)
			StartCoroutine(CoroutineHide());
	}
	
	IEnumerator CoroutineShow()
	{
		if(_marketingImageResource != null)
		{
			// The texture is assigned only after the async load completes, so the tweens start
			// once the image is ready.
			yield return _marketingImageResource.LoadAsync();
			if (MarketingImage != null)
			{
				MarketingImage.mainTexture = _marketingImageResource.Asset;
			}
		}
		AudioController.PlaySound(SoundID.UI_Button1);
		AudioController.PlaySound(SoundID.UI_PaperSlideIn);
		TweenStoreAlpha.PlayForward();
		TweenStoreScale.PlayForward();
	}
	
	IEnumerator CoroutineHide()
	{
		isTweening = true;
		AudioController.PlaySound(SoundID.UI_Button1);
		AudioController.PlaySound(SoundID.UI_PaperSlideOut);
		// The scale tween reverses without being awaited; only the alpha tween is waited on before
		// cleanup.
		TweenStoreScale.PlayReverse();
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenStoreAlpha));
		
		if(MarketingImage != null)
		{
			MarketingImage.mainTexture = null;
		}
		if(_marketingImageResource != null)
		{
			// The loaded image is unloaded and dropped, so the next Show loads it again from its
			// item.
			_marketingImageResource.Unload();
			_marketingImageResource = null;
		}
		gameObject.SetActive(false);
		isTweening = false;
	}
	
	public void OnMoreInfoClicked()
	{
		switch(ShownItem)
		{
			case StoreItem.ItemID.BattleLoreCommand:
				OpenURLBattleLoreCommand();
				break;
			case StoreItem.ItemID.HeyThatsMyFish:
				OpenURLHeyThatsMyFish();
				break;
			case StoreItem.ItemID.ElderSignOmens:
				OpenURLElderSignOmens();
				break;
			case StoreItem.ItemID.StarWarsDice:
				OpenURLStarWarsDice();
				break;
			case StoreItem.ItemID.ArkhamHorror:
				OpenURLArkhamHorror();
				break;
			case StoreItem.ItemID.ElderSign:
				OpenURLElderSign();
				break;
			case StoreItem.ItemID.EldritchHorror:
				OpenURLEldritchHorror();
				break;
			case StoreItem.ItemID.XCOMTBG:
				OpenURLXCOMTBG();
				break;
			// Invalid, or any ID without a case, only logs a warning.
			default:
				Debug.LogWarning("No URL Available for " + ShownItem.ToString());
				break;
		}
	}
	
	/// <summary>
	/// Each opener hands a fixed store page address to Application.OpenURL.
	/// </summary>
	private void OpenURLBattleLoreCommand()
	{
		Application.OpenURL("http://store.steampowered.com/app/348400/");
	}
	
	private void OpenURLHeyThatsMyFish()
	{
		Application.OpenURL("https://www.boardgames.example/en/products/hey-thats-my-fish-digital-device-application/");
	}
	
	private void OpenURLElderSignOmens()
	{
		Application.OpenURL("http://store.steampowered.com/app/257670/");
	}
	
	private void OpenURLStarWarsDice()
	{
		Application.OpenURL("https://www.boardgames.example/en/products/star-wars-dice-app/");
	}
	
	private void OpenURLArkhamHorror()
	{
		Application.OpenURL("https://www.boardgames.example/en/products/arkham-horror/");
	}
	
	private void OpenURLElderSign()
	{
		Application.OpenURL("https://www.boardgames.example/en/products/elder-sign/");
	}
	
	private void OpenURLEldritchHorror()
	{
		Application.OpenURL("https://www.boardgames.example/en/products/eldritch-horror/");
	}
	
	private void OpenURLXCOMTBG()
	{
		Application.OpenURL("https://www.boardgames.example/en/products/xcom-the-board-game/");
	}
}
