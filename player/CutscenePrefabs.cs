// The cutscene prefabs the game loads from "Cutscenes/<Cutscene>": story labels revealed in turn, and the narration clip's base name.
using System;
using FENVIBEX.MoM;
using UnityEngine;

public static class CutscenePrefabs
{
	public static void Register()
	{
		// A story may name any cutscene: where no text ships, a blank one (one empty label, as the item reveals from its first).
		foreach (Cutscene cutscene in Enum.GetValues(typeof(Cutscene)))
		{
			Add(cutscene, cutscene.ToString(), string.Empty);
		}
		Add(Cutscene.All_InvestigatorDeath, "InvestigatorDeath", "CUTSCENE_INVESTIGATOR_DEATH_1");
		foreach (Scenario scenario in MoMDBManager.DB.GetAvailableScenarios(false))
		{
			Add(scenario.PrologueCutscene, "Prologue", scenario.Abbreviation + "_PROLOGUE_1", scenario.Abbreviation + "_PROLOGUE_2");
		}
	}

	static void Add(Cutscene cutscene, string audioName, params string[] keys)
	{
		Scenes.Prefabs[MoM_CutsceneController.GetPrefabResourcePathForCutscene(cutscene)] = () => Make(cutscene.ToString(), audioName, keys);
	}

	static GameObject Make(string name, string audioName, string[] keys)
	{
		MoM_CutsceneItem item = SceneKit.Prefab<MoM_CutsceneItem>(name);
		item.CutsceneAudioName = audioName;
		item.StoryLabels = new UILabel[keys.Length];
		item.StoryLabelRevealTime = new float[keys.Length];
		for (int i = 0; i < keys.Length; i++)
		{
			GameObject label = SceneKit.Child(item.TableStoryLabels.gameObject, keys[i]);
			item.StoryLabels[i] = label.AddComponent<UILabel>();
			label.AddComponent<UILocalize>().key = keys[i];
			TweenAlpha fade = label.AddComponent<TweenAlpha>();
			fade.from = 0f;
			fade.enabled = false;
			item.StoryLabelRevealTime[i] = i + 1f;
		}
		// The continue prompt waits for the narration, as long as a read-aloud page.
		item.DisplayContinueTime = 30f;
		return item.gameObject;
	}
}
