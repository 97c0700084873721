/*
 * Drives the sign-on dialog: a welcome popup, a login form, a password-reset confirmation, a
 * login-acknowledgement prompt and a user-info panel with logout. InstantiateSSO finds the scene
 * instance, and Init stores the authenticate, success and abort delegates before showing the
 * welcome popup. Sign-in looks up the typed name by email or login through a REST search. It then
 * passes the found login name and password to the authenticate delegate, and on success runs the
 * validation popup, the success delegate and the acknowledgement check before showing user
 * details. Panels are swapped by tweening one in and another out; a hide handler deactivates the
 * outgoing panel. The endpoint and avatar fields hold in-flight requests so Abort can cancel them.
 */
using TorsaNix.Foundation;
using TorsaNix.Network;
using TorsaNix.Network.RestApi;
using TorsaNix.Utils;

using FENVIBEX.Common;
using FENVIBEX.Core.CloudSave;
using FENVIBEX.MoM;
using FENVIBEX.MoM.CloudSave;

using System.Collections;

using UnityEngine;



namespace TorsaNix.UserInterface.SSO
{
    public class NGUI_SSOManager : MonoBehaviour
    {
        #region FIELD INSPECTOR
        
        // ---------------------- SSO Panels ----------------------

        [SerializeField] private TweenAlpha PanelSSOManager;
        /// <summary>
        /// First panel shown by the welcome coroutine; sign-in tweens it out and brings in the
        /// login form.
        /// </summary>
        [SerializeField] private TweenAlpha PanelWelcomeDialog;
        /// <summary>
        /// Turned on by PostLoginProcess, and turned off again by a confirmed logout or a cancelled
        /// acknowledgement.
        /// </summary>
        [SerializeField] private GameObject ConnectedIndicator;


        // ---------------------- Login Panel ----------------------

        [Header("Login")]
        [SerializeField] private TweenAlpha PanelLogin;
        [SerializeField] private UIInput InputUsername;
        [SerializeField] private UIInput InputPassword;
        [SerializeField] private UIButton ButtonSignIn;
        [SerializeField] private UILabel LabelErrorMessage;
        
        
        // ---------------------- User Info Panel ----------------------

        [Header("User Info")]
        [SerializeField] private TweenAlpha PanelUserInfo;
        [SerializeField] private UI2DSprite SpriteAvatar;
        [SerializeField] private UILabel LabelUsername;
        /// <summary>
        /// Confirmation shown after the identity is copied; it is hidden again when user details
        /// refresh or the dialog closes.
        /// </summary>
        [SerializeField] private UILabel LabelAWSIdentityCopied;
        [SerializeField] private UILabel LabelID;
        [SerializeField] private UILabel LabelName;
        [SerializeField] private UILabel LabelEmail;
        [SerializeField] private GameObject ParentUserInfo;
        /// <summary>
        /// Toggled opposite to ParentUserInfo, so the user-info panel shows either the details or
        /// the logout question.
        /// </summary>
        [SerializeField] private GameObject ParentLogoutConfirmation;


        // ---------------------- Reset Password Panel ----------------------

        [Header("Reset Password")]
        [SerializeField] private TweenAlpha PanelResetPassword;

        
        // ---------------------- Login Acknowledgement Panel ----------------------
        [Header("Login Acknowledgement")]
        [SerializeField] private TweenAlpha PanelLoginAcknowledgement;

        // ---------------------- DLC Toggles ----------------------

        [Header("DLC Toggles (Debug Only)")]
        [SerializeField] private UIToggle ToggleDLC2;
        [SerializeField] private UIToggle ToggleDLC4;
        [SerializeField] private UIToggle ToggleDLC6;
        [SerializeField] private UIToggle ToggleLoginAcknowledged;

        #endregion


        #region FIELDS


        // ---------------------- Member variables ----------------------

