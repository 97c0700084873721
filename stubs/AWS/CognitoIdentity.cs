// Stand-in for AWSSDK.CognitoIdentity (not served by NuGet here): a small client that calls the Cognito Identity JSON API over HTTP.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Amazon.CognitoIdentity.Model;
using Amazon.Runtime;

namespace Amazon.CognitoIdentity
{
    /// <summary>An error answered by the Cognito Identity service.</summary>
    public class AmazonCognitoIdentityException : AmazonServiceException
    {
        public AmazonCognitoIdentityException(string message, string errorCode, System.Net.HttpStatusCode statusCode)
            : base(message)
        {
            ErrorCode = errorCode;
            StatusCode = statusCode;
        }
    }

    /// <summary>
    /// Where the Cognito Identity service answers: AWS_ENDPOINT_URL_COGNITO_IDENTITY, then
    /// AWS_ENDPOINT_URL, else the region's public URL. Redirect lets a web-request stand-in send
    /// a request written for the public URL (https://cognito-identity.REGION.amazonaws.com/) to
    /// the configured one.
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

        public static string Resolve(RegionEndpoint region)
        {
            return Configured() ?? "https://cognito-identity." + (region ?? RegionEndpoint.USEast1).SystemName + ".amazonaws.com/";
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

    /// <summary>
    /// Client of the Cognito Identity service. The service URL is taken from the environment
    /// (AWS_ENDPOINT_URL_COGNITO_IDENTITY, then AWS_ENDPOINT_URL), else the region's public URL.
    /// </summary>
    public class AmazonCognitoIdentityClient : IDisposable
    {
        private readonly HttpClient m_Http = new HttpClient();
        private bool m_Disposed;

        public AmazonCognitoIdentityClient(AWSCredentials credentials)
            : this(credentials, (credentials as CognitoAWSCredentials)?.Region ?? RegionEndpoint.USEast1)
        {
        }

        public AmazonCognitoIdentityClient(AWSCredentials credentials, RegionEndpoint region)
        {
            Credentials = credentials;
            Region = region ?? RegionEndpoint.USEast1;
        }

        public AWSCredentials Credentials { get; private set; }
        public RegionEndpoint Region { get; private set; }

        public string ServiceURL
        {
            get { return CognitoServiceUrl.Resolve(Region); }
        }

        public async Task<GetIdResponse> GetIdAsync(GetIdRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            var body = new Dictionary<string, object>();
            body["IdentityPoolId"] = request.IdentityPoolId;
            if (!string.IsNullOrEmpty(request.AccountId)) body["AccountId"] = request.AccountId;
            if (request.Logins != null && request.Logins.Count > 0) body["Logins"] = request.Logins;
            using (JsonDocument doc = await PostAsync("GetId", body, cancellationToken).ConfigureAwait(false))
            {
                var response = new GetIdResponse();
                response.HttpStatusCode = System.Net.HttpStatusCode.OK;
                JsonElement id;
                if (doc.RootElement.TryGetProperty("IdentityId", out id)) response.IdentityId = id.GetString();
                return response;
            }
        }

        public async Task<GetCredentialsForIdentityResponse> GetCredentialsForIdentityAsync(GetCredentialsForIdentityRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            var body = new Dictionary<string, object>();
            body["IdentityId"] = request.IdentityId;
            if (request.Logins != null && request.Logins.Count > 0) body["Logins"] = request.Logins;
            if (!string.IsNullOrEmpty(request.CustomRoleArn)) body["CustomRoleArn"] = request.CustomRoleArn;
            using (JsonDocument doc = await PostAsync("GetCredentialsForIdentity", body, cancellationToken).ConfigureAwait(false))
            {
                JsonElement root = doc.RootElement;
                var response = new GetCredentialsForIdentityResponse();
                response.HttpStatusCode = System.Net.HttpStatusCode.OK;
                JsonElement e;
                if (root.TryGetProperty("IdentityId", out e)) response.IdentityId = e.GetString();
                if (root.TryGetProperty("Credentials", out e) && e.ValueKind == JsonValueKind.Object)
                {
                    var c = new Credentials();
                    JsonElement v;
                    if (e.TryGetProperty("AccessKeyId", out v)) c.AccessKeyId = v.GetString();
                    if (e.TryGetProperty("SecretKey", out v)) c.SecretKey = v.GetString();
                    if (e.TryGetProperty("SessionToken", out v)) c.SessionToken = v.GetString();
                    if (e.TryGetProperty("Expiration", out v) && v.ValueKind == JsonValueKind.Number)
                    {
                        // The service gives the expiry as epoch seconds (possibly fractional).
                        c.Expiration = DateTimeOffset.FromUnixTimeMilliseconds((long)(v.GetDouble() * 1000.0)).UtcDateTime;
                    }
                    response.Credentials = c;
                }
                return response;
            }
        }

        public GetCredentialsForIdentityResponse GetCredentialsForIdentity(GetCredentialsForIdentityRequest request)
        {
            return GetCredentialsForIdentityAsync(request).GetAwaiter().GetResult();
        }

        private async Task<JsonDocument> PostAsync(string operation, Dictionary<string, object> body, CancellationToken cancellationToken)
        {
            if (m_Disposed) throw new ObjectDisposedException(nameof(AmazonCognitoIdentityClient));
            var message = new HttpRequestMessage(HttpMethod.Post, ServiceURL);
            var content = new ByteArrayContent(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body)));
            content.Headers.TryAddWithoutValidation("Content-Type", "application/x-amz-json-1.1");
            message.Content = content;
            message.Headers.TryAddWithoutValidation("X-Amz-Target", "AWSCognitoIdentityService." + operation);
            using (HttpResponseMessage answer = await m_Http.SendAsync(message, cancellationToken).ConfigureAwait(false))
            {
                string text = await answer.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!answer.IsSuccessStatusCode)
                {
                    string code = null, msg = text;
                    try
                    {
                        using (JsonDocument err = JsonDocument.Parse(text))
                        {
                            JsonElement v;
                            if (err.RootElement.TryGetProperty("__type", out v)) code = v.GetString();
                            if (err.RootElement.TryGetProperty("message", out v) || err.RootElement.TryGetProperty("Message", out v)) msg = v.GetString();
                        }
                    }
                    catch (JsonException) { }
                    if (code != null && code.Contains("#")) code = code.Substring(code.IndexOf('#') + 1);
                    throw new AmazonCognitoIdentityException(string.IsNullOrEmpty(msg) ? answer.ReasonPhrase : msg, code, answer.StatusCode);
                }
                return JsonDocument.Parse(string.IsNullOrEmpty(text) ? "{}" : text);
            }
        }

        public void Dispose()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            m_Http.Dispose();
        }
    }

    /// <summary>
    /// Credentials of a Cognito identity pool: on first use they get an identity (GetId) and
    /// trade it for temporary credentials (GetCredentialsForIdentity), renewed when they expire.
    /// </summary>
    public class CognitoAWSCredentials : AWSCredentials
    {
        private readonly object m_Lock = new object();
        private Credentials m_Current;

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            IdentityPoolId = identityPoolId;
            Region = region ?? RegionEndpoint.USEast1;
        }

        public string IdentityPoolId { get; private set; }
        public RegionEndpoint Region { get; private set; }
        public string IdentityId { get; private set; }
        public Dictionary<string, string> Logins { get; } = new Dictionary<string, string>();

        public void AddLogin(string providerName, string token) { Logins[providerName] = token; }

        public override ImmutableCredentials GetCredentials()
        {
            lock (m_Lock)
            {
                if (m_Current == null || m_Current.Expiration <= DateTime.UtcNow.AddMinutes(1))
                {
                    using (var client = new AmazonCognitoIdentityClient(this, Region))
                    {
                        if (IdentityId == null)
                        {
                            var id = client.GetIdAsync(new GetIdRequest { IdentityPoolId = IdentityPoolId, Logins = new Dictionary<string, string>(Logins) }).GetAwaiter().GetResult();
                            IdentityId = id.IdentityId;
                        }
                        m_Current = client.GetCredentialsForIdentity(new GetCredentialsForIdentityRequest { IdentityId = IdentityId, Logins = new Dictionary<string, string>(Logins) }).Credentials;
                    }
                }
                return m_Current.GetCredentials();
            }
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
        public string CustomRoleArn { get; set; }
    }

    public class GetCredentialsForIdentityResponse : AmazonWebServiceResponse
    {
        public Credentials Credentials { get; set; }
        public string IdentityId { get; set; }
    }

    public class GetIdRequest
    {
        public string AccountId { get; set; }
        public string IdentityPoolId { get; set; }
        public Dictionary<string, string> Logins { get; set; } = new Dictionary<string, string>();
    }

    public class GetIdResponse : AmazonWebServiceResponse
    {
        public string IdentityId { get; set; }
    }
}
