// Part of the stand-in for the TorsaNix client core (stubs/TorsaNix): the TorsaNix client's user search endpoints: they derive from the project's EndpointWithPaginatedResponse, so they live beside it (their base Endpoint<T> is the TorsaNix stand-in in stubs/TorsaNix).
using System;
using System.Linq;
using System.Text.Json;

namespace TorsaNix.Network.RestApi
{
	/// <summary>Users whose login name is the given one (case-insensitive), paged.</summary>
	public class SearchByLoginEndpoint : UserSearchEndpoint
	{
		public SearchByLoginEndpoint(string loginName) : base("login", loginName, ".User.SearchByLogin") { }
	}

	/// <summary>Users whose email is the given one (case-insensitive), paged.</summary>
	public class UserSearchByEmailEndpoint : UserSearchEndpoint
	{
		public UserSearchByEmailEndpoint(string email) : base("email", email, ".User.SearchByEmail") { }
	}

	/// <summary>A paged search of users by one field.</summary>
	public abstract class UserSearchEndpoint : EndpointWithPaginatedResponse<UserSearchResult>
	{
		protected UserSearchEndpoint(string field, string value, string module) : base(false, null)
		{
			if (string.IsNullOrEmpty(value))
				throw new ArgumentException("A " + field + " is required", field);
			DebugModuleName += module;
			_HttpMethod = "GET";
			_URL = "/main/v1/users?" + field + "=" + Escape(value) + "&page=1";
		}

		protected override void ProcessResponse(Action<PaginatedResult<UserSearchResult>, WebError> onCompletion)
		{
			onCompletion?.Invoke(Read(_HTTPResponse.DataAsText), null);
		}

		private PaginatedResult<UserSearchResult> Read(string text)
		{
			var data = JsonDocument.Parse(text).RootElement.GetProperty("data");
			var elements = data.GetProperty("elements").EnumerateArray()
				.Select(e => new UserSearchResult { LoginName = e.GetProperty("LoginName").GetString(), UserId = e.GetProperty("UserId").GetInt32() })
				.ToArray();
			var links = data.GetProperty("links");
			string Link(string name) => links.TryGetProperty(name, out var l) && l.ValueKind == JsonValueKind.String ? l.GetString() : null;
			return new PaginatedResult<UserSearchResult>(data.GetProperty("total").GetInt32(), elements,
				_LinkSetter(Link("next")), _LinkSetter(Link("prev")), _LinkSetter(Link("first")), _LinkSetter(Link("last")));
		}
	}

}
