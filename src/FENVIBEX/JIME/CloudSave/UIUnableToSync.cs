/*
 * Shows a panel explaining why syncing failed, with the reason localized from a key. The panel
 * fades in and out with paper sounds. When the reverse fade finishes, its callback turns the panel
 * off and drops the callback list.
 */
using System.Collections.Generic;
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.JIME.CloudSave
{
    public class UIUnableToSync : MonoBehaviour
    {
        [SerializeField]
        TweenAlpha PanelUnableToSync;

        [SerializeField]
        UILabel LabelReason;

        public void Show()
        {
            AudioController.PlaySound(SoundID.UI_PaperSlideIn);

            this.PanelUnableToSync.gameObject.SetActive(true);
            FENVIBEXTools.ResetPlayForward(this.PanelUnableToSync);
        }

        public void Hide()
        {
            AudioController.PlaySound(SoundID.UI_PaperSlideOut);

            // OnUnableToSyncHidden nulls the list, and Show does not rebuild it. A list is
            // therefore recreated here so SetOnFinished has somewhere to register the hide
            // callback.
            if (this.PanelUnableToSync.onFinished == null)
                this.PanelUnableToSync.onFinished = new List<EventDelegate>();
            this.PanelUnableToSync.SetOnFinished(OnUnableToSyncHidden);
            this.PanelUnableToSync.PlayReverse();
        }

        public void Reset()
        {
            // Empties the reason so an old message is not shown before SetReason runs.
            this.LabelReason.text = "";
        }

        public void SetReason(string key)
        {
            // key is a localization key, not display text.
            this.LabelReason.text = Localization.Get(key);
        }

        private void OnUnableToSyncHidden()
        {
            this.PanelUnableToSync.gameObject.SetActive(false);
            this.PanelUnableToSync.onFinished = null;
        }

        public void OnContinueClicked()
        {
            AudioController.PlaySound(SoundID.UI_Button1);

            Hide();
        }
    }
}
