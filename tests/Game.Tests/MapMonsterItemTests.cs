/*
 * Exercises the board inside a game started from the title and moved into the Investigator phase
 * by InGame. Helpers build PlayMaker states in code (State) and attach them to a new story object
 * that is settled straight away (Story). Continue answers a message popup. Most tests let a story
 * FSM run an action, then read back the board, collection counts, the round's message log and FSM
 * states. Every test ends by requiring that no exception was recorded.
 */
using System.IO;
using System.Linq;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using FENVIBEX.MoM.Actions;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

// The board in a running game — camera, taps, tiles and nodes, spawn points, monsters and items.
public class MapMonsterItemTests
{
	/// <summary>
	/// Hall and Kitchen look their tile up on every read, so after a fresh engine they return the
	/// current game's tiles.
	/// </summary>
	static MoM_MapTile Hall { get { return GameMap.Tile("TILE_GRAND_HALL"); } }
	static MoM_MapTile Kitchen { get { return GameMap.Tile("TILE_KITCHEN"); } }

	// A game begun from the title, in the Investigator phase.
	static void InGame()
	{
		Fresh.Engine();
		Play.NewGame();
		Play.EndPhase();
	}

	/// <summary>
	/// With no event the state gets no transitions. With an event it gets exactly one transition,
	/// to the given target.
	/// </summary>
	static FsmState State(string name, string onEvent = null, string to = null, params FsmStateAction[] actions)
	{
		return new FsmState
		{
			name = name,
			actions = actions,
			transitions = onEvent != null ? new[] { new FsmTransition { fsmEvent = new FsmEvent(onEvent), toState = to } } : new FsmTransition[0],
		};
	}

	/// <summary>
	/// The FSM is settled before it is returned. Callers assert on the effects of its first state
	/// straight after this call.
	/// </summary>
	static PlayMakerFSM Story(params FsmState[] states)
	{
		PlayMakerFSM fsm = GameMap.Fsm(new GameObject("Story"), states);
		Player.Settle();
		return fsm;
	}

	static void Continue()
	{
		Player.Type("MoM_MessagePopup.OnContinue");
	}

	/// <summary>
	/// This is the key combined with the MostRecentMonster filter. The spawn test expects it to
	/// show the spawned monster's name, "Grave Hound".
	/// </summary>
	static MoM_LocalizationPacket NameOfMostRecent()
	{
		return new MoM_LocalizationPacket("UI_NUMBER", LocalizationFilterType.MostRecentMonster);
	}

	static Vector3 Focus { get { return CameraController.FocalPoint.position; } }

