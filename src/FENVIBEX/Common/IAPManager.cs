/*
 * Tracks which paid content the player owns by combining Unity IAP, Steam DLC ownership, a
 * device-bound marker saved in player prefs and a cloud campaign unlock lookup. Initialize must be
 * called first. It creates the owned-SKU list, registers every SKU with Unity IAP as a
 * non-consumable, and starts a coroutine that waits for Steam and then checks each SKU's DLC.
 * Every confirmed purchase goes through CompletePurchase, whether it comes from that startup
 * check, a Steam DLC-installed callback or a Unity IAP purchase. CompletePurchase raises
 * PurchaseProcessFinished, adds the SKU to the in-memory list and saves its hash, and HasPurchased
 * later reads those records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;
using Steamworks;
using UnityEngine.Assertions;
using FENVIBEX.MoM.CloudSave;
using FENVIBEX.Core.CloudSave;

namespace FENVIBEX.Common
{
    public class IAPManager : MonoBehaviour, IDetailedStoreListener
    {
        public delegate void PurchaseFailedDescriptionDelegate( Product p, UnityEngine.Purchasing.Extension.PurchaseFailureDescription failDesc );
        public delegate void PurchaseProcessFailedDelegate( Product p, PurchaseFailureReason error );
        public delegate void PurchaseProcessFinishedDelegate( string sku );
        public event PurchaseProcessFinishedDelegate PurchaseProcessFinished;
        public event PurchaseProcessFailedDelegate PurchaseProcessFailed;
        public event PurchaseFailedDescriptionDelegate PurchaseFailedDescription;

        IStoreController m_Controller;                      // The Unity Purchasing system.
        IExtensionProvider m_Extensions;                    // The store-specific Purchasing subsystems.
        Product m_PendingPurchase;

        ConfigurationBuilder m_Builder;
        List<ProductDefinition> m_AllProducts;
        /// <summary>
        /// Holds the SKUs confirmed during this session. It stays null until Initialize runs, which
        /// is why CompletePurchase and HasPurchased check it for null.
        /// </summary>
        List<string> m_PurchasedSKUs;
        /// <summary>
        /// Kept in a field so the Steam callback registration stays referenced, and is not
        /// collected, for as long as the manager lives.
        /// </summary>
        Callback<DlcInstalled_t> m_DlcInstalledCallback;


        #region Public Methods
        /// <summary>
        /// Creates m_PurchasedSKUs before either store starts, because both the Unity IAP callbacks
        /// and the Steam coroutine record SKUs into it. The SKU sequence is enumerated twice, here
        /// and again in LoadSteamPurchaseReceipts some frames later, so it must be safe to
        /// enumerate more than once.
        /// </summary>
        public void Initialize( IEnumerable<string> productSKUs )
        {
            m_PurchasedSKUs = new List<string>( 4 );
            m_Builder = ConfigurationBuilder.Instance( StandardPurchasingModule.Instance() );
            foreach( string sku in productSKUs ) m_Builder.AddProduct( sku, ProductType.NonConsumable );
            UnityPurchasing.Initialize( this, m_Builder );
            StartCoroutine( CoroutineInitializeSteam( productSKUs ) );            
        }

        /// <summary>
        /// Opens the Steam store page for the SKU's app id, in the Steam overlay when it is enabled
        /// and otherwise in the system browser. Nothing is recorded here: ownership arrives later
        /// through OnDlcInstalled or the startup DLC check.
        /// </summary>
        public void PurchaseProduct(Scenario model)
        {
            string sku = model.GetSKU();
            if (SteamUtils.IsOverlayEnabled() == false)
            {
                Application.OpenURL(@"https://store.steampowered.com/app/" + GetSteamAppId(sku).ToString());
            }
            else
            {
                SteamFriends.ActivateGameOverlayToStore(new AppId_t(GetSteamAppId(sku)), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
            }       
        }

        /// <summary>
        /// Acts only when Steam is initialized and the platform is iPhone. The result is passed to
        /// OnRestore, which only logs failures.
        /// </summary>
        public void RestorePurchases()
        {
            if( IsInitialized() )
            {
                if( CanRestorePurchases() == true )
                {
                    m_Extensions.GetExtension<IAppleExtensions>().RestoreTransactions(( success, error ) => OnRestore( success, error ));
                }
            }
            else
            {
                Debug.LogError( "IAPManager is not initialized" );
            }
        }

        public void OnRestore( bool success, string error )
        {
            if( success == false )
            {
                Debug.Log( "IAPManager: Restoration failed...\n Error: " + error );
            }
        }

        public string GetPriceString( string sku )
        {
            return Localization.Get( "UI_IAP_BUY" );
        }

        /// <summary>
        /// Returns true only when Steam is initialized, the SKU is non-empty, and the Unity IAP
        /// product catalog has a product with that id.
        /// </summary>
        public bool IsIAPSKU( string sku )
        {
            if( IsInitialized() == false )
            { 
                return false; 
            }

            if( string.IsNullOrEmpty( sku ) == true )
            { 
                return false; 
            }

            return ( m_Controller != null && m_Controller.products != null && m_Controller.products.WithID( sku ) != null );
        }

        /// <summary>
        /// Checks the ownership sources in a fixed order and returns at the first hit. The order is
        /// the saved hash in player prefs, then this session's SKU list, then the cloud campaign
        /// unlock for model.Id when the player is online and logged in, and last the Unity IAP
        /// product receipt. A saved value counts only if it matches the hash recomputed for this
        /// SKU on this device.
        /// </summary>
        public bool HasPurchased( Scenario model )
        {
            string sku = model.GetSKU();
            string key = GetPlayerPrefKey( sku );
            if( FENVIBEXPlayerPrefs.HasKey( key ) && VerifyPurchaseHash( sku, FENVIBEXPlayerPrefs.GetString( key ) ) )
            {
                return true;
            }

            if( m_PurchasedSKUs != null && m_PurchasedSKUs.Contains( sku ) )
            {
                return true;
            }

            if ( CloudSaveController.HasInternetAndLoggedToGalterixConnect && MoMGalterixConnectOnlineFeatures.IsCampaignUnlocked(model.Id) )
            {
                return true;
            }


            if ( m_Controller == null )
            {
                return false;
            }

            Product product = m_Controller.products.WithID( sku );
            if( product == null || product.hasReceipt == false || string.IsNullOrEmpty( product.receipt ) )
            {
                return false;
            }

            return IsValidReceipt( product.receipt ) && m_PurchasedSKUs.Contains( sku );
        }

        /// <summary>
        /// Returns the device-bound hash when a matching saved marker exists. Otherwise it falls
        /// through to the Unity IAP receipt path, which gives null when there is no controller,
        /// product or receipt.
        /// </summary>
        public string GetProductHash( string sku )
        {
            string key = GetPlayerPrefKey( sku );
            if( FENVIBEXPlayerPrefs.HasKey( key ) && VerifyPurchaseHash( sku, FENVIBEXPlayerPrefs.GetString( key ) ) )
            {
                return GetPurchaseHash( sku );
            }

            if( m_Controller == null || m_Controller.products == null )
            {
                return null;
            }

            Product product = m_Controller.products.WithID( sku );
            if( product == null || product.hasReceipt == false || string.IsNullOrEmpty( product.receipt ) )
            {
                return null;
            }

            return GetReceiptHash( GetProductTransactionID( product.receipt, product ) );
        }

        private string GetProductTransactionID(string receipt, Product product)
        {
            return null;
        }

        /// <summary>
        /// Removes only the saved player-prefs marker. The in-memory SKU list keeps the SKU for the
        /// rest of the session.
        /// </summary>
        public void ClearPurchase( string sku )
        {
            if( string.IsNullOrEmpty( sku ) == false )
            {
                FENVIBEXPlayerPrefs.DeleteKey( GetPlayerPrefKey( sku ) );
            }
        }


        public bool CanRestorePurchases()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer;
        }

        public bool IsPendingPurchase()
        {
            return IsInitialized() && m_PendingPurchase != null;
        }
        #endregion  // Public Methods


        #region Protected Methods
        /// <summary>
        /// By default the SKU is read as the decimal Steam app id, so uint.Parse throws for any SKU
        /// that is not a number within uint range; subclasses override this to map other SKUs.
        /// OnDlcInstalled relies on the reverse mapping, turning an installed app id back into its
        /// decimal string.
        /// </summary>
        protected virtual uint GetSteamAppId( string sku ) // IAP Pairs Specific
        {
            return uint.Parse( sku );
        }

        /// <summary>
        /// Runs once after Steam initializes, inside an auth session that is begun before the loop
        /// and ended after it. Each non-empty SKU whose DLC is installed goes through
        /// CompletePurchase. An SKU whose DLC is not installed has its saved marker cleared, so
        /// removed DLC loses its marker on the next successful start.
        /// </summary>
        protected void LoadSteamPurchaseReceipts( IEnumerable<string> skus )
        {
            if( skus == null )
            {
                return;
            }
            CSteamID steamId = SteamUser.GetSteamID();
            byte[] Ticket = new byte[1024];
            uint pcbTicket;
            SteamUser.GetAuthSessionTicket( Ticket,1024, out pcbTicket);
            SteamUser.BeginAuthSession( Ticket, (int)pcbTicket, steamId );
            foreach( string sku in skus )
            {
                if( string.IsNullOrEmpty( sku ) == false )
                {
                    uint appID = GetSteamAppId( sku );
                    if( SteamApps.BIsDlcInstalled( new AppId_t( appID ) ) == true )
                    {
                        Debug.Log( "User has license for the APP_ID: " + appID.ToString() );
                        CompletePurchase( sku );
                    }
                    else
                    {
                        Debug.Log( "User does not have license for the APP_ID: " + appID.ToString() );
                        ClearPurchase( sku );
                    }
                }
            }
            SteamUser.EndAuthSession( steamId );
        }

        /// <summary>
        /// Adds SteamManager to this object, then polls once per frame until it reports
        /// initialized, giving up after 5 seconds of real time, which ignores Time.timeScale. On
        /// timeout the DLC callback is not registered and the SKUs are not checked, so saved
        /// markers stay untouched.
        /// </summary>
        private IEnumerator CoroutineInitializeSteam( IEnumerable<string> productSKUs )
        {
            gameObject.AddComponent<SteamManager>();
            float startTime = Time.realtimeSinceStartup;
            bool timedOut = false;
            while( SteamManager.Initialized == false )
            {
                if( ( Time.realtimeSinceStartup - startTime ) >= 5.0f )
                {
                    timedOut = true;
                    break;
                }
                yield return null;
            }

            if( timedOut == false )
            {
                m_DlcInstalledCallback = Callback<DlcInstalled_t>.Create( OnDlcInstalled );
                LoadSteamPurchaseReceipts( productSKUs );
            }
        }

        /// <summary>
        /// Completes a DLC installed while the game runs, using its app id. The resulting string
        /// matches a registered SKU only when SKUs are decimal app ids, as with the default
        /// GetSteamAppId; for example, app id 123456 completes SKU "123456".
        /// </summary>
        private void OnDlcInstalled( DlcInstalled_t dlcInstalled )
        {
            CompletePurchase( dlcInstalled.m_nAppID.ToString() );
        }

        /// <summary>
        /// Stores the device-bound hash under "IAP_" plus the SKU; HasPurchased and GetProductHash
        /// verify this entry later. Empty SKUs are ignored.
        /// </summary>
        public void SavePuchaseReceipt( string sku )
        {
            if( string.IsNullOrEmpty( sku ) == false )
            {
                FENVIBEXPlayerPrefs.SetString( GetPlayerPrefKey( sku ), GetPurchaseHash( sku ) );
            }
        }
        #endregion  // Protected Methods

        #region Private Methods
        /// <summary>
        /// Readiness here means Steam only. Unity IAP readiness is tracked separately through
        /// m_Controller.
        /// </summary>
        private bool IsInitialized()
        {
            return SteamManager.Initialized;
        }

        private static string GetPlayerPrefKey( string sku )
        {
            return "IAP" + "_" + sku;
        }

        /// <summary>
        /// Computes the MD5 of the UTF-8 bytes of the SKU followed by the device's unique
        /// identifier, written as 32 lowercase hex characters, two per byte. Because the device id
        /// is mixed in, a marker copied to another device fails VerifyPurchaseHash there.
        /// </summary>
        private static string GetPurchaseHash( string sku )
        {
            using( MD5 md5Hash = MD5.Create() )
            {
                byte[] data = md5Hash.ComputeHash( Encoding.UTF8.GetBytes( sku + SystemInfo.deviceUniqueIdentifier ) );
                StringBuilder builder = new StringBuilder();
                for( int i = 0; i < data.Length; ++i )
                {
                    builder.Append( data[ i ].ToString( "x2" ) );
                }
                return builder.ToString();
            }
        }

        private static bool VerifyPurchaseHash( string sku, string hash )
        {
            // Uses string.Compare with ignoreCase set to true, so a stored hash in upper-case hex
            // still matches.
            return ( string.Compare( GetPurchaseHash( sku ), hash, true ) == 0 );
        }

        /// <summary>
        /// Uses the same hex encoding as GetPurchaseHash but hashes only the receipt text; empty or
        /// null input gives null.
        /// </summary>
        private static string GetReceiptHash( string receipt )
        {
            if( string.IsNullOrEmpty( receipt ) )
            {
                return null;
            }

            using( MD5 md5Hash = MD5.Create() )
            {
                byte[] data = md5Hash.ComputeHash( Encoding.UTF8.GetBytes( receipt ) );
                StringBuilder builder = new StringBuilder();
                for( int i = 0; i < data.Length; ++i )
                {
                    builder.Append( data[ i ].ToString( "x2" ) );
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Subscribers run before the SKU is added to the list and saved, so a HasPurchased call
        /// made during the event does not yet see it through those two records. The saved marker is
        /// rewritten on every completion, and any pending purchase is cleared.
        /// </summary>
        private void CompletePurchase( string sku )
        {
            if( PurchaseProcessFinished != null )
            {
                PurchaseProcessFinished( sku );
            }

            if( m_PurchasedSKUs != null )
            {
                FENVIBEXTools.AddUniqueItem( m_PurchasedSKUs, sku );
            }

            SavePuchaseReceipt( sku );
            m_PendingPurchase = null;
        }       
        #endregion

        #region IStoreListener Interface implementation
        /// <summary>
        /// Unity IAP's success callback. Until it runs, m_Controller stays null, and IsIAPSKU,
        /// HasPurchased and GetProductHash treat that as having no store data.
        /// </summary>
        public void OnInitialized( IStoreController controller, IExtensionProvider extensions )
        {
            m_Controller = controller;
            m_Extensions = extensions;
        }

        /// <summary>
        /// An initialization failure is only logged and leaves m_Controller null; the Steam path
        /// does not depend on it.
        /// </summary>
        public void OnInitializeFailed( InitializationFailureReason error )
        {
            Debug.LogWarning( "IAPManager: Initialization Failed... Error: " + error.ToString() );
        }

        public void OnInitializeFailed( InitializationFailureReason error, string message )
        {
            Debug.LogWarningFormat( "IAPManager: Initialization Failed... Error: {0}\nMessage: {1}", error, message );
        }

        /// <summary>
        /// Returning Complete tells Unity IAP that the purchase needs no further confirmation, so
        /// it is not delivered again on later launches.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs e )
        {
            if( IsValidReceipt( e.purchasedProduct.receipt ) )
            {
                CompletePurchase( e.purchasedProduct.definition.id );
            }

            return PurchaseProcessingResult.Complete;
        }

        private bool IsValidRawReceipt( string rawReceipt )
        {
            if( string.IsNullOrEmpty( rawReceipt ) )
            {
                return false;
            }

            return IsValidReceipt( rawReceipt );
        }

        private bool IsValidReceipt( string receipt )
        {
            // Steam
            return true;
        }

        /// <summary>
        /// Forwards the plain failure reason to PurchaseProcessFailed subscribers, if any. The
        /// overload below forwards the detailed failure description to a separate event.
        /// </summary>
        public void OnPurchaseFailed( Product p, PurchaseFailureReason error )
        {
            if( PurchaseProcessFailed != null )
            {
                PurchaseProcessFailed( p, error );
            }
        }

		public void OnPurchaseFailed( Product p, UnityEngine.Purchasing.Extension.PurchaseFailureDescription failureDesc )
        {
            if( PurchaseFailedDescription != null )
            {
                PurchaseFailedDescription( p, failureDesc );
            }
        }
		#endregion // IStoreListener Interface implementation
    }
}
