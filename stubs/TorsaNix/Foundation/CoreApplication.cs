// Stand-in for the TorsaNix client core's application object and its parts (the platform's client core cannot be had here): a MonoBehaviour singleton that runs the client's coroutines and holds the sign-in gate, community hub, avatars, texts and settings.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TorsaNix.Network;
using TorsaNix.UserInterface;
using TorsaNix.Utils;
using UnityEngine;

namespace TorsaNix.Foundation
{
	/// <summary>
	/// The part of CoreApplication that needs nothing of the game: the parts, the coroutine runner and the
	/// singleton's state. The game's TorsaNix.Foundation.CoreApplication (src) binds the generic layer below
	/// to its AWSConfiguration and CoreApplicationDelegate.
	/// </summary>
	public abstract class CoreApplicationBase : MonoBehaviour
	{
		static CoreApplicationBase _current;
		static readonly ConcurrentQueue<IEnumerator> _pendingCoroutines = new ConcurrentQueue<IEnumerator>();

		public static bool HasInstance => _current != null;

		/// <summary>True once the application has started quitting.</summary>
		public static bool IsQuitting { get; private set; }

		/// <summary>The running application object, created on first use.</summary>
		public static CoreApplicationBase Current
		{
			get
			{
				if (_current == null)
				{
					var found = (CoreApplicationBase)FindObjectOfType(ApplicationType);
					if (found == null)
					{
						var go = new GameObject("CoreApplication");
						found = (CoreApplicationBase)go.AddComponent(ApplicationType);
					}
					found.Initialize();
				}
				return _current;
			}
		}

		static Type _applicationType;

		/// <summary>The concrete application class (the game's CoreApplication), found once among the loaded assemblies.</summary>
		static Type ApplicationType
		{
			get
			{
				if (_applicationType == null)
				{
					foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						Type[] types;
						try { types = assembly.GetTypes(); }
						catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
						_applicationType = types.FirstOrDefault(t => !t.IsAbstract && typeof(CoreApplicationBase).IsAssignableFrom(t));
						if (_applicationType != null)
							break;
					}
					if (_applicationType == null)
						throw new InvalidOperationException("No CoreApplication class is loaded");
				}
				return _applicationType;
			}
		}

		/// <summary>
		/// Runs a coroutine on the application object. With fromAnyThread, the coroutine is queued and
		/// started by the next frame's Update (for callers off the main thread).
		/// </summary>
		public static Coroutine ExecuteCoroutine(IEnumerator routine, bool fromAnyThread = false)
		{
			if (fromAnyThread)
			{
				_pendingCoroutines.Enqueue(routine);
				return null;
			}
			return Current.StartCoroutine(routine);
		}

		bool _initialized;

		public OAuthGate OAuthGate { get; private set; }
		public CommunityHub CommunityHub { get; private set; }
		public CommunityHubLauncher CommunityHubLauncher { get; private set; }
		public AvatarManager AvatarManager { get; private set; }
		public LocalizationManager LocalizationManager { get; private set; }
		public Preferences Preferences { get; private set; }
		public InterfaceSkin InterfaceSkin { get; private set; }

		void Initialize()
		{
			if (_initialized)
				return;
			_initialized = true;
			_current = this;
			IsQuitting = false;
			DontDestroyOnLoad(gameObject);
			OAuthGate = new OAuthGate();
			CommunityHub = new CommunityHub(OAuthGate);
			CommunityHubLauncher = new CommunityHubLauncher();
			AvatarManager = new AvatarManager();
			LocalizationManager = new LocalizationManager();
			Preferences = new Preferences();
			InterfaceSkin = new InterfaceSkin();
			CreateParts();
		}

		/// <summary>Creates the game-bound parts (AWS configuration, delegate).</summary>
		protected abstract void CreateParts();

		public abstract void DisposeAWS();

		/// <summary>Opens the game's sign-in screen when a sign-in that is asked for is missing; the game's class overrides it.</summary>
		public virtual void LaunchSignIn(Action onSuccess, Action onFailure)
		{
			onFailure?.Invoke();
		}

		protected virtual void Awake()
		{
			if (_current != null && _current != this)
			{
				Destroy(gameObject);
				return;
			}
			Initialize();
		}

		protected virtual void Update()
		{
			IEnumerator routine;
			while (_pendingCoroutines.TryDequeue(out routine))
				StartCoroutine(routine);
		}

		protected virtual void OnApplicationQuit()
		{
			IsQuitting = true;
		}

