// The "Cutscene" scene: the cutscene controller (loaded beside the title for a prologue, beside the game for an ending).
using FENVIBEX.MoM;
using UnityEngine;

public static class CutsceneScene
{
	public static void Build()
	{
		GameObject root = SceneKit.Root("Cutscene");
		MoM_CutsceneController controller = SceneKit.Add<MoM_CutsceneController>(root);
		controller.UIRoot = SceneKit.Add<UIPanel>(root);
		GameObject audio = SceneKit.Child(root, "CutsceneAudio");
		audio.AddComponent<AudioSource>();
		controller.CutsceneAudio = SceneKit.Add<MoM_CutsceneAudio>(audio);
		controller.CutsceneBG = SceneKit.Hidden(root, "CutsceneBG");
		controller.SceneTransitioner = SceneKit.Child(root, "SceneTransitioner").AddComponent<TweenAlpha>();
		CutscenePrefabs.Register();
	}
}
