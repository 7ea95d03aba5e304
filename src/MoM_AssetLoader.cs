/*
 * Manages asset bundles through AssetBundleManager on a singleton that survives scene loads.
 * CoroutineInitialize must run first. It points the bundle source at streaming assets or the
 * remote address for a version, loads the manifest, and sets the flag that the static queries and
 * background downloading check. Background downloading loads each named bundle in turn, waits for
 * it and unloads it again, and only one such run is active at a time.
 */
using System;
using System.Collections;
using UnityEngine;
using AssetBundles;

public class MoM_AssetLoader : SingletonBehaviour<MoM_AssetLoader>
{
	public const string AssetBundlesOutputPath = "/AssetBundles/";
	public const string AssetBundlesURL = "https://bundles.example/asset-bundles/mansions-of-madness";

	private static Coroutine s_coroutineCaching;
	private static bool s_isInitialized = false;

	public MoM_AssetLoader() 
	{
	}

	protected override void Initialize()
	{

	}

	public static bool IsInitialized
	{
		get { return s_isInitialized; }
	}

	public IEnumerator CoroutineInitialize(bool useLocalManifest, string versionNumber)
	{
		DontDestroyOnLoad(gameObject);

		if (useLocalManifest)
		{
			// For a version "X" the source path ends in "/AssetBundles/X/".
			AssetBundleManager.SetSourceAssetBundleURL(AssetBundleManager.GetStreamingAssetsPath(true) + AssetBundlesOutputPath + versionNumber + '/');
		}
		else
		{
			AssetBundleManager.SetSourceAssetBundleURL(AssetBundlesURL + AssetBundlesOutputPath + versionNumber + '/');
		}


		AssetBundleLoadManifestOperation request = AssetBundleManager.Initialize();
		if (request != null)
			yield return StartCoroutine(request);

		// Set even when no manifest request was returned.
		s_isInitialized = true;
	}

	/// <summary>
	/// Returns false before initialization. Otherwise any running download is stopped and replaced
	/// by a new one, and true is returned even when the component is not found.
	/// </summary>
	public static bool StartBackgroundDownloading(string[] assetBundleNames, bool loadFromStreamingAssets = false)
	{
		if (!s_isInitialized)
			return false;

		MoM_AssetLoader assetLoaderInstance = s_instance.GetComponent<MoM_AssetLoader>();
		if (assetLoaderInstance != null)
		{
			if (s_coroutineCaching != null)
				assetLoaderInstance.StopCoroutine(s_coroutineCaching);

			s_coroutineCaching = assetLoaderInstance.StartCoroutine(assetLoaderInstance.CoroutineStartBackgroundDownloading(assetBundleNames, loadFromStreamingAssets));
		}
		return true;
	}

	public static string[] GetAllLocalizationAssetBundleNames()
	{
		if (!s_initialized)
			return null;

		var bundleNames = AssetBundleManager.GetAllAssetBundleNames();
		if (bundleNames != null)
		{
			var localizationNames = new System.Collections.Generic.List<string>(32);
			for (int i = 0; i < bundleNames.Length; i++)
			{
				// Simple prefix match on the bundle name.
				if (bundleNames[i].StartsWith("localization"))
					localizationNames.Add(bundleNames[i]);
			}

			return localizationNames.ToArray();
		}
		return null;
	}

	public static string[] GetAllLanguageSpecificAssetBundleNames(string languageCode)
	{
		if (!s_isInitialized)
			return null;

		var bundleNames = AssetBundleManager.GetAllAssetBundleNames();
		if (bundleNames != null)
		{
			var langNames = new System.Collections.Generic.List<string>(32);
			// Matches names ending in a slash plus the lower-cased code; for example "FR" matches
			// "text/fr".
			string lang = "/" + languageCode.ToLower();
			for (int i = 0; i < bundleNames.Length; i++)
			{
				if (bundleNames[i].EndsWith(lang))
					langNames.Add(bundleNames[i]);
			}

			return langNames.ToArray();
		}
		return null;
	}

    /// <summary>
    /// Skips empty names and bundles that are already loaded. Otherwise it loads the bundle, waits
    /// while it is loading, then unloads it again; a failed load request logs the error.
    /// </summary>
    public IEnumerator CoroutineCacheAssetBundle(string assetBundleName, bool loadFromStreamingAssets)
	{
		if (!string.IsNullOrEmpty(assetBundleName))
		{
			string error;
			LoadedAssetBundle loadedBundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out error);
			if (loadedBundle == null)
			{
				if (AssetBundleManager.LoadAssetBundle(assetBundleName, loadFromStreamingAssets, out error))
				{					
					while (AssetBundleManager.IsLoadingAssetBundle(assetBundleName))
					{
						yield return null;
					}

					AssetBundleManager.UnloadAssetBundle(assetBundleName);
				}
				else
				{
  					Debug.LogError(error);
				}
			}
		}
	}

    private IEnumerator CoroutineStartBackgroundDownloading(string[] assetBundleNames, bool loadFromStreamingAssets)
	{
        if (assetBundleNames != null)
		{
			for (int i = 0, length = assetBundleNames.Length; i < length; ++i)
			{
                yield return StartCoroutine(CoroutineCacheAssetBundle(assetBundleNames[i], loadFromStreamingAssets));
			}

			// Unused assets are released once after the whole list, not after each bundle.
			yield return Resources.UnloadUnusedAssets();
		}

		// Cleared so the next start sees no run in progress.
		s_coroutineCaching = null;
	}

}
