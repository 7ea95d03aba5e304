/*
 * Serialized mythos event data. It holds the event's type, the round and threat values attached to
 * it, and the products, rooms, flags, monsters and items it requires. It also holds monster trait
 * masks for the collection and the state-machine logic it runs. The serialized arrays are exposed
 * through read-only getters. The event type is an empty asset used only as a marker.
 */
using System;
using UnityEngine;

[Serializable]
public class MythosEventModel : ModelBase
{
	public string Name;
	public MythosEventTypeModel Type;
	public int RequiredRound;
	public int ThreatCost;
	public int RequiredTotalThreat;
	public ProductModel[] RequiredProducts;
	public int MinimumRoomCount;
	[SerializeField]
	RoomModel[] _requiredRooms;
	[SerializeField]
	string[] _requiredRoomNames;
	[SerializeField]
	string[] _requiredFlagNames;
	[SerializeField]
	MonsterModel[] _requiredMonsters;
	[SerializeField]
	ItemModel[] _requiredItems;
	/// <summary>
	/// A single monster asset, kept apart from the _requiredMonsters array.
	/// </summary>
	[SerializeField]
	MonsterModel _requiredAvailableMonsterInCollection;
    [BitMask(typeof(MonsterTraits))]
    public MonsterTraits RequiredAvailableMonsterTraitsInCollection;
    [BitMask(typeof(MonsterTraits))]
    public MonsterTraits ForbiddenAvailableMonsterTraitsInCollection;
	[SerializeField]
	RuntimeFsmTemplate _mythosEventLogic;
	
	public RuntimeFsmTemplate MythosEventLogic
	{
		get{ return _mythosEventLogic; }
	}
	
	public RoomModel[] RequiredRooms
	{
		get{ return _requiredRooms; }
	}
	
	public string[] RequiredRoomNames
	{
		get{ return _requiredRoomNames; }
	}
	
	public string[] RequiredFlagNames
	{
		get{ return _requiredFlagNames; }
	}
	
	public MonsterModel[] RequiredMonsters
	{
		get{ return _requiredMonsters; }
	}
	
	public ItemModel[] RequiredItems
	{
		get{ return _requiredItems; }
	}
	
	public MonsterModel RequiredAvailableMonsterInCollection
	{
		get{ return _requiredAvailableMonsterInCollection; }
	}
}

[Serializable]
public class MythosEventTypeModel : ScriptableObject
{}
