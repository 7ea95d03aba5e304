// The start's scene list: builds the objects of each scene the game loads, and the prefabs it asks Resources for.
using System;
using System.Collections.Generic;
using FENVIBEX.MoM;
using UnityEngine;

public static class Scenes
{
	// Prefabs the game loads from Resources by path ("Cutscenes/…"), built in code; scene files extend this.
	public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();

	// Has the engine build scenes and prefabs through this start.
	public static void Install()
	{
		Host.SceneBuilder = Build;
		Host.PrefabLoader = LoadPrefab;
	}

	public static void Build(string name)
	{
		Player.Note("[scene] " + name);
		switch (name)
		{
		case "Start":
			StartScene.Build();
			break;
		case MoM_Globals.SCENE_NAME_TITLESCREEN:
			TitleScene.Build();
			break;
		case MoM_Globals.SCENE_NAME_CUTSCENE:
			CutsceneScene.Build();
			break;
		default:
			// Every other scene is a scenario variant's scene, named in the database.
			if (!GameScene.IsVariantScene(name))
			{
				Debug.LogError("No such scene: " + name);
				return;
			}
			GameScene.Build(name);
			break;
		}
		SceneKit.FillAll();
	}

	static GameObject LoadPrefab(string path)
	{
		Func<GameObject> make;
		return Prefabs.TryGetValue(path, out make) ? make() : null;
	}
}
