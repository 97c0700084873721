/*
 * Builds the paged product browser for one product line. Start fetches that line's models, and
 * DisplayMoMProducts creates a table page for each group of DisplayNumPerPage products inside a
 * grid, with one CollectionProduct per model. Every page is recorded in _scrollViewChildren. The
 * next and back buttons and the center-on-child callback navigate that list by index and keep the
 * page indicator in step. Each product's DisplayInfo event goes to the shared menu's Show and is
 * detached again on destroy.
 */
using UnityEngine;
using FENVIBEX.Common;
using System.Collections.Generic;

/// <summary>
/// Productions display.
/// </summary>
public class CollectionProductDisplay : MonoBehaviour
{
	public CollectionProductMenu ProductMenu;
	public GameObject ProductPrefab;
	public UIGrid PageGrid;
	public UIButton ButtonBack;
	public UIButton ButtonNext;
	public PageIndicator ProductPageIndicator;
	public UITable ProductPagePrefab;
	// Scroll View Stuff
	public UIScrollView ProductScrollView;
	public UICenterOnChild ProductCenter;
	public ProductLine Line;
	public int DisplayNumPerPage = 8;
	private List<GameObject> _scrollViewChildren;
	private int _currentIndex = 0;

	private List<CollectionProduct> CollectionProducts;

	private IEnumerable<ProductModel> _productModels;

	void Awake()
	{
		// Removing the handler before adding it means OnCenter is never attached twice.
		ProductCenter.onCenter -= OnCenter;
		ProductCenter.onCenter += OnCenter;
	}

	void Start()
	{
		// Get product models
		_productModels = MoMDBManager.DB.GetProductsByLine(Line);
		
		// Clear previous list
		CollectionProducts = new List<CollectionProduct>();

		// Create products
		DisplayMoMProducts();
	}
	
	void OnDestroy()
	{
		ProductCenter.onCenter -= OnCenter;

		foreach (CollectionProduct collectionProduct in CollectionProducts)
		{
			collectionProduct.DisplayInfo -= ProductMenu.Show;
		}
	}

	public void OnCenter(GameObject obj)
	{
		// IndexOf gives the page's position, or -1 for an object that is not in the list. PageNext
		// and PagePrev step from this index.
		_currentIndex = _scrollViewChildren.IndexOf(obj);
		ProductPageIndicator.UpdatePageHighlight(_currentIndex);
	}
	
	public void PageNext()
	{
		// Navigation only centers the neighbouring page. _currentIndex itself is updated
		// afterwards by OnCenter.
		if(_currentIndex < _scrollViewChildren.Count - 1)
		{
			AudioController.PlaySound(SoundID.UI_Button1);
			ProductCenter.CenterOn(_scrollViewChildren[(_currentIndex + 1)].transform);
		}
	}

	public void PagePrev()
	{
		if(_currentIndex > 0)
		{
			AudioController.PlaySound(SoundID.UI_Button1);
			ProductCenter.CenterOn(_scrollViewChildren[(_currentIndex - 1)].transform);
		}
	}

	/// <summary>
	/// Displays the products of the line.
	/// </summary>
	public void DisplayMoMProducts()
	{
		// Initialize and clear _scrollViewChildren
		_scrollViewChildren = new List<GameObject>();

		UITable tempTable = null;
		bool fullRow = false;
		int tempCount = 0;
		foreach (ProductModel productModel in _productModels)
		{
			if (tempTable == null || fullRow)
			{
				if (tempTable != null)
				{
					tempTable.Reposition();
				}
				UITable newTable = (UITable)GameObject.Instantiate(ProductPagePrefab);
				PageGrid.AddChild(newTable.transform);
				_scrollViewChildren.Add(newTable.gameObject);
				newTable.transform.localScale = Vector3.one;
				
				tempTable = newTable;
				fullRow = false;
				tempCount = 0; // Reset the counter
			}

			// Set fullRow at DisplayNumPerPage
			if (tempCount >= DisplayNumPerPage - 1) 
			{ 
				fullRow = true;
			}
			else
			{
				tempCount++;
			}

			GameObject instObj = NGUITools.AddChild(tempTable.gameObject, ProductPrefab);
			CollectionProduct colProd = instObj.GetComponent<CollectionProduct>();
			
			// A prefab instance without CollectionProduct ends the build here, before the final
			// reposition and the page indicator setup.
			if(colProd == null)
			{
				return;
			}

			CollectionProducts.Add(colProd);

			colProd.DisplayInfo += ProductMenu.Show;
			colProd.SetupProduct(productModel);
			colProd.name = "CollectionProduct_" + productModel.ProductName;
		}
		if (tempTable != null)
		{
			tempTable.Reposition();
		}
		ProductScrollView.ResetPosition();
		
		// Initialize page highlight
		ProductPageIndicator.Initialize(_scrollViewChildren.Count);
	}
}
