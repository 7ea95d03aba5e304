// The scenario scene's HUD as the inspector wires it: the side menus' panels, and the HUD's buttons in place before it registers them.
using FENVIBEX.MoM;
using UnityEngine;

public static class GameHud
{
	public static void Build(GameObject ui)
	{
		SceneKit.Add<UIPanel>(ui.GetComponentInChildren<MoM_ItemMenuViewManager>(true).gameObject);
		SceneKit.Add<UIPanel>(ui.GetComponentInChildren<MoM_MonsterMenuViewManager>(true).gameObject);

		// The HUD hooks its buttons up as it is enabled: fill them first, then enable it again.
		MoM_GameViewManager hud = ui.GetComponentInChildren<MoM_GameViewManager>(true);
		SceneKit.Fill(hud, 0);
		hud.gameObject.SetActive(false);
		hud.gameObject.SetActive(true);

		// The phase banners are widgets that fade; the pause menu fades its own panel.
		MoM_GamePhaseTransition banner = (MoM_GamePhaseTransition)SceneKit.Get(hud, "_phaseTransitioner");
		SceneKit.Fill(banner, 1);
		foreach (TweenAlpha tween in new[] { banner.TweenInvestigator, banner.TweenMythos })
		{
			tween.gameObject.AddComponent<UISprite>();
			tween.gameObject.SetActive(false);
		}
		// No puzzle open: the scene's CurrentPuzzle is an empty reference (one to nothing, which FillAll leaves alone).
		PuzzleViewController puzzles = ui.GetComponentInChildren<PuzzleViewController>(true);
		puzzles.CurrentPuzzle = SceneKit.Child(puzzles.gameObject, "NoPuzzle").AddComponent<PuzzleViewBase>();
		Object.DestroyImmediate(puzzles.CurrentPuzzle.gameObject);
		GameObject frame = SceneKit.Child(hud.gameObject, "Frame");
		SceneKit.Set(frame.AddComponent<MoM_HUDTinter>(), "_widgetToTint", frame.AddComponent<UISprite>());
		MoM_InGameMenuManager menu = ui.GetComponentInChildren<MoM_InGameMenuManager>(true);
		menu.PanelTween = SceneKit.Add<TweenAlpha>(menu.gameObject);
	}
}
