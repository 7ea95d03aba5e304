using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runtime asset: a class used to load assets from Resources folders at runtime.  It is recommended to serialize
/// paths like "Assets/Resources/Fonts/CorleyRegular.ttf" for an easier time when creating data packages for Unity.
/// </summary>
[Serializable]
public class RuntimeAsset<T> : IDisposable where T : UnityEngine.Object
{
	// path
	public string Path = string.Empty;
	
	// cached asset
	[NonSerialized]
	private T _cachedAsset;

	#region Construction/Destruction
	
	/// <summary>
	/// Initializes a new instance of the <see cref="RuntimeAsset`1"/> class.
	/// </summary>
	public RuntimeAsset()
	{
		// Overrides the field initializer, so Path is null rather than empty; HasPath is false
		// either way.
		Path = null;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="RuntimeAsset`1"/> class.
	/// </summary>
	/// <param name='path'>
	/// Path.
	/// </param>
	public RuntimeAsset(string path)
	{
		Path = path;
	}
	
	/// <summary>
	/// Finalizes an instance of the <see cref="RuntimeAsset`1"/> class.
	/// </summary>
	~RuntimeAsset()
	{
		_cachedAsset = null;
	}

	#endregion

	/// <summary>
	/// Dispose of this instance.
	/// </summary>
	public void Dispose()
	{
		// un-cache
		Unload();
	}

	/// <summary>
	/// Getter/Setter for the runtime asset
	/// </summary>
	public T Asset
	{
		get
		{
			if (string.IsNullOrEmpty(Path) == true)
			{
				return null;
			}
			
			// load the cached asset if it isn't cached
			if (_cachedAsset == null)
			{
				// A missing resource yields null, which is not cached, so every access tries the
				// load again.
				_cachedAsset = Resources.Load<T>(GetTrimmedPath(Path));
			}
			
			return _cachedAsset;
		}
	}

	/// <summary>
	/// Getter for bool determining whether or not this asset is loaded
	/// </summary>
	public bool IsLoaded
	{
		get { return (_cachedAsset != null); }
	}

	/// <summary>
	/// Getter for bool determining whether or not this asset has a path specified
	/// </summary>
	public bool HasPath
	{
		get { return (string.IsNullOrEmpty(Path) == false); }
	}

	/// <summary>
	/// Load this instance.
	/// </summary>
	public IEnumerator LoadAsync()
	{
		// Skips the load when the asset is already cached or no path is set.
		if (_cachedAsset != null)
		{
			yield break;
		}
		else if (string.IsNullOrEmpty(Path) == true)
		{
			yield break;
		}

		ResourceRequest request = Resources.LoadAsync<T>(GetTrimmedPath(Path));
		yield return request;

		// A resource of the wrong type leaves the cache null.
		_cachedAsset = request.asset as T;
	}
	
	/// <summary>
	/// Unload this instance.
	/// </summary>
	public void Unload() 
	{
		if (_cachedAsset != null)
		{
            // HACK for Unity 5.3.4p2 crash
            if (!Application.isEditor)
			    Resources.UnloadAsset(_cachedAsset);
			// In the editor, only the reference is dropped.
			_cachedAsset = null;
		}
	}

	/// <summary>
	/// Gets the trimmed path.
	/// </summary>
	/// <returns>The trimmed path.</returns>
	/// <param name="path">Path.</param>
	private static string GetTrimmedPath(string path)
	{
		if (string.IsNullOrEmpty(path) == false)
		{
			// remove everything before Resources
			if (path.StartsWith("Assets/") == true)
			{
				// Example: "Assets/Resources/Fonts/CorleyRegular.ttf" becomes
				// "Fonts/CorleyRegular", the form Resources.Load expects.
				path = path.Substring(7, path.Length - 7);
			}
			if (path.StartsWith("Resources/") == true)
			{
				path = path.Substring(10, path.Length - 10);
			}
			
			// remove the extension
			int index = path.LastIndexOf('.');
			// Everything from the last dot onward is removed.
			if (index != -1)
			{
				path = path.Substring(0, index);
			}
		}
		
		// return new path
		return path;
	}
}

[Serializable]
public class RuntimeTexture : RuntimeAsset<Texture>
{
}

[Serializable]
public class RuntimeSprite : RuntimeAsset<Sprite>
{
}

[Serializable]
public class RuntimeGameObject : RuntimeAsset<GameObject>
{
}

[Serializable]
public class RuntimeScriptableObject : RuntimeAsset<ScriptableObject>
{
}

[Serializable]
public class RuntimeFsmTemplate : RuntimeAsset<FsmTemplate>
{
	public RuntimeFsmTemplate(string path) : base(path) {}
}

[Serializable]
public class RuntimeAudioClip : RuntimeAsset<AudioClip>
{
}
