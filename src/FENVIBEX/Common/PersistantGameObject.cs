using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Unity.Services.Core;
using UnityEngine.Assertions;

namespace FENVIBEX.Common
{
	// handles central data and resource loading
    public class PersistantGameObject : SingletonBehaviour<PersistantGameObject>
    {
        /// <summary>
        /// Set only at the end of Initialize, so Instance stays null until language prefs and
        /// analytics setup have run.
        /// </summary>
        private static PersistantGameObject s_instance;
		public static PersistantGameObject Instance
		{
			get
			{
				return s_instance;
			}
		}

		public MoMDatabase DBReference;
		private IAPManager _iapManager;
		public IAPManager IAPManager
		{
			get
			{
				return _iapManager;
			}
		}
		
		private List<string> _loadedLocalizationFiles;


		/// <summary>
		/// Initialize this singleton; only called once when access via property is attempted
		/// </summary>
		protected override void Initialize()
		{
            DontDestroyOnLoad(gameObject);

            // Seed the random generator
            UnityEngine.Random.seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);

			// Don't ever let the phone go to sleep
			Screen.sleepTimeout = SleepTimeout.NeverSleep;


            // ====== INITIALIZE OTHER SYSTEMS ========
			_loadedLocalizationFiles = new List<string>(32);

			// Language codes are expected to be two letters; a longer stored value is replaced by
			// "en" and written back, so later reads see the same code.
			string curLanguage = FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", "en");

			if (curLanguage != null && curLanguage.Length > 2)
			{
				curLanguage = "en";
			}

			FENVIBEXPlayerPrefs.SetString("PREF_LANGUAGE", curLanguage);
			

			// Set defaults for Text Size and Animation Speed
			if (string.IsNullOrEmpty(FENVIBEXPlayerPrefs.GetString("PREF_FONT", null)))
			{
				Debug.Log("Setting pref to default size");
				FENVIBEXPlayerPrefs.SetString("PREF_FONT", "UI_DEFAULT_TEXTSIZE");
			}
			
			
			FENVIBEX.MoM.FENVIBEXAnalytics.Initialize();
			
			// Assigned last so no caller can reach the instance through Instance while Initialize
			// is still running.
			s_instance = this;
		}


		/// <summary>
		/// Shutdowns the pgo.
		/// </summary>
		protected override void Shutdown()
		{
            // Destroying the GameObject takes down every component on it, including the asset
            // loader and the IAP manager added at runtime.
            Destroy(this.gameObject);
            base.Shutdown();
		}


		/// <summary>
		/// Start Unity event requests the start assetbundles before other scripts need the textures.
		/// </summary>
		private void Start()
		{
            StartCoroutine(CoroutineStart());
		}


        /// <summary>
        /// Coroutine based start
        /// </summary>
        /// <returns>The start.</returns>
        private IEnumerator CoroutineStart()
        {
			// Without an asset loader, every bundle step is skipped and only the database, save
			// upgrades and IAP setup run, with the language left at "en".
			MoM_AssetLoader assetLoader = GetComponent<MoM_AssetLoader>();

			if (assetLoader != null)
			{
				// The order matters: bundles must be ready before localization and scenario scenes
				// load, and the database must exist before language support reads scenarios from
				// it.
				yield return StartCoroutine(assetLoader.CoroutineInitialize(false, Version.RawVersion));

                // ==== AssetBundle is initialized when this coroutine completes =====

				yield return StartCoroutine(CoroutineConfirmAssetBundleInitialization());

				yield return StartCoroutine(CoroutineLoadLocalization());

				yield return StartCoroutine(CoroutineLoadScenarioScenes());
			}

			// Runs whether or not bundles loaded, because IAP setup below reads SKUs from
			// MoMDBManager.DB.
			MoMDBManager.Initialize(DBReference);
			
			if (assetLoader != null)
			{
				yield return StartCoroutine(CoroutineLoadLanguageSupport());
			}


			//	Upgrade save data
			GameData.UpgradeSaveData();
			// Save upgrades run after the database is initialized, so upgrade code can look up
			// database content.
			GameSerializer.UpgradeSaveFile();

			
			string languageCode = "en";

			if (assetLoader != null)
			{
				yield return StartCoroutine(assetLoader.CoroutineCacheAssetBundle("textures/logomad20/en", true));
				
				// Mild optimization to kick off all downloads from the beginning
				languageCode = FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", "en");
				// Starts downloads for the stored language; the second argument is true only for
				// English.
				var assetNames = MoM_AssetLoader.GetAllLanguageSpecificAssetBundleNames(languageCode);
				MoM_AssetLoader.StartBackgroundDownloading(assetNames, (languageCode == "en"));
			}

			Localization.language = MenuOptions.GetNGUILanguageForCode(languageCode);

			yield return null;


			// The IAP manager is added only after Unity Services has finished initializing,
			// because IAP depends on those services.
			var initializeIAPTask = UnityServices.InitializeAsync();

			// Waits for completion only, so a faulted initialization still lets IAP setup
			// continue.
			yield return new WaitUntil(() => initializeIAPTask.IsCompleted);
			_iapManager = NGUITools.AddMissingComponent<IAPManager>(this.gameObject);
			IEnumerable<string> iapskus = MoMDBManager.DB.GetIAPSKUs();
			_iapManager.Initialize(iapskus);
			
			// Extra hack for the "Setting" screen after a language change (loads the main menus after the language change which has been queued up)
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Start")
			{
				// Only the "Start" scene moves on to the title screen; in any other active scene
				// startup leaves the scene as it is.
				UnityEngine.SceneManagement.SceneManager.LoadScene("TitleScreen");
			}
		}


