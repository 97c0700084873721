/*
 * Runs the in-game pause menu as a singleton that starts hidden and fades its panel in and out.
 * Each button that needs a yes/no step goes through ShowConfirmationView, which stores a
 * ConfirmationType and swaps the main menu for the confirmation dialog. ConfirmationConfirm then
 * acts on the stored type, and ConfirmationCancel clears it and brings the main menu back. The
 * message log also takes the main menu's place while it is open. Static helpers let other code
 * change the objective text, the win button and the lose cutscene, and they do nothing when no
 * instance exists.
 */
using FENVIBEX.Common;
using FENVIBEX.MoM;
using System.Collections;
using UnityEngine;

namespace FENVIBEX.MoM
{
    /// <summary>
    /// Main driver for the ingame menu
    /// </summary>
    public class MoM_InGameMenuManager : SingletonBehaviour<MoM_InGameMenuManager>
    {
        #region Fields
        //--------------------------------------------------
        // Fields

        public static Cutscene LoseScenarioCutscene;

        public TweenAlpha CutsceneTransitioner;
        public TweenAlpha PanelTween;
        public GameObject MainMenu;
        public MessageLogView MessageLog;

        public GameObject ConfirmationDialogue;
        public UILabel ConfirmationMessage;
        /// <summary>
        /// Pending action for the confirmation dialog. INVALID means nothing is pending, and
        /// ConfirmationConfirm then falls through its switch without acting.
        /// </summary>
        ConfirmationType _currentConfirmation;

        public UITable MenuTable;
        public UIButton ButtonWin;
        public LocalizedTextNGUI LabelObjectiveTitle;
        public LocalizedTextNGUI LabelObjectiveDescription;
        public UIButton ButtonSaveAndQuit;
        public UILabel LabelConfirmationDialogConfirm;
        #endregion Fields


        #region Protected Functions
        //--------------------------------------------------
        // Protected Functions

        // ::SingletonBehaviour implementation::
        protected override void Initialize()
        {
            // Each new instance resets the static lose cutscene to the default, so a value set for
            // an earlier instance does not carry over. The menu then stays inactive until
            // ShowMenu.
            LoseScenarioCutscene = Cutscene.All_InvestigatorDeath;
            this.gameObject.SetActive(false);
        }
        #endregion Protected Functions


        #region Public Functions
        //--------------------------------------------------
        // Public Functions

        public void ResumeClicked()
        {
	        // If we're reading a message, we don't want to close the menu before the player is inspecting the message
	        if (MessageLog.IsVisible)
		        return;

	        AudioController.PlaySound(SoundID.UI_Button1);
            HideMenu();
        }

        public void MessageLogClicked()
        {
	        AudioController.PlaySound(SoundID.UI_Button1);
	        ToggleMessageLogView(true);
        }

        /// <summary>
        /// Called as an event - delegate from the message log itself.
        /// </summary>
        public void MessageLogClose()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            ToggleMessageLogView(false);
        }

