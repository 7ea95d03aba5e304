// Stand-in for NGUI's UILocalize: sets its label's text (or sprite's name) to Localization.Get(key); a texture's is loaded per language code.
using System.Collections.Generic;
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	// Every UILocalize that has woken and is not destroyed (for UIRoot.LocalizeAllLabels).
	internal static readonly List<UILocalize> sAll = new List<UILocalize>();

	public string key;

	bool mStarted;

	void Awake()
	{
		sAll.Add(this);
	}

	void OnDestroy()
	{
		sAll.Remove(this);
	}

	void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	void OnEnable()
	{
		if (mStarted)
		{
			OnLocalize();
		}
	}

	// Refreshes the widget on this object from the current language.
	public void OnLocalize()
	{
		if (string.IsNullOrEmpty(key))
		{
			UILabel own = GetComponent<UILabel>();
			if (own != null)
			{
				key = own.text;
			}
		}
		if (string.IsNullOrEmpty(key))
		{
			return;
		}
		string text = Localization.Get(key);
		UILabel label = GetComponent<UILabel>();
		if (label != null)
		{
			label.text = text;
			return;
		}
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null)
		{
			sprite.spriteName = text;
		}
	}

	// Loads the texture of this key for the language code: Resources `<key>_<code>`, else `<key>_en`.
	internal void LocalizeTexture(string languageCode)
	{
		UITexture tex = GetComponent<UITexture>();
		if (tex == null || string.IsNullOrEmpty(key))
		{
			return;
		}
		Texture loaded = Resources.Load<Texture>(key + "_" + languageCode);
		if (loaded == null)
		{
			loaded = Resources.Load<Texture>(key + "_en");
		}
		if (loaded != null)
		{
			tex.mainTexture = loaded;
		}
	}
}
