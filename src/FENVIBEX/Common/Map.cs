using UnityEngine;

namespace FENVIBEX.Common
{
	/// <summary>
	/// A map: the tiles and nodes under this object, gathered on Awake (or on first use if the map
	/// woke inactive).
	/// </summary>
	public class Map : MonoBehaviour
	{
		protected MapTile[] _tiles;
		protected Node[] _nodes;

		protected virtual void Awake()
		{
			Initialize();
		}

		protected virtual void Initialize()
		{
			_tiles = GetComponentsInChildren<MapTile>(true);
			_nodes = GetComponentsInChildren<Node>(true);
		}

		public void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}
	}
}
