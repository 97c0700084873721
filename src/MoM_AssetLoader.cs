using System.Collections;
using AssetBundles;
using FENVIBEX.Common;
using UnityEngine;

/// <summary>
/// Contains code for initializing the asset bundling system.
/// </summary>
public class MoM_AssetLoader : SingletonBehaviour<MoM_AssetLoader>
{
	// Constants

	public const string AssetBundlesOutputPath = "/AssetBundles/";

	public const string AssetBundlesURL = "https://asset-bundles.example/content";

	// Static Fields
	static bool s_isInitialized = false;

	static Coroutine s_coroutineCaching;

	protected override void Initialize()
	{
		// Do nothing
	}

	/// <summary>
	/// True if this object has been initialized and can be used.
	/// </summary>
	public static bool IsInitialized => s_isInitialized;

	/// <summary>
	/// Initializes the <see cref="AssetBundleManager"/>.
	/// </summary>
	public IEnumerator CoroutineInitialize(bool useLocalManifest, string versionNumber)
	{
		// Kept across scene loads because background downloads run as coroutines on this object.
		DontDestroyOnLoad(gameObject);

		if (useLocalManifest)
		{
			// Both sources end in a version folder. For example, version "1.2" gives a URL ending
			// "/AssetBundles/1.2/".
			AssetBundleManager.SetSourceAssetBundleURL(AssetBundleManager.GetStreamingAssetsPath(useLocalManifest) + AssetBundlesOutputPath + versionNumber + "/");
		}
		else
		{
			AssetBundleManager.SetSourceAssetBundleURL(AssetBundlesURL + "/AssetBundles/" + versionNumber + "/");
		}

		// A null operation means there is nothing to wait for.
		var initOperation = AssetBundleManager.Initialize();
		if (initOperation != null)
		{
			yield return StartCoroutine(initOperation);
		}

		// Set only after the manifest operation finishes, so the name queries never run before
		// bundle names are known.
		s_isInitialized = true;
	}

	/// <summary>
	/// Starts downloading a collection of scenario and/or localization asset bundles.
	/// </summary>
	public static bool StartBackgroundDownloading(string[] assetBundleNames, bool loadFromStreamingAssets = false)
	{
		// We need to activate the manager first!
		if (!s_isInitialized)
		{
			// if we are not initialized,
			// then do not start downloading at all...
			return false;
		}

		var initializer = SingletonBehaviour<MoM_AssetLoader>.s_instance.GetComponent<MoM_AssetLoader>();
		if (initializer != null)
		{
			// Only one batch runs at a time. A new request stops the previous one, and bundles it
			// had not reached are not cached.
			if (s_coroutineCaching != null)
			{
				initializer.StopCoroutine(s_coroutineCaching);
			}

			s_coroutineCaching = initializer.StartCoroutine(
				initializer.CoroutineStartBackgroundDownloading(assetBundleNames, loadFromStreamingAssets)
			);
		}

		return true;
	}

	/// <summary>
	/// Returns an array of strings containing the names of all asset bundles with scenario content.
	/// </summary>
	public static string[] GetAllScenarioAssetBundleNames()
	{
		if (!s_initialized) { return null; }

		var bundleNames = AssetBundleManager.GetAllAssetBundleNames();
		if (bundleNames != null)
		{
			var scenarioBundles = new System.Collections.Generic.List<string>(32);
			for (var i = 0; i < bundleNames.Length; ++i)
			{
				if (bundleNames[i].StartsWith("scenarios"))
				{
					scenarioBundles.Add(bundleNames[i]);
				}
			}

			return scenarioBundles.ToArray();
		}

		return null;
	}

	/// <summary>
	/// Returns an array of strings containing the names of all asset bundles with localized content.
	/// This should only be the base asset bundles holding locale pack content and not the asset bundles housing
	/// language specific data (e.g "Dialogues" and "Dialogues/en").
	/// </summary>
	public static string[] GetAllLocalizationAssetBundleNames()
	{
		if (!s_initialized) { return null; }

		var bundleNames = AssetBundleManager.GetAllAssetBundleNames();
		if (bundleNames != null)
		{
			var localBundles = new System.Collections.Generic.List<string>(32);
			for (var i = 0; i < bundleNames.Length; ++i)
			{
				if (bundleNames[i].StartsWith("localization"))
				{
					localBundles.Add(bundleNames[i]);
				}
			}

			return localBundles.ToArray();
		}

		return null;
	}

	/// <summary>
	/// Returns an array of strings containing the names of all asset bundles containing localized content for the given
	/// language code (en, fr, ru, etc).
	/// </summary>
	public static string[] GetAllLanguageSpecificAssetBundleNames(string languageCode)
	{
		if (!s_isInitialized) { return null; }

		var bundleNames = AssetBundleManager.GetAllAssetBundleNames();
		if (bundleNames != null)
		{
			var languageBundles = new System.Collections.Generic.List<string>(32);
			// Matches the lowercased "/code" suffix. For example, "FR" becomes "/fr", which
			// matches "dialogues/fr" but not the base "dialogues". EndsWith is case-sensitive.
			var languageId = "/" + languageCode.ToLower();
			for (var i = 0; i < bundleNames.Length; ++i)
			{
				if (bundleNames[i].EndsWith(languageId))
				{
					languageBundles.Add(bundleNames[i]);
				}
			}

			return languageBundles.ToArray();
		}

		return null;
	}

	public IEnumerator CoroutineCacheAssetBundle(string assetBundleName, bool loadFromStreamingAssets)
	{
		string errorMessage;

		if (!string.IsNullOrEmpty(assetBundleName))
		{
			var loadedAssetBundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out errorMessage);
			if (loadedAssetBundle == null)
			{
				// The bundle is loaded only so it gets cached, then unloaded once loading
				// finishes.
				if (AssetBundleManager.LoadAssetBundle(assetBundleName, loadFromStreamingAssets, out errorMessage))
				{
					// keep skipping until the asset bundle has been downloaded
					while (AssetBundleManager.IsLoadingAssetBundle(assetBundleName))
					{
						yield return null;
					}

					// Our code is designed to bind assets without instantiating them when entering a scene. The requirement to
					// fully instantiate them a priori adds unnecessary burden on startup performance. Caching is the goal.
					// In the future we may be able to limit the binding to a
					// specific subset of assets.

					// Unload the bundle
					AssetBundleManager.UnloadAssetBundle(assetBundleName);
				}
				else
				{
					Debug.LogError(errorMessage);
				}
			}
		}
	}

	/// <summary>
	/// Bundles are cached one after another, not in parallel.
	/// </summary>
	private IEnumerator CoroutineStartBackgroundDownloading(string[] assetBundleNames, bool loadFromStreamingAssets)
	{
		if (assetBundleNames != null)
		{
			for (var i = 0; i < assetBundleNames.Length; ++i)
			{
				yield return StartCoroutine(CoroutineCacheAssetBundle(assetBundleNames[i], loadFromStreamingAssets));
			}

			// Cleanup unused resources
			yield return Resources.UnloadUnusedAssets();
		}

		// Cleared so the next request does not try to stop a coroutine that has already ended.
		s_coroutineCaching = null;
	}
}
