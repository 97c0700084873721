using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using FENVIBEX.MoM.Actions;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A game in progress, GameData.dat and the message log are written and read back.
	/// The scenario scene is not written: BuildScenarioScene makes the objects it would hold.
	/// </summary>
	public class SaveLoadTests
	{
		static readonly string s_dataDir = Path.Combine(Path.GetTempPath(), "wf-saveload-" + Guid.NewGuid().ToString("N"));
		const string kVariant = "VIGIL_V1";

		// A door event: searching sets a variable, opening it shows a lock puzzle.
		const string kDoorFsm = @"{""name"":""DoorEvent"",""startState"":""Idle"",
			""variables"":[{""name"":""Searched"",""type"":""Int"",""value"":0}],
			""states"":[
			 {""name"":""Idle"",""transitions"":[{""event"":""SEARCH"",""to"":""Searched""}]},
			 {""name"":""Searched"",""transitions"":[{""event"":""OPEN"",""to"":""Lock""}]},
			 {""name"":""Lock"",""actions"":[{""type"":""FENVIBEX.MoM.Actions.DisplayLockPuzzle"",
			   ""fields"":{""DifficultyMin"":0,""DifficultyMax"":99,""PuzzleSkin"":""Wooden"",""FailEvent"":""FAIL"",""CompletedEvent"":""DONE""}}],
			   ""transitions"":[{""event"":""DONE"",""to"":""Open""}]},
			 {""name"":""Open""}]}";

		public SaveLoadTests()
		{
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", s_dataDir);
		}

		static void ResetWorld()
		{
			Engine.Reset();
			if (Directory.Exists(s_dataDir + "/SavedGame"))
			{
				MasterMessageCache.CloseLogStream();
				Directory.Delete(s_dataDir + "/SavedGame", true);
			}
			InGameSceneHelper.LoadShippedDatabase();
		}

		// What the scenario scene holds: the game's controllers and managers, the map tiles and an
		// event object whose FSM is saved.
		static void BuildScenarioScene()
		{
			var game = new GameObject("Game");
			game.AddComponent<GameController>();
			game.AddComponent<GameData>();
			game.AddComponent<MoM_GameSerializer>();
			game.AddComponent<MoM_PuzzleManager>();

			var mythos = new GameObject("Mythos");
			mythos.AddComponent<PlayMakerFSM>();
			mythos.AddComponent<MoM_MythosManager>();
			mythos.AddComponent<MoM_MythosManagerSerializer>();

			var managers = new GameObject("Managers");
			managers.AddComponent<MoM_MapTileManager>();
			managers.AddComponent<MoM_RoomManager>();
			managers.AddComponent<MoM_ItemManager>();
			new GameObject("Monsters").AddComponent<MoM_MonsterManager>();

			var map = new GameObject("Map");
			foreach (string tileName in new[] { "Hall", "Study" })
			{
				var tile = new GameObject(tileName);
				tile.transform.SetParent(map.transform);
				tile.AddComponent<SpriteRenderer>();
				tile.AddComponent<MoM_MapTile>();
			}

			var door = new GameObject("Door");
			door.AddComponent<PlayMakerFSM>().LoadFromJson(kDoorFsm);
			door.AddComponent<FsmSerializer>();
		}

		static GameDataModel NewGameModel()
		{
			return new GameDataModel
			{
				GameScenario = MoMDBManager.DB.GetScenario(1),
				GameVariant = MoMDBManager.DB.GetVariantByName(kVariant),
				Investigators = MoMDBManager.DB.Investigators.Take(2).ToList()
			};
		}

		// Loads the variant scene and starts the game, as the loading screen does on tap.
		static void EnterScenario()
		{
			Engine.RegisterScene(kVariant, BuildScenarioScene);
			SceneManager.LoadScene(kVariant);
			Engine.Step();
			GameController.StartGame();
			Engine.Run(20);
		}

		// A new game on the persistent level loader, moved on from setup to round 1's investigator
		// phase.
		static void StartNewGame()
		{
			ResetWorld();
			var levelLoader = new GameObject("PersistantGameObject");
			levelLoader.AddComponent<MoM_LevelLoader>();
			UnityEngine.Object.DontDestroyOnLoad(levelLoader);
			GameData.Initialize(NewGameModel());
			EnterScenario();
			GameController.EndCurrentPhase(true); // Setup -> Investigator, round 1
		}

		static PlayMakerFSM DoorFsm() { return GameObject.Find("Door").GetComponent<PlayMakerFSM>(); }

		static DisplayLockPuzzle LockAction()
		{
			return (DisplayLockPuzzle)DoorFsm().Fsm.GetState("Lock").Actions[0];
		}

		[Fact]
		public void GameInProgressIsSavedAndContinued()
		{
			StartNewGame();

			// Round 1: a tile revealed, a monster spawned and hurt, the door searched and its lock
			// puzzle moved once, threat, a mythos card drawn, log lines.
			GameObject.Find("Map/Hall").GetComponent<MoM_MapTile>().Reveal(true, false);
			MonsterModel ghoul = MoMDBManager.DB.Monsters.First(m => m.name == "Ghoul");
			MoM_MonsterManager.SpawnMonster(ghoul).DamageCount = 2;
			DoorFsm().SendEvent("SEARCH");
			DoorFsm().FsmVariables.GetFsmInt("Searched").Value = 3;
			DoorFsm().SendEvent("OPEN");
			Engine.Step();
			// One move, as LockPuzzleManager records it in the puzzle's data.
			var lockData = (LockPuzzleManager.LockPuzzleData)typeof(DisplayLockPuzzle).GetField("_data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LockAction());
			LockPuzzlePiece.PuzzlePieceData moved = lockData.PuzzlePieces[1];
			lockData.PuzzlePieces[1] = new LockPuzzlePiece.PuzzlePieceData { PieceLength = moved.PieceLength, PiecePosX = moved.PiecePosX + 1, PiecePosY = moved.PiecePosY, Orientation = moved.Orientation, IsGoalPiece = moved.IsGoalPiece };
			lockData.TotalMoves = 1;
			GameData.AddThreat(4);
			Assert.NotNull(MoM_MythosManager.GetRandomMythos());
			MoM_MasterMessageCache.AddMessage(GameData.Round, "UI_CONFIRM");

			GameController.EndCurrentPhase(true); // Investigator -> Mythos (autosave)
			Engine.Run(35);
			GameController.EndCurrentPhase(true); // Mythos -> Investigator, round 2 (autosave)
			Engine.Step();
			var deck = GameObject.Find("Mythos").GetComponent<MoM_MythosManager>().MythosDeck._mythosEventDeck;
			List<int> drawIds = deck.GetDrawCards().Select(m => m.Id).ToList();
			List<int> discardIds = deck.GetDiscardCards().Select(m => m.Id).ToList();
			Assert.Single(discardIds);

			// Save & Quit, back to the title screen.
			GameController.QuitToTitlescreen(true);
			Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "TitleScreen", 120));
			Engine.Run(5);
			Assert.Null(GameObject.Find("Door"));
			Assert.True(File.Exists(GameSerializer.GetSaveFilePath()));
			Assert.True(File.Exists(GameData.GameDataPath));
			Assert.True(File.Exists(MasterMessageCache.kFilePath));

			// Continue: the saved game data is read back and the scenario scene is built again.
			GameDataModel saved = GameData.LoadSavedGameData();
			Assert.True(saved.IsSavedGame);
			GameData.Initialize(saved);
			EnterScenario();
			Engine.Run(20);

			Assert.Equal(GamePhase.Investigator, GameController.CurrentPhase);
			Assert.Equal(2, GameData.Round);
			Assert.Equal(2, PlayMakerGlobals.Instance.Variables.GetFsmInt("Round").Value);
			Assert.Equal(4, GameData.TotalThreat);
			Assert.True(GameObject.Find("Map/Hall").GetComponent<MoM_MapTile>().IsVisible);
			Assert.False(GameObject.Find("Map/Study").GetComponent<MoM_MapTile>().IsVisible);
			MoM_NodeMonster monster = GameObject.Find("Monsters").GetComponentsInChildren<MoM_NodeMonster>().Single();
			Assert.Same(ghoul, monster.Model);
			Assert.Equal(2, monster.DamageCount);
			Assert.Equal("Lock", DoorFsm().ActiveStateName);
			Assert.Equal(3, DoorFsm().FsmVariables.GetFsmInt("Searched").Value);
			Assert.Equal(1, LockAction().TotalMoves);
			Assert.Equal(moved.PiecePosX + 1, LockAction().CurrentLayout[1].PiecePosX);
			deck = GameObject.Find("Mythos").GetComponent<MoM_MythosManager>().MythosDeck._mythosEventDeck;
			Assert.Equal(drawIds, deck.GetDrawCards().Select(m => m.Id).ToList());
			Assert.Equal(discardIds, deck.GetDiscardCards().Select(m => m.Id).ToList());
			Assert.Contains(MasterMessageCache.GetMessages(1), m => m.Message == Localization.Get("UI_CONFIRM"));
			Assert.DoesNotContain(Debug.Lines, l => l.Contains("Load Error") || l.Contains("Unable to find object"));
		}
	

		// An objective that was set and saved, then cleared before the next save, does not come
		// back when that later save is continued.
		[Fact]
		public void ClearedObjectiveStaysClearedAfterContinue()
		{
			StartNewGame();

			GameController.CurrentObjective = new LocalizationPacket("VIGIL_GOAL");
			GameController.Save();
			Engine.Run(10);
			Assert.True(File.Exists(GameSerializer.GetSaveFilePath()));

			// The objective is cleared; Save & Quit writes the game again.
			GameController.CurrentObjective = null;
			GameController.QuitToTitlescreen(true);
			Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "TitleScreen", 120));
			Engine.Run(5);

			GameData.Initialize(GameData.LoadSavedGameData());
			EnterScenario();
			Engine.Run(20);
			Assert.Equal(GamePhase.Investigator, GameController.CurrentPhase);
			Assert.Null(GameController.CurrentObjective);
		}

		// A load that meets a saved tile on an object that is no tile, or finds no save file, still
		// ends: a later save is written.
		[Fact]
		public void LoadOfAStrayTileOrAMissingFileStillLetsTheGameSave()
		{
			StartNewGame();
			GameController.Save();
			Engine.Run(10);
			string path = GameSerializer.GetSaveFilePath();
			GameSerializer.SerializedGame game = GameSerializer.getSaveDataFromFile(path);
			game.TileSaveData["Door"] = new SavedTile();
			WriteSave(path, game);
			GameController controller = UnityEngine.Object.FindObjectOfType<GameController>();

			controller.Load();
			Engine.Run(10);
			Assert.Contains("Error: Unabled to find object Door", Debug.Lines);
			File.Delete(path);
			GameController.Save();
			Engine.Run(10);
			Assert.True(File.Exists(path));

			File.Delete(path);
			controller.Load();
			Engine.Run(10);
			GameController.Save();
			Engine.Run(10);
			Assert.True(File.Exists(path));
		}

		[Fact]
		public void MissingOrDamagedSaveGivesTheLoadError()
		{
			ResetWorld();
			new GameObject("Game").AddComponent<MoM_GameSerializer>();
			var transitioner = new GameObject("Transition").AddComponent<TransitionController>();

			// No save at all: Continue is refused with LOAD_ERROR.
			Assert.Equal(ErrorCode.LOAD_ERROR, transitioner.TransitionToSavedGameScreen());

			// A damaged save file is not taken as a save (the check made before a cloud upload).
			File.WriteAllText(GameSerializer.GetSaveFilePath(), "not a saved game");
			Assert.False(GameSerializer.CheckBinarySaveData());

			// A game data file holding a type that is not part of a save is refused before that
			// type is built.
			using (FileStream stream = File.Create(GameData.GameDataPath))
			{
				new BinaryFormatter().Serialize(stream, new NotASave());
			}
			Assert.Throws<System.Runtime.Serialization.SerializationException>(() => GameData.ReadGameDataFromDisk(GameData.GameDataPath));
			Assert.False(NotASave.Built);

			// Game data naming a scenario the database lacks: logged, and Continue is refused.
			GameDataModel model = NewGameModel();
			model.GameScenario = null;
			model.ScenarioId = 99;
			GameData.Initialize(model);
			GameData.SaveGameData();
			Assert.Equal(ErrorCode.LOAD_ERROR, transitioner.TransitionToSavedGameScreen());
			Assert.Contains("Error: Unable to find scenario with id: 99", Debug.Lines);
		}

		[Serializable]
		class NotASave
		{
			public static bool Built;

			[System.Runtime.Serialization.OnDeserialized]
			void OnBuilt(System.Runtime.Serialization.StreamingContext context) { Built = true; }
		}

		const string kPuzzleFsm = @"{""name"":""Puzzles"",""startState"":""Idle"",""states"":[
			 {""name"":""Idle"",""transitions"":[{""event"":""TOWER"",""to"":""Tower""},{""event"":""PIPE"",""to"":""Pipe""},{""event"":""ROTATE"",""to"":""Rotate""}]},
			 {""name"":""Tower"",""actions"":[{""type"":""FENVIBEX.MoM.Actions.DisplayTowerPuzzle"",""fields"":{""UseUniqueImage"":false,""Size"":""Height_4"",""DifficultyMin"":0,""DifficultyMax"":9}}],""transitions"":[{""event"":""BACK"",""to"":""Idle""}]},
			 {""name"":""Pipe"",""actions"":[{""type"":""FENVIBEX.MoM.Actions.DisplayPipePuzzle"",""fields"":{""DifficultyMin"":0,""DifficultyMax"":9}}],""transitions"":[{""event"":""BACK"",""to"":""Idle""}]},
			 {""name"":""Rotate"",""actions"":[{""type"":""FENVIBEX.MoM.Actions.DisplayRotatePuzzle"",""fields"":{""Difficulty"":3,""SymbolsUsed"":4}}],""transitions"":[{""event"":""BACK"",""to"":""Idle""}]}]}";

		static T PuzzleAction<T>(string state) where T : FsmStateAction
		{
			return (T)GameObject.Find("Puzzles").GetComponent<PlayMakerFSM>().Fsm.GetState(state).Actions[0];
		}

		static PuzzleDataBase PuzzleData(FsmStateAction action)
		{
			return (PuzzleDataBase)action.GetType().GetField("_data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(action);
		}

		static void BuildPuzzleScene()
		{
			new GameObject("Game").AddComponent<MoM_PuzzleManager>();
			var puzzles = new GameObject("Puzzles");
			puzzles.AddComponent<PlayMakerFSM>().LoadFromJson(kPuzzleFsm);
			puzzles.AddComponent<FsmSerializer>();
			Engine.Step();
		}

		[Fact]
		public void TowerPipeAndRotateProgressIsSavedAndRestored()
		{
			ResetWorld();
			BuildPuzzleScene();
			PlayMakerFSM fsm = GameObject.Find("Puzzles").GetComponent<PlayMakerFSM>();
			foreach (string kind in new[] { "TOWER", "PIPE", "ROTATE" })
			{
				fsm.SendEvent(kind);
				Engine.Step();
				fsm.SendEvent("BACK");
			}
			// Part way through each puzzle, as their managers record moves in the data.
			var tower = PuzzleAction<DisplayTowerPuzzle>("Tower");
			tower.CurrentLayout[2] = new List<int> { 0, 1 };
			tower.CurrentLayout[1] = new List<int>();
			PuzzleData(tower).TotalMoves = 1;
			var pipe = PuzzleAction<DisplayPipePuzzle>("Pipe");
			pipe.CurrentLayout[0] = new PipePuzzleManager.PuzzlePipeData.PipeTileData { PieceType = PipePuzzleManager.PuzzlePipeData.PipePuzzlePiece_Type.Cross_Piece, PieceOrientation = PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_270 };
			PuzzleData(pipe).TotalMoves = 2;
			var rotate = PuzzleAction<DisplayRotatePuzzle>("Rotate");
			rotate.CurrentLayout[1].DialOrientation = RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_240;
			PuzzleData(rotate).TotalMoves = 3;

			SavedPuzzle[] saved = MoM_PuzzleManager.Save().DeepClone();
			Assert.DoesNotContain(Debug.Lines, l => l.Contains("Unknown puzzle type"));

			Engine.Reset();
			BuildPuzzleScene();
			MoM_PuzzleManager.Load(saved);

			tower = PuzzleAction<DisplayTowerPuzzle>("Tower");
			Assert.Equal(new[] { 0, 1 }, tower.CurrentLayout[2]);
			Assert.Equal(1, tower.TotalMoves);
			pipe = PuzzleAction<DisplayPipePuzzle>("Pipe");
			Assert.Equal(PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_270, pipe.CurrentLayout[0].PieceOrientation);
			Assert.Equal(MoMDBManager.DB.GetRandomPipePuzzle(0, 9).Exit_Right, pipe.ExitRight);
			Assert.Equal(2, pipe.TotalMoves);
			rotate = PuzzleAction<DisplayRotatePuzzle>("Rotate");
			Assert.Equal(RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_240, rotate.CurrentLayout[1].DialOrientation);
			Assert.Equal(3, rotate.TotalMoves);
		}

		static void WriteSave(string path, GameSerializer.SerializedGame game)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (FileStream stream = File.Create(path))
			{
				new BinaryFormatter().Serialize(stream, game);
			}
		}

		[Fact]
		public void UpgradedSaveIsNamedAfterTheSavedScenario()
		{
			ResetWorld();
			new GameObject("Game").AddComponent<MoM_GameSerializer>();
			GameData.Initialize(NewGameModel());
			GameData.SaveGameData();
			WriteSave(GameSerializer.GetSaveFilePath(), new GameSerializer.SerializedGame());

			GameSerializer.UpgradeSaveFile();

			Assert.Equal(Localization.Get("SCENARIO_VIGIL", true), GameSerializer.GetSaveScenarioName());
		}

		[Fact]
		public void SaveInfoIsReadFromTheFileNamed()
		{
			ResetWorld();
			new GameObject("Game").AddComponent<MoM_GameSerializer>();
			// A copy elsewhere (e.g. a downloaded slot) while no local save exists.
			string other = s_dataDir + "/SavedGame/Download/MoM_SaveGame";
			WriteSave(other, new GameSerializer.SerializedGame { SaveGUID = "guid-42", Timestamp = 42, ScenarioName = "Vigil" });
			Assert.False(GameSerializer.DoesSaveFileExist());

			SaveLoadUtility.SerializedSaveDataInfo info = SaveLoadUtility.GetSaveDataInfo(other);

			Assert.Equal("guid-42", info.SlotGUID);
			Assert.Equal(42, info.Timestamp);
			Assert.Equal("Vigil", info.ScenarioName);
		}

		[Fact]
		public void LogLinesReadBackWhateverTheirInsertsAndBlankLines()
		{
			ResetWorld();
			Localization.LoadCSV("KEY,English\nLOG_TEST_FOUND,Found {0}\nLOG_TEST_OTHERS,{0} others\n", true);
			Localization.language = "English";

			// A packet whose insert was never resolved: the header must count only what is written.
			string line = MasterMessageCache.CompressMessage(new MoM_LocalizationPacket("LOG_TEST_FOUND", LocalizationFilterType.RandomInvestigator), 1);
			LogEntry entry = MasterMessageCache.DecompressMessage(line.TrimEnd('\n'));
			Assert.Equal("LOG_TEST_FOUND", entry.MessageKey);

			// A player-count insert with a delta of -1 (two players, so "1") reads back with its negative delta.
			GameData.Initialize(NewGameModel());
			var others = new MoM_LocalizationPacket("LOG_TEST_OTHERS", LocalizationFilterType.PlayerCount);
			others.Inserts[0].Delta = -1;
			others.ResolveLocalization();

			// A blank line in the log file is skipped.
			string log = s_dataDir + "/SavedGame/TestLog";
			Directory.CreateDirectory(Path.GetDirectoryName(log));
			File.WriteAllText(log, line + "\n" + MasterMessageCache.CompressKey("UI_CONFIRM", 1) + MasterMessageCache.CompressMessage(others, 1));
			MasterMessageCache.Load(log);
			Assert.Equal(3, MasterMessageCache.GetMessageCount(1));
			Assert.Equal("1 others", MasterMessageCache.GetMessages(1)[2].Message);
		}
	}
}
