/*
 * Adds the game-specific part of saving and loading on top of the base GameSerializer. Save
 * gathers the phase, objective key and win cutscene id into one reused MoM_SerializedGame,
 * together with deck and queue data from the registered mythos serializer, puzzle data and room
 * data. Load pushes those parts back into the mythos serializer, the puzzle manager and the room
 * manager, reads three integer globals from the base serialized game, and then restores the phase,
 * objective and cutscene. Save and load both stop with an error until RegisterMythosSerializer has
 * run, which MoM_MythosManagerSerializer does in its Start. FindGameObject turns saved monster and
 * item records into scene objects.
 */
using FENVIBEX.Common;
using System.Linq;
using System;
using UnityEngine;

namespace FENVIBEX.MoM
{
    /// <summary>
    /// MoM game serializer. Handles game-specific saving and loading.
    /// </summary>
    public class MoM_GameSerializer : GameSerializer
    {
		/// <summary>
		/// Payload returned by ImplGameSpecificSave and expected by ImplGameSpecificLoad through an
		/// as-cast; any other object type makes load log an error and stop.
		/// </summary>
		[Serializable]
		public class MoM_SerializedGame
		{
			public GamePhase CurrentPhase;
			public SavedMythosManager MythosData;
			public SavedPuzzle[] PuzzleData;
			public SavedRoom[] RoomData;

			/// <summary>
			/// Room that was current at save time, filled through the out parameter of
			/// MoM_RoomManager.Save.
			/// </summary>
			public SavedRoom CurrentRoomData;
			/// <summary>
			/// Null when no objective was set; load then leaves GameController.CurrentObjective as
			/// it is.
			/// </summary>
			public string CurrentObjectiveKey;
			public bool IsWinEnabled;
			/// <summary>
			/// Kept as an int: save casts GameController.CurrentWinCutscene to int and load casts
			/// it back to Cutscene.
			/// </summary>
			public int WinCutsceneId;
		}

		/// <summary>
		/// The static data is reused for every save, so a key that a save does not rewrite keeps
		/// its value from an earlier save.
		/// </summary>
		private static MoM_SerializedGame s_MoMData = null;
		/// <summary>
		/// Set only through RegisterMythosSerializer; save and load both log an error and bail out
		/// while it is null.
		/// </summary>
		private static MoM_MythosManagerSerializer s_mythosSerializer = null;

		public static void RegisterMythosSerializer(MoM_MythosManagerSerializer serializer)
		{
			// A null argument is ignored, so an earlier registration stays; a later non-null
			// registration replaces the earlier one.
			if (serializer == null)
				return;
			s_mythosSerializer = serializer;
		}

		protected override void Initialize()
		{
			base.Initialize();
            // A fresh payload for each Initialize; save and load also create one lazily if it is
            // still null.
            s_MoMData = new MoM_SerializedGame();
		}

        protected override object ImplGameSpecificSave()
		{
			// Without base game data there is nothing to attach to, so no game-specific payload is
			// produced.
			if (GameSerializer.GetSerializedGame() == null)
			{
				DebugBehaviour.LogError("No base game data");
				return null;
			}

			if (s_mythosSerializer == null)
			{
				DebugBehaviour.LogError("Mythos serializer is null");
				return null;
			}

            if (s_MoMData == null)
                s_MoMData = new MoM_SerializedGame();

            s_MoMData.CurrentPhase = GameController.CurrentPhase;
			// The objective key is cleared explicitly when there is no objective, because the
			// reused payload would otherwise carry the key from the previous save.
			if(GameController.CurrentObjective != null)
			{
				s_MoMData.CurrentObjectiveKey = GameController.CurrentObjective.Key;
			}
			else
			{
				s_MoMData.CurrentObjectiveKey = null;
			}

			s_MoMData.WinCutsceneId = (int)GameController.CurrentWinCutscene;

			// Serialize Mythos data
			s_MoMData.MythosData = s_mythosSerializer.Save();

			// Serialize Puzzle data
			s_MoMData.PuzzleData = MoM_PuzzleManager.Save();

			// Serialize Room/Tile data
			SavedRoom currentRoom = null;
			// The room manager returns every saved room and reports the current one through the
			// out parameter.
			s_MoMData.RoomData = MoM_RoomManager.Save(out currentRoom);
			s_MoMData.CurrentRoomData = currentRoom;

			// Returns the shared static instance itself, so each later save overwrites this same
			// object.
			return s_MoMData;
        }

