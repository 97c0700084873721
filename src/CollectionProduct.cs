/*
 * Shows one product tile in a collection grid. SetupProduct stores the model, loads its image from
 * Resources, builds the title and then lets UpdateVisuals swap between the owned and not-owned
 * graphics. Tapping the tile raises DisplayInfo with the tile itself, and the display routes that
 * event to the detail menu.
 */
using UnityEngine;

/// <summary>
/// Collection product.
/// </summary>
public class CollectionProduct : MonoBehaviour
{		
	public delegate void DisplayInfoDelegate(CollectionProduct collectionProduct);
	public event DisplayInfoDelegate DisplayInfo;

	public GameObject	OwnedGraphics;
	public GameObject 	NotOwnedGraphics;
	public PageIndicator ProductPageIndicator;
	public UITexture 	ProductImage;
	public UILabel  	ProductTitle;

	private ProductModel _model;
	private Texture _imageProduct;
	public ProductModel Model{get{return _model;}}
	public bool HasProduct
	{
		get{return _model.Owned;}
	}
	
	void OnDestroy()
	{
		// Only the texture from the latest SetupProduct or RefreshName call is held here, and that
		// texture is released when the tile is destroyed.
		if (_imageProduct != null)
		{
			Resources.UnloadAsset(_imageProduct);
		}
	}
	
	void OnEnable()
	{
		// Re-enabling the tile rebuilds the title, image and owned state from the current
		// Localization strings. Before SetupProduct has run, RefreshName does nothing.
		RefreshName();
	}
	
	//  UIButton handler
	public void ProductTapped()
	{
		DisplayInfo(this);
	}
	
	public void UpdateVisuals()
	{
		if(_model.Owned)
		{
			OwnedGraphics.SetActive(true);
			NotOwnedGraphics.SetActive(false);
		}
		else
		{
			OwnedGraphics.SetActive(false);
			NotOwnedGraphics.SetActive(true);
		}
	}
	
	public void SetupProduct(ProductModel model)
	{
		_model = model;
		_imageProduct = Resources.Load<Texture>(_model.ImagePath);
		ProductImage.mainTexture = _imageProduct;
		string title = _model.ProductName;
		// The title takes the form "name (localized ICON_PRODUCT_<code> string)".
		title += " (" + Localization.Get("ICON_PRODUCT_" + _model.ProductCode) + ")";
		ProductTitle.text = title;
		UpdateVisuals();
	}
	
	public void RefreshName()
	{
		if(_model != null)
		{
			string title = _model.ProductName;
			title += " (" + Localization.Get("ICON_PRODUCT_" + _model.ProductCode) + ")";
			ProductTitle.text = title;
			_imageProduct = Resources.Load<Texture>(_model.ImagePath);
			ProductImage.mainTexture = _imageProduct;
			UpdateVisuals();
		}
	}
}
