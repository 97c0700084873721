// Stand-in for the TorsaNix client's named REST endpoints (the platform's client core cannot be had here): each names its route on the local AccountService and reads its answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace TorsaNix.Network.RestApi
{
	/// <summary>Asks the service to mail a password reset link to the user.</summary>
	public class UserPasswordResetPasswordEndpoint : EndpointWithoutResponse
	{
		public UserPasswordResetPasswordEndpoint(int userId) : base(false, null)
		{
			DebugModuleName += ".User.Password.Reset";
			_HttpMethod = "POST";
			_URL = "/main/v1/users/" + userId + "/password/reset";
		}
	}

	/// <summary>The newsletters offered in a language.</summary>
	public class SubscriptionsGetListEndpoint : Endpoint<UserSubscriptionGetSubscriptionData>
	{
		public SubscriptionsGetListEndpoint(string language, OAuthGate oauthGate) : base(false, oauthGate)
		{
			DebugModuleName += ".Subscriptions.GetList";
			_HttpMethod = "GET";
			_URL = "/main/v1/subscriptions" + (string.IsNullOrEmpty(language) ? "" : "?lang=" + Escape(language));
		}
	}

	/// <summary>The newsletters the signed-in user subscribed to (language filter: null for all).</summary>
	public class UserSubscriptionsGetListEndpoint : Endpoint<UserSubscriptionGetSubscriptionData>
	{
		public UserSubscriptionsGetListEndpoint(string language, OAuthGate oauthGate) : base(true, oauthGate)
		{
			DebugModuleName += ".User.Subscriptions.GetList";
			_HttpMethod = "GET";
			_URL = "/main/v1/user/me/subscriptions" + (string.IsNullOrEmpty(language) ? "" : "?lang=" + Escape(language));
		}
	}

	/// <summary>Sets the signed-in user's newsletter subscriptions to the given ids.</summary>
	public class UserSubscriptionsEditSubscriptionsEndpoint : EndpointWithoutResponse
	{
		public UserSubscriptionsEditSubscriptionsEndpoint(int[] subscriptionIds, string language, OAuthGate oauthGate) : base(true, oauthGate)
		{
			DebugModuleName += ".User.Subscriptions.Edit";
			_HttpMethod = "PUT";
			_URL = "/main/v1/user/me/subscriptions" + (string.IsNullOrEmpty(language) ? "" : "?lang=" + Escape(language));
			_Body = ToJson(new Dictionary<string, object> { { "subscriptions", subscriptionIds ?? new int[0] } });
		}
	}

	/// <summary>Turns the signed-in user's newsletter flag on or off.</summary>
	public class UserEmailNewsletterUpdateSubscriptionEndpoint : EndpointWithoutResponse
	{
		public UserEmailNewsletterUpdateSubscriptionEndpoint(bool subscribe, OAuthGate oauthGate) : base(true, oauthGate)
		{
			DebugModuleName += ".User.Email.Newsletter.UpdateSubscription";
			_HttpMethod = "PUT";
			_URL = "/main/v1/user/me/newsletter";
			_Body = ToJson(new Dictionary<string, object> { { "newsletter", subscribe } });
		}
	}

	/// <summary>
	/// Sets the signed-in user's email (a new address makes the account unvalidated) and sends a
	/// validation mail to it.
	/// </summary>
	public class UserEmailNewsletterUpdateEmailEndpoint : EndpointWithoutResponse
	{
		public UserEmailNewsletterUpdateEmailEndpoint(string email, OAuthGate oauthGate) : base(true, oauthGate)
		{
			DebugModuleName += ".User.Email.Newsletter.UpdateEmail";
			_HttpMethod = "PUT";
			_URL = "/main/v1/user/me/email";
			_Body = ToJson(new Dictionary<string, object> { { "email", email } });
		}
	}

	/// <summary>The signed-in user's key/value game data of one application.</summary>
	public class UserGameDataGetEndpoint : Endpoint<Dictionary<string, string>>
	{
		public UserGameDataGetEndpoint(string appId, OAuthGate oauthGate) : base(true, oauthGate)
		{
			DebugModuleName += ".User.GameData.Get";
			_HttpMethod = "GET";
			_URL = "/main/v1/user/me/gamedata/" + Escape(appId);
		}
	}

	/// <summary>Merges keys into the signed-in user's game data of one application; answers the whole set.</summary>
	public class UserGameDataSetEndpoint : Endpoint<Dictionary<string, string>>
	{
		public UserGameDataSetEndpoint(string appId, Dictionary<string, string> gameData, OAuthGate oauthGate) : base(true, oauthGate)
		{
			DebugModuleName += ".User.GameData.Set";
			_HttpMethod = "PUT";
			_URL = "/main/v1/user/me/gamedata/" + Escape(appId);
			_Body = ToJson(gameData ?? new Dictionary<string, string>());
		}
	}

	/// <summary>Gives the signed-in user a feature tag, with the purchase receipt that pays for it (may be null).</summary>
	public class UserOnlineFeatureGiveEndpoint : EndpointWithoutResponse
	{
		public UserOnlineFeatureGiveEndpoint(string feature, string receipt, OAuthGate oauthGate) : base(true, oauthGate)
		{
			DebugModuleName += ".User.OnlineFeature.Give";
			_HttpMethod = "POST";
			_URL = "/main/v1/user/me/features";
			_Body = ToJson(new Dictionary<string, object> { { "feature", feature }, { "receipt", receipt } });
		}
	}

	/// <summary>Adds and removes feature tags of a user.</summary>
	public class UserOnlineFeatureAddRemoveFeaturesEndpoint : EndpointWithoutResponse
	{
		public UserOnlineFeatureAddRemoveFeaturesEndpoint(int userId, string[] featuresToAdd, string[] featuresToRemove, OAuthGate oauthGate) : base(true, oauthGate)
		{
			DebugModuleName += ".User.OnlineFeature.AddRemoveFeatures";
			_HttpMethod = "PATCH";
			_URL = "/main/v1/users/" + userId + "/features";
			_Body = ToJson(new Dictionary<string, object> { { "add", featuresToAdd ?? new string[0] }, { "remove", featuresToRemove ?? new string[0] } });
		}
	}

	/// <summary>A user's receipts for one application; the account service keeps none and has no such route (no game call reaches it).</summary>
	public class UserOnlineFeatureGetReceiptsEndpoint : Endpoint<Dictionary<string, string>>
	{
		public UserOnlineFeatureGetReceiptsEndpoint(string appId, int userId, OAuthGate oauthGate) : base(true, oauthGate)
		{
			DebugModuleName += ".User.OnlineFeature.GetReceipts";
			_HttpMethod = "GET";
			_URL = "/main/v1/users/" + userId + "/receipts/" + Escape(appId);
		}
	}
}
