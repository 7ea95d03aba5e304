/*
 * Drives the game through its public entry points and checks the state each step leaves behind,
 * covering every step of a new game from the title screen to the end of the scenario. Each test
 * first resets the engine with Fresh.Engine, and StoreStandIn.Reset where store ownership matters,
 * so no state carries over between tests. Most tests then call Play.NewGame or boot and type
 * commands through Player. After each action they call Player.Settle or Host.RunUntil before they
 * assert. Most tests end by checking that Host.Exceptions stayed empty, so an error logged in the
 * background fails the test even when every visible assertion passes.
 */
using System.IO;
using System.Linq;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using FENVIBEX.MoM.Actions;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// A new game begun from the title, the phases, the HUD, the in-game menu, continue and the command line.
public class NewGameFlowTests
{
	/// <summary>
	/// Reads a private field by name through SceneKit.Get and casts it to Component. It clicks that
	/// component's GameObject through UICamera and then settles, so the next assertion sees the
	/// effects of the click. The cast throws if the field holds something other than a Component.
	/// </summary>
	static void Click(object owner, string field)
	{
		UICamera.HostClick(((Component)SceneKit.Get(owner, field)).gameObject);
		Player.Settle();
	}

	/// <summary>
	/// Searches every UILabel under the game view, inactive ones included, and returns the first
	/// text ending in "Phase". It returns null when no label matches, so a failed assertion on it
	/// shows null and not a stale label.
	/// </summary>
	static string PhaseLabel()
	{
		return Play.Find<MoM_GameViewManager>().GetComponentsInChildren<UILabel>(true).Select(l => l.text).FirstOrDefault(t => t != null && t.EndsWith("Phase"));
	}

	[Fact]
	public void ANewGameBeginsFromTheTitleThroughSetupLoadingAndPrologue()
	{
		Fresh.Engine();
		StoreStandIn.Reset();
		Play.NewGame(1);

		// Play.NewGame(1) starts scenario 1 with two investigators; the phase-transition portrait
		// count and the InvestigatorUsed count checked in later tests both depend on that default.
		Assert.Equal(1, GameData.Scenario.Id);
		Assert.Equal(2, GameData.PlayerCount);
		Assert.Null(GameObject.Find("TitleScreen"));
		Assert.Contains(Host.AnalyticsEvents, e => e.Item1 == "StartNewScenario");
		Assert.Equal(GamePhase.Setup, GameController.CurrentPhase);
		// While the scenario runs, its first reserved item must show zero available in the
		// collection; the story-ending test checks that the count goes back above zero once the
		// game ends.
		Assert.True(MoMDBManager.CollectionManager.GetAvailableCount(GameData.Scenario.ReservedItems[0]) == 0);
	}

