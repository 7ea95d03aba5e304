// The scenario scene's HUD as the inspector wires it: the side menus' panels and fades, the HUD's buttons in place before it
// registers them, and the pause menu's save-and-quit button.
using FENVIBEX.MoM;
using UnityEngine;

public static class GameHud
{
	public static void Build(GameObject ui)
	{
		// Each side menu fades its own panel.
		MoM_ItemMenuViewManager items = ui.GetComponentInChildren<MoM_ItemMenuViewManager>(true);
		SceneKit.Add<UIPanel>(items.gameObject);
		items.ItemMainMenuView = SceneKit.Add<TweenAlpha>(items.gameObject);
		MoM_MonsterMenuViewManager monsters = ui.GetComponentInChildren<MoM_MonsterMenuViewManager>(true);
		SceneKit.Add<UIPanel>(monsters.gameObject);
		monsters.MonsterMainMenuView = SceneKit.Add<TweenAlpha>(monsters.gameObject);

		// The HUD hooks its buttons up as it is enabled: fill them first, then enable it again.
		MoM_GameViewManager hud = ui.GetComponentInChildren<MoM_GameViewManager>(true);
		SceneKit.Fill(hud, 0);
		hud.gameObject.SetActive(false);
		hud.gameObject.SetActive(true);
		// The monster and item buttons glow while their menu is open.
		foreach (string button in new[] { "_buttonMonsterMenu", "_buttonItemsMenu" })
		{
			GameObject glow = SceneKit.Hidden(((Component)SceneKit.Get(hud, button)).gameObject, "Glow");
			glow.AddComponent<UISprite>();
			glow.AddComponent<TweenAlpha>();
		}

		// The phase banners are widgets that fade; the pause menu fades its own panel.
		MoM_GamePhaseTransition banner = (MoM_GamePhaseTransition)SceneKit.Get(hud, "_phaseTransitioner");
		SceneKit.Fill(banner, 1);
		// Each investigator's card on the Investigator-phase banner shows the portrait.
		banner.InvestigatorPrefab.AddComponent<UITexture>();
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
		menu.MainMenu = SceneKit.Child(menu.gameObject, "MainMenu");
		menu.ButtonSaveAndQuit = SceneKit.Button(menu.MainMenu, "ButtonSaveAndQuit", menu, "QuitScenarioClicked");
	}
}