        private SSOAuthenticate _SSOAuthenticate;
        /// <summary>
        /// Invoked once a login passes authentication and the validated-account check, before the
        /// acknowledgement step.
        /// </summary>
        private OnSSOSucceeded _onSSOSucceed;
        /// <summary>
        /// Invoked at the end of Abort, after every pending request has been cancelled.
        /// </summary>
        private AbortSSO _abortSSO;
        /// <summary>
        /// Last user record returned by a search; login and password reset both overwrite it.
        /// </summary>
        private UserSearchResult _userSR;
        /// <summary>
        /// Set on each failure, either to a short code such as "wrong_password" or to the error's
        /// text.
        /// </summary>
        private string _lastErrorMsg;


        // ---------------------- Endpoints ----------------------

        private EndpointWithPaginatedResponse<UserSearchResult> _searchByLoginOrEmailEndpoint;
        private UserPasswordResetPasswordEndpoint _resetPasswordEndpoint;


        // ---------------------- Avatars ----------------------

        private AvatarManager.RetrievalHandle _avatarRetrievalHandle;
        

        #endregion



        #region ACCESSORS        

        /// <summary>
        /// Reads activeInHierarchy, so it is false if the panel or any parent is inactive.
        /// </summary>
        public bool IsVisible => PanelSSOManager.gameObject.activeInHierarchy;
                        

        // ---------------------- Private stuff ----------------------

        private bool AreRequirementsMet => AreLoginRequirementsMet && !string.IsNullOrEmpty(InputPassword.value) && (InputPassword.value.Length >= 1);
        private bool AreLoginRequirementsMet => !string.IsNullOrEmpty(InputUsername.value) && (InputUsername.value.Length >= 4);


        #endregion



        #region CONSTANTS

        /// <summary>
        /// Tag passed to GalterixLogger for errors raised here.
        /// </summary>
        private const string _kModuleName = "SSOManager";

        #endregion



        #region PUBLIC METHOD(S)
        

        /// <summary>
        /// Entry point that needs no reference to the manager: it searches the scene including
        /// inactive objects, so the dialog can start hidden.
        /// </summary>
        public static void InstantiateSSO(SSOAuthenticate authenticate, OnSSOSucceeded successCallback, AbortSSO abortCallback, string connectPath)
        {
            //  Find the SSO manager in the scene, including inactive objects.
            NGUI_SSOManager ssoManager = (NGUI_SSOManager)FindObjectOfType(typeof(NGUI_SSOManager), true);
            // Keeps the dialog alive across scene loads, so login callbacks still find it.
            DontDestroyOnLoad(ssoManager.gameObject);

            ssoManager.Init(authenticate, successCallback, abortCallback, connectPath);
        }

        /// <summary>
        /// Stores the delegates that the login flow calls later; Init must run before any sign-in,
        /// because LoginOrMailFound calls _SSOAuthenticate directly.
        /// </summary>
        public void Init(SSOAuthenticate ssoAuthenticate, OnSSOSucceeded onSSOSucceded, AbortSSO abortSSO, string connectPath)
        {
            _SSOAuthenticate = ssoAuthenticate;
            _onSSOSucceed = onSSOSucceded;
            _abortSSO = abortSSO;

            // Runs on the persistent object rather than this one, so it can start while this
            // manager's object is still inactive.
            PersistantGameObject.Instance.StartCoroutine(CoroutineDisplayWelcomeFirstTime());
        }

        /// <summary>
        /// With the intro preference at its default of true, the popup appears after 0.25 s; with
        /// it false, the popup appears at once.
        /// </summary>
        IEnumerator CoroutineDisplayWelcomeFirstTime()
        {
            //  This is the initial welcome popup triggered when the application starts
            if(FENVIBEXPlayerPrefs.GetBool("PREF_TORSANIX_INTRO_REMINDER", true))
            {
                //  Wait a small moment to let the game load Something instead of just showing the popup untill the load is finished
                yield return new WaitForSeconds(0.25f);
            }

            // Show the popup when its time
            ShowSSOManagerPanel();
            // Setting value to 1 puts the welcome tween at full alpha immediately instead of
            // fading it in.
            PanelWelcomeDialog.gameObject.SetActive(true);
            PanelWelcomeDialog.value = 1;

            //  Hide the login stuff
            PanelLogin.gameObject.SetActive(false);
            
        }

