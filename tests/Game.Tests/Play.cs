using System.Linq;
using FENVIBEX.MoM;
using UnityEngine;

// What a player's taps do to begin a game from the title screen, through the game's own handlers.
public static class Play
{
	// Title → setup → the scenario (paged to) → two investigators → starting items → loading screen → tap → prologue taps.
	public static void NewGame(int scenarioId = 1)
	{
		Player.Boot();
		Player.Type("TransitionController.TransitionToSetup");
		for (int i = 0; i < 20 && Find<ScenarioSelectionController>().SelectedScenario.Id != scenarioId; i++)
		{
			Player.Type("ScenarioSelectionController.PageNext");
		}
		Player.Type("SetupViewController.ContinueFromScenario");
		foreach (InvestigatorSelectionSlot slot in All<InvestigatorSelectionSlot>().Take(2))
		{
			UICamera.HostClick(slot.MyButton.gameObject);
		}
		Player.Type("SetupViewController.ContinueFromInvestigator");
		Player.Type("TransitionController.TransitionToLoadingScreen");
		BeginTap();
		Player.Type("MoM_CutsceneController.OnCutsceneTapped");
		Player.Type("MoM_CutsceneController.OnCutsceneTapped");
	}

	// Title → continue the saved game → tap.
	public static ErrorCode Continue()
	{
		Player.Boot();
		ErrorCode result = Find<TransitionController>().TransitionToSavedGameScreen();
		Player.Settle();
		if (result == ErrorCode.NO_ERROR)
		{
			BeginTap();
		}
		return result;
	}

	static void BeginTap()
	{
		Player.Type("TransitionController.LoadGameScene");
	}

	// A live scene component (not a prefab's).
	public static T Find<T>() where T : Component
	{
		return All<T>().FirstOrDefault();
	}

	public static T[] All<T>() where T : Component
	{
		return Engine.Objects().Where(go => go != null && !go.transform.root.gameObject.m_Prefab).SelectMany(go => go.GetComponents<T>()).ToArray();
	}
}
