/*
 * Runs the Mythos phase and the message, condition and wait actions through FSMs in a game started
 * from the title. Fsm writes a template asset from JSON built by State and Ev, with single quotes
 * turned into double quotes, and attaches it. S and Story build states in code instead. Shown and
 * Log read the visible message text and the current round's log. The pick tests set round, threat
 * and aggression, then call GetRandomMythos directly, so their results follow the scenario decks
 * in the database.
 */
using System;
using System.IO;
using System.Linq;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using FENVIBEX.MoM.Actions;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

// Mythos events, messages and the condition and wait actions, run by FSMs inside a game begun from the title.
public class MythosAndMessageTests
{
	// An FSM from a template asset (written under the output's Resources/Tests) on an object of the running game.
	static PlayMakerFSM Fsm(string name, string states, GameObject go = null, string variables = "{}")
	{
		string folder = Path.Combine(AppContext.BaseDirectory, "Resources", "Tests");
		Directory.CreateDirectory(folder);
		// Only the states text has its quotes replaced here. Callers pass variables JSON already
		// using double quotes, which is why they call Replace themselves.
		File.WriteAllText(Path.Combine(folder, name + ".asset"), "{ \"fsm\": { \"name\": \"" + name + "\", \"variables\": " + variables + ", \"states\": [ " + states.Replace('\'', '"') + " ] } }");
		PlayMakerFSM fsm = (go ?? new GameObject(name)).AddComponent<PlayMakerFSM>();
		fsm.SetFsmTemplate(Resources.Load<FsmTemplate>("Tests/" + name));
		Player.Settle();
		return fsm;
	}

	// One state: its actions (JSON) and its transitions "EVENT>State,…".
	static string State(string name, string actions = "", string transitions = "")
	{
		// Worked example: "A>X,B>Y" gives two transition objects, one per pair. An empty string
		// splits into nothing, so the state has no transitions. A pair without '>' throws on the
		// second index.
		string t = string.Join(",", transitions.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(p => "{ 'fsmEvent': { 'name': '" + p.Split('>')[0] + "' }, 'toState': '" + p.Split('>')[1] + "' }"));
		// Every state ends with a comma, so states can be joined with + into one array.
		return "{ 'name': '" + name + "', 'actions': [ " + actions + " ], 'transitions': [ " + t + " ] },";
	}

	static string Shown(MoM_MessagePopup popup)
	{
		// The popup must be active, so a hidden popup fails the assertion instead of returning old
		// text.
		Assert.True(popup.gameObject.activeInHierarchy);
		return popup.LabelMessage.GetComponent<UILabel>().text;
	}

	static string[] Log()
	{
		// Only the current round's messages are read.
		return MasterMessageCache.GetMessages(GameData.Round).Select(m => m.Message).ToArray();
	}

	[Fact]
	public void TheMythosPhaseRunsAnEventPickedFromTheScenarioDeckAndEndsWithIt()
	{
		Fresh.Engine();
		Play.NewGame(1);
		Play.EndPhase();
		// Saving is allowed in the Investigator phase. It must be refused while the Mythos message
		// is showing.
		Assert.True(GameController.CanSave);
		Play.EndPhase();

		Assert.Equal(GamePhase.Mythos, GameController.CurrentPhase);
		string text = Shown(Play.Popup());
		Assert.Contains(" hears whispers behind the walls.", text);
		// The text must begin with the localized name of one of the game's investigators.
		Assert.Contains(MoM_InvestigatorManager.Investigators, i => text.StartsWith(Localization.Get(i.Name.Key)));
		Assert.False(GameController.CanSave);
		// The analytics event must name the drawn mythos event.
		Assert.Contains(Host.AnalyticsEvents, e => e.Item1 == "MythosEvent" && (string)e.Item2["Name"] == "ME_Whispers");

		Play.Click(Play.Popup().ButtonContinue);
		Assert.False(MoM_Globals.IsShowingMessage);
		// After the popup is answered, the message appears in the log and the event's object is
		// gone. The next phase end moves to round 2.
		Assert.Contains(text, Log());
		Assert.Null(GameObject.Find("ME_Whispers"));
		Play.EndPhase();
		Assert.Equal(GamePhase.Investigator, GameController.CurrentPhase);
		Assert.Equal(2, GameData.Round);
		Assert.Empty(Host.Exceptions);
	}

	static MythosEventModel Pick(string scenarioKey, int round, int threat, int aggression)
	{
		// Round, threat and aggression are set before the scenario, and only then is the deck
		// drawn.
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
		Play.NewGame(1);
		MoM_MythosManager.SetScenario(MoMDBManager.DB.GetScenarioByName("SCENARIO_LIGHTHOUSE"));
		MythosEventDeckManager deck = MoM_MythosManager.Instance.GetComponents<MythosEventDeckManager>().Last();
		// The Lighthouse's draw pile holds exactly these three events, compared by sorted name.
		Assert.Equal(new[] { "ME_DarkRitual", "ME_SaltWind", "ME_Whispers" }, deck._mythosEventDeck.GetDrawCards().Select(m => m.Name).OrderBy(n => n));

		// Starting from round 2, threat 3 and aggression 3, the following lines change one input
		// each. Aggression 4 keeps ME_DarkRitual. Aggression 5, round 1 or threat 2 each make the
		// pick ME_Whispers.
		Assert.Equal("ME_DarkRitual", Pick("SCENARIO_MANOR", 2, 3, 3).Name);
		Assert.Equal("ME_DarkRitual", Pick("SCENARIO_MANOR", 2, 3, 4).Name);
		Assert.Equal("ME_Whispers", Pick("SCENARIO_MANOR", 2, 3, 5).Name);
		Assert.Equal("ME_Whispers", Pick("SCENARIO_MANOR", 1, 3, 3).Name);
		Assert.Equal("ME_Whispers", Pick("SCENARIO_MANOR", 2, 2, 3).Name);
		Assert.Empty(Host.Exceptions);
	}


