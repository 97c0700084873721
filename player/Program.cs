// The start: a console program that does the engine's part and no more. It builds the Start scene
// as the code implies it, runs the frame loop on simulated time, and the game's log goes to
// standard output. Between frames it reports what it sees change in the game's state (lines
// "Player: ..."); it never does a step itself.
using System;
using System.Collections.Generic;
using System.IO;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 3000;
		// The bundle server named in MoM_AssetLoader is not reached: unless the setting says
		// otherwise, it points at the bundles shipped in StreamingAssets on this machine.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(AssetBundles.AssetBundleManager.kServerOverrideVariable)))
			Environment.SetEnvironmentVariable(AssetBundles.AssetBundleManager.kServerOverrideVariable, Application.streamingAssetsPath);
		Debug.Log("Player: bundle server " + Environment.GetEnvironmentVariable(AssetBundles.AssetBundleManager.kServerOverrideVariable) + ", data " + Application.persistentDataPath);
		Debug.Log("Player: stored PREF_LANGUAGE=" + PlayerPrefs.GetString("PREF_LANGUAGE", "(none)") + ", PREF_FONT=" + PlayerPrefs.GetString("PREF_FONT", "(none)") + ", GameData.dat " + (File.Exists(GameData.GameDataPath) ? "present" : "absent"));

		Engine.RegisterScene("Start", BuildStartScene);
		SceneManager.LoadScene("Start");
		var watch = new Watcher();
		bool reached = Engine.RunUntil(() => { watch.Look(); return SceneManager.GetActiveScene().name == "TitleScreen"; }, maxFrames);
		Engine.Run(30);
		watch.Look();
		Debug.Log("Player: active scene " + SceneManager.GetActiveScene().name + " after " + Time.frameCount + " frames");
		Application.Quit();
		return reached ? 0 : 1;
	}

	// The Start scene holds one GameObject with PersistantGameObject and the components it and
	// its callers find on it by GetComponent; its database is the asset at MoMDBManager's
	// kDatabasePath. The save serializer (its Awake sets the save paths that start-up's
	// UpgradeSaveFile and the save upgrade use), the player's collection and the network probe
	// are singletons every later scene reads, so they live on this object that DontDestroyOnLoad
	// keeps; so does the audio controller, with its effects source (it adds its two background
	// sources itself).
	public static void BuildStartScene()
	{
		GameObject go = new GameObject("PersistantGameObject");
		go.AddComponent<MoM_AudioController>().AudioSourceFx = go.AddComponent<AudioSource>();
		go.AddComponent<MoM_AssetLoader>();
		go.AddComponent<MoM_LevelLoader>();
		go.AddComponent<MoM_GameSerializer>();
		go.AddComponent<UserCollectionManager>();
		go.AddComponent<NetworkUtils>();
		PersistantGameObject pgo = go.AddComponent<PersistantGameObject>();
		pgo.DBReference = Resources.Load<MoMDatabase>("Database/Database");
	}

	// Reports each change of the state the start-up sets, in the order it is seen.
	sealed class Watcher
	{
		readonly Dictionary<string, string> _last = new Dictionary<string, string>();

		void Report(string what, string value)
		{
			string old;
			if (_last.TryGetValue(what, out old) && old == value) return;
			_last[what] = value;
			Debug.Log("Player: [frame " + Time.frameCount + "] " + what + ": " + value);
		}

		public void Look()
		{
			Report("asset loader initialized", MoM_AssetLoader.IsInitialized + ", manifest " + AssetBundles.AssetBundleManager.IsInitialized);
			foreach (AssetBundle b in AssetBundle.GetAllLoadedAssetBundles())
				Report("bundle " + b.folder.Replace('\\', '/').Split("/AssetBundles/")[^1], "loaded");
			Report("Localization", "languages [" + string.Join(", ", Localization.knownLanguages) + "], " + Localization.dictionary.Count + " keys, UI_NEW_GAME=" + Localization.Get("UI_NEW_GAME", false));
			Report("database initialized", MoMDBManager.IsInitialized.ToString());
			if (MoMDBManager.IsInitialized)
				foreach (Scenario s in MoMDBManager.DB.GetAvailableScenarios(false))
					Report("scenario " + s.Id + " French text supported", s.IsLanguageTextSupported("fr").ToString());
			Report("saves", "GameData.dat " + (File.Exists(GameData.GameDataPath) ? "present" : "absent"));
			Report("Localization.language", Localization.language ?? "(none)");
			Report("Unity Services", Unity.Services.Core.UnityServices.State.ToString());
			Report("audio", AudioController.Instance != null ? "controller ready, background " + (AudioController.IsBGPlaying ? "playing" : "silent") : "no controller");
			Report("IAPManager", PersistantGameObject.Instance != null && PersistantGameObject.Instance.IAPManager != null ? "added" : "absent");
			Report("active scene", SceneManager.GetActiveScene().name);
		}
	}
}
