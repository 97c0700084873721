using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FENVIBEX.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The start-up as the player runs it: the Start scene's PersistantGameObject (with the asset
	/// loader and level loader beside it) runs to the title screen through the frame loop.
	/// </summary>
	public class StartupTests
	{
		/// <summary>Engine reset, a fresh persistent-data folder, and the bundle source setting.</summary>
		internal static void ResetWorld(string bundleServer = null)
		{
			Engine.Reset();
			string dir = Path.Combine(Path.GetTempPath(), "startup-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
			// The bundle server named in the code is never asked: the setting points at this machine.
			Environment.SetEnvironmentVariable(AssetBundles.AssetBundleManager.kServerOverrideVariable, bundleServer ?? Application.streamingAssetsPath);
			// NGUI's Localization is static: start from an empty table so only this run fills it.
			Localization.LoadCSV("KEY,English\n", false);
			Localization.language = null;
		}

		/// <summary>The Start scene that player/Program.cs builds, run to the title screen.</summary>
		internal static void RunStartUp(int maxFrames = 200)
		{
			Engine.RegisterScene("Start", Program.BuildStartScene);
			SceneManager.LoadScene("Start");
			Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "TitleScreen", maxFrames), "TitleScreen not reached");
		}

		/// <summary>The background sources of the audio controller that are playing.</summary>
		internal static AudioSource[] PlayingBackground()
		{
			FENVIBEX.MoM.MoM_AudioController audio = UnityEngine.Object.FindObjectOfType<FENVIBEX.MoM.MoM_AudioController>();
			return audio.GetComponents<AudioSource>().Where(s => s != audio.AudioSourceFx && s.isPlaying).ToArray();
		}

		[Fact]
		public void StartUpReachesTitleScreenWithDatabaseAndLocalization()
		{
			ResetWorld();
			RunStartUp();

			Assert.True(MoMDBManager.IsInitialized);
			Assert.Equal("New Game", Localization.Get("UI_NEW_GAME"));
			Assert.Equal("English", Localization.language);
			Assert.NotNull(PersistantGameObject.Instance.IAPManager);
		}

		// Shipped data: every key the code names as a literal (other such names are listed: settings,
		// FSM events, build symbols) or builds (quality names) is in the main English and French
		// CSVs, which hold the same keys; each shipped scenario has a prologue of its own.
		[Fact]
		public void ShippedDataHoldsEveryKeyInBothLanguagesAndAPrologueEach()
		{
			string folder = Path.Combine(Application.streamingAssetsPath, "AssetBundles", "1.0", "localization", "main");
			string[] english = File.ReadLines(Path.Combine(folder, "Localization_en.csv")).Select(l => l.Split(',')[0]).ToArray();
			Assert.Equal(english, File.ReadLines(Path.Combine(folder, "Localization_fr.csv")).Select(l => l.Split(',')[0]));
			string[] notKeys = { "ACTIVATE_ITEM", "BEGIN_MYTHOS", "INVESTIGATOR_PHASE_END", "MYTHOS_PHASE_END", "LOGIN_ACKNOWLEDGED", "DEBUG_MODE_ALL", "LOG_ALL" };
			string src = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "src");
			var named = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
				.SelectMany(f => Regex.Matches(Regex.Replace(File.ReadAllText(f), "//.*", ""), "\"([A-Z][A-Z0-9]*(?:_[A-Z0-9]+)+)\"").Select(m => m.Groups[1].Value))
				.Where(k => !k.StartsWith("PREF_") && !k.StartsWith("MOM_") && !notKeys.Contains(k))
				.Concat(QualitySettings.names.Select(n => "UI_" + n.ToUpper()));
			Assert.Empty(named.Except(english));

			Cutscene[] prologues = Resources.Load<MoMDatabase>("Database/Database").GetAvailableScenarios(false).Select(s => s.PrologueCutscene).ToArray();
			Assert.DoesNotContain(Cutscene.INVALID, prologues);
			Assert.Equal(prologues.Length, prologues.Distinct().Count());
		}

		// A second run: the stored language is merged over English, a legacy PlayerPrefs save is
		// moved to GameData.dat, and the text-size default is stored (PREF_FONT was compared with ""
		// while an absent key reads null, so it never was).
		[Fact]
		public void StoredLanguageAndLegacySaveAreReadBackAndFontDefaultIsStored()
		{
			ResetWorld();
			PlayerPrefs.SetString("PREF_LANGUAGE", "fr");
			PlayerPrefs.SetString("PREF_KEY_SCENARIO", "SCENARIO_VIGIL");
			PlayerPrefs.SetString("PREF_KEY_SCENARIO_VARIANT", "VIGIL_V2");
			RunStartUp();

			Assert.Equal("French", Localization.language);
			Assert.Equal("Nouvelle partie", Localization.Get("UI_NEW_GAME"));
			Assert.Equal("UI_DEFAULT_TEXTSIZE", PlayerPrefs.GetString("PREF_FONT", null));
			GameDataModel upgraded = GameData.ReadGameDataFromDisk(GameData.GameDataPath);
			Assert.Equal(1, upgraded.ScenarioId);
			Assert.Equal("VIGIL_V2", upgraded.VariantName);
		}

		// When the bundle server gives no manifest, start-up waits 10 s and falls back to the
		// manifest installed in StreamingAssets, and still localizes.
		[Fact]
		public void UnreachableBundleServerFallsBackToInstalledManifest()
		{
			ResetWorld(Path.Combine(Path.GetTempPath(), "no-bundle-server-" + Guid.NewGuid().ToString("N")));
			RunStartUp(500);

			Assert.Contains(Debug.Lines, l => l.Contains("falling back to install manifest"));
			Assert.Equal("New Game", Localization.Get("UI_NEW_GAME"));
		}
	}
}
