/*
 * Runs the dialog where a save slot differs between the device and the cloud. It fills labels with
 * both scenario names and their last-modified times, each tagged newer or older, and fades the
 * panel in and out. The player's answer is stored once in UploadToCloudChoice. The two button
 * handlers ignore later clicks until Reset or the setter clears the value.
 */
using System;
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.JIME.CloudSave
{
    public class UISaveSlotConflict : MonoBehaviour
    {
        [SerializeField]
        TweenAlpha PanelSaveSlotConflict;

        [SerializeField]
        UILabel LabelLocalScenarioName;

        [SerializeField]
        UILabel LabelCloudScenarioName;

        [SerializeField]
        UILabel LabelLocalLastModified;

        [SerializeField]
        UILabel LabelRemoteLastModified;

        // Decision result
        bool? _uploadToCloudChoice = null;
        /// <summary>
        /// Null means no choice yet, true means upload and false means download. The public setter
        /// lets a caller clear or force the choice without calling Reset.
        /// </summary>
        public bool? UploadToCloudChoice
        {
            get { return this._uploadToCloudChoice; }
            set { this._uploadToCloudChoice = value; }
        }

        /// <summary>
        /// The null check lets this be asked before the panel is wired. activeInHierarchy is also
        /// false when a parent object is inactive.
        /// </summary>
        public bool IsVisible => this.PanelSaveSlotConflict != null && this.PanelSaveSlotConflict.gameObject.activeInHierarchy;

        public void Show()
        {
            this.PanelSaveSlotConflict.gameObject.SetActive(true);
            // Clears the callbacks so that a deactivation left by an earlier Hide does not fire
            // when this fade-in finishes.
            this.PanelSaveSlotConflict.onFinished.Clear();
            FENVIBEXTools.ResetPlayForward(this.PanelSaveSlotConflict);
        }

        public void Hide()
        {
            this.PanelSaveSlotConflict.SetOnFinished(OnSaveConflictHidden);
            this.PanelSaveSlotConflict.PlayReverse();
        }

        public void Reset()
        {
            // These are placeholder texts until FillConflictUI replaces them.
            this.LabelLocalScenarioName.text = "Local Scenario";
            this.LabelCloudScenarioName.text = "Cloud Scenario";

            // set to large value so it always shows red
            this.LabelLocalLastModified.text = "9999999999999999999";
            this.LabelRemoteLastModified.text = "9999999999999999999";

            // Clearing the choice re-enables the one-time button handlers.
            this._uploadToCloudChoice = null;
        }

        public void FillConflictUI(int slotIndex, string localScenarioName, string cloudScenarioName,
                                   long localTimestamp, long remoteTimestamp)
        {
            this.LabelLocalScenarioName.text = localScenarioName;
            this.LabelCloudScenarioName.text = cloudScenarioName;

            // Display local timestamp on LabelLocalLastModified first
            string lastModified = Localization.Get("CLOUD_LAST_MODIFIED");
            // Czech is stored as "cz"; its culture name is "cs".
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", "en").Replace("cz", "cs"));
            // Ties favour local: when both timestamps are equal, >= marks local NEWER and the
            // strict > below marks remote OLDER, so exactly one side reads newer. The culture used
            // for formatting comes from the stored language preference, which defaults to "en".
            string whichIsNewer = Localization.Get(localTimestamp >= remoteTimestamp ? "CLOUD_NEWER" : "CLOUD_OLDER");
            // Timestamps are read as DateTime ticks. A negative value, or one past
            // DateTime.MaxValue.Ticks, makes the constructor throw.
            string localModifiedString = new DateTime(localTimestamp).ToString(culture.DateTimeFormat.FullDateTimePattern, culture);
            // Produces "<last modified text> - [b]<newer or older>[/b]" with the full date and
            // time on the next line. The [b] tags bold the status word in the label.
            this.LabelLocalLastModified.text = string.Format("{0} - [b]{1}[/b]\n{2}", lastModified, whichIsNewer, localModifiedString);

            // Display remote timestamp next
            whichIsNewer = Localization.Get(remoteTimestamp > localTimestamp ? "CLOUD_NEWER" : "CLOUD_OLDER");
            string remoteModifiedString = new DateTime(remoteTimestamp).ToString(culture.DateTimeFormat.FullDateTimePattern, culture);
            this.LabelRemoteLastModified.text = string.Format("{0} - [b]{1}[/b]\n{2}", lastModified, whichIsNewer, remoteModifiedString);
        }

        private void OnSaveConflictHidden()
        {
            this.PanelSaveSlotConflict.gameObject.SetActive(false);
            this.PanelSaveSlotConflict.onFinished.Clear();
        }

        /// <summary>
        /// Once either button has set a value, further clicks on either are ignored until the
        /// choice is cleared.
        /// </summary>
        public void OnUploadToGalterixConnect()
        {
            // Allow to choose only once.
            if (!this._uploadToCloudChoice.HasValue)
            {
                this._uploadToCloudChoice = true;
            }
        }

        /// <summary>
        /// Records false, the download choice, under the same once-only rule.
        /// </summary>
        public void OnDownloadToDevice()
        {
            // Allow to choose only once.
            if (!this._uploadToCloudChoice.HasValue)
            {
                this._uploadToCloudChoice = false;
            }
        }
    }
}
