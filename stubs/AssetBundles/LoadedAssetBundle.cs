// Stand-in for the asset bundle manager's loaded bundle (AssetBundles): one local folder, one file an asset.
using System;
using System.Collections.Generic;
using System.IO;

namespace AssetBundles
{
	/// <summary>
	/// Indexes a folder's files by lower-cased name without extension, keeping the first of
	/// duplicates; LoadAsset finds one case-insensitively and caches non-null results per name and
	/// type.
	/// </summary>
	public class LoadedAssetBundle
	{
		internal readonly string Folder;
		internal int ReferencedCount;

		// asset name (lower case) -> file path without extension
		private readonly Dictionary<string, string> _files = new Dictionary<string, string>();
		private readonly Dictionary<string, UnityEngine.Object> _loaded = new Dictionary<string, UnityEngine.Object>();

		internal LoadedAssetBundle(string folder)
		{
			Folder = folder;
			ReferencedCount = 1;
			foreach (string file in Directory.GetFiles(folder))
			{
				string assetName = Path.GetFileNameWithoutExtension(file).ToLowerInvariant();
				if (!_files.ContainsKey(assetName))
					_files.Add(assetName, Path.Combine(folder, Path.GetFileNameWithoutExtension(file)));
			}
		}

		internal UnityEngine.Object LoadAsset(string assetName, Type type)
		{
			if (string.IsNullOrEmpty(assetName))
				return null;

			string key = assetName.ToLowerInvariant();
			string path;
			if (!_files.TryGetValue(key, out path))
				return null;

			UnityEngine.Object asset;
			string cacheKey = key + "|" + type.FullName;
			if (_loaded.TryGetValue(cacheKey, out asset) && asset != null)
				return asset;

			asset = UnityEngine.AssetFiles.Load(path, type);
			if (asset != null)
				_loaded[cacheKey] = asset;
			return asset;
		}
	}
}
