using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;

namespace AssetBundles
{
	/// <summary>
	/// Implements IEnumerator so a coroutine can yield on the operation. It keeps waiting while
	/// MoveNext is true, which lasts until IsDone.
	/// </summary>
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public abstract bool Update();

		public abstract bool IsDone();

		#region IEnumerator implementation
		public object Current {
			get {
				// Null makes the coroutine resume on the next frame.
				return null;
			}
		}
		public bool MoveNext() {
			return !IsDone();
		}
		public void Reset() {

		}
		#endregion
	}
	
	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation {
		public abstract T GetAsset<T>() where T : UnityEngine.Object;
	}

	public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation {
		
		Object m_SimulatedObject;

		public AssetBundleLoadAssetOperationSimulation(Object simulatedObject) {
			m_SimulatedObject = simulatedObject;
		}

		public override T GetAsset<T>() {
			return m_SimulatedObject as T;
		}

		/// <summary>
		/// A simulated load is complete from construction, so it needs no further updates.
		/// </summary>
		public override bool Update() {
			return false;
		}

		public override bool IsDone() {
			return true;
		}
	}

	public class LoadedAssetBundle {
		public AssetBundle m_AssetBundle;
		public int m_ReferencedCount;

		public LoadedAssetBundle(AssetBundle assetBundle) {
			m_AssetBundle = assetBundle;
			// Starts at one because the bundle is stored on behalf of its first requester.
			m_ReferencedCount = 1;	
		}
	}

	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
		public AssetBundleLoadManifestOperation(string bundleName, string assetName, System.Type type)
			: base(bundleName, assetName, type)
		{

		}

		public override bool Update()
		{
			base.Update();

			// Keeps returning true while the load is still running. On completion it publishes the
			// manifest globally and returns false.
			if (m_Request != null && m_Request.isDone) {
				AssetBundleManager.AssetBundleManifestObject  = GetAsset<AssetBundleManifest>();
				return false;
			}
		
			return true;
		}
	}
	/// <summary>
	/// Loads one asset from a bundle: waits until the bundle is loaded (or has failed), then asks the
	/// bundle for the asset. A failed bundle ends the operation with no asset.
	/// </summary>
	public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
	{
		protected string m_AssetBundleName;
		protected string m_AssetName;
		protected string m_DownloadingError;
		protected System.Type m_Type;
		protected AssetBundleRequest m_Request = null;
		bool m_ErrorReported;

		public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, System.Type type)
		{
			m_AssetBundleName = bundleName;
			m_AssetName = assetName;
			m_Type = type;
		}

		public override T GetAsset<T>()
		{
			if (m_Request != null && m_Request.isDone)
				return m_Request.asset as T;
			return null;
		}

		/// <summary>
		/// Returns true while more updates are needed, i.e. until the asset request has been made or
		/// the bundle has failed.
		/// </summary>
		public override bool Update()
		{
			if (m_Request != null)
				return false;

			LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
			if (bundle != null)
			{
				m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
				return false;
			}

			return m_DownloadingError == null;
		}

		public override bool IsDone()
		{
			if (m_Request == null)
			{
				// Polls here too, so a caller waiting on the operation does not depend on the
				// manager's frame update having run first.
				if (m_DownloadingError == null)
					Update();

				if (m_Request == null)
				{
					if (m_DownloadingError != null)
					{
						if (!m_ErrorReported)
						{
							m_ErrorReported = true;
							Debug.LogError(m_DownloadingError);
						}
						return true;
					}
					return false;
				}
			}

			return m_Request.isDone;
		}
	}

	/// <summary>
	/// Loads asset bundles by name, as the manifest lists them, from the source set with
	/// SetSourceAssetBundleURL. A bundle is a folder of asset files: a local source (a path or a
	/// file:// URL, e.g. the StreamingAssets copy) is read in place; an http(s) source is downloaded
	/// into a cache folder first, each file listed in the bundle's "&lt;name&gt;.manifest" beside it.
	/// Bundles are reference counted: each load or LoadAssetAsync adds one, each UnloadAssetBundle
	/// removes one, and the bundle is unloaded at zero. The environment variable
	/// MOM_ASSET_BUNDLES_URL, when set, replaces the remote server address (MoM_AssetLoader's
	/// AssetBundlesURL) with another base, e.g. a folder on this machine.
	/// </summary>
	public class AssetBundleManager : MonoBehaviour
	{
		public const string kManifestBundleName = "AssetBundles";
		public const string kManifestAssetName = "AssetBundleManifest";
		public const string kServerOverrideVariable = "MOM_ASSET_BUNDLES_URL";
		const float kDownloadTimeout = 10f;

		class BundleDownload
		{
			public string Name;
			public string SourceFolder;
			public string CacheFolder;
			public Queue<string> PendingFiles;
			public UnityWebRequest WebRequest;
			public string WebFile;
			public AssetBundleCreateRequest LoadRequest;
		}

		static AssetBundleManager s_Instance;
		static string s_BaseDownloadingURL = "";
		static AssetBundleManifest s_AssetBundleManifest = null;
		static AssetBundleLoadManifestOperation s_ManifestOperation = null;
		static bool s_ManifestFromLocalSource = false;

		static Dictionary<string, LoadedAssetBundle> s_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
		static Dictionary<string, BundleDownload> s_Downloads = new Dictionary<string, BundleDownload>();
		static Dictionary<string, string> s_DownloadingErrors = new Dictionary<string, string>();
		static Dictionary<string, string> s_CachedBundleFolders = new Dictionary<string, string>();
		static List<AssetBundleLoadOperation> s_InProgressOperations = new List<AssetBundleLoadOperation>();
		static int s_BatchTotal = 0;
		static int s_BatchDone = 0;

		public static AssetBundleManifest AssetBundleManifestObject
		{
			get { return s_AssetBundleManifest; }
			set { s_AssetBundleManifest = value; }
		}

		/// <summary>True once a manifest has been loaded.</summary>
		public static bool IsInitialized
		{
			get { return s_AssetBundleManifest != null; }
		}

		/// <summary>True while a bundle is downloading or an asset load is still running.</summary>
		public static bool IsBusy
		{
			get { return s_Downloads.Count > 0 || s_InProgressOperations.Count > 0; }
		}

		/// <summary>True while the manifest is being read from a local (install) source.</summary>
		public static bool IsLoadingOfflineAssetbundleManifest
		{
			get { return s_ManifestOperation != null && s_ManifestFromLocalSource && !s_ManifestOperation.IsDone(); }
		}

		public static string GetStreamingAssetsPath(bool useLocalManifest)
		{
			// Both answers are the install folder here: the manifest shipped with the build lives
			// in StreamingAssets.
			return Application.streamingAssetsPath;
		}

		public static void SetSourceAssetBundleURL(string absolutePath)
		{
			string url = absolutePath ?? "";
			string overrideBase = Environment.GetEnvironmentVariable(kServerOverrideVariable);
			if (!string.IsNullOrEmpty(overrideBase) && url.StartsWith(MoM_AssetLoader.AssetBundlesURL))
				url = overrideBase.TrimEnd('/') + url.Substring(MoM_AssetLoader.AssetBundlesURL.Length);
			if (!url.EndsWith("/"))
				url += "/";
			s_BaseDownloadingURL = url;
		}

		/// <summary>
		/// Starts loading the manifest from the current source; the returned operation finishes when
		/// it is loaded or has failed.
		/// </summary>
		public static AssetBundleLoadManifestOperation Initialize()
		{
			if (s_Instance == null)
			{
				var go = new GameObject("AssetBundleManager");
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<AssetBundleManager>();
			}

			// A new attempt replaces an earlier one that may still be waiting on another source.
			if (s_ManifestOperation != null)
				s_InProgressOperations.Remove(s_ManifestOperation);
			CancelDownload(kManifestBundleName);
			if (s_LoadedAssetBundles.ContainsKey(kManifestBundleName))
			{
				s_LoadedAssetBundles[kManifestBundleName].m_AssetBundle.Unload(true);
				s_LoadedAssetBundles.Remove(kManifestBundleName);
			}
			s_DownloadingErrors.Remove(kManifestBundleName);

			s_ManifestFromLocalSource = IsLocalSource(s_BaseDownloadingURL);
			StartBundleLoad(kManifestBundleName, s_BaseDownloadingURL);

			s_ManifestOperation = new AssetBundleLoadManifestOperation(kManifestBundleName, kManifestAssetName, typeof(AssetBundleManifest));
			s_InProgressOperations.Add(s_ManifestOperation);
			return s_ManifestOperation;
		}

		public static string[] GetAllAssetBundleNames()
		{
			if (s_AssetBundleManifest == null)
				return null;
			return s_AssetBundleManifest.GetAllAssetBundles();
		}

		/// <summary>
		/// Returns the bundle if it is loaded; null while it is loading or when it failed, the error
		/// then being set.
		/// </summary>
		public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
		{
			if (s_DownloadingErrors.TryGetValue(assetBundleName, out error))
				return null;

			LoadedAssetBundle bundle;
			s_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);
			return bundle;
		}

		/// <summary>
		/// Starts loading a bundle named in the manifest (or adds a reference if it is loaded or
		/// loading). From the install copy when loadFromStreamingAssets, else from the current
		/// source. False, with the error set, when it cannot be loaded at all.
		/// </summary>
		public static bool LoadAssetBundle(string assetBundleName, bool loadFromStreamingAssets, out string error)
		{
			error = null;
			if (s_AssetBundleManifest == null)
			{
				error = "AssetBundleManager: no manifest is loaded, cannot load bundle " + assetBundleName;
				return false;
			}
			if (Array.IndexOf(s_AssetBundleManifest.GetAllAssetBundles(), assetBundleName) < 0)
			{
				error = "AssetBundleManager: bundle " + assetBundleName + " is not in the manifest";
				return false;
			}

			LoadedAssetBundle loaded;
			if (s_LoadedAssetBundles.TryGetValue(assetBundleName, out loaded))
			{
				loaded.m_ReferencedCount++;
				return true;
			}
			if (s_Downloads.ContainsKey(assetBundleName))
				return true;

			s_DownloadingErrors.Remove(assetBundleName);
			string source = loadFromStreamingAssets ? GetInstallBundlesURL() : s_BaseDownloadingURL;
			StartBundleLoad(assetBundleName, source);
			return !s_DownloadingErrors.TryGetValue(assetBundleName, out error);
		}

		public static void UnloadAssetBundle(string assetBundleName)
		{
			s_DownloadingErrors.Remove(assetBundleName);

			LoadedAssetBundle bundle;
			if (!s_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
				return;

			if (--bundle.m_ReferencedCount <= 0)
			{
				bundle.m_AssetBundle.Unload(false);
				s_LoadedAssetBundles.Remove(assetBundleName);
			}
		}

		/// <summary>
		/// Opens again a bundle that has been fetched before (its cached copy); null if it never was.
		/// </summary>
		public static AssetBundleCreateRequest GetAssetbundleFromCache(string assetBundleName)
		{
			string folder;
			if (!s_CachedBundleFolders.TryGetValue(assetBundleName, out folder) || !System.IO.Directory.Exists(folder))
				return null;
			return AssetBundle.LoadFromFileAsync(folder);
		}

		/// <summary>
		/// Loads the bundle, then the asset from it. Never null: a bundle that cannot be loaded gives
		/// an operation that ends with no asset.
		/// </summary>
		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, System.Type type)
		{
			string error;
			if (!LoadAssetBundle(assetBundleName, false, out error))
				s_DownloadingErrors[assetBundleName] = error;

			var operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);
			s_InProgressOperations.Add(operation);
			return operation;
		}

		public static bool IsLoadingAssetBundle()
		{
			return s_Downloads.Count > 0;
		}

		public static bool IsLoadingAssetBundle(string assetBundleName)
		{
			return s_Downloads.ContainsKey(assetBundleName);
		}

		/// <summary>Share of the bundles requested since the manager was last idle that are done.</summary>
		public static float DownloadProgress()
		{
			if (s_BatchTotal == 0)
				return 1f;
			return Mathf.Clamp01((float)s_BatchDone / s_BatchTotal);
		}

		// ---- internals ----

		static bool IsLocalSource(string url)
		{
			return !(url.StartsWith("http://") || url.StartsWith("https://"));
		}

		static string ToLocalPath(string url)
		{
			return url.StartsWith("file://") ? url.Substring("file://".Length) : url;
		}

		/// <summary>The install copy of the bundles: StreamingAssets/AssetBundles/&lt;version folder of the source&gt;/.</summary>
		static string GetInstallBundlesURL()
		{
			string version = s_BaseDownloadingURL.TrimEnd('/');
			version = version.Substring(version.LastIndexOf('/') + 1);
			return GetStreamingAssetsPath(true) + MoM_AssetLoader.AssetBundlesOutputPath + version + "/";
		}

		static string GetCacheFolder(string sourceUrl, string assetBundleName)
		{
			string version = sourceUrl.TrimEnd('/');
			version = version.Substring(version.LastIndexOf('/') + 1);
			return System.IO.Path.Combine(Application.persistentDataPath, "AssetBundleCache", version, assetBundleName);
		}

		static void StartBundleLoad(string assetBundleName, string sourceUrl)
		{
			if (s_Downloads.Count == 0 && s_InProgressOperations.Count == 0)
			{
				s_BatchTotal = 0;
				s_BatchDone = 0;
			}
			s_BatchTotal++;

			var download = new BundleDownload { Name = assetBundleName, SourceFolder = sourceUrl };
			if (IsLocalSource(sourceUrl))
			{
				string folder = ToLocalPath(sourceUrl) + assetBundleName;
				if (!System.IO.Directory.Exists(folder))
				{
					s_DownloadingErrors[assetBundleName] = "AssetBundleManager: bundle " + assetBundleName + " not found at " + folder;
					s_BatchDone++;
					return;
				}
				download.CacheFolder = folder;
				download.LoadRequest = AssetBundle.LoadFromFileAsync(folder);
			}
			else
			{
				// The bundle's own manifest comes first; it lists the asset files to fetch.
				download.CacheFolder = GetCacheFolder(sourceUrl, assetBundleName);
				download.PendingFiles = new Queue<string>();
				StartWebFile(download, assetBundleName + ".manifest");
			}
			s_Downloads[assetBundleName] = download;
		}

		static void StartWebFile(BundleDownload download, string file)
		{
			download.WebFile = file;
			download.WebRequest = UnityWebRequest.Get(download.SourceFolder + file);
			download.WebRequest.timeout = (int)kDownloadTimeout;
			download.WebRequest.SendWebRequest();
		}

		static void CancelDownload(string assetBundleName)
		{
			BundleDownload download;
			if (s_Downloads.TryGetValue(assetBundleName, out download))
			{
				if (download.WebRequest != null)
					download.WebRequest.Dispose();
				s_Downloads.Remove(assetBundleName);
			}
		}

		/// <summary>Advances a download; true when it has finished (loaded or failed).</summary>
		static bool StepDownload(BundleDownload download)
		{
			if (download.WebRequest != null)
			{
				UnityWebRequest request = download.WebRequest;
				if (!request.isDone)
					return false;

				download.WebRequest = null;
				if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
				{
					s_DownloadingErrors[download.Name] = "AssetBundleManager: failed to download " + download.SourceFolder + download.WebFile + ": " + request.error;
					request.Dispose();
					return true;
				}

				string text = request.downloadHandler.text;
				request.Dispose();
				if (download.WebFile == download.Name + ".manifest")
				{
					System.IO.Directory.CreateDirectory(download.CacheFolder);
					foreach (string asset in ReadManifestAssets(text))
						download.PendingFiles.Enqueue(asset);
				}
				else
				{
					string path = System.IO.Path.Combine(download.CacheFolder, download.WebFile.Substring(download.Name.Length + 1));
					System.IO.File.WriteAllText(path, text);
				}

				if (download.PendingFiles.Count > 0)
				{
					StartWebFile(download, download.Name + "/" + download.PendingFiles.Dequeue());
					return false;
				}

				download.LoadRequest = AssetBundle.LoadFromFileAsync(download.CacheFolder);
				return false;
			}

			if (download.LoadRequest == null || !download.LoadRequest.isDone)
				return false;

			AssetBundle bundle = download.LoadRequest.assetBundle;
			if (bundle == null)
			{
				s_DownloadingErrors[download.Name] = "AssetBundleManager: " + download.CacheFolder + " is not an asset bundle";
			}
			else
			{
				s_LoadedAssetBundles[download.Name] = new LoadedAssetBundle(bundle);
				s_CachedBundleFolders[download.Name] = download.CacheFolder;
			}
			return true;
		}

		/// <summary>The file names under "Assets:" in a bundle's .manifest ("- name" lines).</summary>
		static List<string> ReadManifestAssets(string text)
		{
			var assets = new List<string>();
			bool inAssets = false;
			foreach (string rawLine in text.Split('\n'))
			{
				string line = rawLine.TrimEnd('\r');
				if (line.StartsWith("Assets:"))
				{
					inAssets = true;
					continue;
				}
				if (!inAssets)
					continue;
				if (line.StartsWith("- "))
					assets.Add(System.IO.Path.GetFileName(line.Substring(2).Trim()));
				else if (line.Length > 0 && !char.IsWhiteSpace(line[0]))
					inAssets = false;
			}
			return assets;
		}

		void Update()
		{
			if (s_Downloads.Count > 0)
			{
				var finished = new List<string>();
				foreach (var pair in s_Downloads)
				{
					if (StepDownload(pair.Value))
						finished.Add(pair.Key);
				}
				foreach (string name in finished)
				{
					s_Downloads.Remove(name);
					s_BatchDone++;
				}
			}

			for (int i = 0; i < s_InProgressOperations.Count;)
			{
				AssetBundleLoadOperation operation = s_InProgressOperations[i];
				if (!operation.Update() || operation.IsDone())
					s_InProgressOperations.RemoveAt(i);
				else
					i++;
			}
		}

		void OnDestroy()
		{
			if (s_Instance != this)
				return;

			// The manager's object is gone (engine reset): forget every bundle and request.
			foreach (var pair in s_Downloads)
			{
				if (pair.Value.WebRequest != null)
					pair.Value.WebRequest.Dispose();
			}
			foreach (var pair in s_LoadedAssetBundles)
				pair.Value.m_AssetBundle.Unload(true);
			s_Downloads.Clear();
			s_LoadedAssetBundles.Clear();
			s_DownloadingErrors.Clear();
			s_CachedBundleFolders.Clear();
			s_InProgressOperations.Clear();
			s_AssetBundleManifest = null;
			s_ManifestOperation = null;
			s_Instance = null;
			s_BatchTotal = 0;
			s_BatchDone = 0;
		}
	}
}
