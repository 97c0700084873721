/*
 * Describes a product: the monsters, items and investigators it contains, its code and equivalent
 * codes, its store link, scenarios, tile count and product line. Ownership and quantity are not
 * stored here; they are read from UserCollectionManager. The display name comes from Localization,
 * and products sort by that localized name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProductModel : ScriptableObject, IComparable
{
  protected const string STORE_PATH = "https://store.boardgames.example/products/";
  public LocalizationPacket _productName;
  public List<MonsterComponentEntry> Monsters;
  public List<ItemComponentEntry> Items;
  public List<InvestigatorModel> Investigators;
  public string ProductCode;
  [SerializeField]
  private string[] _equivalentProductCodes;
  [SerializeField]
  private string _productStoreURLName;
  [SerializeField]
  private LocalizationPacket[] _scenarios;
  [SerializeField]
  private int _tileQuantity;
  public bool CanToggle;
  public bool PurchaseAvailable;
  public ProductLine Line;

  public string ProductName => Localization.Get(this._productName.Key, true);

  public LocalizationPacket[] Scenarios => this._scenarios;

  public int TileQuantity => this._tileQuantity;

  public bool HasEquivalentProductCodes
  {
    get
    {
      // True only when at least one equivalent code is non-empty. A null array, an empty array or
      // one holding only empty entries gives false.
      if (this._equivalentProductCodes == null || this._equivalentProductCodes.Length == 0)
        return false;
      for (int index = 0; index < this._equivalentProductCodes.Length; ++index)
      {
        if (!string.IsNullOrEmpty(this._equivalentProductCodes[index]))
          return true;
      }
      return false;
    }
  }

  public IEnumerable<string> EquivalentProductCodes => (IEnumerable<string>) this._equivalentProductCodes;

  /// <summary>
  /// Joins the fixed store base path with this product's URL name.
  /// </summary>
  public string StoreUrl => STORE_PATH + this._productStoreURLName;

  /// <summary>
  /// These ownership and quantity checks ignore equivalent product codes.
  /// </summary>
  public bool Owned => UserCollectionManager.IsOwned(this);

  public int Quantity => UserCollectionManager.Quantity(this);

  public string ImagePath
  {
    get
    {
      string path = "Textures/CollectionManager/";
      // Base game and contributor products share one folder, while figures add a _main suffix. For
      // example, line Figures with code ABC gives
      // Textures/CollectionManager/Product_Figures/ABC_main. Any other line has no image and
      // returns null.
      switch (this.Line)
      {
        case ProductLine.BaseGame:
          path += "Product_BoardGame/";
          return path + this.ProductCode;
        case ProductLine.Contributor:
          path += "Product_BoardGame/";
          return path + this.ProductCode;
        case ProductLine.Figures:
          path += "Product_Figures/";
          return path + this.ProductCode + "_main";
        default:
          return (string) null;
      }
    }
  }

  public int CompareTo(object obj)
  {
    // A null argument sorts before this product, and an argument that is not a product throws
    // ArgumentException.
    if (obj == null)
      return 1;
    ProductModel productModel = obj as ProductModel;
    return productModel == null ? throw new ArgumentException("Argument is not an ProductModel cannot compare.") : this.ProductName.CompareTo(productModel.ProductName);
  }
}
