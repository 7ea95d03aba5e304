using FENVIBEX.Common;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FENVIBEX.MoM
{
    /// <summary>
    /// Tracks searched rooms on two levels: this round's rooms (ordered, unique) and every room
    /// searched in any round, plus the room currently being searched.
    /// </summary>
    public class MoM_RoomManager : Manager<RoomModel>
    {
        public RoomModel CurrentRoom;

        private HashSet<RoomModel> _setAllFlaredRooms;
        private List<RoomModel> _currentRooms;

        /// <summary>
        /// Returns the number of flared rooms searched.
        /// </summary>
        /// <param name="thisRoundOnly">Should we return only the rooms searched this round?</param>
        public static int GetRoomCount(bool thisRoundOnly)
        {
            MoM_RoomManager instance = s_instance as MoM_RoomManager;
            if (instance == null || instance._setAllFlaredRooms == null)
            {
                return 0;
            }

            return thisRoundOnly ? instance._currentRooms.Count : instance._setAllFlaredRooms.Count;
        }

        /// <summary>
        /// Adds a searched room to the room manager.
        /// </summary>
        /// <param name="room">The room condition that is searched.</param>
        /// <param name="isCurrentRoom">Is this the current room being searched?</param>
        public static void AddRoom(RoomModel room, bool isCurrentRoom)
        {
            MoM_RoomManager instance = s_instance as MoM_RoomManager;
            if (instance == null)
            {
                return;
            }

            // Assumes Initialize has created the collections. A room is always recorded all-time,
            // even when it is not current.
            instance._setAllFlaredRooms.Add(room);
            if (isCurrentRoom)
            {
                instance.CurrentRoom = room;
                // AddUniqueItem keeps the round list free of duplicates when a room is searched
                // again.
                instance._currentRooms.AddUniqueItem(room);
            }
        }

        /// <summary>
        /// Gets a random searched room.
        /// </summary>
        /// <param name="thisRoundOnly">Gets a random room only from this round?</param>
        public static RoomModel GetRandomCurrentRoom(bool thisRoundOnly)
        {
            if (!SingletonBehaviour<Manager<RoomModel>>.InstanceExists)
            {
                return null;
            }

            MoM_RoomManager instance = s_instance as MoM_RoomManager;

            return (thisRoundOnly ? instance._currentRooms.GetRandomElement() : instance._setAllFlaredRooms.GetRandomElement());
        }

        /// <summary>
        /// Gets either all searched rooms or all searched rooms in this round.
        /// </summary>
        /// <param name="thisRoundOnly">Should we return only this round's rooms?</param>
        public static List<RoomModel> GetAllRoomsCopy(bool thisRoundOnly)
        {
            MoM_RoomManager instance = s_instance as MoM_RoomManager;
            if (instance == null)
            {
                return null;
            }

            if (thisRoundOnly)
            {
                return new List<RoomModel>(instance._currentRooms);
            }

            return new List<RoomModel>(instance._setAllFlaredRooms);
        }

        /// <summary>
        /// Gets the current room.
        /// </summary>
        public static RoomModel GetCurrentRoom()
        {
            if (!SingletonBehaviour<Manager<RoomModel>>.InstanceExists)
            {
                return null;
            }

            MoM_RoomManager instance = s_instance as MoM_RoomManager;
            return instance.CurrentRoom;
        }

        /// <summary>
        /// Checks to see if the given RoomModel has been searched before.
        /// </summary>
        /// <param name="room">The RoomModel to check against.</param>
        /// <param name="thisRoundOnly">Should we check against the room models searched in this round, or any round?</param>
        public static bool CheckCurrentRoom(RoomModel room, bool thisRoundOnly)
        {
            if (room == null)
            {
                return false;
            }

            if (!SingletonBehaviour<Manager<RoomModel>>.InstanceExists)
            {
                return false;
            }

            MoM_RoomManager instance = s_instance as MoM_RoomManager;
            return (thisRoundOnly ? instance._currentRooms.Contains(room) : instance._setAllFlaredRooms.Contains(room));
        }

        /// <summary>
        /// Checks to see if the name of a RoomModel is contained in the name given as parameter.
        /// </summary>
        /// <param name="roomName">The name of the room to check.</param>
        /// <param name="thisRoundOnly">Should we check just the room models searched in this round, or any round?</param>
        public static bool CheckCurrentRoom(string roomName, bool thisRoundOnly)
        {
            if (string.IsNullOrEmpty(roomName))
            {
                return false;
            }

            MoM_RoomManager instance = s_instance as MoM_RoomManager;
            if (instance == null)
            {
                return false;
            }

            // The name is upper-cased and matched by substring against localization keys, e.g.
            // "hall" matches a key containing "HALL".
            roomName = roomName.ToUpper();
            if (thisRoundOnly)
            {
                if (instance._currentRooms == null)
                {
                    return false;
                }

                for (int j = 0; j < instance._currentRooms.Count; ++j)
                {
                    if (instance._currentRooms[j] != null && instance._currentRooms[j].Name != null && instance._currentRooms[j].Name.Key != null && instance._currentRooms[j].Name.Key.Contains(roomName))
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (instance._setAllFlaredRooms == null)
                {
                    return false;
                }

                foreach (RoomModel item in instance._setAllFlaredRooms)
                {
                    if (item != null && item.Name != null && item.Name.Key != null && item.Name.Key.Contains(roomName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Clears the given RoomModel from our list of searched rooms. Can optionally clear the room from the list of searches in this round, or from all rounds.
        /// </summary>
        /// <param name="room">The RoomModel to clear.</param>
        /// <param name="currentOnly">Should we clear the room from the rooms searched this round, or from all rounds?</param> 
        public static void ClearRoom(RoomModel room, bool currentOnly)
        {
            MoM_RoomManager instance = s_instance as MoM_RoomManager;
            if (instance == null)
            {
                return;
            }

            // Removal from the round list is unconditional. The all-time set is only touched when
            // currentOnly is false.
            instance._currentRooms.Remove(room);
            if (!currentOnly)
            {
                instance._setAllFlaredRooms.Remove(room);
            }
        }

        /// <summary>
        /// Clears all RoomModels from lists.
        /// </summary>
        /// <param name="currentOnly">Should we clear all RoomModels from the current list only, or from the set of all RoomModels?</param>
        public static void ClearRooms(bool currentOnly)
        {
            MoM_RoomManager instance = s_instance as MoM_RoomManager;
            if (instance == null)
            {
                return;
            }

            instance._currentRooms.Clear();
            if (!currentOnly)
            {
                instance._setAllFlaredRooms.Clear();
            }
        }

        public static SavedRoom[] Save(out SavedRoom currentRoom)
        {
            currentRoom = null;
            MoM_RoomManager instance = s_instance as MoM_RoomManager;

            return instance != null ? instance.ImplSave(out currentRoom) : null;
        }

        public static void Load(SavedRoom[] savedRoomData, SavedRoom currentRoom)
        {
            MoM_RoomManager instance = s_instance as MoM_RoomManager;
            if (instance != null)
            {
                instance.ImplLoad(savedRoomData, currentRoom);
            }
        }

        #region Manager Overrides
        /// <summary>
        /// Collections are created before base.Initialize so they exist by the time the base setup
        /// finishes.
        /// </summary>
        protected override void Initialize()
        {
            _setAllFlaredRooms = new HashSet<RoomModel>();
            _currentRooms = new List<RoomModel>(64);

            base.Initialize();
        }

        protected override void Shutdown()
        {
            if (_setAllFlaredRooms != null)
            {
                _setAllFlaredRooms.Clear();
            }

            base.Shutdown();
        }
        #endregion

        private SavedRoom[] ImplSave(out SavedRoom currentRoom)
        {
            // The current room is saved separately from the room list, so it is restored even if
            // it is not in the all-time set.
            currentRoom = CurrentRoom != null ? new SavedRoom() { Id = CurrentRoom.Id, Current = true } : null;

            if (_setAllFlaredRooms != null && _currentRooms != null)
            {
                int i = 0;
                SavedRoom[] savedRooms = new SavedRoom[_setAllFlaredRooms.Count];
                foreach (RoomModel room in _setAllFlaredRooms)
                {
                   // Each flared room is saved once, and Current marks whether it is also in this
                   // round's list.
                   savedRooms[i] = new SavedRoom() { Id = room.Id, Current = _currentRooms.Contains(room) };
                    i++;
                }

                return savedRooms;
            }

            return null;
        }

        private void ImplLoad(SavedRoom[] savedRoomData, SavedRoom currentRoom)
        {
            if (savedRoomData != null)
            {
                RoomModel room = null;

                for (int i = 0; i < savedRoomData.Length; ++i)
                {
                    if (savedRoomData[i] != null)
                    {
                        // A positive id is used for lookup. Records without one fall back to the
                        // obsolete room name, so older saves still load.
                        if (savedRoomData[i].Id > 0)
                        {
                            room = MoMDBManager.DB.GetRoomById(savedRoomData[i].Id);
                        }
                        else
                        {
                            room = MoMDBManager.DB.GetRoomByName(savedRoomData[i].RoomName);
                        }

                        if (room != null)
                        {
                            // Loaded rooms are added through AddRoom, so the last current entry
                            // also becomes CurrentRoom until it is set below.
                            AddRoom(room, savedRoomData[i].Current);
                        }
                    }
                }
            }

            // A missing or unresolvable saved current room leaves CurrentRoom null.
            if (currentRoom != null && currentRoom.Id > 0)
            {
                CurrentRoom = currentRoom != null ? MoMDBManager.DB.GetRoomById(currentRoom.Id) : null;
            }
            else
            {
                CurrentRoom = currentRoom != null ? MoMDBManager.DB.GetRoomByName(currentRoom.RoomName) : null;
            }
        }
    }

    [System.Serializable]
    public class SavedRoom
    {
        /// <summary>
        /// Read only as a fallback on load when Id is not positive.
        /// </summary>
        [System.Obsolete("Use Id instead")]
        public string RoomName;
        public bool Current;
        public int Id;
    }
}