        /// <summary>
        /// Cancels the user search, the password reset and the avatar download in that order,
        /// clearing each field, and then notifies the owner through the abort delegate.
        /// </summary>
        public void Abort()
        {
            //  Stop any work in progress.
            if (_searchByLoginOrEmailEndpoint != null)
            {
                _searchByLoginOrEmailEndpoint.Abort();
                _searchByLoginOrEmailEndpoint = null;
            }

            if (_resetPasswordEndpoint != null)
            {
                _resetPasswordEndpoint.Abort();
                _resetPasswordEndpoint = null;
            }

            if (_avatarRetrievalHandle != null)
            {
                _avatarRetrievalHandle.Abort();
                _avatarRetrievalHandle = null;
            }

            if (_abortSSO != null)
            {
                _abortSSO();
            }
        }

        #endregion



        #region MONOBEHAVIOUR METHODS



        /// <summary>
        /// Polled every frame to add keyboard navigation between the two NGUI inputs, because the
        /// inputs do not move focus themselves.
        /// </summary>
        public void Update()
        {
            bool isShiftDown = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            bool isTabPressed = Input.GetKeyDown(KeyCode.Tab);
            bool isEnterPressed = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter);
            // Handle moving between the username and password fields with tab/shift-tab
            if (InputUsername.isSelected)
            {
                // Enter or plain Tab in the username field submits it and moves focus to the
                // password.
                if ((isEnterPressed) || (!isShiftDown && isTabPressed))
                {
                    // Move from username to password
                    InputUsername.Submit();
                    // Makes the whole password selected on focus; OnSwitchPasswordVisibility turns
                    // this off so toggling visibility keeps the caret.
                    InputPassword.selectAllTextOnFocus = true;
                    InputPassword.isSelected = true;
                }
            }
            else if (InputPassword.isSelected)
            {
                // Shift+Tab goes back to the username; checked first so Shift+Tab is never treated
                // as a login attempt.
                if (isShiftDown && isTabPressed)
                {
                    // Move from password to username
                    InputUsername.isSelected = true;
                }
                else if (isEnterPressed | isTabPressed)
                {
                    // Enter or Tab in the password field attempts a login; TryLogin returns
                    // quietly if the fields are too short.
                    TryLogin();
                }
            }
        }
        #endregion



        #region PRIVATE METHOD(S)

        /// <summary>
        /// Activates the root panel before playing its tween, since a tween on an inactive object
        /// does not animate.
        /// </summary>
        private void ShowSSOManagerPanel()
        {
            AudioController.PlaySound(SoundID.UI_PaperSlideIn);
            PanelSSOManager.gameObject.SetActive(true);
            PanelSSOManager.PlayForward();
        }

        /// <summary>
        /// Decides between the acknowledgement prompt and the user-info panel after a successful
        /// login.
        /// </summary>
        IEnumerator CoroutineLoginSuccessful()
        {
            // The account is queried only when the local flag is false, so an already acknowledged
            // user skips the network call.
            if(!MoMGalterixConnectUserSettings.LoginAcknowledged)
            {
                //  Retrieve external data for LoginAcknowledged
                yield return MoMGalterixConnectUserSettings.CoroutineGetLoginAcknowledgedFromAccount();
            }

            if(MoMGalterixConnectUserSettings.LoginAcknowledged)
            {
                //  If the login is acknowledge, we jump straight to things
                PostLoginProcess();
            }
            else
            {
                //  If not, we show the new acknowledgement dialog
                ShowLoginAcknowledgement();
            }
        }

