/*
 * Backend endpoint that fetches the current user's Cognito identity with a GET request and parses
 * the reply body into AWSCognitoAuthDataJson.
 */
using UnityEngine;

using System;

namespace TorsaNix.Network.RestApi
{
	public class AWSCognitoAuthEndpoint : Endpoint<AWSCognitoAuthDataJson>
	{
		public AWSCognitoAuthEndpoint( OAuthGate oauthGate = null ) : base( false, oauthGate )
		{
			DebugModuleName += ".Amazon.Cognito.Auth";
			_HttpMethod = "GET";
			_URL = "/main/v1/user/me/cognito";
		}

		protected override void ProcessResponse( Action<AWSCognitoAuthDataJson, WebError> onCompletion )
		{
			var authPoolJson = JsonUtility.FromJson<AWSCognitoAuthDataJson>( _HTTPResponse.DataAsText );

			// Always passes a null error; the parsed object goes to the caller as is.
			onCompletion?.Invoke( authPoolJson, null );
		}
	}
}
