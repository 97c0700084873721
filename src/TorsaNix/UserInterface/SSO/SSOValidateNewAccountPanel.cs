/*
 * Shows the account validation panel with both toggles cleared, and lets the second button be used
 * only while the required-age toggle is on. Show clears the toggles, then shows the base panel,
 * then refreshes the button. HasRequiredAge sets the age toggle and refreshes the button in the
 * same way. SubscribeToNewsletter reads and writes the newsletter toggle directly.
 */
using UnityEngine;
using UnityEngine.UI;
using TorsaNix.Utils;
using TMPro;
using TorsaNix.Foundation;
using TorsaNix.Network.RestApi;
using System;

namespace TorsaNix.UserInterface.SSO {
    /// <summary>
    /// Account validation information panel.
    /// </summary>
    /// <seealso cref="TorsaNix.UserInterface.SSO.SSOBasePanel" />
    public class SSOValidateNewAccountPanel : SSOBasePanel {

        #region Inner classes enums structs and flags

        [Serializable]
        public class UI {

            public Toggle userHasRequiredAgeToggle;
            public Toggle userSubscribeNewsletterToggle;
        }

        #endregion

        #region editor modifiable fields

        [SerializeField]
        private UI _ui = null;

        #endregion

        #region properties

        public bool SubscribeToNewsletter {
            set { _ui.userSubscribeNewsletterToggle.isOn = value; }
            get { return _ui.userSubscribeNewsletterToggle.isOn; }
        }

        public bool AreRequirementsMet {
            get { return _ui.userHasRequiredAgeToggle.isOn; }
        }

        #endregion

        #region Unity specific methods

        void Awake() {
        }

        #endregion

        public override void Show() {
            _ui.userHasRequiredAgeToggle.isOn = false;
            _ui.userSubscribeNewsletterToggle.isOn = false;

            // The toggles are cleared before the base panel is shown, so a previous choice never
            // carries over. The refresh runs afterwards, so the second button always starts
            // disabled.
            base.Show();

            _UpdateYesButtonState();
        }

        private void _UpdateYesButtonState() {
            // The base panel's _buttons array must hold at least two entries, because index 1 is
            // the button gated by the age toggle.
            _buttons[1].interactable = AreRequirementsMet;
        }

        public void HasRequiredAge(bool state) {
            _ui.userHasRequiredAgeToggle.isOn = state;
            _UpdateYesButtonState();
        }
    }

}
