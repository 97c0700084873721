/*
 * Sets the UILabel on the same object to the app version at start, either on its own or inside the
 * localized update-version text.
 */
using UnityEngine;
using FENVIBEX.Common;

public class UIVersion : MonoBehaviour 
{
    public bool isUpdateLabel = false;

    void Start()
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null)
        {
            if (isUpdateLabel)
            {
                label.text = Localization.Format("UI_UPDATE_VERSION", Version.AppVersion);
            }
            else
            {
                label.text = Version.AppVersion;
            }
        }
    }
}