        /// <summary>
        /// First stage of login: it resolves the typed name to a user record, and LoginOrMailFound
        /// then authenticates with the password.
        /// </summary>
        private void TryLogin()
        {
            if (!AreRequirementsMet)
            {
                return;
            }

            string loginOrMail = InputUsername.value;
            
            try
            {
                // Text in email format is searched as an email; anything else, such as "player1",
                // is searched as a login name.
                if (EmailFormatValidator.IsValidEmail(loginOrMail))
                {
                    _searchByLoginOrEmailEndpoint = new UserSearchByEmailEndpoint(loginOrMail);
                }
                else
                {
                    _searchByLoginOrEmailEndpoint = new SearchByLoginEndpoint(loginOrMail);
                }
                
            }
            catch (System.Exception ex)
            {
                // An exception from building the endpoint is reported to the user as an unknown
                // login or email and logged.
                LoginOrMailNotFound(Localization.Get("SSO_LOGIN_OR_EMAIL_NOT_FOUND"));
                GalterixLogger.Error(_kModuleName, ex.Message);
                return;
            }

            // Execute HTTP REST request
            _searchByLoginOrEmailEndpoint.Execute((result, webError) =>
            {
                if (webError == null)
                {
                    if (result.TotalElement > 0)
                    {
                        // Only the first match is used when the search returns several users.
                        LoginOrMailFound(result.Elements[0]);
                    }
                    else
                    {
                        LoginOrMailNotFound(Localization.Get("SSO_LOGIN_OR_EMAIL_NOT_FOUND"));
                    }
                }
                else
                {
                    _lastErrorMsg = webError.ToString();

                    // An ApiResponseError means the server answered, so the not-found text is
                    // shown with the error appended; any other failure is shown as no connection.
                    var apiResponseError = webError.ToChildError<ApiResponseError>();
                    string errorMessage;
                    if (apiResponseError != null)
                    {
                        errorMessage = string.Format("{0}\n{1}", Localization.Get("SSO_LOGIN_OR_EMAIL_NOT_FOUND"), webError);
                    }
                    else
                    {
                        errorMessage = Localization.Get("SSO_NO_CONNECTION");
                    }

                    LabelErrorMessage.gameObject.SetActive(true);
                    LabelErrorMessage.text = errorMessage;
                }
                _searchByLoginOrEmailEndpoint = null;
            });
        }

        /// <summary>
        /// Password reset accepts only an email address; a plain login name gets the not-found
        /// message and no request is sent.
        /// </summary>
        private void TryResettingPassword()
        {
            if(string.IsNullOrEmpty(InputUsername.value))
            {
                //  Doesn't have anything in the box
                return;
            }

            string loginOrMail = InputUsername.value;

            try
            {
                if (EmailFormatValidator.IsValidEmail(loginOrMail))
                {
                    _searchByLoginOrEmailEndpoint = new UserSearchByEmailEndpoint(loginOrMail);
                }
                else
                {
                    LoginOrMailNotFound(Localization.Get("SSO_LOGIN_OR_EMAIL_NOT_FOUND"));
                    return;
                }

            }
            catch (System.Exception ex)
            {
                // A failure while building the endpoint is only logged; the error label is left
                // unchanged.
                GalterixLogger.Error(_kModuleName, ex.Message);
                return;
            }

            // Execute HTTP REST request
            _searchByLoginOrEmailEndpoint.Execute((result, webError) =>
            {
                if (webError == null)
                {
                    if (result.TotalElement > 0)
                    {
                        _userSR = result.Elements[0];
                        // Second request, chained inside the search callback, so it runs only when
                        // the email matched a user.
                        _resetPasswordEndpoint = new UserPasswordResetPasswordEndpoint(_userSR.UserId);
                        _resetPasswordEndpoint.Execute((resetError) =>
                        {
                            if (resetError != null)
                            {
                                _lastErrorMsg = resetError.ToString();
                            }
                            // The reset endpoint is cleared before the dialog switches; a reset
                            // error is recorded but does not stop the dialog.
                            _resetPasswordEndpoint = null;

                            // Switch the panel either way
                            ShowResetPasswordDialog();
                        });
                        
                    }
                    else
                    {
                        LoginOrMailNotFound(Localization.Get("SSO_LOGIN_OR_EMAIL_NOT_FOUND"));
                    }
                }
                else
                {
                    _lastErrorMsg = webError.ToString();

                    var apiResponseError = webError.ToChildError<ApiResponseError>();
                    string errorMessage;
                    if (apiResponseError != null)
                    {
                        errorMessage = string.Format("{0}\n{1}", Localization.Get("SSO_LOGIN_OR_EMAIL_NOT_FOUND"), webError);
                    }
                    else
                    {
                        errorMessage = Localization.Get("SSO_NO_CONNECTION");
                    }

                    LabelErrorMessage.gameObject.SetActive(true);
                    LabelErrorMessage.text = errorMessage;
                }
                _searchByLoginOrEmailEndpoint = null;
            });
        }

