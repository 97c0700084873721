/*
 * Unity asset that stores AWS settings in three inspector-editable groups: developer keys, a
 * Cognito identity pool, and an S3 bucket with its game folder. Region fields are kept as
 * system-name strings and turned into RegionEndpoint values each time they are read. The developer
 * group can also register its keys as the default shared-credentials profile.
 */
using UnityEngine;

using Amazon;
using Amazon.Runtime;
using Amazon.Runtime.CredentialManagement;

namespace TorsaNix.Network.AWS {
	[CreateAssetMenu( fileName = "AWSParameters", menuName = "Nordadex.net/AWS Parameters" )]
	public class AWSParameters : ScriptableObject
	{
		[SerializeField] 
		private DeveloperCredentials 	m_DevParameters = new DeveloperCredentials();

		[SerializeField] 
		private Cognito 				m_CognitoParameters = new Cognito();
		[SerializeField] 
		private S3 						m_S3Parameters = new S3();

		public DeveloperCredentials DevParameters => m_DevParameters;
		public Cognito CognitoParameters => m_CognitoParameters;
		public S3 S3Parameters => m_S3Parameters;

		[System.Serializable]
		public class DeveloperCredentials
		{
			[Header("Credentials")]

			[SerializeField]
			private string m_AccessKey;
			[SerializeField]
			private string m_SecretAccessKey;

			/// <summary>
			/// Not serialized, so it stays null until WriteProfile runs in the current session.
			/// </summary>
			private AWSCredentials m_Credentials;

			public AWSCredentials Credentials =>
					m_Credentials;
			public string AccessKey => m_AccessKey;
			public string SecretKey => m_SecretAccessKey;

			/// <summary>
			/// Private and without SerializeField, so Unity does not save it and the profile name
			/// stays default.
			/// </summary>
			private string m_ProfileName = "default";

			/// <summary>
			/// Writes the stored keys and the given region into the SDK's shared credentials file,
			/// then builds basic credentials from the same keys.
			/// </summary>
			public void WriteProfile( RegionEndpoint _region )
			{
				var options = new CredentialProfileOptions
				{
					AccessKey = m_AccessKey,
					SecretKey = m_SecretAccessKey
				};

				var profile = new CredentialProfile(m_ProfileName, options) 
				{
					Region = _region
				};

				var netSDKFile = new SharedCredentialsFile();
				
				netSDKFile.RegisterProfile(profile);

				m_Credentials = new BasicAWSCredentials( m_AccessKey, m_SecretAccessKey );
			}
		}

		[System.Serializable]
		public class Cognito
		{
			public const string TokenIssuer = "cognito-identity.amazonaws.com";

			[Header("Identity Pool")]

			[SerializeField]
			private string 	m_IdentityPoolName;
			[SerializeField]
			private string 	m_IdentityPoolId;

			[SerializeField]
			private string 	m_Region = RegionEndpoint.USEast1.SystemName;

			public string IdentityPool => m_IdentityPoolId;
			public RegionEndpoint Region => RegionEndpoint.GetBySystemName( m_Region );
		}

		[System.Serializable]
		public class S3
		{
			[Header("Bucket and Save Info")]

			[SerializeField]
			private string 	m_BucketName = "";
			[SerializeField]
			private string 	m_GameFolder = "";

			[SerializeField]
			private string 		m_Region = RegionEndpoint.EUWest3.SystemName;

			public string BucketName => m_BucketName;
			public string GameFolder => m_GameFolder;

			public RegionEndpoint Region => RegionEndpoint.GetBySystemName( m_Region );
		}
	}
}