		protected override void ImplGameSpecificLoad(object gameSpecificData)
		{
			// The as-cast gives null for both null input and input of a different type, and the
			// check below catches both.
			MoM_SerializedGame momSaveData = gameSpecificData as MoM_SerializedGame;

			if (momSaveData == null)
			{
				DebugBehaviour.LogError("No MoM data found!");
				return;
			}

			if (s_mythosSerializer == null)
			{
				DebugBehaviour.LogError("Mythos serializer is null");
				return;
			}

            if (s_MoMData == null)
                s_MoMData = new MoM_SerializedGame();

            // Only the mythos part is mirrored into the static payload; its other fields keep what
            // the last save or Initialize left.
            s_MoMData.MythosData = momSaveData.MythosData;

			// Deserialize mythos data
			s_mythosSerializer.Load(momSaveData.MythosData);

			// Deserialize puzzle data
			MoM_PuzzleManager.Load(momSaveData.PuzzleData);

			// Deserialize room/tile data
			MoM_RoomManager.Load(momSaveData.RoomData, momSaveData.CurrentRoomData);

            // Global Variables save / load
            var unspentVar = GameSerializer.GetSerializedGame().GlobalVariables.IntVars.FirstOrDefault(savedVar => savedVar.Name == "UnspentThreat");
            // Globals are read by name from the base serialized game; a missing entry logs an
            // error and leaves the current GameData value in place.
            if (unspentVar == null)
                DebugBehaviour.LogError("Unable to load UnspentThreat global variable");
            else
                GameData.UnspentThreat = unspentVar.Value;

            var totalVar = GameSerializer.GetSerializedGame().GlobalVariables.IntVars.FirstOrDefault(savedVar => savedVar.Name == "TotalThreat");
            if (totalVar == null)
                DebugBehaviour.LogError("Unable to load TotalThreat global variable");
            else
                GameData.TotalThreat = totalVar.Value;

            var roundVar = GameSerializer.GetSerializedGame().GlobalVariables.IntVars.FirstOrDefault(savedVar => savedVar.Name == "Round");
            if (roundVar == null)
                DebugBehaviour.LogError("Unable to load Round global variable");
            else
                GameData.SetRound(roundVar.Value, false);

            // Don't show any messages
            MessageViewManager.Hide();

            // The phase is loaded only after the mythos deck, puzzles, rooms and the threat and
            // round values have been restored.
            GameController.LoadPhase(momSaveData.CurrentPhase);

			// A null key leaves the current objective untouched rather than clearing it.
			if ( momSaveData.CurrentObjectiveKey != null)
			{
				GameController.CurrentObjective = new LocalizationPacket( momSaveData.CurrentObjectiveKey );
			}

			GameController.CurrentWinCutscene = (Cutscene)momSaveData.WinCutsceneId;
		}
		
		/// <summary>
		/// Empties the map monster and item managers, the tiles, the rooms and the mythos story
		/// queue, so the current map objects are not mixed with those that loading recreates.
		/// </summary>
		protected override void ImplGameSpecificPreload()
		{
			// Clean up map monsters
			Manager<MoM_NodeMonster>.RemoveAll( true );
			// Clean up map items
			Manager<MoM_NodeItem>.RemoveAll( true );
			// Clean the tiles
			MoM_MapTileManager.ClearTiles( false );
			// Clean the rooms
			MoM_RoomManager.ClearRooms( false );
			//Clean the story queue
			MoM_MythosManager.ClearStoryQueue();
		}

