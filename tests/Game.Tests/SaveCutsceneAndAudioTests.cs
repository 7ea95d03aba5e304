/*
 * Covers saving and loading, cutscenes, audio and analytics. The game is driven through
 * Player.Type, which calls a named handler and returns text that the tests search. The tests then
 * inspect the SavedGame folder, Host.AnalyticsEvents and the audio sources. Reboot resets the host
 * but points it at the same data directory, so saved files and preferences carry across as in a
 * restart. NewGame repeats Play.NewGame's taps but lets a test act just before the final tap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

// Save and load, cutscenes, audio and analytics.
public class SaveCutsceneAndAudioTests
{
	static void Boot()
	{
		// StoreStandIn is reset before every boot, and the boot itself must report success.
		StoreStandIn.Reset();
		Assert.True(Player.Boot());
	}

	static void Reboot(string dir)
	{
		Host.Reset();
		Host.SetDataPath(dir);
		Boot();
	}

	static string SaveDir()
	{
		// The tests list this folder's files to see exactly what a save wrote or removed.
		return Path.Combine(Application.persistentDataPath, "SavedGame");
	}

	// Play.NewGame's taps up to its prologue: title → setup → the Manor → two investigators → loading screen → (beforeTap) → a tap on Begin, given twice before the scene changes.
	static string NewGame(Action beforeTap = null)
	{
		Boot();
		Player.Type("TransitionController.TransitionToSetup");
		Player.Type("SetupViewController.ContinueFromScenario");
		foreach (InvestigatorSelectionSlot slot in Play.All<InvestigatorSelectionSlot>().Take(2))
		{
			UICamera.HostClick(slot.MyButton.gameObject);
		}
		Player.Type("SetupViewController.ContinueFromInvestigator");
		Player.Type("TransitionController.TransitionToLoadingScreen");
		// The loading screen must already show a background texture before Begin is tapped.
		Assert.NotNull(Play.Find<TransitionController>().TextureBackground.mainTexture);
		beforeTap?.Invoke();
		// LoadGameScene is called directly once and then typed once more, so Begin arrives twice
		// before the scene changes. The returned text is what the second call showed.
		Play.Find<TransitionController>().LoadGameScene();
		return Player.Type("TransitionController.LoadGameScene");
	}

	[Fact]
	public void PrologueTellsItsStoryWithNarrationAndTwoTapsBeginTheGame()
	{
		Fresh.Engine();
		string shown = NewGame();

		Assert.Contains("CoE_Prologue(Clone)/TableStoryLabels/MNR_PROLOGUE_1: The invitation was written in a shaking hand.", shown);
		MoM_CutsceneItem item = CutsceneController.Instance.UIRoot.GetComponentInChildren<MoM_CutsceneItem>();
		Assert.All(item.StoryLabels, l => Assert.Equal(1f, l.alpha));
		Assert.True(CutsceneController.Instance.CutsceneAudio.IsPlaying);
		Assert.Equal("Prologue_EN", CutsceneController.Instance.CutsceneAudio.GetComponent<AudioSource>().clip.name);

		// The first tap only reveals the begin prompt. The scenario is chosen, but no
		// StartNewScenario event has been reported yet.
		Assert.Contains("Cutscene/LabelBeginScenario: Tap to begin", Player.Type("MoM_CutsceneController.OnCutsceneTapped"));
		Assert.Equal(1, GameData.Scenario.Id);
		Assert.DoesNotContain(Host.AnalyticsEvents, e => e.name == "StartNewScenario");

		Player.Type("MoM_CutsceneController.OnCutsceneTapped");
		Assert.False(CutscenePlaying());
		// Begin was tapped twice before the scene changed: the game begins once.
		(string name, Dictionary<string, object> data) started = Host.AnalyticsEvents.Single(e => e.name == "StartNewScenario");
		Assert.Equal("MNR", started.data["Scenario"]);
		Assert.Equal(GameData.ScenarioVariant.SceneName, started.data["Variant"]);
	}

	[Fact]
	public void APrologueWhosePrefabIsMissingIsPassedOverAndTheGameBegins()
	{
		Fresh.Engine();
		// The prologue prefab is removed just before the tap, so the game goes straight to the
		// Setup phase and still reports its start exactly once.
		NewGame(() => Scenes.Prefabs.Remove(MoM_CutsceneController.GetPrefabResourcePathForCutscene(GameData.Scenario.PrologueCutscene)));
		Assert.Single(Host.AnalyticsEvents, e => e.name == "StartNewScenario");
		Assert.Equal(GamePhase.Setup, GameController.CurrentPhase);
		Assert.Empty(Host.Exceptions);
	}

	static bool CutscenePlaying()
	{
		// Instance is checked first because the controller can be gone once the cutscene ends.
		return CutsceneController.Instance != null && CutsceneController.Instance.CutsceneAudio.IsPlaying;
	}

	[Fact]
	public void NarrationFallsBackToEnglishAndStaysSilentWhenOff()
	{
		Fresh.Engine();
		// The language is set before booting so that the prologue picks it up.
		FENVIBEXPlayerPrefs.SetString("PREF_LANGUAGE", "fr");
		NewGame();
		// The Manor has no French narration: the English clip plays.
		Assert.Equal("Prologue_EN", CutsceneController.Instance.CutsceneAudio.GetComponent<AudioSource>().clip.name);

		// A fresh engine between the two halves keeps the French setting from carrying into the
		// narration check.
		Fresh.Engine();
		FENVIBEXPlayerPrefs.SetBool("PREF_NARRATION", false);
		NewGame();
		Assert.False(CutsceneController.Instance.CutsceneAudio.IsPlaying);
	}

	[Fact]
	public void AnEndingCutsceneReportsTheGameAndReturnsToTheTitle()
	{
		Fresh.Engine();
		StoreStandIn.Reset();
		Play.NewGame();
		// Losing and confirming plays the death cutscene. Two taps then return to the title,
		// reporting EndScenario and one InvestigatorUsed event per investigator in party order.
		Player.Type("MoM_InGameMenuManager.LoseScenarioClicked");
		string shown = Player.Type("MoM_InGameMenuManager.ConfirmationConfirm");
		Assert.Contains("All_InvestigatorDeath(Clone)/TableStoryLabels/CUTSCENE_INVESTIGATOR_DEATH_1: The last lamp goes out.", shown);
		Assert.Equal("InvestigatorDeath_EN", CutsceneController.Instance.CutsceneAudio.GetComponent<AudioSource>().clip.name);
		Assert.Contains("Tap to continue", Player.Type("MoM_CutsceneController.OnCutsceneTapped"));
		Player.Type("MoM_CutsceneController.OnCutsceneTapped");

		Assert.Equal("TitleScreen", SceneManager.GetActiveScene().name);
		Dictionary<string, object> ended = Host.AnalyticsEvents.Single(e => e.name == "EndScenario").data;
		Assert.Equal("All_InvestigatorDeath", ended["Result"]);
		Assert.Equal("MNR", ended["Scenario"]);
		Assert.Equal(MoM_InvestigatorManager.Investigators.Select(i => (object)i.Name.Key), Host.AnalyticsEvents.Where(e => e.name == "InvestigatorUsed").Select(e => e.data["Investigator"]));
	}

	[Fact]
	public void NoSaveIsWrittenOutsideTheInvestigatorPhase()
	{
		Fresh.Engine();
		StoreStandIn.Reset();
		Play.NewGame();
		Assert.NotEqual(GamePhase.Investigator, GameController.CurrentPhase);
		Assert.Contains("This command cannot be executed right now", Player.Type("cl_save"));
		Player.Type("MoM_InGameMenuManager.ShowMenu");
		Assert.Contains("ButtonSaveAndQuit is not available", Player.Type("MoM_InGameMenuManager.QuitScenarioClicked"));
		// Neither attempt wrote anything: only the Log file exists.
		Assert.Equal(new[] { "Log" }, Directory.GetFiles(SaveDir()).Select(Path.GetFileName));
	}

	[Fact]
	public void TitleSoundsPlayAndAmbientLoopsCrossFadeUnlessTurnedOff()
	{
		Fresh.Engine();
		Boot();
		AudioController audio = GameObject.Find("AudioController").GetComponent<AudioController>();
		AudioSource[] loops = audio.GetComponents<AudioSource>();

		Player.Type("TransitionController.TransitionToSetup");
		// Exactly one loop source plays at a time, so Single also checks that the previous track
		// stopped.
		Assert.Equal("Setup_01", loops.Single(s => s.isPlaying).clip.name);
		Player.Type("TransitionController.TransitionToTitle");
		AudioSource main = loops.Single(s => s.isPlaying);
		Assert.Equal("MainMenu_01", main.clip.name);
		Assert.Equal(1f, main.volume);

		// A track asked for while another still fades in takes its place in that fade; a track played once ends.
		AudioController.PlayAmbient(LoopID.Ambient_Setup);
		AudioController.PlayAmbient(LoopID.Ambient_MainMenu);
		Player.Settle();
		main = loops.Single(s => s.isPlaying);
		Assert.Equal("MainMenu_01", main.clip.name);
		Assert.Equal(1f, main.volume);
		// Passing false plays the track once, and after 20 frames no loop is playing.
		AudioController.PlayAmbient(LoopID.Ambient_GameViewAtmosphere, false);
		Host.RunFrames(20);
		Assert.DoesNotContain(loops, s => s.isPlaying);

		Player.Type("MenuOptions.Show");
		MenuOptions options = GameObject.Find("TitleScreen/TitleScreenView/Options").GetComponent<MenuOptions>();
		((UIToggle)SceneKit.Get(options, "ToggleMusic")).value = false;
		Player.Type("MenuOptions.OnToggleMusicChanged");
		Assert.All(loops, s => Assert.Equal(0f, s.volume));
		AudioController.FXVolumeDown();
		// The effect source drops to 0.95, checked to three places, while every loop stays at 0,
		// so music and effect volumes are kept apart.
		Assert.Equal(0.95f, audio.AudioSourceFx.volume, 3);
		Assert.All(loops, s => Assert.Equal(0f, s.volume));

		// A click's sound: heard with sound effects on, silent with them off.
		AudioController.PlaySound(SoundID.UI_Button1);
		Assert.True(audio.AudioSourceFx.isPlaying);
		audio.AudioSourceFx.Stop();
		((UIToggle)SceneKit.Get(options, "ToggleSoundFX")).value = false;
		Player.Type("MenuOptions.OnToggleSoundFxChanged");
		AudioController.PlaySound(SoundID.UI_Button1);
		Assert.False(audio.AudioSourceFx.isPlaying);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnOldPlayerPrefsSaveMovesIntoTheDataFileOnceAndAMissingScenarioIsALoadError()
	{
		string dir = Fresh.Engine();
		// These old preferences are set before Boot, and the boot moves them into the data file.
		FENVIBEXPlayerPrefs.SetString("PREF_KEY_SCENARIO", "SCENARIO_MANOR");
		FENVIBEXPlayerPrefs.SetString("PREF_KEY_SCENARIO_VARIANT", "Manor_B");
		FENVIBEXPlayerPrefs.SetString("PREF_KEY_INVESTIGATORS", "INV_CORA_LINDEN,INV_ADA_WHITLOCK");
		Boot();
		File.WriteAllBytes(Path.Combine(SaveDir(), "MoM_SaveGame"), new byte[0]);
		GameDataModel migrated = GameData.LoadSavedGameData();
		Assert.Equal("Manor_B", migrated.GameVariant.SceneName);
		// Investigators come back in the order they were stored, with ids 3 and 1.
		Assert.Equal(new[] { 3, 1 }, migrated.Investigators.Select(i => i.Id));

		// Booting again keeps the data file as it is.
		FENVIBEXPlayerPrefs.SetString("PREF_KEY_SCENARIO", "SCENARIO_NOWHERE");
		Reboot(dir);
		Assert.Equal(1, GameData.LoadSavedGameData().GameScenario.Id);

		// Clearing removes every file in the folder, after which continuing reports LOAD_ERROR.
		GameData.ClearSavedGameData();
		Assert.Empty(Directory.GetFiles(SaveDir()));
		Assert.Contains("= LOAD_ERROR", Player.Type("TransitionController.TransitionToSavedGameScreen"));

		// With the data file gone, the next boot migrates again; its scenario is unknown.
		Reboot(dir);
		File.WriteAllBytes(Path.Combine(SaveDir(), "MoM_SaveGame"), new byte[0]);
		Assert.Contains("= LOAD_ERROR", Player.Type("TransitionController.TransitionToSavedGameScreen"));
	}

	[Fact]
	public void ASaveAndQuitInTheInvestigatorPhaseIsContinuedFromTheTitleAfterARestart()
	{
		string dir = Fresh.Engine();
		StoreStandIn.Reset();
		Play.NewGame();
		Play.EndPhase();
		int[] party = MoM_InvestigatorManager.Investigators.Select(i => i.Id).ToArray();
		GameData.AddThreat(2);
		Player.Type("MoM_InGameMenuManager.ShowMenu");
		Player.Type("MoM_InGameMenuManager.QuitScenarioClicked");
		Player.Type("MoM_InGameMenuManager.ConfirmationConfirm");
		// An ordinal sort keeps this list in a fixed order: GameData.dat, then Log, then
		// MoM_SaveGame.
		Assert.Equal(new[] { "GameData.dat", "Log", "MoM_SaveGame" }, Directory.GetFiles(SaveDir()).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));

		Host.Reset();
		Host.SetDataPath(dir);
		// Continuing after the reset restores the phase, round 1, the 2 added threat and the same
		// two investigators in the same order.
		Assert.Equal(ErrorCode.NO_ERROR, Play.Continue());
		Assert.True(GameData.IsSavedGame);
		Assert.Equal(GamePhase.Investigator, GameController.CurrentPhase);
		Assert.Equal(1, GameData.Round);
		Assert.Equal(2, GameData.TotalThreat);
		Assert.Equal(2, party.Length);
		Assert.Equal(party, MoM_InvestigatorManager.Investigators.Select(i => i.Id));
	}

	[Fact]
	public void ASaveThatCannotBeReadEndsItsLoadAndTheNextGameStillSaves()
	{
		Fresh.Engine();
		StoreStandIn.Reset();
		Play.NewGame();
		Play.EndPhase();
		Player.Type("MoM_InGameMenuManager.ShowMenu");
		Player.Type("MoM_InGameMenuManager.QuitScenarioClicked");
		Player.Type("MoM_InGameMenuManager.ConfirmationConfirm");
		string save = Path.Combine(SaveDir(), "MoM_SaveGame");
		// The save is replaced with a zero-byte file. Continue still returns NO_ERROR; the
		// game-over path then deletes the file, and the next game writes a new one.
		File.WriteAllBytes(save, new byte[0]);

		// The damaged save fails to load; the player ends that game and the next one is saved.
		Assert.Equal(ErrorCode.NO_ERROR, Play.Continue());
		Player.Type("MoM_InGameMenuManager.ShowMenu");
		Player.Type("MoM_InGameMenuManager.GameOverClicked");
		Player.Type("MoM_InGameMenuManager.ConfirmationConfirm");
		Assert.False(File.Exists(save));
		Play.NewGame();
		Play.EndPhase();
		Player.Type("MoM_InGameMenuManager.ShowMenu");
		Player.Type("MoM_InGameMenuManager.QuitScenarioClicked");
		Player.Type("MoM_InGameMenuManager.ConfirmationConfirm");
		Assert.True(File.Exists(save));
	}
}
