/*
 * Asset that holds a tile's localized name, filled only from serialized data.
 */
using System;
using UnityEngine;

[Serializable]
public class TileModel : ScriptableObject
{
	[SerializeField]
	private LocalizationPacket _name;

	public LocalizationPacket Name
	{
		get { return _name; }
	}
}
