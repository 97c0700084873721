// Stand-in for the TorsaNix client's community hub, its contents and the account UI helpers (the platform's client core cannot be had here): holds the hub's tabs and state, and the small panels the game's SSO screens derive from.
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNix.Foundation;
using TorsaNix.Network;
using TorsaNix.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace TorsaNix.UserInterface
{
	/// <summary>A tab of the community hub.</summary>
	public abstract class CommunityHubContent
	{
	}

	/// <summary>The debug console tab.</summary>
	public class ConsoleContent : CommunityHubContent
	{
	}

	/// <summary>A separator between tabs; REGION separates a prefix from a region-qualified id in copied texts.</summary>
	public class SeparatorContent : CommunityHubContent
	{
		public static string REGION = "-";
	}

	/// <summary>The signed-in user's account tab.</summary>
	public class UserAccountContent : CommunityHubContent
	{
		public event Action UserAccountDidClose;
		public event Action UserDidLogOut;
	}

	public static class UserAccountContentController
	{
		/// <summary>Opens the signed-in user's profile page of the account service in the browser.</summary>
		public static void OpenMyNordadexProfileInExternalBrowser()
		{
			var user = CoreApplicationBase.HasInstance ? CoreApplicationBase.Current.OAuthGate.UserDetails : null;
			Application.OpenURL(AccountService.BaseUrl + (user != null ? "/profile/" + user.UserId : "/profile"));
		}
	}

	/// <summary>The hub's tab bar: which content is shown.</summary>
	public class CommunityHubLayout
	{
		readonly CommunityHub _hub;

		public CommunityHubContent SelectedContent { get; private set; }

		public CommunityHubLayout(CommunityHub hub)
		{
			_hub = hub;
		}

		public void SelectTabContent(CommunityHubContent content)
		{
			if (content != null && _hub.Contents.Contains(content))
				SelectedContent = content;
		}

		internal void OnContentRemoved(CommunityHubContent content)
		{
			if (SelectedContent == content)
				SelectedContent = _hub.Contents.Count > 0 ? _hub.Contents[0] : null;
		}
	}

	/// <summary>The community hub: its tabs and the online checks of the client.</summary>
	public class CommunityHub
	{
		const string _kModuleName = "CommunityHub";

		readonly OAuthGate _oauthGate;
		readonly List<CommunityHubContent> _contents = new List<CommunityHubContent>();

		public CommunityHub(OAuthGate oauthGate)
		{
			_oauthGate = oauthGate;
			CommunityHubLayout = new CommunityHubLayout(this);
		}

		public CommunityHubLayout CommunityHubLayout { get; private set; }

		public List<CommunityHubContent> Contents => _contents;

		public bool HasPrivateScopeToken => _oauthGate.HasPrivateToken;

		public void AddContent(CommunityHubContent content)
		{
			if (content == null || _contents.Contains(content))
				return;
			_contents.Add(content);
			if (CommunityHubLayout.SelectedContent == null)
				CommunityHubLayout.SelectTabContent(content);
		}

		public void RemoveContent(CommunityHubContent content)
		{
			if (content == null || !_contents.Remove(content))
				return;
			CommunityHubLayout.OnContentRemoved(content);
		}

		/// <summary>
		/// Checks the given status (an OnlineStatus type) on a later frame and runs onSuccess or onFailure.
		/// A missing sign-in that is not silent opens the sign-in screen; another failure that is not
		/// silent is reported in the log.
		/// </summary>
		public void RequireOnlineStatus(Type statusType, Action onSuccess, Action onFailure, bool silentFailure)
		{
			var status = (OnlineStatus)Activator.CreateInstance(statusType);
			CoreApplicationBase.ExecuteCoroutine(status.Check(_oauthGate, ok =>
			{
				if (ok)
				{
					onSuccess?.Invoke();
				}
				else if (!silentFailure && statusType == typeof(InternetConnectionWithPrivateScopeTokenRequiredStatus) && AccountService.Online)
				{
					// Not signed in but the service answers: the client opens its sign-in screen.
					CoreApplicationBase.Current.LaunchSignIn(onSuccess, onFailure);
				}
				else
				{
					if (!silentFailure)
						GalterixLogger.Warning(_kModuleName, statusType.Name + " is not met");
					onFailure?.Invoke();
				}
			}));
		}
	}

	public class CommunityHubLauncher
	{
		public bool IsCommunityHubLaunched { get; private set; }

		public void LaunchCommunityHub()
		{
			IsCommunityHubLaunched = true;
		}
	}

	/// <summary>Loads players' avatars from the account service.</summary>
	public class AvatarManager
	{
		public class RetrievalHandle
		{
			public bool IsAborted { get; private set; }

			public void Abort()
			{
				IsAborted = true;
			}
		}

		/// <summary>
		/// Asks the service for the user's avatar on a later frame; done gets whether one was loaded into
		/// target (not called when aborted).
		/// </summary>
		public RetrievalHandle LoadPlayerAvatar(int userId, UI2DSprite target, Action<bool> done)
		{
			var handle = new RetrievalHandle();
			CoreApplicationBase.ExecuteCoroutine(_Load(handle, userId, done));
			return handle;
		}

		IEnumerator _Load(RetrievalHandle handle, int userId, Action<bool> done)
		{
			yield return null;
			if (handle.IsAborted)
				yield break;
			var answer = AccountService.Handle("GET", "/main/v1/users/" + userId + "/avatar", null, null);
			done?.Invoke(answer.Status / 100 == 2);
		}
	}

	/// <summary>
	/// A popup that fits the screen: it tells OnUpdateFinished after each layout update (on start and when
	/// the screen size changes) and fades out over FadeDuration.
	/// </summary>
	public class ResponsivePopUp : MonoBehaviour
	{
		public float FadeDuration = 0.25f;

		public event Action OnUpdateFinished;

		public float Alpha { get; private set; } = 1f;
		public bool IsFadingOut { get; private set; }

		int _screenWidth = -1;
		int _screenHeight = -1;
		Action _onFadedOut;

		public void UpdateLayout()
		{
			_screenWidth = Screen.width;
			_screenHeight = Screen.height;
			OnUpdateFinished?.Invoke();
		}

		public void FadeOut(Action onDone)
		{
			_onFadedOut = onDone;
			IsFadingOut = true;
			if (FadeDuration <= 0f)
				_EndFade();
		}

		protected virtual void Update()
		{
			if (Screen.width != _screenWidth || Screen.height != _screenHeight)
				UpdateLayout();

			if (IsFadingOut)
			{
				Alpha = Mathf.Max(0f, Alpha - Time.deltaTime / FadeDuration);
				if (Alpha <= 0f)
					_EndFade();
			}
		}

		void _EndFade()
		{
			Alpha = 0f;
			IsFadingOut = false;
			var onDone = _onFadedOut;
			_onFadedOut = null;
			onDone?.Invoke();
		}
	}
}

namespace TorsaNix.UserInterface.SSO
{
	public delegate void SSOAuthenticate(string loginName, string password, Action<WebError> completion);
	public delegate void OnSSOSucceeded();
	public delegate void AbortSSO();

	/// <summary>A panel of the account creation flow: Show activates it; _buttons are its buttons (1 = yes).</summary>
	public class SSOBasePanel : MonoBehaviour
	{
		[SerializeField]
		protected Button[] _buttons = new Button[0];

		public virtual void Show()
		{
			gameObject.SetActive(true);
			foreach (var button in _buttons)
			{
				if (button != null)
					button.interactable = true;
			}
		}
	}
}
