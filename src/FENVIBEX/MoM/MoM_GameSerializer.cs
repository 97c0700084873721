/*
 * Extends the shared game serializer with this game's own state. On save it fills one reused
 * static record with the current phase, the objective key, the win settings, and snapshots from
 * the mythos, puzzle and room managers. On load it pushes those snapshots back into the managers,
 * reads threat and round from the saved global integer variables, and then restores the phase,
 * objective and win settings. Mythos data goes through a serializer set with
 * RegisterMythosSerializer, and both save and load log an error and stop if none is set.
 * FindGameObject resolves saved monsters and items, spawning the generated ones from the database.
 */
using FENVIBEX.Common;
using System;
using System.Linq;

namespace FENVIBEX.MoM
{
	public class MoM_GameSerializer : GameSerializer
	{
		/// <summary>
		/// Payload returned to the base serializer as the game-specific data; WinCutsceneId stores
		/// the Cutscene enum as an int and is cast back on load.
		/// </summary>
		[Serializable]
		public class MoM_SerializedGame
		{
			public GamePhase CurrentPhase;
			public SavedMythosManager MythosData;
			public SavedPuzzle[] PuzzleData;
			public SavedRoom[] RoomData;
			public SavedRoom CurrentRoomData;
			public string CurrentObjectiveKey;

			public bool IsWinEnabled;
			public int WinCutsceneId;
		}

		/// <summary>
		/// Static, so every serializer instance shares it; Initialize replaces it, and save and
		/// load recreate it when null.
		/// </summary>
		private static MoM_SerializedGame s_MoMData;
		/// <summary>
		/// Set only through RegisterMythosSerializer; while it is null, both save and load abort.
		/// </summary>
		private static MoM_MythosManagerSerializer s_mythosSerializer;

		/// <summary>
		/// Registers the serializer used for the mythos data
		/// </summary>
		public static void RegisterMythosSerializer(MoM_MythosManagerSerializer serializer)
		{
			// A null argument is ignored, so an earlier registration stays in place.
			if (serializer == null)
			{
				return;
			}

			s_mythosSerializer = serializer;
		}

		/// <summary>
		/// Initializes a MoM game serializer
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			s_MoMData = new MoM_SerializedGame();
		}

		/// <summary>
		/// Collects the game specific data to save
		/// </summary>
		protected override object ImplGameSpecificSave()
		{
			// Without the base game data, no game-specific payload is produced.
			if (GetSerializedGame() == null)
			{
				DebugBehaviour.LogError("No base game data");
				return null;
			}

			if(s_mythosSerializer == null)
			{
				DebugBehaviour.LogError("Mythos serializer is null");
				return null;
			}

			if (s_MoMData == null)
			{
				s_MoMData = new MoM_SerializedGame();
			}

			// Every field of the reused record is assigned below, so nothing from an earlier save
			// carries over.
			s_MoMData.CurrentPhase = GameController.CurrentPhase;
			// When there is no objective, the key is cleared, because s_MoMData is reused
			// between saves.
			if (GameController.CurrentObjective != null)
			{
				s_MoMData.CurrentObjectiveKey = GameController.CurrentObjective.Key;
			}
			else
			{
				s_MoMData.CurrentObjectiveKey = null;
			}
			s_MoMData.WinCutsceneId = (int)GameController.CurrentWinCutscene;
			s_MoMData.IsWinEnabled = GameController.IsWinEnabled;
			s_MoMData.MythosData = s_mythosSerializer.Save();
			s_MoMData.PuzzleData = MoM_PuzzleManager.Save();

			// RoomManager.Save returns all saved rooms and passes the current room back through
			// the out parameter.
			SavedRoom currentRoom = null;
			s_MoMData.RoomData = MoM_RoomManager.Save(out currentRoom);
			s_MoMData.CurrentRoomData = currentRoom;

			// Returns the shared static record itself, so a later save overwrites what this call
			// handed out.
			return s_MoMData;
		}
		
		/// <summary>
		/// Restores the game specific data from a save
		/// </summary>
		protected override void ImplGameSpecificLoad(object gameSpecificData)
		{
			// The as cast yields null both for null input and for data of another type; either
			// case logs and restores nothing.
			var momData = gameSpecificData as MoM_SerializedGame;

			if (momData == null)
			{
				DebugBehaviour.LogError("No MoM data found!");
				return;
			}

			if(s_mythosSerializer == null)
			{
				DebugBehaviour.LogError("Mythos serializer is null");
				return;
			}

			if (s_MoMData == null)
			{
				s_MoMData = new MoM_SerializedGame();
			}
			
			// Only the mythos part is kept in the shared record on load; its other fields still
			// hold their previous values.
			s_MoMData.MythosData = momData.MythosData;
			s_mythosSerializer.Load(momData.MythosData);
			MoM_PuzzleManager.Load(momData.PuzzleData);
			MoM_RoomManager.Load(momData.RoomData, momData.CurrentRoomData);

			// Set global variables from FSM
			var serializedGame = GetSerializedGame();
			
			// Grab the unspent threat - Saves processing time in Awake() calls during first scene load
			var unspentThreatVar = serializedGame.GlobalVariables.IntVars.FirstOrDefault(savedVar => savedVar.Name == "UnspentThreat");
			if (unspentThreatVar == null)
			{
				DebugBehaviour.LogError("Unable to load UnspentThreat global variable");
			}
			else
			{
				GameData.UnspentThreat = unspentThreatVar.Value;
			}

			// Grab the total threat
			var totalThreatVar = serializedGame.GlobalVariables.IntVars.FirstOrDefault(savedVar => savedVar.Name == "TotalThreat");
			if (totalThreatVar == null)
			{
				DebugBehaviour.LogError("Unable to load TotalThreat global variable");
			}
			else
			{
				GameData.TotalThreat = totalThreatVar.Value;
			}

			// Set the round
			var roundVar = serializedGame.GlobalVariables.IntVars.FirstOrDefault(savedVar => savedVar.Name == "Round");
			if (roundVar == null)
			{
				DebugBehaviour.LogError("Unable to load Round global variable");
			}
			else
			{
				GameData.SetRound(roundVar.Value, false);
			}

			MessageViewManager.Hide();

			// The phase is restored only after the mythos, puzzle, room and global state above.
			GameController.LoadPhase(momData.CurrentPhase);

			// A save with no objective leaves the current objective as it is rather than clearing
			// it.
			if (momData.CurrentObjectiveKey != null)
			{
				GameController.CurrentObjective = new LocalizationPacket(momData.CurrentObjectiveKey);
			}

			GameController.CurrentWinCutscene = (Cutscene)momData.WinCutsceneId;
			GameController.IsWinEnabled = momData.IsWinEnabled;
		}