		private IEnumerator CoroutineLoadAssetBundleForGooglePlay()
		{
			MoM_AssetLoader assetLoader = GetComponent<MoM_AssetLoader>();
			yield return assetLoader.CoroutineInitialize(false, Version.RawVersion);
			
			// Waits until the offline manifest has loaded, because the cache lookup below depends
			// on it.
			while (AssetBundles.AssetBundleManager.IsLoadingOfflineAssetbundleManifest)
			{
				yield return null;
			}
			
			// Blocks only when the scenarios bundle is missing from cache and there is no network;
			// if no DownloadIndicator exists, the coroutine ends normally.
			if ((AssetBundles.AssetBundleManager.GetAssetbundleFromCache("scenarios") == null) && (Application.internetReachability == NetworkReachability.NotReachable))
			{
				DownloadIndicator downloadIndicator = FindObjectOfType<DownloadIndicator>();
				if (downloadIndicator != null)
				{
					downloadIndicator.DisplayNeedInternet();

					// wait forever so that the client can't proceed
					while (true)
					{
						yield return null;
					}
				}
			}

		}


		/// <summary>
		/// Coroutines the confirm asset bundle initialization.
		/// </summary>
		/// <returns>The confirm asset bundle initialization.</returns>
		private IEnumerator CoroutineConfirmAssetBundleInitialization()
		{
			// Start up has failed somewhere
			float startTime = Time.realtimeSinceStartup;
    		// After 10 real-time seconds without initialization, the loader is started again with
    		// its first argument set to true, which the log message calls the install-manifest
    		// fallback.
    		bool timedOut = false;
			
			while (AssetBundles.AssetBundleManager.IsInitialized == false)
			{
				if (Time.realtimeSinceStartup - startTime > 10.0f)
				{
					timedOut = true;
					break;
				}

				yield return null;
			}

			if (timedOut)
			{
				Debug.LogWarning("Unable to communicate with AssetBundle server, falling back to install manifest...");
				
				MoM_AssetLoader assetLoader = GetComponent<MoM_AssetLoader>();
				if (assetLoader != null)
				{
					yield return StartCoroutine(assetLoader.CoroutineInitialize(true, Version.RawVersion));
				}
			}
		}


        /// <summary>
        /// Coroutines the load scenario scenes.
        /// </summary>
        /// <returns>The load scenario scenes.</returns>
        private IEnumerator CoroutineLoadScenarioScenes()
        {
            string[] scenarioScenes = MoM_AssetLoader.GetAllScenarioAssetBundleNames();

			MoM_AssetLoader.StartBackgroundDownloading(scenarioScenes, false);

			float startTime = Time.realtimeSinceStartup;

			while (AssetBundles.AssetBundleManager.IsBusy)
			{
				// Scenario downloads get at most 60 seconds; after that startup goes on while
				// downloads may still be running.
				if (Time.realtimeSinceStartup - startTime > 60.0f)
				{
					break;
				}

				yield return null;
			}

			System.GC.Collect();
        }


        private IEnumerator CoroutineLoadLocalization()
        {
			// For each language to be supported, load appropriate Localization assets
			string[] assetNames = MoM_AssetLoader.GetAllLocalizationAssetBundleNames();

			MoM_AssetLoader.StartBackgroundDownloading(assetNames, false);

			float startTime = Time.realtimeSinceStartup;

			// Give them 10 seconds to complete loading before proceeding with the default labels (since
			// they're bundled in the 'scripts' anyways, these will be the same or a fallback set)
			while (AssetBundles.AssetBundleManager.IsBusy)
			{
				if (Time.realtimeSinceStartup - startTime > 10.0f)
				{
					break;
				}

				yield return null;
			}

			string languageCode = FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", "en");

			// Always load English first, then any scenario specific files in English
			// and the current languagecode afterwards so that missing translations will revert to English
			yield return StartCoroutine(CoroutineLoadMainLocalization("en", false));

			if (languageCode != "en")
			{
				yield return StartCoroutine(CoroutineLoadMainLocalization(languageCode, true));
			}
			
			System.GC.Collect();
		}


