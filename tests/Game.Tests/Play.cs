using System.Linq;
using FENVIBEX.MoM;
using UnityEngine;

// What a player's taps do to begin a game from the title screen, through the game's own handlers.
public static class Play
{
	// (Boot if not at the title yet) → setup → the scenario (paged to) → two investigators → starting items → loading screen → tap → prologue taps.
	public static void NewGame(int scenarioId = 1)
	{
		if (Find<TransitionController>() == null)
		{
			Player.Boot();
		}
		Player.Type("TransitionController.TransitionToSetup");
		for (int i = 0; i < 20 && Find<ScenarioSelectionController>().SelectedScenario.Id != scenarioId; i++)
		{
			Player.Type("ScenarioSelectionController.PageNext");
		}
		Player.Type("SetupViewController.ContinueFromScenario");
		foreach (InvestigatorSelectionSlot slot in All<InvestigatorSelectionSlot>().Where(s => s.Model != null).Take(2))
		{
			UICamera.HostClick(slot.MyButton.gameObject);
		}
		Player.Type("SetupViewController.ContinueFromInvestigator");
		Player.Type("TransitionController.TransitionToLoadingScreen");
		BeginTap();
		Player.Type("MoM_CutsceneController.OnCutsceneTapped");
		Player.Type("MoM_CutsceneController.OnCutsceneTapped");
	}

	// (Boot if not at the title yet) → continue the saved game → tap.
	public static ErrorCode Continue()
	{
		if (Find<TransitionController>() == null)
		{
			Player.Boot();
		}
		ErrorCode result = Find<TransitionController>().TransitionToSavedGameScreen();
		Player.Settle();
		if (result == ErrorCode.NO_ERROR)
		{
			BeginTap();
		}
		return result;
	}

	// The HUD's end-phase button and its confirm (Setup → Investigator → Mythos …).
	public static void EndPhase()
	{
		Player.Type("MoM_GameViewManager.OnButtonEndPhaseClicked");
		Click(Popup().ButtonConfirm);
	}

	// The game's message popup.
	public static MoM_MessagePopup Popup()
	{
		return (MoM_MessagePopup)SceneKit.Get(MessageViewManager.Instance, "_messagePopup");
	}

	public static void Click(Component button)
	{
		Xunit.Assert.True(button.gameObject.activeInHierarchy, button.name + " is not shown");
		UICamera.HostClick(button.gameObject);
		Player.Settle();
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