		/// <summary>
		/// Resolves a saved record to a scene object. Monsters and items flagged WasGenerated are
		/// respawned from the database; others are found by the base lookup and patched. Any other
		/// data goes straight to the base lookup.
		/// </summary>
		protected override GameObject FindGameObject(string name, object objectSpecificData)
        {
            if (objectSpecificData is MoM_SavedNodeMonster)
            {
                MoM_SavedNodeMonster serializedMonsterData = objectSpecificData as MoM_SavedNodeMonster;
                
                // A generated monster is rebuilt rather than found. The database search takes the
                // first model in list order whose Id equals the saved Id or whose name key equals
                // the saved name, so a name match at index 0 wins over an Id match at index 5.
                if (serializedMonsterData.WasGenerated)
                {
                    // Find the monster model using its id
                    MonsterModel monsterModel = MoMDBManager.DB.Monsters.FirstOrDefault(m => m != null &&
                            (m.Id == serializedMonsterData.Id || (m.Name != null && m.Name.Key == serializedMonsterData.MonsterName)));

                    // If no model is found or spawning fails, control falls through to the base
                    // lookup at the end of the method.
                    if (monsterModel == null)
                    {
                        DebugBehaviour.LogError(string.Format("Unable to find monster in database with id {0} or name {1}: ", serializedMonsterData.Id, serializedMonsterData.MonsterName));
                    }
                    else
                    {
                        // Spawn the monster
                        MoM_NodeMonster monster = MoM_MonsterManager.SpawnMonster(monsterModel, serializedMonsterData.MonsterName);
                        if (monster == null)
                        {
                            DebugBehaviour.LogError("Unable to spawn new monster: " + serializedMonsterData.MonsterName);
                        }
                        else
                        {
                            // The saved record's Name is rewritten to the full name of the newly
                            // spawned object.
                            serializedMonsterData.Name = FENVIBEXTools.GetFullName(monster.gameObject);
                            return monster.gameObject;
                        }
                    }
                }
                else
                {
                    // A non-generated monster already exists in the scene; its localized name is
                    // restored only when a non-empty name was saved.
                    GameObject nodeObject = base.FindGameObject(name, objectSpecificData);
                    if (nodeObject != null)
                    {
                        MoM_NodeMonster monster = nodeObject.GetComponent<MoM_NodeMonster>();
                        if (monster != null && !string.IsNullOrEmpty(serializedMonsterData.MonsterName))
                        {
                            // Load the name into the monster
                            monster.MonsterName = new LocalizationPacket(serializedMonsterData.MonsterName);
                        }
                    }
                    return nodeObject;
                }
            }
            else if (objectSpecificData is MoM_SavedNodeItem)
            {
                MoM_SavedNodeItem serializedItemData = objectSpecificData as MoM_SavedNodeItem;

                // Items use the same first-match rule as monsters: Id or name key, first in list
                // order.
                if (serializedItemData.WasGenerated)
                {
                    ItemModel itemModel = MoMDBManager.DB.Items.FirstOrDefault(item => item != null &&
                            (item.Id == serializedItemData.Id || (item.Name != null && item.Name.Key == serializedItemData.ItemName)));

                    if (itemModel == null)
                    {
                        DebugBehaviour.LogError(string.Format("Unable to find item in database with id {0} or name {1}: ", serializedItemData.Id, serializedItemData.ItemName));
                    }
                    else
                    {
                        // Spawn the item
                        MoM_NodeItem item = MoM_ItemManager.SpawnItem(itemModel);
                        if (item == null)
                        {
                            DebugBehaviour.LogError("Unable to spawn new item: " + serializedItemData.ItemName);
                        }
                        else
                        {
                            // As with monsters, the record's Name is replaced with the spawned
                            // item's full name.
                            serializedItemData.Name = FENVIBEXTools.GetFullName(item.gameObject);
                            return item.gameObject;
                        }
                    }
                }
                else
                {
                    GameObject nodeObject = base.FindGameObject(name, objectSpecificData);
                    // A collected item found in the scene is added back to the item manager, which
                    // Preload empties.
                    if (serializedItemData.HasBeenCollected && nodeObject != null)
                    {
                        Manager<MoM_NodeItem>.AddItem(nodeObject.GetComponent<MoM_NodeItem>());
                    }
                    return nodeObject;
                }
            }

            // Covers any data that is neither a saved monster nor a saved item, as well as the
            // failure paths above.
            return base.FindGameObject(name, objectSpecificData);
        }
    }
}
