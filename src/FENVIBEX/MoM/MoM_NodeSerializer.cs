/*
 * Builds, loads and saves a map node's persisted state, picking a monster, item or plain
 * saved-node record by the type of the node component. Start initializes once and registers with
 * the game serializer if it is not already registered. Initialize snapshots the name path,
 * visibility, highlight and position. Load copies incoming fields into its own record and then
 * onto the live node, working out monster death and restoring item interaction options. Save
 * copies live monster or item state into the record before handing it to base.Save.
 */
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    public class MoM_NodeSerializer : FENVIBEX.Common.NodeSerializer
    {
        void Start()
        {
            // Initialize is public, so it may already have run before Start.
            if (!_initialized)
            {
                Initialize();
            }

            if (!GameSerializer.IsRegistered(this))
            {
                GameSerializer.RegisterNode(this);
            }
        }

        public void Initialize()
        {
            if (_initialized)
            {
                return;
            }
            // The flag is set before the component lookup, so an object without a node is not
            // retried later.
            _initialized = true;

            _fullNamePath = gameObject.GetFullName();
            _node = GetComponent<MoM_NodeBase>();
            if (_node == null)
            {
                // With no node, _serializedNode stays null.
                return;
            }

            // The record subtype chosen here later decides which branch Save takes. A monster
            // record starts from the live damage, toughness and cooldown.
            if (_node is MoM_NodeMonster)
            {
                MoM_NodeMonster monster = _node as MoM_NodeMonster;
                _serializedNode = new MoM_SavedNodeMonster()
                {
                    DamageCount = monster.DamageCount,
                    MaxDamage = monster.Toughness,
                    Cooldown = monster.Cooldown
                };
            }
            else if (_node is MoM_NodeItem)
            {
                _serializedNode = new MoM_SavedNodeItem();
            }
            else
            {
                _serializedNode = new SavedNode();
            }

            _serializedNode.Name = _fullNamePath;
            _serializedNode.Visible = _node.IsVisible;
            // Highlighted only records whether a Highlight object exists.
            _serializedNode.Highlighted = _node.Highlight != null;
            _serializedNode.WorldX = _node.transform.position.x;
            _serializedNode.WorldY = _node.transform.position.y;
            _serializedNode.WorldZ = _node.transform.position.z;
        }

        public override void Load(SavedNode serializedNode)
        {
            // When Load runs before Initialize, a monster record is created so a record exists.
            if (_serializedNode == null)
            {
                _serializedNode = new MoM_SavedNodeMonster();
            }

            base.Load(serializedNode);

            // The branch follows the incoming record's type. This record must be of the same
            // subtype, or loading stops with an error.
            if (serializedNode is MoM_SavedNodeMonster)
            {
                MoM_SavedNodeMonster monsterData = serializedNode as MoM_SavedNodeMonster;
                if (monsterData == null)
                {
                    PrintLoadError("Unable to cast SavedNode to MoM_SavedNodeMonster");
                    return;
                }

                MoM_SavedNodeMonster ourSavedNode = _serializedNode as MoM_SavedNodeMonster;
                if (ourSavedNode == null)
                {
                    PrintLoadError("Unable to cast SavedNode to MoM_SavedNodeMonster");
                    return;
                }

                // The saved fields are mirrored into this record first, so a later Save starts
                // from the loaded values.
                ourSavedNode.DamageCount = monsterData.DamageCount;
                ourSavedNode.MaxDamage = monsterData.MaxDamage;
                ourSavedNode.Cooldown = monsterData.Cooldown;
                ourSavedNode.WasGenerated = monsterData.WasGenerated;
                ourSavedNode.Id = monsterData.Id;

                MoM_NodeMonster monster = _node as MoM_NodeMonster;
                if (monster == null)
                {
                    PrintLoadError(string.Format("Unable to find MoM_NodeMonster on object: {0}", _fullNamePath));
                    return;
                }

                monster.DamageCount = ourSavedNode.DamageCount;
                monster.Toughness = ourSavedNode.MaxDamage;
                monster.Cooldown = ourSavedNode.Cooldown;
                // Death is derived, not loaded: DamageCount 3 with Toughness 3 makes the monster
                // dead, while 2 of 3 leaves it alive.
                monster.IsDead = (monster.DamageCount >= monster.Toughness);

                if (monster.IsDead)
                {
                    // A dead monster is dropped from the monster manager.
                    Manager<MoM_NodeMonster>.RemoveItem(monster);
                }
            }
            else if (serializedNode is MoM_SavedNodeItem)
            {
                MoM_SavedNodeItem itemData = serializedNode as MoM_SavedNodeItem;
                if (itemData == null)
                {
                    PrintLoadError("Unable to cast SavedNode to MoM_SavedNodeItem");
                    return;
                }

                MoM_SavedNodeItem ourSavedNode = _serializedNode as MoM_SavedNodeItem;
                if (ourSavedNode == null)
                {
                    PrintLoadError("Unable to cast SavedNode to Mom_SavedNodeItem");
                    return;
                }

                // If exactly one of the parallel arrays is null, loading logs an error. If both
                // are null, nothing is restored. WasGenerated, HasBeenCollected and Id are copied
                // only on the full path below.
                if ((itemData.InteractionKeys != null && itemData.EventNames == null) ||
                    (itemData.InteractionKeys == null && itemData.EventNames != null))
                {
                    PrintLoadError(string.Format("Null collection mismatch. InteractionKeys {0}, EventNames {1}", itemData.InteractionKeys, itemData.EventNames));
                }
                else if (itemData.InteractionKeys != null && itemData.EventNames != null)
                {
                    if (itemData.InteractionKeys.Length != itemData.EventNames.Length)
                    {
                        PrintLoadError(string.Format("InteractionKeys/EventNames counts do not match. InteractionKeys {0}, EventNames {1}", itemData.InteractionKeys.Length, itemData.EventNames.Length));
                    }
                    else
                    {
                        MoM_NodeItem item = _node as MoM_NodeItem;
                        if (item == null)
                        {
                            PrintLoadError(string.Format("Unable find MoM_NodeItem on object: {0}", _fullNamePath));
                        }
                        else
                        {
                            // Arrays are allocated only when absent and are sized to the incoming
                            // data.
                            if (ourSavedNode.InteractionKeys == null)
                            {
                                ourSavedNode.InteractionKeys = new string[itemData.InteractionKeys.Length];
                            }
                            if (ourSavedNode.EventNames == null)
                            {
                                ourSavedNode.EventNames = new string[itemData.EventNames.Length];
                            }
                            
                            // Existing entries are nulled before the copy.
                            for (int i = 0; i < ourSavedNode.InteractionKeys.Length; i++)
                            {
                                ourSavedNode.InteractionKeys[i] = null;
                                ourSavedNode.EventNames[i] = null;
                            }

                            ourSavedNode.WasGenerated = itemData.WasGenerated;
                            ourSavedNode.HasBeenCollected = itemData.HasBeenCollected;
                            ourSavedNode.Id = itemData.Id;

                            int cap = itemData.InteractionKeys.Length;
                            for (int i = 0; i < cap; i++)
                            {
                                ourSavedNode.InteractionKeys[i] = itemData.InteractionKeys[i];
                                ourSavedNode.EventNames[i] = itemData.EventNames[i];

                                // Each key/event pair is applied to the item's interaction slot
                                // with the same index, with the key wrapped in a localization
                                // packet.
                                item.SetInteractionOption(i, new LocalizationPacket(itemData.InteractionKeys[i]), itemData.EventNames[i]);
                            }
                        }
                    }
                }
            }
        }

        public override SavedNode Save()
        {
            // The branch follows this record's own subtype, fixed at Initialize or by the fallback
            // in Load.
            if (_serializedNode is MoM_SavedNodeMonster)
            {
                MoM_SavedNodeMonster serializedMonster = _serializedNode as MoM_SavedNodeMonster;
                MoM_NodeMonster monster = _node as MoM_NodeMonster;
                if (monster == null)
                {
                    PrintSaveError("Unable to cast Node to MoM_NodeBase");
                }
                else
                {
                    if (monster.Model != null)
                    {
                        // Id is overwritten only when the monster has a model; otherwise the
                        // loaded Id is kept.
                        serializedMonster.Id = monster.Model.Id;
                    }
                    serializedMonster.DamageCount = monster.DamageCount;
                    serializedMonster.MaxDamage = monster.Toughness;
                    serializedMonster.Cooldown = monster.Cooldown;
                    serializedMonster.WasGenerated = monster.WasGenerated;
                    // The name is stored as its localization key, or null when there is no name.
                    serializedMonster.MonsterName = monster.MonsterName != null ? monster.MonsterName.Key : null;
                }
            }
            else if (_serializedNode is MoM_SavedNodeItem)
            {
                MoM_SavedNodeItem itemData = _serializedNode as MoM_SavedNodeItem;
                MoM_NodeItem itemNode = _node as MoM_NodeItem;
                if (itemNode == null)
                {
                    PrintSaveError("Unable to cast Node to MoM_NodeItem");
                }
                else
                {
                    if (itemNode.Model != null)
                    {
                        itemData.Id = itemNode.Model.Id;
                    }
                    if (itemData.InteractionKeys == null)
                    {
                        itemData.InteractionKeys = new string[itemNode.Interactions.Length];
                    }
                    if (itemData.EventNames == null)
                    {
                        itemData.EventNames = new string[itemNode.Interactions.Length];
                    }

                    itemData.WasGenerated = itemNode.WasGenerated;
                    // HasBeenCollected is true exactly when the item node is still found in the
                    // MoM_NodeItem manager.
                    itemData.HasBeenCollected = Manager<MoM_NodeItem>.FindItem(item => item == itemNode) != null;

                    itemData.ItemName = itemNode.ItemName != null ? itemNode.ItemName.Key : null;
                    // Every slot is cleared first, so slots whose interaction has no localization
                    // are saved as null.
                    for (int i = 0, cap = itemData.InteractionKeys.Length; i < cap; ++i)
                    {
                        itemData.InteractionKeys[i] = null;
                        itemData.EventNames[i] = null;
                    }
                    for (int i = 0, cap = itemNode.Interactions.Length; i < cap; ++i)
                    {
                        // An interaction with null Localization leaves both its key and its event
                        // name null.
                        if (itemNode.Interactions[i].Localization != null)
                        {
                            itemData.InteractionKeys[i] = itemNode.Interactions[i].Localization.Key;
                            itemData.EventNames[i] = itemNode.Interactions[i].EventName;
                        }
                    }
                }
            }

            return base.Save();
        }
    }

    [System.Serializable]
    public class MoM_SavedNodeMonster : SavedNode
    {
        /// <summary>
        /// Damage at or above MaxDamage means the monster is dead when loaded.
        /// </summary>
        public int DamageCount;
        /// <summary>
        /// MaxDamage holds the monster's Toughness.
        /// </summary>
        public int MaxDamage;
        public int Cooldown;
        public bool WasGenerated;
        public string MonsterName;
        public int Id;
    }

    [System.Serializable]
    public class MoM_SavedNodeItem : SavedNode
    {
        /// <summary>
        /// InteractionKeys and EventNames are parallel arrays indexed by interaction slot, and Load
        /// requires them to have the same length.
        /// </summary>
        public string[] InteractionKeys;
        public string[] EventNames;
        public bool WasGenerated;
        public string ItemName;
        /// <summary>
        /// HasBeenCollected reflects whether the item was still in the item manager when saved.
        /// </summary>
        public bool HasBeenCollected;
        public int Id;
    }
}
