/*
 * Supports endpoints whose replies are paged. A paged result carries the total count, the current
 * elements, and up to four actions that fetch the first, last, next or previous page. Each action
 * reuses the same endpoint object, clearing its request and response before running the request
 * again for the linked URL.
 */
using System;

using UnityEngine;

using TorsaNix.Foundation;

namespace TorsaNix.Network.RestApi
{
	public abstract class EndpointWithPaginatedResponse<T> : Endpoint<PaginatedResult<T>> where T : class
	{
		public EndpointWithPaginatedResponse( bool mustUsePrivateScope, OAuthGate oauthGate ) : base( mustUsePrivateScope, oauthGate )
		{
		}

		protected Action<Action<PaginatedResult<T>, WebError>> _LinkSetter( string url ) 
		{
			// A missing link yields a null action, so callers can test Next or Prev for null to
			// tell whether that page exists.
			if ( url == null )
			{
				return null;
			}

			return ( callback ) => 
			{
				// Clears the previous request and resets the response, so the rerun on this shared
				// endpoint starts from a clean state.
				_HTTPRequest = null;
				_HTTPResponse.Reset();

				CoreApplication.ExecuteCoroutine( _Execute( url, callback ) );
			};
		}
	}
		
	[Serializable]
	public class Links
	{
		public string first;
		public string last;
		public string next;
		public string prev;
	}
		
	/// <summary>
	/// class allowing to handle the Json result we receive from the api and get us access to the navigation method
	/// </summary>
	public class PaginatedResult<T> where T : class
	{
		public Action<Action<PaginatedResult<T>, WebError>> 	Next { get; private set; }
		public Action<Action<PaginatedResult<T>, WebError>> 	Prev  { get; private set; }
		public Action<Action<PaginatedResult<T>, WebError>> 	First  { get; private set; }
		public Action<Action<PaginatedResult<T>, WebError>> 	Last  { get; private set; }

		public int						TotalElement { get; private set; }
		public T[]					Elements{ get; private set; }

		public PaginatedResult( int totalElement, T[] elements, Action<Action<PaginatedResult<T>, WebError>> next, Action<Action<PaginatedResult<T>, WebError>> prev, 
								Action<Action<PaginatedResult<T>, WebError>> first, Action<Action<PaginatedResult<T>, WebError>> last )
		{
			TotalElement	= totalElement;
			Elements		= elements;
			Next			= next;
			Prev			= prev;
			First			= first;
			Last			= last;
		}
	}
}
