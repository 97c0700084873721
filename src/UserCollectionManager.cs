/*
 * Singleton that keeps the user's product collection as a map from product to quantity and
 * persists it in player prefs under each product code. On start it waits for the database, seeds
 * one product by a fixed code, and then loads saved quantities. The static methods all look up the
 * live instance; without one, they do nothing or return false, 0 or null.
 * AvailableComponentsManager.Reset and ProductModel's Owned and Quantity read from this
 * collection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UserCollectionManager : SingletonBehaviour<UserCollectionManager>
{
  private Dictionary<ProductModel, int> _userCollection = new Dictionary<ProductModel, int>();

  protected override void Initialize()
  {
  }

  private IEnumerator Start()
  {
    // Waits one frame at a time until the database is ready, because the product lookups below
    // need it.
    while (!MoMDBManager.IsInitialized)
      yield return (object) null;
    // The product is seeded with quantity 1. If prefs hold a saved quantity for the same code,
    // LoadUserCollection then overwrites it.
    UserCollectionManager.AddProduct(MoMDBManager.DB.GetProductByCode("MAD20"));
    UserCollectionManager.LoadUserCollection();
  }

  public static void LoadUserCollection()
  {
    foreach (ProductModel product in MoMDBManager.DB.GetProducts())
    {
      // Only products with a saved key are touched, so products the user never saved keep their
      // current in-memory state.
      if (product != null && FENVIBEXPlayerPrefs.HasKey(product.ProductCode))
        UserCollectionManager.SetProductQuantity(product, FENVIBEXPlayerPrefs.GetInt(product.ProductCode, 0));
    }
  }

  public static void SaveUserCollection()
  {
    foreach (ProductModel product in MoMDBManager.DB.GetProducts())
    {
      // Writes product.Quantity, which is 0 for unowned products, so every product in the database
      // gets a key.
      if (product != null)
        FENVIBEXPlayerPrefs.SetInt(product.ProductCode, product.Quantity);
    }
  }

  public static Dictionary<ProductModel, int> GetProductCollection()
  {
    UserCollectionManager instance = SingletonBehaviour<UserCollectionManager>.s_instance as UserCollectionManager;
    return instance == null ? (Dictionary<ProductModel, int>) null : instance._userCollection;
  }

  public static void AddProduct(ProductModel p, int quantity)
  {
    UserCollectionManager instance = SingletonBehaviour<UserCollectionManager>.s_instance as UserCollectionManager;
    if (instance == null)
      return;
    // Dictionary.Add throws if the product is already present, so use SetProductQuantity for
    // products that may already exist.
    instance._userCollection.Add(p, quantity);
  }

  public static void AddProduct(ProductModel product)
  {
    UserCollectionManager.AddProduct(product, 1);
  }

  public static void SetProductQuantity(ProductModel product, int quantity)
  {
    UserCollectionManager instance = SingletonBehaviour<UserCollectionManager>.s_instance as UserCollectionManager;
    if (instance == null)
      return;
    if (instance._userCollection.ContainsKey(product))
      instance._userCollection[product] = quantity;
    else
      UserCollectionManager.AddProduct(product, quantity);
  }

  public static void IncrementProductQuantity(ProductModel product)
  {
    UserCollectionManager instance = SingletonBehaviour<UserCollectionManager>.s_instance as UserCollectionManager;
    if (instance == null)
      return;
    // The product must already be in the collection, or the indexer throws KeyNotFoundException.
    UserCollectionManager.SetProductQuantity(product, instance._userCollection[product] + 1);
  }

  public static void DecrementProductQuantity(ProductModel product)
  {
    UserCollectionManager instance = SingletonBehaviour<UserCollectionManager>.s_instance as UserCollectionManager;
    if (instance == null)
      return;
    UserCollectionManager.SetProductQuantity(product, instance._userCollection[product] - 1);
  }

  public static void RemoveProduct(ProductModel product)
  {
    UserCollectionManager instance = SingletonBehaviour<UserCollectionManager>.s_instance as UserCollectionManager;
    if (instance == null)
      return;
    instance._userCollection.Remove(product);
  }

  public static bool IsAllOwned(IEnumerable<ProductModel> products, bool checkEquivalentProducts = false)
  {
    if (SingletonBehaviour<UserCollectionManager>.s_instance == null)
      return false;
    if (products != null)
    {
      foreach (ProductModel product in products)
      {
        if (!UserCollectionManager.IsOwned(product, checkEquivalentProducts))
          return false;
      }
    }
    return true;
  }

  public static bool IsOneOwned(IEnumerable<ProductModel> products, bool checkEquivalentProducts = false)
  {
    // Unlike IsAllOwned, a null or empty list returns false.
    if (SingletonBehaviour<UserCollectionManager>.s_instance == null || products == null)
      return false;
    foreach (ProductModel product in products)
    {
      if (UserCollectionManager.IsOwned(product, checkEquivalentProducts))
        return true;
    }
    return false;
  }

  public static bool IsOwned(ProductModel product, bool checkEquivalentProduct = false)
  {
    UserCollectionManager instance = SingletonBehaviour<UserCollectionManager>.s_instance as UserCollectionManager;
    if (instance == null)
      return false;
    // Only a positive quantity counts as owned, so a product kept at 0 is not owned.
    bool isOwned = instance._userCollection.ContainsKey(product) && instance._userCollection[product] > 0;
    // Equivalent codes are checked only when the product itself is not owned and the caller asked
    // for them. Each code is resolved through the database, and codes with no product are skipped.
    if (!isOwned && checkEquivalentProduct && product.HasEquivalentProductCodes)
    {
      foreach (string equivalentProductCode in product.EquivalentProductCodes)
      {
        ProductModel productByCode = MoMDBManager.DB.GetProductByCode(equivalentProductCode);
        if (productByCode != null && instance._userCollection.ContainsKey(productByCode) && instance._userCollection[productByCode] > 0)
          return true;
      }
    }
    return isOwned;
  }

  public static int Quantity(ProductModel p)
  {
    UserCollectionManager instance = SingletonBehaviour<UserCollectionManager>.s_instance as UserCollectionManager;
    if (instance == null)
      return 0;
    // Uses IsOwned without equivalents, so a product owned only through an equivalent code reports
    // 0.
    return UserCollectionManager.IsOwned(p) ? instance._userCollection[p] : 0;
  }
}
