/*
 * Captures a MapTile's visibility, world position and rotation for GameSerializer and reapplies
 * them on load. Start builds the reusable SavedTile and registers the component, and OnDestroy in
 * the base class unregisters it. Load sets the transform before showing or hiding the tile.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
	public class TileSerializer : SerializerBase
	{
		protected MapTile _tile;

		protected SavedTile _serializedTile;

		public MapTile Tile
		{
			get
			{
				return _tile;
			}
		}

		private void Start()
		{
			_fullNamePath = FENVIBEXTools.GetFullName(gameObject);

			_tile = GetComponent<MapTile>();

			_serializedTile = new SavedTile()
			{
				Name = _fullNamePath,
				Visible = _tile.IsVisible
			};

			GameSerializer.RegisterTile(this);
		}

		public override void Unregister()
		{
			GameSerializer.UnregisterTile(this);
		}

		public virtual SavedTile Save()
		{
			if(_tile == null)
			{
				PrintSaveError("Unable to save null tile");
				return null;
			}

			if(_serializedTile == null)
			{
				PrintSaveError("No tile save data");
				return null;
			}

			_serializedTile.Name = _fullNamePath;
			_serializedTile.Visible = _tile.IsVisible;

			Vector3 pos = transform.position;
			_serializedTile.WorldPosX = pos.x;
			_serializedTile.WorldPosY = pos.y;
			_serializedTile.WorldPosZ = pos.z;

			Quaternion rot = transform.rotation;
			// Quaternion components are stored raw as x, y, z, w rather than as Euler angles, and
			// Load rebuilds the rotation in the same order.
			_serializedTile.WorldRotX = rot.x;
			_serializedTile.WorldRotY = rot.y;
			_serializedTile.WorldRotZ = rot.z;
			_serializedTile.WorldRotW = rot.w;

			return _serializedTile;
		}

		public virtual void Load(SavedTile serializedTile)
		{
			if(serializedTile == null)
			{
				PrintLoadError("Trying to load null SavedTile");
				return;
			}

			if(_tile == null)
			{
				PrintLoadError("Cannot load data into a null tile");
				return;
			}

			if(_serializedTile == null)
			{
				_serializedTile = new SavedTile();
			}

			// Name is NonSerialized on SavedTile, so a tile read from disk brings a null name
			// here; the next Save restores it from _fullNamePath.
			_serializedTile.Name = serializedTile.Name;
			_serializedTile.Visible = serializedTile.Visible;

			// Don't forget to use the setters when loading transform info...
			Transform xform = transform;
			// Position and rotation are set before Reveal or Hide, so the tile appears at its
			// saved place.
			xform.position = new Vector3(serializedTile.WorldPosX, serializedTile.WorldPosY, serializedTile.WorldPosZ);
			xform.rotation = new Quaternion(serializedTile.WorldRotX, serializedTile.WorldRotY, serializedTile.WorldRotZ, serializedTile.WorldRotW);

			if(serializedTile.Visible)
			{
				_tile.Reveal(false, false); // Do not notify, the tile was already revealed when the game was saved
			}
			else
			{
				_tile.Hide(false);
			}
		}
	}

	[System.Serializable]
	public class SavedTile
	{
		/// <summary>
		/// Left out of the binary file; GameSerializer keys tile data by full object name, so the
		/// name survives as the dictionary key instead.
		/// </summary>
		[System.NonSerialized] public string Name;
		public bool Visible;
		public float WorldPosX;
		public float WorldPosY;
		public float WorldPosZ;
		public float WorldRotX;
		public float WorldRotY;
		public float WorldRotZ;
		public float WorldRotW;
	};
}
