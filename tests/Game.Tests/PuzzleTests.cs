/*
 * Drives each puzzle end to end inside a running game. Node writes a small machine template,
 * attaches it to a new node and waits in Idle, so that sending OPEN runs the named Display action
 * with the given fields. The tests then press, drag and click through UICamera's host calls, with
 * a Wait after each input so tweens and timed steps can run. Each test then checks whether the
 * machine ended in Solved, after the puzzle reported completion, or in Failed, after it was
 * closed. Every test starts from Fresh.Engine and Play.NewGame and ends by checking that
 * Host.Exceptions is empty.
 */
using System;
using System.IO;
using System.Linq;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;
using Xunit;

// The six puzzles, opened by their Display action in a running game's FSM, solved by the finger, reporting back.
public class PuzzleTests
{
	// Lets tweens and the puzzles' timed steps run (a running game never settles: its ambient check waits forever).
	static void Wait(float seconds = 1.5f)
	{
		// The frame count is truncated to a whole number. At the default, 1.5 divided by
		// Host.FrameStep is rounded down, so a step that does not divide evenly runs slightly
		// short of the time asked for.
		Host.RunFrames((int)(seconds / Host.FrameStep));
	}

	// Waits for the completion display and the view's slide-out.
	static void WaitClosed()
	{
		// Polls for at most 400 frames until the controller reports the view hidden. The Wait
		// after it gives any remaining tweens time to finish before the test reads state.
		Host.RunUntil(() => !PuzzleViewController.IsVisible, 400);
		Wait();
	}

	/// <summary>
	/// These fragments are spliced into the action JSON by Node. Each is a comma-separated run of
	/// properties without braces, so it has to sit between the $type entry and the FailEvent entry.
	/// </summary>
	const string kLock = @"""DifficultyMin"": 1, ""DifficultyMax"": 5";
	const string kPicture = @"""Size"": ""Puzzle3x2"", ""DifficultyMin"": 0, ""DifficultyMax"": 5";
	/// <summary>
	/// The code solution is fixed at 402 over three sockets drawn from six symbols.
	/// CodePuzzleSolvedByGuessing relies on this: the guess 0, 4, 2 is refused and 4, 0, 2 solves.
	/// </summary>
	const string kCode = @"""SolutionSize"": 3, ""SymbolSize"": 6, ""PredeterminedSolution"": { ""value"": ""402"" }";
	const string kTower = @"""Size"": ""Height_4"", ""DifficultyMin"": 0, ""DifficultyMax"": 5, ""UseUniqueImage"": { ""value"": false }";

