/*
 * Boots the game from scratch for each test and checks what the title screen depends on: the
 * language setting, the database, localization, per-scenario language support and the store's
 * products. Each test calls Fresh.Engine first and then the shared Boot helper. The second test
 * drives the running title screen through Player.Type, which returns the text shown after the
 * typed line. It covers both a handler invocation and a console command that the title screen
 * refuses.
 */
using System.IO;
using System.Linq;
using FENVIBEX.Common;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

// The start boots from "Start" to "TitleScreen" through the game's own code, and typed lines reach it.
public class BootTests
{
	static void Boot()
	{
		StoreStandIn.Reset();
		Assert.True(Player.Boot());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void BootReachesTheTitleScreenWithDataLanguageAndStoreReady()
	{
		Fresh.Engine();
		// The regional code stored before boot is expected to come back as "en" afterwards, so
		// boot rewrites the stored value.
		FENVIBEXPlayerPrefs.SetString("PREF_LANGUAGE", "en-US");
		Boot();

		Assert.Equal("TitleScreen", SceneManager.GetActiveScene().name);
		Assert.Equal("en", FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE"));
		Assert.True(MoMDBManager.IsInitialized);
		Assert.Equal("English", Localization.language);
		// A result that differs from the key itself shows that the English table has an entry for
		// it.
		Assert.NotEqual("UI_LOADING", Localization.Get("UI_LOADING"));

		string languages = Path.Combine(Application.streamingAssetsPath, "AssetBundles", Version.RawVersion, "localization", "languages");
		foreach (Scenario scenario in MoMDBManager.DB.GetAvailableScenarios(false))
		{
			// For every available scenario, its text and audio language lists must equal those in
			// the SCENARIO_<id>_LANGUAGE_SUPPORT asset under the versioned localization/languages
			// folder.
			ScenarioLanguageSupport support = (ScenarioLanguageSupport)AssetFiles.Load(Path.Combine(languages, "SCENARIO_" + scenario.Id + "_LANGUAGE_SUPPORT"), typeof(ScenarioLanguageSupport));
			Assert.Equal(support.TextLanguagesSupported, scenario.TextLanguagesSupported);
			Assert.Equal(support.AudioLanguagesSupported, scenario.AudioLanguagesSupported);
		}

		IAPManager store = PersistantGameObject.Instance.IAPManager;
		string[] skus = MoMDBManager.DB.GetIAPSKUs().ToArray();
		Assert.NotEmpty(skus);
		foreach (string sku in skus)
		{
			Assert.NotNull(StoreStandIn.GetProduct(sku));
			Assert.False(store.HasPurchased(sku));
		}
	}

	[Fact]
	public void TypedLinesReachATitleHandlerAndTheCommandLine()
	{
		Fresh.Engine();
		Boot();

		string shown = Player.Type("MenuOptions.Show");
		Assert.Contains("Options/LabelSelectedLanguage: English", shown);
		Assert.NotNull(GameObject.Find("TitleScreen/TitleScreenView/Options").GetComponent<MenuOptions>());

		// At the title screen this console command is refused with a message rather than throwing,
		// which the following Host.Exceptions check confirms.
		Assert.Contains("This command cannot be executed right now", Player.Type("cl_save"));
		Assert.Empty(Host.Exceptions);
	}
}
