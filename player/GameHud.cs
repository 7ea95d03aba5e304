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
	}
}
