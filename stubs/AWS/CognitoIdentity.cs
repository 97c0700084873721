// Stand-in for AWSSDK.CognitoIdentity (not served by NuGet here): the members the game calls. The
// game fetches its credentials itself (AWSConfiguration's GetCredentialsForIdentity request), so
// the client only holds its pool credentials; CognitoServiceUrl points that request at a setting.
using System;
using System.Collections.Generic;
using Amazon.Runtime;

namespace Amazon.CognitoIdentity
{
    /// <summary>
    /// Where the Cognito Identity service answers: AWS_ENDPOINT_URL_COGNITO_IDENTITY, then
    /// AWS_ENDPOINT_URL. Redirect lets the web-request stand-in send a request written for the
    /// public URL (https://cognito-identity.REGION.amazonaws.com/) to the configured one.
    /// </summary>
    public static class CognitoServiceUrl
    {
        public static string Configured()
        {
            string url = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_COGNITO_IDENTITY");
            if (string.IsNullOrEmpty(url)) url = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL");
            if (string.IsNullOrEmpty(url)) return null;
            return url.EndsWith("/") ? url : url + "/";
        }

        public static string Redirect(string url)
        {
            string configured = Configured();
            Uri uri;
            if (configured == null || url == null || !Uri.TryCreate(url, UriKind.Absolute, out uri)) return url;
            if (!uri.Host.StartsWith("cognito-identity.", StringComparison.OrdinalIgnoreCase) || !uri.Host.EndsWith(".amazonaws.com", StringComparison.OrdinalIgnoreCase)) return url;
            return configured + uri.PathAndQuery.TrimStart('/');
        }
    }

    /// <summary>Client of the Cognito Identity service; the game calls no operation on it.</summary>
    public class AmazonCognitoIdentityClient : IDisposable
    {
        public AmazonCognitoIdentityClient(AWSCredentials credentials) { }

        public void Dispose() { }
    }

    /// <summary>
    /// Credentials of a Cognito identity pool. The game never asks them for keys: it trades its
    /// identity for credentials with its own request.
    /// </summary>
    public class CognitoAWSCredentials : AWSCredentials
    {
        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region) { }

        public override ImmutableCredentials GetCredentials()
        {
            throw new NotSupportedException("Cognito pool credentials are not fetched by this stand-in; the game requests GetCredentialsForIdentity itself.");
        }
    }
}

namespace Amazon.CognitoIdentity.Model
{
    /// <summary>Temporary AWS credentials of a Cognito identity; usable wherever the SDK takes AWSCredentials.</summary>
    public class Credentials : AWSCredentials
    {
        public string AccessKeyId { get; set; }
        public string SecretKey { get; set; }
        public string SessionToken { get; set; }
        public DateTime Expiration { get; set; }

        public override ImmutableCredentials GetCredentials()
        {
            return new ImmutableCredentials(AccessKeyId, SecretKey, SessionToken);
        }
    }

    public class GetCredentialsForIdentityRequest
    {
        public string IdentityId { get; set; }
        public Dictionary<string, string> Logins { get; set; } = new Dictionary<string, string>();
    }
}
