// Stand-in for NGUI's UIRoot: the top of a UI hierarchy (virtual screen height) and the relocalization of all labels and textures.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	// The virtual screen height the UI is laid out for.
	public int manualHeight = 1080;

	// UI units per screen pixel.
	public float pixelSizeAdjustment
	{
		get { return Screen.height > 0 ? (float)manualHeight / Screen.height : 1f; }
	}

	// Every woken UILocalize refreshes its label from the current language.
	public static void LocalizeAllLabels()
	{
		foreach (UILocalize loc in new List<UILocalize>(UILocalize.sAll))
		{
			if (loc != null)
			{
				loc.OnLocalize();
			}
		}
	}

	// Every UILocalize on a UITexture loads its texture for the language code.
	public static void LocalizeAllTextures(string languageCode)
	{
		foreach (UILocalize loc in new List<UILocalize>(UILocalize.sAll))
		{
			if (loc != null)
			{
				loc.LocalizeTexture(languageCode);
			}
		}
	}
}
