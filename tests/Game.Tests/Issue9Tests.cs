using System;
using System.IO;
using System.Linq;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;
using Xunit;

// Mythos events, messages and the condition and wait actions, run by FSMs inside a game begun from the title.
public class Issue9Tests
{
	static void StartGame(string scenarioKey)
	{
		Assert.True(Player.Boot());
		Scenario s = MoMDBManager.DB.GetScenarioByName(scenarioKey);
		GameData.Initialize(new GameDataModel { GameScenario = s, GameVariant = s.Variants[0], Investigators = MoMDBManager.DB.Investigators.Take(2).ToList(), ScenarioId = s.Id, VariantName = s.Variants[0].SceneName });
		MoM_LevelLoader loader = PersistantGameObject.Instance.GetComponent<MoM_LevelLoader>();
		loader.StartCoroutine(loader.CoroutinePreloadGame(s.Variants[0].SceneName, false, s.PrologueCutscene));
		Player.Settle();
		MoM_LevelLoader.BeginGame(false, s.PrologueCutscene);
		Player.Settle();
	}

	// An FSM from a template asset (written under the output's Resources/Tests) on an object of the running game.
	static PlayMakerFSM Fsm(string name, string states, GameObject go = null, string variables = "{}")
	{
		string folder = Path.Combine(AppContext.BaseDirectory, "Resources", "Tests");
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, name + ".asset"), "{ \"fsm\": { \"name\": \"" + name + "\", \"variables\": " + variables + ", \"states\": [ " + states.Replace('\'', '"') + " ] } }");
		PlayMakerFSM fsm = (go ?? new GameObject(name)).AddComponent<PlayMakerFSM>();
		fsm.SetFsmTemplate(Resources.Load<FsmTemplate>("Tests/" + name));
		Player.Settle();
		return fsm;
	}

	// One state: its actions (JSON) and its transitions "EVENT>State,…".
	static string State(string name, string actions = "", string transitions = "")
	{
		string t = string.Join(",", transitions.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(p => "{ 'fsmEvent': { 'name': '" + p.Split('>')[0] + "' }, 'toState': '" + p.Split('>')[1] + "' }"));
		return "{ 'name': '" + name + "', 'actions': [ " + actions + " ], 'transitions': [ " + t + " ] },";
	}

	static MoM_MessagePopup Popup()
	{
		return (MoM_MessagePopup)SceneKit.Get(MessageViewManager.Instance, "_messagePopup");
	}

	static string Shown(MoM_MessagePopup popup)
	{
		Assert.True(popup.gameObject.activeInHierarchy);
		return ((UILabel)SceneKit.Get(popup.LabelMessage, "_label")).text;
	}

	static void Click(Component button)
	{
		Assert.True(button.gameObject.activeInHierarchy, button.name + " is not shown");
		UICamera.HostClick(button.gameObject);
		Player.Settle();
	}

	static void EndPhase()
	{
		Click((Component)SceneKit.Get(GameViewManager.Instance, "_buttonEndPhase"));
		Click(Popup().ButtonConfirm);
	}

	static string[] Log()
	{
		return MasterMessageCache.GetMessages(GameData.Round).Select(m => m.Message).ToArray();
	}

	[Fact]
	public void TheMythosPhaseRunsAnEventPickedFromTheScenarioDeckAndEndsWithIt()
	{
		Fresh.Engine();
		StartGame("SCENARIO_MANOR");
		EndPhase();
		Assert.True(GameController.CanSave);
		EndPhase();

		Assert.Equal(GamePhase.Mythos, GameController.CurrentPhase);
		string text = Shown(Popup());
		Assert.Contains(" hears whispers behind the walls.", text);
		Assert.Contains(MoM_InvestigatorManager.Investigators, i => text.StartsWith(Localization.Get(i.Name.Key)));
		Assert.False(GameController.CanSave);
		Assert.Contains(Host.AnalyticsEvents, e => e.Item1 == "MythosEvent" && (string)e.Item2["Name"] == "ME_Whispers");

		Click(Popup().ButtonContinue);
		Assert.False(MoM_Globals.IsShowingMessage);
		Assert.Contains(text, Log());
		Assert.Null(GameObject.Find("ME_Whispers"));
		EndPhase();
		Assert.Equal(GamePhase.Investigator, GameController.CurrentPhase);
		Assert.Equal(2, GameData.Round);
		Assert.Empty(Host.Exceptions);
	}

	static MythosEventModel Pick(string scenarioKey, int round, int threat, int aggression)
	{
		GameData.SetRound(round, true);
		GameData.TotalThreat = threat;
		GameData.Aggression = aggression;
		MoM_MythosManager.SetScenario(MoMDBManager.DB.GetScenarioByName(scenarioKey));
		return MoM_MythosManager.GetRandomMythos();
	}

	[Fact]
	public void TheDeckLeavesOutBlacklistedEventsAndThePickFollowsThreatAggressionRoundAndRequirements()
	{
		Fresh.Engine();
		StartGame("SCENARIO_MANOR");
		MoM_MythosManager.SetScenario(MoMDBManager.DB.GetScenarioByName("SCENARIO_LIGHTHOUSE"));
		MythosEventDeckManager deck = MoM_MythosManager.Instance.GetComponents<MythosEventDeckManager>().Last();
		Assert.Equal(new[] { "ME_DarkRitual", "ME_SaltWind", "ME_Whispers" }, deck._mythosEventDeck.GetDrawCards().Select(m => m.Name).OrderBy(n => n));

		Assert.Equal("ME_DarkRitual", Pick("SCENARIO_MANOR", 2, 3, 3).Name);
		Assert.Equal("ME_DarkRitual", Pick("SCENARIO_MANOR", 2, 3, 4).Name);
		Assert.Equal("ME_Whispers", Pick("SCENARIO_MANOR", 2, 3, 5).Name);
		Assert.Equal("ME_Whispers", Pick("SCENARIO_MANOR", 1, 3, 3).Name);
		Assert.Equal("ME_Whispers", Pick("SCENARIO_MANOR", 2, 2, 3).Name);
		Assert.Empty(Host.Exceptions);
	}
}
