/*
 * Checks that loading a scenario scene directly either builds a playable debug game from the
 * scene's name or, for a scene with no scenario, reports an error and builds nothing. Both tests
 * boot the player before loading the scene and settle afterwards. Both end by requiring that
 * Host.Exceptions stayed empty.
 */
using System;
using System.IO;
using System.Linq;
using FENVIBEX.MoM;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// A scenario scene loaded directly (the editor's path) builds its debug game from the scene's name.
public class DebugGameTests
{
	[Fact]
	public void ScenarioSceneLoadedDirectlyBuildsAndRunsItsDebugGame()
	{
		Fresh.Engine();
		Player.Boot();
		SceneManager.LoadScene("Manor_A");
		Player.Settle();

		Assert.True(GameData.IsDebugGame);
		Assert.Equal(1, GameData.Scenario.Id);
		Assert.Equal("Manor_A", GameData.ScenarioVariant.SceneName);
		// The game's investigators must be exactly the first two in the database, in database
		// order.
		Assert.Equal(MoMDBManager.DB.Investigators.Take(2), MoM_InvestigatorManager.Investigators);
		Assert.NotEmpty(GameData.Scenario.GeneratedStartingItems);
		Assert.All(GameData.Scenario.GeneratedStartingItems, item => Assert.True(MoM_ItemManager.IsItemInPlay(item)));
		Assert.Contains(Host.AnalyticsEvents, e => e.name == "StartNewScenario" && (string)e.data["Variant"] == "Manor_A");
		GameController.EndCurrentPhase();
		Player.Settle();
		Assert.Equal(GamePhase.Investigator, GameController.CurrentPhase);
		Assert.Equal(1, GameData.Round);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ASceneNoScenarioHasLogsTheErrorAndBuildsNoGame()
	{
		Fresh.Engine();
		Player.Boot();
		SceneManager.LoadScene("Nowhere");
		Player.Settle();
		// Console output goes to a StringWriter only while the GameData component is added and
		// settled, so the log captures the error that component reports. The original writer is
		// restored before anything is asserted.
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		new GameObject("GameData").AddComponent<GameData>();
		Player.Settle();
		Console.SetOut(console);

		Assert.Contains("[Error] Unable to find the scenario/variant associated with this scene!", log.ToString());
		Assert.False(GameData.IsInitialized);
		Assert.Empty(Host.Exceptions);
	}
}
