/*
 * Maps game content onto account tags: DLC scenarios become "mom-dlc-<id>" and products become
 * "mom-product-<code>". SyncDLCs pushes locally bought in-app scenarios to the account, using the
 * store's receipt hash as proof. SyncUserCollection reconciles the user's local product collection
 * with the product tags on the account. The add and remove helpers first check HasTag, which reads
 * the cached account features, and skip the request when the cache already agrees.
 */
using System.Collections.Generic;
using FENVIBEX.Core.CloudSave;

namespace FENVIBEX.MoM.CloudSave
{
    public class MoMGalterixConnectOnlineFeatures : GalterixConnectOnlineFeatures {

        private const string kdlcTag = "mom-dlc-";
        private const string kProductTag = "mom-product-";
        
        public static void SyncDLCs() {
            // Nothing is synced when offline or logged out.
            if(CloudSaveController.HasInternetAndLoggedToGalterixConnect)
            {
                foreach (Scenario each in MoMDBManager.DB.GetAvailableScenarios(false)) {
                    if (each.IsIAP) {
                        // Only scenarios not yet tagged are considered; for example, id 3 gives
                        // the tag "mom-dlc-3".
                        if (!HasTag(kdlcTag + each.Id.ToString())) {
                            if (FENVIBEX.Common.PersistantGameObject.Instance != null && FENVIBEX.Common.PersistantGameObject.Instance.IAPManager != null) {
                                string receipt = FENVIBEX.Common.PersistantGameObject.Instance.IAPManager.GetProductHash(each.GetSKU());

                                // Same non-empty receipt test as AddTag, so a scenario without a
                                // store receipt is never granted.
                                if (receipt != null && receipt != "null" && receipt.Trim() != "") {
                                    AddDLCToAccount(each.Id, receipt);
                                }
                            }
                        }
                    }
                }

                DisplayOnlineFeatures();
            }
        }
    
        
        public static void AddDLCToAccount(int id, string receipt) {
            var tag = kdlcTag + id;
            if (!HasTag(tag)) {
                AddTag(tag, receipt);   
            }
        }
        
        public static void RemoveDLCFromAccount(int id) {
            var tag = kdlcTag + id;
            if (HasTag(tag)) {
                RemoveTag(tag);   
            }
        }
        
        public static bool IsCampaignUnlocked(int id) {
            return HasTag(kdlcTag + id);
        }

        
        
        public static void SyncUserCollection()
        {
            var products = MoMDBManager.DB.GetProducts();
            if (products != null)
            {
                // Set only when the account holds a product tag that the local collection lacks.
                bool bChanged = false;
                List<ProductModel> removeProducts = new List<ProductModel>();
                foreach (var product in products)
                {
                    if (product != null)
                    {
                        var productTag = kProductTag + product.ProductCode;
                        var hasTag = HasTag(productTag);
                        var hasInCollection = UserCollectionManager.IsOwned(product, false);

                        // Owned locally but not tagged: the tag is granted without any receipt.
                        if (hasInCollection && !hasTag)
                        {
                            AddTag(productTag);
                        }

                        else if (!hasInCollection && hasTag)
                        {
                            // Tagged on the account but missing locally: its local quantity is set
                            // to 1 below, so the account tag wins and is not removed.
                            removeProducts.Add(product);
                            bChanged = true;
                        }
                    }
                }

                if (bChanged)
                {
                    foreach (var removeProduct in removeProducts)
                    {
                        UserCollectionManager.SetProductQuantity(removeProduct, 1);
                    }
                    // Saving and then reloading reads back the quantities just written.
                    UserCollectionManager.SaveUserCollection();
                    UserCollectionManager.LoadUserCollection();
                }

                DisplayOnlineFeatures();
            }
        }
        
        
        public static void AddProductToAccount(string id) {
            var tag = kProductTag + id;
            if (!HasTag(tag)) {
                AddTag(tag);   
            }
        }
        
        public static void RemoveProductFromAccount(string id) {
            var tag = kProductTag + id;
            if (HasTag(tag)) {
                RemoveTag(tag);   
            }
        }
        
    }
}
