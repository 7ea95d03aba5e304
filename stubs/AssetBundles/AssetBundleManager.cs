// Stand-in for the game's AssetBundleManager (AssetBundles): bundles are local folders, one file an asset; no network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace AssetBundles
{
	// Bundles live in <source>/<bundle name>/, the source being "file://<streamingAssetsPath>/AssetBundles/<version>/"
	// (or a plain folder path). The manifest is the list of bundle folders found under the source.
	// A remote source (http, https, …) is never reached: its requests fail as with no network.
	public static class AssetBundleManager
	{
		/// <summary>
		/// Every load here finishes after this fixed number of Update calls, where a real bundle
		/// load finishes when its download or file read completes.
		/// </summary>
		private const int kLoadFrames = 2;

		private class BundleLoad
		{
			public string Folder;
			public bool Remote;
			public int FramesLeft;
			public int ReferencedCount;
		}

		private static string s_baseUrl;
		private static string[] s_bundleNames;
		private static readonly Dictionary<string, LoadedAssetBundle> s_loaded = new Dictionary<string, LoadedAssetBundle>();
		private static readonly Dictionary<string, BundleLoad> s_loading = new Dictionary<string, BundleLoad>();
		private static readonly Dictionary<string, string> s_errors = new Dictionary<string, string>();
		private static readonly List<AssetBundleLoadOperation> s_operations = new List<AssetBundleLoadOperation>();
		private static AssetBundleManagerUpdater s_updater;

		public static bool IsInitialized
		{
			get { return s_bundleNames != null; }
		}

		public static bool IsBusy
		{
			get { return s_loading.Count > 0 || s_operations.Any(op => op is AssetBundleLoadManifestOperation); }
		}

		public static void SetSourceAssetBundleURL(string url)
		{
			if (!string.IsNullOrEmpty(url) && !url.EndsWith("/"))
				url += "/";
			s_baseUrl = url;
		}

		public static string GetStreamingAssetsPath(bool asUrl)
		{
			string path = Application.streamingAssetsPath;
			return asUrl ? "file://" + path : path;
		}

		public static AssetBundleLoadManifestOperation Initialize()
		{
			AssetBundleLoadManifestOperation op = new AssetBundleLoadManifestOperation(s_baseUrl);
			AddOperation(op);
			return op;
		}

		public static string[] GetAllAssetBundleNames()
		{
			return s_bundleNames != null ? (string[])s_bundleNames.Clone() : null;
		}

		// Starts loading a bundle (or adds a reference to it); false with an error when it cannot be loaded.
		public static bool LoadAssetBundle(string assetBundleName, bool loadFromStreamingAssets, out string error)
		{
			error = null;
			if (s_bundleNames == null)
			{
				error = "AssetBundleManager: call Initialize() and wait for the manifest before loading " + assetBundleName;
				return false;
			}
			if (string.IsNullOrEmpty(assetBundleName) || !s_bundleNames.Contains(assetBundleName))
			{
				error = "AssetBundleManager: no asset bundle named " + assetBundleName;
				return false;
			}

			LoadedAssetBundle loaded;
			if (s_loaded.TryGetValue(assetBundleName, out loaded))
			{
				loaded.ReferencedCount++;
				return true;
			}
			BundleLoad loading;
			if (s_loading.TryGetValue(assetBundleName, out loading))
			{
				loading.ReferencedCount++;
				return true;
			}

			s_errors.Remove(assetBundleName);
			string source = loadFromStreamingAssets ? GetStreamingAssetsPath(true) + "/AssetBundles/" + VersionFolder() + "/" : s_baseUrl;
			// A bundle is loaded on its own here, while the AssetBundles sample manager also loads
			// every bundle that its manifest lists as a dependency.
			loading = new BundleLoad();
			loading.Remote = IsRemote(source);
			loading.Folder = loading.Remote ? source + assetBundleName : Path.Combine(LocalPath(source), assetBundleName);
			loading.FramesLeft = kLoadFrames;
			loading.ReferencedCount = 1;
			s_loading.Add(assetBundleName, loading);
			EnsureUpdater();
			return true;
		}

		public static bool IsLoadingAssetBundle(string assetBundleName)
		{
			return assetBundleName != null && s_loading.ContainsKey(assetBundleName);
		}

		public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
		{
			error = null;
			if (assetBundleName == null)
				return null;
			if (s_errors.TryGetValue(assetBundleName, out error))
				return null;

			LoadedAssetBundle bundle;
			return s_loaded.TryGetValue(assetBundleName, out bundle) ? bundle : null;
		}

		// Null when the manifest is not loaded; otherwise an operation whose asset is null when missing.
		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			if (s_bundleNames == null)
			{
				Debug.LogError("AssetBundleManager: call Initialize() before loading " + assetName + " from " + assetBundleName);
				return null;
			}

			string error;
			if (!LoadAssetBundle(assetBundleName, false, out error) && assetBundleName != null)
				s_errors[assetBundleName] = error;

			AssetBundleLoadAssetOperation op = new AssetBundleLoadAssetOperation(assetBundleName, assetName, type);
			AddOperation(op);
			return op;
		}

		// Drops one reference; the bundle is unloaded when none is left.
		public static void UnloadAssetBundle(string assetBundleName)
		{
			if (assetBundleName == null)
				return;

			LoadedAssetBundle loaded;
			if (s_loaded.TryGetValue(assetBundleName, out loaded))
			{
				if (--loaded.ReferencedCount <= 0)
					s_loaded.Remove(assetBundleName);
				return;
			}
			BundleLoad loading;
			if (s_loading.TryGetValue(assetBundleName, out loading))
			{
				if (--loading.ReferencedCount <= 0)
					s_loading.Remove(assetBundleName);
				return;
			}
			s_errors.Remove(assetBundleName);
		}

		// Clears all state (for the host and tests).
		internal static void Reset()
		{
			s_baseUrl = null;
			s_bundleNames = null;
			s_loaded.Clear();
			s_loading.Clear();
			s_errors.Clear();
			s_operations.Clear();
			s_updater = null;
		}

		internal static void Update()
		{
			foreach (KeyValuePair<string, BundleLoad> pair in s_loading.ToList())
			{
				BundleLoad load = pair.Value;
				if (--load.FramesLeft > 0)
					continue;

				s_loading.Remove(pair.Key);
				if (load.Remote)
					s_errors[pair.Key] = "Failed downloading bundle " + pair.Key + " from " + load.Folder + ": no network";
				else if (!Directory.Exists(load.Folder))
					s_errors[pair.Key] = "Failed loading bundle " + pair.Key + ": no folder " + load.Folder;
				else
				{
					LoadedAssetBundle bundle = new LoadedAssetBundle(load.Folder);
					bundle.ReferencedCount = load.ReferencedCount;
					s_loaded[pair.Key] = bundle;
				}
			}

			for (int i = 0; i < s_operations.Count; )
			{
				if (s_operations[i].Update())
					i++;
				else
					s_operations.RemoveAt(i);
			}
		}

		internal static string[] ReadManifest(string url, out string error)
		{
			error = null;
			if (string.IsNullOrEmpty(url))
			{
				error = "AssetBundleManager: no source URL set";
				return null;
			}
			if (IsRemote(url))
			{
				error = "AssetBundleManager: cannot reach " + url + ": no network";
				return null;
			}

			string root = LocalPath(url);
			if (!Directory.Exists(root))
			{
				error = "AssetBundleManager: no asset bundle folder " + root;
				return null;
			}

			List<string> names = new List<string>();
			foreach (string dir in Directory.GetDirectories(root, "*", SearchOption.AllDirectories))
			{
				if (Directory.GetFiles(dir).Length > 0)
					names.Add(Path.GetRelativePath(root, dir).Replace('\\', '/'));
			}
			names.Sort(StringComparer.Ordinal);
			return names.ToArray();
		}

		internal static void SetManifest(string[] bundleNames)
		{
			s_bundleNames = bundleNames;
		}

		private static void AddOperation(AssetBundleLoadOperation op)
		{
			s_operations.Add(op);
			EnsureUpdater();
		}

		private static void EnsureUpdater()
		{
			if (s_updater != null)
				return;
			GameObject go = new GameObject("AssetBundleManager");
			UnityEngine.Object.DontDestroyOnLoad(go);
			s_updater = go.AddComponent<AssetBundleManagerUpdater>();
		}

		private static bool IsRemote(string url)
		{
			int scheme = url.IndexOf("://", StringComparison.Ordinal);
			return scheme > 0 && !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase);
		}

		private static string LocalPath(string url)
		{
			string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
			return path.TrimEnd('/');
		}

		// The last folder of the source URL: the version the game put there.
		private static string VersionFolder()
		{
			if (string.IsNullOrEmpty(s_baseUrl))
				return string.Empty;
			string trimmed = s_baseUrl.TrimEnd('/');
			return trimmed.Substring(trimmed.LastIndexOf('/') + 1);
		}
	}

	// Drives the manager once a frame, as the engine sample's manager object does.
	internal class AssetBundleManagerUpdater : MonoBehaviour
	{
		private void Update()
		{
			AssetBundleManager.Update();
		}
	}
}
