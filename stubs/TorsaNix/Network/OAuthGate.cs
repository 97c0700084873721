// Stand-in for the TorsaNix client's sign-in gate, web error and HTTP answer (the platform's client core cannot be had here): signs in against the local AccountService and holds the session and the user's details.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using TorsaNix.Foundation;
using TorsaNix.Network.RestApi;
using TorsaNix.Network.SingleSignOn;
using UnityEngine;
using UnityEngine.Networking;

namespace TorsaNix.Network
{
	/// <summary>
	/// An error answer of the service (status is the HTTP status, 0 when no answer came); the raw body is
	/// kept so that ToChildError can read the richer error types out of it.
	/// </summary>
	[Serializable]
	public class WebError
	{
		public string error;
		public int status;

		[NonSerialized]
		string _body;

		public static WebError FromAnswer(int status, string body)
		{
			var webError = new WebError { status = status, _body = body };
			if (status == 0)
				webError.error = "connection_error";
			else if (body != null)
			{
				try
				{
					var root = JsonDocument.Parse(body).RootElement;
					if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("error", out var e) && e.ValueKind == JsonValueKind.String)
						webError.error = e.GetString();
				}
				catch (JsonException)
				{
				}
			}
			if (webError.error == null)
				webError.error = "http_error_" + status;
			return webError;
		}

		/// <summary>
		/// Reads the body as the child error type T. Null when there is no body or when the body has none of
		/// the fields T adds to WebError.
		/// </summary>
		public T ToChildError<T>() where T : WebError
		{
			if (this is T self)
				return self;
			if (string.IsNullOrEmpty(_body))
				return null;
			JsonElement root;
			try { root = JsonDocument.Parse(_body).RootElement; }
			catch (JsonException) { return null; }
			if (root.ValueKind != JsonValueKind.Object)
				return null;

			var own = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.DeclaringType != typeof(WebError)).ToList();
			if (own.Count > 0 && !own.Any(f => root.TryGetProperty(f.Name, out _)))
				return null;

			T child;
			try
			{
				child = (T)JsonSerializer.Deserialize(_body, typeof(T), new JsonSerializerOptions { IncludeFields = true, NumberHandling = JsonNumberHandling.AllowReadingFromString });
			}
			catch (JsonException)
			{
				child = (T)Activator.CreateInstance(typeof(T));
				foreach (var field in own)
				{
					if (root.TryGetProperty(field.Name, out var value) && value.ValueKind == JsonValueKind.String && field.FieldType == typeof(string))
						field.SetValue(child, value.GetString());
				}
			}
			child.error = error;
			child.status = status;
			child._body = _body;
			return child;
		}

		public override string ToString()
		{
			return string.Format("[{0}] {1}", status, error);
		}
	}

	/// <summary>The answer of one request: status code and body text (from a download handler or given).</summary>
	public class HTTPResponse
	{
		public DownloadHandler Handler { get; set; }
		public int StatusCode { get; set; }

		string _text;

		public HTTPResponse()
		{
		}

		public HTTPResponse(int statusCode, string text)
		{
			StatusCode = statusCode;
			_text = text;
		}

		public string DataAsText
		{
			get { return _text ?? Handler?.text; }
		}

		public void Reset()
		{
			Handler = null;
			StatusCode = 0;
			_text = null;
		}
	}

	/// <summary>One request to the account service.</summary>
	public class HTTPRequest
	{
		public string Method;
		public string URL;
		public string Body;
		public string Token;
	}

	/// <summary>
	/// The sign-in gate: holds the private-scope token of the signed-in user and that user's details.
	/// </summary>
	public class OAuthGate
	{
		const string _kModuleName = "OAuthGate";

		AccessToken _token;

		public User UserDetails { get; private set; }

		public bool HasPrivateToken => _token != null;

		/// <summary>The bearer token sent with private requests (null when signed out).</summary>
		public string PrivateToken => _token?.Value;

		public event Action<User> OnUserDetailsUpdated;

		/// <summary>
		/// Signs in with a login name (or email) and password, then loads the user's details. It has the
		/// shape of NGUI_SSOManager's SSOAuthenticate delegate, so a host can hand it over as is.
		/// </summary>
		public void Authenticate(string loginName, string password, Action<WebError> completion)
		{
			CoreApplicationBase.ExecuteCoroutine(_Authenticate(loginName, password, completion));
		}

		IEnumerator _Authenticate(string loginName, string password, Action<WebError> completion)
		{
			yield return null;
			string body = JsonSerializer.Serialize(new Dictionary<string, string> { { "grant_type", "password" }, { "username", loginName }, { "password", password } });
			var answer = AccountService.Handle("POST", "/oauth/token", body, null);
			if (answer.Status / 100 != 2)
			{
				GalterixLogger_Info("Sign-in refused for '" + loginName + "' (" + answer.Status + ")");
				completion?.Invoke(WebError.FromAnswer(answer.Status, answer.Text));
				yield break;
			}
			var data = JsonDocument.Parse(answer.Text).RootElement.GetProperty("data");
			_token = new AccessToken(data.GetProperty("access_token").GetString());

			WebError detailsError = null;
			yield return _FetchUserDetails(e => detailsError = e, true);
			completion?.Invoke(detailsError);
		}

		public void LogOut()
		{
			_token = null;
			UserDetails = null;
		}

		/// <summary>
		/// Reloads the signed-in user's details; listeners of OnUserDetailsUpdated are told unless
		/// notifyListeners is false. onDone runs in every case.
		/// </summary>
		public void UpdateUserDetails(Action onDone, bool notifyListeners = true)
		{
			CoreApplicationBase.ExecuteCoroutine(_UpdateUserDetails(onDone, notifyListeners));
		}

		IEnumerator _UpdateUserDetails(Action onDone, bool notifyListeners)
		{
			yield return null;
			yield return _FetchUserDetails(null, notifyListeners);
			onDone?.Invoke();
		}

		/// <summary>Checks the session against the service: ok when the token is still good.</summary>
		internal IEnumerator _CheckPrivateScope(Action<bool> done)
		{
			yield return null;
			if (_token == null)
			{
				done(false);
				yield break;
			}
			bool ok = false;
			yield return _FetchUserDetails(e => ok = e == null, true);
			done(ok);
		}

		IEnumerator _FetchUserDetails(Action<WebError> done, bool notifyListeners)
		{
			if (_token == null)
			{
				done?.Invoke(WebError.FromAnswer(401, null));
				yield break;
			}
			var answer = AccountService.Handle("GET", "/main/v1/user/me", null, _token.Value);
			if (answer.Status / 100 != 2)
			{
				var webError = WebError.FromAnswer(answer.Status, answer.Text);
				if (answer.Status == 401)
					LogOut();
				done?.Invoke(webError);
				yield break;
			}
			var data = JsonDocument.Parse(answer.Text).RootElement.GetProperty("data");
			UserDetails = User.FromJson(data);
			if (notifyListeners)
				OnUserDetailsUpdated?.Invoke(UserDetails);
			done?.Invoke(null);
		}

		static void GalterixLogger_Info(string message)
		{
			TorsaNix.Utils.GalterixLogger.Info(_kModuleName, message);
		}
	}
}

namespace TorsaNix.Network.SingleSignOn
{
	/// <summary>A private-scope access token given by the service at sign-in.</summary>
	public class AccessToken
	{
		public string Value { get; private set; }

		public AccessToken(string value)
		{
			Value = value;
		}
	}
}