		/// <summary>
		/// Special code that needs to be run immediately before loading save data. 
		/// The game fsm is not listening during the events.
		/// </summary>
		protected override void ImplGameSpecificPreload()
		{
			// Removes the existing monsters, items, map tiles, rooms and story queue, so the saved
			// objects are what remain.
			Manager<MoM_NodeMonster>.RemoveAll(true);
			Manager<MoM_NodeItem>.RemoveAll(true);
			MoM_MapTileManager.ClearTiles(false);
			MoM_RoomManager.ClearRooms(false);
			MoM_MythosManager.ClearStoryQueue();
		}

		/// <summary>
		/// Finds or spawns the game object for the saved object data
		/// </summary>
		protected override UnityEngine.GameObject FindGameObject(string name, object objectSpecificData)
		{
			// Saved monsters and items get special handling; any other data falls through to the
			// base lookup at the end.
			if (objectSpecificData is MoM_SavedNodeMonster)
			{
				var serializedMonsterData = objectSpecificData as MoM_SavedNodeMonster;

				// Generated monsters are spawned anew from the database instead of being looked up
				// by name.
				if (serializedMonsterData.WasGenerated)
				{
					// The first database entry whose Id matches, or whose name key equals the
					// saved monster name, wins; null entries and entries without names are
					// skipped.
					var monsterModel = MoMDBManager.DB.Monsters.FirstOrDefault(m => (m != null) && ((m.Id == serializedMonsterData.Id) || ((m.Name != null) && (m.Name.Key == serializedMonsterData.MonsterName))));
									
					if (monsterModel == null)
					{
						DebugBehaviour.LogError("Unable to find monster in database with id " + serializedMonsterData.Id + " or name " + serializedMonsterData.MonsterName + ": ");
						return null;
					}

					var spawnedMonster = MoM_MonsterManager.SpawnMonster(monsterModel, serializedMonsterData.MonsterName);

					if (spawnedMonster == null)
					{
						DebugBehaviour.LogError("Unable to spawn new monster: " + serializedMonsterData.MonsterName);
						return null;
					}

					// The saved record's Name is overwritten with the spawned object's full name.
					serializedMonsterData.Name = spawnedMonster.gameObject.GetFullName();

					return spawnedMonster.gameObject;
				}
				else
				{
					var foundGameObj = base.FindGameObject(name, objectSpecificData);
				
					if (foundGameObj != null)
					{
						var monster = foundGameObj.GetComponent<MoM_NodeMonster>();

						if (monster != null)
						{
							// Don't load the name when it's empty, it could be a random name.
							if (!string.IsNullOrEmpty(serializedMonsterData.MonsterName))
							{
								monster.MonsterName = new LocalizationPacket(serializedMonsterData.MonsterName);
							}
						}
					}
					
					return foundGameObj;
				}
			}
			else if (objectSpecificData is MoM_SavedNodeItem)
			{
				var serializedItemData = objectSpecificData as MoM_SavedNodeItem;
				
				// Items follow the same split as monsters: generated ones are spawned from the
				// database, others are looked up by name.
				if (serializedItemData.WasGenerated)
				{
					var itemModel = MoMDBManager.DB.Items.FirstOrDefault(item => (item != null) && ((item.Id == serializedItemData.Id) || ((item.Name != null) && (item.Name.Key == serializedItemData.ItemName))));

					if (itemModel == null)
					{
						DebugBehaviour.LogError("Unable to find item in database with id " + serializedItemData.Id + " or name " + serializedItemData.ItemName + ": ");
						return null;
					}

					var spawnedItem = MoM_ItemManager.SpawnItem(itemModel);

					if (spawnedItem == null)
					{
						DebugBehaviour.LogError("Unable to spawn new item: " + serializedItemData.ItemName);
						return null;
					}

					serializedItemData.Name = spawnedItem.gameObject.GetFullName();

					return spawnedItem.gameObject;
				}
				else
				{
					var foundItem = base.FindGameObject(name, objectSpecificData);

					// Only collected items that were found are added to the item manager;
					// uncollected ones are returned without being added.
					if (serializedItemData.HasBeenCollected && foundItem != null)
					{
						Manager<MoM_NodeItem>.AddItem(foundItem.GetComponent<MoM_NodeItem>());
					}

					return foundItem;
				}
			}

			return base.FindGameObject(name, objectSpecificData);
		}
	}
}
