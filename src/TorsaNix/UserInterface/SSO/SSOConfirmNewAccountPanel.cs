using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorsaNix.Utils;
using TorsaNix.Foundation;

namespace TorsaNix.UserInterface.SSO
{
    public class SSOConfirmNewAccountPanel : SSOBasePanel
    {
        [System.Serializable]
        public class UI
        {
            public TMP_InputField passwordInputField;
            public Toggle showPasswordToggle;
            public Color strongPasswordColor;
            public Color mediumPasswordColor;
            public Color weakPasswordColor;
            public TextMeshProUGUI passwordMessage;
            public TMP_Dropdown locationDropdown;
        }

        /// <summary>
        /// Gets or sets the value of the input field component that contains the password.
        /// </summary>
        /// <value>The password.</value>
        public string Password
        {
            get { return _ui.passwordInputField.text; }
            set { _ui.passwordInputField.text = value; }
        }

        public string Location
        {
            // Returns the caption's displayed text, not the option index.
            get { return _ui.locationDropdown.captionText.text; }
        }

        /// <summary>
        /// Returns if the password meets the minimum requirements.
        /// </summary>
        /// <value><c>true</c> if [are requirements met]; otherwise, <c>false</c>.</value>
        public bool AreRequirementsMet
        {
            get { return _ui.passwordInputField.text.Length >= 1; }
        }

        [SerializeField]
        private SSOConfirmNewAccountPanel.UI _ui;


        private void Awake()
        {
            ModifyInputFieldOnEndEditBehaviour.ModifyBehaviour(_ui.passwordInputField);
        }

        /// <summary>
        /// Show this instance.
        /// </summary>
        public override void Show()
        {
            //Reset to defaults
            _ui.passwordInputField.text = string.Empty;
            _ui.locationDropdown.value = 0;
            if (_ui.showPasswordToggle != null)
            {
                // Matches the toggle to the field's current content type, so the toggle and the
                // masking agree when the panel opens.
                _ui.showPasswordToggle.isOn = (_ui.passwordInputField.contentType == TMP_InputField.ContentType.Password);
            }

            base.Show();

            // The password was cleared above, so the confirm button always starts disabled here.
            _UpdateYesButtonState();
        }

        /// <summary>
        /// Will update the state of button of the dialog.
        /// </summary>
        private void _UpdateYesButtonState()
        {
            _buttons[1].interactable = AreRequirementsMet;
        }

        public void ShowPasswordNotMatchinMessage()
        {
            if (_ui.passwordMessage != null)
            {
                _ui.passwordMessage.gameObject.SetActive(true);
                _ui.passwordMessage.text = CoreApplication.Instance.LocalizationManager.GetLocalizedText("SSO.Error.ConfirmationNotMatchingPassword");
            }
        }

        public void HideNotMachingMessage()
        {
            if (_ui.passwordMessage != null)
            {
                _ui.passwordMessage.gameObject.SetActive(false);
            }
        }
       
        /// <summary>
        /// To be called by UI tp change the selected option by index
        /// </summary>
        /// <param name="optionIndex"></param>
        public void LocationOption(int optionIndex)
        {
            // Indices outside the option list are ignored and leave the selection unchanged.
            if (optionIndex >= 0 && optionIndex < _ui.locationDropdown.options.Count)
            {
                _ui.locationDropdown.value = optionIndex;
            }
        }

        public void ShowMatchingPasswords(bool state)
        {
            // Confirmation needs a non-empty password and a matching confirmation.
            _buttons[1].interactable = (AreRequirementsMet && state);
        }

        /// <summary>
        /// Toggles the input field content type based on the show password toggle value.
        /// </summary>
        public void ToggleInputFieldContentType()
        {
            // A toggle that is on selects the Password content type. On, the text is masked; off,
            // it shows as typed.
            _ui.passwordInputField.contentType = _ui.showPasswordToggle.isOn ? TMP_InputField.ContentType.Password : TMP_InputField.ContentType.Standard;
            // Redraws the label so the new content type shows straight away and not on the next
            // edit.
            _ui.passwordInputField.ForceLabelUpdate();
        }
    }
}
