// Stand-in for the engine's Resources (UnityEngine): assets read from the output's Resources folder, cached by path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		// The same path and kind give the same instance; a missing asset gives null.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			path = path.Replace('\\', '/').Trim('/');
			Type type = systemTypeInstance ?? typeof(Object);
			string file;
			Type kind;
			string full = Path.Combine(Root, path);
			if (AssetFiles.Find(full, type, out file, out kind))
			{
				string key = file + "|" + (typeof(ScriptableObject).IsAssignableFrom(kind) ? "asset" : kind.FullName);
				Object cached;
				if (s_Cache.TryGetValue(key, out cached) && cached != null)
				{
					return type.IsInstanceOfType(cached) ? cached : null;
				}
				Object loaded = AssetFiles.LoadFile(file, kind, type, o => s_Cache[key] = o);
				return loaded != null && type.IsInstanceOfType(loaded) ? loaded : null;
			}
			if (type.IsAssignableFrom(typeof(GameObject)) && Host.PrefabLoader != null)
			{
				string key = path + "|prefab";
				Object cached;
				if (s_Cache.TryGetValue(key, out cached) && cached != null)
				{
					return cached;
				}
				GameObject prefab = Host.PrefabLoader(path);
				if (prefab != null)
				{
					s_Cache[key] = prefab;
				}
				return prefab;
			}
			return null;
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

		// Loaded at once; the request reports done at the end of the frame.
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest request = new ResourceRequest();
			request.m_Asset = Load(path, type);
			Engine.CompleteAtEndOfFrame(request);
			return request;
		}

		// Nothing is freed: a later Load of the same path gives the same instance.
		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			Engine.CompleteAtEndOfFrame(op);
			return op;
		}

		internal static void Forget(Object obj)
		{
			foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(s_Cache))
			{
				if (ReferenceEquals(kv.Value, obj))
				{
					s_Cache.Remove(kv.Key);
				}
			}
		}

		internal static void Clear() { s_Cache.Clear(); }
	}
}
