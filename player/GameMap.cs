// A scenario scene's board, first shortest form: the shipped tiles in a row under the map, each with a
// spawn point (falling back to the one before), the camera rig between its zoom limits, the fall-through
// that drags and zooms it, and the monster and item menus' mini-view prefabs. Nodes are placed with PlaceNode.
using FENVIBEX.Common;
using FENVIBEX.MoM;
using HutongGames.PlayMaker;
using UnityEngine;

public static class GameMap
{
	// The shipped tile models (Resources/Database/Tiles), laid out left to right.
	static readonly string[] s_Tiles = { "TILE_GRAND_HALL", "TILE_KITCHEN", "TILE_LIBRARY", "TILE_CELLAR", "TILE_LIGHTHOUSE_BASE", "TILE_OBSERVATORY" };

	const float TileSize = 8f;

	public static void Build(GameObject root)
	{
		// The map sits under the tile manager, which gathers its tiles from its children.
		GameObject map = root.transform.Find("Map").gameObject;
		map.transform.SetParent(root.transform.Find("MapTileManager"), false);
		MoM_SpawnPoint previous = null;
		for (int i = 0; i < s_Tiles.Length; i++)
		{
			GameObject tile = SceneKit.Child(map, s_Tiles[i]);
			tile.transform.localPosition = new Vector3(i * TileSize, 0f, 0f);
			tile.transform.localScale = new Vector3(TileSize, TileSize, 1f);
			tile.AddComponent<SpriteRenderer>();
			SceneKit.Add<MoM_MapTile>(tile).Model = Resources.Load<TileModel>("Database/Tiles/" + s_Tiles[i]);
			MoM_SpawnPoint point = SceneKit.Child(tile, "SpawnPoint").AddComponent<MoM_SpawnPoint>();
			point.FallbackPoint = previous;
			previous = point;
		}

		// The camera looks along +z from behind its focus point; zoom blends its parent between the two limits.
		GameObject focus = SceneKit.Child(root, "FocusPoint");
		GameObject cameraParent = SceneKit.Child(focus, "CameraParent");
		Transform camera = root.transform.Find("Main Camera");
		camera.SetParent(cameraParent.transform, false);
		Transform zoomIn = SceneKit.Child(focus, "ZoomInMax").transform;
		Transform zoomOut = SceneKit.Child(focus, "ZoomOutMax").transform;
		zoomIn.localPosition = cameraParent.transform.localPosition = new Vector3(0f, 0f, -10f);
		zoomOut.localPosition = new Vector3(0f, 0f, -30f);
		zoomOut.localScale = new Vector3(3f, 3f, 1f);
		CameraController controller = camera.GetComponent<CameraController>();
		SceneKit.Set(controller, "_focusPoint", focus.transform);
		SceneKit.Set(controller, "_cameraParent", cameraParent.transform);
		SceneKit.Set(controller, "_zoomInMax", zoomIn);
		SceneKit.Set(controller, "_zoomOutMax", zoomOut);

		// Touches and the wheel that hit no widget fall through to the camera drag.
		GameObject ui = root.transform.Find("UI Root").gameObject;
		GameObject drag = SceneKit.Child(ui, "CameraDrag");
		UIDraggableCameraNew draggable = SceneKit.Add<UIDraggableCameraNew>(drag);
		draggable.InputEnabled = true;
		draggable.scale = new Vector2(0.02f, 0.02f);
		draggable.scrollWheelFactor = 0.1f;
		SceneKit.Add<UIDragCameraNew>(drag).draggableCamera = draggable;

		// The menus list copies of a mini view whose button reports the click; each has its own message view, hidden.
		MoM_MonsterMenuViewManager monsters = ui.GetComponentInChildren<MoM_MonsterMenuViewManager>();
		SceneKit.Set(monsters, "_miniViewPrefab", MiniView<MoM_MonsterMiniView>());
		SceneKit.Set(monsters, "_messageView", MessageView(monsters.gameObject));
		MoM_ItemMenuViewManager items = ui.GetComponentInChildren<MoM_ItemMenuViewManager>();
		SceneKit.Set(items, "_miniViewPrefab", MiniView<MoM_ItemMiniView>());
		SceneKit.Set(items, "_messageView", MessageView(items.gameObject));
	}

	static MoM_MenuMessageView MessageView(GameObject menu)
	{
		MoM_MenuMessageView view = SceneKit.Hidden(menu, "MessageView").AddComponent<MoM_MenuMessageView>();
		SceneKit.Fill(view, 1);
		return view;
	}

	static GameObject MiniView<T>() where T : MiniViewBase
	{
		T view = SceneKit.Prefab<T>(typeof(T).Name);
		view.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(view, "OnMiniViewButtonClicked"));
		return view.gameObject;
	}

	public static MoM_MapTile Tile(string name)
	{
		return Manager<MapTile>.FindItem(t => t.name == name) as MoM_MapTile;
	}

	// A node a scene holds on a tile: a sprite with a box collider on the node layer and, when given
	// states, the FSM the scene authored for it (first state first).
	public static T PlaceNode<T>(string name, MoM_MapTile tile, Vector3 offset, params FsmState[] states) where T : MoM_NodeBase
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(tile.transform.parent, false);
		go.transform.position = tile.transform.position + offset;
		go.layer = LayerMask.NameToLayer(MoM_Globals.Layer_Nodes);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<BoxCollider>();
		if (states.Length > 0)
		{
			Fsm(go, states);
		}
		return go.AddComponent<T>();
	}

	// An FSM the scene authored on an object (first state first).
	public static PlayMakerFSM Fsm(GameObject go, params FsmState[] states)
	{
		FsmTemplate template = ScriptableObject.CreateInstance<FsmTemplate>();
		template.fsm = new Fsm { name = go.name, startState = states[0].name, states = states };
		PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
		fsm.SetFsmTemplate(template);
		return fsm;
	}
}
