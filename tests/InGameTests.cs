using System.Linq;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Rounds and phases, map and exploration, monsters, items, mythos, in a scenario scene
	/// built by InGameSceneHelper and driven by FSMs of the game's actions, frames and clicks.
	/// Popups (MessageViewManager) are not part of these scenes: where an action waits for the
	/// player's OK, the FSM has a global "OK" transition that the test sends in the player's place.
	/// </summary>
	public class InGameTests
	{
		static int GlobalInt(string name)
		{
			return PlayMakerGlobals.Instance.Variables.GetFsmInt(name).Value;
		}

		static MythosEventModel MythosEvent(int id)
		{
			return MoMDBManager.DB.MythosEvents.First(e => e.Id == id);
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform);
			return go;
		}

		/// <summary>The HUD's phase label and phase banners, as the scene holds them.</summary>
		static void BuildHud(InGameSceneHelper.Scene scene, out UILabel phaseLabel, out MoM_GamePhaseTransition banners)
		{
			string csv = System.IO.Path.Combine(Application.streamingAssetsPath, "AssetBundles/1.0/localization/main/Localization_en.csv");
			Localization.LoadCSV(System.IO.File.ReadAllText(csv), false);
			Localization.language = "English";

			GameObject portrait = Child(scene.Prefabs, "Portrait");
			portrait.AddComponent<UITexture>();
			banners = new GameObject("PhaseTransition").AddComponent<MoM_GamePhaseTransition>();
			banners.InvestigatorPrefab = portrait;
			banners.InvestigatorTable = Child(banners.gameObject, "Table").AddComponent<UITable>();
			foreach (string phase in new[] { "Investigator", "Mythos" })
			{
				GameObject banner = Child(banners.gameObject, phase);
				banner.AddComponent<UIWidget>();
				banner.SetActive(false);
			}
			banners.TweenInvestigator = banners.transform.Find("Investigator").gameObject.AddComponent<TweenAlpha>();
			banners.TweenMythos = banners.transform.Find("Mythos").gameObject.AddComponent<TweenAlpha>();
			banners.InvestigatorAnimations = new TweenPosition[0];
			banners.MythosAnimations = new TweenPosition[0];

			GameObject hud = new GameObject("HUD");
			MoM_GameViewManager view = hud.AddComponent<MoM_GameViewManager>();
			GameObject label = Child(hud, "Phase");
			phaseLabel = label.AddComponent<UILabel>();
			InGameSceneHelper.SetField(view, "_labelCurrentPhase", label.AddComponent<LocalizedTextNGUI>());
			InGameSceneHelper.SetField(view, "_phaseTransitioner", banners);
		}

		/// <summary>
		/// The monster menu's message views: an idle one, and the discard popup (text, background,
		/// and a footer with a Cancel button) that the Discard button of the selected view opens.
		/// </summary>
		static GameObject AddDiscardDialogue(MoM_MonsterMenuViewManager menu)
		{
			menu.MessageView = Child(menu.gameObject, "Message").AddComponent<MoM_MenuMessageView>();
			menu.MessageView.gameObject.SetActive(false);
			MoM_MenuMessageView popup = Child(menu.gameObject, "DiscardPopup").AddComponent<MoM_MenuMessageView>();
			GameObject text = Child(popup.gameObject, "Text");
			text.AddComponent<UILabel>();
			InGameSceneHelper.SetField(popup, "_localizedText", text.AddComponent<LocalizedTextNGUI>());
			InGameSceneHelper.SetField(popup, "_messageBG", Child(popup.gameObject, "BG").AddComponent<UISprite>());
			MoM_MessageButtonController buttons = Child(popup.gameObject, "Buttons").AddComponent<MoM_MessageButtonController>();
			GameObject cancel = Child(buttons.gameObject, "Cancel");
			cancel.AddComponent<UIEventTrigger>();
			InGameSceneHelper.SetField(buttons, "_buttonCancel", cancel.AddComponent<GameViewButton>());
			InGameSceneHelper.SetField(popup, "_buttonController", buttons);
			popup.gameObject.SetActive(false);
			menu.DiscardMonsterMessageView = popup;
			GameObject discard = Child(menu.SelectedMonsterView.gameObject, "Discard");
			discard.AddComponent<UIButton>().onClick.Add(new EventDelegate(menu, "OnDiscardButtonClicked"));
			return discard;
		}

		// StartGame plays the game's ambience and sends BEGIN SCENARIO; the story adds
		// threat and ends Setup (round 1).
		// Ending the investigator phase shows the mythos banner and label and runs the mythos FSM
		// (one event, which adds a threat), whose ForceEndCurrentPhase starts round 2 with
		// aggression 1. Forcing Setup is ignored.
		[Fact]
		public void PhasesAndRoundsRunThroughTheFsms()
		{
			InGameSceneHelper.ResetWorld();
			var scene = InGameSceneHelper.Build(@"{'name':'Story','states':[
				{'name':'Idle','transitions':[{'event':'BEGIN SCENARIO','to':'Setup'}]},
				{'name':'Setup','actions':[{'type':'IncreaseThreat','fields':{'value':3}},{'type':'ForceEndCurrentPhase'}],'transitions':[{'event':'FINISHED','to':'Play'}]},
				{'name':'Play'}]}");
			BuildHud(scene, out UILabel phaseLabel, out MoM_GamePhaseTransition banners);
			InGameSceneHelper.StartGame(scene);
			Engine.Step();

			Assert.Equal("GameViewAtmosphere_01", Assert.Single(StartupTests.PlayingBackground()).clip.name);
			Assert.Equal(GamePhase.Investigator, GameController.CurrentPhase);
			Assert.Equal("Investigator Phase", phaseLabel.text);
			Assert.Equal(1, GlobalInt("Round"));
			Assert.Equal(3, GlobalInt("TotalThreat"));
			Assert.Equal(2, GlobalInt("PlayerCount"));

			GameController.LoadPhase(GamePhase.Setup);
			Assert.Equal(GamePhase.Investigator, GameController.CurrentPhase);

			GameController.EndCurrentPhase(true);
			Assert.Equal(GamePhase.Mythos, GameController.CurrentPhase);
			Assert.Equal("Mythos Phase", phaseLabel.text);
			Assert.True(banners.TweenMythos.gameObject.activeSelf);
			Assert.True(Engine.RunUntil(() => GameController.CurrentPhase == GamePhase.Investigator, 120));

			Assert.Equal("Investigator Phase", phaseLabel.text);
			Assert.Equal(2, GlobalInt("Round"));
			Assert.Equal(1, GlobalInt("Aggression"));
			Assert.Equal(4, GlobalInt("TotalThreat"));
			Assert.Equal("Idle", scene.Mythos.ActiveStateName);
		}

		// The story reveals the hall and the door node (highlighted while the story stays in
		// that state). The mouse clicks the screen's centre, where the camera sees the door: through
		// InputController, the camera's ray and the door's collider. During Setup the click is
		// ignored; in the investigator phase it sends NODE CLICKED to the door's FSM, which reveals
		// the library, moves the door onto the library's spawn point, flares the library room and
		// finds the library explored. The next round keeps the library as explored and flared, but
		// no longer as current.
		[Fact]
		public void NodeClickExploresTheMap()
		{
			InGameSceneHelper.ResetWorld();
			MoM_NodeFeature door = null;
			var scene = InGameSceneHelper.Build(@"{'name':'Story','states':[
				{'name':'Idle','transitions':[{'event':'BEGIN SCENARIO','to':'Setup'}]},
				{'name':'Setup','actions':[{'type':'RevealTile','fields':{'Tile':'Map/Tile_Hall','FocusCamera':false}},
					{'type':'RevealNode','fields':{'Node':'Map/Tile_Hall/Door','Highlight':true}}]}]}",
				s => { InGameSceneHelper.AddCameraRig(); door = InGameSceneHelper.AddNode<MoM_NodeFeature>(s, "Hall", "Door", @"{'name':'Door','states':[
					{'name':'Closed','transitions':[{'event':'NODE CLICKED','to':'Open'}]},
					{'name':'Open','actions':[{'type':'RevealTile','fields':{'Tile':'Map/Tile_Library','FocusCamera':false}},
						{'type':'MoveNode','fields':{'Node':'Map/Tile_Hall/Door','SpawnPoint':'Map/Tile_Library/Spawn_Library'}},
						{'type':'SetRoomFlare'},
						{'type':'IsTileExplored','fields':{'Tile':'Map/Tile_Library','HasEver':true,'TrueEvent':'EXPLORED','FalseEvent':'UNEXPLORED'}}],
					 'transitions':[{'event':'EXPLORED','to':'Explored'},{'event':'UNEXPLORED','to':'Lost'}]},
					{'name':'Explored'},{'name':'Lost'}]}"); });
			InGameSceneHelper.StartGame(scene);
			Vector3 centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
			PlayMakerFSM doorFsm = door.GetComponent<PlayMakerFSM>();
			RoomModel library = MoMDBManager.DB.GetRoomByName("ROOM_LIBRARY");
			doorFsm.Fsm.GetState("Open").Actions.OfType<FENVIBEX.MoM.Actions.SetRoomFlare>().Single().Room = library;

			Assert.True(scene.Tile("Hall").IsVisible);
			Assert.True(MoM_MapTileManager.HasTileBeenRevealed(scene.Tile("Hall"), true));
			Assert.False(scene.Tile("Library").IsVisible);
			Assert.True(door.IsVisible);
			Assert.Equal(door.OriginalSortingOrder + 2, door.SortingOrder);

			InGameSceneHelper.MouseClick(centre, centre);
			Assert.Equal("Closed", doorFsm.ActiveStateName);

			GameController.EndCurrentPhase(false);
			InGameSceneHelper.MouseClick(centre, centre);
			Engine.Run(40);

			Assert.Equal("Explored", doorFsm.ActiveStateName);
			Assert.True(scene.Tile("Library").IsVisible);
			Assert.Equal(2, MoM_MapTileManager.GetRevealedTileCount());
			Assert.Equal(scene.SpawnPoint("Library").transform.position, door.transform.position);
			Assert.True(MoM_RoomManager.CheckCurrentRoom(library, true));

			GameController.EndCurrentPhase(false);
			Assert.True(Engine.RunUntil(() => GameController.CurrentPhase == GamePhase.Investigator, 90));
			Assert.False(MoM_MapTileManager.HasTileBeenRevealed(scene.Tile("Library"), true));
			Assert.True(MoM_MapTileManager.HasTileBeenRevealed(scene.Tile("Library"), false));
			Assert.False(MoM_RoomManager.CheckCurrentRoom(library, true));
			Assert.True(MoM_RoomManager.CheckCurrentRoom(library, false));
		}

		// A monster is spawned from the collection at the library's spawn point, which is on
		// a hidden tile, so its fallback in the hall is used; the activation template runs once as
		// an FSM (adding a threat). In the monster menu its view is selected, two damage clicks
		// count up, and the attack, evade and horror buttons run their templates as FSMs.
		// DefeatAllMonsters removes it and gives its copy back to the collection.
		[Fact]
		public void MonsterSpawnsActivatesAndIsDefeated()
		{
			InGameSceneHelper.ResetWorld();
			var scene = InGameSceneHelper.Build(@"{'name':'Story',
				'globalTransitions':[{'event':'OK','to':'Activate'}],
				'states':[
				{'name':'Idle','transitions':[{'event':'BEGIN SCENARIO','to':'Setup'}]},
				{'name':'Setup','actions':[{'type':'RevealTile','fields':{'Tile':'Map/Tile_Hall','FocusCamera':false}},{'type':'ForceEndCurrentPhase'}],'transitions':[{'event':'FINISHED','to':'Spawn'}]},
				{'name':'Spawn','actions':[{'type':'SpawnMonster','fields':{'SpawnPoint':'Map/Tile_Library/Spawn_Library','Health':4}}]},
				{'name':'Activate','actions':[{'type':'DisplayMonsterActivations','fields':{'fsmTemplateControl':{'fsmTemplate':{'fsm':
					{'name':'Activation','states':[{'name':'Act','actions':[{'type':'IncreaseThreat','fields':{'value':1}},{'type':'FENVIBEX.Common.Actions.FinishFSM'}]}]}}}}}],
				 'transitions':[{'event':'FINISHED','to':'Wait'}]},
				{'name':'Wait','transitions':[{'event':'DEFEAT','to':'Defeat'}]},
				{'name':'Defeat','actions':[{'type':'DefeatAllMonsters'}],'transitions':[{'event':'FINISHED','to':'Done'}]},
				{'name':'Done'}]}");
			InGameSceneHelper.StartGame(scene);

			MoM_NodeMonster monster = MoM_MonsterManager.MostRecentMonster;
			Assert.NotNull(monster);
			Assert.Equal(1, GlobalInt("MonsterCount"));
			Assert.Equal(4, monster.Toughness);
			Assert.Equal(scene.SpawnPoint("Hall").transform.position, monster.transform.position);
			int free = MoMDBManager.CollectionManager.GetAvailableCount(monster.Model);

			scene.Story.SendEvent("OK");
			Assert.True(Engine.RunUntil(() => scene.Story.ActiveStateName == "Wait", 60));
			Assert.Equal(1, GlobalInt("TotalThreat"));

			MenuViewManager<MoM_NodeMonster>.Show();
			Engine.Run(20);
			GameObject selected = scene.MonsterMenu.SelectedMonsterView.gameObject;
			UICamera.Click(scene.MonsterMenu.GetComponentInChildren<MoM_MonsterMiniView>(false).gameObject);
			UICamera.Click(selected.transform.Find("DamageUp").gameObject);
			UICamera.Click(selected.transform.Find("DamageUp").gameObject);
			Assert.Equal(2, monster.DamageCount);
			Assert.Equal("2", scene.MonsterMenu.MonsterDamage.text);
			Assert.Equal("4", scene.MonsterMenu.LabelMaxHealth.text);

			foreach (string test in new[] { "Attack", "Evade", "Horror" })
			{
				UICamera.Click(selected.transform.Find(test).gameObject);
			}
			Engine.Run(5);
			Assert.Equal("Attack", scene.Monsters.GetComponents<PlayMakerFSM>().Single(f => f.FsmName == "FSM_" + monster.Model.Type.name).ActiveStateName);
			Assert.Equal("Evade", monster.GetComponents<PlayMakerFSM>().Single(f => f.FsmName == "FSM: Movement").ActiveStateName);
			Assert.Equal("Horror", monster.GetComponents<PlayMakerFSM>().Single(f => f.FsmName == "FSM: Horror").ActiveStateName);

			scene.Story.SendEvent("DEFEAT");
			Assert.True(Engine.RunUntil(() => scene.Story.ActiveStateName == "Done", 30));
			Engine.Step();

			Assert.Equal(0, GlobalInt("MonsterCount"));
			Assert.Equal(free + 1, MoMDBManager.CollectionManager.GetAvailableCount(monster.Model));
			Assert.True(monster == null);
		}

		// A monster whose object is destroyed while the manager still lists it is taken off the
		// list by DefeatAllMonsters, which then ends.
		[Fact]
		public void DefeatAllMonstersEndsWhenAListedMonsterWasDestroyed()
		{
			InGameSceneHelper.ResetWorld();
			var scene = InGameSceneHelper.Build(@"{'name':'Story','states':[
				{'name':'Idle','transitions':[{'event':'BEGIN SCENARIO','to':'Setup'}]},
				{'name':'Setup','actions':[{'type':'RevealTile','fields':{'Tile':'Map/Tile_Hall','FocusCamera':false}},{'type':'ForceEndCurrentPhase'}],'transitions':[{'event':'FINISHED','to':'Spawn'}]},
				{'name':'Spawn','actions':[{'type':'SpawnMonster','fields':{'SpawnPoint':'Map/Tile_Hall/Spawn_Hall','Health':4}}],'transitions':[{'event':'DEFEAT','to':'Defeat'}]},
				{'name':'Defeat','actions':[{'type':'DefeatAllMonsters'}],'transitions':[{'event':'FINISHED','to':'Done'}]},
				{'name':'Done'}]}");
			InGameSceneHelper.StartGame(scene);
			Object.Destroy(MoM_MonsterManager.MostRecentMonster.gameObject);
			Engine.Step();
			Assert.Equal(1, Manager<MoM_NodeMonster>.Count);

			Assert.True(System.Threading.Tasks.Task.Run(() => scene.Story.SendEvent("DEFEAT")).Wait(5000));
			Assert.True(Engine.RunUntil(() => scene.Story.ActiveStateName == "Done", 30));
			Assert.Equal(0, Manager<MoM_NodeMonster>.Count);
		}

		// The story collects the chest (a lantern) and spawns a random item from the
		// collection; only the chest gets a view in the item menu. An interaction index with no
		// event does nothing; a click on the chest's view sends ACTIVATE_ITEM to its FSM, whose
		// RemoveItem takes it out of play and out of the menu.
		[Fact]
		public void ItemsAreCollectedSpawnedUsedAndRemoved()
		{
			InGameSceneHelper.ResetWorld();
			ItemModel lantern = MoMDBManager.DB.Items.First(i => i.name == "Lantern");
			MoM_NodeItem chest = null;
			var scene = InGameSceneHelper.Build(@"{'name':'Story',
				'globalTransitions':[{'event':'OK','to':'Play'}],
				'states':[
				{'name':'Idle','transitions':[{'event':'BEGIN SCENARIO','to':'Setup'}]},
				{'name':'Setup','actions':[{'type':'RevealTile','fields':{'Tile':'Map/Tile_Hall','FocusCamera':false}},{'type':'ForceEndCurrentPhase'},
					{'type':'CollectItem','fields':{'Item':'Map/Tile_Hall/Chest'}}],'transitions':[{'event':'FINISHED','to':'Spawn'}]},
				{'name':'Spawn','actions':[{'type':'SpawnItem','fields':{'Filter':'All_Items'}}]},
				{'name':'Play'}]}",
				s =>
				{
					chest = InGameSceneHelper.AddNode<MoM_NodeItem>(s, "Hall", "Chest", @"{'name':'Chest','states':[
						{'name':'Idle','transitions':[{'event':'ACTIVATE_ITEM','to':'Used'}]},
						{'name':'Used','actions':[{'type':'RemoveItem','fields':{'Item':'Map/Tile_Hall/Chest'}}],'transitions':[{'event':'FINISHED','to':'Gone'}]},
						{'name':'Gone'}]}");
					chest.Initialize(lantern, false);
				});
			InGameSceneHelper.StartGame(scene);
			scene.Story.SendEvent("OK");

			Assert.Equal(2, Manager<MoM_NodeItem>.Count);
			MoM_NodeItem spawned = MoM_ItemManager.CurrentItem;
			Assert.True(spawned.WasGenerated);
			Assert.NotEqual(lantern, spawned.Model);
			Assert.NotEqual("Journal", spawned.Model.name);
			Assert.Equal(0, MoMDBManager.CollectionManager.GetAvailableCount(spawned.Model));
			MoM_ItemMiniView[] views = scene.ItemMenu.GetComponentsInChildren<MoM_ItemMiniView>(true);
			Assert.Single(views);
			Assert.Equal(chest, views[0].Model);

			MenuViewManager<MoM_NodeItem>.Show();
			PlayMakerFSM chestFsm = chest.GetComponent<PlayMakerFSM>();
			chest.Interact(0);
			Assert.Equal("Idle", chestFsm.ActiveStateName);

			UICamera.Click(views[0].gameObject);
			Engine.Step();

			Assert.Equal("Gone", chestFsm.ActiveStateName);
			Assert.False(MoM_ItemManager.IsItemInPlay(lantern));
			Assert.Equal(1, Manager<MoM_NodeItem>.Count);
			Assert.Empty(scene.ItemMenu.GetComponentsInChildren<MoM_ItemMiniView>(true));
		}

		// The story queues its own mythos event (priority 5) and the deck adds the only
		// event valid in round 1, Whispers. The story event's data forgets FinishMythosEvent and
		// sticks in a state with no way out: ending the phase then is refused as an error, the
		// event is skipped, Whispers runs after it, and the phase ends. Whispers is discarded.
		[Fact]
		public void MythosPhaseRunsQueuedAndDrawnEvents()
		{
			InGameSceneHelper.ResetWorld();
			var scene = InGameSceneHelper.Build(@"{'name':'Story','states':[
				{'name':'Idle','transitions':[{'event':'BEGIN SCENARIO','to':'Setup'}]},
				{'name':'Setup','actions':[{'type':'AddStoryEvent','fields':{'StoryEventObject':'StoryEvent'}},{'type':'ForceEndCurrentPhase'}],'transitions':[{'event':'FINISHED','to':'Play'}]},
				{'name':'Play'}]}",
				s =>
				{
					GameObject go = new GameObject("StoryEvent");
					go.AddComponent<PlayMakerFSM>().LoadFromJson(@"{'name':'StoryEvent','states':[
						{'name':'Wait','transitions':[{'event':'BEGIN_MYTHOS','to':'Run'}]},
						{'name':'Run','actions':[{'type':'IncreaseThreat','fields':{'value':2}}]}]}");
					go.AddComponent<MoM_MythosEvent>().Priority = 5;
				});
			InGameSceneHelper.StartGame(scene);
			Assert.Equal(1, MoM_MythosManager.Count);

			GameController.EndCurrentPhase(false);
			Assert.True(Engine.RunUntil(() => GlobalInt("TotalThreat") == 2, 60));
			GameController.EndCurrentPhase(false);
			Assert.Equal(GamePhase.Mythos, GameController.CurrentPhase);

			Assert.True(Engine.RunUntil(() => GameController.CurrentPhase == GamePhase.Investigator, 60));
			Assert.Equal(3, GlobalInt("TotalThreat"));
			Assert.Equal(2, GlobalInt("Round"));
			var deck = ((MoM_MythosManager)MoM_MythosManager.Instance).MythosDeck._mythosEventDeck;
			Assert.Equal(new[] { MythosEvent(1) }, deck.GetDiscardCards());
			Assert.Equal(0, MoM_MythosManager.Count);
		}

		// MythosEventDeckManager: an event that requires a monster to be free in the
		// collection is picked only while that monster is free. The Hunt (cost 3, needs a free
		// Ghoul) is the only cost-matched event at aggression 3.
		[Fact]
		public void MythosEventNeedingAFreeMonsterIsPickedOnlyWhileItIsFree()
		{
			InGameSceneHelper.ResetWorld();
			var scene = InGameSceneHelper.Build();
			InGameSceneHelper.StartGame(scene);
			MythosEventModel hunt = MythosEvent(4);
			MoM_MythosManager.AddMythosEventTypes(hunt.Type);
			GameData.Aggression = 3;
			MonsterModel ghoul = hunt.RequiredAvailableMonsterInCollection;

			MoMDBManager.CollectionManager.Use(ghoul);
			MoMDBManager.CollectionManager.Use(ghoul);
			Assert.NotEqual(hunt, MoM_MythosManager.GetRandomMythos());

			MoMDBManager.CollectionManager.Release(ghoul);
			Assert.Equal(hunt, MoM_MythosManager.GetRandomMythos());
		}

		// MythosEventDeckManager: picked events return to the draw pile once it is empty,
		// but blacklisted ones do not. Archive's deck is Whispers and Cold Draft, the latter
		// blacklisted.
		[Fact]
		public void MythosDeckRefillsFromDiscardsWithoutBlacklistedEvents()
		{
			InGameSceneHelper.ResetWorld();
			var scene = InGameSceneHelper.Build(scenarioId: 2);
			InGameSceneHelper.StartGame(scene);

			for (int i = 0; i < 3; i++)
			{
				Assert.Equal(MythosEvent(1), MoM_MythosManager.GetRandomMythos());
			}
		}

		// An Archive game places every starting item the items page
		// listed (its Ward was also reserved, which took the only copy before the spawn).
		[Fact]
		public void ArchiveGamePlacesEveryStartingItemShown()
		{
			InGameSceneHelper.ResetWorld();
			var scene = InGameSceneHelper.Build(scenarioId: 2);
			var shown = GameData.Scenario.GenerateStartingItems(GameData.GetGameData.Investigators);
			InGameSceneHelper.StartGame(scene);

			Assert.Contains(shown, i => i.Name.Key == "ITEM_WARD");
			Assert.All(shown, i => Assert.True(MoM_ItemManager.IsItemInPlay(i), i.Name.Key));
		}

		// A monster whose spawn point and every fallback after it (three points in a chain) lie on
		// hidden tiles is not spawned, and the story goes on past the spawn.
		[Fact]
		public void SpawnWithOnlyHiddenFallbacksIsSkipped()
		{
			InGameSceneHelper.ResetWorld();
			var scene = InGameSceneHelper.Build(@"{'name':'Story','states':[
				{'name':'Idle','transitions':[{'event':'BEGIN SCENARIO','to':'Spawn'}]},
				{'name':'Spawn','actions':[{'type':'SpawnMonster','fields':{'SpawnPoint':'Map/Tile_Library/Spawn_Library'}}],'transitions':[{'event':'NEXT','to':'Done'}]},
				{'name':'Done'}]}",
				s => s.SpawnPoint("Hall").FallbackPoint = Child(s.Map.transform.Find("Tile_Library").gameObject, "Spawn_Corner").AddComponent<MoM_SpawnPoint>());
			InGameSceneHelper.StartGame(scene);

			Assert.Equal("Done", scene.Story.ActiveStateName);
			Assert.Equal(0, GlobalInt("MonsterCount"));
			Assert.Equal(0, Manager<MoM_NodeMonster>.Count);
		}

		// Opening the discard dialogue from the Discard button on a monster below its toughness and
		// cancelling it keeps its damage; at 0 damage the damage-down button stays disabled.
		[Fact]
		public void CancellingDiscardBelowToughnessKeepsTheDamage()
		{
			InGameSceneHelper.ResetWorld();
			new GameObject("PersistantGameObject").AddComponent<PersistantGameObject>().DBReference = MoMDBManager.DB;
			var scene = InGameSceneHelper.Build(@"{'name':'Story','states':[
				{'name':'Idle','transitions':[{'event':'BEGIN SCENARIO','to':'Setup'}]},
				{'name':'Setup','actions':[{'type':'RevealTile','fields':{'Tile':'Map/Tile_Hall','FocusCamera':false}}],'transitions':[{'event':'FINISHED','to':'Spawn'}]},
				{'name':'Spawn','actions':[{'type':'SpawnMonster','fields':{'SpawnPoint':'Map/Tile_Hall/Spawn_Hall'}}]}]}");
			GameObject discard = AddDiscardDialogue(scene.MonsterMenu);
			InGameSceneHelper.StartGame(scene);
			MoM_NodeMonster monster = MoM_MonsterManager.MostRecentMonster;

			MenuViewManager<MoM_NodeMonster>.Show();
			Engine.Run(20);
			UICamera.Click(scene.MonsterMenu.GetComponentInChildren<MoM_MonsterMiniView>(false).gameObject);
			foreach (int damage in new[] { 1, 0 })
			{
				monster.DamageCount = damage;
				UICamera.Click(discard);
				Engine.Run(30);
				UICamera.Click(scene.MonsterMenu.DiscardMonsterMessageView.transform.Find("Buttons/Cancel").gameObject);
				Assert.False(scene.MonsterMenu.DiscardMonsterMessageView.IsVisible);
				Assert.Equal(damage, monster.DamageCount);
			}
			Assert.False(scene.MonsterMenu.DamageDecreaseButton.isEnabled);
		}

		// A RevealTile whose tile is a variable of the FSM reveals the tile the variable holds on
		// each entry: first the hall, then the library.
		[Fact]
		public void RevealTileRevealsTheTileItsVariableHoldsOnEachEntry()
		{
			InGameSceneHelper.ResetWorld();
			var scene = InGameSceneHelper.Build(@"{'name':'Story','variables':[{'name':'Target','type':'GameObject'}],'states':[
				{'name':'Idle','transitions':[{'event':'BEGIN SCENARIO','to':'Wait'}]},
				{'name':'Wait','transitions':[{'event':'REVEAL','to':'Reveal'}]},
				{'name':'Reveal','actions':[{'type':'RevealTile','fields':{'Tile':{'var':'Target'},'FocusCamera':false}}],'transitions':[{'event':'FINISHED','to':'Wait'}]}]}");
			InGameSceneHelper.StartGame(scene);
			FsmGameObject target = (FsmGameObject)scene.Story.FsmVariables.GetVariable("Target");

			target.Value = scene.Tile("Hall").gameObject;
			scene.Story.SendEvent("REVEAL");
			Engine.Step();
			Assert.True(scene.Tile("Hall").IsVisible);
			Assert.False(scene.Tile("Library").IsVisible);

			target.Value = scene.Tile("Library").gameObject;
			scene.Story.SendEvent("REVEAL");
			Engine.Step();
			Assert.True(scene.Tile("Library").IsVisible);
			Assert.Equal(2, MoM_MapTileManager.GetRevealedTileCount());
		}
	}
}
