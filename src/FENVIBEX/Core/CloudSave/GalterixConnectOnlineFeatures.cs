/*
 * Grants, removes and checks string tags on the logged-in user's account through REST endpoints
 * that all go through the application's OAuth gate. Granting and removing are asynchronous. Each
 * builds an endpoint and executes it; on success the gate refreshes the user details and then
 * calls DisplayOnlineFeatures, and on failure the error is only logged. HasTag reads the cached
 * Features list on those user details, so it reflects the last refresh rather than asking the
 * server. Receipts passed to AddTag are prefixed with the platform name from GetCurrentPlatform.
 */
using System.Collections.Generic;
using System.Linq;
using TorsaNix.Foundation;
using TorsaNix.Network;
using TorsaNix.Network.RestApi;

namespace FENVIBEX.Core.CloudSave
{
	public class GalterixConnectOnlineFeatures {

        protected static void AddTag(string tag, string receipt = null) {
            
            // A receipt counts as present only when it is non-null, not the literal text "null"
            // and not blank. Only then is the platform prefix added, so "abc" becomes "steamabc".
            // Otherwise it is passed on unchanged, possibly as null.
            if (receipt != null && receipt != "null" && receipt.Trim() != "")
            {
                receipt = GetCurrentPlatform() + receipt;
            }
             
            var userOnlineFeatureGiveEndpoint = new UserOnlineFeatureGiveEndpoint(tag, receipt, CoreApplication.Instance.OAuthGate);
            userOnlineFeatureGiveEndpoint.Execute((webError) => {
                if (webError == null) {
					CoreApplication.Instance.OAuthGate.UpdateUserDetails(() => {
                        DisplayOnlineFeatures();
                    });
                } else {
                    // In this format string, index 4 is the web status and index 3 the error text.
                    // The receipt logged here already carries the platform prefix.
                    FENVIBEXDebug.LogError(string.Format("Error {4} while granting '{0}' with receipt hash '{1}' to {2} : {3}", tag, receipt, CoreApplication.Instance.OAuthGate.UserDetails.LoginName, webError.error, webError.status));
                }
            });
        }

        protected static void RemoveTag(string tag) {
            
            // The removal request carries a one-element array holding just this tag and is
            // addressed by the current user's id.
            var userOnlineFeatureAddRemoveFeaturesEndpoint = new UserOnlineFeatureAddRemoveFeaturesEndpoint(CoreApplication.Instance.OAuthGate.UserDetails.UserId, null, new []{tag}, CoreApplication.Instance.OAuthGate);
            userOnlineFeatureAddRemoveFeaturesEndpoint.Execute((webError) => {
                if (webError == null) {
					CoreApplication.Instance.OAuthGate.UpdateUserDetails(() => {
                        DisplayOnlineFeatures();
                    });
                } else {
                    FENVIBEXDebug.LogError(string.Format("Error {3} while removing '{0}' from user {1} : {2}", tag, CoreApplication.Instance.OAuthGate.UserDetails.LoginName, webError.error, webError.status));
                    FENVIBEXDebug.LogError("This error is likely because we are trying to remove the DLC from the user account, but it won't work if the associated tag has a receipt tied to it.");
                }
            });
        }

        public static void GetReceipts() {
            var userOnlineFeatureGetReceiptsEndpoint = new UserOnlineFeatureGetReceiptsEndpoint("3", CoreApplication.Instance.OAuthGate.UserDetails.UserId, CoreApplication.Instance.OAuthGate);
            // Only the error case is handled; the returned data is used only in the error log
            // message.
            userOnlineFeatureGetReceiptsEndpoint.Execute((data, webError) => {
                if (webError != null) {
                    FENVIBEXDebug.LogError(string.Format("Error {3} while granting '{0}' to {1} : {2}", data, CoreApplication.Instance.OAuthGate.UserDetails.LoginName, webError.error, webError.status));
                }
            });
        }

        public static bool HasTag(string tag) {
            // Reads the cached feature list, so a tag granted by AddTag shows up here only after
            // its UpdateUserDetails callback has run.
            return CoreApplication.Instance.OAuthGate.UserDetails.Features.Contains(tag);
        }
        
        protected static void DisplayOnlineFeatures() {
            var features = new List<string>(CoreApplication.Instance.OAuthGate.UserDetails.Features);
        }

        protected static string GetCurrentPlatform() {
            // Always returns "steam", so every receipt prefix added in AddTag is that string.
            return "steam";
        }
    }
}
