/*
 * Shows and hides a "no connection" panel by fading a TweenAlpha in and out, with a sound for
 * each. The panel is turned off only after the reverse fade finishes.
 */
using System.Collections.Generic;
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.JIME.CloudSave
{
    public class UINoConnection : MonoBehaviour
    {
        [SerializeField]
        TweenAlpha PanelNoConnection;

        public void Show()
        {
            AudioController.PlaySound(SoundID.UI_PaperSlideIn);

            // The panel is activated before the tween restarts, because components on an inactive
            // GameObject do not update.
            this.PanelNoConnection.gameObject.SetActive(true);
            FENVIBEXTools.ResetPlayForward(this.PanelNoConnection);

            // clear OnFinished delegates so there's no conflicts between calls
            this.PanelNoConnection.onFinished = new List<EventDelegate>();
        }

        public void Hide()
        {
            AudioController.PlaySound(SoundID.UI_PaperSlideOut);

            // Turning the panel off is deferred until the reverse fade ends. Show emptied the
            // list, so this is the only finished callback.
            this.PanelNoConnection.SetOnFinished(OnNoConnectionHidden);
            this.PanelNoConnection.PlayReverse();
        }

        private void OnNoConnectionHidden()
        {
            this.PanelNoConnection.gameObject.SetActive(false);
            // Dropping the list means the next Show has to assign a new one, which it does.
            this.PanelNoConnection.onFinished = null;
        }

        public void OnContinueClicked()
        {
            AudioController.PlaySound(SoundID.UI_Button1);

            // A click plays the button sound, and then Hide plays its own slide-out sound.
            Hide();
        }
    }
}
