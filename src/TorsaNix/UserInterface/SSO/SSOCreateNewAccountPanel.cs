/*
 * Drives a sign-up form that takes an email address and a password. It shows the result of a name
 * lookup and a password-strength rating, and unlocks the confirm button only when all inputs pass.
 * Callers push lookup results through ShowLoginNameState and strength scores through
 * ShowPasswordStrength. Each of these records or renders the state and then re-checks the button,
 * so that button always reflects the latest inputs. Show resets the whole form before the panel
 * appears.
 */
#pragma warning disable
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using TorsaNix.Foundation;
using TorsaNix.Network.SingleSignOn;
using TorsaNix.Utils;

namespace TorsaNix.UserInterface.SSO
{
    public class SSOCreateNewAccountPanel : SSOBasePanel
    {
        [SerializeField] UI _ui;

        /// <summary>
        /// Last state passed to ShowLoginNameState. AreRequirementsMet needs it to be Available, so
        /// the button stays locked until a lookup result arrives.
        /// </summary>
        LoginState _currentState = LoginState.Empty;

        public string Login {
            get {
				return null;
            }
        }

        /// <summary>
        /// Backed by the login-name field, so the email and the looked-up name are the same text.
        /// </summary>
        public string Email {
            get { return _ui.loginNameInputField.text; }
            set { _ui.loginNameInputField.text = value; }
        }

		public string Password
		{
			get { return _ui.passwordInputField.text; }
			set { _ui.passwordInputField.text = value; }
		}

        /// <summary>
        /// True only when the email passes format validation, the password has at least one
        /// character, and the last lookup reported Available.
        /// </summary>
        public bool AreRequirementsMet
        {
            get
            {
                return (EmailFormatValidator.IsValidEmail(Email)) &&
                       (_ui.passwordInputField.text.Length >= 1) &&
                        (_currentState == LoginState.Available);
            }
        }

        void Awake()
        {
			ModifyInputFieldOnEndEditBehaviour.ModifyBehaviour(_ui.loginNameInputField);
			ModifyInputFieldOnEndEditBehaviour.ModifyBehaviour(_ui.passwordInputField);
        }

        public override void Show()
        {
            // Clears both fields and hides the name message, spinner and strength label, so no
            // result from an earlier visit carries over.
            _ui.loginNameInputField.text = string.Empty;
            _ui.passwordInputField.text = string.Empty;
			ShowLoginNameState(LoginState.Empty);
			ShowPasswordStrength(-1);
            if (_ui.showPasswordToggle != null)
            {
                // Syncs the toggle with the field's current masking: on when the password is
                // masked.
                _ui.showPasswordToggle.isOn = (_ui.passwordInputField.contentType == TMP_InputField.ContentType.Password);
            }
            base.Show();
			// Re-evaluates the button once more after base.Show runs; with the cleared fields it
			// ends up non-interactable.
			_UpdateYesButtonState();
        }

        void _UpdateYesButtonState()
        {
            // The second entry of the base panel's buttons acts as the confirm button.
            _buttons[1].interactable = AreRequirementsMet;
        }


        #region LoginName
        public enum LoginState
        {
            Empty,
            Searching,
            Available,
            Unavailable,
            BadFormat
        };

