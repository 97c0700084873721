/*
 * Drives the account flows through the same handlers the game's UI calls, on objects built by
 * hand. Each test resets shared state through Start and builds only the scene pieces it needs. Set
 * fills their serialized private fields by reflection. The test then steps engine frames until an
 * observable state, such as a panel being active or a label's text, appears. The constructor gives
 * each test instance a fresh persistent-data folder and clears the account-file override. On first
 * use it starts one shared loopback HTTP listener that answers every request with 200, so the
 * network probe sees a connection. Services waits on that probe, and SignedIn needs the services
 * already running.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using FENVIBEX.Common;
using FENVIBEX.MoM.CloudSave;
using TMPro;
using TorsaNix.Foundation;
using TorsaNix.Network;
using TorsaNix.UserInterface;
using TorsaNix.UserInterface.SSO;
using TorsaNix.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	// Accounts: sign-in, new-account panels, settings and online features, newsletter,
	// the validation gate, on the in-process account service; the network probe answers from a
	// listener on 127.0.0.1.
	public class AccountTests
	{
		static HttpListener s_probe;
		static string s_probeUrl;

		public AccountTests()
		{
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "accounts_" + Guid.NewGuid().ToString("N")));
			Environment.SetEnvironmentVariable("TORSANIX_ACCOUNT_FILE", null);
			// Cloud sync started after a sign-in must not leave this machine: Cognito points at a closed port.
			Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_COGNITO_IDENTITY", "http://127.0.0.1:9/");
			// The listener is static, so it is created once per process and shared by every later
			// test instance.
			if (s_probe == null)
			{
				// Port 0 asks the system for a free port; the TcpListener is stopped at once and
				// used only to learn that number for the HttpListener prefix.
				var l = new TcpListener(IPAddress.Loopback, 0);
				l.Start();
				int port = ((IPEndPoint)l.LocalEndpoint).Port;
				l.Stop();
				s_probeUrl = "http://127.0.0.1:" + port + "/";
				s_probe = new HttpListener();
				s_probe.Prefixes.Add(s_probeUrl);
				s_probe.Start();
				// The background thread answers each request with an empty 200. GetContext throws
				// when a request fails or the listener closes; the loop swallows that and rechecks
				// IsListening. As a background thread it does not keep the test process alive.
				new System.Threading.Thread(() =>
				{
					while (s_probe.IsListening)
					{
						try { var c = s_probe.GetContext(); c.Response.StatusCode = 200; c.Response.Close(); }
						catch (Exception) { }
					}
				}) { IsBackground = true }.Start();
			}
			// This is set on every construction, even though the listener is made only once, so
			// each test's probe targets the shared listener.
			Environment.SetEnvironmentVariable("MOM_NETWORK_PROBE_URL", s_probeUrl);
		}

		/// <summary>
		/// Clears engine, account and settings state left by earlier tests, then loads the shipped
		/// database and the English table. The exact English messages asserted below come from that
		/// CSV.
		/// </summary>
		static void Start()
		{
			Engine.Reset();
			AccountService.Reset();
			MoMGalterixConnectUserSettings.Reset();
			InGameSceneHelper.LoadShippedDatabase();
			Localization.LoadCSV(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "AssetBundles/1.0/localization/main/Localization_en.csv")), false);
		}

		/// <summary>
		/// Walks up through base classes because GetField with NonPublic does not return private
		/// fields declared on a base type. The first type declaring the name wins, and a name found
		/// nowhere throws MissingFieldException instead of passing silently.
		/// </summary>
		static void Set(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		/// <summary>
		/// Creates a named child and sets its active flag before the component is added. An
		/// existing component of T is reused, so ChildGo gets the object's own Transform rather
		/// than adding a second one.
		/// </summary>
		static T Child<T>(GameObject parent, string name, bool active = true) where T : Component
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform);
			go.SetActive(active);
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		static GameObject ChildGo(GameObject parent, string name, bool active = true)
		{
			return Child<Transform>(parent, name, active).gameObject;
		}

		// The persistent object of the Start scene (its startup is not run: the SSO manager only
		// runs coroutines on it), the probe, the cloud controller the sign-in screen calls.
		static void Services()
		{
			var pgo = new GameObject("PersistantGameObject");
			pgo.AddComponent<PersistantGameObject>().enabled = false;
			pgo.AddComponent<NetworkUtils>();
			pgo.AddComponent<MoMCloudSaveController>();
			// Waits up to 60 frames for the probe to report the network reachable through the
			// shared listener.
			Engine.RunUntil(() => NetworkUtils.Instance.LatestNetworkStatus, 60);
		}

		/// <summary>
		/// Holds the parts of the built sign-in screen that tests drive or read back; the manager
		/// refers to the same objects through its private fields.
		/// </summary>
		class Sso
		{
			public NGUI_SSOManager Manager;
			public TweenAlpha Welcome, Login, UserInfo, Reset, Ack;
			public UIInput User, Password;
			public UILabel Error, Name, Id;
			public GameObject Connected;
		}

		// The sign-in screen as its scene holds it: panels with tweens, inputs, labels.
		static Sso BuildSso()
		{
			var root = new GameObject("SSO");
			var s = new Sso { Manager = root.AddComponent<NGUI_SSOManager>() };
			// Each panel starts inactive with a 0.1 second fade from alpha 0 to 1, so a test sees
			// that the manager opened a panel through its activeSelf flag.
			TweenAlpha Panel(string n) { var t = Child<TweenAlpha>(root, n, false); t.from = 0f; t.to = 1f; t.duration = 0.1f; return t; }
			Set(s.Manager, "PanelSSOManager", Panel("PanelSSOManager"));
			Set(s.Manager, "PanelWelcomeDialog", s.Welcome = Panel("Welcome"));
			Set(s.Manager, "PanelLogin", s.Login = Panel("Login"));
			Set(s.Manager, "PanelUserInfo", s.UserInfo = Panel("UserInfo"));
			Set(s.Manager, "PanelResetPassword", s.Reset = Panel("ResetPassword"));
			Set(s.Manager, "PanelLoginAcknowledgement", s.Ack = Panel("Ack"));
			Set(s.Manager, "ConnectedIndicator", s.Connected = ChildGo(root, "Connected", false));
			Set(s.Manager, "InputUsername", s.User = Child<UIInput>(root, "User"));
			Set(s.Manager, "InputPassword", s.Password = Child<UIInput>(root, "Password"));
			// The input callbacks are wired by hand, as the scene's event bindings would be, so
			// the manager's handlers follow the inputs.
			s.User.onSubmit.Add(new EventDelegate(s.Manager.OnUsernameInputSubmit));
			s.User.onChange.Add(new EventDelegate(s.Manager.OnUsernameInputChanged));
			s.Password.onChange.Add(new EventDelegate(s.Manager.OnPasswordInputChanged));
			Set(s.Manager, "ButtonSignIn", Child<UIButton>(root, "SignIn"));
			Set(s.Manager, "LabelErrorMessage", s.Error = Child<UILabel>(root, "Error"));
			Set(s.Manager, "SpriteAvatar", Child<UI2DSprite>(root, "Avatar"));
			Set(s.Manager, "LabelUsername", s.Name = Child<UILabel>(root, "Username"));
			Set(s.Manager, "LabelAWSIdentityCopied", Child<UILabel>(root, "Copied"));
			Set(s.Manager, "LabelID", s.Id = Child<UILabel>(root, "ID"));
			Set(s.Manager, "LabelName", Child<UILabel>(root, "Name"));
			Set(s.Manager, "LabelEmail", Child<UILabel>(root, "Email"));
			Set(s.Manager, "ParentUserInfo", ChildGo(root, "ParentUserInfo"));
			Set(s.Manager, "ParentLogoutConfirmation", ChildGo(root, "ParentLogout"));
			return s;
		}

		// Connect.OnConnect(false) with nobody signed in opens the sign-in screen.
		static Connect OpenSignIn(Action onSucceeded = null, Action onFailed = null)
		{
			var connect = new GameObject("Connect").AddComponent<Connect>();
			// The two events forward to optional callbacks so tests can count successes and
			// failures; a null callback is skipped by the ?. call.
			var ok = new UnityEngine.Events.UnityEvent(); ok.AddListener(() => onSucceeded?.Invoke());
			var ko = new UnityEngine.Events.UnityEvent(); ko.AddListener(() => onFailed?.Invoke());
			Set(connect, "m_OnConnectionSucceeded", ok);
			Set(connect, "m_OnConnectionFailed", ko);
			connect.OnConnect(false);
			return connect;
		}

		[Fact]
		public void SignInAcknowledgeAndLogOutThroughConnect()
		{
			Start();
			int userId = AccountService.CreateAccount("ada", "ada@example.org", "secret", "Ada L.");
			Services();
			Sso s = BuildSso();
			int succeeded = 0, failed = 0;
			OpenSignIn(() => succeeded++, () => failed++);
			Assert.True(Engine.RunUntil(() => s.Welcome.gameObject.activeSelf, 30));

			s.Manager.OnSignInClicked();
			// The spaces around the address are deliberate: sign-in by e-mail must still succeed
			// with them.
			s.User.value = " ada@example.org ";
			s.Password.value = "secret";
			s.Manager.OnCredentialsConfirmed();
			Assert.True(Engine.RunUntil(() => s.Ack.gameObject.activeSelf, 30));
			// The success callback has fired exactly once while the acknowledgement panel is up,
			// before the user has answered it.
			Assert.Equal(1, succeeded);

			s.Manager.OnAcknowledgedLogin();
			// The cache the main menu and this screen read follows the user's answer at once.
			Assert.True(MoMGalterixConnectUserSettings.LoginAcknowledged);
			Assert.True(Engine.RunUntil(() => s.Name.text == "ada", 30));
			// The ID label is "# " followed by the id CreateAccount returned, so an id of 7 reads
			// "# 7".
			Assert.Equal("# " + userId, s.Id.text);
			Assert.True(s.Connected.activeSelf);
			// The answer is kept on the account: read back through the game's own call.
			MoMGalterixConnectUserSettings.Reset();
			CoreApplication.ExecuteCoroutine(MoMGalterixConnectUserSettings.CoroutineGetLoginAcknowledgedFromAccount());
			Assert.True(Engine.RunUntil(() => MoMGalterixConnectUserSettings.LoginAcknowledged, 30));

			// Logging out drops the private token, hides the connected indicator and fires the
			// failure callback once.
			s.Manager.OnLogoutClicked();
			s.Manager.OnLogoutConfirmed();
			Assert.False(CoreApplication.Instance.OAuthGate.HasPrivateToken);
			Assert.False(s.Connected.activeSelf);
			Assert.Equal(1, failed);
		}

		[Fact]
		public void WrongLoginIsRefusedAndPasswordResetIsAsked()
		{
			Start();
			int userId = AccountService.CreateAccount("adal", "ada@example.org", "secret");
			Services();
			Sso s = BuildSso();
			OpenSignIn();
			Assert.True(Engine.RunUntil(() => s.Welcome.gameObject.activeSelf, 30));
			s.Manager.OnSignInClicked();

			s.User.value = "nobody";
			s.Password.value = "secret";
			s.Manager.OnCredentialsConfirmed();
			// Five frames are stepped without a condition, so the error text must be set within
			// them.
			Engine.Run(5);
			Assert.Equal("No account has this login or email.", s.Error.text);

			s.User.value = "adal";
			s.Password.value = "wrong";
			s.Manager.OnCredentialsConfirmed();
			Engine.Run(5);
			Assert.Equal("Wrong login or password.", s.Error.text);
			Assert.False(CoreApplication.Instance.OAuthGate.HasPrivateToken);

			// A reset takes an e-mail only; a login name is refused before any request.
			s.Manager.OnForgotPasswordClicked();
			Engine.Run(5);
			// The reset panel stays hidden because the field still holds the login name left from
			// the wrong-password attempt.
			Assert.False(s.Reset.gameObject.activeSelf);
			// The upper case shows that the reset lookup ignores case, since the account was
			// created with a lower-case address.
			s.User.value = "ADA@example.org";
			s.Manager.OnForgotPasswordClicked();
			Assert.True(Engine.RunUntil(() => s.Reset.gameObject.activeSelf, 30));
		}

		[Fact]
		public void NewAccountPanelsGateTheirConfirmButton()
		{
			Start();
			var create = new GameObject("Create"); create.SetActive(false);
			var createPanel = create.AddComponent<SSOCreateNewAccountPanel>();
			var ui = new SSOCreateNewAccountPanel.UI
			{
				loginNameInputField = Child<TMP_InputField>(create, "Email"),
				passwordInputField = Child<TMP_InputField>(create, "Password"),
				searchingLoginNameSpinner = ChildGo(create, "Spinner"),
				loginNameMessage = Child<TextMeshProUGUI>(create, "LoginMessage"),
				passwordMessage = Child<TextMeshProUGUI>(create, "PasswordMessage"),
			};
			Set(createPanel, "_ui", ui);
			var yes = Child<Button>(create, "Yes");
			// Buttons are ordered No then Yes; the second entry is the confirm button whose
			// interactable flag is checked.
			Set(createPanel, "_buttons", new[] { Child<Button>(create, "No"), yes });
			createPanel.Show();
			Assert.False(yes.interactable);
			createPanel.Email = "not-an-email";
			createPanel.Password = "pw";
			// Confirm needs both a valid e-mail and an Available login. With "not-an-email" it
			// stays off even though the login is Available. With a valid address but Unavailable
			// it stays off and shows the taken message. Only both together enable it.
			createPanel.ShowLoginNameState(SSOCreateNewAccountPanel.LoginState.Available);
			Assert.False(yes.interactable);
			createPanel.Email = "new@example.org";
			createPanel.ShowLoginNameState(SSOCreateNewAccountPanel.LoginState.Unavailable);
			Assert.False(yes.interactable);
			Assert.Equal("This login is already taken.", ui.loginNameMessage.text);
			createPanel.ShowLoginNameState(SSOCreateNewAccountPanel.LoginState.Available);
			Assert.True(yes.interactable);
			// A strength of 3 must read "Strong password" and make the message visible.
			createPanel.ShowPasswordStrength(3);
			Assert.Equal("Strong password", ui.passwordMessage.text);
			Assert.True(ui.passwordMessage.gameObject.activeSelf);

			var confirm = new GameObject("Confirm"); confirm.SetActive(false);
			var confirmPanel = confirm.AddComponent<SSOConfirmNewAccountPanel>();
			var cui = new SSOConfirmNewAccountPanel.UI
			{
				passwordInputField = Child<TMP_InputField>(confirm, "Password"),
				passwordMessage = Child<TextMeshProUGUI>(confirm, "Message"),
				locationDropdown = Child<TMP_Dropdown>(confirm, "Location"),
			};
			Set(confirmPanel, "_ui", cui);
			var cyes = Child<Button>(confirm, "Yes");
			Set(confirmPanel, "_buttons", new[] { Child<Button>(confirm, "No"), cyes });
			confirmPanel.Show();
			confirmPanel.Password = "pw";
			// Here the confirm button follows the matching flag alone: false disables it, true
			// enables it.
			confirmPanel.ShowMatchingPasswords(false);
			Assert.False(cyes.interactable);
			confirmPanel.ShowMatchingPasswords(true);
			Assert.True(cyes.interactable);

			var validate = new GameObject("Validate"); validate.SetActive(false);
			var validatePanel = validate.AddComponent<SSOValidateNewAccountPanel>();
			var vui = new SSOValidateNewAccountPanel.UI { userHasRequiredAgeToggle = Child<Toggle>(validate, "Age"), userSubscribeNewsletterToggle = Child<Toggle>(validate, "Newsletter") };
			Set(validatePanel, "_ui", vui);
			var vyes = Child<Button>(validate, "Yes");
			Set(validatePanel, "_buttons", new[] { Child<Button>(validate, "No"), vyes });
			// The toggle is switched on before Show, yet SubscribeToNewsletter reads false
			// afterwards, so Show resets it.
			vui.userSubscribeNewsletterToggle.isOn = true;
			validatePanel.Show();
			Assert.False(validatePanel.SubscribeToNewsletter);
			validatePanel.SubscribeToNewsletter = true;
			// Choosing the newsletter does not unlock confirm; only the age confirmation does.
			Assert.False(vyes.interactable);
			validatePanel.HasRequiredAge(true);
			Assert.True(vyes.interactable);
		}

		static int SignedIn(string login = "ada", bool validated = true, DateTime? joined = null)
		{
			int id = AccountService.CreateAccount(login, login + "@example.org", "secret", validated: validated, joinDate: joined);
			bool done = false;
			CoreApplication.Instance.OAuthGate.Authenticate(login, "secret", e => { Assert.Null(e); done = true; });
			Assert.True(Engine.RunUntil(() => done, 30));
			return id;
		}

		[Fact]
		public void SettingsAndFeatureTagsLiveOnTheAccount()
		{
			Start();
			Services();
			var collection = new GameObject("Collection").AddComponent<UserCollectionManager>();
			Engine.Step();
			int id = SignedIn();
			var mad21 = MoMDBManager.DB.GetProductByCode("MAD21");
			// The product tag and the stored acknowledgement are written on the service side only.
			// UpdateUserDetails is called before the client reads them.
			AccountService.UpdateAccount(id, a => { a.Features.Add("mom-product-MAD21"); a.GameData["mom"] = new System.Collections.Generic.Dictionary<string, string> { { "LOGIN_ACKNOWLEDGED", "True" } }; });
			CoreApplication.Instance.OAuthGate.UpdateUserDetails(null);
			Engine.Run(3);

			var read = MoMGalterixConnectUserSettings.CoroutineGetLoginAcknowledgedFromAccount();
			CoreApplication.ExecuteCoroutine(read);
			Assert.True(Engine.RunUntil(() => MoMGalterixConnectUserSettings.LoginAcknowledged, 30));

			// A product tagged on the account comes back to the local collection; one owned
			// locally gets its tag.
			Assert.False(UserCollectionManager.IsOwned(mad21));
			MoMGalterixConnectOnlineFeatures.SyncUserCollection();
			Assert.True(UserCollectionManager.IsOwned(mad21));
			Assert.True(Engine.RunUntil(() => MoMGalterixConnectOnlineFeatures.HasTag("mom-product-MAD20"), 30));

			MoMGalterixConnectOnlineFeatures.RemoveProductFromAccount("MAD21");
			Assert.True(Engine.RunUntil(() => !CoreApplication.Instance.OAuthGate.UserDetails.Features.Contains("mom-product-MAD21"), 30));

			// A DLC tag unlocks the paid scenario only when a test grants it: an unverifiable
			// receipt or a hand-written data file grants none.
			var iap = new GameObject("IAP").AddComponent<IAPManager>();
			var archive = MoMDBManager.DB.GetScenario(2);
			MoMGalterixConnectOnlineFeatures.AddDLCToAccount(2, "abc");
			Engine.Run(5);
			Assert.False(iap.HasPurchased(archive));
			// Only this grant makes the paid scenario count as purchased, once the details are
			// updated again.
			AccountService.GivePaidFeatureForTest(id, "mom-dlc-2");
			CoreApplication.Instance.OAuthGate.UpdateUserDetails(null);
			Assert.True(Engine.RunUntil(() => iap.HasPurchased(archive), 30));

			string file = Path.Combine(Application.persistentDataPath, "accounts.json");
			// A hand-written accounts file, selected through TORSANIX_ACCOUNT_FILE, lets this
			// login sign in. The DLC feature it lists must still not unlock the scenario.
			File.WriteAllText(file, "{\"Accounts\":[{\"Id\":9,\"Login\":\"bob\",\"Password\":\"secret\",\"Features\":[\"mom-dlc-2\"]}]}");
			Environment.SetEnvironmentVariable("TORSANIX_ACCOUNT_FILE", file);
			CoreApplication.Instance.OAuthGate.Authenticate("bob", "secret", null);
			Assert.True(Engine.RunUntil(() => CoreApplication.Instance.OAuthGate.UserDetails.LoginName == "bob", 30));
			// Cleared right away so the remaining steps use the in-process accounts again; the
			// constructor also clears it for each test.
			Environment.SetEnvironmentVariable("TORSANIX_ACCOUNT_FILE", null);
			Assert.False(iap.HasPurchased(archive));
		}

		[Fact]
		public void NewsletterSubscriptionsAreListedTickedAndSaved()
		{
			Start();
			Services();
			int id = SignedIn();
			AccountService.AddNewsletter(1, "News", "Company news");
			AccountService.AddNewsletter(2, "Releases", "New releases");
			// Two newsletters exist, and the account starts subscribed to id 2 only.
			AccountService.UpdateAccount(id, a => a.Subscriptions.Add(2));

			// The item prefab sits under an inactive holder so it serves as a template rather than
			// a live list entry.
			var prefabHolder = new GameObject("Prefabs"); prefabHolder.SetActive(false);
			var itemGo = ChildGo(prefabHolder, "Item");
			itemGo.AddComponent<RectTransform>();
			var item = itemGo.AddComponent<Item>();
			Set(item, "m_Toggle", Child<Toggle>(itemGo, "Toggle"));
			Set(item, "m_Label", Child<TextMeshProUGUI>(itemGo, "Label"));

			var listGo = new GameObject("List"); listGo.SetActive(false);
			var scroll = listGo.AddComponent<ScrollRect>();
			scroll.content = Child<RectTransform>(listGo, "Content");
			var list = listGo.AddComponent<NewsletterList>();
			Set(list, "m_ItemPrefab", itemGo);
			listGo.SetActive(true);
			var sub = new GameObject("Newsletter").AddComponent<NewsletterSubscription>();
			var master = Child<Toggle>(sub.gameObject, "Subscribe");
			Set(sub, "m_SubscribeToggle", master);
			Set(sub, "m_NewslettersList", list);

			sub.GetUserNewsletterList();
			Engine.Run(5);
			// The list mirrors the account, with only id 2 selected, and the master toggle is on.
			Assert.Equal(new[] { 2 }, list.SelectedList);
			Assert.True(master.isOn);

			// Ticking "Company news" (id 1), saving, then reloading after a details update must
			// give both ids. The ids are sorted before comparing because the list's order is not
			// part of the check.
			list.SetSelected(list.FindItemByName("Company news"), true);
			sub.SetUserNewsletterList();
			Engine.Run(5);
			sub.GetUserNewsletterList();
			CoreApplication.Instance.OAuthGate.UpdateUserDetails(null);
			Engine.Run(5);
			Assert.Equal(new[] { 1, 2 }, list.SelectedList.OrderBy(x => x).ToArray());
			Assert.True(CoreApplication.Instance.OAuthGate.UserDetails.Newsletter);
		}

		// The popup prefab the client's skin holds: kept under an inactive holder, as an asset.
		static void PopupPrefab()
		{
			var holder = new GameObject("Skin"); holder.SetActive(false);
			var go = ChildGo(holder, "ValidatedAccountPopUp");
			go.AddComponent<ResponsivePopUp>();
			var p = go.AddComponent<ValidatedAccountPopUp>();
			Set(p, "_confirmAccountPanel", ChildGo(go, "Confirm"));
			Set(p, "_message", Child<TextMeshProUGUI>(go, "Message"));
			Set(p, "_messageIndexIndicator", new[] { Child<Image>(go, "Dot0"), Child<Image>(go, "Dot1") });
			ActivityIndicatorButton Button(string n)
			{
				var b = Child<ActivityIndicatorButton>(go, n);
				Set(b, "_text", ChildGo(b.gameObject, "Text"));
				Set(b, "_spinner", ChildGo(b.gameObject, "Spinner"));
				Set(b, "_button", b.gameObject.AddComponent<Button>());
				return b;
			}
			Set(p, "_sendAgainButton", Button("SendAgain"));
			Set(p, "_changeEmailButton", Button("ChangeEmail"));
			Set(p, "_tryAgainButton", Button("TryAgain"));
			Set(p, "_changeEmailPanel", ChildGo(go, "ChangePanel"));
			Set(p, "_emailInputField", Child<TMP_InputField>(go, "EmailInput"));
			Set(p, "_errorIndicator", ChildGo(go, "ErrorIndicator"));
			Set(p, "_errorMessage", Child<TextMeshProUGUI>(go, "ErrorMessage"));
			Set(p, "_submitButton", Child<Button>(go, "Submit"));
			// The popup lives on the skin as a template under an inactive holder; the tests'
			// FindObjectOfType calls look for a popup the game has opened from it.
			CoreApplication.Instance.InterfaceSkin.validatedAccountPopUpPrefab = go;
		}

		[Fact]
		public void UnvalidatedAccountPassesOnlyWithinGraceThenIsBlocked()
		{
			Start();
			Services();
			PopupPrefab();
			// Joined one day ago and unvalidated: the check calls back with true at once and opens
			// no popup.
			SignedIn("fresh", validated: false, joined: DateTime.Now.AddDays(-1));
			bool? result = null;
			ValidatedAccountPopUp.CheckRequiredValidatedAccount(ok => result = ok);
			Assert.True(result);
			Assert.Null(UnityEngine.Object.FindObjectOfType<ValidatedAccountPopUp>());

			CoreApplication.Instance.OAuthGate.LogOut();
			// Joined three days ago: the popup opens and the callback is held back. The grace
			// period therefore ends somewhere after one day and by three.
			int id = SignedIn("late", validated: false, joined: DateTime.Now.AddDays(-3));
			result = null;
			ValidatedAccountPopUp.CheckRequiredValidatedAccount(ok => result = ok);
			var popup = UnityEngine.Object.FindObjectOfType<ValidatedAccountPopUp>();
			Assert.NotNull(popup);
			Assert.Null(result);

			// Sending the mail again and retrying while still unvalidated both leave the callback
			// pending.
			popup.OnSendAgainButtonClicked();
			Engine.Run(3);
			popup.OnTryAgainButtonClicked();
			Engine.Run(3);
			Assert.Null(result);

			popup.OnChangeEmailButtonClicked();
			// Confirming without editing the address field is refused with the "already your
			// address" error.
			popup.OnConfirmEmailChangeClicked();
			Assert.Equal("This is already your address.", ((TMP_Text)typeof(ValidatedAccountPopUp).GetField("_errorMessage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popup)).text);

			// Once validated on the service, Try again resolves the callback with true and closes
			// the popup.
			AccountService.UpdateAccount(id, a => a.Validated = true);
			popup.OnTryAgainButtonClicked();
			Assert.True(Engine.RunUntil(() => result == true, 30));
			Assert.Null(UnityEngine.Object.FindObjectOfType<ValidatedAccountPopUp>());
		}

		[Fact]
		public void SignInOfAnUnvalidatedAccountIsUndoneWhenThePopupIsClosed()
		{
			Start();
			// Joined five days ago and unvalidated, so signing in lands past the grace period and
			// opens the popup.
			int id = AccountService.CreateAccount("late", "late@example.org", "secret", validated: false, joinDate: DateTime.Now.AddDays(-5));
			Services();
			PopupPrefab();
			Sso s = BuildSso();
			int succeeded = 0;
			OpenSignIn(() => succeeded++);
			Assert.True(Engine.RunUntil(() => s.Welcome.gameObject.activeSelf, 30));
			s.Manager.OnSignInClicked();
			s.User.value = "late";
			s.Password.value = "secret";
			s.Manager.OnCredentialsConfirmed();
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<ValidatedAccountPopUp>() != null, 30));
			// Closing the popup undoes the sign-in: the token is dropped, no success is counted
			// and the acknowledgement never shows.
			UnityEngine.Object.FindObjectOfType<ValidatedAccountPopUp>().OnCloseButtonClicked();
			Assert.True(Engine.RunUntil(() => !CoreApplication.Instance.OAuthGate.HasPrivateToken, 30));
			Assert.Equal(0, succeeded);
			Assert.False(s.Ack.gameObject.activeSelf);

			// Validated on the service, the next sign-in shows the acknowledgement until the user answers.
			AccountService.UpdateAccount(id, a => a.Validated = true);
			// The same credentials are still in the inputs, so confirming again retries the
			// sign-in.
			s.Manager.OnCredentialsConfirmed();
			Assert.True(Engine.RunUntil(() => s.Ack.gameObject.activeSelf, 30));
			// Sixty more frames without an answer show that the acknowledgement does not close by
			// itself.
			Engine.Run(60);
			Assert.True(s.Ack.gameObject.activeSelf);
			Assert.Equal(1, succeeded);
			s.Manager.OnAcknowledgedLogin();
			Assert.True(Engine.RunUntil(() => !s.Ack.gameObject.activeSelf, 30));
		}
	}
}
