using System;

/// <summary>
/// A localization key kept in serialized data; MoM_LocalizationPacket adds the inserts.
/// </summary>
[Serializable]
public class LocalizationPacket
{
	public string Key;

	public LocalizationPacket()
	{
	}

	public LocalizationPacket(string key)
	{
		Key = key;
	}
}
