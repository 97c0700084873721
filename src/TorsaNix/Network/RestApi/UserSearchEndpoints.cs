// Part of the stand-in for the TorsaNix client core (stubs/TorsaNix): the TorsaNix client's user search endpoints: they derive from the project's EndpointWithPaginatedResponse, so they live beside it (their base Endpoint<T> is the TorsaNix stand-in in stubs/TorsaNix).
using System;
using System.Linq;
using System.Text.Json;

namespace TorsaNix.Network.RestApi
{
	/// <summary>Users whose login name is the given one (case-insensitive), paged.</summary>
	public class SearchByLoginEndpoint : EndpointWithPaginatedResponse<UserSearchResult>
	{
		public SearchByLoginEndpoint(string loginName) : base(false, null)
		{
			if (string.IsNullOrEmpty(loginName))
				throw new ArgumentException("A login name is required", nameof(loginName));
			DebugModuleName += ".User.SearchByLogin";
			_HttpMethod = "GET";
			_URL = "/main/v1/users?login=" + Escape(loginName) + "&page=1";
		}

		protected override void ProcessResponse(Action<PaginatedResult<UserSearchResult>, WebError> onCompletion)
		{
			onCompletion?.Invoke(UserSearchPage.Read(_HTTPResponse.DataAsText, _LinkSetter), null);
		}
	}

	/// <summary>Users whose email is the given one (case-insensitive), paged.</summary>
	public class UserSearchByEmailEndpoint : EndpointWithPaginatedResponse<UserSearchResult>
	{
		public UserSearchByEmailEndpoint(string email) : base(false, null)
		{
			if (string.IsNullOrEmpty(email))
				throw new ArgumentException("An email is required", nameof(email));
			DebugModuleName += ".User.SearchByEmail";
			_HttpMethod = "GET";
			_URL = "/main/v1/users?email=" + Escape(email) + "&page=1";
		}

		protected override void ProcessResponse(Action<PaginatedResult<UserSearchResult>, WebError> onCompletion)
		{
			onCompletion?.Invoke(UserSearchPage.Read(_HTTPResponse.DataAsText, _LinkSetter), null);
		}
	}

	internal static class UserSearchPage
	{
		public static PaginatedResult<UserSearchResult> Read(string text, Func<string, Action<Action<PaginatedResult<UserSearchResult>, WebError>>> linkSetter)
		{
			var data = JsonDocument.Parse(text).RootElement.GetProperty("data");
			var elements = data.GetProperty("elements").EnumerateArray()
				.Select(e => new UserSearchResult { LoginName = e.GetProperty("LoginName").GetString(), UserId = e.GetProperty("UserId").GetInt32() })
				.ToArray();
			var links = data.GetProperty("links");
			string Link(string name) => links.TryGetProperty(name, out var l) && l.ValueKind == JsonValueKind.String ? l.GetString() : null;
			return new PaginatedResult<UserSearchResult>(data.GetProperty("total").GetInt32(), elements,
				linkSetter(Link("next")), linkSetter(Link("prev")), linkSetter(Link("first")), linkSetter(Link("last")));
		}
	}

}