        public void OnButtonSetFireClicked()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            ShowConfirmationView(ConfirmationType.FireConfirmation, "MENU_CONFIRM_FIRE", "UI_CONFIRM");
        }
        /// <summary>
        /// Called as an event on the game over button
        /// </summary>
        public void GameOverClicked()
        {
            ShowConfirmationView(ConfirmationType.GameOver, "MENU_CONFIRM_END", "UI_END_GAME");
        }

        public void LoseScenarioClicked()
        {
            ShowConfirmationView(ConfirmationType.LoseScenario, "MENU_CONFIRM_LOSE", "UI_END_GAME");
        }

        public void QuitScenarioClicked()
        {
	        // Don't open up the menu confirmation when game menu choices are open
			if (MoM_Globals.IsShowingMessage)
				return;
			
            ShowConfirmationView(ConfirmationType.QuitScenario, "MENU_CONFIRM_QUIT", "UI_CONFIRM");
        }

        /// <summary>
        /// Attached to the confirmation dialogue
        /// </summary>
        public void ConfirmationConfirm()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            // Acts on the type stored by the last ShowConfirmationView. Only the fire case stays
            // in play; every other case leaves the scenario.
            switch (_currentConfirmation)
            {
                case ConfirmationType.GameOver:
                    // Returns to the title screen and also wipes the saved game. QuitScenario
                    // leaves that data alone.
                    GameController.QuitToTitlescreen(false);
                    GameData.ClearSavedGameData();
                    break;

                case ConfirmationType.LoseScenario:
                    // Uses the cutscene last set through ChangeLoseScenarioCutscene, or the
                    // default assigned in Initialize.
                    GameController.EndGame(false, LoseScenarioCutscene);
                    break;

                case ConfirmationType.QuitScenario:
                    GameController.QuitToTitlescreen(true);
                    break;

                case ConfirmationType.FireConfirmation:
                    // Sets the flag and fades the menu out. The confirmation dialog is left active
                    // under the hidden panel; the next ShowMenu switches back to the main menu.
                    GameData.IsFireBurning = true;
                    HideMenu();
                    break;
            }
        }

        /// <summary>
        /// Attached to the confirmation dialogue
        /// </summary>
        public void ConfirmationCancel()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            // Clearing the pending type first means a stray confirm arriving after a cancel does
            // nothing.
            _currentConfirmation = ConfirmationType.INVALID;
            this.MainMenu.SetActive(true);
            this.ConfirmationDialogue.SetActive(false);
        }

        public void ShowMenu()
        {
            // Every opening resets to the main menu with nothing pending, whatever state the last
            // close left behind.
            _currentConfirmation = ConfirmationType.INVALID;
            this.PanelTween.gameObject.SetActive(true);
            this.MainMenu.SetActive(true);
            this.ConfirmationDialogue.SetActive(false);

            if (this.ButtonSaveAndQuit != null)
            {
                // The save button is optional. When it is present, it is enabled only while
                // GameController allows saving.
                this.ButtonSaveAndQuit.isEnabled = GameController.CanSave;
            }

            this.PanelTween.PlayForward();
        }

        public void HideMenu()
        {
            // Runs as a coroutine so the panel is deactivated only after the reverse fade has
            // finished.
            StartCoroutine(CoroutineHideMenu());
        }

        /// <summary>
        ///  Shows and hides the message log
        /// </summary>
		private void ToggleMessageLogView(bool isVisible)
		{
			// The log and the main menu are never shown together. The log is opened for the
			// current round from GameData.
			this.MainMenu.SetActive(!isVisible);
			if (isVisible)
				this.MessageLog.Show(GameData.Round);
			else
				this.MessageLog.Hide();
		}

        /// <summary>
        /// Shows the generic confirmation dialogue view.
        /// </summary>
        void ShowConfirmationView(ConfirmationType currentConfirmation, string messageKey, string confirmKey = "UI_CONFIRM")
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            // The type is stored before the panels swap, so ConfirmationConfirm knows what to act
            // on. The confirm label is optional and takes its text from confirmKey.
            _currentConfirmation = currentConfirmation;
            this.ConfirmationMessage.text = Localization.Get(messageKey, true);
            if (LabelConfirmationDialogConfirm != null)
            {
                LabelConfirmationDialogConfirm.text = Localization.Get(confirmKey, true);
            }
            this.MainMenu.SetActive(false);
            this.ConfirmationDialogue.SetActive(true);
        }

        IEnumerator CoroutineHideMenu()
        {
            // Waits for the reverse tween to finish; deactivating earlier would cut the fade
            // short.
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(this.PanelTween));
            this.PanelTween.gameObject.SetActive(false);
        }

        public static void ChangeObjective(LocalizationPacket descriptionKey)
        {
	        var instance = s_instance as MoM_InGameMenuManager;
	        // This helper and EnableWinCondition do nothing when no menu instance exists.
	        if (instance != null)
		        instance.LabelObjectiveDescription.UpdateLocalization(descriptionKey);
        }

        public static void EnableWinCondition(bool enable, Cutscene cutscene)
        {
	        var instance = s_instance as MoM_InGameMenuManager;
	        if (instance != null)
		        instance.ButtonWin.isEnabled = enable;
        }

        public static void ChangeLoseScenarioCutscene(Cutscene cutscene)
        {
        	// Calls made without an instance are dropped. A value stored before an instance
        	// started would be reset by Initialize anyway.
        	if (!InstanceExists)
        		return;
        	LoseScenarioCutscene = cutscene;
        }
        #endregion Public Functions


        private enum ConfirmationType
        {
            /// <summary>
            /// As the zero value, INVALID is also what a never-assigned field holds.
            /// </summary>
            INVALID = 0,
            GameOver,
            LoseScenario,
            QuitScenario,
            FireConfirmation
        }

    }
}
