/*
 * Decides whether the user may continue without a validated account. The static check reports true
 * at once when the account is validated or was created less than the allowed number of days ago;
 * otherwise it creates one popup that persists across scene loads. While enabled, the popup
 * listens for user-detail updates. It lets the user cycle help messages, resend the email, refresh
 * the details, or open a second panel to submit a new address. Dismissing aborts any pending
 * request, fades out, destroys the popup, and only then calls the completion with the result.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TorsaNix.Network.RestApi;
using TorsaNix.Foundation;
using TorsaNix.Utils;

namespace TorsaNix.UserInterface.SSO {
    public class ValidatedAccountPopUp : MonoBehaviour {

        #region editor modifiable fields
        private const string _kModuleName = "ValidatedAccountPopUp";

        [Header("UI Binding")]
        [SerializeField]
        private GameObject _confirmAccountPanel = null;
        [SerializeField]
        private TMP_Text _message = null;
        [SerializeField]
        protected Image[] _messageIndexIndicator = null;
        [SerializeField]
        private ActivityIndicatorButton _sendAgainButton = null;
        [SerializeField]
        private ActivityIndicatorButton _changeEmailButton = null;
        [SerializeField]
        private ActivityIndicatorButton _tryAgainButton = null;

        [Space]
        [SerializeField]
        private GameObject _changeEmailPanel = null;
        [SerializeField]
        private TMP_InputField _emailInputField = null;
        [SerializeField]
        private GameObject _errorIndicator = null;
        [SerializeField]
        private TMP_Text _errorMessage = null;
        [SerializeField]
        private Button _submitButton = null;

        #endregion

        #region fields
        /// <summary>
        /// Index of the help message shown. The modulo in OnMessageButtonClicked keeps it in 0..3.
        /// </summary>
        private int _currentHelpMessageIndex = 0;
        private const int _helpMessagesCount = 4;
        /// <summary>
        /// Stored by _Init right after instantiation. It is called once the fade-out in _Dismiss
        /// ends, with true only when validation was confirmed and false from the close button.
        /// </summary>
        private Action<bool> _completion = null;
        /// <summary>
        /// The pending email-update request. Send-again, cancel and dismissal abort and clear it.
        /// </summary>
        private UserEmailNewsletterUpdateEmailEndpoint _endpoint = null;
        #endregion
        #region Static validated account check
        /// <summary>
        /// Creates the popup that will allow the user to validate his account
        /// </summary>
        /// <param name="completion">Completion.</param>
        /// <param name="numberOfDaysAllowedWithoutAccountConfirmation">Number of days allowed to connect without account confirmation.</param>
        public static void CheckRequiredValidatedAccount(Action<bool> completion, int numberOfDaysAllowedWithoutAccountConfirmation = 2) {
            // With no user details, testCondition stays false and the popup is shown. The grace
            // period uses fractional days: with the default of 2, a user who joined 47 hours ago
            // (1.96 days) passes, while one who joined 49 hours ago (2.04 days) gets the popup. A
            // missing JoinDate gets no grace at all.
            User details = CoreApplication.Instance.OAuthGate.UserDetails;
            bool testCondition = false;
            if (details != null) {
                if (details.Validated == true ||
                    (details.JoinDate.HasValue && (DateTime.Now - details.JoinDate.Value).TotalDays < numberOfDaysAllowedWithoutAccountConfirmation)) {
                    testCondition = true;
                }
            }
            if (testCondition == true) {
                /// already validated or before the grace period has ended
                if (completion != null) {
                    completion(true);
                }
            }
            else {
                /// Show client side account validation workflow
                _InstantiateValidatedAccountPopUp(completion);
            }
        }

        /// <summary>
        /// Pop up the account validation pop up.
        /// </summary>
        private static void _InstantiateValidatedAccountPopUp(Action<bool> completion) {
            // check if already displaying the pop up
            if (GalterixTester.Test(FindObjectOfType(typeof(ValidatedAccountPopUp)) == null,
                                GalterixLogger.Severity.Error,
                                _kModuleName,
                                "Try to ValidatedAccountPopUp twice")) {
                // pop up message box
                GameObject go = Instantiate(CoreApplication.Instance.InterfaceSkin.validatedAccountPopUpPrefab);
                // Survives scene loads so the validation flow is not cut off by a scene change.
                // Destruction happens only in _Dismiss.
                DontDestroyOnLoad(go);
                var script = go.GetComponent<ValidatedAccountPopUp>();
                script._Init(completion);
            }
        }
        #endregion

        #region Unity specific methods

        void Awake() {
        }
        #endregion

        /// <summary>
        /// Each enable goes back to the confirmation panel and redraws the current help message.
        /// The subscription here pairs with the removal in OnDisable.
        /// </summary>
        private void OnEnable() {
            _confirmAccountPanel.SetActive(true);
            _changeEmailPanel.SetActive(false);
            _UpdateHelpMessage();
            CoreApplication.Instance.OAuthGate.OnUserDetailsUpdated += _OnUserDetailsUpdated;
        }
        private void OnDisable() {
            // During application quit the unsubscribe is skipped, and the OAuthGate is not
            // touched.
            if (CoreApplication.IsQuitting) {
                return;
            }
            CoreApplication.Instance.OAuthGate.OnUserDetailsUpdated -= _OnUserDetailsUpdated;

        }

        public void _Init(Action<bool> completion) {
            _completion = completion;
        }

        /// <summary>
        /// Any user-details update that arrives while the popup is enabled re-checks validation, so
        /// validation found anywhere also closes the popup.
        /// </summary>
        private void _OnUserDetailsUpdated(User user) {
            _CheckAccountValidation();
        }

        private void _CheckAccountValidation() {
            // Expects UserDetails to be present when the event fires. An update that is still
            // unvalidated leaves the popup open.
            if (CoreApplication.Instance.OAuthGate.UserDetails.Validated == true) {
                // no need to continue
                _Dismiss(true);
            }
        }

        private void _Dismiss(bool success) {
            if (_endpoint != null) {
                _endpoint.Abort();
                _endpoint = null;
            }
            // Destroying the popup and calling the completion both wait until the fade-out ends.
            // The prefab must carry a ResponsivePopUp component.
            gameObject.GetComponent<ResponsivePopUp>().FadeOut(() => {
                // Destroying the object later runs OnDisable, which removes the user-details
                // listener.
                GameObject.Destroy(gameObject);
                if (_completion != null) {
                    _completion(success);
                }
            });
        }

        public void OnCloseButtonClicked() {
            _Dismiss(false);
        }

        private void _UpdateHelpMessage() {
            string helpMessage = "";
            // Index 2 appends the user's email to its text, or appends nothing when no details
            // exist. An index outside 0..3 leaves the message empty.
            switch (_currentHelpMessageIndex) {
                case 0:
                    helpMessage = CoreApplication.Instance.LocalizationManager.GetLocalizedText("SSO.ValidatedAccountMessageBoxController.Message");
                    break;
                case 1:
                    helpMessage = CoreApplication.Instance.LocalizationManager.GetLocalizedText("SSO.ValidatedAccountMessageBoxController.HelpMessage1");
                    break;
                case 2:
                    helpMessage = CoreApplication.Instance.LocalizationManager.GetLocalizedText("SSO.ValidatedAccountMessageBoxController.HelpMessage2");
                    helpMessage += CoreApplication.Instance.OAuthGate.UserDetails?.Email;
                    break;
                case 3:
                    helpMessage = CoreApplication.Instance.LocalizationManager.GetLocalizedText("SSO.ValidatedAccountMessageBoxController.HelpMessage3");
                    break;
            }

            for (int i = 0; i < _messageIndexIndicator.Length; i++) {
                Color color = _messageIndexIndicator[i].color;
                // The indicator matching the current index is fully opaque and the others are
                // dimmed to 0.25 alpha. Indicators past the fourth are never highlighted.
                color.a = i == _currentHelpMessageIndex ? 1.0f : 0.25f;
                _messageIndexIndicator[i].color = color;
            }

            _message.text = helpMessage;
        }

        public void OnMessageButtonClicked() {
            // Cycles through the four messages: from index 3, (3 + 1) % 4 wraps back to 0.
            _currentHelpMessageIndex = (_currentHelpMessageIndex + 1) % _helpMessagesCount;
            _UpdateHelpMessage();
        }

        public void OnSendAgainButtonClicked() {
            if (_endpoint != null) {
                _endpoint.Abort();
                _endpoint = null;
            }
            // All three buttons stay disabled until the request completes, so actions cannot
            // overlap.
            _sendAgainButton.Waiting = true;
            _sendAgainButton.Interactable = false;
            _changeEmailButton.Interactable = false;
            _tryAgainButton.Interactable = false;

            string emailAddress = CoreApplication.Instance.OAuthGate.UserDetails.Email;
            // Posts the current address to the email-update endpoint. The callback ignores the
            // error and only restores the buttons.
            _endpoint = new UserEmailNewsletterUpdateEmailEndpoint(emailAddress, null);
            _endpoint.Execute(delegate (TorsaNix.Network.WebError error) {
                _sendAgainButton.Waiting = false;
                _sendAgainButton.Interactable = true;
                _changeEmailButton.Interactable = true;
                _tryAgainButton.Interactable = true;
            });
        }

        public void OnChangeEmailButtonClicked() {
            _confirmAccountPanel.SetActive(false);
            _changeEmailPanel.SetActive(true);
            _emailInputField.text = CoreApplication.Instance.OAuthGate.UserDetails.Email;
            // Refreshes the submit button so that it matches the prefilled address.
            OnEmailValueChanged();
        }

        public void OnTryAgainButtonClicked() {
            _tryAgainButton.Waiting = true;
            _sendAgainButton.Interactable = false;
            _changeEmailButton.Interactable = false;
            _tryAgainButton.Interactable = false;
            // When the refresh completes, the popup closes with success if the details now show
            // validation. Otherwise the buttons are re-enabled for another try. The details are
            // checked with a null guard.
            CoreApplication.Instance.OAuthGate.UpdateUserDetails(delegate () {
                _tryAgainButton.Waiting = false;
                if(CoreApplication.Instance.OAuthGate.UserDetails?.Validated == true) {
                    _Dismiss(true);
                }
                else {
                    _sendAgainButton.Interactable = true;
                    _changeEmailButton.Interactable = true;
                    _tryAgainButton.Interactable = true;
                }
            }, false);
        }

        public void OnEmailValueChanged() {
            // Submit is enabled only while EmailFormatValidator accepts the text.
            // OnConfirmEmailChangeClicked checks the same rule again.
            _submitButton.interactable = _IsNewEmailValid;
        }

        private bool _IsNewEmailValid {
            get {
                return EmailFormatValidator.IsValidEmail(_emailInputField.text);
            }
        }

        public void OnConfirmEmailChangeClicked() {
            if (!_IsNewEmailValid) {
                return;
            }

            string currentEmail = _emailInputField.text;

            // An unchanged address shows the identical-email error without sending a request.
            // String.Equals compares ordinally, so a change in letter case alone counts as a new
            // address.
            if (currentEmail.Equals(CoreApplication.Instance.OAuthGate.UserDetails.Email)) {
                _errorMessage.text = CoreApplication.Instance.LocalizationManager.GetLocalizedText("SSO.ValidatedAccountMessageBoxController.ChangeEmailIdentical");
                _errorIndicator.SetActive(true);
                return;
            }

            _errorIndicator.SetActive(false);

            // The submit button may lack an ActivityIndicatorButton, so each use of the spinner is
            // null-checked.
            ActivityIndicatorButton activityIndicatorButtonsubmitButton = _submitButton.GetComponent<ActivityIndicatorButton>();
            if (activityIndicatorButtonsubmitButton != null) {
                activityIndicatorButtonsubmitButton.Waiting = true;
            }

            _endpoint = new UserEmailNewsletterUpdateEmailEndpoint(currentEmail, null);
            _endpoint.Execute(delegate (TorsaNix.Network.WebError error) {
                if (activityIndicatorButtonsubmitButton != null) {
                    activityIndicatorButtonsubmitButton.Waiting = false;
                }

                // On success the confirmation panel returns and OnTryAgainButtonClicked refreshes
                // the details, which dismisses the popup if the account is now validated. A 409
                // status reuses the identical-email message; any other error is formatted into the
                // standard error text, and the change panel stays open.
                if (error == null) {
                    _confirmAccountPanel.SetActive(true);
                    _changeEmailPanel.SetActive(false);
                    OnTryAgainButtonClicked();
                }
                else {
                    if (error.status == 409) {
                        _errorMessage.text = CoreApplication.Instance.LocalizationManager.GetLocalizedText("SSO.ValidatedAccountMessageBoxController.ChangeEmailIdentical");
                    }
                    else {
                        _errorMessage.text = String.Format(CoreApplication.Instance.LocalizationManager.GetLocalizedText("Standard.Error.MessageFormat"), error);
                    }
                    _errorIndicator.SetActive(true);
                }

            });

        }

        public void OnCancelEmailChangeClicked() {
            // Any pending request is aborted and released before the popup returns to the
            // confirmation panel.
            if (_endpoint != null) {
                _endpoint.Abort();
                _endpoint = null;
            }

            _confirmAccountPanel.SetActive(true);
            _changeEmailPanel.SetActive(false);
        }

    }
}