	[Fact]
	public void CameraDragsWithMomentumZoomsAndSpringsBackOntoTheRevealedTiles()
	{
		InGame();
		// Starting a move raises GameController.InputDelay above zero. Once settled, the focus
		// sits exactly on the target and the camera no longer counts as moving.
		CameraController.MoveCameraTo(Kitchen.transform.position, 1f);
		Assert.True(GameController.InputDelay > 0f);
		Player.Settle();
		Assert.Equal(Kitchen.transform.position, Focus);
		Assert.False(CameraController.IsCameraMoving);
		// A move begun by another move's end reports its own end.
		bool back = false;
		// The inner move starts from the outer move's completion callback. Its own callback must
		// still run, leaving the focus on the kitchen.
		CameraController.MoveCameraTo(Hall.transform.position, 1f, () => CameraController.MoveCameraTo(Kitchen.transform.position, 1f, () => back = true));
		Player.Settle();
		Assert.True(back);
		Assert.Equal(Kitchen.transform.position, Focus);
		// With no tile revealed yet, two drags and a release leave the focus where it was. After
		// the two reveals below, the same drags move it.
		UICamera.HostDrag(null, new Vector2(-100f, 0f));
		UICamera.HostDrag(null, new Vector2(-100f, 0f));
		UICamera.HostPress(null, false);
		Assert.Equal(Kitchen.transform.position, Focus);

		Hall.Reveal(true, false);
		Kitchen.Reveal(true, false);
		UICamera.HostDrag(null, new Vector2(-100f, 0f));
		UICamera.HostDrag(null, new Vector2(-100f, 0f));
		// Two drags of -100 pixels put the focus at x = 10, to three decimals. Releasing lets
		// momentum carry it past 10.5 within ten frames.
		Assert.Equal(10f, Focus.x, 3);
		UICamera.HostPress(null, false);
		Host.RunFrames(10);
		Assert.True(Focus.x > 10.5f);

		// An overdrag that takes the focus past x = 50 must spring back once released and settled,
		// ending between 8 and 12.
		UICamera.HostDrag(null, new Vector2(-100f, 0f));
		UICamera.HostDrag(null, new Vector2(-2000f, 0f));
		Assert.True(Focus.x > 50f);
		UICamera.HostPress(null, false);
		Player.Settle();
		Assert.InRange(Focus.x, 8f, 12f);

		Transform cameraParent = Camera.main.transform.parent;
		float near = cameraParent.position.z;
		// A scroll of -1 lowers ZoomPercentage below 1 and moves the camera's parent to a smaller
		// z.
		UICamera.HostScroll(null, -1f);
		Player.Settle();
		Assert.True(CameraController.ZoomPercentage < 1f && cameraParent.position.z < near);
		// A scroll while a released pan still drifts zooms as far as the same scroll at rest.
		float atRest = CameraController.ZoomPercentage;
		// The zoom is reset to 1 before the repeat. The same -1 scroll, made while a released pan
		// is still drifting, must reach the zoom recorded at rest to two decimals.
		CameraController.ForceZoom(1f);
		UICamera.HostDrag(null, new Vector2(-100f, 0f));
		UICamera.HostDrag(null, new Vector2(-100f, 0f));
		UICamera.HostPress(null, false);
		UICamera.HostScroll(null, -1f);
		Player.Settle();
		Assert.Equal(atRest, CameraController.ZoomPercentage, 2);
		// Forcing an out-of-range zoom of -3 leaves ZoomPercentage at 0.
		CameraController.ForceZoom(-3f);
		Assert.Equal(0f, CameraController.ZoomPercentage);

		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ATapOnANodeReachesItsFsmOnlyInTheInvestigatorPhaseWithNothingInTheWay()
	{
		InGame();
		Hall.Reveal(true, false);
		// The door node's FSM goes from Shut to Open on NODE CLICKED, and back to Shut on NEXT.
		MoM_NodeFeature door = GameMap.PlaceNode<MoM_NodeFeature>("Door", Hall, Vector3.zero, State("Shut", "NODE CLICKED", "Open"), State("Open", "NEXT", "Shut"));
		Player.Settle();
		door.Reveal(true, false);
		PlayMakerFSM fsm = door.GetComponent<PlayMakerFSM>();

		// With an input delay of 1 the first tap is ignored and the door stays Shut. After
		// settling, the same tap reaches the FSM.
		GameController.InputDelay = 1f;
		Tap();
		Assert.Equal("Shut", fsm.ActiveStateName);
		Player.Settle();
		Tap();
		Assert.Equal("Open", fsm.ActiveStateName);

		// NEXT puts the door back to Shut, the phase is ended and its popup answered. With the
		// horror step flag set, a tap must leave the door Shut and put "Horror step" on screen
		// instead.
		fsm.SendEvent("NEXT");
		GameController.EndCurrentPhase(false);
		Player.Settle();
		Play.Click(Play.Popup().ButtonContinue);
		MoM_Globals.IsHorrorStep = true;
		Tap();
		Assert.Equal("Shut", fsm.ActiveStateName);
		Assert.Contains("Horror step", Player.Show());
		Assert.Empty(Host.Exceptions);
	}

	// A mouse click at the middle of the screen, where the camera's focus is.
	static void Tap()
	{
		Host.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
		Host.SetMouseButton(0, true);
		// The press and the release each get their own Step, so input sees a frame with the button
		// down and then one with it up.
		Host.Step();
		Host.SetMouseButton(0, false);
		Host.Step();
	}

	[Fact]
	public void TilesAndNodesRevealAndHideTrackingCurrentAndRevealedTilesAndTheCameraBounds()
	{
		InGame();
		// Revealing the hall makes it the only current tile. Constraining from x = 7 returns true
		// and moves the focus onto the hall's position.
		Hall.Reveal(true, true);
		Player.Settle();
		Assert.True(Hall.IsVisible);
		Assert.Equal(new[] { Hall }, MoM_MapTileManager.GetCurrentTilesCopy());
		CameraController.SnapCameraTo(new Vector3(7f, 0f, 0f));
		Assert.True(CameraController.ConstrainToBounds(true));
		Assert.Equal(Hall.transform.position, Focus);

		Kitchen.Reveal(true, true);
		Player.Settle();
		CameraController.SnapCameraTo(new Vector3(7f, 0f, 0f));
		// With the kitchen also revealed, x = 7 needs no constraint and ConstrainToBounds returns
		// false. Hiding the kitchen makes it return true again.
		Assert.False(CameraController.ConstrainToBounds(true));
		Kitchen.Hide(true);
		Player.Settle();
		Assert.False(Kitchen.IsVisible);
		Assert.True(CameraController.ConstrainToBounds(true));

		// ClearTiles empties the current tiles, but the kitchen is still reported as having been
		// revealed.
		MoM_MapTileManager.ClearTiles(true);
		Assert.Empty(MoM_MapTileManager.GetCurrentTilesCopy());
		Assert.True(MoM_MapTileManager.HasTileBeenRevealed(Kitchen.Model, false));

		// A newly placed node starts hidden. Reveal plus MoveTo must leave it visible, marked
		// revealed and exactly at the kitchen's position. Hide then turns off its SpriteRenderer.
		MoM_NodeFeature crate = GameMap.PlaceNode<MoM_NodeFeature>("Crate", Hall, Vector3.zero);
		Player.Settle();
		Assert.False(crate.IsVisible);
		crate.Reveal(true);
		crate.MoveTo(Kitchen.transform.position, true);
		Player.Settle();
		Assert.True(crate.IsVisible && crate.HasBeenRevealed);
		Assert.Equal(Kitchen.transform.position, crate.transform.position);
		crate.Hide();
		Player.Settle();
		Assert.False(crate.GetComponent<SpriteRenderer>().enabled);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ExploreNodeReachesTheNodeAndRoomFlaresClearEachRound()
	{
		InGame();
		// The desk's FSM goes from Idle to Explored on MOM/EXPLORE. The story sends that event
		// through ExploreNode, then on FINISHED lights the kitchen with SetRoomFlare.
		MoM_NodeFeature desk = GameMap.PlaceNode<MoM_NodeFeature>("Desk", Hall, Vector3.zero, State("Idle", "MOM/EXPLORE", "Explored"), State("Explored"));
		RoomModel kitchen = Resources.Load<RoomModel>("Database/Rooms/ROOM_KITCHEN");
		Story(State("Explore", "FINISHED", "Flare", new ExploreNode { NodeObject = new FsmGameObject { value = desk.gameObject } }),
			State("Flare", null, null, new SetRoomFlare { Room = kitchen }));
		Assert.Equal("Explored", desk.GetComponent<PlayMakerFSM>().ActiveStateName);
		Assert.True(MoM_RoomManager.CheckCurrentRoom(kitchen, true));

		// Two phase ends move play back to the Investigator phase. Afterwards the kitchen fails
		// CheckCurrentRoom with true but still passes it with false.
		GameController.EndCurrentPhase(false);
		Player.Settle();
		GameController.EndCurrentPhase(false);
		Player.Settle();
		Assert.False(MoM_RoomManager.CheckCurrentRoom(kitchen, true));
		Assert.True(MoM_RoomManager.CheckCurrentRoom(kitchen, false));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SpawnPointsCountOnlyOnVisibleTilesAndFallBackAlongTheirChain()
	{
		InGame();
		MoM_SpawnPoint hall = Hall.GetComponentInChildren<MoM_SpawnPoint>();
		MoM_SpawnPoint library = GameMap.Tile("TILE_LIBRARY").GetComponentInChildren<MoM_SpawnPoint>();
		// With no tile visible there is no random spawn point, and the library's point finds no
		// fallback.
		Assert.Null(MoM_SpawnPointManager.GetRandomSpawnPoint());
		Assert.Null(MoM_SpawnPointManager.FindFallback(library));

		Hall.Reveal(true, false);
		// With only the hall visible, its point is the single random candidate and the library's
		// fallback. The hidden kitchen offers none.
		Assert.Same(hall, MoM_SpawnPointManager.GetRandomSpawnPoint());
		Assert.Null(MoM_SpawnPointManager.GetRandomSpawnPointOnTile(Kitchen));
		Assert.Same(hall, MoM_SpawnPointManager.FindFallback(library));
		Kitchen.Reveal(true, false);
		// Once the kitchen is visible as well, the library's chain stops at the kitchen's point
		// ahead of the hall's.
		Assert.Same(Kitchen.GetComponentInChildren<MoM_SpawnPoint>(), MoM_SpawnPointManager.FindFallback(library));

		// A chain that loops back ends without a point.
		hall.FallbackPoint = library;
		// With both tiles hidden and the hall pointing back to the library, following the chain
		// must end in null.
		Kitchen.Hide(false);
		Hall.Hide(false);
		Assert.Null(MoM_SpawnPointManager.FindFallback(library));
		Assert.Empty(Host.Exceptions);
	}
	/// <summary>
	/// First throws if no monster in the database has this name, which fails the test.
	/// </summary>
	static MonsterModel Monster(string name)
	{
		return MoMDBManager.DB.Monsters.First(m => m.name == name);
	}

	/// <summary>
	/// This counts the copies of a model still available in the collection. Spawns must lower it
	/// and deaths must raise it.
	/// </summary>
	static int Left(FeatureModel model)
	{
		return MoMDBManager.CollectionManager.GetAvailableCount(model);
	}

	[Fact]
	public void SpawnMonsterPutsACollectionCopyOnASpawnPointWithATokenForDuplicatesAndShowsItsMessage()
	{
		InGame();
		Hall.Reveal(true, false);
		MonsterModel hound = Monster("MON_GRAVE_HOUND");
		// The copy count and log size are taken before the story runs, so later checks compare
		// differences.
		int copies = Left(hound), logged = MasterMessageCache.GetMessages(GameData.Round).Count;
		SpawnMonster spawn = new SpawnMonster { RequiredTraits = MonsterTraits.Beast, Message = NameOfMostRecent() };
		// The only Large monster is Unique: a random pick never takes it, and the story goes on.
		PlayMakerFSM story = Story(State("Unique", "NEXT", "Spawn", new SpawnMonster { RequiredTraits = MonsterTraits.Large }), State("Spawn", "NEXT", "Again", spawn), State("Again", "NEXT", "Done", new SpawnMonster { Monster = hound, Message = NameOfMostRecent() }), State("Done"));
		// The Beast spawn must have picked the grave hound, and its message names it. Each
		// Continue answers one popup: first Spawn moves to Again, then Again moves to Done.
		Assert.Contains("MessageView/_messagePopup/LabelMessage: Grave Hound", Player.Show());
		Assert.Equal("Spawn", story.ActiveStateName);
		Continue();
		Continue();
		Assert.Equal("Done", story.ActiveStateName);

		// Both monsters are hounds with copy IDs 0 and 1, so a second copy of a model on the board
		// takes the next ID. The first stands on the hall's spawn point, and the second is the
		// most recent.
		MoM_NodeMonster[] monsters = Manager<MoM_NodeMonster>.FindItems(m => true).ToArray();
		Assert.Equal(new[] { hound, hound }, monsters.Select(m => m.Model));
		Assert.Equal(new[] { 0, 1 }, monsters.Select(m => m.CopyID));
		Assert.Equal(Hall.GetComponentInChildren<MoM_SpawnPoint>().transform.position, monsters[0].transform.position);
		Assert.Same(monsters[1], MoM_MonsterManager.MostRecentMonster);
		// Each spawn takes one copy from the collection, adds one to the monster count and logs
		// one message.
		Assert.Equal(copies - 2, Left(hound));
		Assert.Equal(2, GameData.MonsterCount);
		Assert.Equal(logged + 2, MasterMessageCache.GetMessages(GameData.Round).Count);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void MonstersTakeTokensActivateAttackAreTestedFromTheMenuAndDieBackIntoTheCollection()
	{
		InGame();
		Hall.Reveal(true, false);
		MonsterModel zealot = Monster("MON_HOODED_ZEALOT");
		int copies = Left(zealot);
		// The activation template has one state that shows the movement sequence for whatever
		// monster its NodeMonster variable holds.
		FsmTemplate activation = ScriptableObject.CreateInstance<FsmTemplate>();
		activation.fsm = new Fsm { name = "Activation", startState = "Move", states = new[] { State("Move", null, null, new DisplayMonsterMovementSequence { Monster = new FsmObject { useVariable = true, name = "NodeMonster" } }) } };
		activation.fsm.variables.objectVariables = new[] { new FsmObject { name = "NodeMonster" } };
		// The story spawns a Humanoid that is not Undead, then marks it, runs its activation, and
		// finally shows a movement sequence with no monster set.
		PlayMakerFSM story = Story(
			State("Spawn", "NEXT", "Mark", new SpawnMonster { RequiredTraits = MonsterTraits.Humanoid, ExcludeTraits = MonsterTraits.Undead, Message = NameOfMostRecent() }),
			State("Mark", "FINISHED", "Activate", new AssignMonsterID { MonsterID = MoM_NodeMonster.TokenType.Blue }, new SetMonsterHP { HitPoints = new FsmInt(9) }, new AddActivationDelay { Delay = new FsmInt(1) }, new ChangeMonsterCooldowns { Delta = new FsmInt(-1) }),
			State("Activate", "FINISHED", "Unset", new DisplayMonsterActivations { fsmTemplateControl = new FsmTemplateControl { fsmTemplate = activation } }),
			State("Unset", "FINISHED", "Done", new DisplayMonsterMovementSequence { Monster = new FsmObject() }),
			State("Done"));
		string shown = Player.Type("MoM_MessagePopup.OnContinue");
		MoM_NodeMonster monster = MoM_MonsterManager.MostRecentMonster;
		Assert.Equal(zealot, monster.Model);
		// Worked example: AssignMonsterID Blue gives copy ID 5, SetMonsterHP gives toughness 9,
		// and a delay of 1 followed by a cooldown change of -1 leaves the cooldown at 0.
		Assert.Equal(new[] { 5, 9, 0 }, new[] { monster.CopyID, monster.Toughness, monster.Cooldown + 0 });
		Assert.Contains("The monster lunges", shown);
		Continue();
		Assert.Equal("Done", story.ActiveStateName);

		// Attacking from the monster menu opens a menu message and locks the menu. Evading while
		// locked shows nothing. After Continue the menu unlocks, and evade and horror show their
		// tests.
		MoM_MonsterMenuViewManager.ToggleVisibility();
		Player.Settle();
		UICamera.HostClick(Play.Find<MoM_MonsterMiniView>().gameObject);
		Assert.Contains("MonsterMenu/MessageView", Player.Type("MoM_MonsterMenuViewManager.OnAttackClicked"));
		Assert.True(MoM_MonsterMenuViewManager.IsLocked);
		Assert.Equal("", Player.Type("MoM_MonsterMenuViewManager.OnEvadeClicked"));
		Continue();
		Assert.False(MoM_MonsterMenuViewManager.IsLocked);
		Assert.Contains("Test Agility", Player.Type("MoM_MonsterMenuViewManager.OnEvadeClicked"));
		Continue();
		Assert.Contains("Test Willpower", Player.Type("MoM_MonsterMenuViewManager.OnHorrorClicked"));
		Continue();

		// A damage count of 4 must appear on the mini view's damage label.
		monster.DamageCount = 4;
		Assert.Contains("_labelDamage: 4", Player.Show());
		MoM_MonsterManager.QueuePendingDeath(monster);
		Story(State("Deaths", null, null, new DisplayPendingDeaths()));
		// Unity's overloaded equality makes a destroyed object compare equal to null. The pending
		// death must destroy the monster, return its copy and remove its mini view.
		Assert.True(monster == null);
		Assert.Equal(copies, Left(zealot));
		Assert.Equal(0, GameData.MonsterCount);
		Assert.Empty(Play.All<MoM_MonsterMiniView>());
		Assert.Empty(Host.Exceptions);
	}

	// A monster the scene holds, on the hall, whose FSM shows a message for its death sequence.
	static MoM_NodeMonster PlacedMonster(MonsterModel model)
	{
		// The monster's FSM enters Dying on MONSTER/DEATH/START, shows a message there and waits
		// for NEXT. SceneKit.Set fills the private _model before settling, so the monster has its
		// model from its first frame.
		MoM_NodeMonster monster = GameMap.PlaceNode<MoM_NodeMonster>("Placed", Hall, Vector3.zero, State("Idle", "MONSTER/DEATH/START", "Dying"),
			State("Dying", "NEXT", "Dead", new DisplayMessage { Message = new MoM_LocalizationPacket { Key = "UI_HORROR_STEP_MESSAGE" } }), State("Dead"));
		SceneKit.Set(monster, "_model", model);
		Player.Settle();
		monster.Reveal(true, false);
		return monster;
	}

	[Fact]
	public void APlacedMonsterDiesThroughItsDeathSequenceWhichTheStoryWaitsForAndItsCopyGoesBack()
	{
		InGame();
		Hall.Reveal(true, false);
		MonsterModel zealot = Monster("MON_HOODED_ZEALOT");
		int copies = Left(zealot);
		// Placing a monster counts toward GameData.MonsterCount without taking a copy from the
		// collection.
		MoM_NodeMonster monster = PlacedMonster(zealot);
		Assert.Equal(1, GameData.MonsterCount);
		MoM_MonsterManager.QueuePendingDeath(monster);
		PlayMakerFSM story = Story(State("Deaths", "FINISHED", "Done", new DisplayPendingDeaths()), State("Done"));
		// The death sequence holds the monster in Dying and the story in Deaths until its message
		// is answered.
		Assert.Equal("Dying", monster.GetComponent<PlayMakerFSM>().ActiveStateName);
		Assert.Equal("Deaths", story.ActiveStateName);
		Continue();
		Assert.Equal("Done", story.ActiveStateName);
		Assert.True(monster != null && monster.IsDead);
		// The object survives but is marked dead. Its death returns a copy even though placing
		// took none, so the count ends at copies + 1.
		Assert.Equal(copies + 1, Left(zealot));
		Assert.Equal(0, GameData.MonsterCount);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void DefeatAllMonstersRemovesEveryMonsterAndGoesOnAfterTheDeathSequences()
	{
		InGame();
		Hall.Reveal(true, false);
		MonsterModel hound = Monster("MON_GRAVE_HOUND");
		int copies = Left(hound);
		MoM_NodeMonster placed = PlacedMonster(Monster("MON_HOODED_ZEALOT"));
		PlayMakerFSM story = Story(State("Spawn", "NEXT", "Defeat", new SpawnMonster { Monster = hound }),
			State("Defeat", "FINISHED", "Done", new DefeatAllMonsters()), State("Done"));
		MoM_NodeMonster spawned = MoM_MonsterManager.MostRecentMonster;
		// The placed monster goes first and its death message holds the rest back.
		Continue();
		Assert.Equal("Defeat", story.ActiveStateName);
		// After the first answer, the placed monster is dead while the spawned hound still exists.
		// The second answer lets the story finish, destroys the hound and returns its copy.
		Assert.True(placed.IsDead && spawned != null);
		Continue();
		Assert.Equal("Done", story.ActiveStateName);
		Assert.True(spawned == null);
		Assert.Equal(copies, Left(hound));
		Assert.Equal(0, GameData.MonsterCount);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AMonsterAndAnItemTheSceneHoldsWithNoModelYetAreSavedWithTheGame()
	{
		InGame();
		GameMap.PlaceNode<MoM_NodeMonster>("Unset monster", Hall, Vector3.zero);
		MoM_NodeItem item = GameMap.PlaceNode<MoM_NodeItem>("Unset item", Hall, Vector3.zero);
		// The item gets an empty interactions array, so the save goes ahead with models still
		// unset.
		SceneKit.Set(item, "_interactions", new MoM_NodeItem.InteractionOption[0]);
		Player.Settle();
		string save = Path.Combine(Application.persistentDataPath, "SavedGame", "MoM_SaveGame");
		// Deleting the save first means File.Exists can only pass if cl_save wrote the file now.
		File.Delete(save);
		Player.Type("cl_save");
		Assert.True(File.Exists(save));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void DefeatAllMonstersTakesOutAListedMonsterWhoseObjectIsGone()
	{
		InGame();
		Hall.Reveal(true, false);
		// The monster's object is destroyed while the monster is still counted. DefeatAllMonsters
		// must still finish and bring the count to 0.
		Object.Destroy(PlacedMonster(Monster("MON_HOODED_ZEALOT")).gameObject);
		Player.Settle();
		PlayMakerFSM story = Story(State("Defeat", "FINISHED", "Done", new DefeatAllMonsters()), State("Done"));
		Assert.Equal("Done", story.ActiveStateName);
		Assert.Equal(0, GameData.MonsterCount);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AMonsterActionEnteredAgainActsOnTheMonsterMostRecentThen()
	{
		InGame();
		Hall.Reveal(true, false);
		MoM_NodeMonster first = PlacedMonster(Monster("MON_HOODED_ZEALOT"));
		// Mark sets HP 9 on the most recent monster, then waits. The second placement becomes the
		// most recent, and NEXT re-enters Mark, which must now act on the second while the first
		// keeps its 9.
		PlayMakerFSM story = Story(State("Mark", "FINISHED", "Wait", new SetMonsterHP { HitPoints = new FsmInt(9) }), State("Wait", "NEXT", "Mark"));
		MoM_NodeMonster second = PlacedMonster(Monster("MON_GRAVE_HOUND"));
		story.SendEvent("NEXT");
		Assert.Equal(new[] { 9, 9 }, new[] { first.Toughness, second.Toughness });
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ItemsSpawnOrAreCollectedIntoTheItemMenuAndASelectionActivatesThem()
	{
		InGame();
		// The items already in play are recorded so that only the three this story adds are
		// checked.
		MoM_NodeItem[] starting = Manager<MoM_NodeItem>.FindItems(i => true).ToArray();
		Hall.Reveal(true, false);
		ItemModel lantern = MoMDBManager.DB.Items.First(i => i.name == "ITEM_LANTERN");
		MoM_NodeItem letter = GameMap.PlaceNode<MoM_NodeItem>("Letter", Hall, Vector3.zero, State("Held", "ACTIVATE_ITEM", "Read"), State("Read"));
		SceneKit.Set(letter, "_model", MoMDBManager.DB.Items.First(i => i.name == "ITEM_SEALED_LETTER"));
		// Lantern spawns on the hall's spawn point. The random pick among common Recovery items
		// must be the first aid kit. The letter, placed in the scene, is collected into the item
		// menu.
		PlayMakerFSM story = Story(
			State("Spawn", "NEXT", "Random", new SpawnItem { Item = lantern, SpawnPoint = Hall.GetComponentInChildren<MoM_SpawnPoint>(), Message = new MoM_LocalizationPacket { Key = "ITEM_LANTERN" } }),
			State("Random", "NEXT", "Collect", new SpawnItem { Filter = ItemFilter.Common_Items, RequiredTraits = ItemTraits.Recovery, Message = new MoM_LocalizationPacket { Key = "ITEM_FIRST_AID_KIT" } }),
			State("Collect", null, null, new CollectItem { Item = new FsmGameObject { value = letter.gameObject } }));
		// Each Continue answers one spawn message. The collect state has no event, so the story
		// ends there.
		Continue();
		Continue();
		MoM_NodeItem[] items = Manager<MoM_NodeItem>.FindItems(i => !starting.Contains(i)).ToArray();
		Assert.Equal(new[] { "ITEM_LANTERN", "ITEM_FIRST_AID_KIT", "ITEM_SEALED_LETTER" }, items.Select(i => i.Model.name));
		Assert.Equal(Hall.GetComponentInChildren<MoM_SpawnPoint>().transform.position, items[0].transform.position);
		// There must be one item mini view per item, the starting ones plus the three new ones.
		Assert.Equal(starting.Length + 3, Play.All<MoM_ItemMiniView>().Length);

		// The end-phase button closed the item menu: the HUD opens it again.
		Play.Click((Component)SceneKit.Get(Play.Find<MoM_GameViewManager>(), "_buttonItemsMenu"));
		// Clicking the letter's mini view activates it, and ACTIVATE_ITEM takes its FSM to Read.
		UICamera.HostClick(Play.All<MoM_ItemMiniView>().Single(v => v.Model == letter).gameObject);
		Assert.Equal("Read", letter.GetComponent<PlayMakerFSM>().ActiveStateName);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnItemInteractionGoesToTheItemItsVariableHoldsOnEachEntryAndFinishesWithNone()
	{
		InGame();
		// Both items are placed and given their models, so each has a second interaction slot to
		// fill.
		MoM_NodeItem[] items = new[] { "ITEM_SEALED_LETTER", "ITEM_LANTERN" }.Select(name =>
		{
			MoM_NodeItem item = GameMap.PlaceNode<MoM_NodeItem>(name, Hall, Vector3.zero);
			item.Initialize(MoMDBManager.DB.Items.First(i => i.name == name), false);
			return item;
		}).ToArray();
		FsmTemplate template = ScriptableObject.CreateInstance<FsmTemplate>();
		// Set fills interaction 1 of the item held in the Item variable with event READ, then
		// moves to Wait on FINISHED. NEXT goes back to Set, which reads the variable again.
		template.fsm = new Fsm { name = "Story", startState = "Set", states = new[] {
			State("Set", "FINISHED", "Wait", new SetItemInteraction { Item = new FsmGameObject { useVariable = true, name = "Item" }, Index = 1, InteractionName = new LocalizationPacket("UI_NEXT"), EventName = new FsmString { value = "READ" } }),
			State("Wait", "NEXT", "Set") } };
		template.fsm.variables.gameObjectVariables = new[] { new FsmGameObject { name = "Item", value = items[0].gameObject } };
		PlayMakerFSM story = new GameObject("Story").AddComponent<PlayMakerFSM>();
		story.SetFsmTemplate(template);
		Player.Settle();
		Assert.Equal("READ", items[0].Interactions[1].EventName);
		// Changing the variable between entries sends the next entry to the other item.
		story.FsmVariables.FindFsmGameObject("Item").Value = items[1].gameObject;
		story.SendEvent("NEXT");
		Assert.Equal("READ", items[1].Interactions[1].EventName);
		// With the variable emptied, Set must still finish and return to Wait instead of stopping.
		story.FsmVariables.FindFsmGameObject("Item").Value = null;
		story.SendEvent("NEXT");
		Assert.Equal("Wait", story.ActiveStateName);
		Assert.Empty(Host.Exceptions);
	}
}
