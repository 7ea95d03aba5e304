/*
 * Serialized monster data: localized name, type, toughness, trait flags and three state-machine
 * templates for attack, evade and horror. A separate MonsterType asset supplies the template for
 * investigator attacks. Trait checks work bitwise on the flags mask.
 */
using System;
using UnityEngine;

[Serializable]
public class MonsterModel : FeatureModel
{
	public LocalizationPacket Name;
	public MonsterType Type;
	public int		   Toughness;
	[BitMask(typeof(MonsterTraits))]
	public MonsterTraits Traits;
	public bool IgnoreNormalActivation;
	
	[SerializeField]
	RuntimeFsmTemplate _attack;
	[SerializeField]
	RuntimeFsmTemplate _evade;
	[SerializeField]
	RuntimeFsmTemplate _horror;
	
	public bool HasAllTraits(MonsterTraits traits)
	{
		// With traits A|B, returns true only if both bits are set. An empty mask always returns
		// true.
		return ((Traits & traits) == traits);
	}
	
	public bool HasAnyTraits(MonsterTraits traits)
	{
		// Returns true if any bit overlaps. An empty mask always returns false.
		return ((Traits & traits) != MonsterTraits.None);
	}

	public string ImagePath
	{
		// Built from the asset name, so renaming the asset changes which texture path is produced.
		get{ return "Textures/Monsters/" + this.name; }
	}
	
	public RuntimeFsmTemplate Attack
	{
		get{ return _attack; }
	}

	public RuntimeFsmTemplate Evade
	{
		get{ return _evade; }
	}

	public RuntimeFsmTemplate Horror
	{
		get{ return _horror; }
	}
}

[Serializable]
public class MonsterType : ScriptableObject
{
	[SerializeField]
	RuntimeFsmTemplate _investigatorAttacks;
	
	public RuntimeFsmTemplate InvestigatorAttacks
	{
		get{ return _investigatorAttacks; }
	}
}
