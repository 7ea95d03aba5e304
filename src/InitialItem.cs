/*
 * Serializable record pairing one item with a selection mode and a traits mask.
 */
using UnityEngine;
using System;

[Serializable]	
public class InitialItem
{
	public ItemSelectionMode	mode;

	public ItemModel			item;

	public ItemTraits			Traits;

}
