using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

using FENVIBEX;
using FENVIBEX.Common;
using FENVIBEX.MoM;

using HutongGames.PlayMaker;

using Newtonsoft.Json;

/// <summary>
/// Contains the game data that persists across several scenes, such as the chosen investigators and scenario.
/// It also provides access to some PlayMaker variables that are tightly coupled to the active scenario which
/// is already being tracked.
/// </summary>
public class GameData : SingletonBehaviour<GameData>
{
	public delegate void IntVarChangedDelegate(int newValue);

	// Static (global) variables are stored here

	private static GameDataModel s_model;
	private static IFormatter s_binaryFormatter;

	// Instance specific fields which are bound to (i.e. synced with) their PlayMaker counterparts

	private IntVarChangedDelegate RoundChanged;

	private IntVarChangedDelegate PlayerCountChanged;

	private IntVarChangedDelegate MonsterCountChanged;

	private IntVarChangedDelegate TotalThreatChanged;

	private IntVarChangedDelegate UnspentThreatChanged;

	/// <summary>
	/// Initializes or reinitializes <see cref="GameData"/> with the given data model. This model should already contain
	/// the <see cref="Scenario"/> of choice and the selected investigators.
	/// </summary>
	public static void Initialize(GameDataModel data)
	{
		MoM_Globals.ResetFsmGlobals();

		PlayerCount = data.Investigators.Count;

		s_model = data;

		MoM_InvestigatorManager.SetInvestigators(data.Investigators);
	}

	/// <summary>
	/// True if <see cref="GameData"/> (or more specifically the internal data model) has been properly initialized.
	/// </summary>
	public static bool IsInitialized => s_model != null;


	#region Save / Load

	public static string GameDataPath => FENVIBEXTools.GetWorkingDirectory() + "/SavedGame/GameData.dat";

	public static GameDataModel GetGameData => s_model;

	/// <summary>
	/// Returns true if save data exists.
	/// </summary>
	public static bool HasSaveData()
	{
		// Legacy save game always creates a GameData.dat file
		return File.Exists(GameDataPath) &&
			// New save games store additional information in a separate save file
			GameSerializer.DoesSaveFileExist();
	}

	/// <summary>
	/// Clears the legacy GameData.dat file and the separate save file of new save games.
	/// </summary>
	public static void ClearSavedGameData()
	{
		// New save games store additional information in a separate save file
		GameSerializer.DeleteSaveFile();

		// Legacy save game always creates a GameData.dat file
		if (File.Exists(GameDataPath))
		{
			File.Delete(GameDataPath);
		}
	}

	/// <summary>
	/// Loads the initial memory footprint of the current game.
	/// </summary>
	public static GameDataModel LoadSavedGameData()
	{
		if (!HasSaveData())
		{
			return null;
		}

		var data = ReadGameDataFromDisk(GameDataPath);
		data.GameScenario = MoMDBManager.DB.GetScenario(data.ScenarioId);

		if (data.GameScenario == null)
		{
			DebugBehaviour.LogError("Unable to find scenario with id: " + data.ScenarioId);
			return null;
		}

		data.GameVariant = MoMDBManager.DB.GetVariantByName(data.VariantName);

		if (data.GameVariant == null)
		{
			DebugBehaviour.LogError("Unable to find variant with name: " + data.VariantName);
			return null;
		}

		// Bind investigators
		var investigatorIds = data.InvestigatorIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

		InvestigatorModel investigator = null;

		data.Investigators = new List<InvestigatorModel>(investigatorIds.Length);
		for (int i = 0; i < investigatorIds.Length; ++i)
		{
			investigator = MoMDBManager.DB.Investigators.FirstOrDefault
			( // Predicate
				(inv) => (inv != null) && inv.Id == int.Parse(investigatorIds[i])
			);

			if (investigator != null)
			{
				data.Investigators.Add(investigator);
			}
		}

		data.IsSavedGame = true;

		return data;
	}

