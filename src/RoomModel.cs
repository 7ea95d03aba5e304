/*
 * Holds a room's localized name, filled only from serialized data.
 */
using System;
using UnityEngine;

[Serializable]
public class RoomModel : ModelBase
{
	[SerializeField]
	private LocalizationPacket _name;

	public LocalizationPacket Name
	{
		get { return _name; }
	}
}
