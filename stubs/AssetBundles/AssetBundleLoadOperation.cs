// Stand-in for the asset bundle manager's load operations (AssetBundles): enumerators that finish frames later.
using System;
using System.Collections;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return !IsDone();
		}

		public void Reset()
		{
		}

		// Called once a frame by the manager; returns false once the operation needs no more updates.
		internal abstract bool Update();

		public abstract bool IsDone();
	}

	public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
	{
		private readonly string _url;
		private int _framesLeft = 2;
		private bool _done;

		internal AssetBundleLoadManifestOperation(string url)
		{
			_url = url;
		}

		internal override bool Update()
		{
			if (_done)
				return false;
			if (--_framesLeft > 0)
				return true;

			string error;
			string[] names = AssetBundleManager.ReadManifest(_url, out error);
			if (names != null)
				AssetBundleManager.SetManifest(names);
			else
				UnityEngine.Debug.LogWarning(error);
			_done = true;
			return false;
		}

		public override bool IsDone()
		{
			return _done;
		}
	}

	public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		private readonly string _bundleName;
		private readonly string _assetName;
		private readonly Type _type;
		private UnityEngine.Object _asset;
		private bool _done;

		internal AssetBundleLoadAssetOperation(string bundleName, string assetName, Type type)
		{
			_bundleName = bundleName;
			_assetName = assetName;
			_type = type;
		}

		internal override bool Update()
		{
			if (_done)
				return false;
			if (AssetBundleManager.IsLoadingAssetBundle(_bundleName))
				return true;

			string error;
			LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(_bundleName, out error);
			if (bundle != null)
				_asset = bundle.LoadAsset(_assetName, _type);
			_done = true;
			return false;
		}

		public override bool IsDone()
		{
			return _done;
		}

		// Null until done, and when the bundle or asset is missing or of another type.
		public T GetAsset<T>() where T : UnityEngine.Object
		{
			return _done ? _asset as T : null;
		}
	}
}