        /// <summary>
        /// Stores the state first so that the button check at the end sees it. Searching shows only
        /// the spinner, Empty hides both, and the three result states show a coloured, localized
        /// message.
        /// </summary>
        public void ShowLoginNameState(LoginState state)
        {
            _currentState = state;
            switch(state)
            {
                case LoginState.Empty:
					_ui.loginNameMessage.gameObject.SetActive(false);
					_ui.searchingLoginNameSpinner.SetActive(false);
                    break;

                case LoginState.Searching:
					_ui.loginNameMessage.gameObject.SetActive(false);
					_ui.searchingLoginNameSpinner.SetActive(true);
                    break;

                case LoginState.Available:
					_ui.loginNameMessage.gameObject.SetActive(true);
					_ui.searchingLoginNameSpinner.SetActive(false);
                    _ui.loginNameMessage.color = _ui.validLoginNameColor;
                    _ui.loginNameMessage.text = CoreApplication.Instance.LocalizationManager.GetLocalizedText("SSO.CreateNewAccountPanel.LoginNameAvailable");
                    break;

                case LoginState.Unavailable:
					_ui.loginNameMessage.gameObject.SetActive(true);
					_ui.searchingLoginNameSpinner.SetActive(false);
                    _ui.loginNameMessage.color = _ui.invalidLoginNameColor;
					_ui.loginNameMessage.text = CoreApplication.Instance.LocalizationManager.GetLocalizedText("SSO.CreateNewAccountPanel.LoginNameUnAvailable");
                    break;

                case LoginState.BadFormat:
					_ui.loginNameMessage.gameObject.SetActive(true);
					_ui.searchingLoginNameSpinner.SetActive(false);
                    _ui.loginNameMessage.color = _ui.invalidLoginNameColor;
					_ui.loginNameMessage.text = CoreApplication.Instance.LocalizationManager.GetLocalizedText("SSO.Error.LoginOrEmailBadlyFormatted");
                    break;

                default:
					_ui.loginNameMessage.gameObject.SetActive(false);
					_ui.searchingLoginNameSpinner.SetActive(false);
                    break;
            }
            _UpdateYesButtonState();
        }
        #endregion LoginName

        #region Password
        /// <summary>
        /// Expects a score from 0 to 4, and any other value hides the label. Scores 0–1 use the
        /// weak colour, 2 medium, and 3–4 strong. The text key ends with the score, e.g. 3 gives
        /// "SSO.CreateNewAccountPanel.PasswordLevel3".
        /// </summary>
        public void ShowPasswordStrength(int strength)
        {
            if(strength < 0 || strength > 4)
            {
                _ui.passwordMessage.gameObject.SetActive(false);
            }
            else
            {
                if(strength == 0 || strength == 1)
                {
                    _ui.passwordMessage.color = _ui.weakPasswordColor;
                }
                else if(strength == 2)
                {
                    _ui.passwordMessage.color = _ui.mediumPasswordColor;
                }
                else
                {
                    _ui.passwordMessage.color = _ui.strongPasswordColor;
                }
                _ui.passwordMessage.text = CoreApplication.Instance.LocalizationManager.GetLocalizedText(
                                            string.Format("SSO.CreateNewAccountPanel.PasswordLevel{0}",
                                                          strength));
                _ui.passwordMessage.gameObject.SetActive(true);
            }
            _UpdateYesButtonState();
        }

        /// <summary>
        /// Toggle on masks the password and off shows it in plain text.
        /// </summary>
        public void ToggleInputFieldContentType()
        {
            _ui.passwordInputField.contentType = _ui.showPasswordToggle.isOn ?
                                                  TMP_InputField.ContentType.Password:
                                                  TMP_InputField.ContentType.Standard;
            // Redraws the label so the new content type applies to text already typed.
            _ui.passwordInputField.ForceLabelUpdate();
        }
        #endregion Password

		/// <summary>
		/// Inspector-assigned references and colours that the panel reads. Null entries other than
		/// the toggle would throw when used.
		/// </summary>
		[System.Serializable]
        public class UI
        {
			public TMP_InputField loginNameInputField;
            public Color validLoginNameColor;
            public Color invalidLoginNameColor;
            public GameObject searchingLoginNameSpinner;
            public TextMeshProUGUI loginNameMessage;
			public TMP_InputField passwordInputField;
            public Toggle showPasswordToggle;
            public Color strongPasswordColor;
            public Color mediumPasswordColor;
            public Color weakPasswordColor;
            public TextMeshProUGUI passwordMessage;
        }
    }
}
