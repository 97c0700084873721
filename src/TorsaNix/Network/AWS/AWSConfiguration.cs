/*
 * Obtains a Cognito identity for the signed-in user from the game backend, turns it into temporary
 * AWS credentials, and uses them to store that user's files in S3. Init starts a backend request.
 * Its callback stores the identity, pool and bucket values, registers a region profile and
 * launches a coroutine that posts GetCredentialsForIdentity directly to the Cognito endpoint. That
 * coroutine builds the S3 client and picks the temp download folder, so the upload, download,
 * delete and list methods depend on it having succeeded. Every S3 object key is prefixed with the
 * identity id, which keeps each user inside their own folder of the bucket.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using UnityEngine;

using Amazon.CognitoIdentity;
using Amazon.CognitoIdentity.Model;
using Amazon.Runtime;
using Amazon;
using Amazon.Runtime.CredentialManagement;
using Amazon.S3;
using Amazon.S3.Model;
using TorsaNix.Foundation;
using TorsaNix.Network.RestApi;
using TorsaNix.Utils;

using MiniJSON;
using UnityEngine.Networking;

namespace TorsaNix.Network.AWS
{
	public class AWSConfiguration
	{
		private const string CognitoPostEndpointURL = "https://cognito-identity.us-east-1.amazonaws.com/";
		private const string CognitoTokenIssuer = "cognito-identity.amazonaws.com";

		private const string _debugModuleName = "AWS_Configuration";

		/// <summary>
		/// Set to the system temp path by the credentials coroutine. Downloads combine it with a
		/// random file name, so it stays null until credentials have arrived.
		/// </summary>
		private string tempDownloadDirectory;

		public string IdentityId { get; private set; }
		public string CognitoToken { get; private set; }
		public string IdentityPoolId { get; private set; }
		public string S3BucketName { get; private set; }
		public string S3BucketRegionName { get; private set; }
		/// <summary>
		/// Looked up from S3BucketRegionName on every access, so it follows whatever value the
		/// backend last returned.
		/// </summary>
		public RegionEndpoint S3BucketRegion => RegionEndpoint.GetBySystemName( S3BucketRegionName );

		/// <summary>
		/// Temporary key set parsed from the Cognito reply. The S3 client is built from it on the
		/// first success.
		/// </summary>
		private Amazon.CognitoIdentity.Model.Credentials		m_IdentityCredentials;

		private AmazonCognitoIdentityClient 					m_CognitoIdentityClient;	

		private AWSCognitoAuthEndpoint							m_AmazonAuthEndpoint;

		private IAmazonS3                      m_S3Client;

		/// <summary>
		/// Not changed anywhere in this class, so Init always takes the coroutine path, which is
		/// the only place the S3 client gets created.
		/// </summary>
		private bool m_UseManualRequest = true;

		public bool IsS3ClientInitialized => m_S3Client != null;

		/// <summary>
		/// The guard only tests the Cognito client, which is assigned inside the callback after a
		/// successful backend response. Dispose leaves the client assigned, so a later call does
		/// nothing.
		/// </summary>
		public void Init( int _userId )
		{
			if ( m_CognitoIdentityClient == null ) 
			{
				m_AmazonAuthEndpoint = new AWSCognitoAuthEndpoint( CoreApplication.Instance.OAuthGate );
				// Runs when the backend answers. Any exception thrown while reading the result is
				// caught below and only logged, leaving the S3 client unset.
				m_AmazonAuthEndpoint.Execute( new Action<AWSCognitoAuthDataJson, WebError>( ( result, webError ) => {
				GalterixLogger.Debug(_debugModuleName, $"Requesting Cognito identity from backend for user '{_userId}'");

				if ( webError == null)
				{
					try
					{
						IdentityId = result.data.identityId;
						CognitoToken = result.data.cognitoToken;
						IdentityPoolId = result.data.identityPoolId;
						S3BucketName = result.data.s3Bucket;
						S3BucketRegionName = result.data.s3BucketRegion;
						// Use prod S3 bucket
						S3BucketName = S3BucketName.Replace( "dev", "prod");
						GalterixLogger.Debug(_debugModuleName, $"Cognito identity granted to user '{_userId}'");

						// Pool ids have the form region:id, so the text before the first colon
						// names the region; for example "us-east-1:1234" gives "us-east-1". With
						// no colon, IndexOf returns -1, Substring throws, and the catch below logs
						// the error.
						var cognitoIdentityPoolRegion = RegionEndpoint.GetBySystemName( IdentityPoolId.Substring( 0, IdentityPoolId.IndexOf( ':' ) ) );

						if ( cognitoIdentityPoolRegion != null ) 
						{
							// Registers a profile named default in the SDK's shared credentials
							// file; it holds only this region and no keys.
							WriteProfile( cognitoIdentityPoolRegion );

							// Construct an AmazonCognitoIdentityClient
							m_CognitoIdentityClient = new AmazonCognitoIdentityClient( new CognitoAWSCredentials( result.data.identityPoolId, cognitoIdentityPoolRegion ) );

							if ( m_CognitoIdentityClient != null ) 
							{
								// Request temporary AWS credentials
								var request = new GetCredentialsForIdentityRequest()
								{
									IdentityId = result.data.identityId,
									Logins = new Dictionary<string, string>() { { CognitoTokenIssuer, result.data.cognitoToken } }
								};

								if ( m_UseManualRequest )
								{
									CoreApplication.ExecuteCoroutine( ManualGetCredentialsForIdentityCo( request ) );
								}
								else
								{
									GalterixLogger.Debug( _debugModuleName, $"S3 client has been created successfully" );
								}
							}
						}
					}
					catch ( Exception e )
					{
						GalterixLogger.Error( _debugModuleName, e.Message );
					}
				}
				else
				{
					GalterixLogger.Error(_debugModuleName, webError.error );
				}

					// Reached on success and on error alike, releasing the endpoint once its
					// single callback has run.
					m_AmazonAuthEndpoint = null;
				} ) );

			}
		}

		/// <summary>
		/// Disposes both SDK clients but keeps the references, so IsS3ClientInitialized still
		/// reports true afterwards.
		/// </summary>
		public void Dispose() 
		{
			m_CognitoIdentityClient?.Dispose();
			
            m_S3Client?.Dispose();
		}

		/// <summary>
		/// Shape of the GetCredentialsForIdentity JSON reply for JsonUtility, which maps fields by
		/// name, so the names must match the response keys exactly.
		/// </summary>
		[Serializable]
		class ManualGetCredentialsForIdentityResponse
		{
			public string IdentityId;
			public ManualCredentials Credentials = new ManualCredentials();

			[Serializable]
			public class ManualCredentials
			{
				public string AccessKeyId;
				/// <summary>
				/// Seconds since the Unix epoch, converted to a UTC DateTime when the credentials
				/// are built.
				/// </summary>
				public long Expiration;
				public string SecretKey;
				public string SessionToken;
			}
		}

		// Unity doesn't send response for GetCredentialsForIdentity for some reasons
		IEnumerator ManualGetCredentialsForIdentityCo( GetCredentialsForIdentityRequest _request )
		{
			Hashtable bodyData = new Hashtable();
			bodyData.Add( "IdentityId", _request.IdentityId );
			// The body holds IdentityId and, when present, the Logins map from token issuer to
			// Cognito token. The request built in Init always carries one entry.
			if ( _request.Logins.Count > 0 )
			{
				bodyData.Add( "Logins", _request.Logins );
			}

			// MiniJSON turns the Hashtable, including the nested dictionary, into the JSON object
			// that the Cognito JSON 1.1 protocol expects.
			var uploader = new UploadHandlerRaw( Encoding.UTF8.GetBytes( Json.Serialize( bodyData ) ) );
			var www = new UnityWebRequest( CognitoPostEndpointURL, "POST", new DownloadHandlerBuffer(), uploader );
			
			// The target header selects the Cognito operation. The payload is sent unsigned, and
			// the Logins token is what identifies the user.
			www.SetRequestHeader( "content-type", "application/x-amz-json-1.1" );
			www.SetRequestHeader( "x-amz-target", "AWSCognitoIdentityService.GetCredentialsForIdentity" );
			www.SetRequestHeader( "x-amz-content-sha256", "UNSIGNED-PAYLOAD" );
			www.SetRequestHeader( "x-amz-user-agent", "aws-sdk-js/2.1228.0 callback" );
			www.disposeUploadHandlerOnDispose = true;
			www.disposeDownloadHandlerOnDispose = true;

			var asyncOperation = www.SendWebRequest();

			yield return asyncOperation;

			var httpResponse = new HTTPResponse()
			{
				Handler = www.downloadHandler,
				StatusCode = (int)www.responseCode
			};

			// Success needs a transport result free of connection and protocol errors plus a 2xx
			// status. Anything else only logs a warning and leaves the S3 client unset.
			if ( ( www.result != UnityWebRequest.Result.ConnectionError )
			&& ( www.result != UnityWebRequest.Result.ProtocolError )
			&& ( httpResponse.StatusCode >= 200 && httpResponse.StatusCode < 300 ) )
			{
				var manualGetCredentialsForIdentityResponse = JsonUtility.FromJson<ManualGetCredentialsForIdentityResponse>( httpResponse.DataAsText );
					
				// Construct response
				m_IdentityCredentials = new Amazon.CognitoIdentity.Model.Credentials()
				{
					AccessKeyId = manualGetCredentialsForIdentityResponse.Credentials.AccessKeyId,
					SecretKey = manualGetCredentialsForIdentityResponse.Credentials.SecretKey,
					Expiration = System.DateTimeOffset.FromUnixTimeSeconds( manualGetCredentialsForIdentityResponse.Credentials.Expiration ).UtcDateTime,
					SessionToken = manualGetCredentialsForIdentityResponse.Credentials.SessionToken
				};

				// Once I have the credentials, I create my S3 client
				if ( m_S3Client == null )
				{
					// Created only once. A later successful run updates m_IdentityCredentials but
					// keeps the existing client.
					m_S3Client = new AmazonS3Client( m_IdentityCredentials, S3BucketRegion );
				}

				tempDownloadDirectory = Path.GetTempPath();

				GalterixLogger.Debug(_debugModuleName, $"S3 client has been created successfully" );
			}
			else
			{
				Debug.LogWarning( www.error );
			}
			uploader.Dispose();
		}

		/// <summary>
		/// With the default arguments the profile has no keys; Init passes only a region.
		/// </summary>
		private void WriteProfile( RegionEndpoint _region, string _accessKey = null, string _secretKey = null, string _profileName = "default" )
		{
			var options = new CredentialProfileOptions
			{
				AccessKey = _accessKey,
				SecretKey = _secretKey
			};

			var profile = new CredentialProfile(_profileName, options) 
			{
				Region = _region
			};

			var netSDKFile = new SharedCredentialsFile();
			
			netSDKFile.RegisterProfile(profile);
		}

		/// <summary>
		/// Upload a local file on Amazon S3
		/// </summary>
		/// <param name="_pathToSrcFile">the absolute file path (example: c:/testAWS/examples.bin)</param>
		/// <param name="_pathToDestFile">the target file path in the bucket</param>
		/// <param name="_metaData">additional data to send</param>
		public async System.Threading.Tasks.Task UploadObjectToS3Async( string _pathToSrcFile, string _pathToDestFile, Action onComplete, params KeyValuePair<string, string>[] _metaData )
		{
			try
			{
				// The key is the identity id plus the given path; for example, identity "abc" with
				// "saves/slot1.bin" gives "abc/saves/slot1.bin".
				var putReq = new PutObjectRequest
				{
					BucketName = S3BucketName,
					Key = $"{IdentityId}/{_pathToDestFile}",
					FilePath = _pathToSrcFile
				};

				// Add additionnal data to send along to S3
				foreach (KeyValuePair<string, string> entry in _metaData)
				{
					// Each pair becomes S3 user metadata stored with the object.
					putReq.Metadata.Add(entry.Key, entry.Value);
				}

				// This inner catch takes every failure of the put itself. Such errors are logged
				// with the raw message and onComplete is not called.
				try
				{
					await m_S3Client?.PutObjectAsync( putReq );
					GalterixLogger.Debug( _debugModuleName, $"User '{IdentityId}' uploaded file '{_pathToSrcFile}' on server" );
					onComplete();
				}
				catch(Exception ex)
				{
					GalterixLogger.Error( _debugModuleName, ex.Message );
				} 
			}
			catch ( AmazonS3Exception amazonS3Exception )
			{
				GalterixLogger.Error(_debugModuleName, $"Error encountered on server. Message:'{amazonS3Exception.Message}' when writing an object" );
			}
			catch ( Exception e )
			{
				GalterixLogger.Error(_debugModuleName, $"Unknown encountered on server. Message:'{e.Message}' when writing an object" );
			}
		}

		/// <summary>
		/// Download an S3 object of the bucket
		/// </summary>
		/// <param name="_pathToFile">the absolute file path (example: c:/testAWS/examples.bin)</param>
		public async System.Threading.Tasks.Task DownloadObjectFromS3Async( string _pathToFile, Action<string> onComplete )
		{
			try
			{
				var downloadReq = new GetObjectRequest()
				{
					BucketName = S3BucketName,
					Key = $"{IdentityId}/{_pathToFile}"
				};

				// The object is fetched first; its response stream is then copied to disk below.
				GetObjectResponse response = await m_S3Client?.GetObjectAsync( downloadReq );

				
				// A fresh random name inside the temp folder set by the credentials coroutine. The
				// delete branch covers a leftover file that happens to share the name.
				string tempLocation = Path.Combine( tempDownloadDirectory, Path.GetRandomFileName() );
				if (File.Exists(tempLocation)) 
				{
					File.Delete(tempLocation);
				}
				if ( !File.Exists( tempLocation ) )
				{
					var cancellationTokenSrc = new System.Threading.CancellationTokenSource();
					// Append is false, so the file holds exactly the object's bytes.
					await response.WriteResponseStreamToFileAsync( tempLocation, false, cancellationTokenSrc.Token );
					
					// Unity crash when the file stream is still active after WriteResponseStreamToFileAsync (??)
					cancellationTokenSrc.Cancel();
				}

				GalterixLogger.Debug(_debugModuleName, $"User '{IdentityId}' downloaded file '{_pathToFile}' from server. File was saved at '{tempLocation}'" );
				// The caller receives the temp path and owns the file from here on; nothing in
				// this class removes it.
				onComplete( tempLocation );
			}
			catch ( AmazonS3Exception amazonS3Exception )
			{
				GalterixLogger.Error(_debugModuleName, $"Error encountered ***. Message:'{amazonS3Exception.Message}' when reading object" );
			}
			catch ( Exception e )
			{
				GalterixLogger.Error(_debugModuleName, $"Unknown encountered on server. Message:'{e.Message}' when reading object" );
			}
		}

		/// <summary>
		/// Delete an S3 object of the bucket
		/// </summary>
		/// <param name="_pathToFile">the absolute file path (example: c:/testAWS/examples.bin)</param>
		public async System.Threading.Tasks.Task DeleteObjectFromS3Async( string _pathToFile, Action onComplete )
		{
			try
			{
				var deleteReq = new DeleteObjectRequest()
				{
					BucketName = S3BucketName,
					Key = $"{IdentityId}/{_pathToFile}"
				};

				await m_S3Client?.DeleteObjectAsync( deleteReq );

				GalterixLogger.Debug(_debugModuleName, $"User '{IdentityId}' deleted file '{_pathToFile}' from server." );
				// Called only after the delete request returns without an exception.
				onComplete();
			}
			catch ( AmazonS3Exception amazonS3Exception )
			{
				GalterixLogger.Error(_debugModuleName, $"Error encountered ***. Message:'{amazonS3Exception.Message}' when deleting object" );
			}
			catch ( Exception e )
			{
				GalterixLogger.Error(_debugModuleName, $"Unknown encountered on server. Message:'{e.Message}' when deleting object" );
			}
		}


		public async System.Threading.Tasks.Task ListObjectsFromS3Async( Action<List<S3Object>> onComplete )
		{
			try
			{
				// The prefix limits the listing to keys under this user's identity folder, the
				// same prefix the other methods build.
				var listObjectsReq = new ListObjectsV2Request()
				{
					BucketName = S3BucketName,
					Prefix = IdentityId + "/"
				};

				// A single ListObjectsV2 call returns one page of results, and no continuation
				// token is sent here.
				var response = await m_S3Client?.ListObjectsV2Async( listObjectsReq );

				GalterixLogger.Debug(_debugModuleName, $"User '{IdentityId}' requested listing of files of bucket '{listObjectsReq.BucketName}' from server." );
				// The objects keep their full keys, including the identity prefix.
				onComplete( response.S3Objects );
			}
			catch ( AmazonS3Exception amazonS3Exception )
			{
				GalterixLogger.Error(_debugModuleName, $"Error encountered ***. Message:'{amazonS3Exception.Message}' when user '{IdentityId}' listed files from bucket '{S3BucketName}'" );
			}
			catch ( Exception e )
			{
				GalterixLogger.Error(_debugModuleName, $"Unknown encountered on server. Message:'{e.Message}' when user '{IdentityId}' listed files from bucket '{S3BucketName}'" );
			}
		}
    }
}
