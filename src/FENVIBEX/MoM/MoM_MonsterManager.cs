using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// Tracks the monsters in play, their attack FSMs and the queue of monsters waiting to die. It
	/// also keeps GameData.MonsterCount in step with the list.
	/// </summary>
	public class MoM_MonsterManager : Manager<MoM_NodeMonster>
	{
		public delegate void ActivationsFinishedDelegate();

		Queue<MoM_NodeMonster> _queuePendingDead;

		[SerializeField] MoM_MonsterMenuViewManager _monsterMenu;
		public MoM_MonsterMenuViewManager MonsterMenu { set { _monsterMenu = value; } }

		/// <summary>
		/// Checks the number of monsters that will activate
		/// </summary>
		/// <returns></returns>
		public static int GetCountThatWillActivate()
		{
			var manager = Instance as MoM_MonsterManager;
			if (manager == null || manager._allItems == null)
			{
				return 0;
			}

			var count = 0;
			for (int i = 0; i < manager._allItems.Count; ++i)
			{
				if (manager._allItems[i] != null && manager._allItems[i].Cooldown <= 0 && manager._allItems[i].IgnoreNormalActivation == false)
				{
					count++;
				}
			}

			return count;
		}

		#region Investigator Attack FSMs

		Dictionary<MonsterType, PlayMakerFSM> _dictInvestigatorAttackFSMs;
		Dictionary<int, PlayMakerFSM> _dictMonsterAttackFSMs;

		/// <summary>
		/// Attack FSMs are keyed by MonsterType and are only filled in Start, after the database is
		/// ready. Before that, this logs an error.
		/// </summary>
		public static void InvestigatorAttackTest(MonsterType type)
		{
			var manager = Instance as MoM_MonsterManager;
			if (manager == null || manager._dictInvestigatorAttackFSMs == null)
			{
				DebugBehaviour.LogError("MonsterManager has not been initialized.");
				return;
			}

			if (type == null)
			{
				DebugBehaviour.LogError("MonsterType is required.");
				return;
			}

			if (manager._dictInvestigatorAttackFSMs.ContainsKey(type))
			{
				manager._dictInvestigatorAttackFSMs[type].SendEvent("MONSTER/INVESTIGATOR_ATTACK/START");
			}
		}

		/// <summary>
		/// FSMs are created lazily, one per model Id, and then reused.
		/// </summary>
		public static PlayMakerFSM GetCachedMonsterAttackFSM(MonsterModel model)
		{
			var manager = Instance as MoM_MonsterManager;
			if (manager == null || manager._dictMonsterAttackFSMs == null)
			{
				DebugBehaviour.LogError("Monster Manager has not been initialized.");
				return null;
			}

			if (model == null)
			{
				return null;
			}

			if (manager._dictMonsterAttackFSMs.ContainsKey(model.Id))
			{
				return manager._dictMonsterAttackFSMs[model.Id];
			}
			else
			{
				// The asset wrapper is disposed when this block ends, after the template has been
				// copied into the FSM.
				using (var asset = model.Attack)
				{
					// Create a brand new FSM component and manually set it up.
					// Dev note
					// We do not use AddComponent<PlayMakerFSM>() because it will automatically setup
					// fsm.FsmTemplate by looking through component properties and finding ones that
					// are connected to FsmTemplates. The manuall setup only uses the data on the 
					// AssetBundle to properly setup the FSM.
					var fsm = manager.gameObject.AddComponent<PlayMakerFSM>();
					fsm.Fsm.Name = "FSM_Monster_Attack_" + model.name;

					fsm.SetFsmTemplate(asset.Asset);

					// The FSM is added to the cache before Start() so that lookups made during
					// start-up find it.
					manager._dictMonsterAttackFSMs.Add(model.Id, fsm);

					// Make sure we call Start() to initialize all state data. Do this
					// after setting the Fsm.Asset AND after adding the FSM to our Dictionary.
					// This is entirely to accomodate the mock data editor area. This allows the
					// appropriate MonsterAttributeValidator to do a FixedUpdate poll and have access
					// to the FSM cache.
					fsm.Fsm.Start();

					return fsm;
				}
			}
		}

		#endregion
		#region MostRecentMonster

		/// <summary>
		/// The setter only assigns when the value differs. The getter returns null without an
		/// instance.
		/// </summary>
		public static MoM_NodeMonster MostRecentMonster
		{
			get
			{
				if (Instance == null)
				{
					return null;
				}
				MoM_MonsterManager manager = Instance as MoM_MonsterManager;
				return manager._mostRecentMonster;
			}
			set
			{
				var monsterManager = Instance as MoM_MonsterManager;
				if (monsterManager != null && monsterManager._mostRecentMonster != value)
				{
					monsterManager._mostRecentMonster = value;
				}
			}
		}

		#endregion
		#region IsInPlay / CountInPlay

		public static bool IsMonsterInPlay(MonsterModel model)
		{
			return FindItem((monster) => monster != null && monster.Model == model) != null;
		}

		/// <summary>
		/// This checks the attack-FSM dictionary as its sign of initialisation, so it returns 0
		/// until Start has run.
		/// </summary>
		public static int GetCountInPlay(MonsterModel model)
		{
			var manager = Instance as MoM_MonsterManager;
			if (manager == null || manager._dictMonsterAttackFSMs == null)
			{
				DebugBehaviour.LogError("Monster Manager has not been initialized.");
				return 0;
			}

			var count = 0;
			for (int i = 0; i < manager._allItems.Count; i++)
			{
				if (manager._allItems[i].Model == model) count++;
			}

			return count;
		}

		#endregion
		#region Random / Specific Monster

		public static MonsterModel GetRandomMonster(MonsterTraits includeTraits, MonsterTraits excludeTraits)
		{
			return GetRandomMonster(MoMDBManager.CollectionManager.GetAvailableMonsters(), includeTraits, excludeTraits);
		}

		/// <summary>
		/// Unique monsters are always excluded, even when excludeTraits is None. A monster must
		/// have all the include traits and none of the exclude traits. The filters run lazily when
		/// the random element is picked.
		/// </summary>
		public static MonsterModel GetRandomMonster(IEnumerable<MonsterModel> monsterPool, MonsterTraits includeTraits, MonsterTraits excludeTraits)
		{
			var cachedPool = monsterPool;
			if (cachedPool != null)
			{
				// Always remove "unique" monsters 
				excludeTraits |= MonsterTraits.Unique;

				if (includeTraits != MonsterTraits.None) cachedPool = cachedPool.Where((p) => p.HasAllTraits(includeTraits));
				if (excludeTraits != MonsterTraits.None) cachedPool = cachedPool.Where((p) => p.HasAnyTraits(excludeTraits) == false);
			}

			// A null pool gives null. An empty filtered pool is passed on to GetRandomElement.
			if (cachedPool == null) return null;

			return cachedPool.GetRandomElement();
		}

		#endregion
		#region Pending Death

		public static bool IsMonsterQueuedForDeath(MoM_NodeMonster monster)
		{
			if (monster == null) return false;
			var manager = Instance as MoM_MonsterManager;
			if (manager == null) return false;
			return manager._queuePendingDead != null && manager._queuePendingDead.Contains(monster);
		}

		/// <summary>
		/// The queue is created on first use. The same monster can be queued more than once.
		/// </summary>
		public static void QueuePendingDeath(MoM_NodeMonster monster)
		{
			var manager = Instance as MoM_MonsterManager;
			if (manager == null) return;
			if (manager._queuePendingDead == null)
			{
				manager._queuePendingDead = new Queue<MoM_NodeMonster>(8);
			}
			manager._queuePendingDead.Enqueue(monster);
		}

		/// <summary>
		/// Returns null when there is no instance or the queue is empty. Monsters come out in the
		/// order they were queued.
		/// </summary>
		public static MoM_NodeMonster DequeuePendingDeath()
		{
			var manager = Instance as MoM_MonsterManager;
			if (manager == null) return null;
			if (manager._queuePendingDead == null || manager._queuePendingDead.Count == 0) return null;
			return manager._queuePendingDead.Dequeue();
		}

		#endregion
		#region SpawnMonsterMethods

		/// <summary>
		/// Spawn Monster on single Tile
		/// </summary>
		/// <param name="tile"></param>
		/// <param name="model"></param>
		/// <param name="monsterNameKeyOverride"></param>
		/// <returns></returns>
		public static MoM_NodeMonster SpawnMonsterOnTile(MoM_MapTile tile, MonsterModel model, string monsterNameKeyOverride = null)
		{
			var mm = Instance as MoM_MonsterManager;
			if (mm == null) return null;
			var point = MoM_SpawnPointManager.GetRandomSpawnPointOnTile(tile);
			return mm.ImplSpawnMonster(point, model, monsterNameKeyOverride);
		}

		public static MoM_NodeMonster SpawnMonsterOnTile(List<MoM_MapTile> tiles, MonsterModel model, string monsterNameKeyOverride = null)
		{
			var mm = Instance as MoM_MonsterManager;
			if (mm == null) return null;
			var point = MoM_SpawnPointManager.GetRandomSpawnPointOnTile(tiles);
			return mm.ImplSpawnMonster(point, model, monsterNameKeyOverride);
		}

		public static MoM_NodeMonster SpawnMonsterOnSpawnPoint(MoM_SpawnPoint spawnPoint, MonsterModel model, string monsterNameKeyOverride = null)
		{
			var mm = Instance as MoM_MonsterManager;
			if (mm == null || model == null) return null;
			return mm.ImplSpawnMonster(spawnPoint, model, monsterNameKeyOverride);
		}

		public static MoM_NodeMonster SpawnMonster(MonsterModel model, string monsterNameKeyOverride = null)
		{
			var mm = Instance as MoM_MonsterManager;
			if (mm == null || model == null) return null;
			var point = MoM_SpawnPointManager.GetRandomSpawnPoint();
			return mm.ImplSpawnMonster(point, model, monsterNameKeyOverride);
		}

		#endregion
		#region Add / Remove / Clear Monsters

		MoM_NodeMonster _mostRecentMonster;

		/// <summary>
		/// When another monster already shows the same image, the new one gets the lowest CopyID
		/// from 1 to 6 that no monster uses. If all six are taken it gets 0. The monster already in
		/// play keeps its CopyID.
		/// </summary>
		protected override void OnItemAdded(MoM_NodeMonster item)
		{
			base.OnItemAdded(item);

			// Check for duplicate based off sprite image
			var hasDuplicate = false;
			if (item != null && item.Model != null && item.Model.Image != null)
            {
				var itemImage = item.Model.Image.Asset;

				for (int i = 0; i < _allItems.Count; i++)
				{
					if (_allItems[i] != null && _allItems[i] != item && _allItems[i].Image == itemImage)
					{
						hasDuplicate = true;
						break;
					}
				}
			}

			// Mark the given item as one of the duplicates and assign it the next copy ID.
			if (hasDuplicate)
            {
				var copyId = 0;
				for (int copy = 1; copy <= 6; copy++)
                {
					var copyExists = false;
					for (int i = 0; i < _allItems.Count; i++)
                    {
						if (_allItems[i] != null && _allItems[i].CopyID == copy)
                        {
							copyExists = true;
							break;
                        }
                    }

					if (!copyExists)
                    {
						copyId = copy;
						break;
                    }
                }

				item.CopyID = copyId;
            }

			if (_monsterMenu != null)
			{
				_monsterMenu.CreateMonsterView(item);
			}

			GameData.MonsterCount = _allItems.Count;
		}

		/// <summary>
		/// The menu view is removed before Kill, and the count is updated after it.
		/// </summary>
		protected override void OnItemRemoved(MoM_NodeMonster item, bool destroy)
		{
			base.OnItemRemoved(item, destroy);

			if (_monsterMenu != null)
			{
				_monsterMenu.RemoveMonsterView(item);
			}

			if (item != null)
			{
				item.Kill(destroy);
			}

			GameData.MonsterCount = _allItems.Count;
		}

		protected override void OnEmpty()
		{
			base.OnEmpty();
			GameData.MonsterCount = 0;
		}

		#endregion

		/// <summary>
		/// Expects a non-null model. SpawnMonsterOnTile does not check for one. A null point leaves
		/// the monster at the manager's origin.
		/// </summary>
		MoM_NodeMonster ImplSpawnMonster(MoM_SpawnPoint point, MonsterModel model, string monsterNameKey)
		{
			var go = new GameObject("RandomMonster");
			go.transform.SetParent(transform);
			// The name is made unique against all existing children, so several copies of the same
			// model can be told apart.
			go.name = model.Name.Key.GetUniqueName(transform.GetComponentsInChildren<Transform>());

			go.AddMissingComponent<SpriteRenderer>();

			var monster = go.AddMissingComponent<MoM_NodeMonster>();
			monster.Initialize(model, true);
			// An empty or null override falls back to the model's own name key.
			monster.MonsterName = new LocalizationPacket(!string.IsNullOrEmpty(monsterNameKey) ? monsterNameKey : model.Name.Key);

			AddItem(monster);

			if (point != null)
			{
				monster.transform.position = point.transform.position;
			}

			// Hide on invisible node
			go.layer = LayerMask.NameToLayer("InvisibleNode");

			MostRecentMonster = monster;

			return monster;
		}

		/// <summary>
		/// The dictionaries exist from the first frame, but investigator attack FSMs are filled
		/// only after the database is initialised plus one more frame. One FSM is made per distinct
		/// MonsterType.
		/// </summary>
		System.Collections.IEnumerator Start()
		{
			_dictInvestigatorAttackFSMs = new Dictionary<MonsterType, PlayMakerFSM>();
			_dictMonsterAttackFSMs = new Dictionary<int, PlayMakerFSM>();

			while (MoMDBManager.IsInitialized == false)
			{
				yield return null;
			}

			// We do this a frame later because we're doing other things for performance purposes
			// but this DEFINATELY needs to wait until our DB has initialized.
			yield return null;

			// Initialize our list of attack FSMs
			foreach (var model in MoMDBManager.DB.Monsters)
			{
				if (model != null && model.Type != null && _dictInvestigatorAttackFSMs.ContainsKey(model.Type) == false)
				{
					// Create a brand new FSM component and manually set it up.
					// Dev note
					// We do not use AddComponent<PlayMakerFSM>() because it will automatically setup
					// fsm.FsmTemplate by looking through component properties and finding ones that
					// are connected to FsmTemplates. The manuall setup only uses the data on the 
					// AssetBundle to properly setup the FSM.
					var fsm = gameObject.AddComponent<PlayMakerFSM>();
					fsm.Fsm.Name = "FSM_" + model.Type.name;

					fsm.SetFsmTemplate(model.Type.InvestigatorAttacks.Asset);

					_dictInvestigatorAttackFSMs.Add(model.Type, fsm);
				}
			}
		}
	}
}
