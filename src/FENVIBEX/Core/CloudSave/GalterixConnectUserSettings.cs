/*
 * Stores boolean user settings as string key/value pairs in the account's game data under the app
 * id "mom", and reads them back. A setting is sent as a one-entry dictionary holding the bool's
 * text form. Reading asks the account first. When no parseable value comes back, it falls back to
 * the local player-prefs value and writes that value to the account. GetFromAccount checks its
 * dictionary right after Execute returns, so it finds a value only if the endpoint callback has
 * already filled it by then.
 */
using System.Collections.Generic;
using TorsaNix.Foundation;
using TorsaNix.Network;
using TorsaNix.Network.RestApi;

namespace FENVIBEX.Core.CloudSave {
    public class GalterixConnectUserSettings {

        protected static void SetUserSettingToAccount(string userSetting, bool enabled) {
            Dictionary<string, string> gameData = new Dictionary<string, string>();
            // bool.ToString gives "True" or "False", which bool.TryParse in GetFromAccount reads
            // back.
            gameData.Add(userSetting, enabled.ToString());
            SetOnAccount("mom", gameData);
        }
        
        protected static bool GetUserSettingFromAccount(string userSetting) {
            
            var persist = GetFromAccount("mom", userSetting);
            // Null means the account gave no parseable value for this key. The local player-prefs
            // bool is then used and pushed to the account, so later reads can find it there.
            if (persist == null) {
                persist = FENVIBEXPlayerPrefs.GetBool(userSetting);
                SetUserSettingToAccount(userSetting, (bool) persist);
            }

            // persist is non-null here: it holds either the account value or the player-prefs
            // bool, so the cast cannot fail.
            return (bool) persist;
        }

        protected static void SetOnAccount(string appId, Dictionary<string, string> userPrefs) {

            var userGameDataEndPoint = new UserGameDataSetEndpoint(appId, userPrefs, CoreApplication.Instance.OAuthGate);
            userGameDataEndPoint.Execute((data, webError) => {
                if (webError != null) {
                    FENVIBEXDebug.LogError(string.Format("Error {2} while updating UserSettings for user '{0}' : {1}", CoreApplication.Instance.OAuthGate.UserDetails.LoginName, webError.error, webError.status));
                }
            });
        }

        protected static bool? GetFromAccount(string appId, string userSetting) {
            Dictionary<string, string> returnedGameData = new Dictionary<string, string>();
            
            var userGameDataEndPoint = new UserGameDataGetEndpoint(appId, CoreApplication.Instance.OAuthGate);
            userGameDataEndPoint.Execute((data, webError) => {
                if (webError == null) {
                    // On success the whole returned dictionary replaces the empty one created
                    // above.
                    returnedGameData = data;
                } else {
                    FENVIBEXDebug.LogError(string.Format("Error {2} while updating UserSettings for user '{0}' : {1}", CoreApplication.Instance.OAuthGate.UserDetails.LoginName, webError.error, webError.status));
                }
            });
            
            // Needs a non-empty dictionary that contains the key. bool.TryParse ignores case, but
            // any stored text other than true or false yields null.
            if (!FENVIBEXTools.IsNullOrEmpty(returnedGameData) && returnedGameData.ContainsKey(userSetting)) {
                bool parseOut;
                if (bool.TryParse(returnedGameData[userSetting], out parseOut))
                {
                    return parseOut;   
                }
            }

            return null;
        }

    }
}