	public static void SaveGameData()
	{
		// Update model
		s_model.ClientVersion = global::Version.AppVersion;

		if (s_model.GameScenario != null)
		{
			s_model.ScenarioId = s_model.GameScenario.Id;
		}

		if (s_model.GameVariant != null)
		{
			s_model.VariantName = s_model.GameVariant.SceneName;
		}

		if (string.IsNullOrEmpty(s_model.InvestigatorIds))
		{
			StringBuilder buffer = new StringBuilder();

			for (int i = 0; i < s_model.Investigators.Count; ++i)
			{
				if (s_model.Investigators[i] != null)
				{
					buffer.AppendFormat("{0},", s_model.Investigators[i].Id);
				}
			}

			buffer.Remove(buffer.Length - 1, 1);
			s_model.InvestigatorIds = buffer.ToString();
		}

		// Save to disk
		WriteGameDataToDisk(s_model, GameDataPath);
	}

	#endregion

	#region Global PlayMaker Variables wrapped for code players

	public static Scenario Scenario
	{
		get
		{
			if (s_model == null)
			{
				return null;
			}

			return s_model.GameScenario;
		}
	}

	public static ScenarioVariant ScenarioVariant
	{
		get
		{
			if (s_model == null)
			{
				return null;
			}

			return s_model.GameVariant;
		}
	}

	public static int Round
	{
		get
		{
			if (s_model == null)
			{
				return 0;
			}

			return s_model.Round;
		}
	}

	/// <summary>
	/// Sets the Round to the specified value.  If notifyChange is true, call the handler to inform subscribers of the change
	/// </summary>
	public static void SetRound(int value, bool notifyChange)
	{
		GameData data = s_instance as GameData;
		if (data != null)
		{
			s_model.Round = value;
			if (notifyChange && data.RoundChanged != null)
			{
				data.RoundChanged(value);
			}

			PlayMakerGlobals.Instance.Variables.GetFsmInt("Round").Value = value;
		}
	}

	public static int PlayerCount
	{
		get
		{
			if (s_model == null || s_model.Investigators == null)
			{
				return -1;
			}

			return s_model.Investigators.Count;
		}

		set
		{
			PlayMakerGlobals.Instance.Variables.GetFsmInt("PlayerCount").Value = value;
		}
	}

	public static bool IsSavedGame
	{
		get
		{
			if (s_model == null)
			{
				return false;
			}

			return s_model.IsSavedGame;
		}
	}

	public static int TotalThreat
	{
		get
		{
			GameData data = s_instance as GameData;
			if (data == null)
			{
				return 0;
			}

			if (data._cachedTotalThreat == null)
			{
				data._cachedTotalThreat = PlayMakerGlobals.Instance.Variables.GetFsmInt("TotalThreat");
			}

			return data._cachedTotalThreat.Value;
		}

		set
		{
			GameData data = s_instance as GameData;
			if (data == null)
			{
				return;
			}

			// Update model
			s_model.TotalThreat = value;

			if (data._cachedTotalThreat == null)
			{
				data._cachedTotalThreat = PlayMakerGlobals.Instance.Variables.GetFsmInt("TotalThreat");
			}

			data._cachedTotalThreat.Value = value;

			if (data.TotalThreatChanged != null)
			{
				data.TotalThreatChanged(value);
			}
		}
	}

	public static int UnspentThreat
	{
		get
		{
			GameData data = s_instance as GameData;
			if (data == null)
			{
				return 0;
			}

			if (data._cachedUnspentThreat == null)
			{
				data._cachedUnspentThreat = PlayMakerGlobals.Instance.Variables.GetFsmInt("UnspentThreat");
			}

			return data._cachedUnspentThreat.Value;
		}

		set
		{
			GameData data = s_instance as GameData;
			if (data == null)
			{
				return;
			}

			// Update model
			s_model.UnspentThreat = value;

			if (data._cachedUnspentThreat == null)
			{
				data._cachedUnspentThreat = PlayMakerGlobals.Instance.Variables.GetFsmInt("UnspentThreat");
			}

			data._cachedUnspentThreat.Value = value;

			if (data.UnspentThreatChanged != null)
			{
				data.UnspentThreatChanged(value);
			}
		}
	}

	public static int MonsterCount
	{
		get
		{
			return PlayMakerGlobals.Instance.Variables.GetFsmInt("MonsterCount").Value;
		}

		set
		{
			if (MonsterCount != value)
			{
				GameData data = s_instance as GameData;
				if (data != null && data.MonsterCountChanged != null)
				{
					data.MonsterCountChanged(value);
				}

				PlayMakerGlobals.Instance.Variables.GetFsmInt("MonsterCount").Value = value;
			}
		}
	}

