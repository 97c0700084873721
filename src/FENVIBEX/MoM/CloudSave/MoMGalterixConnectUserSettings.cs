/*
 * Tracks whether the user acknowledged login. The answer is stored under the key
 * "LOGIN_ACKNOWLEDGED" in the account's "mom" game data and cached in the static
 * LoginAcknowledged. Writing sends the value to the account and updates the cache at once. Reading
 * is a coroutine: it waits for user details to exist, runs the fetch, and yields each frame until
 * the endpoint finishes. Reset clears the cache so the next read fetches again.
 */
using System.Collections;
using System.Collections.Generic;
using TorsaNix.Foundation;
using TorsaNix.Network;
using TorsaNix.Network.RestApi;
using FENVIBEX.Core;

namespace FENVIBEX.MoM.CloudSave
{
    public class MoMGalterixConnectUserSettings : Core.CloudSave.GalterixConnectUserSettings {

        protected const string kProductPrefix = "PRODUCT_";
        
        protected const string kLoginAcknowledged = "LOGIN_ACKNOWLEDGED";

        /// <summary>
        /// Cached result of the account lookup, also set when the user answers; once true, further
        /// fetches are skipped until Reset.
        /// </summary>
        public static bool LoginAcknowledged;

        public static void Reset()
        {
            LoginAcknowledged = false;
        }
        
        public static void SetLoginAcknowledgedToAccount(bool enabled) {
            SetUserSettingToAccount(kLoginAcknowledged, enabled);
            // The cache is set immediately, without waiting for the account request to finish.
            LoginAcknowledged = enabled;
        }
        
        public static IEnumerator CoroutineGetLoginAcknowledgedFromAccount() {
            
            if (!LoginAcknowledged)
            {
                yield return CoroutineGetUserSettingFromAccount(kLoginAcknowledged);
            }
        }
        
        protected static IEnumerator CoroutineGetUserSettingFromAccount(string userSetting) {
            
            var userGameDataEndPoint = new UserGameDataGetEndpoint("mom", CoreApplication.Instance.OAuthGate);
            // Polls each frame until user details are present; only then is the request executed.
            while (CoreApplication.Instance.OAuthGate.UserDetails == null) {
                yield return null;
            }
            userGameDataEndPoint.Execute((data, webError) => {
                if (webError == null) {
                    // Empty data or a missing key leaves LoginAcknowledged unchanged, while a
                    // value that is not a bool string sets it to false.
                    if (!FENVIBEXTools.IsNullOrEmpty(data) && data.ContainsKey(userSetting)) {
                        bool parseOut;
                        if (bool.TryParse(data[userSetting], out parseOut))
                        {
                            LoginAcknowledged = parseOut;   
                        }
                        else
                        {
                            LoginAcknowledged = false;
                        }
                    }
                } else {
                    FENVIBEXDebug.LogError(string.Format("Error {2} while updating UserSettings for user '{0}' : {1}", CoreApplication.Instance.OAuthGate.UserDetails.LoginName, webError.error, webError.status));
                    LoginAcknowledged = false;
                }
            });
            
            // Keeps the coroutine alive until the request completes, so a caller that yields on it
            // sees the updated flag afterwards.
            while (!userGameDataEndPoint.IsFinished())
            {
                yield return null;
            }
        }

    }
}