	// A node of the running scenario whose FSM runs the puzzle action in its "Open" state, entered on OPEN;
	// its "Failed" state may hold more (e.g. actions).
	static PlayMakerFSM Node(string action, string fields, string failed = "")
	{
		// Four states. Idle waits for OPEN. Open runs the action and leaves on SOLVED or FAILED.
		// Solved has no way out. Failed returns to Open on OPEN, which is how Reopen shows a
		// closed puzzle again. The failed text goes in just before Failed's transitions, so when
		// it is not empty it must end with a comma.
		string fsm = @"{ ""fsm"": { ""name"": ""Puzzle"", ""startState"": ""Idle"", ""states"": [
			{ ""name"": ""Idle"", ""transitions"": [ { ""fsmEvent"": { ""name"": ""OPEN"" }, ""toState"": ""Open"" } ] },
			{ ""name"": ""Open"", ""actions"": [ { ""$type"": ""FENVIBEX.MoM.Actions." + action + @""", " + fields + @",
				""FailEvent"": { ""name"": ""FAILED"" }, ""CompletedEvent"": { ""name"": ""SOLVED"" } } ],
			  ""transitions"": [ { ""fsmEvent"": { ""name"": ""SOLVED"" }, ""toState"": ""Solved"" }, { ""fsmEvent"": { ""name"": ""FAILED"" }, ""toState"": ""Failed"" } ] },
			{ ""name"": ""Solved"" }, { ""name"": ""Failed"", " + failed + @"""transitions"": [ { ""fsmEvent"": { ""name"": ""OPEN"" }, ""toState"": ""Open"" } ] } ] } }";
		// The file goes under the test binary's Resources/Tests folder so that Resources.Load
		// finds it as Tests/ plus the action name. A later node for the same action rewrites the
		// same file.
		string folder = Path.Combine(AppContext.BaseDirectory, "Resources", "Tests");
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, action + ".asset"), fsm);
		GameObject node = new GameObject(action + "Node");
		PlayMakerFSM machine = node.AddComponent<PlayMakerFSM>();
		machine.SetFsmTemplate(Resources.Load<FsmTemplate>("Tests/" + action));
		node.AddComponent<FsmSerializer>();
		return machine;
	}

	/// <summary>
	/// The Wait before Reopen gives the new machine frames to start in Idle before OPEN is sent.
	/// </summary>
	static PlayMakerFSM Open(string action, string fields)
	{
		PlayMakerFSM fsm = Node(action, fields);
		Wait();
		Reopen(fsm);
		return fsm;
	}

	static void Reopen(PlayMakerFSM fsm)
	{
		// Only Idle and Failed have a transition on OPEN, so sending it while the machine is in
		// Open or Solved changes nothing.
		fsm.SendEvent("OPEN");
		Wait();
	}

	/// <summary>
	/// Drags the piece by the given offset (x horizontal, y vertical) and releases it on itself.
	/// The lock tests use offsets of 200 for one slide and 600 to take the key out.
	/// </summary>
	static void Drag(Component piece, float x, float y)
	{
		UICamera.HostDrag(piece.gameObject, new Vector2(x, y));
		UICamera.HostPress(piece.gameObject, false);
		Wait();
	}

	[Fact]
	public void LockPuzzleSolvedBySlidingTheKeyOut()
	{
		Fresh.Engine();
		Play.NewGame();
		// With kLock the board has five pieces. Pieces 2, 1 and 3 are slid out of the way first,
		// and then piece 0 slides 600 to the right to solve.
		PlayMakerFSM fsm = Open("DisplayLockPuzzle", kLock);
		Assert.Empty(Host.Exceptions);
		// Ordering by PieceNum makes pieces[i] the piece numbered i in the drags below.
		LockPuzzlePiece[] pieces = Play.All<LockPuzzlePiece>().OrderBy(p => p.PieceNum).ToArray();
		Assert.Equal(5, pieces.Length);
		// The manager lists each piece once.
		Assert.Equal(pieces, ((System.Collections.Generic.List<LockPuzzlePiece>)SceneKit.Get(Play.All<LockPuzzleManager>().Single(), "_puzzlePieces")).OrderBy(p => p.PieceNum));
		Drag(pieces[2], -200, 0);
		Drag(pieces[1], 0, -200);
		Drag(pieces[3], 0, 200);
		// The three clearing slides each count as one move before the final slide.
		Assert.Equal("3", Play.All<LockPuzzleView>().Single().LabelTotalMoves.text);
		Drag(pieces[0], 600, 0);
		WaitClosed();
		Assert.Empty(Host.Exceptions);
		Assert.Equal("Solved", fsm.ActiveStateName);
	}

	/// <summary>
	/// A small drag starts the gesture, the hover marks the target, and the release on the target
	/// decides where the piece lands. Picture tiles are dropped onto tiles and tower pieces onto
	/// zones.
	/// </summary>
	static void Swap<T>(T from, Component onto) where T : Component
	{
		UICamera.HostDrag(from.gameObject, new Vector2(10, 10));
		UICamera.HostDragOver(onto.gameObject);
		UICamera.HostPress(onto.gameObject, false);
		Wait();
	}

	[Fact]
	public void PicturePuzzleSolvedBySwappingNeighbours()
	{
		Fresh.Engine();
		Play.NewGame();
		PlayMakerFSM fsm = Open("DisplaySlidePuzzle", kPicture);
		// Tiles are looked up by their current Index on every call, because each swap changes
		// which piece sits at an index.
		Func<int, PicturePuzzlePiece> slot = i => Play.All<PicturePuzzlePiece>().First(p => p.Index == i);
		// Each pair is two neighbouring tiles; index 5 is not a neighbour of 0, as
		// IllegalMovesAreRefused shows. These four swaps solve the board only because the opening
		// shuffle comes out the same on every run.
		foreach (int[] s in new[] { new[] { 0, 1 }, new[] { 0, 3 }, new[] { 4, 5 }, new[] { 3, 4 } })
		{
			Swap(slot(s[0]), slot(s[1]));
		}
		WaitClosed();
		Assert.Empty(Host.Exceptions);
		Assert.Equal("Solved", fsm.ActiveStateName);
	}

	// Each height's model holds 0 and 2 in the first zone over the rest in the second: the same six moves solve it.
	[Theory]
	[InlineData("Height_4")]
	[InlineData("Height_5")]
	[InlineData("Height_6")]
	public void TowerPuzzleSolvedByStacking(string size)
	{
		Fresh.Engine();
		Play.NewGame();
		PlayMakerFSM fsm = Open("DisplayTowerPuzzle", @"""Size"": """ + size + @""", ""DifficultyMin"": 0, ""DifficultyMax"": 5, ""UseUniqueImage"": { ""value"": false }");
		// Sorting by name makes zones[0], zones[1] and zones[2] the same three zones on every run.
		TowerPuzzleZone[] zones = Play.All<TowerPuzzleZone>().OrderBy(z => z.name).ToArray();
		Func<int, TowerPuzzlePiece> piece = n => Play.All<TowerPuzzlePiece>().First(p => p.TowerPieceNum == n);
		// Each pair is a piece and a zone index. Height_4 starts as [0,2], [1,3], [], listed top
		// first, where a smaller number is a smaller piece. The moves are: 1 to the empty zone 2,
		// 0 onto 1, 2 onto 3, 0 back to zone 0, 1 onto 2, then 0 on top. That leaves 0,1,2,3 in
		// zone 1. Taller heights only add pieces beneath 3.
		foreach (int[] m in new[] { new[] { 1, 2 }, new[] { 0, 2 }, new[] { 2, 1 }, new[] { 0, 0 }, new[] { 1, 1 }, new[] { 0, 1 } })
		{
			Swap(piece(m[0]), zones[m[1]]);
		}
		WaitClosed();
		Assert.Empty(Host.Exceptions);
		Assert.Equal("Solved", fsm.ActiveStateName);
	}

	[Fact]
	public void PipePuzzleSolvedBySwappingAndRotating()
	{
		Fresh.Engine();
		Play.NewGame();
		PlayMakerFSM fsm = Open("DisplayPipePuzzle", @"""DifficultyMin"": 0, ""DifficultyMax"": 5");
		Func<int, PipePuzzlePiece> slot = i => Play.All<PipePuzzlePiece>().First(p => p.Index == i);
		// Buttons are found by their object name, so renaming the button object breaks this
		// lookup.
		GameObject right = Play.All<UIButton>().First(b => b.name == "ButtonOnRotateRightClicked").gameObject;
		// The click selects slot 3, so the rotate click that follows turns that piece. The swap is
		// the second move and the last turn is the third, which solves the puzzle.
		UICamera.HostClick(slot(3).gameObject);
		Wait();
		UICamera.HostClick(right);
		Wait();
		Swap(slot(8), slot(5));
		UICamera.HostClick(right);
		// Only 1.1 seconds pass here, so the next click lands while the completion display is
		// still up.
		Wait(1.1f);
		// Once solved, a further turn during the completion display is not taken.
		UICamera.HostClick(right);
		Wait();
		// The total is still 3, so the extra turn was not counted.
		Assert.Equal("3", Play.All<PipePuzzleView>().Single().LabelTotalMoves.text);
		WaitClosed();
		Assert.Empty(Host.Exceptions);
		Assert.Equal("Solved", fsm.ActiveStateName);
	}

	[Fact]
	public void RotatePuzzleSolvedByTurningDialsHome()
	{
		Fresh.Engine();
		Play.NewGame();
		PlayMakerFSM fsm = Open("DisplayRotatePuzzle", @"""Difficulty"": 6, ""SymbolsUsed"": 4");
		GameObject left = Play.All<UIButton>().First(b => b.name == "ButtonOnRotateLeftClicked").gameObject;
		// Each dial is selected by a click and then turned left until its Orientation reads 0. The
		// inner loop relies on left turns bringing every dial round to 0.
		foreach (RotatePuzzleDial dial in Play.All<RotatePuzzleDial>())
		{
			UICamera.HostClick(dial.gameObject);
			while (dial.Orientation != 0)
			{
				UICamera.HostClick(left);
				Wait();
			}
		}
		// The extra Wait lets the last turn's tween finish before polling for the view to close.
		Wait();
		WaitClosed();
		Assert.Empty(Host.Exceptions);
		Assert.Equal("Solved", fsm.ActiveStateName);
	}

	[Fact]
	public void CodePuzzleSolvedByGuessing()
	{
		Fresh.Engine();
		Play.NewGame();
		PlayMakerFSM fsm = Open("DisplayCodePuzzle", kCode);
		// Matches only interactible pieces that are not in a socket, so after a piece is placed
		// the next lookup for the same value finds another one still in the tray.
		Func<int, CodePuzzleCodePiece> symbol = v => Play.All<CodePuzzleCodePiece>().First(p => p.isInteractible && !p.IsSocketed && p.CodePieceValue == v);
		GameObject guess = Play.All<UIButton>().First(b => b.name == "ButtonAttemptGuess").gameObject;
		// Clicking a tray piece fills the next empty socket, so the sockets read 0, 4, 2. That
		// does not match 402, and the machine stays in Open.
		foreach (int v in new[] { 0, 4, 2 })
		{
			UICamera.HostClick(symbol(v).gameObject);
		}
		UICamera.HostClick(guess);
		Wait();
		Assert.Equal("Open", fsm.ActiveStateName);
		CodePuzzleGuessSocket first = Play.All<CodePuzzleGuessSocket>().First();
		// Dragging a 4 from the tray onto the first socket places it there directly, without a
		// click.
		UICamera.HostDrag(symbol(4).gameObject, new Vector2(0, 100));
		UICamera.HostPress(first.gameObject, false);
		// A socketed symbol dropped back onto its own socket stays there.
		UICamera.HostDrag(first.SocketedPiece.gameObject, new Vector2(0, 100));
		UICamera.HostPress(first.gameObject, false);
		Assert.Equal(4, first.SocketValue);
		// The two remaining sockets fill by clicks, giving 4, 0, 2, which matches the solution.
		UICamera.HostClick(symbol(0).gameObject);
		UICamera.HostClick(symbol(2).gameObject);
		UICamera.HostClick(guess);
		Wait();
		WaitClosed();
		Assert.Empty(Host.Exceptions);
		Assert.Equal("Solved", fsm.ActiveStateName);
	}

	/// <summary>
	/// Presses the UIButton named Button plus the argument, then waits three seconds, twice the
	/// default, so a close and anything it starts have time to finish.
	/// </summary>
	static void Click(string button)
	{
		UICamera.HostClick(Play.All<UIButton>().First(b => b.name == "Button" + button).gameObject);
		Wait(3);
	}

	[Fact]
	public void ClosingAnUnsolvedPuzzleFiresFailedAndReopensItAsLeft()
	{
		Fresh.Engine();
		Play.NewGame();
		// The game view's private _tweenAlpha is read through SceneKit.Get. Its tweenFactor is 0
		// while a puzzle covers the HUD and 1 again once the puzzle closes.
		TweenAlpha hud = (TweenAlpha)SceneKit.Get(Play.All<MoM_GameViewManager>().Single(), "_tweenAlpha");
		PlayMakerFSM fsm = Open("DisplayLockPuzzle", @"""DifficultyMin"": 1, ""DifficultyMax"": 5, ""AbilityType"": ""Lore""");
		LockPuzzleView view = Play.All<LockPuzzleView>().Single();
		Assert.Equal(0f, hud.tweenFactor);
		Assert.Equal("\uF203", view.LabelAbilityType.text);
		Drag(Play.All<LockPuzzlePiece>().Single(p => p.PieceNum == 2), -200, 0);
		// Piece 2's single slide is counted in both the current and the total move labels.
		Assert.Equal("1", view.LabelCurMoves.text);
		Assert.Equal("1", view.LabelTotalMoves.text);

		// Hide before solving fires FAILED. The machine moves to Failed, the view is hidden and
		// the HUD tween returns to 1.
		Click("Hide");
		Assert.Equal("Failed", fsm.ActiveStateName);
		Assert.False(PuzzleViewController.IsVisible);
		Assert.Equal(1f, hud.tweenFactor);

		// Reopening from Failed puts the board back as it was left, with piece 2 in column 0. The
		// current count restarts at 0 while the total keeps the earlier 1.
		Reopen(fsm);
		view = Play.All<LockPuzzleView>().Single();
		Assert.Equal(0, Play.All<LockPuzzlePiece>().Single(p => p.PieceNum == 2).PiecePosX);
		Assert.Equal("0", view.LabelCurMoves.text);
		Assert.Equal("1", view.LabelTotalMoves.text);
		Assert.Empty(Host.Exceptions);
	}

	// A puzzle that the closing one's report starts (its machine goes on to it) stays open and reports in turn.
	[Fact]
	public void APuzzleStartedAsAnotherClosesStaysOpenAndReports()
	{
		Fresh.Engine();
		Play.NewGame();
		// Failed also runs a DisplaySlidePuzzle whose FailEvent is OPEN. Closing the lock enters
		// Failed, which opens the picture puzzle. Closing the picture then fires OPEN, and Failed
		// routes that back to Open and the lock.
		PlayMakerFSM fsm = Node("DisplayLockPuzzle", kLock, @"""actions"": [ { ""$type"": ""FENVIBEX.MoM.Actions.DisplaySlidePuzzle"", " + kPicture + @", ""FailEvent"": { ""name"": ""OPEN"" } } ], ");
		Wait();
		Reopen(fsm);
		Click("Hide");
		Assert.Equal("Failed", fsm.ActiveStateName);
		// The view stays visible because the picture puzzle opened as the lock closed.
		Assert.True(PuzzleViewController.IsVisible);
		Assert.Empty(Play.All<LockPuzzleView>());
		Assert.Single(Play.All<PicturePuzzleView>());

		// Closing the picture puzzle sends the machine back to the lock.
		Click("Hide");
		Assert.Equal("Open", fsm.ActiveStateName);
		Assert.Empty(Play.All<PicturePuzzleView>());
		Assert.Single(Play.All<LockPuzzleView>());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void IllegalMovesAreRefused()
	{
		Fresh.Engine();
		Play.NewGame();
		// Lock: a vertical piece does not slide sideways, nor past the piece below it; nothing is counted.
		Open("DisplayLockPuzzle", kLock);
		LockPuzzlePiece bar = Play.All<LockPuzzlePiece>().Single(p => p.PieceNum == 1);
		Drag(bar, 300, 0);
		Drag(bar, 0, -300);
		// Neither drag moved the piece: it stays at column 3, row 4, and no move is counted.
		Assert.Equal(3, bar.PiecePosX);
		Assert.Equal(4, bar.PiecePosY);
		Assert.Equal("0", Play.All<LockPuzzleView>().Single().LabelTotalMoves.text);
		Click("Hide");

		// Picture: a tile dropped on a tile that is not its neighbour goes back.
		Open("DisplaySlidePuzzle", kPicture);
		PicturePuzzlePiece corner = Play.All<PicturePuzzlePiece>().First(p => p.Index == 0);
		// Index 5 is not a neighbour of 0, so the corner tile keeps Index 0.
		Swap(corner, Play.All<PicturePuzzlePiece>().First(p => p.Index == 5));
		Assert.Equal(0, corner.Index);
		Click("Hide");

		// Tower: a piece under another cannot be taken, and a piece does not go onto a smaller one.
		Open("DisplayTowerPuzzle", @"""Size"": ""Height_4"", ""DifficultyMin"": 0, ""DifficultyMax"": 5, ""UseUniqueImage"": { ""value"": false }");
		TowerPuzzleZone[] zones = Play.All<TowerPuzzleZone>().OrderBy(z => z.name).ToArray();
		TowerPuzzlePiece under = Play.All<TowerPuzzlePiece>().Single(p => p.TowerPieceNum == 2);
		TowerPuzzlePiece big = Play.All<TowerPuzzlePiece>().Single(p => p.TowerPieceNum == 1);
		// Piece 2 lies under 0 in zone 0, and piece 1 would land on the smaller 0, so both moves
		// are refused. The zones keep [0,2] and [1,3].
		Swap(under, zones[2]);
		Swap(big, zones[0]);
		Assert.Equal(new[] { 0, 2 }, zones[0].GetTowerPieces());
		Assert.Equal(new[] { 1, 3 }, zones[1].GetTowerPieces());
		Click("Hide");

		// Code: a guess with an empty socket is not taken.
		Open("DisplayCodePuzzle", kCode);
		// Only one of the three sockets is filled, so the guess is refused and no attempt row is
		// created.
		UICamera.HostClick(Play.All<CodePuzzleCodePiece>().First(p => p.CodePieceValue == 4).gameObject);
		Click("AttemptGuess");
		Assert.Empty(Play.All<CodePuzzleGuessAttempt>());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TestPuzzleOpensARotatePuzzleFromItsFields()
	{
		Fresh.Engine();
		Play.NewGame();
		// After a Wait, the TestPuzzle component opens a rotate puzzle from these fields. It has
		// four dials. Dial 0 sits at 0 and the others at 60 or 300. Dial 0 has one -1 entry in
		// SymbolOrder, matching SolutionSymbolsHidden 1, and the other dials have two between
		// them, matching DialSymbolsHidden 2.
		FENVIBEX.Tests.TestPuzzle test = new GameObject("TestPuzzle").AddComponent<FENVIBEX.Tests.TestPuzzle>();
		test.PuzzleSkin = RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin.Metal;
		test.Difficulty = 3;
		test.SymbolsUsed = 3;
		test.DialSymbolsHidden = 2;
		test.SolutionSymbolsHidden = 1;
		Wait();
		RotatePuzzleDial[] dials = Play.All<RotatePuzzleDial>().OrderBy(d => d.Index).ToArray();
		Assert.Equal(4, dials.Length);
		Assert.Equal(0, (int)dials[0].Orientation);
		Assert.All(dials.Skip(1), d => Assert.Contains((int)d.Orientation, new[] { 60, 300 }));
		Assert.Equal(1, dials[0].SymbolOrder.Count(v => v == -1));
		Assert.Equal(2, dials.Skip(1).Sum(d => d.SymbolOrder.Count(v => v == -1)));
		Assert.Contains(dials[0].Symbols, s => s.spriteName == "Rotate_Metal_Center");
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void PuzzlesInProgressAreSavedWithTheGameAndComeBackOnContinue()
	{
		// Fresh.Engine returns the data directory, which is reused after the restart below.
		string dir = Fresh.Engine();
		Play.NewGame();
		// Ending the phase first reaches the investigator phase, outside which
		// NoSaveIsWrittenOutsideTheInvestigatorPhase shows no save is written.
		Play.EndPhase();
		Wait();
		PlayMakerFSM lockFsm = Open("DisplayLockPuzzle", kLock);
		Drag(Play.All<LockPuzzlePiece>().Single(p => p.PieceNum == 2), -200, 0);
		Click("Hide");
		PlayMakerFSM codeFsm = Open("DisplayCodePuzzle", kCode);
		for (int i = 0; i < 3; i++)
		{
			// Three 1s fill the sockets, and the guess is made so that an attempt row exists to be
			// saved.
			UICamera.HostClick(Play.All<CodePuzzleCodePiece>().First(p => !p.IsSocketed && p.CodePieceValue == 1).gameObject);
		}
		Click("AttemptGuess");
		Click("Hide");
		PlayMakerFSM pictureFsm = Open("DisplaySlidePuzzle", kPicture);
		Swap(Play.All<PicturePuzzlePiece>().First(p => p.Index == 0), Play.All<PicturePuzzlePiece>().First(p => p.Index == 1));
		Click("Hide");
		PlayMakerFSM towerFsm = Open("DisplayTowerPuzzle", kTower);
		Swap(Play.All<TowerPuzzlePiece>().Single(p => p.TowerPieceNum == 0), Play.All<TowerPuzzleZone>().OrderBy(z => z.name).Last());
		Click("Hide");
		GameController.Save();
		Wait();
		Assert.True(GameSerializer.DoesSaveFileExist());

		// After a restart, the continued game's scene holds the same nodes.
		Host.Reset();
		Host.SetDataPath(dir);
		Player.Boot();
		// The scene builder is wrapped so that building the variant scene also rebuilds the four
		// nodes with the same actions. The captured machine variables are reassigned, so the
		// Reopen calls below act on the new machines.
		Action<string> build = Host.SceneBuilder;
		Host.SceneBuilder = name =>
		{
			build(name);
			if (GameScene.IsVariantScene(name))
			{
				lockFsm = Node("DisplayLockPuzzle", kLock);
				codeFsm = Node("DisplayCodePuzzle", kCode);
				pictureFsm = Node("DisplaySlidePuzzle", kPicture);
				towerFsm = Node("DisplayTowerPuzzle", kTower);
			}
		};
		Assert.Equal(ErrorCode.NO_ERROR, Play.Find<TransitionController>().TransitionToSavedGameScreen());
		Player.Type("TransitionController.LoadGameScene");
		Reopen(lockFsm);
		// Piece 2 is back at column 0 and the total is 1, the same as before saving.
		Assert.Equal(0, Play.All<LockPuzzlePiece>().Single(p => p.PieceNum == 2).PiecePosX);
		Assert.Equal("1", Play.All<LockPuzzleView>().Single().LabelTotalMoves.text);
		Click("Hide");
		Reopen(codeFsm);
		Assert.Equal(new[] { 1, 1, 1 }, Play.All<CodePuzzleGuessAttempt>().Single().GetComponentsInChildren<CodePuzzleCodePiece>().Select(p => p.CodePieceValue));
		Click("Hide");
		Reopen(pictureFsm);
		// Starting numbers by index after the 0-1 swap. These match only if both the shuffle and
		// the swap were restored.
		Assert.Equal(new[] { 4, 1, 2, 0, 5, 3 }, Play.All<PicturePuzzlePiece>().OrderBy(p => p.Index).Select(p => p.StartingPieceNum));
		Click("Hide");
		Reopen(towerFsm);
		// Piece 0 left zone 0 for the last zone, giving "2", "1,3", "0", with one move counted.
		Assert.Equal(new[] { "2", "1,3", "0" }, Play.All<TowerPuzzleZone>().OrderBy(z => z.name).Select(z => string.Join(",", z.GetTowerPieces())));
		Assert.Equal("1", Play.All<TowerPuzzleView>().Single().LabelTotalMoves.text);
		Assert.Empty(Host.Exceptions);
	}
}