	public static int Aggression
	{
		get
		{
			return PlayMakerGlobals.Instance.Variables.GetFsmInt("Aggression").Value;
		}

		set
		{
			int aggression = Mathf.Min(value, PlayerCount + 6);
			PlayMakerGlobals.Instance.Variables.GetFsmInt("Aggression").Value = aggression;
		}
	}
	public static bool IsFireBurning
	{
		get
		{
			return PlayMakerGlobals.Instance.Variables.GetFsmBool("FEATURE/FIRE").Value;
		}

		set
		{
			PlayMakerGlobals.Instance.Variables.GetFsmBool("FEATURE/FIRE").Value = value;
		}
	}

	/// <summary>
	/// True if this is a debug game.
	/// </summary>
	public static bool IsDebugGame
	{
		get
		{
			if (s_model == null)
			{
				return false;
			}

			return s_model.IsDebugGame;
		}
	}

	public static void AddThreat(int value)
	{
		if (!InstanceExists) { return; }

		UnspentThreat += value;
		TotalThreat += value;
	}

	public static void SpendThreat(int value)
	{
		if (!InstanceExists) { return; }

		UnspentThreat -= value;
	}

	public static void RefundThreat(int value)
	{
		if (!InstanceExists) { return; }

		UnspentThreat += value;
	}

	public static void UnregisterRoundChanged(IntVarChangedDelegate handler)
	{
		GameData data = s_instance as GameData;
		if (data != null)
		{
			data.RoundChanged -= handler;
		}
	}

	public static void RegisterRoundChanged(IntVarChangedDelegate handler)
	{
		GameData data = s_instance as GameData;
		if (data != null)
		{
			data.RoundChanged += handler;
		}
	}

	public static void UnregisterPlayerCountChanged(IntVarChangedDelegate handler)
	{
		GameData data = s_instance as GameData;
		if (data != null)
		{
			data.PlayerCountChanged -= handler;
		}
	}

	public static void RegisterPlayerCountChanged(IntVarChangedDelegate handler)
	{
		GameData data = s_instance as GameData;
		if (data != null)
		{
			data.PlayerCountChanged += handler;
		}
	}

	public static void UnregisterMonsterCountChanged(IntVarChangedDelegate handler)
	{
		GameData data = s_instance as GameData;
		if (data != null)
		{
			data.MonsterCountChanged -= handler;
		}
	}

	public static void RegisterMonsterCountChanged(IntVarChangedDelegate handler)
	{
		GameData data = s_instance as GameData;
		if (data != null)
		{
			data.MonsterCountChanged += handler;
		}
	}

	public static void UnregisterTotalThreatChanged(IntVarChangedDelegate handler)
	{
		GameData data = s_instance as GameData;
		if (data != null)
		{
			data.TotalThreatChanged -= handler;
		}
	}

	public static void RegisterTotalThreatChanged(IntVarChangedDelegate handler)
	{
		GameData data = s_instance as GameData;
		if (data != null)
		{
			data.TotalThreatChanged += handler;
		}
	}

	public static void UnregisterUnspentThreatChanged(IntVarChangedDelegate handler)
	{
		GameData data = s_instance as GameData;
		if (data != null)
		{
			data.UnspentThreatChanged -= handler;
		}
	}

	public static void RegisterUnspentThreatChanged(IntVarChangedDelegate handler)
	{
		GameData data = s_instance as GameData;
		if (data != null)
		{
			data.UnspentThreatChanged += handler;
		}
	}

	#endregion

