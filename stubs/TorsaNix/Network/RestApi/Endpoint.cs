// Stand-in for the TorsaNix client's REST endpoint base and its data types (the platform's client core cannot be had here): sends the request to the local AccountService and hands the answer to ProcessResponse on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using TorsaNix.Foundation;
using TorsaNix.Utils;

namespace TorsaNix.Network.RestApi
{
	/// <summary>
	/// One REST call. Execute starts it on CoreApplication; on a later frame the answer arrives in
	/// _HTTPResponse and, when it is a 2xx, ProcessResponse turns it into T; otherwise the callback gets
	/// the WebError.
	/// </summary>
	public abstract class Endpoint<T>
	{
		protected string DebugModuleName = "TorsaNix.Endpoint";
		protected string _HttpMethod = "GET";
		protected string _URL;
		/// <summary>JSON body sent with the request (null for none).</summary>
		protected string _Body;
		protected HTTPRequest _HTTPRequest;
		protected HTTPResponse _HTTPResponse = new HTTPResponse();

		readonly bool _mustUsePrivateScope;
		readonly OAuthGate _oauthGate;
		bool _finished;
		bool _aborted;
		int _generation;

		protected Endpoint(bool mustUsePrivateScope, OAuthGate oauthGate)
		{
			_mustUsePrivateScope = mustUsePrivateScope;
			_oauthGate = oauthGate;
		}

		protected OAuthGate Gate
		{
			get { return _oauthGate ?? (CoreApplicationBase.HasInstance ? CoreApplicationBase.Current.OAuthGate : null); }
		}

		public void Execute(Action<T, WebError> onCompletion)
		{
			_finished = false;
			_aborted = false;
			CoreApplicationBase.ExecuteCoroutine(_Execute(_URL, onCompletion));
		}

		public void Abort()
		{
			_aborted = true;
			_finished = true;
			_HTTPRequest = null;
		}

		public bool IsFinished()
		{
			return _finished;
		}

		protected IEnumerator _Execute(string url, Action<T, WebError> onCompletion)
		{
			int generation = ++_generation;
			_aborted = false;
			_finished = false;
			OAuthGate gate = Gate;
			if (_mustUsePrivateScope && (gate == null || !gate.HasPrivateToken))
			{
				yield return null;
				if (_aborted || generation != _generation)
					yield break;
				_finished = true;
				_HTTPResponse = new HTTPResponse(401, null);
				onCompletion?.Invoke(default(T), WebError.FromAnswer(401, null));
				yield break;
			}

			_HTTPRequest = new HTTPRequest { Method = _HttpMethod, URL = url, Body = _Body, Token = gate?.PrivateToken };
			GalterixLogger.Debug(DebugModuleName, _HttpMethod + " " + AccountService.BaseUrl + url);

			// The answer comes on the next frame, as a web call's would.
			yield return null;
			if (_aborted || generation != _generation || _HTTPRequest == null)
				yield break;

			var answer = AccountService.Handle(_HTTPRequest.Method, _HTTPRequest.URL, _HTTPRequest.Body, _HTTPRequest.Token);
			_HTTPResponse = new HTTPResponse(answer.Status, answer.Text);
			_finished = true;
			if (answer.Status >= 200 && answer.Status < 300)
			{
				try
				{
					ProcessResponse(onCompletion);
				}
				catch (JsonException e)
				{
					GalterixLogger.Error(DebugModuleName, e.Message);
					onCompletion?.Invoke(default(T), WebError.FromAnswer(answer.Status, answer.Text));
				}
			}
			else
			{
				var webError = WebError.FromAnswer(answer.Status, answer.Text);
				GalterixLogger.Debug(DebugModuleName, "failed: " + webError);
				onCompletion?.Invoke(default(T), webError);
			}
		}

		/// <summary>Reads a 2xx answer; the default reads "data" of the envelope as T.</summary>
		protected virtual void ProcessResponse(Action<T, WebError> onCompletion)
		{
			onCompletion?.Invoke(ReadData<T>(), null);
		}

		protected static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };

		/// <summary>The "data" member of the answer's envelope, as TData.</summary>
		protected TData ReadData<TData>()
		{
			var root = JsonDocument.Parse(_HTTPResponse.DataAsText).RootElement;
			if (!root.TryGetProperty("data", out var data) || data.ValueKind == JsonValueKind.Null)
				return default(TData);
			return data.Deserialize<TData>(JsonOptions);
		}

		protected static string Escape(string value)
		{
			return Uri.EscapeDataString(value ?? "");
		}

		protected static string ToJson(object value)
		{
			return JsonSerializer.Serialize(value);
		}
	}

	/// <summary>An endpoint whose answer carries no data: its callback gets only the error.</summary>
	public abstract class EndpointWithoutResponse : Endpoint<object>
	{
		protected EndpointWithoutResponse(bool mustUsePrivateScope, OAuthGate oauthGate) : base(mustUsePrivateScope, oauthGate)
		{
		}

		public void Execute(Action<WebError> onCompletion)
		{
			Execute((data, webError) => onCompletion?.Invoke(webError));
		}

		protected override void ProcessResponse(Action<object, WebError> onCompletion)
		{
			onCompletion?.Invoke(null, null);
		}
	}

	/// <summary>The account's details as the service gives them.</summary>
	public class User
	{
		public int UserId { get; set; }
		public string LoginName { get; set; }
		public string Name { get; set; }
		public string Email { get; set; }
		public bool Validated { get; set; }
		public DateTime? JoinDate { get; set; }
		public IEnumerable<string> Features { get; set; } = new List<string>();
		public bool? Newsletter { get; set; }

		public static User FromJson(JsonElement data)
		{
			var user = new User
			{
				UserId = data.GetProperty("UserId").GetInt32(),
				LoginName = data.GetProperty("LoginName").GetString(),
				Name = data.GetProperty("Name").GetString(),
				Email = data.GetProperty("Email").GetString(),
				Validated = data.GetProperty("Validated").GetBoolean(),
				Features = data.GetProperty("Features").EnumerateArray().Select(e => e.GetString()).ToList(),
			};
			if (data.TryGetProperty("JoinDate", out var join) && join.ValueKind == JsonValueKind.String)
				user.JoinDate = join.GetDateTime();
			if (data.TryGetProperty("Newsletter", out var newsletter) && (newsletter.ValueKind == JsonValueKind.True || newsletter.ValueKind == JsonValueKind.False))
				user.Newsletter = newsletter.GetBoolean();
			return user;
		}
	}

	public class UserSearchResult
	{
		public string LoginName;
		public int UserId;
	}

	[Serializable]
	public class UserSubscriptionGetSubscriptionData
	{
		public Subscription[] Subscriptions = new Subscription[0];

		[Serializable]
		public class Subscription
		{
			public int Id;
			public string Name;
			public string Description;
		}
	}

	/// <summary>A showcase product of the service's banners (the game reads none of its members).</summary>
	[Serializable]
	public class ShowcaseProductGetBannerData
	{
	}
}
