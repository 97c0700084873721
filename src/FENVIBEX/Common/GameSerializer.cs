/*
 * Captures the live game state into one SerializedGame record and writes it to a fixed file with a
 * BinaryFormatter, then reads it back and applies it to the scene. The record holds node, FSM and
 * tile records from registered serializer components, PlayMaker global variables and data supplied
 * by a subclass. Serializer components add themselves to static registries keyed by GameObject and
 * remove themselves when destroyed. Saving walks those registries and keys each record by the
 * object's full hierarchy name, and loading finds each object by that name and hands it its
 * record. Initialize must run before registration, save or load, and s_isLoading blocks new saves
 * and loads while a load coroutine is running.
 */
using FENVIBEX.Core;
using FENVIBEX.Core.CloudSave;
using FENVIBEX.MoM;
using FENVIBEX.MoM.CloudSave;
using HutongGames.PlayMaker;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace FENVIBEX.Common
{
	[Serializable]
	public class SavedNode
	{
		/// <summary>
		/// Full hierarchy path from FENVIBEXTools.GetFullName, the same string used as this
		/// record's key in NodeSaveData.
		/// </summary>
		public string Name;
		public bool Visible;
		public bool Highlighted;
		/// <summary>
		/// WorldX, WorldY and WorldZ are the transform position, which Load turns back into a
		/// Vector3 for Node.MoveTo.
		/// </summary>
		public float WorldX;
		public float WorldY;
		public float WorldZ;
		public bool HasBeenRevealed;

		public SavedNode() {}
	}

	public abstract class SerializerBase : MonoBehaviour
	{
		/// <summary>
		/// Cache for FullObjectName, filled by Start in NodeSerializer or on first access of the
		/// property.
		/// </summary>
		protected string _fullNamePath;

		/// <summary>
		/// Computes the path on first use and reuses it afterwards. An empty result is recomputed
		/// on every access, and a path cached before a reparent stays stale.
		/// </summary>
		public string FullObjectName
		{ get { return string.IsNullOrEmpty(_fullNamePath) ? _fullNamePath = FENVIBEXTools.GetFullName(gameObject) : _fullNamePath; } }

		/// <summary>
		/// Unregistering here keeps destroyed objects out of the static registries, so the next
		/// save does not visit them.
		/// </summary>
		private void OnDestroy()
		{
			Unregister();
		}


		/// <summary>
		/// The base does nothing; subclasses remove themselves from their own registry.
		/// </summary>
		public virtual void Unregister() { }

		protected void PrintLoadError(string errorMessage)
		{
			// Unity's overloaded null check also treats a destroyed object as null, so the message
			// then omits the object name.
			if (gameObject != null)
			{
				DebugBehaviour.LogError("Load Error: " + gameObject + ": " + errorMessage);
			}
			else
			{
				DebugBehaviour.LogError("Load Error: " + errorMessage);
			}
				
		}

		protected void PrintSaveError(string errorMessage)
		{
			if (gameObject != null)
			{
				DebugBehaviour.LogError("Save Error: " + gameObject + ": " + errorMessage);
			}
			else
			{
				DebugBehaviour.LogError("Save Error: " + errorMessage);
			}
		}

		protected void PrintLoadWarning(string errorMessage)
		{
		}

		protected void PrintSaveWarning(string errorMessage)
		{
		}
	}

	/// <summary>
	/// Links the Node component on the same GameObject with a SavedNode record, copying live state
	/// into it on save and applying it back on load.
	/// </summary>
	public class NodeSerializer : SerializerBase
	{
		protected Node _node;
		/// <summary>
		/// One record per serializer, created in Start and refreshed in place by every Save call.
		/// </summary>
		protected SavedNode _serializedNode;
		protected bool _initialized;

		/// <summary>
		/// Registers as early as possible. If the registries do not exist yet, RegisterNode returns
		/// silently and the call in Start tries again.
		/// </summary>
		private void Awake()
		{
			if (!GameSerializer.IsRegistered(this))
			{
				GameSerializer.RegisterNode(this);
			}
		}

		private void Start()
		{
			_fullNamePath = FENVIBEXTools.GetFullName(gameObject);

			_node = GetComponent<Node>();

			// Without a Node no record is built. Any registration made in Awake stays, and Save
			// then logs an error and returns null for this object.
			if (_node == null)
			{
				return;
			}

			_serializedNode = new SavedNode
			{
				Name = _fullNamePath,
				Visible = _node.IsVisible,
				Highlighted = _node.Highlight != null,
				WorldX = _node.transform.position.x,
				WorldY = _node.transform.position.y,
				WorldZ = _node.transform.position.z
			};

			// Second registration attempt for the case where Awake ran before the registries
			// existed. RegisterNode ignores an object that is already present.
			GameSerializer.RegisterNode(this);
		}

		public override void Unregister()
		{
			GameSerializer.UnregisterNode(this);
		}

		/// <summary>
		/// Copies every field into the own record, then applies visibility, position and highlight
		/// to the node in that order. A null record or missing Node logs an error and changes
		/// nothing.
		/// </summary>
		public virtual void Load(SavedNode serializedNode)
		{
			if (serializedNode == null)
			{
				PrintLoadError("Trying to load null SavedNode");
				return;
			}

			if (_node == null)
			{
				PrintLoadError("Cannot load data into a null node");
				return;
			}

			// Gives a later Save a record to refresh even when Start never built one.
			if (_serializedNode == null)
			{
				_serializedNode = new SavedNode();
			}

			_serializedNode.Name = serializedNode.Name;
			_serializedNode.Highlighted = serializedNode.Highlighted;
			_serializedNode.Visible = serializedNode.Visible;
			_serializedNode.WorldX = serializedNode.WorldX;
			_serializedNode.WorldY = serializedNode.WorldY;
			_serializedNode.WorldZ = serializedNode.WorldZ;
			_serializedNode.HasBeenRevealed = serializedNode.HasBeenRevealed;
			_node.HasBeenRevealed = serializedNode.HasBeenRevealed;

			if (serializedNode.Visible)
			{
				_node.Reveal(true, false);
			}
			else
			{
				_node.Hide(false);
			}

			_node.MoveTo(new Vector3(serializedNode.WorldX, serializedNode.WorldY, serializedNode.WorldZ), false);

			// The highlight comes from a pool and is bound in the callback. Node.Highlight is set
			// only when the callback runs, and until then Save reports Highlighted as false. The
			// highlight is drawn one sorting order below the node, so a node at order 5 gets order
			// 4.
			if (serializedNode.Highlighted)
			{
				HighlightPool.HighlightNode(_node, 0f, false, delegate (GameViewHighlight highlight)
				{
					_node.Highlight = highlight;
					highlight.InitializeHighlight(_node.NodeSprite, new Color(0.2f, 0.75f, 0.2f));
					highlight.SetSortingLayer(_node.SortingLayerName, _node.SortingOrder - 1);
				});
			}
		}

		/// <summary>
		/// Refreshes the cached record from the live node and returns that same instance every
		/// time. A reference kept by a caller therefore changes with the next Save.
		/// </summary>
		public virtual SavedNode Save()
		{
			if (_node == null)
			{
				PrintSaveError("Unable to save null node");
				return null;
			}

			if (_serializedNode == null)
			{
				PrintSaveError("No node save data");
				return null;
			}

			_serializedNode.Name = _fullNamePath;
			_serializedNode.Visible = _node.IsVisible;
			_serializedNode.Highlighted = _node.Highlight != null;
			_serializedNode.WorldX = _node.transform.position.x;
			_serializedNode.WorldY = _node.transform.position.y;
			_serializedNode.WorldZ = _node.transform.position.z;
			_serializedNode.HasBeenRevealed = _node.HasBeenRevealed;

			return _serializedNode;
		}

	}

	/// <summary>
	/// Abstract singleton that owns the registries, the in-memory record and the save file paths; a
	/// subclass supplies the game-specific save, load and preload hooks.
	/// </summary>
	public abstract class GameSerializer : SingletonBehaviour<GameSerializer>
	{
		/// <summary>
		/// Binary save path under SavedGame/. The two JSON export paths below sit under
		/// SavedGames/0/, and Initialize creates only the binary directory.
		/// </summary>
		protected static string kFilePath;
		protected static string kFilePathJSON;
		protected static string kFileGameDataPathJSON;
		public static string kSavedGameDirectory;

		/// <summary>
		/// Set when Load starts the load coroutine; cleared when that coroutine finishes or when
		/// deserialization fails.
		/// </summary>
		private static bool s_isLoading;
		/// <summary>
		/// One formatter with a custom binder, shared by every read and write of the binary save
		/// and game data files.
		/// </summary>
		private static IFormatter s_binaryFormatter;
		/// <summary>
		/// Each registry holds at most one serializer per GameObject.
		/// </summary>
		protected static Dictionary<GameObject, FsmSerializer> s_dictFsmSerializers;
		protected static Dictionary<GameObject, NodeSerializer> s_dictNodeSerializers;
		protected static Dictionary<GameObject, TileSerializer> s_dictTileSerializers;

		/// <summary>
		/// In-memory game record. Save refills it before writing, and Load replaces it with a fresh
		/// record that holds only the entries that matched scene objects.
		/// </summary>
		private static GameSerializer.SerializedGame s_serializedGame;
		/// <summary>
		/// Guards reads of s_serializedGame, the start of the save and load coroutines, and the
		/// threaded write.
		/// </summary>
		private static object s_lockObject = new object();
		[Obsolete("DO NOT USE")]
		private const string INTERNAL_DATA_PATH = "/data/data/com.examplestudio.mom/files";


		/// <summary>
		/// Root object of the binary file. All three dictionaries are keyed by full hierarchy name,
		/// and GameSpecificData must itself be serializable by the BinaryFormatter.
		/// </summary>
		[Serializable]
		public class SerializedGame
		{
			public string SaveGUID;
			/// <summary>
			/// DateTime.Now.Ticks in local time, refreshed on every save and on GUID injection.
			/// </summary>
			public long Timestamp;
			public Dictionary<string, SavedFsm[]> FSMSaveData;
			public Dictionary<string, SavedNode> NodeSaveData;
			public Dictionary<string, SavedTile> TileSaveData;
			public SavedFsm GlobalVariables;
			public string ScenarioName;
			public object GameSpecificData;

			/// <summary>
			/// Starts every collection empty, so the save pass can Clear and the load pass can Add
			/// without null checks.
			/// </summary>
			public SerializedGame()
			{
				//Give default SaveGUID if no GUID is detected.
				SaveGUID = "0000000000000000000000000000001";
				FSMSaveData = new Dictionary<string, SavedFsm[]>();
				NodeSaveData = new Dictionary<string, SavedNode>();
				TileSaveData = new Dictionary<string, SavedTile>();
				GlobalVariables = new SavedFsm();
				ScenarioName = "";
				GameSpecificData = null;
			}
		}

		/// <summary>
		/// Only reading the reference is locked; callers modify the returned record outside the
		/// lock.
		/// </summary>
		protected static GameSerializer.SerializedGame GetSerializedGame()
		{
			lock (s_lockObject)
			{
				return s_serializedGame;
			}
		}

		/// <summary>
		/// Sets the paths, makes sure the binary save directory exists, and creates the formatter,
		/// a fresh record and empty registries with capacities of 256, 256 and 64. Any registry
		/// contents from before this call are replaced.
		/// </summary>
		protected override void Initialize()
		{

			kSavedGameDirectory = FENVIBEXTools.GetWorkingDirectory() + "/SavedGame/";
			kFilePath = kSavedGameDirectory + "MoM_SaveGame";
			kFilePathJSON = FENVIBEXTools.GetWorkingDirectory() + "/SavedGames/0/MoM_SaveGameJSON.json";
			kFileGameDataPathJSON = FENVIBEXTools.GetWorkingDirectory() + "/SavedGames/0/MoM_GameDataJSON.json";
			if (!Directory.Exists(kSavedGameDirectory))
				Directory.CreateDirectory(kSavedGameDirectory);
			s_binaryFormatter = new BinaryFormatter { Binder = new SavedGameBinder() };
			s_serializedGame = new GameSerializer.SerializedGame();
			s_dictFsmSerializers = new Dictionary<GameObject, FsmSerializer>(256);
			s_dictNodeSerializers = new Dictionary<GameObject, NodeSerializer>(256);
			s_dictTileSerializers = new Dictionary<GameObject, TileSerializer>(64);
		}

		public static string GetJSONFilePath()
		{
			return kFilePathJSON;
		}

		public static string GetGameDataJSONFilePath()
		{
			return kFileGameDataPathJSON;
		}

		/// <summary>
		/// Checks only the binary save, not the JSON export.
		/// </summary>
		public static bool DoesSaveFileExist()
		{ 
			return File.Exists(kFilePath); 
		}

		public static bool DoesJSONSaveFileExist()
		{
			return File.Exists(kFilePathJSON);
		}

		public static string GetSaveFilePath()
		{
			return kFilePath;
		}

		public static string GetSaveGameDirectory()
		{
			return kSavedGameDirectory;
		}

		/// <summary>
		/// Clears cloud slot 0 first when an internet connection and a login are present, then
		/// deletes the local binary file if it exists.
		/// </summary>
		public static void DeleteSaveFile()
		{
			if (CloudSaveController.HasInternetAndLoggedToGalterixConnect)
				MoMCloudSaveController.Instance.ManuallyDeleteCloudSlot(0);
			
			if (DoesSaveFileExist())
				File.Delete(kFilePath);
		}

		/// <summary>
		/// For an existing save, rewrites it through InjectGUID when the GUID is null or the
		/// scenario name is empty. Each check deserializes the whole file, and a null GUID skips
		/// the second read by short-circuit.
		/// </summary>
		public static void UpgradeSaveFile()
		{
			if (DoesSaveFileExist())
			{
				string defaultZeroGUID = "0000000000000000000000000000001";
				if (GetSaveGUID() == null || GetSaveScenarioName() == "")
				{
					InjectGUID(defaultZeroGUID);
				}
			}
		}

		/// <summary>
		/// Reads the whole save, sets the GUID, fills in a localized scenario name from the game
		/// data file and stamps the current time, then overwrites the file. Read errors propagate,
		/// because there is no try block.
		/// </summary>
		public static void InjectGUID(string guid)
		{
			GameSerializer.SerializedGame saveData;
			using (FileStream fileStream = File.OpenRead(kFilePath))
				saveData = (GameSerializer.SerializedGame)GameSerializer.s_binaryFormatter.Deserialize(fileStream);

			if (saveData != null)
			{
				saveData.SaveGUID = guid;
				GameDataModel gameData = GameData.ReadGameDataFromDisk(GameData.GameDataPath);
				// Falls back to "Unknown Scenario" when either the game data or the scenario
				// lookup yields null.
				Scenario scenario = (gameData != null) ? MoMDBManager.DB.GetScenario(gameData.ScenarioId) : null;
				//Get Nice Scenario Name
				if (scenario != null)
				{
					saveData.ScenarioName = Localization.Get(scenario.Name.Key, true);
				}
				else
				{
					saveData.ScenarioName = "Unknown Scenario";
				}
				
				saveData.Timestamp = System.DateTime.Now.Ticks;
			}
			using (FileStream fileStream = new FileStream(kFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
			{
				GameSerializer.s_binaryFormatter.Serialize(fileStream, saveData);
			}
		}

		/// <summary>
		/// Three outcomes: string.Empty when the file is missing, null when the record or its GUID
		/// is null, and otherwise the GUID. An empty argument selects the default save path.
		/// </summary>
		public static string GetSaveGUID(string filepath = "")
		{
			if (filepath == "")
				filepath = kFilePath;
			
			if (File.Exists(filepath))
			{
				GameSerializer.SerializedGame saveData;
				using (FileStream fileStream = File.OpenRead(filepath))
					saveData = (GameSerializer.SerializedGame)GameSerializer.s_binaryFormatter.Deserialize(fileStream);

				if (saveData == null || saveData.SaveGUID == null)
					return null;

				return saveData.SaveGUID;
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns 0 both for a missing file and for a null record, so a caller cannot tell these
		/// apart from a zero timestamp.
		/// </summary>
		public static long GetSaveSlotTimestamp(string filepath = "")
		{
			if (filepath == "")
				filepath = kFilePath;

			if (File.Exists(filepath))
			{
				GameSerializer.SerializedGame saveData;
				using (FileStream fileStream = File.OpenRead(filepath))
					saveData = (GameSerializer.SerializedGame)GameSerializer.s_binaryFormatter.Deserialize(fileStream);

				if (saveData == null)
					return 0;

				return saveData.Timestamp;
			}
			return 0;
		}

		/// <summary>
		/// Returns "" for a missing file or a null record; a stored null name is passed through as
		/// null.
		/// </summary>
		public static string GetSaveScenarioName(string filepath = "")
		{
			if (filepath == "")
				filepath = kFilePath;

			if (File.Exists(filepath))
			{
				GameSerializer.SerializedGame saveData;
				using (FileStream fileStream = File.OpenRead(filepath))
					saveData = (GameSerializer.SerializedGame)GameSerializer.s_binaryFormatter.Deserialize(fileStream);

				if (saveData == null)
					return "";

				return saveData.ScenarioName;
			}
			return "";
		}

		/// <summary>
		/// Treats a record with a null GUID the same as a missing file.
		/// </summary>
		public static GameSerializer.SerializedGame getSaveDataFromFile(string filePath)
		{
			if (File.Exists(filePath))
			{
				GameSerializer.SerializedGame saveData;
				using (FileStream fileStream = File.OpenRead(filePath))
					saveData = (GameSerializer.SerializedGame)GameSerializer.s_binaryFormatter.Deserialize(fileStream);

				if (saveData == null || saveData.SaveGUID == null)
					return null;

				return saveData;
			}
			return null;

		}

		/// <summary>
		/// Uses the same formatter for the game data file; the cast throws if the file holds a
		/// different type.
		/// </summary>
		public static GameDataModel getSaveGameDataFromFile(string filepath)
		{
			if (File.Exists(filepath))
			{
				GameDataModel gameData;
				using (FileStream fileStream = File.OpenRead(filepath))
					gameData = (GameDataModel)GameSerializer.s_binaryFormatter.Deserialize(fileStream);

				if (gameData == null)
					return null;

				return gameData;
			}
			return null;

		}

		/// <summary>
		/// True only when the default save deserializes to a non-null SerializedGame. A missing
		/// file, a corrupt stream or a wrong type all end in the catch and return false.
		/// </summary>
		public static bool CheckBinarySaveData()
		{
			try
			{
				GameSerializer.SerializedGame saveData;
				using (FileStream fileStream = File.OpenRead(kFilePath))
					saveData = (GameSerializer.SerializedGame)GameSerializer.s_binaryFormatter.Deserialize(fileStream);

				if (saveData == null)
					return false;
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same probe for the game data file at GameData.GameDataPath.
		/// </summary>
		public static bool CheckBinaryGameData()
		{
			try
			{
				GameDataModel gameData;
				using (FileStream fileStream = File.OpenRead(GameData.GameDataPath))
					gameData = (GameDataModel)GameSerializer.s_binaryFormatter.Deserialize(fileStream);

				if (gameData == null)
					return false;
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes the given record and the current game data to the two fixed JSON paths and
		/// returns the save's JSON path. A null record returns an empty string and writes nothing.
		/// </summary>
		public static string ConvertSaveToJSON(GameSerializer.SerializedGame save)
		{
			if (save == null)
				return string.Empty;

			IOUtility.WriteJsonToFile<GameSerializer.SerializedGame>(save, kFilePathJSON, true, false);
			IOUtility.WriteJsonToFile<GameDataModel>(GameData.GetGameData, kFileGameDataPathJSON, true, false);
			return kFilePathJSON;
		}

		/// <summary>
		/// False for a null serializer or before Initialize has created the registry.
		/// </summary>
		public static bool IsRegistered(FsmSerializer serializer)
		{
			return serializer != null && s_dictFsmSerializers != null && s_dictFsmSerializers.ContainsKey(serializer.gameObject);
		}

		/// <summary>
		/// A second serializer on the same GameObject is logged and ignored, and the first
		/// registration is kept.
		/// </summary>
		public static void RegisterFsm(FsmSerializer serializer)
		{
			if (serializer == null)
			{
				return;
			}

			
			if (s_dictFsmSerializers.ContainsKey(serializer.gameObject))
			{
				DebugBehaviour.LogError("Trying to add duplicate of serializer on " + serializer.FullObjectName);
				return;
			}

			s_dictFsmSerializers.Add(serializer.gameObject, serializer);
		}

		/// <summary>
		/// Removing an object that is not registered does nothing.
		/// </summary>
		public static void UnregisterFsm(FsmSerializer serializer)
		{
			if (!s_dictFsmSerializers.ContainsKey(serializer.gameObject))
			{
				return;
			}

			s_dictFsmSerializers.Remove(serializer.gameObject);
		}

		public static bool IsRegistered(NodeSerializer serializer)
		{
			return serializer != null && s_dictNodeSerializers != null && s_dictNodeSerializers.ContainsKey(serializer.gameObject);
		}

		/// <summary>
		/// Unlike the FSM and tile versions, duplicates are ignored without a log, because each
		/// NodeSerializer registers from both Awake and Start.
		/// </summary>
		public static void RegisterNode(NodeSerializer serializer)
		{
			if (s_dictNodeSerializers == null)
			{
				return;
			}

			if (serializer == null)
			{
				return;
			}

			if (!s_dictNodeSerializers.ContainsKey(serializer.gameObject))
			{
				s_dictNodeSerializers.Add(serializer.gameObject, serializer);
			}
		}

		public static void UnregisterNode(NodeSerializer serializer)
		{
			if (serializer == null)
			{
				return;
			}

			if (!s_dictNodeSerializers.ContainsKey(serializer.gameObject))
			{
				return;
			}

			s_dictNodeSerializers.Remove(serializer.gameObject);
		}

		public static void RegisterTile(TileSerializer serializer)
		{
			if (serializer == null)
			{
				return;
			}

			if (s_dictTileSerializers.ContainsKey(serializer.gameObject))
			{
				DebugBehaviour.LogError("Trying to add duplicate of serializer on " + serializer.FullObjectName);
				return;
			}

			s_dictTileSerializers.Add(serializer.gameObject, serializer);
		}

		public static void UnregisterTile(TileSerializer serializer)
		{
			if (!s_dictTileSerializers.ContainsKey(serializer.gameObject))
			{
				return;
			}

			s_dictTileSerializers.Remove(serializer.gameObject);
		}

		/// <summary>
		/// Empties the registries only; the record and paths stay. NodeSerializers register only in
		/// Awake and Start, so existing nodes remain unsaved after this.
		/// </summary>
		public static void Reset()
		{
			if (s_dictFsmSerializers != null)
			{
				s_dictFsmSerializers.Clear();
			}

			if (s_dictNodeSerializers != null)
			{
				s_dictNodeSerializers.Clear();
			}

			if (s_dictTileSerializers != null)
			{
				s_dictTileSerializers.Clear();
			}
		}

		/// <summary>
		/// Ignored while a load is in progress or when no singleton instance exists. StartCoroutine
		/// runs the coroutine up to its first yield at once, so the whole capture and file write
		/// happen inside this lock.
		/// </summary>
		public static void Save()
		{
			if (s_isLoading)
			{
				return;
			}

			GameSerializer instance = SingletonBehaviour<GameSerializer>.s_instance as GameSerializer;

			if (instance != null)
			{
				lock (s_lockObject)
				{
					instance.StartCoroutine(instance.CoroutineImplSaveGame(kFilePath));
				}
			}
		}

		/// <summary>
		/// The flag is raised before the coroutine starts, so a second Load or a Save in the same
		/// frame returns early.
		/// </summary>
		public static void Load()
		{
			if (s_isLoading)
			{
				return;
			}

			GameSerializer instance = SingletonBehaviour<GameSerializer>.s_instance as GameSerializer;

			if (instance != null)
			{
				s_isLoading = true;
				lock (s_lockObject)
				{
					instance.StartCoroutine(instance.CoroutineImplLoadGame());
				}
			}
		}

		/// <summary>
		/// Stamps time and scenario name, rebuilds the three dictionaries from the registries,
		/// copies PlayMaker globals and subclass data, then writes the file and waits for the cloud
		/// sync.
		/// </summary>
		private IEnumerator CoroutineImplSaveGame(string filePath, string debugFilePath = null)
		{
			SerializedGame serializedGame = GetSerializedGame();
			if (serializedGame == null)
			{
				DebugBehaviour.LogError("No saved data");
				yield break;
			}
			//Update the timestamp since we will be saving this game instance to disk.
			serializedGame.Timestamp = System.DateTime.Now.Ticks;
			serializedGame.ScenarioName = Localization.Get(GameData.Scenario.Name.Key, true);
			
			// Begin serializing data (on main thread).
			serializedGame.FSMSaveData.Clear();
			// Each dictionary is cleared first, so unregistered objects leave no stale entries.
			// The indexer overwrites instead of throwing when two serializers share a full name.
			foreach (KeyValuePair<GameObject, FsmSerializer> keyValue in s_dictFsmSerializers)
			{
				serializedGame.FSMSaveData[keyValue.Value.FullObjectName] = keyValue.Value.Save();
			}

			serializedGame.NodeSaveData.Clear();
			foreach (KeyValuePair<GameObject, NodeSerializer> keyValue in s_dictNodeSerializers)
			{
				serializedGame.NodeSaveData[keyValue.Value.FullObjectName] = keyValue.Value.Save();
			}

			serializedGame.TileSaveData.Clear();
			foreach (KeyValuePair<GameObject, TileSerializer> keyValue in s_dictTileSerializers)
			{
				serializedGame.TileSaveData[keyValue.Value.FullObjectName] = keyValue.Value.Save();
			}

			// The array is reallocated only when the global count changes; for example, 3 saved
			// entries and 4 current globals give a new array of 4. Names are stored with values,
			// so loading matches by name, not index.
			if (FsmVariables.GlobalVariables.BoolVariables != null)
			{
				if ((serializedGame.GlobalVariables.BoolVars == null) || (s_serializedGame.GlobalVariables.BoolVars.Length != FsmVariables.GlobalVariables.BoolVariables.Length))
				{
					serializedGame.GlobalVariables.BoolVars = new SavedFsmBool[FsmVariables.GlobalVariables.BoolVariables.Length];
				}

				for (int i = 0; i < FsmVariables.GlobalVariables.BoolVariables.Length; ++i)
				{
					if (serializedGame.GlobalVariables.BoolVars[i] == null)
					{
						serializedGame.GlobalVariables.BoolVars[i] = new SavedFsmBool();
					}
					serializedGame.GlobalVariables.BoolVars[i].Name = FsmVariables.GlobalVariables.BoolVariables[i].Name;
					serializedGame.GlobalVariables.BoolVars[i].Value = FsmVariables.GlobalVariables.BoolVariables[i].Value;
				}
			}

			// Same name-and-value copy for integer globals.
			if (FsmVariables.GlobalVariables.IntVariables != null)
			{
				if ((serializedGame.GlobalVariables.IntVars == null) || (s_serializedGame.GlobalVariables.IntVars.Length != FsmVariables.GlobalVariables.IntVariables.Length))
				{
					serializedGame.GlobalVariables.IntVars = new SavedFsmInt[FsmVariables.GlobalVariables.IntVariables.Length];
				}

				for (int i = 0; i < FsmVariables.GlobalVariables.IntVariables.Length; ++i)
				{
					if (serializedGame.GlobalVariables.IntVars[i] == null)
					{
						serializedGame.GlobalVariables.IntVars[i] = new SavedFsmInt();
					}
					serializedGame.GlobalVariables.IntVars[i].Name = FsmVariables.GlobalVariables.IntVariables[i].Name;
					serializedGame.GlobalVariables.IntVars[i].Value = FsmVariables.GlobalVariables.IntVariables[i].Value;
				}
			}

			// Same name-and-value copy for string globals.
			if (FsmVariables.GlobalVariables.StringVariables != null)
			{
				if ((serializedGame.GlobalVariables.StringVars == null) || (s_serializedGame.GlobalVariables.StringVars.Length != FsmVariables.GlobalVariables.StringVariables.Length))
				{
					serializedGame.GlobalVariables.StringVars = new SavedFsmString[FsmVariables.GlobalVariables.StringVariables.Length];
				}

				for (int i = 0; i < FsmVariables.GlobalVariables.StringVariables.Length; ++i)
				{
					if (serializedGame.GlobalVariables.StringVars[i] == null)
					{
						serializedGame.GlobalVariables.StringVars[i] = new SavedFsmString();
					}
					serializedGame.GlobalVariables.StringVars[i].Name = FsmVariables.GlobalVariables.StringVariables[i].Name;
					serializedGame.GlobalVariables.StringVars[i].Value = FsmVariables.GlobalVariables.StringVariables[i].Value;
				}
			}

			// Subclass data is captured last, after all scene and global state.
			serializedGame.GameSpecificData = ImplGameSpecificSave();

			FENVIBEX.MoM.MasterMessageCache.FlushLogStream();

			// FileMode.Create truncates any existing save. The write is synchronous on the main
			// thread.
			using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
			{
				s_binaryFormatter.Serialize(fileStream, s_serializedGame);
			}
			// Yielding the IEnumerator makes Unity run the cloud sync as a nested coroutine and
			// resume here when it ends.
			yield return CoroutineUpdateCloudSlot(s_serializedGame.SaveGUID);

			yield return null;
		}

		/// <summary>Serialize game on another thread.</summary>
		private static void Thread_WriteToDisk(object data)
		{
			// The argument's ToString() is the target path. The write runs under the shared lock,
			// and exceptions are logged instead of escaping the thread.
			if (data != null)
			{
				string filePath = data.ToString();
				lock (s_lockObject)
				{
					try
					{
						using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
						{
							s_binaryFormatter.Serialize(fileStream, s_serializedGame);
						}
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
		}

		private IEnumerator CoroutineUpdateCloudSlot(string slotGUID)
		{
			// Only when cloud sync is available: the message log is flushed and closed before slot
			// 0 is synced under the given GUID, then reloaded and reopened if IsLogStreamOpen
			// reports true.
			if (CloudSaveController.CanSyncFiles)
			{
				FENVIBEX.MoM.MasterMessageCache.FlushLogStream();
				FENVIBEX.MoM.MasterMessageCache.CloseLogStream();
				// Await when ready
				yield return (MoMCloudSaveController.Instance.CoroutineSyncCloudSlot(0, slotGUID));

				if (FENVIBEX.MoM.MasterMessageCache.IsLogStreamOpen)
				{
					FENVIBEX.MoM.MasterMessageCache.Load(FENVIBEX.MoM.MasterMessageCache.kFilePath);
					FENVIBEX.MoM.MasterMessageCache.OpenLogStream(FENVIBEX.MoM.MasterMessageCache.kFilePath, true);

				}
			}
		}
		/// <summary>
		/// Restores nodes, then FSMs, tiles, globals and subclass data, restarts the FSMs, and
		/// yields between stages to spread the work across frames.
		/// </summary>
		private IEnumerator CoroutineImplLoadGame()
		{
			if (s_serializedGame == null)
			{
				DebugBehaviour.LogError("No saved data");
			}

			// Pooled highlights are cleared first so nodes that were highlighted in the save can
			// request fresh ones.
			HighlightPool.ClearHighlights();

			
			ImplGameSpecificPreload();
			
			yield return null;

			// The record is replaced before the file is read, so after a failed read it stays
			// empty.
			s_serializedGame = new GameSerializer.SerializedGame();

			GameObject obj = null;
			GameSerializer.SerializedGame loadedGame;
			try
			{
				using (FileStream fileStream = File.OpenRead(GameSerializer.kFilePath))
				{
					loadedGame = (GameSerializer.SerializedGame)GameSerializer.s_binaryFormatter.Deserialize(fileStream);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				// Clears the flag on failure so later saves and loads are accepted again.
				s_isLoading = false;
				yield break;
			}
			yield return null;

			//Load MessageLog
			FENVIBEX.MoM.MasterMessageCache.Load(FENVIBEX.MoM.MasterMessageCache.kFilePath);
			yield return null;
			// Each saved name is resolved through FindGameObject and must belong to a registered
			// object. The registry entry is refreshed from the object's NodeSerializer before
			// loading. Unmatched names are logged and dropped from the new record.
			foreach (KeyValuePair<string, SavedNode> keyValue in loadedGame.NodeSaveData)
			{
				obj = FindGameObject(keyValue.Key, keyValue.Value);
				if (obj != null && s_dictNodeSerializers.ContainsKey(obj))
				{
					s_dictNodeSerializers[obj] = obj.GetComponent<NodeSerializer>();
					s_dictNodeSerializers[obj].Load(keyValue.Value);
					s_serializedGame.NodeSaveData.Add(FENVIBEXTools.GetFullName(obj), keyValue.Value);
				}
				else
				{
					DebugBehaviour.LogError("Unable to find object: " + keyValue.Key);
				}
			}

			yield return null;

			// FSM records are applied after nodes, with the same name lookup and registry check.
			foreach (KeyValuePair<string, SavedFsm[]> keyValue in loadedGame.FSMSaveData)
			{
				obj = FindGameObject(keyValue.Key, keyValue.Value);
				if (obj != null && s_dictFsmSerializers.ContainsKey(obj))
				{
					s_dictFsmSerializers[obj].Load(keyValue.Value);
					s_serializedGame.FSMSaveData.Add(FENVIBEXTools.GetFullName(obj), keyValue.Value);
				}
				else
				{
					DebugBehaviour.LogError("Unable to find object: " + keyValue.Key);
				}
			}

			// Tile records are applied last among the per-object data.
			foreach (KeyValuePair<string, SavedTile> keyValue in loadedGame.TileSaveData)
			{
				obj = FindGameObject(keyValue.Key, keyValue.Value);
				if (obj != null && s_dictTileSerializers.ContainsKey(obj))
				{
					s_dictTileSerializers[obj].Load(keyValue.Value);
					s_serializedGame.TileSaveData.Add(FENVIBEXTools.GetFullName(obj), keyValue.Value);
				}
				else
				{
					DebugBehaviour.LogError("Unabled to find object " + keyValue.Key);
				}
			}

			// Each saved global is matched by name. Missing names are logged, and globals that are
			// absent from the save keep their current values.
			s_serializedGame.GlobalVariables = loadedGame.GlobalVariables;

			if (loadedGame.GlobalVariables.BoolVars != null)
			{
				for (int i = 0; i < loadedGame.GlobalVariables.BoolVars.Length; ++i)
				{
					FsmBool boolVar = FsmVariables.GlobalVariables.FindFsmBool(loadedGame.GlobalVariables.BoolVars[i].Name);
					if (boolVar != null)
					{
						boolVar.Value = loadedGame.GlobalVariables.BoolVars[i].Value;
					}
					else
					{
						PrintGlobalsLoadError("Unable to find global bool variable: " + loadedGame.GlobalVariables.BoolVars[i].Name);
					}
				}
			}

			if (loadedGame.GlobalVariables.IntVars != null)
			{
				for (int j = 0; j < loadedGame.GlobalVariables.IntVars.Length; ++j)
				{
					FsmInt intVar = FsmVariables.GlobalVariables.FindFsmInt(loadedGame.GlobalVariables.IntVars[j].Name);
					if (intVar != null)
					{
						intVar.Value = loadedGame.GlobalVariables.IntVars[j].Value;
					}
					else
					{
						PrintGlobalsLoadError("Unable to find global int variable: " + loadedGame.GlobalVariables.IntVars[j].Name);
					}
				}
			}

			if (loadedGame.GlobalVariables.StringVars != null)
			{
				for (int k = 0; k < loadedGame.GlobalVariables.StringVars.Length; ++k)
				{
					FsmString stringVar = FsmVariables.GlobalVariables.FindFsmString(loadedGame.GlobalVariables.StringVars[k].Name);
					if (stringVar != null)
					{
						stringVar.Value = loadedGame.GlobalVariables.StringVars[k].Value;
					}
					else
					{
						PrintGlobalsLoadError("Unable to find global string variable: " + loadedGame.GlobalVariables.StringVars[k].Name);
					}
				}
			}

			yield return null;

			// Subclass data is applied only after all scene objects and globals are restored.
			ImplGameSpecificLoad(loadedGame.GameSpecificData);

			// FSMs are restarted only once everything is restored, and only for the entries that
			// matched during the FSM pass.
			foreach (KeyValuePair<string, SavedFsm[]> keyValue in s_serializedGame.FSMSaveData)
			{
				obj = FindGameObject(keyValue.Key, keyValue.Value);
				if (obj != null)
				{
					s_dictFsmSerializers[obj].StartFSMs();
				}
			}

			yield return null;
			// Reopens the message log, unlocks the monster and item menu views, constrains the
			// camera and only then ends the loading state.
			FENVIBEX.MoM.MasterMessageCache.OpenLogStream(FENVIBEX.MoM.MasterMessageCache.kFilePath, true);
			FENVIBEX.MoM.MasterMessageCache.IsLogStreamOpen = true;

			MoM_MenuViewManager<MoM_NodeMonster>.IsLocked = false;
			MoM_MenuViewManager<MoM_NodeItem>.IsLocked = false;


			CameraController.ConstrainToBounds(true);

			s_isLoading = false;
		}

		/// <summary>
		/// By default this is GameObject.Find by full name, which finds only active objects, so
		/// records of inactive objects are reported as not found.
		/// </summary>
		protected virtual GameObject FindGameObject(string name, object objectSpecificData)
		{
			return GameObject.Find(name);
		}

		/// <summary>
		/// Its result becomes SerializedGame.GameSpecificData and is written to the binary save
		/// file.
		/// </summary>
		protected abstract object ImplGameSpecificSave();

		protected abstract void ImplGameSpecificLoad(object gameSpecificData);
		/// <summary>
		/// Runs before the first yield and before the save file is read.
		/// </summary>
		protected virtual void ImplGameSpecificPreload() { }

		/// <summary>
		/// Prefixes failures to match a global variable name during load.
		/// </summary>
		private static void PrintGlobalsLoadError(string errorMessage)
		{
			DebugBehaviour.LogError("Globals Load Error: " + errorMessage);
		}

	}
}
