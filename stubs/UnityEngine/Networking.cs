// Stand-in for UnityEngine.Networking: UnityWebRequest doing real HTTP through HttpClient (file:// URLs read files; a request to Cognito's public host goes where AWS_ENDPOINT_URL_COGNITO_IDENTITY points, when set), finished by the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] m_Data;
		public string text
		{
			get
			{
				if (m_Data == null) return null;
				int start = m_Data.Length >= 3 && m_Data[0] == 0xEF && m_Data[1] == 0xBB && m_Data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Data, start, m_Data.Length - start);
			}
		}
		public virtual void Dispose() { }
		internal virtual void Receive(byte[] bytes) { m_Data = bytes; }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public DownloadHandlerBuffer() { }
	}

	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		Texture2D m_Texture;
		public DownloadHandlerTexture() { }
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null && m_Data != null) { m_Texture = new Texture2D(2, 2); m_Texture.LoadImage(m_Data); }
				return m_Texture;
			}
		}
		public static Texture2D GetContent(UnityWebRequest www)
		{
			DownloadHandlerTexture h = www.downloadHandler as DownloadHandlerTexture;
			if (h == null) throw new InvalidOperationException("The UnityWebRequest has no DownloadHandlerTexture");
			return h.texture;
		}
	}

	public sealed class DownloadHandlerAudioClip : DownloadHandler
	{
		readonly string m_Url;
		public DownloadHandlerAudioClip(string url, AudioType audioType) { m_Url = url; }
		/// <summary>
		/// The audioType argument is ignored, and audioClip returns a blank clip of length zero
		/// named after the URL's file name. Unity instead decodes the downloaded bytes into a
		/// playable clip.
		/// </summary>
		public AudioClip audioClip { get { return m_Data == null ? null : AudioClip.Blank(Path.GetFileNameWithoutExtension(m_Url ?? ""), 0f); } }
		public static AudioClip GetContent(UnityWebRequest www)
		{
			DownloadHandlerAudioClip h = www.downloadHandler as DownloadHandlerAudioClip;
			if (h == null) throw new InvalidOperationException("The UnityWebRequest has no DownloadHandlerAudioClip");
			return h.audioClip;
		}
	}

	public class UploadHandler : IDisposable
	{
		internal byte[] m_Data;
		public byte[] data { get { return m_Data; } }
		public string contentType { get; set; }
		public virtual void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { m_Data = data; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation() { }
		public UnityWebRequest webRequest { get; internal set; }
		internal override bool Tick() { return webRequest.Poll(); }
	}

	public class UnityWebRequest : IDisposable
	{
		/// <summary>
		/// Unity's Result also has DataProcessingError, which this stub never produces because it
		/// has no such member.
		/// </summary>
		public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3 }

		public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD";

		static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		Task<Outcome> m_Task;
		CancellationTokenSource m_Cancel;
		UnityWebRequestAsyncOperation m_Op;
		bool m_Done;

		class Outcome { public long code; public byte[] body; public string error; public Result result; public Dictionary<string, string> headers; }

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }
		public string method { get; set; }
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public bool disposeDownloadHandlerOnDispose { get; set; } = true;
		public bool disposeUploadHandlerOnDispose { get; set; } = true;
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public Result result { get; private set; } = Result.InProgress;
		public bool isDone { get { return m_Done; } }

		public void SetRequestHeader(string name, string value) { m_RequestHeaders[name] = value; }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
		public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Op != null) throw new InvalidOperationException("This UnityWebRequest was sent once already; make a new one.");
			m_Cancel = new CancellationTokenSource();
			if (timeout > 0) m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
			string u = Amazon.CognitoIdentity.CognitoServiceUrl.Redirect(url); string m = method ?? kHttpVerbGET;
			byte[] body = uploadHandler?.data;
			string ctype = uploadHandler?.contentType;
			Dictionary<string, string> headers = new Dictionary<string, string>(m_RequestHeaders, StringComparer.OrdinalIgnoreCase);
			CancellationToken token = m_Cancel.Token;
			m_Task = Task.Run(() => Perform(u, m, body, ctype, headers, token));
			m_Op = new UnityWebRequestAsyncOperation { webRequest = this };
			m_Op.m_RealIO = true;
			Engine.AddOperation(m_Op);
			return m_Op;
		}

		static async Task<Outcome> Perform(string url, string method, byte[] body, string contentType, Dictionary<string, string> headers, CancellationToken token)
		{
			Outcome o = new Outcome();
			try
			{
				if (url != null && url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				{
					// "file:///" + an absolute Unix path has four slashes: the engine reads that local file, .NET's Uri takes it as UNC.
					string path = url.StartsWith("file:////") && Path.DirectorySeparatorChar == '/' ? url.Substring(8) : new Uri(url).LocalPath;
					if (!File.Exists(path)) { o.result = Result.ConnectionError; o.error = "no file at " + path; return o; }
					o.body = method == kHttpVerbHEAD ? new byte[0] : File.ReadAllBytes(path);
					o.code = 0; o.result = Result.Success; o.headers = new Dictionary<string, string>();
					return o;
				}
				using (HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), url))
				{
					if (body != null)
					{
						msg.Content = new ByteArrayContent(body);
						if (!string.IsNullOrEmpty(contentType)) msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
					}
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value))
						{
							if (msg.Content == null) msg.Content = new ByteArrayContent(new byte[0]);
							msg.Content.Headers.Remove(h.Key);
							msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					using (HttpResponseMessage resp = await s_Client.SendAsync(msg, token).ConfigureAwait(false))
					{
						o.code = (long)resp.StatusCode;
						o.body = await resp.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
						o.headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						foreach (var h in resp.Headers) o.headers[h.Key] = string.Join(", ", h.Value);
						foreach (var h in resp.Content.Headers) o.headers[h.Key] = string.Join(", ", h.Value);
						if (o.code >= 400) { o.result = Result.ProtocolError; o.error = "the server answered " + o.code + " " + resp.ReasonPhrase; }
						else o.result = Result.Success;
					}
				}
			}
			catch (OperationCanceledException) { o.result = Result.ConnectionError; o.error = token.IsCancellationRequested ? "no answer in time" : "the request was stopped"; }
			catch (Exception e) { o.result = Result.ConnectionError; o.error = "no connection to the server (" + e.GetBaseException().Message + ")"; }
			return o;
		}

		/// <summary>Called by the frame loop: true once the request has finished, fields filled.</summary>
		internal bool Poll()
		{
			if (m_Done) return true;
			if (m_Task == null || !m_Task.IsCompleted) return false;
			Outcome o = m_Task.IsFaulted ? new Outcome { result = Result.ConnectionError, error = m_Task.Exception.GetBaseException().Message } : m_Task.Result;
			responseCode = o.code;
			error = o.error;
			result = o.result;
			// Only the code, error, result and body are copied onto the request. The response
			// headers collected in Outcome go nowhere. Unity exposes them through
			// GetResponseHeader and GetResponseHeaders, which this stub lacks.
			if (o.body != null && downloadHandler != null) downloadHandler.Receive(o.body);
			m_Done = true;
			return true;
		}

		public void Dispose()
		{
			if (!m_Done) m_Cancel?.Cancel();
			if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
			if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
		}
	}

	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null); }
	}

	public static class UnityWebRequestMultimedia
	{
		public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) { return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null); }
	}
}
