/*
 * Detail panel for a single product, opened by a tile's DisplayInfo event. Show keeps the tile and
 * its model, fills in the image, the owned state and the scenario, investigator, monster and tile
 * details, and then fades the panel in. ToggleProduct flips ownership in the user collection,
 * mirrors the change to the online account when connected, refreshes both the panel and the tile,
 * and saves. Hide fades out, clears the model and saves the collection again.
 */
using UnityEngine;
using FENVIBEX.Common;
using System.Collections;

public class CollectionProductMenu : MonoBehaviour
{
	public UITexture 	ProductImage;
	public UILabel  	ProductTitle;
	public UISprite 	ColorStroke;
	public UILabel		ButtonLabel;
	public UILabel		VariantsLabel;
	public UITable 		ScenarioTable;
	public UILabel[]	ScenarioLabels;
	public UILabel[]	InvestigatorsLabels;
	public UILabel[]	MonstersLabels;
	public UILabel 		MapTilesLabel;
	public GameObject	StoreButton;
	public TweenAlpha TweenVisible;
	public Color EnabledColor;
	public Color DisabledColor;

	private CollectionProduct _curProduct;
	private ProductModel _curModel;

	private bool _canToggle = false;
	
	private Texture _imageProduct;
	
	/// <summary>
	/// This reads the shown model, so it is only valid between Show and the end of CoroutineHide.
	/// </summary>
	public bool HasProduct{get{return _curModel.Owned;}}

	public void Show(CollectionProduct product)
	{
		AudioController.PlaySound(SoundID.UI_PaperSlideIn);
		gameObject.SetActive(true);
		_curProduct = product;
		_curModel = product.Model;
		// CanToggle is cached once per Show. ToggleProduct does nothing when the model disallows
		// toggling.
		_canToggle = _curModel.CanToggle;
		LoadProductModel(_curModel);
		UpdateVisuals(_curModel.Owned);
		UpdateText();
		FENVIBEXTools.ResetPlayForward(TweenVisible);
	}
	
	public void Hide()
	{
		StartCoroutine(CoroutineHide());
		UserCollectionManager.SaveUserCollection();
	}

	public void LoadProductModel(ProductModel model)
	{
		// Load resources
		_imageProduct = Resources.Load<Texture>(model.ImagePath);
		// Set resources
		ProductImage.mainTexture = _imageProduct;

		// The store button appears only when the model is purchasable and its Line is not zero.
		StoreButton.SetActive(model.PurchaseAvailable && model.Line != 0 ? true : false);
	}

	public void ToggleProduct()
	{
		//Is the collection product allowed to be toggled? If not just return
		if(!_canToggle)
			return;
		if(!HasProduct)
		{
			// Adding a product sets its quantity to 1; otherwise the product is removed.
			UserCollectionManager.SetProductQuantity(_curModel, 1);
		}
		else
		{
			UserCollectionManager.RemoveProduct(_curModel);
		}
		
		// Ownership is read back from the collection manager, and that result decides whether the
		// account gets an add call or a remove call. The online call is skipped unless there is a
		// connection and a login.
		bool productOwned = UserCollectionManager.IsOwned(_curModel, false);
		
		if (FENVIBEX.Core.CloudSave.CloudSaveController.HasInternetAndLoggedToGalterixConnect)
		{
			if (productOwned)
			{
				FENVIBEX.MoM.CloudSave.MoMGalterixConnectOnlineFeatures.AddProductToAccount(_curModel.ProductCode);
			}
			else
			{
				FENVIBEX.MoM.CloudSave.MoMGalterixConnectOnlineFeatures.RemoveProductFromAccount(_curModel.ProductCode);
			}
		}
		
		_curProduct.UpdateVisuals();
		UpdateVisuals(_curModel.Owned);
		AudioController.PlaySound(SoundID.UI_Button1);
		UserCollectionManager.SaveUserCollection();
	}
	
	public void UpdateVisuals(bool owned)
	{
		if(owned)
		{
			ButtonLabel.text = Localization.Get("UI_ENABLED");
			ButtonLabel.color = EnabledColor;
			ColorStroke.color = EnabledColor;
		}
		else
		{
			ButtonLabel.text = Localization.Get("UI_DISABLED");
			ButtonLabel.color = DisabledColor;
			ColorStroke.color = DisabledColor;
		}
	}

	public void UpdateText()
	{
		// Every label is reset first, so nothing from a previously shown product remains.
		VariantsLabel.gameObject.SetActive(false);
		
		MapTilesLabel.text = _curModel.TileQuantity.ToString();
		ProductTitle.text = _curModel.ProductName;

		for(var i = 0; i < ScenarioLabels.Length; i++)
			ScenarioLabels[i].gameObject.SetActive(false);

		for(var i = 0; i < InvestigatorsLabels.Length; i++)
			InvestigatorsLabels[i].text = "";

		for(var i = 0; i < MonstersLabels.Length; i++)
			MonstersLabels[i].text = "";

		// VariantsLabel shows only for a product with no scenarios.
		if(_curModel.Scenarios.Length == 0)
			VariantsLabel.gameObject.SetActive(true);

		for(var i = 0; i < _curModel.Scenarios.Length; i++)
		{
			// A null label slot returns from the whole method, which skips the remaining lists and
			// the table reposition.
			if(ScenarioLabels[i] == null)
				return;
			ScenarioLabels[i].gameObject.SetActive(true);
			ScenarioLabels[i].text = Localization.Get(_curModel.Scenarios[i].Key);
		}

		for(var i = 0; i < _curModel.Investigators.Count; i++)
		{
			if(InvestigatorsLabels[i] == null)
				return;
			InvestigatorsLabels[i].text = Localization.Get(_curModel.Investigators[i].Name.Key);
		}

		for(var i = 0; i<_curModel.Monsters.Count; i++)
		{
			if(MonstersLabels[i] == null)
				return;
			MonstersLabels[i].text = Localization.Get(_curModel.Monsters[i].monster.Name.Key);
		}

		// Don't need to wait a frame. 
		ScenarioTable.repositionNow = true;
	}
	
	public void OnWebstoreClicked()
	{
		AudioController.PlaySound(SoundID.UI_Button1);
		Application.OpenURL(_curModel.StoreUrl);
	}
	
	IEnumerator CoroutineHide()
	{
		AudioController.PlaySound(SoundID.UI_PaperSlideOut);
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));
		_curModel = null;
		gameObject.SetActive(false);
	}
}