	static MoM_MythosEvent StoryEvent(string name, int priority, bool blocks, string states)
	{
		MoM_MythosEvent e = new GameObject(name).AddComponent<MoM_MythosEvent>();
		e.Priority = priority;
		e.BlocksMythosEvents = blocks;
		// The private _fsm field is set to an FSM built on the event's own object.
		SceneKit.Set(e, "_fsm", Fsm(name, states, e.gameObject));
		return e;
	}

	static string Shows(string key)
	{
		// The event idles until BEGIN_MYTHOS, shows the given key, and on NEXT finishes itself as
		// a mythos event.
		return State("Idle", "", "BEGIN_MYTHOS>Show") + State("Show", "{ '$type': 'FENVIBEX.MoM.Actions.DisplayMessage', 'Message': { 'Key': '" + key + "' } }", "NEXT>End")
			+ State("End", "{ '$type': 'FENVIBEX.MoM.Actions.FinishMythosEvent' }");
	}

	[Fact]
	public void StoryEventsRunByPriorityAndABlockingOneKeepsOutTheRandomEvent()
	{
		Fresh.Engine();
		Play.NewGame(1);
		Play.EndPhase();
		MoM_MythosEvent low = StoryEvent("Low", 1, true, Shows("MNR_SEARCH_DESK"));
		// High queues itself with AddThisMythosEvent, then returns to Idle to wait for
		// BEGIN_MYTHOS.
		StoryEvent("High", 5, false, State("Queue", "{ '$type': 'FENVIBEX.MoM.Actions.AddThisMythosEvent' }", "FINISHED>Idle") + Shows("MNR_INTRO"));
		PlayMakerFSM story = Fsm("Story", State("Queue", "{ '$type': 'FENVIBEX.MoM.Actions.AddStoryEvent', 'StoryEventObject': { 'useVariable': true, 'name': 'Event' } }"), null,
			"{ 'gameObjectVariables': [ { 'name': 'Event' } ] }".Replace('\'', '"'));
		// The Event variable is filled after the story FSM has started. Stopping and starting it
		// runs Queue again with the variable set, which queues Low so that two events wait.
		story.FsmVariables.FindFsmGameObject("Event").Value = low.gameObject;
		story.Fsm.Stop();
		story.Fsm.Start();
		Assert.Equal(2, MoM_MythosManager.Count);

		Play.EndPhase();
		// High, with priority 5, shows MNR_INTRO first, then Low shows its desk message. Low
		// blocks, so no random mythos event is drawn and no MythosEvent analytics entry is sent.
		Assert.StartsWith("The front door stands open.", Shown(Play.Popup()));
		Play.Click(Play.Popup().ButtonContinue);
		Assert.StartsWith("The desk drawers are full", Shown(Play.Popup()));
		Play.Click(Play.Popup().ButtonContinue);
		Assert.False(MoM_Globals.IsShowingMessage);
		Assert.DoesNotContain(Host.AnalyticsEvents, e => e.Item1 == "MythosEvent");
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnEventStuckInADeadEndIsAnErrorThatHoldsTheMythosPhaseOnceThenIsSkipped()
	{
		Fresh.Engine();
		Play.NewGame(1);
		Play.EndPhase();
		// WaitForFlag here watches the constant false, so GO never fires and the event stays in
		// Stuck.
		MoM_MythosEvent stuck = StoryEvent("Stuck", 9, true, State("Idle", "", "BEGIN_MYTHOS>Stuck")
			+ State("Stuck", "{ '$type': 'FENVIBEX.Common.Actions.WaitForFlag', 'boolVariable': { 'value': false }, 'EventToFire': { 'name': 'GO' } }"));
		MoM_MythosManager.AddEvent(stuck);
		Play.EndPhase();
		Assert.Equal("Stuck", stuck.GetComponent<PlayMakerFSM>().ActiveStateName);

		// The next phase end marks the stuck event as an error and keeps the Mythos phase. The one
		// after that skips the event and reaches the Investigator phase.
		Play.EndPhase();
		Assert.True(stuck.ErrorOccurred);
		Assert.Equal(GamePhase.Mythos, GameController.CurrentPhase);
		Play.EndPhase();
		Assert.Equal(GamePhase.Investigator, GameController.CurrentPhase);
		Assert.Empty(Host.Exceptions);
	}

	static string Ev(string name)
	{
		// Ev gives the JSON for an event object with only its name.
		return "{ 'name': '" + name + "' }";
	}

	[Fact]
	public void MessagesAnswerWithConfirmAChoiceWhoseFlagIsSetAndAChallengeSum()
	{
		Fresh.Engine();
		Play.NewGame(1);
		// Confirm leads to Choice. The first choice has its flag false and the second true. The
		// challenge reads Sum from a variable and fires LOW, MID or HIGH for 2, 5 or 9.
		PlayMakerFSM fsm = Fsm("Messages",
			State("Confirm", "{ '$type': 'FENVIBEX.MoM.Actions.DisplayMessageCancelConfirm', 'Message': { 'Key': 'MNR_INTRO' } }", "CONFIRM>Choice,CANCEL>Cancelled")
			+ State("Choice", "{ '$type': 'FENVIBEX.MoM.Actions.DisplayMessageMultipleChoiceWithFlags', 'Message': { 'Key': 'MNR_SEARCH_DESK' }, 'Choices': [ "
				+ "{ 'Localization': { 'Key': 'UI_NEXT' }, 'Event': " + Ev("A") + ", 'Flag': { 'value': false } }, { 'Localization': { 'Key': 'UI_CONFIRM' }, 'Event': " + Ev("B") + ", 'Flag': { 'value': true } } ], "
				+ "'CancelChoice': { 'Localization': { 'Key': 'UI_CANCEL' }, 'Event': " + Ev("C") + " } }", "A>Cancelled,B>Challenge,C>Cancelled")
			+ State("Challenge", "{ '$type': 'FENVIBEX.MoM.Actions.DisplayMessageChallenge', 'Message': { 'Key': 'MNR_OBJECTIVE' }, 'Sum': { 'useVariable': true, 'name': 'Sum' }, 'ResultPairs': [ "
				+ "{ 'Sum': 2, 'Event': " + Ev("LOW") + " }, { 'Sum': 5, 'Event': " + Ev("MID") + " }, { 'Sum': 9, 'Event': " + Ev("HIGH") + " } ] }", "LOW>Low,MID>Mid,HIGH>High")
			+ State("Cancelled") + State("Low") + State("Mid") + State("High"), null, "{ 'intVariables': [ { 'name': 'Sum', 'value': 0 } ] }".Replace('\'', '"'));
		int logged = Log().Length;
		MoM_MessagePopup popup = Play.Popup();
		Assert.StartsWith("The front door stands open.", Shown(popup));
		Assert.False(GameController.CanSave);
		Play.Click(popup.ButtonConfirm);

		Assert.StartsWith("The desk drawers", Shown(popup));
		GameViewButton[] choices = popup.ChoiceTable.GetComponentsInChildren<GameViewButton>().Where(b => b.gameObject.activeInHierarchy).ToArray();
		// Only the choice whose flag is true is shown, so the single visible button is UI_CONFIRM,
		// which fires B.
		Assert.Single(choices);
		Play.Click(choices[0]);

		Assert.Equal("Challenge", fsm.ActiveStateName);
		// Worked example: a decrease at 0 keeps the sum at 0, four increases bring it to 4, and
		// one decrease leaves 3.
		Play.Click(popup.ButtonDecrease);
		for (int i = 0; i < 4; i++)
		{
			Play.Click(popup.ButtonIncrease);
		}
		Play.Click(popup.ButtonDecrease);
		Assert.Equal(3, fsm.FsmVariables.GetFsmInt("Sum").Value);
		Play.Click(popup.ButtonSubmit);
		// A sum of 3 reaches the first pair at or over it, which is 5, so MID moves the FSM to
		// Mid.
		Assert.Equal("Mid", fsm.ActiveStateName);
		Assert.False(MoM_Globals.IsShowingMessage);
		// Both the confirm button and the chosen UI_CONFIRM entry log "Confirm", and the challenge
		// logs the submitted sum.
		Assert.Equal(new[] { "Confirm", "Confirm", "3" }, Log().Skip(logged).Where(m => m == "Confirm" || m == "3"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ChallengePairsFireTheFirstAtOrOverTheSumElseTheLast()
	{
		var pairs = new[] { 2, 5, 9 }.Select(n => new FENVIBEX.MoM.Actions.DisplayMessageChallenge.ChallengeResultPairs { Sum = n, Event = new HutongGames.PlayMaker.FsmEvent("E" + n) }).ToArray();
		// Worked example: 0 gets E2 from the first pair at or over it, and 5 gets E5 because an
		// equal sum counts. 99 is over every pair, so the last one, E9, fires.
		Assert.Equal("E2", FENVIBEX.MoM.Actions.DisplayMessageChallenge.GetResultEvent(pairs, 0).Name);
		Assert.Equal("E5", FENVIBEX.MoM.Actions.DisplayMessageChallenge.GetResultEvent(pairs, 5).Name);
		Assert.Equal("E9", FENVIBEX.MoM.Actions.DisplayMessageChallenge.GetResultEvent(pairs, 99).Name);
	}

	[Fact]
	public void AMenuMessageShowsInTheOpenedItemMenuLockedUntilAnswered()
	{
		Fresh.Engine();
		Play.NewGame(1);
		// Open shows the item menu. Ask shows a locking two-button message, and either answer
		// leads to Close, which hides the message view and then the menu.
		PlayMakerFSM fsm = Fsm("Menu",
			State("Open", "{ '$type': 'FENVIBEX.MoM.Actions.SetMenuVisibility', 'IsVisible': { 'value': true }, 'Menu': 'Item' }", "FINISHED>Ask")
			+ State("Ask", "{ '$type': 'FENVIBEX.MoM.Actions.ShowMenuMessageBinary', 'Menu': 'Item', 'LockMenu': true, 'Message': { 'Key': 'MNR_SEARCH_DESK' }, 'EventA': " + Ev("A") + ", 'EventB': " + Ev("B") + " }", "A>Close,B>Close")
			+ State("Close", "{ '$type': 'FENVIBEX.MoM.Actions.SetMenuMessageViewVisibility', 'IsVisible': { 'value': false }, 'Menu': 'Item' }, { '$type': 'FENVIBEX.MoM.Actions.SetMenuVisibility', 'IsVisible': { 'value': false }, 'Menu': 'Item' }"));
		MoM_MenuMessageView view = (MoM_MenuMessageView)SceneKit.Get(MenuViewManager<MoM_NodeItem>.Instance, "_messageView");
		Assert.True(MenuViewManager<MoM_NodeItem>.IsVisible);
		Assert.True(MoM_MenuViewManager<MoM_NodeItem>.IsLocked);
		Assert.StartsWith("The desk drawers", Shown(view));

		// Confirming unlocks the menu, hides the message view and the menu, and logs "Confirm".
		Play.Click(view.ButtonConfirm);
		Assert.False(MoM_MenuViewManager<MoM_NodeItem>.IsLocked);
		Assert.False(view.gameObject.activeSelf);
		Assert.False(MenuViewManager<MoM_NodeItem>.IsVisible);
		Assert.Equal("Confirm", Log().Last());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ConditionActionsSendTheEventTheirConditionChooses()
	{
		Fresh.Engine();
		Play.NewGame(1);
		// With N = 3 the chain runs as follows. New passes because 3 > 2, and TestInt fails
		// because 3 <= 2 is false. Counter picks the 5 entry, MID. Old passes on round 1, Variable
		// passes on N == 3, and Older fails on PlayerCount < 2. Any unexpected branch lands in
		// Wrong.
		PlayMakerFSM fsm = Fsm("Conditions",
			State("New", "{ '$type': 'FENVIBEX.MoM.Actions.CheckConditionNew', 'LeftSide': { 'useVariable': true, 'name': 'N' }, 'Operator': 'GreaterThan', 'RightSide': { 'value': 2 }, 'TrueEvent': " + Ev("T") + ", 'FalseEvent': " + Ev("F") + " }", "T>TestInt,F>Wrong")
			+ State("TestInt", "{ '$type': 'FENVIBEX.Common.Actions.TestInt', 'LeftSide': { 'useVariable': true, 'name': 'N' }, 'Operator': 'LesserThanOrEqualTo', 'RightSide': { 'value': 2 }, 'TrueEvent': " + Ev("T") + ", 'FalseEvent': " + Ev("F") + " }", "T>Wrong,F>Counter")
			+ State("Counter", "{ '$type': 'FENVIBEX.MoM.Actions.CheckCounter', 'variable': { 'useVariable': true, 'name': 'N' }, 'values': [ { 'input': { 'value': 1 }, 'outEvent': " + Ev("LOW") + " }, { 'input': { 'value': 5 }, 'outEvent': " + Ev("MID") + " }, { 'input': { 'value': 9 }, 'outEvent': " + Ev("HIGH") + " } ] }", "LOW>Wrong,MID>Old,HIGH>Wrong")
			+ State("Old", "{ '$type': 'FENVIBEX.MoM.Actions.CheckCondition', 'target': 'Round', 'conditionOperator': 'EqualTo', 'variable': { 'value': 1 }, 'trueEvent': " + Ev("T") + ", 'falseEvent': " + Ev("F") + " }", "T>Variable,F>Wrong")
			+ State("Variable", "{ '$type': 'HutongGames.PlayMaker.Actions.CheckVariableCondition', 'variable': { 'useVariable': true, 'name': 'N' }, 'conditionOperator': 'EqualTo', 'value': { 'value': 3 }, 'trueEvent': " + Ev("T") + ", 'falseEvent': " + Ev("F") + " }", "T>Older,F>Wrong")
			+ State("Older", "{ '$type': 'HutongGames.PlayMaker.Actions.CheckCondition', 'target': 'PlayerCount', 'conditionOperator': 'LesserThan', 'variable': { 'value': 2 }, 'trueEvent': " + Ev("T") + ", 'falseEvent': " + Ev("F") + " }", "T>Wrong,F>Store")
			+ State("Store", "{ '$type': 'FENVIBEX.Common.Actions.StoreKey', 'Key': { 'Key': 'MNR_INTRO' }, 'StoreResult': { 'useVariable': true, 'name': 'S' } }, { '$type': 'HutongGames.PlayMaker.Actions.SetParent', 'gameObject': { }, 'parent': { 'useVariable': true, 'name': 'P' } }", "FINISHED>Done")
			+ State("Done") + State("Wrong"), Child(),
			"{ 'intVariables': [ { 'name': 'N', 'value': 3 } ], 'stringVariables': [ { 'name': 'S', 'value': '' } ], 'gameObjectVariables': [ { 'name': 'P' } ] }".Replace('\'', '"'));
		Assert.Equal("Done", fsm.ActiveStateName);
		// StoreKey stores the key itself, not its localized text.
		Assert.Equal("MNR_INTRO", fsm.FsmVariables.FindFsmString("S").Value);
		// SetParent with no game object given and an empty P must leave the owner with no parent.
		Assert.Null(fsm.transform.parent);
		Assert.Empty(Host.Exceptions);
	}

	static GameObject Child()
	{
		// The owner starts under a holder, so clearing its parent is an observable change.
		GameObject go = new GameObject("Owner");
		go.transform.SetParent(new GameObject("Holder").transform);
		return go;
	}

	[Fact]
	public void WaitActionsSendTheirEventOnceWhenTheGameReachesTheirCondition()
	{
		Fresh.Engine();
		Play.NewGame(1);
		Play.EndPhase();
		// Other waits for GO. WaitForFSM later waits for it to reach End.
		PlayMakerFSM other = Fsm("Other", State("Wait", "", "GO>End") + State("End"));
		// The wait chain is Counter when N > 4, then Round after a delay of D rounds, then Threat
		// when unspent threat is at least 2. Now has a delay of 0, New waits for N == 7, Flag
		// waits for B, and Fsm waits on O. Done only records whether any GO arrives late.
		PlayMakerFSM fsm = Fsm("Waits",
			State("Counter", "{ '$type': 'FENVIBEX.MoM.Actions.WaitForCounter', 'variable': { 'useVariable': true, 'name': 'N' }, 'conditionOperator': 'GreaterThan', 'value': { 'value': 4 }, 'continueEvent': " + Ev("GO") + " }", "GO>Round")
			+ State("Round", "{ '$type': 'FENVIBEX.MoM.Actions.WaitForRoundDelay', 'Delay': { 'useVariable': true, 'name': 'D' }, 'continueEvent': " + Ev("GO") + " }", "GO>Threat")
			+ State("Threat", "{ '$type': 'FENVIBEX.MoM.Actions.WaitFor', 'target': 'UnspentThreat', 'conditionOperator': 'GreaterThanOrEqualTo', 'value': { 'value': 2 }, 'continueEvent': " + Ev("GO") + " }", "GO>Now")
			+ State("Now", "{ '$type': 'HutongGames.PlayMaker.Actions.WaitForRoundDelay', 'Delay': { 'value': 0 }, 'continueEvent': " + Ev("GO") + " }", "GO>New")
			+ State("New", "{ '$type': 'FENVIBEX.MoM.Actions.WaitForNew', 'LeftSide': { 'useVariable': true, 'name': 'N' }, 'Operator': 'EqualTo', 'RightSide': { 'value': 7 }, 'ContinueEvent': " + Ev("GO") + " }", "GO>Flag")
			+ State("Flag", "{ '$type': 'FENVIBEX.Common.Actions.WaitForFlag', 'boolVariable': { 'useVariable': true, 'name': 'B' }, 'EventToFire': " + Ev("GO") + " }", "GO>Fsm")
			+ State("Fsm", "{ '$type': 'FENVIBEX.Common.Actions.WaitForFSM', 'FsmToYieldOn': { 'useVariable': true, 'name': 'O' } }", "FINISHED>Done")
			+ State("Done", "", "GO>Again") + State("Again"), null,
			"{ 'intVariables': [ { 'name': 'N', 'value': 0 }, { 'name': 'D', 'value': 1 } ], 'boolVariables': [ { 'name': 'B', 'value': false } ], 'gameObjectVariables': [ { 'name': 'O' } ] }".Replace('\'', '"'));
		// O is filled after the FSM has started, while it still waits in Counter with N = 0.
		fsm.FsmVariables.FindFsmGameObject("O").Value = other.gameObject;
		Assert.Equal("Counter", fsm.ActiveStateName);
		// N = 5 meets > 4, so the FSM moves to Round.
		fsm.FsmVariables.GetFsmInt("N").Value = 5;
		Player.Settle();
		Assert.Equal("Round", fsm.ActiveStateName);
		// After the Mythos phase and its popup, the FSM still waits in Round. The following phase
		// end starts a new round and releases it.
		Play.EndPhase();
		Play.Click(Play.Popup().ButtonContinue);
		Assert.Equal("Round", fsm.ActiveStateName);
		Play.EndPhase();
		// The delay variable D must still read 1, so waiting does not count it down.
		Assert.Equal("Threat", fsm.ActiveStateName);
		Assert.Equal(1, fsm.FsmVariables.GetFsmInt("D").Value);
		// Adding 2 threat meets Threat's condition. Now's zero delay fires at once, so the FSM is
		// already in New.
		GameData.AddThreat(2);
		Assert.Equal("New", fsm.ActiveStateName);
		fsm.FsmVariables.GetFsmInt("N").Value = 7;
		Player.Settle();
		Assert.Equal("Flag", fsm.ActiveStateName);
		fsm.FsmVariables.GetFsmBool("B").Value = true;
		Player.Settle();
		Assert.Equal("Fsm", fsm.ActiveStateName);
		// Other reaching End lets WaitForFSM finish and move to Done.
		other.SendEvent("GO");
		Player.Settle();
		Assert.Equal("Done", fsm.ActiveStateName);

		// A full further round with added threat must not send GO to Done, so each wait fires only
		// once.
		GameData.AddThreat(1);
		Play.EndPhase();
		Play.Click(Play.Popup().ButtonContinue);
		Play.EndPhase();
		Assert.Equal("Done", fsm.ActiveStateName);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void WaitActionsLeftByAnotherEventSendNothingLater()
	{
		Fresh.Engine();
		Play.NewGame(1);
		Play.EndPhase();
		PlayMakerFSM fsm = Fsm("Left",
			State("Threat", "{ '$type': 'FENVIBEX.MoM.Actions.WaitFor', 'target': 'UnspentThreat', 'conditionOperator': 'GreaterThanOrEqualTo', 'value': { 'value': 2 }, 'continueEvent': " + Ev("GO") + " }", "GO>Wrong,SKIP>OldThreat")
			+ State("OldThreat", "{ '$type': 'HutongGames.PlayMaker.Actions.WaitFor', 'target': 'UnspentThreat', 'conditionOperator': 'GreaterThanOrEqualTo', 'value': { 'value': 2 }, 'continueEvent': " + Ev("GO") + " }", "GO>Wrong,SKIP>Round")
			+ State("Round", "{ '$type': 'FENVIBEX.MoM.Actions.WaitForRoundDelay', 'Delay': { 'value': 1 }, 'continueEvent': " + Ev("GO") + " }", "GO>Wrong,SKIP>OldRound")
			+ State("OldRound", "{ '$type': 'HutongGames.PlayMaker.Actions.WaitForRoundDelay', 'Delay': { 'value': 1 }, 'continueEvent': " + Ev("GO") + " }", "GO>Wrong,SKIP>Done")
			+ State("Done", "", "GO>Wrong") + State("Wrong"));
		// Four SKIPs walk the FSM from Threat to Done before any condition is met.
		for (int i = 0; i < 4; i++)
		{
			fsm.SendEvent("SKIP");
		}
		// Threat and a round then pass. The abandoned waits must send no GO that would reach
		// Wrong.
		GameData.AddThreat(2);
		Play.EndPhase();
		Play.Click(Play.Popup().ButtonContinue);
		Play.EndPhase();
		Assert.Equal("Done", fsm.ActiveStateName);
		Assert.Empty(Host.Exceptions);
	}

	// A state the scene authored (GameMap.Fsm / PlaceNode): its event to the next state and its actions.
	static FsmState S(string name, string onEvent = null, string to = null, params FsmStateAction[] actions)
	{
		// Same construction as the map tests' State.
		return new FsmState { name = name, actions = actions, transitions = onEvent == null ? new FsmTransition[0] : new[] { new FsmTransition { fsmEvent = new FsmEvent(onEvent), toState = to } } };
	}

	static PlayMakerFSM Story(params FsmState[] states)
	{
		PlayMakerFSM fsm = GameMap.Fsm(new GameObject("Story"), states);
		Player.Settle();
		return fsm;
	}

	[Fact]
	public void ARevealMessageRevealsAndHighlightsItsNodeUntilTheMessageIsRead()
	{
		Fresh.Engine();
		Play.NewGame(1);
		MoM_NodeFeature desk = GameMap.PlaceNode<MoM_NodeFeature>("Desk", GameMap.Tile("TILE_GRAND_HALL"), Vector3.zero);
		Player.Settle();
		// The desk's sorting order is recorded before the message.
		int order = desk.SortingOrder;
		PlayMakerFSM fsm = Story(S("Show", "NEXT", "Done", new DisplayMessageAndReveal { MessageSource = desk.gameObject, Message = new MoM_LocalizationPacket { Key = "MNR_SEARCH_DESK" } }), S("Done"));
		Assert.True(desk.HasBeenRevealed && desk.IsVisible);
		GameViewHighlight highlight = ((HighlightPool)HighlightPool.Instance).GetComponentInChildren<GameViewHighlight>();
		Assert.Equal(desk.transform.position, highlight.transform.position);
		// While its message shows, the desk is revealed, a highlight sits on it and its sorting
		// order is raised by 2.
		Assert.Equal(order + 2, desk.SortingOrder);
		Assert.StartsWith("The desk drawers", Shown(Play.Popup()));

		Play.Click(Play.Popup().ButtonContinue);
		Assert.Equal("Done", fsm.ActiveStateName);
		// Answering hides the highlight, restores the sorting order and logs the message.
		Assert.False(highlight.gameObject.activeSelf);
		Assert.Equal(order, desk.SortingOrder);
		Assert.StartsWith("The desk drawers", Log().Last());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void MenuMessagesChoicesAndChallengesShowInTheMonsterAndItemMenusLockedUntilAnswered()
	{
		Fresh.Engine();
		Play.NewGame(1);
		MoM_MenuMessageView monsters = (MoM_MenuMessageView)SceneKit.Get(MenuViewManager<MoM_NodeMonster>.Instance, "_messageView");
		MoM_MenuMessageView items = (MoM_MenuMessageView)SceneKit.Get(MenuViewManager<MoM_NodeItem>.Instance, "_messageView");
		int logged = Log().Length;
		// Note locks the monster menu. Continue leads to Choose in the item menu, where the second
		// choice fires B. Count, back in the monster menu, starts its sum at 0.
		PlayMakerFSM fsm = Story(S("Note", "NEXT", "Choose", new ShowMenuMessage { Menu = MenuType.Monster, LockMenu = true, Message = new MoM_LocalizationPacket { Key = "MNR_INTRO" } }),
			S("Choose", "B", "Count", new ShowMenuMessageMultipleChoice { Menu = MenuType.Item, LockMenu = true, Message = new MoM_LocalizationPacket { Key = "MNR_SEARCH_DESK" },
				Choices = new[] { new MessageChoiceItem { Localization = new LocalizationPacket("UI_NEXT"), Event = new FsmEvent("A") }, new MessageChoiceItem { Localization = new LocalizationPacket("UI_CONFIRM"), Event = new FsmEvent("B") } } }),
			S("Count", "HIGH", "Done", new ShowMenuMessageChallenge { Menu = MenuType.Monster, LockMenu = true, Message = new MoM_LocalizationPacket { Key = "MNR_OBJECTIVE" }, Sum = 0,
				ResultPairs = new[] { new DisplayMessageChallenge.ChallengeResultPairs { Sum = 1, Event = new FsmEvent("LOW") }, new DisplayMessageChallenge.ChallengeResultPairs { Sum = 9, Event = new FsmEvent("HIGH") } } }),
			S("Done"));
		Assert.True(MoM_MenuViewManager<MoM_NodeMonster>.IsLocked && MenuViewManager<MoM_NodeMonster>.IsVisible);
		Assert.StartsWith("The front door stands open.", Shown(monsters));
		Play.Click(monsters.ButtonContinue);

		Assert.False(MoM_MenuViewManager<MoM_NodeMonster>.IsLocked);
		Assert.True(MoM_MenuViewManager<MoM_NodeItem>.IsLocked && MenuViewManager<MoM_NodeItem>.IsVisible);
		Assert.StartsWith("The desk drawers", Shown(items));
		Play.Click(items.ChoiceTable.GetComponentsInChildren<GameViewButton>().Where(b => b.gameObject.activeInHierarchy).ElementAt(1));

		Assert.False(MoM_MenuViewManager<MoM_NodeItem>.IsLocked);
		Assert.True(MoM_MenuViewManager<MoM_NodeMonster>.IsLocked);
		Shown(monsters);
		// Worked example: two increases give a sum of 2. The first pair at or over it is 9, so
		// HIGH leads to Done.
		Play.Click(monsters.ButtonIncrease);
		Play.Click(monsters.ButtonIncrease);
		Play.Click(monsters.ButtonSubmit);
		Assert.Equal("Done", fsm.ActiveStateName);
		Assert.False(MoM_MenuViewManager<MoM_NodeMonster>.IsLocked);
		Assert.False(monsters.gameObject.activeSelf);
		// The note, the choice, its answer and the sum are the four log entries. The chosen
		// UI_CONFIRM answer is second to last.
		Assert.Equal(4, Log().Length - logged);
		Assert.Equal("Confirm", Log()[^2]);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AMessageNamesARandomTileRoomAndTheRandomItemAndMonsterItSpawns()
	{
		Fresh.Engine();
		Play.NewGame(1);
		// The packet's first insert takes the filter from the constructor and the second is set
		// separately. The result is shown as "first / second".
		MoM_LocalizationPacket places = new MoM_LocalizationPacket("UI_PAGE_INDICATOR", LocalizationFilterType.RandomTile);
		places.Inserts[1].Filter = LocalizationFilterType.RandomRoom;
		MoM_LocalizationPacket spawns = new MoM_LocalizationPacket("UI_PAGE_INDICATOR", LocalizationFilterType.RandomItem);
		spawns.Inserts[1].Filter = LocalizationFilterType.RandomMonster;
		MoM_MapTile hall = GameMap.Tile("TILE_GRAND_HALL");
		hall.Reveal(true, false);
		RoomModel kitchen = Resources.Load<RoomModel>("Database/Rooms/ROOM_KITCHEN");
		// With only the hall revealed and the kitchen lit, the random tile and room can only be
		// those two.
		Story(S("Flare", "FINISHED", "Places", new SetRoomFlare { Room = kitchen }), S("Places", "NEXT", "Spawns", new DisplayMessage { Message = places }), S("Spawns", null, null, new DisplayMessage { Message = spawns }));
		Assert.Equal(Localization.Get(hall.Model.Name.Key) + " / " + Localization.Get(kitchen.Name.Key), Shown(Play.Popup()));
		Play.Click(Play.Popup().ButtonContinue);

		// The second message spawns a random item and monster. Its two halves must name the newest
		// item and the most recent monster.
		string[] shown = Shown(Play.Popup()).Split(" / ");
		Assert.Equal(shown[0], Localization.Get(Manager<MoM_NodeItem>.FindItems(i => true).Last().ItemName.Key));
		Assert.Equal(shown[1], Localization.Get(MoM_MonsterManager.MostRecentMonster.MonsterName.Key));
		Assert.Empty(Host.Exceptions);
	}

	// The Manor's deck and the Lighthouse's coastal type added, less Whispers, at round 1 (so the threat event waits): requirements choose between the passive ones.
	static string PickPassive()
	{
		MoM_MythosManager.SetScenario(MoMDBManager.DB.GetScenarioByName("SCENARIO_MANOR"));
		MoM_MythosManager.AddMythosEventTypes(MoMDBManager.DB.GetScenarioByName("SCENARIO_LIGHTHOUSE").MythosEventTypes.Last());
		MythosEventDeckManager deck = MoM_MythosManager.Instance.GetComponents<MythosEventDeckManager>().Last();
		// Whispers moves to the discard pile, so the pick must come from the remaining draw cards.
		deck._mythosEventDeck.MoveCardFromDrawToDiscard(deck._mythosEventDeck.GetDrawCards().First(m => m.Name == "ME_Whispers"), 0);
		return MoM_MythosManager.GetRandomMythos().Name;
	}

	[Fact]
	public void ThePickWantsOwnedProductsARoomAlreadyLitAndAMonsterOfTheNeededTraitsStillInTheCollection()
	{
		Fresh.Engine();
		Play.NewGame(1);
		GameData.SetRound(1, true);
		// With the grand hall lit the pick is ME_LightsFail. With no room lit and product EXP01
		// owned, it becomes ME_SaltWind.
		MoM_RoomManager.AddRoom(Resources.Load<RoomModel>("Database/Rooms/ROOM_GRAND_HALL"), true);
		Assert.Equal("ME_LightsFail", PickPassive());
		MoM_RoomManager.ClearRooms(false);
		UserCollectionManager.SetProductQuantity(MoMDBManager.DB.GetProductByCode("EXP01"), 1);
		Assert.Equal("ME_SaltWind", PickPassive());

		// With nothing else changed, the Manor pick at round 2 is ME_DarkRitual.
		Assert.Equal("ME_DarkRitual", Pick("SCENARIO_MANOR", 2, 3, 3).Name);
		for (int i = 0; i < 3; i++)
		{
			MoM_MonsterManager.SpawnMonster(MoMDBManager.DB.Monsters.First(m => m.name == "MON_HOODED_ZEALOT"));
		}
		// After three zealots are taken from the collection, the pick becomes ME_Whispers instead.
		Assert.Equal("ME_Whispers", Pick("SCENARIO_MANOR", 2, 3, 3).Name);
		Assert.Empty(Host.Exceptions);
	}

	// The Manor at round 2 (threat 3, aggression 3) with a copy of its threat event, needing no monster traits but the given monsters, items or flags: is the copy picked over the passive Whispers?
	static bool PicksCopyNeeding(string field, object required)
	{
		MoM_MythosManager.SetScenario(MoMDBManager.DB.GetScenarioByName("SCENARIO_MANOR"));
		DiscardDeckGeneric<MythosEventModel> deck = ((MoM_MythosManager)MoM_MythosManager.Instance).MythosDeck._mythosEventDeck;
		MythosEventModel ritual = deck.GetDrawCards().First(m => m.Name == "ME_DarkRitual");
		// The copy has its monster-trait requirement cleared so that only the field under test
		// decides.
		MythosEventModel copy = UnityEngine.Object.Instantiate(ritual);
		copy.RequiredAvailableMonsterTraitsInCollection = MonsterTraits.None;
		SceneKit.Set(copy, field, required);
		// The original ritual goes to the discard pile and the copy joins the draw pile, so the
		// copy is the only ritual left to pick.
		deck.MoveCardFromDrawToDiscard(ritual, 0);
		deck.AddDrawCards(new[] { copy });
		return MoM_MythosManager.GetRandomMythos() == copy;
	}

	[Fact]
	public void ThePickWantsOneOfTheNamedMonstersOrItemsInPlayOrGlobalFlagsSet()
	{
		Fresh.Engine();
		Play.NewGame(1);
		Play.EndPhase();
		GameData.SetRound(2, true);
		GameData.TotalThreat = 3;
		GameData.Aggression = 3;
		MonsterModel[] zealot = { MoMDBManager.DB.Monsters.First(m => m.name == "MON_HOODED_ZEALOT") };
		// Without a zealot in play the copy is not picked. After one is spawned, it is.
		Assert.False(PicksCopyNeeding("_requiredMonsters", zealot));
		MoM_MonsterManager.SpawnMonster(zealot[0]);
		Assert.True(PicksCopyNeeding("_requiredMonsters", zealot));

		ItemModel[] held = Manager<MoM_NodeItem>.FindItems(i => true).Select(i => i.Model).ToArray();
		// This takes the first database item that is not already in play.
		ItemModel[] absent = MoMDBManager.DB.Items.Except(held).Take(1).ToArray();
		Assert.False(PicksCopyNeeding("_requiredItems", absent));
		// The absent item alone fails. Adding one held item passes, so one match among the listed
		// items is enough.
		Assert.True(PicksCopyNeeding("_requiredItems", absent.Append(held[0]).ToArray()));

		// One flag is never set and the other is the fire-burning global. Once the fire is set
		// burning the copy is picked, so one set flag suffices.
		string[] flags = { "NO_SUCH_FLAG", MoM_Globals.FsmGlobalVariableFireBurning };
		Assert.False(PicksCopyNeeding("_requiredFlagNames", flags));
		GameData.IsFireBurning = true;
		Assert.True(PicksCopyNeeding("_requiredFlagNames", flags));
		Assert.Empty(Host.Exceptions);
	}
}
