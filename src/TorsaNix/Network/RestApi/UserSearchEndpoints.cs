// Part of the stand-in for the TorsaNix client core (stubs/TorsaNix): the TorsaNix client's user search endpoints: they derive from the project's EndpointWithPaginatedResponse, so they live beside it (their base Endpoint<T> is the TorsaNix stand-in in stubs/TorsaNix).
using System;
using UnityEngine;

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
			Page page = JsonUtility.FromJson<SearchResponse>(text).data;
			return new PaginatedResult<UserSearchResult>(page.total, page.elements, _LinkSetter(page.links.next), _LinkSetter(page.links.prev),
				_LinkSetter(page.links.first), _LinkSetter(page.links.last));
		}

		/// <summary>The service's answer: the page under "data", read by field name.</summary>
		[Serializable]
		private class SearchResponse
		{
			public Page data = new Page();
		}

		[Serializable]
		private class Page
		{
			public int total;
			public UserSearchResult[] elements = new UserSearchResult[0];
			public Links links = new Links();
		}
	}

}