	public static void UpgradeSaveData()
	{
		// For migrating older saved games (formerly stored in PlayerPrefs) to the new class model of storing data.
		if (FENVIBEXPlayerPrefs.HasKey("PREF_KEY_SCENARIO") && !File.Exists(GameDataPath))
		{
			Debug.Log("Migrating save data out of PlayerPrefs...");
			var data = new GameDataModel();

			var scenario = MoMDBManager.DB.GetScenarioByName(
				FENVIBEXPlayerPrefs.GetString("PREF_KEY_SCENARIO", null)
			);

			if (scenario != null)
			{
				data.ScenarioId = scenario.Id;
			}

			var variant = MoMDBManager.DB.GetVariantByName(
				FENVIBEXPlayerPrefs.GetString("PREF_KEY_SCENARIO_VARIANT", null)
			);

			if (variant != null)
			{
				data.VariantName = variant.SceneName;
			}

			var investigatorRawNames = FENVIBEXPlayerPrefs.GetString("PREF_KEY_INVESTIGATORS", null);
			var investigatorIds = "";

			if (!string.IsNullOrEmpty(investigatorRawNames))
			{
				var investigatorNames = investigatorRawNames.Split(
					new char[] { ',' },
					StringSplitOptions.RemoveEmptyEntries
				);

				if (investigatorNames != null)
				{
					for (int i = 0; i < investigatorNames.Length; ++i)
					{
						var investigator = MoMDBManager.DB.Investigators.FirstOrDefault
						( // Predicate
							(inv) => inv != null && inv.Name.Key == investigatorNames[i]
						);

						if (investigator != null)
						{
							investigatorIds += (investigator.Id + ",");
						}
					}

					investigatorIds = investigatorIds.Substring(0, investigatorIds.Length - 1);
				}

				data.InvestigatorIds = investigatorIds;
			}

			// Write the model out to disk.
			WriteGameDataToDisk(data, GameDataPath);
		}
	}

	#region SingletonBehaviour Implementation

	protected override void Initialize()
	{
		if (s_model == null)
		{
			StartCoroutine(CoroutineInitializeDebugGame());
		}
	}

	IEnumerator CoroutineInitializeDebugGame()
	{
		var sceneName = SceneManager.GetActiveScene().name;

		while (!MoMDBManager.IsInitialized)
		{
			yield return null;
		}

		// Debugging cheats created these at build time
		var debugScenario = MoMDBManager.DB.GetScenarioBySceneName(sceneName);
		var variantFound = MoMDBManager.DB.GetVariantByName(sceneName);

		yield return StartCoroutine(PersistantGameObject.Instance.CoroutineLoadScenarioLocalization(
			debugScenario != null ? debugScenario.Name.Key : sceneName,
			FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", "en")
		));

		if (debugScenario != null && variantFound != null)
		{
			Initialize(new GameDataModel
			{
				GameScenario = debugScenario,
				GameVariant = variantFound,
				Investigators = _debugInvestigators,
				IsDebugGame = true
			});
		}
		else
		{
			Debug.LogError("Unable to find the scenario/variant associated with this scene!");
		}
	}

	protected override void Shutdown()
	{
		// Release bound references

		RoundChanged = null;

		PlayerCountChanged = null;

		MonsterCountChanged = null;

		TotalThreatChanged = null;

		UnspentThreatChanged = null;

		// Release the model

		s_model = null;

		s_instance = null;

		base.Shutdown();
	}

	#endregion

	#region Disk I/O

	/// <summary>
	/// Reads the serialized data from the given file.
	/// </summary>
	public static GameDataModel ReadGameDataFromDisk(string filepath)
	{
		if (s_binaryFormatter == null)
		{
			s_binaryFormatter = new BinaryFormatter { Binder = new SavedGameBinder() };
		}

		using (FileStream stream = File.OpenRead(filepath))
		{
			return (GameDataModel)s_binaryFormatter.Deserialize(stream);
		}
	}

	static void WriteGameDataToDisk(GameDataModel data, string filepath)
	{
		if (s_binaryFormatter == null)
		{
			s_binaryFormatter = new BinaryFormatter { Binder = new SavedGameBinder() };
		}

		using (FileStream stream = new FileStream(GameDataPath, FileMode.Create, FileAccess.Write, FileShare.None))
		{
			s_binaryFormatter.Serialize(stream, data);
		}
	}

	#endregion

	// Instance specific fields which are bound to (i.e. synced with) their PlayMaker counterparts

	private FsmInt _cachedTotalThreat;
	private FsmInt _cachedUnspentThreat;

	// Serialized Fields

	[SerializeField, FormerlySerializedAs("_investigators")]
	List<InvestigatorModel> _debugInvestigators = new List<InvestigatorModel>();
}