		protected virtual void OnDestroy()
		{
			if (_current == this)
			{
				_current = null;
				_initialized = false;
			}
		}
	}

	/// <summary>
	/// The typed layer: Instance of the game's class, its AWSConfiguration and its CoreApplicationDelegate.
	/// </summary>
	public abstract class CoreApplicationBase<TSelf, TAWSConfiguration, TDelegate> : CoreApplicationBase
		where TSelf : CoreApplicationBase<TSelf, TAWSConfiguration, TDelegate>
		where TAWSConfiguration : class, new()
		where TDelegate : MonoBehaviour
	{
		public static TSelf Instance => (TSelf)Current;

		public TAWSConfiguration AWSConfiguration { get; private set; }

		TDelegate _delegate;

		public TDelegate CoreApplicationDelegate
		{
			get
			{
				if (_delegate == null)
				{
					_delegate = GetComponent<TDelegate>();
					if (_delegate == null)
						_delegate = FindObjectOfType<TDelegate>();
					if (_delegate == null)
						_delegate = gameObject.AddComponent<TDelegate>();
				}
				return _delegate;
			}
		}

		protected override void CreateParts()
		{
			AWSConfiguration = new TAWSConfiguration();
			var unused = CoreApplicationDelegate;
			// Once a user is signed in, the client asks for that user's AWS (Cognito) identity.
			OAuthGate.OnUserDetailsUpdated += user => InitAWSConfiguration(AWSConfiguration, user.UserId);
		}

		protected abstract void InitAWSConfiguration(TAWSConfiguration configuration, int userId);

		/// <summary>Releases the AWS clients and starts a fresh configuration for the next user.</summary>
		public override void DisposeAWS()
		{
			if (AWSConfiguration != null)
				DisposeAWSConfiguration(AWSConfiguration);
			AWSConfiguration = new TAWSConfiguration();
		}

		protected abstract void DisposeAWSConfiguration(TAWSConfiguration configuration);
	}

	/// <summary>Platform settings of the client.</summary>
	public class Preferences
	{
		/// <summary>This build runs on desktop (Steam); TORSANIX_MOBILE=1 makes it behave as a mobile one.</summary>
		public bool IsDesktop { get; } = Environment.GetEnvironmentVariable("TORSANIX_MOBILE") != "1";
	}

	/// <summary>The client's prefabs; a host sets them.</summary>
	public class InterfaceSkin
	{
		public GameObject validatedAccountPopUpPrefab;
	}

	/// <summary>The client's own texts (English), by key.</summary>
	public class LocalizationManager
	{
		readonly Dictionary<string, string> _texts = new Dictionary<string, string>
		{
			{ "SSO.Error.ConfirmationNotMatchingPassword", "The passwords do not match." },
			{ "SSO.Error.LoginOrEmailBadlyFormatted", "This login or email is badly formatted." },
			{ "SSO.CreateNewAccountPanel.LoginNameAvailable", "This login is available." },
			{ "SSO.CreateNewAccountPanel.LoginNameUnAvailable", "This login is already taken." },
			{ "SSO.CreateNewAccountPanel.PasswordLevel0", "Very weak password" },
			{ "SSO.CreateNewAccountPanel.PasswordLevel1", "Weak password" },
			{ "SSO.CreateNewAccountPanel.PasswordLevel2", "Medium password" },
			{ "SSO.CreateNewAccountPanel.PasswordLevel3", "Strong password" },
			{ "SSO.CreateNewAccountPanel.PasswordLevel4", "Very strong password" },
			{ "SSO.ValidatedAccountMessageBoxController.Message", "Please confirm your account: open the link we mailed you." },
			{ "SSO.ValidatedAccountMessageBoxController.HelpMessage1", "No mail? Look in your spam folder." },
			{ "SSO.ValidatedAccountMessageBoxController.HelpMessage2", "The mail was sent to: " },
			{ "SSO.ValidatedAccountMessageBoxController.HelpMessage3", "You can send the mail again or change your address." },
			{ "SSO.ValidatedAccountMessageBoxController.ChangeEmailIdentical", "This is already your address." },
			{ "Standard.Error.MessageFormat", "An error occurred: {0}" },
		};

		/// <summary>The text of a key; the key itself when there is none.</summary>
		public string GetLocalizedText(string key)
		{
			string text;
			return key != null && _texts.TryGetValue(key, out text) ? text : key;
		}
	}

	/// <summary>Debug tools settings of the CoreApplicationDelegate.</summary>
	[Serializable]
	public class DebugToolsParameters
	{
		public bool enableConsole;
		public int consoleSize = 200;
		public bool useStandardActivation;
	}

	/// <summary>
	/// The debug console's log listener. Nothing here shows or reads the console's lines (the engine's
	/// log goes to standard output), so it keeps none.
	/// </summary>
	public class Console
	{
		public Console(int size) { }

		public void StartListening() { }

		public void StopListening() { }

		public void HandleThreadedLogMessages() { }
	}

	/// <summary>What RequireOnlineStatus asks for: a check that answers on a later frame.</summary>
	public abstract class OnlineStatus
	{
		public abstract IEnumerator Check(OAuthGate gate, Action<bool> done);
	}

	/// <summary>The service answers and the user is signed in with a still valid private-scope token.</summary>
	public class InternetConnectionWithPrivateScopeTokenRequiredStatus : OnlineStatus
	{
		public override IEnumerator Check(OAuthGate gate, Action<bool> done)
		{
			if (!AccountService.Online)
			{
				yield return null;
				done(false);
				yield break;
			}
			yield return gate._CheckPrivateScope(done);
		}
	}
}
