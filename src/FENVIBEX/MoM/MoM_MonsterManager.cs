/*
 * Tracks the monster nodes in play as a singleton manager, spawns new ones and caches PlayMaker
 * attack state machines. Every spawn method picks a spawn point and passes it to ImplSpawnMonster,
 * which builds the GameObject and registers it through AddItem. The add and remove hooks then set
 * a copy ID, update the monster menu and keep GameData.MonsterCount equal to the item count. The
 * static helpers reach the one instance through s_instance and return a neutral value when it is
 * missing. Start builds one investigator-attack FSM per monster type once the database is ready,
 * while monster attack FSMs are built on first request for each model Id.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using FENVIBEX.Common;
using FENVIBEX.Common.TableData;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM
{
	public class MoM_MonsterManager : FENVIBEX.Common.Manager<MoM_NodeMonster>
	{
		public delegate void ActivationsFinishedDelegate();
		#region private fields
		/// <summary>
		/// Monsters waiting to die, in the order they were queued; created on first
		/// QueuePendingDeath with room for 8 entries before it grows.
		/// </summary>
		private Queue<MoM_NodeMonster>		_queuePendingDead;	
		/// <summary>
		/// Last monster built by ImplSpawnMonster, unless something else has set MostRecentMonster
		/// since then.
		/// </summary>
		private MoM_NodeMonster				_mostRecentMonster;
		
		/// <summary>
		/// One investigator-attack FSM per distinct MonsterType, filled by Start once the database
		/// is initialized.
		/// </summary>
		private Dictionary<MonsterType, PlayMakerFSM>	_dictInvestigatorAttackFSMs;
		/// <summary>
		/// Monster attack FSMs keyed by MonsterModel.Id and built on first request; stays null
		/// until Start has run, so the init checks fail before that.
		/// </summary>
		private Dictionary<int, PlayMakerFSM>			_dictMonsterAttackFSMs;
		#endregion
		
		#region public properties
		[SerializeField]
		private MoM_MonsterMenuViewManager _monsterMenu;
		/// <summary>
		/// Write-only; OnItemAdded and OnItemRemoved skip their menu updates while this is null.
		/// </summary>
		public MoM_MonsterMenuViewManager MonsterMenu
		{
			set { _monsterMenu = value; }
		}
		#endregion
		

		
		#region public methods
		/// <summary>
		/// Counts non-null monsters whose Cooldown is zero or less and that do not set
		/// IgnoreNormalActivation. For example, cooldowns 0, 2 and -1 with the third one ignoring
		/// normal activation give 1. Returns 0 before the manager or its list exists.
		/// </summary>
		public static int GetCountThatWillActivate()
		{
			MoM_MonsterManager monsterManager = s_instance as MoM_MonsterManager;
			if (monsterManager == null || monsterManager._allItems == null)
			{
				return 0;
			}
			
			int numActivations = 0;
			for (int i = 0; i < monsterManager._allItems.Count; i++)
			{
				if (monsterManager._allItems[i] != null &&
					monsterManager._allItems[i].Cooldown <= 0 &&
				    !monsterManager._allItems[i].IgnoreNormalActivation)
				{
					numActivations++;
				}
			}
			
			return numActivations;
		}
		
		// This is just a test method for checking all the investigator attacks of certain monster types
		public static void InvestigatorAttackTest(MonsterType type)
		{
			MoM_MonsterManager monsterManager = s_instance as MoM_MonsterManager;
			if (monsterManager == null || monsterManager._dictInvestigatorAttackFSMs == null)
			{
				DebugBehaviour.LogError("MonsterManager has not been initialized.");
				return;
			}
			
			if (type == null)
			{
				DebugBehaviour.LogError("MonsterType is required.");
				return;
			}
			
			// A type with no cached FSM is silently ignored.
			if (monsterManager._dictInvestigatorAttackFSMs.ContainsKey(type))
			{
				PlayMakerFSM fsm = monsterManager._dictInvestigatorAttackFSMs[type];
				fsm.SendEvent(MoM_Globals.Event_Monster_Investigator_Attack);
			}
		}
		
		// Note: Monster attack FSMs are cached per MonsterModel.
		// This also assumes each monster has unique MonsterModel. If there are ever monster variants, then this
		// logic must be changed such that each monster holds its own reference to its attack FSM
		public static PlayMakerFSM GetCachedMonsterAttackFSM(MonsterModel model)
		{
			MoM_MonsterManager monsterManager = s_instance as MoM_MonsterManager;
			if (monsterManager == null || monsterManager._dictMonsterAttackFSMs == null)
			{
				DebugBehaviour.LogError("Monster Manager has not been initialized.");
				return null;
			}
			
			if (model == null)
			{
				return null;
			}

			// Cache hit: every later call for the same model Id returns the same component, so all
			// monsters sharing a model share one FSM.
			if (monsterManager._dictMonsterAttackFSMs.ContainsKey(model.Id))
			{
				return monsterManager._dictMonsterAttackFSMs[model.Id];
			}
			else
			{
				// The using block disposes the runtime template when it exits, which includes the
				// return path below.
				using (RuntimeFsmTemplate rtTemplate = model.Attack)
				{
					// The new FSM is added as a component on the manager's own GameObject, so it
					// lives as long as the manager does.
					PlayMakerFSM fsm = monsterManager.gameObject.AddComponent<PlayMakerFSM>();
					fsm.Fsm.Name = "FSM_Monster_Attack_" + model.name;
					fsm.SetFsmTemplate(rtTemplate.Asset);
					monsterManager._dictMonsterAttackFSMs.Add(model.Id, fsm);
					
					// Need to Start() on the Fsm after assignment from template
					fsm.Fsm.Start();
					
					return fsm;
				}
			}
		}
		
		public static MoM_NodeMonster MostRecentMonster
		{
			get
			{
				if (s_instance != null)
				{
					return (s_instance as MoM_MonsterManager)._mostRecentMonster;
				}
				return null;
			}
			set
			{
				MoM_MonsterManager monsterManager = s_instance as MoM_MonsterManager;
				// The assignment runs only when the value changes; a missing manager makes the set
				// a no-op.
				if (monsterManager != null && monsterManager._mostRecentMonster != value)
				{
					monsterManager._mostRecentMonster = value;
				}
			}
		}
		
		public static bool IsMonsterInPlay(MonsterModel model)
		{
			// Compares models by reference and stops at the first match.
			return FindItem(delegate(MoM_NodeMonster monster) {
				return (monster != null && monster.Model == model);
			}) != null;
		}
		
		public static int GetCountInPlay(MonsterModel model)
		{
			MoM_MonsterManager monsterManager = s_instance as MoM_MonsterManager;
			// The check is on the attack-FSM dictionary, so this reports "not initialized" and
			// returns 0 until Start has created it.
			if (monsterManager == null || monsterManager._dictMonsterAttackFSMs == null)
			{
				DebugBehaviour.LogError("Monster Manager has not been initialized.");
				return 0;
			}

			int count = 0;
			for (int i = 0; i < monsterManager._allItems.Count; i++)
			{
				if (monsterManager._allItems[i].Model == model)
				{
					count++;
				}
			}
			
			return count;
		}
		
		public static MonsterModel GetRandomMonster(MonsterTraits includeTraits, MonsterTraits excludeTraits)
		{
			// Draws from the available monsters supplied by the collection manager.
			return GetRandomMonster(MoMDBManager.CollectionManager.GetAvailableMonsters(),
			                        includeTraits,
			                        excludeTraits);
		}
		
		public static MonsterModel GetRandomMonster(IEnumerable<MonsterModel> monsterPool,
		                                            MonsterTraits includeTraits,
		                                            MonsterTraits excludeTraits)
		{
			IEnumerable<MonsterModel> results = monsterPool;
			if (results != null)
			{
				// Unique monsters are always excluded, even when the caller passes
				// MonsterTraits.None.
				excludeTraits |= MonsterTraits.Unique;
				
				if (includeTraits != MonsterTraits.None)
				{
					// A monster must have every include trait, but any single exclude trait
					// removes it. For example, include Flying with exclude None keeps flying
					// monsters that are not Unique.
					results = results.Where(p => p.HasAllTraits(includeTraits));
				}
	
				if (excludeTraits != MonsterTraits.None)
				{
					results = results.Where(p => !p.HasAnyTraits(excludeTraits));
				}
			}
			
			// The filters are lazy, so they are applied while GetRandomElement enumerates; a null
			// pool gives null.
			return results != null ? FENVIBEXTools.GetRandomElement<MonsterModel>(results) : null;
		}
		
		// Used mostly to immediately deactivate the node and prevent other attacks from triggering it.
		public static bool IsMonsterQueuedForDeath(MoM_NodeMonster monster)
		{
			if (monster == null)
			{
				return false;
			}
			MoM_MonsterManager monsterManager = s_instance as MoM_MonsterManager;
			if (monsterManager == null)
			{
				return false;
			}
			// This is a linear search through the queue; it returns false if nothing has been
			// queued yet.
			return monsterManager._queuePendingDead != null &&
				   monsterManager._queuePendingDead.Contains(monster);
		}
		
		public static void QueuePendingDeath(MoM_NodeMonster monster)
		{
			MoM_MonsterManager monsterManager = s_instance as MoM_MonsterManager;
			if (monsterManager == null)
			{
				return;
			}
			
			if (monsterManager._queuePendingDead == null)
			{
				monsterManager._queuePendingDead = new Queue<MoM_NodeMonster>(8);
			}
			// Duplicates are not checked, so the same monster can be queued twice.
			monsterManager._queuePendingDead.Enqueue(monster);
		}
		
		public static MoM_NodeMonster DequeuePendingDeath()
		{
			MoM_MonsterManager monsterManager = s_instance as MoM_MonsterManager;
			if (monsterManager == null)
			{
				return null;
			}
			
			// Returns null, not an exception, when the queue was never created or is empty.
			if (monsterManager._queuePendingDead == null || monsterManager._queuePendingDead.Count == 0)
			{
				return null;
			}
			return monsterManager._queuePendingDead.Dequeue();
		}
		
		// Drop a new random monster into play on a random spawn location on a given tile
		public static MoM_NodeMonster SpawnMonsterOnTile(MoM_MapTile tile, MonsterModel model, string monsterNameKeyOverride = null)
		{
			MoM_MonsterManager monsterManager = s_instance as MoM_MonsterManager;
			if (monsterManager == null)
			{
				return null;
			}
			
			MoM_SpawnPoint point = MoM_SpawnPointManager.GetRandomSpawnPointOnTile(tile);
			return monsterManager.ImplSpawnMonster(point, model, monsterNameKeyOverride);
		}
		
		public static MoM_NodeMonster SpawnMonsterOnTile(List<MoM_MapTile> tiles, MonsterModel model, string monsterNameKeyOverride = null)
		{
			MoM_MonsterManager monsterManager = s_instance as MoM_MonsterManager;
			if (monsterManager == null)
			{
				return null;
			}
			
			// The spawn point is chosen at random across all the given tiles.
			MoM_SpawnPoint point = MoM_SpawnPointManager.GetRandomSpawnPointOnTile(tiles);
			return monsterManager.ImplSpawnMonster(point, model, monsterNameKeyOverride);
		}
		
		public static MoM_NodeMonster SpawnMonsterOnSpawnPoint(MoM_SpawnPoint spawnPoint, MonsterModel model, string monsterNameKeyOverride = null)
		{
			MoM_MonsterManager monsterManager = s_instance as MoM_MonsterManager;
			// These two entry points reject a null model; the tile overloads pass it through to
			// ImplSpawnMonster unchecked.
			if (monsterManager == null || model == null)
			{
				return null;
			}

			return monsterManager.ImplSpawnMonster(spawnPoint, model, monsterNameKeyOverride);
		}
		
		public static MoM_NodeMonster SpawnMonster(MonsterModel model, string monsterNameKeyOverride = null)
		{
			MoM_MonsterManager monsterManager = s_instance as MoM_MonsterManager;
			if (monsterManager == null || model == null)
			{
				return null;
			}

			MoM_SpawnPoint point = MoM_SpawnPointManager.GetRandomSpawnPoint();
			return monsterManager.ImplSpawnMonster(point, model, monsterNameKeyOverride);
		}
		#endregion
		
		#region protected methods
		/// <summary>
		/// Runs when AddItem registers a monster, after the base bookkeeping has added it to
		/// _allItems.
		/// </summary>
		protected override void OnItemAdded(MoM_NodeMonster item)
		{
			base.OnItemAdded(item);

			// Copy hygiene: see if an item with the same image already exists
			bool imageExists = false;
			if (item != null && item.Model != null && item.Model.Image != null)
			{
				Sprite image = item.Model.Image.Asset;
				for (int i = 0; i < _allItems.Count; i++)
				{
					// Compares each other monster's Image with this model's image asset to find a
					// second copy of the same artwork.
					if (_allItems[i] != null && _allItems[i] != item &&
					    _allItems[i].Image == image)
					{
						imageExists = true;
						break;
					}
				}
			}
			
			// If an item with an existing image already exists, set this copy ID to something that at least isn't
			// taken already
			if (imageExists)
			{
				int validCopyID = 0;
				// Takes the lowest CopyID from 1 to 6 that no monster holds. For example, with
				// copies 1 and 2 in use the result is 3; if all six are in use, CopyID stays 0.
				for (int i = 1; i <= 6; i++)
				{
				    bool hasCopy = false;
				    for (int monsterIndex = 0; monsterIndex < _allItems.Count; monsterIndex++)
				    {
				        if (_allItems[monsterIndex] != null &&
				            _allItems[monsterIndex].CopyID == i)
				        {
				            hasCopy = true;
				            break;
				        }
				    }
					
				    if (!hasCopy)
				    {
				        validCopyID = i;
				        break;
				    }
				}

			    item.CopyID = validCopyID;
			}
			
			if (_monsterMenu != null)
			{
				_monsterMenu.CreateMonsterView(item);
			}
			// Recomputed from the list on every add, remove or empty, so the stored count cannot
			// drift.
			GameData.MonsterCount = _allItems.Count;
		}
		
		protected override void OnItemRemoved(MoM_NodeMonster item, bool destroy)
		{
			base.OnItemRemoved(item, destroy);
			
			if (_monsterMenu != null)
			{
				_monsterMenu.RemoveMonsterView(item);
			}
			
			if (item != null)
			{
				// Kill runs after the base removal and after the menu view is gone; destroy is
				// passed straight through.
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
		/// Builds the monster under this manager and registers it with AddItem before moving it.
		/// That means OnItemAdded's copy-ID and menu work happens while the monster is still at its
		/// creation position.
		/// </summary>
		private MoM_NodeMonster ImplSpawnMonster(MoM_SpawnPoint point, MonsterModel model, string monsterNameKey)
		{
			GameObject monsterObj = new GameObject("RandomMonster");
			monsterObj.transform.SetParent(transform);
			// The name is made unique against every Transform under the manager, including nested
			// children.
			monsterObj.name = FENVIBEXTools.GetUniqueName(model.Name.Key, transform.GetComponentsInChildren<Transform>());
			monsterObj.AddMissingComponent<SpriteRenderer>();
			MoM_NodeMonster monster = monsterObj.AddMissingComponent<MoM_NodeMonster>();
			monster.Initialize(model, true);
			// An empty or null override falls back to the model's own name key.
			monster.MonsterName = new LocalizationPacket(string.IsNullOrEmpty(monsterNameKey) ? model.Name.Key : monsterNameKey);
			AddItem(monster);
			
			// Move the new monster to the spawn point
			if (point != null)
			{
				monster.transform.position = point.transform.position;
			}
			
			// Also it has to be on the invisible layer for raycasts not to hit it
			monsterObj.layer = LayerMask.NameToLayer(MoM_Globals.Layer_InvisibleNode);
			
			MostRecentMonster = monster;
			
			return monster;
		}

		/// <summary>
		/// Running as a coroutine lets it wait across frames for the database without blocking.
		/// </summary>
		private IEnumerator Start()
		{
			_dictInvestigatorAttackFSMs = new Dictionary<MonsterType, PlayMakerFSM>();
			_dictMonsterAttackFSMs = new Dictionary<int, PlayMakerFSM>();
			
			// Wait for the database to initialize before trying to cache the FSM monster attacks
			while (!MoMDBManager.IsInitialized)
			{
				yield return null;
			}
			
			// Waits one extra frame after the database reports it is initialized before reading
			// its monsters.
			yield return null;
			
			foreach (MonsterModel m in MoMDBManager.DB.Monsters)
			{
				// The first monster seen for each type supplies that type's InvestigatorAttacks
				// template; later monsters of the same type are skipped.
				if (m != null && m.Type != null && !_dictInvestigatorAttackFSMs.ContainsKey(m.Type))
				{
					PlayMakerFSM fsm = gameObject.AddComponent<PlayMakerFSM>();
					fsm.Fsm.Name = ("FSM_" + m.Type.name);
					
					fsm.SetFsmTemplate(m.Type.InvestigatorAttacks.Asset);
					_dictInvestigatorAttackFSMs.Add(m.Type, fsm);
				}
			}
		}
	}
}
