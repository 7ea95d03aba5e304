/*
 * Describes a randomly drawn starting item by a filter plus included and excluded trait masks;
 * ToString prints all three.
 */
using UnityEngine;
using System;
using FENVIBEX.MoM;

[Serializable]
public class InitialItemRandom
{
	public ItemFilter 		Filter;

	[BitMaskAttribute(typeof(ItemTraits))]
	public ItemTraits		IncludeTraits;

	[BitMaskAttribute(typeof(ItemTraits))]
	public ItemTraits		ExcludeTraits;

	public override string ToString()
	{
		return string.Format("Filter: {0}, Include: {1}, Exclude: {2}", Filter.ToString(), IncludeTraits.ToString(), ExcludeTraits.ToString());
	}

}
