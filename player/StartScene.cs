// The "Start" scene: the persistent object that boots the game (asset bundles, localization, database, store).
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;

public static class StartScene
{
	public static void Build()
	{
		GameObject root = SceneKit.Root("PersistantGameObject");
		PersistantGameObject persistant = SceneKit.Add<PersistantGameObject>(root);
		SceneKit.Add<MoM_AssetLoader>(root);
		SceneKit.Add<MoM_LevelLoader>(root);
		SceneKit.Add<MoM_GameSerializer>(root);
		persistant.DBReference = Resources.Load<MoMDatabase>("Database/Database");
	}
}
