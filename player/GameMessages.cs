// The scenario scene's story and Mythos phase FSMs, from the game's templates, and no Mythos deck before the game makes it.
using FENVIBEX.MoM;
using UnityEngine;

public static class GameMessages
{
	public static void Build(GameObject root)
	{
		Fsm<MoM_ScenarioController>(root, "_storyFsm", "Database/Templates/Scene/Story");
		Fsm<MoM_MythosManager>(root, "_fsm", "Database/Templates/Scene/MythosPhase");
		// The deck is made when the game sets the scenario; a scene holds none (it is hidden from the inspector).
		root.GetComponentInChildren<MoM_MythosManager>(true).MythosDeck = null;
	}

	// The manager's own FSM, which its Awake would have found beside it in a scene file.
	static void Fsm<T>(GameObject root, string field, string template) where T : Component
	{
		T manager = root.GetComponentInChildren<T>(true);
		if (manager.GetComponent<PlayMakerFSM>() != null)
		{
			return;
		}
		PlayMakerFSM fsm = manager.gameObject.AddComponent<PlayMakerFSM>();
		fsm.SetFsmTemplate(Resources.Load<FsmTemplate>(template));
		SceneKit.Set(manager, field, fsm);
	}
}
