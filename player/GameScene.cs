// A scenario variant's scene (named in the database): the game's controller, data, managers, map,
// story, serializers, camera and input, and the HUD under its own UI root. First shortest form.
using System.Linq;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;

/// <summary>
/// Builds the scene in the order written under the single root that SceneKit.Root returns. The last
/// three calls add the HUD under the UI root, and the map and messages under the scene root, on top
/// of the objects made above.
/// </summary>
public static class GameScene
{
	public static bool IsVariantScene(string name)
	{
		// The && means the database is only queried once MoMDBManager is initialized. Before that,
		// every name returns false, as does any name with no matching scenario.
		return MoMDBManager.IsInitialized && MoMDBManager.DB.GetScenarioBySceneName(name) != null;
	}

	public static void Build(string sceneName)
	{
		GameObject root = SceneKit.Root(sceneName);
		SceneKit.Make<GameController>(root, "GameController");
		// Only the game data's "_debugInvestigators" field is filled here, with the first two
		// investigators from the database. If the database holds fewer, Take returns as many as
		// there are.
		SceneKit.Set(SceneKit.Make<GameData>(root, "GameData"), "_debugInvestigators", MoMDBManager.DB.Investigators.Take(2).ToList());
		SceneKit.Make<MoM_ScenarioController>(root, "ScenarioController");
		// The mythos manager and its serializer share this one object.
		GameObject mythos = SceneKit.Child(root, "MythosManager");
		SceneKit.Add<MoM_MythosManager>(mythos);
		SceneKit.Add<MoM_MythosManagerSerializer>(mythos);
		SceneKit.Make<MoM_MonsterManager>(root, "MonsterManager");
		SceneKit.Make<MoM_ItemManager>(root, "ItemManager");
		SceneKit.Make<MoM_RoomManager>(root, "RoomManager");
		SceneKit.Make<MoM_MapTileManager>(root, "MapTileManager");
		SceneKit.Make<MoM_SpawnPointManager>(root, "SpawnPointManager");
		SceneKit.Make<MoM_PuzzleManager>(root, "PuzzleManager");
		GameObject map = SceneKit.Child(root, "Map");
		SceneKit.Add<MoM_Map>(map);
		SceneKit.Make<InputController>(root, "InputController");
		SceneKit.Make<HighlightPool>(root, "HighlightPool");
		GameObject camera = SceneKit.Child(root, "Main Camera");
		// The tag is what Unity's Camera.main looks up, so this camera is the scene's main camera.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		SceneKit.Add<MoM_CameraController>(camera);

		// The HUD, menus, puzzles, messages and the command line under the game's UI root.
		GameObject ui = SceneKit.Child(root, "UI Root");
		ui.tag = "UIRoot";
		SceneKit.Add<UIRoot>(ui);
		SceneKit.Add<MoM_UIController>(ui);
		SceneKit.Make<MoM_GameViewManager>(ui, "GameView");
		SceneKit.Make<MoM_MonsterMenuViewManager>(ui, "MonsterMenu");
		SceneKit.Make<MoM_ItemMenuViewManager>(ui, "ItemMenu");
		SceneKit.Make<MoM_InGameMenuManager>(ui, "InGameMenu");
		PuzzlePrefabs.Wire(SceneKit.Make<PuzzleViewController>(ui, "PuzzleView"));
		SceneKit.Make<MessageViewManager>(ui, "MessageView");
		SceneKit.Make<MoM_TintManager>(ui, "TintManager");
		UICommandLine commandLine = SceneKit.Make<UICommandLine>(ui, "CommandLine");
		// The command line's text field is a child named "Input". Its submit event calls OnSubmit
		// on the command line by method name, and the same UIInput is stored in the command line's
		// "_input" field.
		UIInput input = SceneKit.Child(commandLine.gameObject, "Input").AddComponent<UIInput>();
		input.onSubmit.Add(new EventDelegate(commandLine, "OnSubmit"));
		SceneKit.Set(commandLine, "_input", input);
		GameHud.Build(ui);
		GameMap.Build(root);
		GameMessages.Build(root);
	}
}
