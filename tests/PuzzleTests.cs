using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FENVIBEX.MoM;
using FENVIBEX.MoM.Actions;
using FENVIBEX.Tests;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The six puzzles, each opened by its Display*Puzzle action in a scenario FSM and played through
	/// the pieces' own NGUI handlers. The host builds what the scene and the puzzle prefabs would
	/// hold: PuzzleViewController, MoM_PuzzleManager, each view with its manager and piece prefabs
	/// (prefabs live under an inactive root, as assets that are not in the scene).
	/// </summary>
	public class PuzzleTests
	{
		public PuzzleTests()
		{
			string dir = Path.Combine(Path.GetTempPath(), "puzzle-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
		}

		// ------------------------------------------------------------------ host helpers

		static GameObject Obj(string name, GameObject parent = null, float x = 0f, float y = 0f)
		{
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent.transform, false);
			go.transform.localPosition = new Vector3(x, y, 0f);
			return go;
		}

		/// <summary>A short tween, off until the code plays it; onFinished calls the method, as set in a prefab.</summary>
		static T Tween<T>(GameObject go, MonoBehaviour target = null, string method = null) where T : UITweener
		{
			T t = go.AddComponent<T>();
			t.duration = 0.1f;
			t.enabled = false;
			if (target != null) t.onFinished.Add(new EventDelegate(target, method));
			return t;
		}

		static UIButton Button(GameObject parent, string name, MonoBehaviour target, string method)
		{
			UIButton b = Obj(name, parent).AddComponent<UIButton>();
			b.onClick.Add(new EventDelegate(target, method));
			return b;
		}

		static void SetPrivate(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}

		static Material Mat() { return new Material((Shader)null); }

		class Host
		{
			public GameObject Prefabs;
			public PuzzleViewController Controller;
			public PlayMakerFSM Fsm;
			public string State { get { return Fsm.ActiveStateName; } }
			public DisplayPuzzleBase Action { get { return (DisplayPuzzleBase)Fsm.Fsm.GetState("Puzzle").Actions[0]; } }
		}

		/// <summary>The scene's camera, UI root, puzzle controller and puzzle manager, and an inactive root for prefabs.</summary>
		static Host Scene()
		{
			Engine.Reset();
			Input.multiTouchEnabled = true;
			InGameSceneHelper.LoadShippedDatabase();
			GameObject cam = Obj("Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			Obj("UI Root");
			Obj("PuzzleManager").AddComponent<MoM_PuzzleManager>();
			Host h = new Host();
			h.Controller = Obj("PuzzleViewController").AddComponent<PuzzleViewController>();
			h.Prefabs = Obj("Prefabs");
			h.Prefabs.SetActive(false);
			return h;
		}

		/// <summary>A view prefab with its labels, completion effect and slide tween.</summary>
		static T View<T>(Host h, out GameObject tween) where T : PuzzleViewBase
		{
			GameObject go = Obj(typeof(T).Name, h.Prefabs);
			T view = go.AddComponent<T>();
			view.LabelTotalMoves = Obj("TotalMoves", go).AddComponent<UILabel>();
			view.LabelCurMoves = Obj("CurMoves", go).AddComponent<UILabel>();
			view.LabelAbilityType = Obj("Ability", go).AddComponent<UILabel>();
			view.PuzzleCompletedPrefab = Obj("Completed", h.Prefabs);
			tween = Obj("Tween", go);
			return view;
		}

		/// <summary>The scenario FSM: state Puzzle runs the action; DONE goes to Solved, FAIL to Failed, RETRY back.</summary>
		static void Scenario(Host h, string actionType, string fields)
		{
			string json = "{\"name\":\"Scenario\",\"states\":[" +
				"{\"name\":\"Puzzle\",\"actions\":[{\"type\":\"FENVIBEX.MoM.Actions." + actionType + "\",\"fields\":{" +
				"\"CompletedEvent\":\"DONE\",\"FailEvent\":\"FAIL\",\"AbilityType\":\"Lore\"," + fields + "}}]," +
				"\"transitions\":[{\"event\":\"DONE\",\"to\":\"Solved\"},{\"event\":\"FAIL\",\"to\":\"Failed\"}]}," +
				"{\"name\":\"Solved\"}," +
				"{\"name\":\"Failed\",\"transitions\":[{\"event\":\"RETRY\",\"to\":\"Puzzle\"}]}]}";
			h.Fsm = Obj("Scenario").AddComponent<PlayMakerFSM>();
			h.Fsm.LoadFromJson(json);
			Engine.Run(6);
		}

		static T Open<T>(Host h) where T : PuzzleViewBase
		{
			T view = h.Controller.CurrentPuzzle as T;
			Assert.NotNull(view);
			return view;
		}

		/// <summary>Press, drag, move over the target, let go: the gesture NGUI sends a dragged piece.</summary>
		static void DragOnto(Component piece, GameObject target)
		{
			UICamera.Press(piece.gameObject, true);
			UICamera.Drag(piece.gameObject, new Vector2(10f, 0f));
			UICamera.DragOver(target);
			UICamera.Press(piece.gameObject, false);
			Engine.Run(6);
		}

		static void SolvedAndReported(Host h, PuzzleViewBase view)
		{
			Assert.True(Engine.RunUntil(() => h.State == "Solved", 600));
			Assert.Null(h.Controller.CurrentPuzzle);
			Assert.Null(MoM_PuzzleManager.GetSavedPuzzle(h.Action));
			Assert.True(Input.multiTouchEnabled);
			Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception") || l.StartsWith("Error"));
		}

		// ------------------------------------------------------------------ lock puzzle

		static GameObject LockPiecePrefab(Host h, string name)
		{
			GameObject go = Obj(name, h.Prefabs);
			LockPuzzlePiece p = go.AddComponent<LockPuzzlePiece>();
			p.PuzzleSprite = go.AddComponent<UISprite>();
			p.TweenPos = Tween<TweenPosition>(go);
			return go;
		}

		static void LockPrefabs(Host h)
		{
			LockPuzzleView view = View<LockPuzzleView>(h, out GameObject tween);
			view.ViewTween = Tween<TweenPosition>(tween);
			view.PuzzleBackground = Obj("Background", view.gameObject).AddComponent<UITexture>();
			GameObject lockGo = Obj("Lock", tween);
			LockPuzzleManager m = lockGo.AddComponent<LockPuzzleManager>();
			m.xSpaceValue = 100f;
			m.ySpaceValue = 100f;
			m.SocketPrefab = Obj("Socket", h.Prefabs);
			m.SocketPrefab.AddComponent<LockPuzzleSocket>();
			m.SocketGridParent = Obj("Grid", lockGo);
			m.PuzzlePieceParent = Obj("Pieces", lockGo);
			m.PuzzlePiece_Size2 = LockPiecePrefab(h, "Piece2");
			m.PuzzlePiece_Size3 = LockPiecePrefab(h, "Piece3");
			m.GoalSocket = Obj("Goal", lockGo, 600f, 300f).AddComponent<LockPuzzleSocket>();
			m.LabelReferenceID = Obj("ReferenceID", lockGo).AddComponent<UILabel>();
			view.LockPuzzle = m;
			h.Controller.LockPuzzlePrefab = view.gameObject;
		}

		static void Slide(LockPuzzlePiece piece, float dx, float dy)
		{
			UICamera.Press(piece.gameObject, true);
			UICamera.Drag(piece.gameObject, new Vector2(dx, dy));
			UICamera.Press(piece.gameObject, false);
			Engine.Run(6);
		}

		// Lock_1: goal piece on the exit row, held by a vertical block that the block under it keeps
		// from sliding down. Sliding the vertical block first is refused (it stays, no move); then
		// the lower block moves right, the vertical block down, and the goal piece out.
		[Fact]
		public void LockPuzzleIsSolvedOnceTheExitRowIsClear()
		{
			Host h = Scene();
			LockPrefabs(h);
			Scenario(h, "DisplayLockPuzzle", "\"DifficultyMin\":1,\"DifficultyMax\":1,\"PuzzleSkin\":\"Wooden\"");
			LockPuzzleView view = Open<LockPuzzleView>(h);
			Assert.Equal("ID: Lock_1", view.LockPuzzle.LabelReferenceID.text);
			LockPuzzlePiece[] pieces = view.LockPuzzle.PuzzlePieceParent.GetComponentsInChildren<LockPuzzlePiece>().OrderBy(p => p.PieceNum).ToArray();
			Assert.Equal(4, pieces.Length);

			Slide(pieces[1], 0f, -200f);
			Assert.Equal(4, pieces[1].PiecePosY);
			Assert.Equal("0", view.LabelTotalMoves.text);

			Slide(pieces[2], 200f, 0f);
			Slide(pieces[1], 0f, -200f);
			Assert.Equal(4, pieces[2].PiecePosX);
			Assert.Equal(2, pieces[1].PiecePosY);
			Slide(pieces[0], 600f, 0f);
			Assert.Equal("3", view.LabelTotalMoves.text);

			SolvedAndReported(h, view);
		}

		// A piece at x = 6 lies outside the 6x6 grid: it is refused with an error instead of
		// indexing past the grid, and every piece made is listed once (the goal piece was listed
		// twice, the others through both the caller and the maker).
		[Fact]
		public void LockPuzzleRefusesPieceOutsideGridAndListsEachPieceOnce()
		{
			Host h = Scene();
			LockPrefabs(h);
			LockPuzzleManager.LockPuzzleData data = new LockPuzzleManager.LockPuzzleData
			{
				ReferenceID = "Edge",
				PuzzlePieces = new[]
				{
					new LockPuzzlePiece.PuzzlePieceData { PieceLength = 2, PiecePosX = 0, PiecePosY = 3, IsGoalPiece = true },
					new LockPuzzlePiece.PuzzlePieceData { PieceLength = 2, PiecePosX = 6, PiecePosY = 0 },
					new LockPuzzlePiece.PuzzlePieceData { PieceLength = 2, PiecePosX = 5, PiecePosY = 2, Orientation = LockPuzzlePiece.DragDirection.Vertical },
				}
			};
			PuzzleViewController.StartLockPuzzle(data, null);
			LockPuzzleView view = Open<LockPuzzleView>(h);
			Assert.Contains(Debug.Lines, l => l.Contains("Puzzle piece location larger than grid: (6,0)"));
			FieldInfo list = typeof(LockPuzzleManager).GetField("_puzzlePieces", BindingFlags.Instance | BindingFlags.NonPublic);
			List<LockPuzzlePiece> listed = (List<LockPuzzlePiece>)list.GetValue(view.LockPuzzle);
			Assert.Equal(2, listed.Count);
			Assert.Equal(2, listed.Distinct().Count());
		}

		// ------------------------------------------------------------------ code puzzle

		static void CodePrefabs(Host h)
		{
			CodePuzzleView view = View<CodePuzzleView>(h, out GameObject tween);
			view.ViewTween = Tween<TweenPosition>(tween);
			GameObject codeGo = Obj("Code", tween);
			CodePuzzleManager m = codeGo.AddComponent<CodePuzzleManager>();

			GameObject piece = Obj("CodePiece", h.Prefabs);
			CodePuzzleCodePiece cp = piece.AddComponent<CodePuzzleCodePiece>();
			cp.SpriteNumberBlock = piece.AddComponent<UISprite>();
			GameObject socket = Obj("GuessSocket", h.Prefabs);
			socket.AddComponent<CodePuzzleGuessSocket>();
			GameObject marker = Obj("Marker", h.Prefabs);
			marker.AddComponent<UISprite>();
			GameObject attempt = Obj("GuessAttempt", h.Prefabs);
			CodePuzzleGuessAttempt ga = attempt.AddComponent<CodePuzzleGuessAttempt>();
			ga.GuessTable = Obj("Guess", attempt).AddComponent<UITable>();
			ga.ResultsTable = Obj("Results", attempt).AddComponent<UITable>();
			ga.ResultIndicatorPrefab = marker;
			ga.GuessPiecePrefab = piece;

			GameObject trayGo = Obj("PieceManager", codeGo);
			CodePuzzleCodePieceManager tray = trayGo.AddComponent<CodePuzzleCodePieceManager>();
			tray.CodePiecePrefab = piece;
			tray.CodePieceGrid = Obj("Tray", trayGo).AddComponent<UIGrid>();
			tray.DragDropVisual = Obj("DragVisual", trayGo).AddComponent<UISprite>();
			GameObject socketsGo = Obj("SocketManager", codeGo);
			CodePuzzleGuessSocketManager sockets = socketsGo.AddComponent<CodePuzzleGuessSocketManager>();
			sockets.GuessSocketPrefab = socket;
			sockets.GuessSocketGrid = Obj("Sockets", socketsGo).AddComponent<UIGrid>();
			sockets.CodePieceManager = tray;
			sockets.CodePuzzleManager = m;
			tray.SocketManager = sockets;
			Button(codeGo, "GuessButton", sockets, "AttemptGuess");

			m.CodePieceManager = tray;
			m.GuessSocketManager = sockets;
			m.GuessHistoryTable = Obj("History", codeGo).AddComponent<UITable>();
			m.GuessAttemptPrefab = attempt;
			m.GuessScrollView = Obj("Scroll", codeGo).AddComponent<UIScrollView>();
			view.CodePuzzle = m;
			h.Controller.CodePuzzlePrefab = view.gameObject;
		}

		static void Enter(CodePuzzleView view, params int[] symbols)
		{
			CodePuzzleCodePiece[] tray = view.CodePuzzle.CodePieceManager.CodePieceGrid.GetComponentsInChildren<CodePuzzleCodePiece>();
			foreach (int s in symbols) UICamera.Click(tray.First(p => p.CodePieceValue == s).gameObject);
		}

		static void Guess(CodePuzzleView view)
		{
			UICamera.Click(view.CodePuzzle.transform.Find("GuessButton").gameObject);
			Engine.Step();
		}

		// Code "102" from the action: guess 0,1,2 gets 1 exact and 2 close; a guess with an empty
		// socket is refused; 1,0,2 solves it.
		[Fact]
		public void CodePuzzleGivesFeedbackAndIsSolvedByTheCode()
		{
			Host h = Scene();
			CodePrefabs(h);
			Scenario(h, "DisplayCodePuzzle", "\"SolutionSize\":3,\"SymbolSize\":4,\"PuzzleSkin\":\"CombinationLock\",\"PredeterminedSolution\":\"102\"");
			CodePuzzleView view = Open<CodePuzzleView>(h);

			Enter(view, 0, 1, 2);
			Guess(view);
			UISprite[] markers = view.CodePuzzle.GuessHistoryTable.GetComponentsInChildren<UISprite>()
				.Where(s => s.GetComponent<CodePuzzleCodePiece>() == null).ToArray();
			Assert.Equal(new[] { "correctSocket", "correctSymbol", "correctSymbol" }, markers.Select(s => s.spriteName).ToArray());
			Assert.Equal("1", view.LabelTotalMoves.text);

			Enter(view, 1, 0);
			Guess(view);
			Assert.Equal("1", view.LabelTotalMoves.text);

			Enter(view, 2);
			Guess(view);
			Assert.Equal("2", view.LabelTotalMoves.text);
			SolvedAndReported(h, view);
		}

		// A socketed piece dragged and dropped back onto its own socket stays there with its symbol.
		[Fact]
		public void CodePieceDroppedOnItsOwnSocketStays()
		{
			Host h = Scene();
			CodePrefabs(h);
			Scenario(h, "DisplayCodePuzzle", "\"SolutionSize\":3,\"SymbolSize\":4,\"PuzzleSkin\":\"CombinationLock\",\"PredeterminedSolution\":\"102\"");
			CodePuzzleView view = Open<CodePuzzleView>(h);
			Enter(view, 2);
			CodePuzzleGuessSocket socket = view.CodePuzzle.GuessSocketManager.GuessSocketGrid.GetComponentsInChildren<CodePuzzleGuessSocket>()[0];
			Assert.True(socket.IsOccupied);

			DragOnto(socket.SocketedPiece, socket.gameObject);
			Assert.True(socket.IsOccupied);
			Assert.Equal(2, socket.SocketValue);
			Assert.Single(socket.GetComponentsInChildren<CodePuzzleCodePiece>());
		}

		// ------------------------------------------------------------------ slide / picture puzzle

		static GameObject SlideGrid(Host h, string name, int count)
		{
			GameObject go = Obj(name, h.Prefabs);
			PicturePuzzleManager m = go.AddComponent<PicturePuzzleManager>();
			m.PuzzleMatOpaque = Mat();
			m.PuzzleMatTransparent = Mat();
			m.CompletedImage = Obj("Completed", go).AddComponent<MeshRenderer>();
			m.CompletedTween = Tween<TweenRotation>(m.CompletedImage.gameObject);
			SetPrivate(m, "_swapHighlight", Obj("Highlight", go).AddComponent<UISprite>());
			m.PuzzlePieces = new List<PicturePuzzlePiece>();
			for (int i = 0; i < count; i++)
			{
				GameObject pg = Obj("Piece" + i, go, 100f * (i % 3), -100f * (i / 3));
				PicturePuzzlePiece p = pg.AddComponent<PicturePuzzlePiece>();
				pg.AddComponent<UISprite>();
				pg.AddComponent<BoxCollider>();
				p.TileMesh = pg.AddComponent<MeshRenderer>();
				p.TweenPos = Tween<TweenPosition>(pg, p, "DoneTweening");
				m.PuzzlePieces.Add(p);
			}
			return go;
		}

		static void SlidePrefabs(Host h)
		{
			PicturePuzzleView view = View<PicturePuzzleView>(h, out GameObject tween);
			view.ViewTween = Tween<TweenPosition>(tween);
			view.PicturePuzzle3x3Prefab = SlideGrid(h, "Picture3x3", 9);
			Button(view.gameObject, "Close", view, "Hide");
			h.Controller.PicturePuzzlePrefab = view.gameObject;
		}

		// Slide_3x3_1 has pieces 0/3 and 5/8 swapped. Dropping piece 3 on piece 8 (not a neighbour)
		// is refused; swapping 3 with 0 and 8 with 5 restores the picture.
		[Fact]
		public void SlidePuzzleIsSolvedBySwappingNeighbours()
		{
			Host h = Scene();
			SlidePrefabs(h);
			Scenario(h, "DisplaySlidePuzzle", "\"Size\":\"Puzzle3x3\",\"DifficultyMin\":1,\"DifficultyMax\":1");
			PicturePuzzleView view = Open<PicturePuzzleView>(h);
			PicturePuzzlePiece[] p = view.GetComponentsInChildren<PicturePuzzlePiece>().OrderBy(x => x.StartingPieceNum).ToArray();
			Assert.Equal(0, p[3].Index);

			DragOnto(p[3], p[8].gameObject);
			Assert.Equal(0, p[3].Index);
			Assert.Equal("0", view.LabelTotalMoves.text);

			DragOnto(p[3], p[0].gameObject);
			DragOnto(p[8], p[5].gameObject);
			Assert.Equal(3, p[3].Index);
			Assert.Equal("2", view.LabelTotalMoves.text);
			SolvedAndReported(h, view);
		}

		// No 3x2 slide puzzle is in the database: the action fails without opening a puzzle (it
		// used to start one on empty data), and entering the state again fails the same way.
		[Fact]
		public void PuzzleWithoutLayoutFailsWithoutOpeningEvenOnRetry()
		{
			Host h = Scene();
			SlidePrefabs(h);
			Scenario(h, "DisplaySlidePuzzle", "\"Size\":\"Puzzle3x2\",\"DifficultyMin\":1,\"DifficultyMax\":1");
			Assert.Equal("Failed", h.State);
			Assert.True(Input.multiTouchEnabled);

			h.Fsm.SendEvent("RETRY");
			Engine.Run(2);
			Assert.Equal("Failed", h.State);
			Assert.Null(h.Controller.CurrentPuzzle);
			Assert.True(Input.multiTouchEnabled);
			Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception"));
		}

		// Closing an unsolved puzzle sends the fail event; the puzzle stays registered with its
		// moves, and entering the state again reopens that same layout.
		[Fact]
		public void ClosedPuzzleFailsAndResumesWithItsLayout()
		{
			Host h = Scene();
			SlidePrefabs(h);
			Scenario(h, "DisplaySlidePuzzle", "\"Size\":\"Puzzle3x3\",\"DifficultyMin\":1,\"DifficultyMax\":1");
			PicturePuzzleView view = Open<PicturePuzzleView>(h);
			PicturePuzzlePiece[] p = view.GetComponentsInChildren<PicturePuzzlePiece>().OrderBy(x => x.StartingPieceNum).ToArray();
			DragOnto(p[3], p[0].gameObject);

			UICamera.Click(view.transform.Find("Close").gameObject);
			Assert.True(Engine.RunUntil(() => h.State == "Failed", 60));
			Assert.Null(h.Controller.CurrentPuzzle);
			Assert.NotNull(MoM_PuzzleManager.GetSavedPuzzle(h.Action));
			Assert.Equal(1, ((DisplaySlidePuzzle)h.Action).TotalMoves);

			h.Fsm.SendEvent("RETRY");
			Engine.Run(2);
			view = Open<PicturePuzzleView>(h);
			Assert.Equal("1", view.LabelTotalMoves.text);
			Assert.Equal(new[] { 0, 1, 2, 3, 4, 8, 6, 7, 5 }, ((DisplaySlidePuzzle)h.Action).CurrentLayout);
		}

		// A scenario whose closed slide puzzle leads straight to a pipe puzzle: the pipe puzzle
		// opened from the closing callback stays open as the current puzzle.
		[Fact]
		public void PuzzleOpenedWhenAnotherClosesStaysOpen()
		{
			Host h = Scene();
			SlidePrefabs(h);
			PipePrefabs(h);
			h.Fsm = Obj("Scenario").AddComponent<PlayMakerFSM>();
			h.Fsm.LoadFromJson("{\"name\":\"Scenario\",\"states\":[" +
				"{\"name\":\"Slide\",\"actions\":[{\"type\":\"FENVIBEX.MoM.Actions.DisplaySlidePuzzle\",\"fields\":{\"FailEvent\":\"FAIL\",\"Size\":\"Puzzle3x3\",\"DifficultyMin\":1,\"DifficultyMax\":1}}]," +
				"\"transitions\":[{\"event\":\"FAIL\",\"to\":\"Pipe\"}]}," +
				"{\"name\":\"Pipe\",\"actions\":[{\"type\":\"FENVIBEX.MoM.Actions.DisplayPipePuzzle\",\"fields\":{\"DifficultyMin\":1,\"DifficultyMax\":1,\"PuzzleSkin\":\"Pipes\"}}]}]}");
			Engine.Run(6);
			PicturePuzzleView slide = Open<PicturePuzzleView>(h);

			UICamera.Click(slide.transform.Find("Close").gameObject);
			Assert.True(Engine.RunUntil(() => h.State == "Pipe", 60));
			Engine.Run(6);
			PipePuzzleView pipe = Open<PipePuzzleView>(h);
			Assert.True(pipe != null && pipe.gameObject.activeInHierarchy);
			Assert.True(slide == null);
		}

		// ------------------------------------------------------------------ tower puzzle

		static void TowerPrefabs(Host h)
		{
			TowerPuzzleView view = View<TowerPuzzleView>(h, out GameObject tween);
			view.ViewTween = Tween<TweenPosition>(tween);
			view.Zones = new TowerPuzzleZone[3];
			for (int z = 0; z < 3; z++)
			{
				GameObject zg = Obj("Zone" + z, tween, 300f * z, 0f);
				TowerPuzzleZone zone = zg.AddComponent<TowerPuzzleZone>();
				zone.BottomPieceLocation = Obj("Bottom", zg).transform;
				zone.SpriteHighlight = Obj("Highlight", zg).AddComponent<UISprite>();
				view.Zones[z] = zone;
			}
			GameObject tower = Obj("Tower4", h.Prefabs);
			TowerPuzzleManager m = tower.AddComponent<TowerPuzzleManager>();
			m.PuzzleMatOpaque = Mat();
			m.PuzzleMatTransparent = Mat();
			m.PuzzlePieces = new List<TowerPuzzlePiece>();
			for (int i = 0; i < 4; i++)
			{
				GameObject pg = Obj("Piece" + i, tower);
				TowerPuzzlePiece p = pg.AddComponent<TowerPuzzlePiece>();
				pg.AddComponent<UISprite>();
				p.TowerPieceNum = i;
				p.TileMesh = pg.AddComponent<MeshRenderer>();
				p.PuzzlePieceCollider = pg.AddComponent<BoxCollider>();
				p.TweenPos = Tween<TweenPosition>(pg);
				m.PuzzlePieces.Add(p);
			}
			view.TowerPrefab_4Height = tower;
			h.Controller.TowerPuzzlePrefab = view.gameObject;
		}

		// Tower_4_1: zones hold [2,3], [1], [0] (top first). Piece 1 may not go on piece 0 (the
		// drop was accepted before isValidZone was called); piece 1 then piece 0 on the first zone
		// build the tower.
		[Fact]
		public void TowerPuzzleIsSolvedAndRefusesLargerPieceOnSmaller()
		{
			Host h = Scene();
			TowerPrefabs(h);
			Scenario(h, "DisplayTowerPuzzle", "\"Size\":\"Height_4\",\"DifficultyMin\":1,\"DifficultyMax\":1,\"UseUniqueImage\":false");
			TowerPuzzleView view = Open<TowerPuzzleView>(h);
			TowerPuzzlePiece[] p = view.GetComponentsInChildren<TowerPuzzlePiece>().OrderBy(x => x.TowerPieceNum).ToArray();
			TowerPuzzleZone[] z = view.Zones;
			Assert.Same(z[1], p[1].CurZone);

			DragOnto(p[1], z[2].gameObject);
			Assert.Same(z[1], p[1].CurZone);
			Assert.Equal(new List<int> { 0 }, z[2].GetTowerPieces());
			Assert.Equal("0", view.LabelTotalMoves.text);

			DragOnto(p[1], z[0].gameObject);
			DragOnto(p[0], z[0].gameObject);
			Assert.Equal(new List<int> { 0, 1, 2, 3 }, z[0].GetTowerPieces());
			Assert.Equal("2", view.LabelTotalMoves.text);
			SolvedAndReported(h, view);
		}

		// ------------------------------------------------------------------ rotate puzzle

		static void RotatePrefabs(Host h)
		{
			RotatePuzzleView view = View<RotatePuzzleView>(h, out GameObject tween);
			view.ViewTween = Tween<TweenPosition>(tween);
			Button(view.gameObject, "Right", view, "OnRotateRightClicked");
			Button(view.gameObject, "Left", view, "OnRotateLeftClicked");
			GameObject rotate = Obj("Rotate", h.Prefabs);
			RotatePuzzleManager m = rotate.AddComponent<RotatePuzzleManager>();
			m.CompletionAnimator = rotate.AddComponent<Animator>();
			m.SymbolImages = new List<UISprite>();
			m.PuzzleDials = new List<RotatePuzzleDial>();
			for (int i = 0; i < 4; i++)
			{
				GameObject dg = Obj("Dial" + i, rotate);
				RotatePuzzleDial d = dg.AddComponent<RotatePuzzleDial>();
				d.TweenPos = Tween<TweenPosition>(dg, d, "DoneTweening");
				GameObject tex = Obj("Texture", dg);
				d.DialTexture = tex.AddComponent<UITexture>();
				d.TweenRot = Tween<TweenRotation>(tex, d, "DoneTweening");
				d.Symbols = Enumerable.Range(0, 6).Select(s => Obj("Symbol" + s, dg).AddComponent<UISprite>()).ToArray();
				m.PuzzleDials.Add(d);
			}
			view.RotatePuzzlePrefab = rotate;
			h.Controller.RotatePuzzlePrefab = view.gameObject;
		}

		// TestPuzzle's Start builds a rotate puzzle from its inspector values and opens it in the
		// scene's puzzle controller.
		[Fact]
		public void TestPuzzleOpensARotatePuzzleOnStart()
		{
			Host h = Scene();
			RotatePrefabs(h);
			TestPuzzle test = Obj("TestPuzzle").AddComponent<TestPuzzle>();
			test.PuzzleSkin = RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin.Stone;
			test.Difficulty = 3;
			test.SymbolsUsed = 4;
			Assert.Null(h.Controller.CurrentPuzzle);
			Engine.Run(3);

			RotatePuzzleDial[] dials = Open<RotatePuzzleView>(h).GetComponentsInChildren<RotatePuzzleDial>();
			Assert.Equal(4, dials.Length);
			Assert.Equal(3, dials.Count(d => d.Orientation != RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_0));
		}

		// Difficulty 3 turns each of the three lower rings one step, 21 turns each seven steps: both
		// leave every ring at a named orientation one step off 0. Each is selected and turned
		// back to 0; a second turn of a ring still turning is refused. The open puzzle is
		// registered for saving (DisplayRotatePuzzle never registered it) and dropped once solved.
		[Theory]
		[InlineData(3)]
		[InlineData(21)]
		public void RotatePuzzleIsSolvedWithAllRingsAtZero(int difficulty)
		{
			Host h = Scene();
			RotatePrefabs(h);
			Scenario(h, "DisplayRotatePuzzle", "\"PuzzleSkin\":\"Stone\",\"Difficulty\":" + difficulty + ",\"SymbolsUsed\":4,\"DialSymbolsHidden\":0,\"SolutionSymbolsHidden\":0");
			RotatePuzzleView view = Open<RotatePuzzleView>(h);
			Assert.IsType<SavedPuzzleRotate>(MoM_PuzzleManager.GetSavedPuzzle(h.Action));
			RotatePuzzleDial[] dials = view.GetComponentsInChildren<RotatePuzzleDial>().OrderBy(d => d.Index).ToArray();
			Assert.All(dials, d => Assert.True(Enum.IsDefined(typeof(RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation), d.Orientation), "orientation " + (int)d.Orientation));
			GameObject right = view.transform.Find("Right").gameObject;
			GameObject left = view.transform.Find("Left").gameObject;

			for (int i = 1; i < 4; i++)
			{
				UICamera.Click(dials[i].gameObject);
				GameObject turn = dials[i].Orientation == RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_300 ? right : left;
				UICamera.Click(turn);
				UICamera.Click(turn);
				Assert.Equal(RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_0, dials[i].Orientation);
				Assert.Equal(i.ToString(), view.LabelTotalMoves.text);
			}
			SolvedAndReported(h, view);
		}

		// ------------------------------------------------------------------ pipe puzzle

		static void PipePrefabs(Host h)
		{
			PipePuzzleView view = View<PipePuzzleView>(h, out GameObject tween);
			view.ViewTween = Tween<TweenPosition>(tween);
			Button(view.gameObject, "Right", view, "OnRotateRightClicked");
			Button(view.gameObject, "Left", view, "OnRotateLeftClicked");
			GameObject pipe = Obj("Pipe", h.Prefabs);
			PipePuzzleManager m = pipe.AddComponent<PipePuzzleManager>();
			m.CompletionAnimator = pipe.AddComponent<Animator>();
			m.PuzzleMatOpaque = Mat();
			m.PuzzleMatTransparent = Mat();
			m.SpriteStart = Obj("Start", pipe);
			m.SpriteEnd = Obj("End", pipe);
			m.PipeAssets = new List<GameObject> { Obj("PipeArt", pipe) };
			m.WireAssets = new List<GameObject> { Obj("WireArt", pipe) };
			SetPrivate(m, "_swapHighlight", Obj("Highlight", pipe).AddComponent<UISprite>());
			m.PuzzlePieces = new List<PipePuzzlePiece>();
			for (int i = 0; i < 9; i++)
			{
				GameObject pg = Obj("Piece" + i, pipe, 100f * (i % 3), -100f * (i / 3));
				PipePuzzlePiece p = pg.AddComponent<PipePuzzlePiece>();
				pg.AddComponent<UISprite>();
				pg.AddComponent<BoxCollider>();
				GameObject tile = Obj("Tile", pg);
				p.TileSprite = tile.AddComponent<UISprite>();
				p.TweenRot = Tween<TweenRotation>(tile, p, "DoneTweening");
				p.TweenPos = Tween<TweenPosition>(pg, p, "DoneTweening");
				m.PuzzlePieces.Add(p);
			}
			view.PipePuzzlePrefab = pipe;
			h.Controller.PipePuzzlePrefab = view.gameObject;
		}

		// Pipe_1 runs from the middle-left tile through the cross to a vertical straight at the
		// middle-right exit. Swapping corner tiles 0 and 8 (not neighbours) is refused; turning the
		// exit tile a quarter right joins the path.
		[Fact]
		public void PipePuzzleIsSolvedByTurningTheExitTile()
		{
			Host h = Scene();
			PipePrefabs(h);
			Scenario(h, "DisplayPipePuzzle", "\"DifficultyMin\":1,\"DifficultyMax\":1,\"PuzzleSkin\":\"Pipes\"");
			PipePuzzleView view = Open<PipePuzzleView>(h);
			PipePuzzlePiece[] p = view.GetComponentsInChildren<PipePuzzlePiece>().OrderBy(x => x.Index).ToArray();

			DragOnto(p[0], p[8].gameObject);
			Assert.Equal(0, p[0].Index);
			Assert.Equal("0", view.LabelTotalMoves.text);

			UICamera.Click(p[5].gameObject);
			Engine.Run(6);
			UICamera.Click(view.transform.Find("Right").gameObject);
			Assert.Equal(PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_90, p[5].Orientation);
			Assert.Equal("1", view.LabelTotalMoves.text);
			SolvedAndReported(h, view);
		}

		// Turning a tile off the path while the solved puzzle plays its completion does not
		// complete it a second time.
		[Fact]
		public void PipePuzzleCompletesOnceWhenATileTurnsAfterTheWin()
		{
			Host h = Scene();
			PipePrefabs(h);
			Scenario(h, "DisplayPipePuzzle", "\"DifficultyMin\":1,\"DifficultyMax\":1,\"PuzzleSkin\":\"Pipes\"");
			PipePuzzleView view = Open<PipePuzzleView>(h);
			PipePuzzlePiece[] p = view.GetComponentsInChildren<PipePuzzlePiece>().OrderBy(x => x.Index).ToArray();
			GameObject right = view.transform.Find("Right").gameObject;
			UICamera.Click(p[5].gameObject);
			Engine.Run(6);
			UICamera.Click(right);
			Engine.Run(6);

			UICamera.Click(p[0].gameObject);
			Engine.Run(6);
			UICamera.Click(right);
			Assert.Equal("2", view.LabelTotalMoves.text);
			SolvedAndReported(h, view);
			Assert.Single(Debug.Lines, l => l == "Puzzle Completed!");
		}
	}
}
