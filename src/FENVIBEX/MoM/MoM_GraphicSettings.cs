/*
 * Graphics options panel. Show copies fullscreen, vsync, resolution and quality from
 * GraphicSettings into the controls and fills both popups. Each control's change handler writes
 * its new value straight back to GraphicSettings and updates the matching label, so nothing waits
 * for a confirm step.
 */
using System;
using System.Collections.Generic;

using FENVIBEX.Common;

using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MoM_GraphicSettings : UITweenShowHide
    {
        #region Inspector Variables
        [Header("Resolution")]
        [SerializeField]
        UIToggle ToggleFullScreen;
        [SerializeField]
        UIScrollablePopupList ScrollablePopupResolution;
        [SerializeField]
        UILabel LabelSelectedResolution;

        [Header("Quality")]
        [SerializeField]
        FENVIBEX_UIPopupList PopupQuality;
        [SerializeField]
        UILabel LabelSelectedQuality;
        [SerializeField]
        UIToggle ToggleVSync;
        #endregion

        #region UITweenShowHide
        public override void Show(bool tween)
        {
            // Controls are loaded before the base show, so the panel appears with the current
            // values.
            LoadSettings();

            base.Show(tween);
            FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_Button1);

            this.SetupResolutionPopup(GraphicSettings.Resolution);
            this.SetupQualityPopup(GraphicSettings.Quality);
        }

        public override void Hide(bool tween = true)
        {
            base.Hide(tween);
        }
        #endregion

        #region Inspector Dialog

        public void OnBackButtonClicked()
        {
            ScrollablePopupResolution.Close();
            Hide();
        }

        public void OnToggleFullscreenChanged()
        {
            if (ToggleFullScreen != null)
            {
                FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_Button1);
                // After turning fullscreen on, the resolution popup and label are refreshed from
                // GraphicSettings.Resolution.
                GraphicSettings.Fullscreen = ToggleFullScreen.value;
                if (GraphicSettings.Fullscreen)
                {
                    string resolution = GraphicSettings.Resolution;
                    ScrollablePopupResolution.value = resolution;
                    LabelSelectedResolution.text = resolution;
                }
            }
        }

        public void OnPopupResolutionChanged()
        {
            // Skips null and unchanged values. After applying a resolution, the fullscreen toggle
            // is set to whatever GraphicSettings.Fullscreen then reports.
            if (ScrollablePopupResolution.value != null && ScrollablePopupResolution.value != GraphicSettings.Resolution)
            {
                FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_Button2);
                GraphicSettings.Resolution = ScrollablePopupResolution.value;
                LabelSelectedResolution.text = ScrollablePopupResolution.value;
                ToggleFullScreen.value = GraphicSettings.Fullscreen;
            }
        }

        public void OnPopupQualityChanged()
        {
            if (PopupQuality.value != null)
            {
                // Quality is the index of the chosen label, e.g. items Low, Medium, High with
                // "High" selected gives 2.
                int quality = PopupQuality.items.IndexOf(PopupQuality.value);
                if (quality != GraphicSettings.Quality)
                {
                    FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_Button1);
                    GraphicSettings.Quality = quality;
                    LabelSelectedQuality.text = PopupQuality.value;
                }
            }
        }

        public void OnToggleVSyncChanged()
        {
            if (ToggleVSync != null)
            {
                FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_Button1);
                GraphicSettings.VSync = ToggleVSync.value;
            }
        }
        #endregion

        #region Private Functions
        private void SetupResolutionPopup(string curResolution)
        {
            ScrollablePopupResolution.items = GraphicSettings.ResolutionLabels;
            // A resolution not in the list gives -1, which Max turns into 0. The popup value is
            // replaced only for a match past index 0, while the label always shows curResolution.
            int indx = Mathf.Max(ScrollablePopupResolution.items.IndexOf(curResolution), 0);
            if (indx > 0)
            {
                ScrollablePopupResolution.value = ScrollablePopupResolution.items[indx];
            }

            LabelSelectedResolution.text = curResolution;
        }

        /// <summary>
        /// curQuality indexes the localized labels directly, so it must lie within the list or
        /// indexing throws.
        /// </summary>
        private void SetupQualityPopup(int curQuality)
        {
            List<string> qualityLevels = GraphicSettings.LocalizedQualityLabels;
            this.PopupQuality.items = qualityLevels;
            this.PopupQuality.itemData = new List<System.Object>(qualityLevels);
            this.PopupQuality.value = this.PopupQuality.items[curQuality];
            this.LabelSelectedQuality.text = qualityLevels[curQuality];
        }

        /// <summary>
        /// Resolution popup value is set here, and SetupResolutionPopup later rebuilds the list of
        /// items.
        /// </summary>
        private void LoadSettings()
        {
            ToggleFullScreen.value = GraphicSettings.Fullscreen;
            ToggleVSync.value = GraphicSettings.VSync;
            ScrollablePopupResolution.value = GraphicSettings.Resolution;
        }
        #endregion
    }
}
