/*
 * Records and restores a Node's visibility, highlight, reveal flag and world position for
 * GameSerializer, which calls Save while writing a game and Load while reading one. Each component
 * keeps one SavedNode, which Start fills, every Save refreshes and Save returns by reference.
 * Registration runs in both Awake and Start, and duplicates are ignored, so whichever call finds
 * the registry ready adds the component.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
	public class NodeSerializer : SerializerBase
	{
		protected Node _node;
		protected SavedNode _serializedNode;
		protected bool _initialized = false;

		private void Awake()
		{
			// RegisterNode returns without adding anything while the registry dictionary is still
			// null, so Start registers again.
			if(!GameSerializer.IsRegistered(this))
			{
				GameSerializer.RegisterNode(this);
			}
		}

		private void Start()
		{
			_fullNamePath = FENVIBEXTools.GetFullName(gameObject);

			_node = GetComponent<Node>();
			if(_node == null)
			{
				return;
			}

			// Built at Start so Save has an object to fill even if Load never runs.
			_serializedNode = new SavedNode()
			{
				Name = _fullNamePath,
				Visible = _node.IsVisible,
				Highlighted = _node.Highlight != null,
				WorldX = transform.position.x,
				WorldY = transform.position.y,
				WorldZ = transform.position.z,
			};

			GameSerializer.RegisterNode(this);
		}

		public override void Unregister()
		{
			GameSerializer.UnregisterNode(this);
		}

		public virtual void Load(SavedNode serializedNode)
		{
			if(serializedNode == null)
			{
				PrintLoadError("Trying to load null SavedNode");
				return;
			}

			if(_node == null)
			{
				PrintLoadError("Cannot load data into a null node");
				return;
			}

			if(_serializedNode == null)
			{
				_serializedNode = new SavedNode();
			}

			_serializedNode.Name = serializedNode.Name;
			_serializedNode.Highlighted = serializedNode.Highlighted;
			_serializedNode.Visible = serializedNode.Visible;
			_serializedNode.WorldX = serializedNode.WorldX;
			_serializedNode.WorldY = serializedNode.WorldY;
			_serializedNode.WorldZ = serializedNode.WorldZ;
			_serializedNode.HasBeenRevealed = serializedNode.HasBeenRevealed;
			_node.HasBeenRevealed = serializedNode.HasBeenRevealed;

			if(serializedNode.Visible)
			{
				_node.Reveal(true, false); // Need to notify to make sure listeners are updated correctly
			}
			else
			{
				_node.Hide(false);
			}

			_node.MoveTo(new Vector3(serializedNode.WorldX, serializedNode.WorldY, serializedNode.WorldZ), false);

			if(serializedNode.Highlighted)
			{
				HighlightPool.HighlightNode(_node, 0.0f, false, delegate(GameViewHighlight highlight) {
					_node.Highlight = highlight;
					highlight.InitializeHighlight(_node.NodeSprite, new Color(0.2f, 0.75f, 0.2f));
					// The highlight sorts one order below the node's own sorting order.
					highlight.SetSortingLayer(_node.SortingLayerName, _node.SortingOrder - 1);
				});
			}
		}

		public virtual SavedNode Save()
		{
			// Returns null when there is no Node or Start has not built the snapshot;
			// GameSerializer then stores that null under this object's name.
			if(_node == null)
			{
				PrintSaveError("Unable to save null node");
				return null;
			}

			if(_serializedNode == null)
			{
				PrintSaveError("No node save data");
				return null;
			}

			_serializedNode.Name = _fullNamePath;
			_serializedNode.Visible = _node.IsVisible;
			_serializedNode.Highlighted = _node.Highlight != null;
			_serializedNode.WorldX = transform.position.x;
			_serializedNode.WorldY = transform.position.y;
			_serializedNode.WorldZ = transform.position.z;
			_serializedNode.HasBeenRevealed = _node.HasBeenRevealed;

			return _serializedNode;
		}
	}

	/// <summary>
	/// Every field here is serialized, including Name, unlike SavedTile.
	/// </summary>
	[System.Serializable]
	public class SavedNode
	{
		public string Name;
		public bool Visible;
		public bool Highlighted;
		public float WorldX;
		public float WorldY;
		public float WorldZ;
		public bool HasBeenRevealed;
	}
}