        /// <summary>
        /// Authenticates with the login name from the found record rather than the typed text, so
        /// an email entry still signs in by login name.
        /// </summary>
        private void LoginOrMailFound(UserSearchResult user)
        {
            _userSR = user;
            string password = InputPassword.value;

            _SSOAuthenticate(_userSR.LoginName, password, (error) =>
            {
                if (error == null)
                {
                    // An unconfirmed account past its grace days must pass the validation popup;
                    // closing it undoes the login.
                    ValidatedAccountPopUp.CheckRequiredValidatedAccount((validated) =>
                    {
                        if (!validated)
                        {
                            // Declining the validation popup goes through the acknowledgement
                            // cancel path, which logs out and returns to the login form.
                            OnCancelLoginAcknowledgement();
                            return;
                        }
                        // The owner is told of success before the acknowledgement check runs, so
                        // its work starts even if the user later cancels.
                        _onSSOSucceed();

                        // Start Request information Coroutine
                        StartCoroutine(CoroutineLoginSuccessful());
                    });
                }
                else
                {
                    // Integer division picks out 4xx statuses: 401 gives 4 and shows the bad-login
                    // text, while 500 gives 5 and shows the no-connection text.
                    if ((error.status / 100) == 4)
                    {
                        _lastErrorMsg = "wrong_password";
                        LabelErrorMessage.gameObject.SetActive(true);
                        LabelErrorMessage.text = Localization.Get("SSO_BAD_LOGIN");
                    }
                    else
                    {
                        _lastErrorMsg = error.ToString();
                        LabelErrorMessage.gameObject.SetActive(true);
                        LabelErrorMessage.text = Localization.Get("SSO_NO_CONNECTION");
                    }
                }
            });
        }

        /// <summary>
        /// Shared failure path for an unknown name, an invalid reset request or a failed endpoint
        /// build: it sets the error code and shows the given text.
        /// </summary>
        private void LoginOrMailNotFound(string errorMessage)
        {
            _lastErrorMsg = "invalid_pseudo_or_email";
            LabelErrorMessage.gameObject.SetActive(true);
            LabelErrorMessage.text = errorMessage;
            
        }

