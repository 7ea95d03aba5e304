/*
 * An item with a localized name, a type and a bitmask of traits, with tests for whether it carries
 * all or any of a given set of traits.
 */
using UnityEngine;
using System;

public class ItemModel : FeatureModel
{
	public LocalizationPacket	Name;
	public ItemType				Type;

	[BitMaskAttribute(typeof(ItemTraits))]
	public ItemTraits			Traits;


	public bool HasAllTraits(ItemTraits traits)
	{
		// An empty mask always passes here but never passes HasAnyTraits; with Traits = A|B, the
		// mask A|C fails here but passes HasAnyTraits.
		return ((Traits & traits) == traits);
	}

	public bool HasAnyTraits (ItemTraits traits)
	{
		return ((Traits & traits) != 0);
	}

}