		private IEnumerator CoroutineLoadLanguageSupport()
		{
			List<string> assetNames = new List<string>();
			assetNames.Add("localization/languages");
			
			MoM_AssetLoader.StartBackgroundDownloading(assetNames.ToArray(), false);

			float startTime = Time.realtimeSinceStartup;
			// After a timeout, scenarios keep their default language support and nothing is
			// loaded.
			bool didTimeout = false;

			// Give them 5 seconds to complete loading since we don't need them critical path
			while (AssetBundles.AssetBundleManager.IsBusy)
			{
				if (Time.realtimeSinceStartup - startTime > 5.0f)
				{
					didTimeout = true;
					break;
				}

				yield return null;
			}

			if (didTimeout)
			{
				// Something is wrong with the network - ignore it for scenario support
			}
			else
			{
				IEnumerable<Scenario> scenarios = MoMDBManager.DB.GetAvailableScenarios(false);

				if (scenarios != null)
				{
					foreach (Scenario scenario in scenarios)
					{
						// Asset names follow the pattern SCENARIO_{Id}_LANGUAGE_SUPPORT, for
						// example SCENARIO_12_LANGUAGE_SUPPORT when Id is 12.
						string fileName = string.Format("SCENARIO_{0}_LANGUAGE_SUPPORT", scenario.Id);
						
						AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync("localization/languages", fileName, typeof(ScenarioLanguageSupport));

						if (request != null)
						{
							yield return request;

							ScenarioLanguageSupport languageData = request.GetAsset<ScenarioLanguageSupport>();
							
							if (languageData != null)
							{
								scenario.TextLanguagesSupported = languageData.TextLanguagesSupported;
								scenario.AudioLanguagesSupported = languageData.AudioLanguagesSupported;
							}
						}
					}
				}
			}
		}


		public IEnumerator CoroutineLoadMainLocalization(string languageCode, bool merge)
		{
			// For example, "fr" gives "Localization_fr". The name is the de-duplication key and is
			// recorded only after a successful load, so a failed load can be tried again.
			string assetName = "Localization_" + languageCode;

			// Don't double import this asset
			if (_loadedLocalizationFiles.Contains(assetName))
			{
				yield break;
			}

			TextAsset localizationCSV = null;
			AssetBundles.AssetBundleLoadAssetOperation abRequest = AssetBundles.AssetBundleManager.LoadAssetAsync("localization/main", assetName, typeof(TextAsset));

			yield return abRequest;

			localizationCSV = (abRequest != null) ? abRequest.GetAsset<TextAsset>() : null;

			if (localizationCSV != null)
			{
				Localization.LoadCSV(localizationCSV, true);

				_loadedLocalizationFiles.AddUniqueItem(assetName);
			}

			// The bundle is unloaded even when the asset was not found.
			AssetBundles.AssetBundleManager.UnloadAssetBundle("localization/main");

			yield return null;

			System.GC.Collect();

			yield return null;

		}


		public IEnumerator CoroutineLoadScenarioLocalization(string fileName, string languageCode)
		{
			// The bundle is named after the text following the last underscore, in lower case; for
			// example "SCENARIO_INTRO" gives "localization/intro". A name without an underscore
			// uses the whole name.
			string assetBundleName = string.Format("localization/" + fileName.Substring(fileName.LastIndexOf("_") + 1).ToLower());
			// The key joins the file name and the language, so each language of a scenario file is
			// loaded once.
			string assetName = fileName + "_" + languageCode;

			// Don't double import this asset
			if (_loadedLocalizationFiles.Contains(assetName))
			{
				yield break;
			}


			AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(TextAsset));

			yield return request;

			TextAsset localizationCSV = (request != null) ? request.GetAsset<TextAsset>() : null;

			if (localizationCSV != null)
			{
				Localization.LoadCSV(localizationCSV, true);

				_loadedLocalizationFiles.AddUniqueItem(assetName);
			}

			AssetBundles.AssetBundleManager.UnloadAssetBundle(assetBundleName);

			yield return null;

			System.GC.Collect();

			yield return null;
		}


		/// <summary>
		/// Does nothing when there is no object tagged UIRoot or it has no MoM_UIController.
		/// </summary>
		public void ContollerSetTextSize(string fontSize)
		{
			GameObject go = GameObject.FindWithTag("UIRoot");

			if (go == null)
			{
				return;
			}

			MoM.MoM_UIController controller = go.GetComponent<MoM.MoM_UIController>();

			if (controller == null)
			{
				return;
			}

			controller.SetMessageFontSize(fontSize);
		}
	} // End PersistantGameObject
} // End FENVIBEX.Common
