/*
 * Mirror of the backend's Cognito reply, read by JsonUtility. The nested data fields carry the
 * identity, token, pool and bucket values that Init copies out.
 */
using System;

namespace TorsaNix.Network.RestApi
{
	[Serializable]
	public class AWSCognitoAuthDataJson
	{
		[Serializable]
		public class Data
		{
            public string identityId;
            public string cognitoToken;
			public int expirationTime;
			public string identityPoolId;
			public string s3Bucket;
			public string s3BucketRegion;
		}

		public bool error;
		public int status;
		public Data data;
	}
}