        /// <summary>
        /// Yields one frame at a time until OAuthGate has user details, which the login fills in
        /// asynchronously.
        /// </summary>
        private IEnumerator CoroutineWaitForUserDetails()
        {
            // Wait until the SSO login finishes before we can load the user details.
            while (CoreApplication.Instance.OAuthGate.UserDetails == null)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Fills the user-info panel once details exist; the copied-identity label is hidden first
        /// so a stale confirmation never shows.
        /// </summary>
        private IEnumerator CoroutineUpdateUserDetails()
        {

            LabelAWSIdentityCopied.gameObject.SetActive(false);

            yield return CoroutineWaitForUserDetails();

            OAuthGate oAuthGate = CoreApplication.Instance.OAuthGate;
            
            while (oAuthGate.UserDetails == null)
            {
                yield return null;
            }


            int userId = oAuthGate.UserDetails.UserId;
            // Starts the avatar download into SpriteAvatar and keeps the handle so Abort can
            // cancel it.
            _avatarRetrievalHandle = CoreApplication.Instance.AvatarManager.LoadPlayerAvatar(userId, SpriteAvatar, (bool succeeded) =>
            {
                _avatarRetrievalHandle = null;
            });
            
            LabelUsername.text = oAuthGate.UserDetails.LoginName;
            // Shows the numeric id with a hash prefix, for example "# 1234".
            LabelID.text = "# " + oAuthGate.UserDetails.UserId;
            LabelName.text = oAuthGate.UserDetails.Name;
            LabelEmail.text = oAuthGate.UserDetails.Email;
        }

        /// <summary>
        /// Finishes a login by switching to the user-info panel and clearing the typed password.
        /// </summary>
        private void PostLoginProcess()
        {
            OnShowUserInfoDialog();
            InputPassword.value = "";

            ConnectedIndicator.SetActive(true);
        }

        private void ShowLoginAcknowledgement()
        {
            // A hide queued by an earlier cancel must not end this showing.
            PanelLoginAcknowledgement.onFinished = null;
            PanelLoginAcknowledgement.gameObject.SetActive(true);
            PanelLoginAcknowledgement.PlayForward();
            // The list is replaced before the hide handler is attached, so the handler is the only
            // one run when the login panel finishes fading out.
            PanelLogin.onFinished = new System.Collections.Generic.List<EventDelegate>();
            PanelLogin.SetOnFinished(OnLoginDialogHidden);
            PanelLogin.PlayReverse();
        }

        private void ShowResetPasswordDialog()
        {
            PanelResetPassword.gameObject.SetActive(true);
            PanelResetPassword.PlayForward();
            // As on the acknowledgement path, onFinished is replaced with a fresh list first.
            PanelLogin.onFinished = new System.Collections.Generic.List<EventDelegate>();
            PanelLogin.SetOnFinished(OnLoginDialogHidden);
            PanelLogin.PlayReverse();            
        }

        #endregion



        #region TWEEN HANDLERS

        /// <summary>
        /// Each hide handler deactivates its panel once the reverse tween ends and clears
        /// onFinished, so a later forward play doesn't run the hide again.
        /// </summary>
        private void OnSSODialogHidden()
        {
            PanelSSOManager.gameObject.SetActive(false);
            PanelSSOManager.onFinished = null;
        }

        private void OnWelcomeDialogHidden()
        {
            PanelWelcomeDialog.gameObject.SetActive(false);
            PanelWelcomeDialog.onFinished = null;
        }

        private void OnLoginDialogHidden()
        {
            PanelLogin.gameObject.SetActive(false);
            PanelLogin.onFinished = null;
        }
        
        private void OnResetPasswordDialogHidden()
        {
            PanelResetPassword.gameObject.SetActive(false);
            PanelResetPassword.onFinished = null;
        }

        private void OnLoginAcknowledgementDialogHidden()
        {
            PanelLoginAcknowledgement.gameObject.SetActive(false);
            PanelLoginAcknowledgement.onFinished = null;
        }

        private void OnUserInfoDialogHidden()
        {
            PanelUserInfo.gameObject.SetActive(false);
            PanelUserInfo.onFinished = null;
        }

        #endregion
        
        

        #region BUTTON HANDLERS

        /// <summary>
        /// Cancels pending work and invokes the abort delegate, then fades the whole dialog out and
        /// deactivates it when the tween ends.
        /// </summary>
        public void OnCloseSSODialog()
        {
            Abort();
            AudioController.PlaySound(SoundID.UI_PaperSlideOut);
            PanelSSOManager.onFinished = new System.Collections.Generic.List<EventDelegate>();
            PanelSSOManager.SetOnFinished(OnSSODialogHidden);
            PanelSSOManager.PlayReverse();

            LabelAWSIdentityCopied.gameObject.SetActive(false);
        }

        /// <summary>
        /// Crossfades from the welcome popup to the login form and sets the sign-in button from the
        /// current field contents.
        /// </summary>
        public void OnSignInClicked()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            PanelLogin.gameObject.SetActive(true);
            PanelLogin.PlayForward();
            ButtonSignIn.isEnabled = AreRequirementsMet;

            PanelWelcomeDialog.onFinished = new System.Collections.Generic.List<EventDelegate>();
            PanelWelcomeDialog.SetOnFinished(OnWelcomeDialogHidden);
            PanelWelcomeDialog.PlayReverse();
        }