	[Fact]
	public void InvestigatorsAreSortedByNameAndNextNeedsTwoSeats()
	{
		Fresh.Engine();
		StoreStandIn.Reset();
		Player.Boot();
		Player.Type("TransitionController.TransitionToSetup");
		// Only slots that carry a model count; the indices used below (0 to 6) assume at least
		// seven such slots.
		InvestigatorSelectionSlot[] slots = Play.All<InvestigatorSelectionSlot>().Where(s => s.Model != null).ToArray();
		InvestigatorSelectionManager manager = Play.Find<InvestigatorSelectionManager>();
		// The displayed order must equal the localized names sorted with the default string
		// ordering, which is why both sides go through Localization.Get.
		Assert.Equal(slots.Select(s => Localization.Get(s.Model.Name.Key)).OrderBy(n => n), slots.Select(s => Localization.Get(s.Model.Name.Key)));

		Player.Type("SetupViewController.ContinueFromScenario");
		Assert.True(manager.gameObject.activeSelf);

		UICamera.HostClick(slots[0].MyButton.gameObject);
		Assert.False(manager.ButtonNext.isEnabled);
		// Selecting a slot dims its portrait: the red channel must read 0.3, compared to three
		// decimal places.
		Assert.Equal(0.3f, slots[0].InvestigatorPortrait.color.r, 3);
		Assert.All(slots, s => Assert.True(s.InvestigatorPortrait.mainTexture != null && s.Icon != null));
		UICamera.HostClick(slots[1].MyButton.gameObject);
		Assert.True(manager.ButtonNext.isEnabled);
		// The second pick fills party seat 1, so seats are filled in click order.
		Assert.Same(slots[1], manager.PartyInvestigators[1].myInvestigator);
		UICamera.HostClick(slots[0].MyButton.gameObject);
		Assert.False(manager.ButtonNext.isEnabled);
		// Clicking the same slot again deselects it and clears seat 0, leaving one investigator
		// and Next off again.
		Assert.False(manager.PartyInvestigators[0].isSelected);
		// With one investigator the typed Next refuses as its button would.
		Assert.Contains("[player] ButtonNext is not available", Player.Type("SetupViewController.ContinueFromInvestigator"));
		Assert.False(Play.Find<SetupStartingItems>().gameObject.activeSelf);

		// A sixth investigator finds every seat full and is not counted: with four taken out again one is left, and Next stays off.
		for (int i = 2; i <= 6; i++)
		{
			UICamera.HostClick(slots[i].MyButton.gameObject);
		}
		Assert.All(manager.PartyInvestigators, s => Assert.True(s.isSelected));
		for (int i = 0; i < 4; i++)
		{
			UICamera.HostClick(manager.PartyInvestigators[i].MyButton.gameObject);
		}
		Assert.False(manager.ButtonNext.isEnabled);

		// Back at the title and in again, the rebuilt list starts with an empty party and Next off.
		UICamera.HostClick(slots[2].MyButton.gameObject);
		// One seat was left after the removals, so adding slots[2] makes two and turns Next on;
		// the reset below must then clear that.
		Assert.True(manager.ButtonNext.isEnabled);
		Player.Type("SetupViewController.BackFromInvestigator");
		Player.Type("TransitionController.TransitionToTitle");
		Player.Type("TransitionController.TransitionToSetup");
		Player.Type("SetupViewController.ContinueFromScenario");
		Assert.All(manager.PartyInvestigators, s => Assert.False(s.isSelected));
		Assert.False(manager.ButtonNext.isEnabled);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void PhasesRunInOrderWithRoundAggressionCapLabelTintAndAutosave()
	{
		Fresh.Engine();
		Play.NewGame(1);

		// From Setup the first phase end enters the Investigator phase of round 1 and autosaves.
		GameController.EndCurrentPhase();
		Player.Settle();
		Assert.Equal(GamePhase.Investigator, GameController.CurrentPhase);
		Assert.Equal(1, GameData.Round);
		Assert.True(File.Exists(GameData.GameDataPath));
		Assert.Contains("Investigator Phase", Player.Show() + PhaseLabel());
		// Exactly one AudioSource may be playing, and its clip must be an atmosphere track; Single
		// throws if none or several play.
		Assert.StartsWith("GameViewAtmosphere_", GameObject.Find("AudioController").GetComponents<AudioSource>().Single(s => s.isPlaying).clip.name);
		// With the default two players the phase-transition table shows exactly two textured
		// portraits.
		Assert.Equal(2, Play.Find<MoM_GamePhaseTransition>().InvestigatorTable.GetComponentsInChildren<UITexture>().Count(t => t.mainTexture != null));
		GameController.EndCurrentPhase();
		Player.Settle();
		// The HUD tint is red in the Mythos phase and green again in the Investigator phase, as
		// checked after the loop.
		Assert.Equal(Color.red, Play.Find<MoM_HUDTinter>().Tint);
		Assert.Equal("Mythos Phase", PhaseLabel());
		// This end leaves Mythos for Investigator of round 2, so the loop starts at round 2; after
		// its last pass, round 10, Round reads 11.
		GameController.EndCurrentPhase();
		for (int round = 2; round <= 10; round++)
		{
			GameController.EndCurrentPhase();
			Assert.Equal(GamePhase.Mythos, GameController.CurrentPhase);
			GameController.EndCurrentPhase();
			Assert.Equal(GamePhase.Investigator, GameController.CurrentPhase);
			Assert.Equal(round + 1, GameData.Round);
		}
		Player.Settle();
		// After ten completed rounds aggression is expected to equal PlayerCount + 6, that is 8
		// with two players.
		Assert.Equal(GameData.PlayerCount + 6, GameData.Aggression);
		// The PlayMaker global "Round" mirrors GameData.Round after settling.
		Assert.Equal(11, PlayMakerGlobals.Instance.Variables.GetFsmInt("Round").Value);
		Assert.Equal(Color.green, Play.Find<MoM_HUDTinter>().Tint);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheHudEndsAPhaseOnlyAfterItsConfirmAndTogglesTheSideMenus()
	{
		Fresh.Engine();
		Play.NewGame(1);
		GameController.EndCurrentPhase();
		Player.Settle();
		MoM_GameViewManager hud = Play.Find<MoM_GameViewManager>();

		Click(hud, "_buttonEndPhase");
		Assert.True(MoM_Globals.IsShowingMessage);
		// While the confirm popup is open, saving is blocked.
		Assert.False(GameController.CanSave);
		// The HUD and the message manager share one popup, read from its private field, and the
		// cancel, confirm and continue clicks below all go to it.
		MoM_MessagePopup popup = (MoM_MessagePopup)SceneKit.Get(Play.Find<MessageViewManager>(), "_messagePopup");
		Click(popup, "ButtonCancel");
		Assert.Equal(GamePhase.Investigator, GameController.CurrentPhase);
		Click(hud, "_buttonEndPhase");
		Click(popup, "ButtonConfirm");
		Assert.Equal(GamePhase.Mythos, GameController.CurrentPhase);
		// Confirming ends the phase and opens a further message, which Continue dismisses before
		// the side menus are tried.
		Click(popup, "ButtonContinue");

		GameObject monsters = Play.Find<MoM_MonsterMenuViewManager>().gameObject, items = Play.Find<MoM_ItemMenuViewManager>().gameObject;
		GameObject glow = ((Component)SceneKit.Get(hud, "_buttonItemsMenu")).GetComponentInChildren<TweenAlpha>(true).gameObject;
		Click(hud, "_buttonMonsterMenu");
		Assert.True(MoM_MonsterMenuViewManager.IsVisible);
		Click(hud, "_buttonItemsMenu");
		// Opening the items menu also shows the glow under its button and closes the monster menu,
		// so the two side menus are never open together.
		Assert.True(MoM_ItemMenuViewManager.IsVisible && items.activeSelf && glow.activeSelf);
		Assert.False(MoM_MonsterMenuViewManager.IsVisible || monsters.activeSelf);
		Click(hud, "_buttonItemsMenu");
		Assert.False(MoM_ItemMenuViewManager.IsVisible || items.activeSelf || glow.activeSelf);
		Click(hud, "_buttonMonsterMenu");
		Assert.True(monsters.activeSelf);

		GameController.InputDelay = 5f;
		// The setter clamps: assigning 5 reads back as 2.
		Assert.Equal(2f, GameController.InputDelay);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheInGameMenuSavesAndQuitsOnlyInTheInvestigatorPhaseAndTheGameContinues()
	{
		Fresh.Engine();
		StoreStandIn.Reset();
		Player.Boot();
		// Before any save exists Continue reports LOAD_ERROR.
		Assert.Equal(ErrorCode.LOAD_ERROR, Play.Continue());
		Play.NewGame(1);
		GameController.EndCurrentPhase();
		// Two phase ends leave the game in Mythos, where save-and-quit must be disabled, and the
		// typed OnContinue closes the Mythos message.
		GameController.EndCurrentPhase();
		Player.Settle();
		Player.Type("MoM_MessagePopup.OnContinue");
		MoM_InGameMenuManager menu = Play.Find<MoM_InGameMenuManager>();

		Click(Play.Find<MoM_GameViewManager>(), "_buttonMainMenu");
		Assert.True(menu.gameObject.activeSelf);
		Assert.False(menu.ButtonSaveAndQuit.isEnabled);
		Play.Click(menu.ButtonSaveAndQuit);
		// Clicking the disabled button must not open the confirmation dialogue.
		Assert.False(menu.ConfirmationDialogue.activeSelf);
		Player.Type("MoM_InGameMenuManager.OnButtonSetFireClicked");
		Player.Type("MoM_InGameMenuManager.ConfirmationConfirm");
		// The set-fire confirmation raises the FEATURE/FIRE global and closes the menu.
		Assert.True(PlayMakerGlobals.Instance.Variables.GetFsmBool("FEATURE/FIRE").Value);
		Assert.False(menu.gameObject.activeSelf);
		Player.Type("MoM_InGameMenuManager.ShowMenu");
		Player.Type("MoM_InGameMenuManager.MessageLogClicked");
		Assert.True(menu.MessageLog.IsVisible);
		Player.Type("MoM_InGameMenuManager.MessageLogClose");
		Player.Type("MoM_InGameMenuManager.ResumeClicked");

		// Console output is captured in a StringWriter so the test can check that nothing logged
		// an error; it is restored before the check.
		TextWriter console = System.Console.Out;
		StringWriter log = new StringWriter();
		System.Console.SetOut(log);
		// Ending Mythos returns to Investigator of round 2, where save-and-quit is enabled.
		GameController.EndCurrentPhase();
		Player.Type("MoM_InGameMenuManager.ShowMenu");
		Assert.True(menu.ButtonSaveAndQuit.isEnabled);
		Play.Click(menu.ButtonSaveAndQuit);
		Player.Type("MoM_InGameMenuManager.ConfirmationConfirm");
		Assert.NotNull(Play.Find<TransitionController>());
		Assert.True(File.Exists(GameData.GameDataPath));

		// Continue loads that save: round 2, Investigator phase.
		Assert.Equal(ErrorCode.NO_ERROR, Play.Continue());
		Assert.Equal(2, GameData.Round);
		Assert.Equal(GamePhase.Investigator, GameController.CurrentPhase);
		Player.Type("cl_save");
		System.Console.SetOut(console);
		Assert.DoesNotContain("[Error]", log.ToString());
	}

	[Fact]
	public void ContinueRefusesASaveOfAnUnpaidInAppScenario()
	{
		Fresh.Engine();
		StoreStandIn.Reset();
		Player.Boot();
		// Picks the first available in-app scenario and marks it paid so a new game of it can
		// start.
		Scenario inApp = MoMDBManager.DB.GetAvailableScenarios(false).First(s => s.IsIAP);
		StoreStandIn.MarkPaid(inApp.GetSKU());
		Play.NewGame(inApp.Id);
		GameController.EndCurrentPhase();
		Player.Type("MoM_InGameMenuManager.ShowMenu");
		Player.Type("MoM_InGameMenuManager.QuitScenarioClicked");
		Player.Type("MoM_InGameMenuManager.ConfirmationConfirm");
		Assert.True(File.Exists(GameData.GameDataPath));

		// Resetting the store drops the paid mark, so the save made while it was owned is refused
		// with IAP_NOT_OWNED.
		StoreStandIn.Reset();
		Assert.Equal(ErrorCode.IAP_NOT_OWNED, Play.Continue());
	}

	[Fact]
	public void TheCommandLineSpawnsSavesAndAnswersInARunningGame()
	{
		Fresh.Engine();
		Play.NewGame(1);
		// Right after NewGame the phase is Setup, and spawning is refused with a message naming
		// the investigator phase.
		Assert.Contains("investigator phase", Player.Type("cl_spawnmonster 1"));
		GameController.EndCurrentPhase();
		Player.Settle();
		int before = GameData.MonsterCount;
		Player.Type("cl_spawnmonster 1");
		Assert.Equal(before + 1, GameData.MonsterCount);
		File.Delete(GameData.GameDataPath);
		Player.Type("cl_save");
		Assert.True(File.Exists(GameData.GameDataPath));
		Player.Type("cl_showdebug 1");
		Assert.True(MoM_GameViewManager.ShowDebugInfo);
		Assert.Contains("Unknown command", Player.Type("cl_bogus"));
		// A spawn without an argument and a collection print must run without throwing.
		Player.Type("cl_spawnmonster");
		Player.Type("cl_printcollection");
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Builds a state that holds one action. It has one transition on the given event to the given
	/// state when onEvent is set, and no transitions otherwise.
	/// </summary>
	static FsmState State(string name, FsmStateAction action, string onEvent = null, string to = null)
	{
		return new FsmState { name = name, actions = new[] { action }, transitions = onEvent == null ? new FsmTransition[0] : new[] { new FsmTransition { fsmEvent = new FsmEvent(onEvent), toState = to } } };
	}

	[Fact]
	public void TheStorySetsTheObjectiveShownByTheMenuAndEndsTheGameWithItsCutscene()
	{
		Fresh.Engine();
		StoreStandIn.Reset();
		Play.NewGame(1);
		Play.EndPhase();
		ItemModel reserved = GameData.Scenario.ReservedItems[0];
		// The story machine runs Objective, then Manual on NEXT, then Won on WON. The Manual state
		// only registers the lose cutscene used when quitting by hand, and the checks after Settle
		// show that Manual has been reached.
		PlayMakerFSM story = GameMap.Fsm(new GameObject("Story"),
			State("Objective", new SetGameObjective { Objective = new LocalizationPacket("MNR_OBJECTIVE"), ShowMessage = true, WinConditionEnabled = true, WinCutscene = Cutscene.CoE_RitualStopped }, "NEXT", "Manual"),
			State("Manual", new SetGameOver { IsForManualQuit = true, IsVictory = false, EndCutscene = Cutscene.CoE_PortalConsumesHouse }, "WON", "Won"),
			State("Won", new SetGameOver { IsForManualQuit = false, IsVictory = true, EndCutscene = Cutscene.CoE_RitualStopped }));
		Player.Settle();
		Assert.Contains("Find the collector before the last lamp burns out.", Player.Show());
		Play.Click(Play.Popup().ButtonContinue);
		MoM_InGameMenuManager menu = Play.Find<MoM_InGameMenuManager>();
		// The objective text shown in the message also appears in the in-game menu's objective
		// label.
		Assert.Equal("Find the collector before the last lamp burns out.", menu.LabelObjectiveDescription.GetComponent<UILabel>().text);
		Assert.Equal(Cutscene.CoE_RitualStopped, GameController.CurrentWinCutscene);
		Assert.Equal(Cutscene.CoE_PortalConsumesHouse, MoM_InGameMenuManager.LoseScenarioCutscene);
		Assert.True(File.Exists(GameData.GameDataPath));

		// Sending WON runs the victory action. It ends the scenario and records the win cutscene
		// as the EndScenario result. It sends one InvestigatorUsed event for each of the two
		// players, deletes the save and gives the reserved items back to the collection.
		story.SendEvent("WON");
		Player.Settle();
		Assert.Equal("CoE_RitualStopped", Host.AnalyticsEvents.Single(e => e.Item1 == "EndScenario").Item2["Result"]);
		Assert.Equal(2, Host.AnalyticsEvents.Count(e => e.Item1 == "InvestigatorUsed"));
		Assert.False(File.Exists(GameData.GameDataPath));
		Assert.True(MoMDBManager.CollectionManager.GetAvailableCount(reserved) > 0);
		// The first tap answers with a prompt; only the second tap leaves the game and returns to
		// the title transition.
		Assert.Contains("Tap to continue", Player.Type("MoM_CutsceneController.OnCutsceneTapped"));
		Player.Type("MoM_CutsceneController.OnCutsceneTapped");
		Assert.Null(Play.Find<GameController>());
		Assert.NotNull(Play.Find<TransitionController>());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ThreatAddedIsSpentByTheStoryAndRefundedMirroredInTheGlobals()
	{
		Fresh.Engine();
		Play.NewGame(1);
		Play.EndPhase();
		GameData.AddThreat(5);
		// Spending 3 of the 5 threat added leaves TotalThreat at 5 and UnspentThreat at 2 in the
		// globals.
		GameMap.Fsm(new GameObject("Spend"), State("Spend", new SpendThreat { value = 3 }));
		Player.Settle();
		Assert.Equal(5, PlayMakerGlobals.Instance.Variables.GetFsmInt("TotalThreat").Value);
		Assert.Equal(2, PlayMakerGlobals.Instance.Variables.GetFsmInt("UnspentThreat").Value);
		// A refund of 1 raises unspent from 2 to 3, mirrored in the globals, and leaves the total
		// at 5.
		GameData.RefundThreat(1);
		Assert.Equal(3, GameData.UnspentThreat);
		Assert.Equal(3, PlayMakerGlobals.Instance.Variables.GetFsmInt("UnspentThreat").Value);
		Assert.Equal(5, GameData.TotalThreat);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AbandoningFromTheMenuAsksFirstThenDeletesTheSaveAndReturnsToTheTitle()
	{
		Fresh.Engine();
		Play.NewGame(1);
		Play.EndPhase();
		Assert.True(File.Exists(GameData.GameDataPath));
		MoM_InGameMenuManager menu = Play.Find<MoM_InGameMenuManager>();
		Player.Type("MoM_InGameMenuManager.ShowMenu");
		Player.Type("MoM_InGameMenuManager.GameOverClicked");
		Assert.True(menu.ConfirmationDialogue.activeSelf);
		// Cancelling returns to the main menu, and the confirm typed right after it must not end
		// the game, because no question is pending.
		Player.Type("MoM_InGameMenuManager.ConfirmationCancel");
		Assert.True(menu.MainMenu.activeSelf);
		Player.Type("MoM_InGameMenuManager.ConfirmationConfirm");
		Assert.NotNull(Play.Find<GameController>());
		Player.Type("MoM_InGameMenuManager.GameOverClicked");
		// Only a confirm that follows GameOverClicked abandons the game. It deletes the save and
		// does not send EndScenario, unlike a story ending.
		Player.Type("MoM_InGameMenuManager.ConfirmationConfirm");
		Assert.Null(Play.Find<GameController>());
		Assert.NotNull(Play.Find<TransitionController>());
		Assert.False(File.Exists(GameData.GameDataPath));
		Assert.DoesNotContain(Host.AnalyticsEvents, e => e.Item1 == "EndScenario");
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void StartingItemsAreRevealedOneByOneInTypeAndNameOrderThenTheClueTokensAndContinue()
	{
		Fresh.Engine();
		Player.Boot();
		Player.Type("TransitionController.TransitionToSetup");
		Player.Type("SetupViewController.ContinueFromScenario");
		foreach (InvestigatorSelectionSlot slot in Play.All<InvestigatorSelectionSlot>().Where(s => s.Model != null).Take(2))
		{
			UICamera.HostClick(slot.MyButton.gameObject);
		}
		Play.Find<SetupViewController>().ContinueFromInvestigator();
		SetupStartingItems panel = Play.Find<SetupStartingItems>();
		// The panel fills its private card list asynchronously, so the test waits until the list
		// exists before reading it.
		Host.RunUntil(() => SceneKit.Get(panel, "_startingItems") != null);
		StartingItem[] cards = ((System.Collections.Generic.List<StartingItem>)SceneKit.Get(panel, "_startingItems")).ToArray();
		ItemModel[] dealt = GameData.Scenario.GeneratedStartingItems.ToArray();
		// Cards are ordered by item type and then by localized name with current-culture
		// comparison, and each card title shows the item's name key.
		Assert.Equal(dealt.OrderBy(i => i.Type).ThenBy(i => Localization.Get(i.Name.Key), System.StringComparer.CurrentCulture).Select(i => i.Name.Key), cards.Select(c => c.LabelTitle.text));
		Assert.True(cards.Length >= 3);
		Assert.All(cards, c => Assert.Equal(0f, c.ItemImage.alpha));

		// Cards fade in one at a time: while card 0 reaches full alpha card 1 stays hidden, and so
		// on, and Continue stays disabled until every card is shown.
		Host.RunUntil(() => cards[0].ItemImage.alpha == 1f);
		Assert.Equal(0f, cards[1].ItemImage.alpha);
		Host.RunUntil(() => cards[1].ItemImage.alpha == 1f);
		Assert.Equal(0f, cards[2].ItemImage.alpha);
		Assert.False(panel.ContinueButton.isEnabled);
		Player.Settle();
		Assert.All(cards, c => Assert.Equal(1f, c.ItemImage.alpha));
		Assert.True(panel.ContinueButton.isEnabled);
		// Once every card is shown, the panel lists the scenario's starting clue tokens.
		Assert.Equal("Starting clue tokens: " + GameData.Scenario.StartingClueTokens, panel.StartingClueTokens.text);
		Assert.Empty(Host.Exceptions);
	}
}
