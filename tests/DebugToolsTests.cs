using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using FENVIBEX.Tests;
using StateMachine;
using TorsaNix.Foundation;
using TorsaNix.UserInterface;
using TorsaNix.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The debug tools (typed command line, the debug hub and console of the TorsaNix delegate,
	/// GalterixTester), the enum state machine and the debug game of a scenario scene
	/// opened directly, each driven by the host as the engine would.
	/// </summary>
	public class DebugToolsTests
	{
		static void ResetWorld()
		{
			Engine.Reset();
			string dir = Path.Combine(Path.GetTempPath(), "debugtools-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
		}

		static void SetStatic(Type type, string field, object value)
		{
			type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform);
			return go;
		}

		static void PressAndRelease(params KeyCode[] keys)
		{
			foreach (KeyCode k in keys) Input.SetKey(k, true);
			Engine.Step();
			foreach (KeyCode k in keys) Input.SetKey(k, false);
			Engine.Step();
		}

		// ------------------------------------------------------------------ command line

		class Console
		{
			public UICommandLine Line;
			public UIInput Input;
			public UILabel Output;

			/// <summary>Types a line and submits it; returns what the output label gained.</summary>
			public string Type(string text)
			{
				string before = Output.text;
				Input.value = text;
				Input.Submit();
				return Output.text.Substring(before.Length);
			}
		}

		/// <summary>The console as its prefab would be: a sliding panel, the input (onSubmit calls OnSubmit) and the output label.</summary>
		static Console BuildConsole()
		{
			SetStatic(typeof(UICommandLine), "s_isOpen", false);
			GameObject go = new GameObject("CommandLine");
			Console c = new Console();
			c.Line = go.AddComponent<UICommandLine>();
			TweenPosition tween = go.AddComponent<TweenPosition>();
			tween.duration = 0.1f;
			tween.enabled = false;
			tween.onFinished.Add(new EventDelegate(c.Line, "OnTweenFinished"));
			GameObject input = Child(go, "Input");
			c.Input = input.AddComponent<UIInput>();
			c.Input.label = Child(input, "Label").AddComponent<UILabel>();
			c.Input.onSubmit.Add(new EventDelegate(c.Line, "OnSubmit"));
			c.Output = Child(go, "Output").AddComponent<UILabel>();
			InGameSceneHelper.SetField(c.Line, "_tweenShowHide", tween);
			InGameSceneHelper.SetField(c.Line, "_input", c.Input);
			InGameSceneHelper.SetField(c.Line, "_labelOutput", c.Output);
			Engine.Step();
			return c;
		}

		// Shift+` slides the console in and focuses its input once the tween ends; typed
		// lines are echoed with the answer. Outside a game every command gives the code's own
		// message. While the input has focus Shift+` types, it does not close; unfocused it closes.
		[Fact]
		public void CommandLineOpensOnShiftBackquoteAndAnswersTypedCommands()
		{
			ResetWorld();
			MoM_GameViewManager.ShowDebugInfo = false;
			Console c = BuildConsole();

			PressAndRelease(KeyCode.LeftShift, KeyCode.BackQuote);
			Assert.True(UICommandLine.IsOpen);
			Assert.True(Engine.RunUntil(() => c.Input.isSelected, 10));

			Assert.Equal("\r\ncl_showdebug 1", c.Type("cl_showdebug 1"));
			Assert.True(MoM_GameViewManager.ShowDebugInfo);
			Assert.Equal("", c.Input.value);
			Assert.Equal("\r\nCL_SHOWDEBUG\r\nInsufficent number of arguments provided. 0 given, expected 1.", c.Type("CL_SHOWDEBUG"));
			Assert.Equal("\r\ncl_teleport\r\nUnknown command", c.Type("cl_teleport"));
			string notNow = "\r\nThis command can only be executed during the investigator phase";
			Assert.Equal("\r\ncl_spawnmonster  1" + notNow, c.Type("cl_spawnmonster  1"));
			Assert.Equal("\r\ncl_printcollection" + notNow, c.Type("cl_printcollection"));
			Assert.EndsWith("\r\nThis command cannot be executed right now", c.Type("cl_save"));
			Assert.Equal("No command given", UICommandLine.ExecuteCommand());

			PressAndRelease(KeyCode.RightShift, KeyCode.BackQuote);
			Assert.True(UICommandLine.IsOpen);
			c.Input.isSelected = false;
			PressAndRelease(KeyCode.RightShift, KeyCode.BackQuote);
			Assert.False(UICommandLine.IsOpen);
			Engine.Run(5);
			Assert.False(c.Input.isSelected);
		}

		// In the investigator phase cl_spawnmonster spawns by id or asset name (any case) with the
		// optional name key, and refuses an unknown one; cl_printcollection logs each free count
		// (none left of the Ghoul); cl_showdebug 0 turns the info off, a
		// word is ignored; cl_save writes the save (the phase start's autosave is removed first).
		[Fact]
		public void CommandLineSpawnsAndSavesInTheInvestigatorPhase()
		{
			InGameSceneHelper.ResetWorld();
			var scene = InGameSceneHelper.Build(@"{'name':'Story','states':[
				{'name':'Idle','transitions':[{'event':'BEGIN SCENARIO','to':'Setup'}]},
				{'name':'Setup','actions':[{'type':'RevealTile','fields':{'Tile':'Map/Tile_Hall','FocusCamera':false}},{'type':'ForceEndCurrentPhase'}],'transitions':[{'event':'FINISHED','to':'Play'}]},
				{'name':'Play'}]}");
			InGameSceneHelper.StartGame(scene);
			Assert.Equal(GamePhase.Investigator, GameController.CurrentPhase);

			Assert.Equal("Successfully spawned a Ghoul", UICommandLine.ExecuteCommand("cl_spawnmonster", "2"));
			Assert.Equal("Successfully spawned a Ghoul", UICommandLine.ExecuteCommand("cl_spawnmonster", "GHOUL", "MONSTER_CULTIST"));
			Assert.Equal("MONSTER_CULTIST", MoM_MonsterManager.MostRecentMonster.MonsterName.Key);
			Assert.Equal(2, PlayMakerGlobals.Instance.Variables.GetFsmInt("MonsterCount").Value);
			Assert.Equal("Unable to spawn monster with id 2. Id is unknown or an insufficient number remain.", UICommandLine.ExecuteCommand("cl_spawnmonster", "2"));
			Assert.Equal("Unable to spawn monster with asset name Shade. Name is unknown or an insufficient number remain.", UICommandLine.ExecuteCommand("cl_spawnmonster", "Shade"));
			Assert.Equal("Unable to spawn monster with id 99. Id is unknown or an insufficient number remain.", UICommandLine.ExecuteCommand("cl_spawnmonster", "99"));
			Assert.Null(UICommandLine.ExecuteCommand("cl_printcollection"));
			Assert.Contains("Ghoul: 0", Debug.Lines);

			MoM_GameViewManager.ShowDebugInfo = true;
			Assert.Null(UICommandLine.ExecuteCommand("cl_showdebug", "on"));
			Assert.True(MoM_GameViewManager.ShowDebugInfo);
			Assert.Null(UICommandLine.ExecuteCommand("cl_showdebug", "0"));
			Assert.False(MoM_GameViewManager.ShowDebugInfo);

			File.Delete(GameData.GameDataPath);
			Assert.Null(UICommandLine.ExecuteCommand("cl_save"));
			Assert.True(File.Exists(GameData.GameDataPath));
		}

		// ------------------------------------------------------------------ debug hub, console, logging

		/// <summary>The application object with its delegate as the inspector sets it (console on, standard activation).</summary>
		static CoreApplicationDelegate BuildCoreApplication()
		{
			GameObject go = new GameObject("CoreApplication");
			go.SetActive(false);
			CoreApplicationDelegate d = go.AddComponent<CoreApplicationDelegate>();
			d.debugToolsParameters = new DebugToolsParameters { enableConsole = true, consoleSize = 3, useStandardActivation = true };
			go.AddComponent<CoreApplication>();
			go.SetActive(true);
			Engine.Step();
			return d;
		}

		static void Tap(float x, float y)
		{
			Input.SetMousePosition(new Vector3(x, y, 0f));
			Input.SetMouseButton(0, true);
			Engine.Step();
			Input.SetMouseButton(0, false);
			Engine.Step();
		}

		// Five quick taps in the top-right corner add the console tab to the community hub
		// (launching it); a tap elsewhere does not count. DisplayConsoleContent selects the console
		// tab a frame later; five more taps remove it.
		[Fact]
		public void FiveCornerTapsToggleTheDebugConsoleInTheCommunityHub()
		{
			ResetWorld();
			CoreApplicationDelegate d = BuildCoreApplication();
			CommunityHub hub = CoreApplication.Instance.CommunityHub;
			Assert.Contains("[CoreApplicationDelegate] Set IsApplicationActive booted:False", Debug.Lines);

			for (int i = 0; i < 4; i++) Tap(1900f, 1070f);
			Tap(960f, 1070f);
			Assert.False(d.IsCommunityHubDebugContentDisplayed);
			Tap(1900f, 1070f);
			Assert.True(d.IsCommunityHubDebugContentDisplayed);
			Assert.True(CoreApplication.Instance.CommunityHubLauncher.IsCommunityHubLaunched);
			ConsoleContent console = Assert.IsType<ConsoleContent>(Assert.Single(hub.Contents));

			hub.AddContent(new SeparatorContent());
			hub.CommunityHubLayout.SelectTabContent(hub.Contents[1]);
			d.DisplayConsoleContent();
			Engine.Step();
			Assert.Same(console, hub.CommunityHubLayout.SelectedContent);

			for (int i = 0; i < 5; i++) Tap(1900f, 1070f);
			Assert.False(d.IsCommunityHubDebugContentDisplayed);
			Assert.DoesNotContain(console, hub.Contents);
		}

		// Logging: a failed GalterixTester test is logged under "module-code"; a fatal report
		// throws after logging; a passed test builds no lazy message; a handler of the game's
		// replaces all of it. FENVIBEXDebug and DebugBehaviour errors reach the log in every build,
		// with the stack-trace setting put back.
		[Fact]
		public void GalterixTesterAndDebugLogsReportFailures()
		{
			ResetWorld();
			try
			{
				int built = 0;
				Assert.True(GalterixTester.Test(true, GalterixLogger.Severity.Error, "Store", () => { built++; return "never"; }));
				Assert.Equal(0, built);
				Assert.False(GalterixTester.Test(false, GalterixLogger.Severity.Warning, "Store", "low stock", 0));
				Assert.Contains("Store-0", Debug.Lines.Last());
				Exception e = Assert.Throws<Exception>(() => GalterixTester.ReportFatal("Store", "ledger lost", 9));
				Assert.Equal("Store-9 - ledger lost", e.Message);

				List<string> handled = new List<string>();
				GalterixTester.FailedConditionHandler = (s, m, msg, code) => handled.Add(s + " " + m + " " + msg);
				int lines = Debug.Lines.Count;
				GalterixTester.ReportFatal("Store", "caught");
				Assert.Equal(new[] { "Fatal Store caught" }, handled);
				Assert.Equal(lines, Debug.Lines.Count);
			}
			finally
			{
				GalterixTester.FailedConditionHandler = null;
			}

			Application.SetStackTraceLogType(LogType.Error, StackTraceLogType.ScriptOnly);
			FENVIBEXDebug.LogErrorFormat(StackTraceLogType.Full, "{0} broke", "save");
			DebugBehaviour.LogError("bundle missing");
			Assert.Contains("save broke", Debug.Lines[Debug.Lines.Count - 2]);
			Assert.Contains("bundle missing", Debug.Lines.Last());
			Assert.Equal(StackTraceLogType.ScriptOnly, Application.GetStackTraceLogType(LogType.Error));
		}

		// ------------------------------------------------------------------ state machine

		public enum DoorState { Closed, Opening, Open }

		/// <summary>A component of the game's kind: its states are methods named after DoorState.</summary>
		public class Door : StateMachineBehaviour
		{
			public List<string> Calls = new List<string>();
			public int OpenUpdates;

			void Awake() { Initialize<DoorState>(); }
			public void Go(DoorState s) { ChangeState(s); }
			public void BadInitialize() { Initialize<int>(); }

			void Closed_Enter() { Calls.Add("Closed_Enter"); }
			void Closed_Exit() { Calls.Add("Closed_Exit"); }
			IEnumerator Opening_Enter()
			{
				Calls.Add("Opening_Enter");
				yield return new WaitForSeconds(0.2f);
				Calls.Add("Opening_Entered");
			}
			void Opening_Update() { Calls.Add("Opening_Update"); }
			void Open_Enter() { Calls.Add("Open_Enter"); }
			void Open_Update() { OpenUpdates++; }
		}

		// The engine (added by RequireComponent) finds the state methods by name. A state
		// with plain Exit/Enter changes at once; an Enter coroutine keeps the state "in transition"
		// (no Update) until it ends; Update then runs each frame. Changing to the same state does
		// nothing; a non-enum type and an unknown state are refused.
		[Fact]
		public void StateMachineComponentChangesStateThroughItsNamedMethods()
		{
			ResetWorld();
			Door door = new GameObject("Door").AddComponent<Door>();
			Assert.NotNull(door.GetComponent<StateMachineEngine>());
			Assert.Null(door.GetState());

			door.Go(DoorState.Closed);
			Assert.Equal(DoorState.Closed, door.GetState());
			door.Go(DoorState.Closed);
			Assert.Equal(new[] { "Closed_Enter" }, door.Calls);

			door.Go(DoorState.Opening);
			Assert.Equal(DoorState.Opening, door.GetState());
			Engine.Run(3);
			Assert.Equal(new[] { "Closed_Enter", "Closed_Exit", "Opening_Enter" }, door.Calls);
			Engine.Run(5);
			Assert.Equal("Opening_Entered", door.Calls[3]);
			Assert.Contains("Opening_Update", door.Calls);

			door.Go(DoorState.Open);
			Engine.Run(4);
			Assert.Equal(DoorState.Open, door.GetState());
			Assert.Equal(4, door.OpenUpdates);

			Assert.Throws<ArgumentException>(() => door.BadInitialize());
			Assert.Throws<ArgumentException>(() => door.stateMachine.ChangeState(GamePhase.Setup));
		}

		// ------------------------------------------------------------------ debug game

		// The VIGIL_V1 variant scene opened directly, holding the persistent object and
		// GameData with its inspector investigators, starts a debug game of that scenario and
		// variant once start-up has the database; start-up leaves the scene as it is.
		[Fact]
		public void ScenarioSceneOpenedDirectlyStartsADebugGame()
		{
			ResetWorld();
			Environment.SetEnvironmentVariable(AssetBundles.AssetBundleManager.kServerOverrideVariable, Application.streamingAssetsPath);
			SetStatic(typeof(GameData), "s_model", null);
			InGameSceneHelper.ForgetDatabase();
			MoMDatabase db = Resources.Load<MoMDatabase>("Database/Database");
			List<InvestigatorModel> investigators = db.Investigators.Skip(1).Take(3).ToList();
			Engine.RegisterScene("VIGIL_V1", () =>
			{
				Program.BuildStartScene();
				GameObject data = new GameObject("GameData");
				data.SetActive(false);
				InGameSceneHelper.SetField(data.AddComponent<GameData>(), "_debugInvestigators", investigators);
				data.SetActive(true);
			});
			SceneManager.LoadScene("VIGIL_V1");
			Assert.False(GameData.IsInitialized);

			Assert.True(Engine.RunUntil(() => GameData.IsInitialized, 300));
			Assert.True(GameData.IsDebugGame);
			Assert.Equal(1, GameData.Scenario.Id);
			Assert.Equal("VIGIL_V1", GameData.ScenarioVariant.name);
			Assert.Equal(investigators, MoM_InvestigatorManager.Investigators);
			Assert.Equal(3, GameData.PlayerCount);
			Engine.Run(30);
			Assert.Equal("VIGIL_V1", SceneManager.GetActiveScene().name);
		}
	}
}