        /// <summary>
        /// Opens the account creation page in the external browser.
        /// </summary>
        public void OnCreateAccountClicked()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            Application.OpenURL("https://account.gamepublisher.example/en/signin");
        }

        /// <summary>
        /// Typing clears any earlier error text and re-evaluates whether sign-in is allowed.
        /// </summary>
        public void OnUsernameInputChanged()
        {
            LabelErrorMessage.text = "";
            ButtonSignIn.isEnabled = AreRequirementsMet;
        }

        /// <summary>
        /// Leading and trailing spaces are trimmed so a pasted name still matches; focus moves to
        /// the password only when Enter caused the submit.
        /// </summary>
        public void OnUsernameInputSubmit()
        {
            InputUsername.value = InputUsername.value.Trim();
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                InputPassword.isSelected = true;
            }
        }

        public void OnPasswordInputChanged()
        {
            LabelErrorMessage.text = "";
            ButtonSignIn.isEnabled = AreRequirementsMet;
        }

        public void OnForgotPasswordClicked()
        {
            AudioController.PlaySound(SoundID.UI_Button1);

            TryResettingPassword();
        }

        /// <summary>
        /// Flips the password between masked and plain text, then reselects the field without
        /// selecting all so the caret stays.
        /// </summary>
        public void OnSwitchPasswordVisibility()
        {
            if (InputPassword.inputType == UIInput.InputType.Standard)
            {
                InputPassword.inputType = UIInput.InputType.Password;
            }
            else
            {
                InputPassword.inputType = UIInput.InputType.Standard;
            }
            InputPassword.selectAllTextOnFocus = false;
            InputPassword.isSelected = true;
        }

        /// <summary>
        /// Returns from the reset confirmation to the login form, keeping the typed username.
        /// </summary>
        public void OnResetInstructionsOKClicked()
        {
            AudioController.PlaySound(SoundID.UI_Button1);

            PanelLogin.gameObject.SetActive(true);
            PanelLogin.PlayForward();
            ButtonSignIn.isEnabled = AreRequirementsMet;

            PanelResetPassword.onFinished = new System.Collections.Generic.List<EventDelegate>();
            PanelResetPassword.SetOnFinished(OnResetPasswordDialogHidden);
            PanelResetPassword.PlayReverse();
        }
        
        /// <summary>
        /// Saves the acknowledgement to the account, shows user info and hides the prompt; cloud
        /// sync starts only after this point.
        /// </summary>
        public void OnAcknowledgedLogin()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            MoMGalterixConnectUserSettings.SetLoginAcknowledgedToAccount(true);
            PostLoginProcess();
            PanelLoginAcknowledgement.onFinished = new System.Collections.Generic.List<EventDelegate>();
            PanelLoginAcknowledgement.SetOnFinished(OnLoginAcknowledgementDialogHidden);
            PanelLoginAcknowledgement.PlayReverse();

            //  If you don't agree to login acknowklegment, you don't sync, otherwise, the loculized save will overwrite the cloud, which we don't want to have happen
            //  if the user didn't agree to the login yet.
            MoMCloudSaveController.Instance.SyncLocalAndCloud();
            // DLC and collection sync run after the save sync, and the user collection is then
            // reloaded from storage.
            MoMGalterixConnectOnlineFeatures.SyncDLCs();
            MoMGalterixConnectOnlineFeatures.SyncUserCollection();

            UserCollectionManager.LoadUserCollection();
        }

        /// <summary>
        /// Declining logs out, disposes the cloud session, resets the user settings and returns to
        /// the login form with the fields kept.
        /// </summary>
        public void OnCancelLoginAcknowledgement()
        {
            AudioController.PlaySound(SoundID.UI_Button1);

            // Hard reset of all user-related data
            CoreApplication.Instance.OAuthGate.LogOut();
            CoreApplication.Instance.DisposeAWS();
            MoMGalterixConnectUserSettings.Reset();
            ConnectedIndicator.SetActive(false);

            PanelLogin.gameObject.SetActive(true);
            PanelLogin.PlayForward();
            ButtonSignIn.isEnabled = AreRequirementsMet;

            PanelLoginAcknowledgement.onFinished = new System.Collections.Generic.List<EventDelegate>();

            PanelLoginAcknowledgement.SetOnFinished(OnLoginAcknowledgementDialogHidden);
            PanelLoginAcknowledgement.PlayReverse();
        }

        /// <summary>
        /// Commits the username field before logging in, as the keyboard path does.
        /// </summary>
        public void OnCredentialsConfirmed()
        {
            InputUsername.Submit();
            TryLogin();
        }

        /// <summary>
        /// Goes back from the login form to the welcome popup.
        /// </summary>
        public void OnBackClicked()
        {
            AudioController.PlaySound(SoundID.UI_Button1);

            PanelWelcomeDialog.gameObject.SetActive(true);
            PanelWelcomeDialog.PlayForward();

            PanelLogin.onFinished = new System.Collections.Generic.List<EventDelegate>();
            PanelLogin.SetOnFinished(OnLoginDialogHidden);
            PanelLogin.PlayReverse();
        }

        /// <summary>
        /// Shows a no-connection notice if offline and the notice isn't already showing; the
        /// user-info panel opens only when online and logged in.
        /// </summary>
        public void OnShowUserInfoDialog()
        {
            if (!CloudSaveController.HasInternetConnection && !MainMenuSyncingController.Instance.GalterixConnectNoConnection.gameObject.activeInHierarchy)
            {
                MainMenuSyncingController.Instance.GalterixConnectNoConnection.Show();
            }

            if (CloudSaveController.HasInternetAndLoggedToGalterixConnect)
            {
                ShowSSOManagerPanel();

                // The login form is faded out only if it is still showing, as after a fresh login.
                if (PanelLogin.gameObject.activeInHierarchy)
                {
                    PanelLogin.onFinished = new System.Collections.Generic.List<EventDelegate>();
                    PanelLogin.SetOnFinished(OnLoginDialogHidden);
                    PanelLogin.PlayReverse();
                }

                ParentUserInfo.SetActive(true);
                ParentLogoutConfirmation.SetActive(false);
                PanelUserInfo.gameObject.SetActive(true);
                PanelUserInfo.PlayForward();

                StartCoroutine(CoroutineUpdateUserDetails());
            }
        }

        public void OnEditProfileClicked()
        {
            AudioController.PlaySound(SoundID.UI_Button1);

            UserAccountContentController.OpenMyNordadexProfileInExternalBrowser();
        }

        /// <summary>
        /// Swaps the details for the logout question without logging out yet.
        /// </summary>
        public void OnLogoutClicked()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            ParentUserInfo.SetActive(false);
            ParentLogoutConfirmation.SetActive(true);
        }

        /// <summary>
        /// Clears local synced slots and resets cloud-save state before logging out, then closes
        /// the whole dialog.
        /// </summary>
        public void OnLogoutConfirmed()
        {
            AudioController.PlaySound(SoundID.UI_Button1);

            // Reset all cloud save data
            MoMCloudSaveController.Instance.ClearLocalSyncedSlots();
            MoMCloudSaveController.Instance.Reset();

            CoreApplication.Instance.OAuthGate.LogOut();
            CoreApplication.Instance.DisposeAWS();

            PanelUserInfo.onFinished = new System.Collections.Generic.List<EventDelegate>();
            PanelUserInfo.SetOnFinished(OnUserInfoDialogHidden);
            PanelUserInfo.PlayReverse();
            ConnectedIndicator.SetActive(false);

            // OnCloseSSODialog also calls Abort, so the owner's abort delegate runs after every
            // logout.
            OnCloseSSODialog();
        }

        public void OnLogoutCancelled()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            ParentUserInfo.SetActive(true);
            ParentLogoutConfirmation.SetActive(false);
        }

        public void OnCopyAWSIdentityClicked()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            string awsString = MoMCloudSaveController.Instance.AWSIdentityId;
            // Copies the uppercased prefix, the region separator and the cloud identity id as one
            // string to the clipboard.
            GUIUtility.systemCopyBuffer = "mom".ToUpper() + SeparatorContent.REGION + awsString;

            LabelAWSIdentityCopied.gameObject.SetActive(true);
        }


        #endregion
    }
}
