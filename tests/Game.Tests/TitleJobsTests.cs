/*
 * Drives the title screen through the handlers its buttons and the engine call, and checks what is
 * then visible, saved, played or opened. Each test starts with Boot, which prepares a directory,
 * resets StoreStandIn, writes the language preference and reloads the user collection, so no test
 * depends on another's state. The helpers find components under the TitleScreen object, even
 * inactive ones, read private members by name through SceneKit, and page the setup list to a named
 * scenario. Most tests end by requiring Host.Exceptions to be empty, so an exception the engine
 * caught during a handler still fails the test.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The title screen's jobs, each from the start's title screen through the handler a click or the engine calls.
public class TitleJobsTests
{
	/// <summary>
	/// The language preference is written before Player.Boot so that the start reads it; the French
	/// paging test depends on this. The returned directory lets the options test start a second
	/// time on the same saved data.
	/// </summary>
	static string Boot(string language = "en")
	{
		string dir = Fresh.Engine();
		StoreStandIn.Reset();
		FENVIBEXPlayerPrefs.SetString("PREF_LANGUAGE", language);
		Assert.True(Player.Boot());
		// The database (and so the collection read against it) stays for the process; a fresh start reads this run's collection.
		UserCollectionManager.LoadUserCollection();
		return dir;
	}

	/// <summary>
	/// Passing true includes inactive children, so views hidden by a transition are still found.
	/// The search starts at TitleScreen, so a component outside it is never returned.
	/// </summary>
	static T Get<T>() where T : Component
	{
		return GameObject.Find("TitleScreen").GetComponentInChildren<T>(true);
	}

	/// <summary>
	/// The named member may be declared as a component or as a GameObject, and both are turned into
	/// the GameObject whose activeSelf the tests check. A member of any other type makes the cast
	/// throw.
	/// </summary>
	static GameObject Field(object target, string name)
	{
		object value = SceneKit.Get(target, name);
		return value is Component ? ((Component)value).gameObject : (GameObject)value;
	}

	/// <summary>
	/// First throws when no scenario has the key, so a misspelled key fails the test here instead
	/// of giving null later.
	/// </summary>
	static Scenario ScenarioNamed(string key)
	{
		return MoMDBManager.DB.GetAvailableScenarios(false).First(s => s.Name.Key == key);
	}

	/// <summary>
	/// Paging wraps, so every listed scenario is reached from any start, but a key that is not in
	/// the list never ends the loop.
	/// </summary>
	static ScenarioSelectionController SetupOn(string key)
	{
		Player.Type("TransitionController.TransitionToSetup");
		ScenarioSelectionController scenarios = Get<ScenarioSelectionController>();
		while (scenarios.SelectedScenario.Name.Key != key)
		{
			Player.Type("ScenarioSelectionController.PageNext");
		}
		return scenarios;
	}

	/// <summary>
	/// Returns every AudioSource on AudioController. Playing calls Single on these, so it throws
	/// unless exactly one loop is playing, which also checks that the two ambient loops never
	/// overlap.
	/// </summary>
	static AudioSource[] Loops()
	{
		return GameObject.Find("AudioController").GetComponents<AudioSource>();
	}

	static string Playing()
	{
		return Loops().Single(a => a.isPlaying).clip.name;
	}

	[Fact]
	public void TitleAndSetupSwapBehindTheBlackFadeAndChangeTheAmbientLoop()
	{
		Boot();
		TransitionController transition = Get<TransitionController>();
		Player.Type("TransitionController.TransitionToSetup");
		Assert.True(transition.SetupView.activeSelf);
		Assert.False(transition.TitleScreenView.activeSelf);
		Assert.False(transition.SpriteBlackMask.gameObject.activeSelf);
		Assert.Equal("Setup_01", Playing());

		Player.Type("TransitionController.TransitionToTitle");
		Assert.True(transition.TitleScreenView.activeSelf);
		Assert.False(transition.SetupView.activeSelf);
		Assert.Equal("MainMenu_01", Playing());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ScenarioPagesWrapAndShowEachScenariosTextPipsLockAndLanguageWarning()
	{
		// Output printed during Boot is captured to show that no scenario-select text appears
		// while the title screen is up. Out is restored before the transition, whose text is taken
		// from Player.Type's return value instead.
		StringWriter screen = new StringWriter();
		Player.Out = screen;
		Boot("fr");
		Player.Out = System.Console.Out;
		Assert.DoesNotContain("ScenarioSelect/", screen.ToString());
		string shown = Player.Type("TransitionController.TransitionToSetup");
		ScenarioSelectionController scenarios = Get<ScenarioSelectionController>();
		Assert.Equal("SCENARIO_MANOR", scenarios.SelectedScenario.Name.Key);
		Assert.Contains("ScenarioSelect/ScenarioTitle: " + Localization.Get("SCENARIO_MANOR"), shown);
		Assert.Contains("ScenarioTimeLength: " + Localization.Format("SETUP_TIME_ESTIMATE", 60, 90), shown);
		// The manor shows two of its five difficulty pips at full alpha and the other three at
		// zero.
		Assert.Equal(new[] { 1f, 1f, 0f, 0f, 0f }, scenarios.DifficultySprites.Select(s => s.alpha));
		Assert.False(Field(scenarios, "LabelLanguageWarning").activeSelf);
		Assert.False(scenarios.LockIcon.gameObject.activeSelf);

		// PagePrev from the first scenario wraps to the observatory. It shows the language warning
		// and the lock, and needs a product instead of a sale, so no price is shown.
		Player.Type("ScenarioSelectionController.PagePrev");
		Assert.Equal("SCENARIO_OBSERVATORY", scenarios.SelectedScenario.Name.Key);
		Assert.True(Field(scenarios, "LabelLanguageWarning").activeSelf);
		Assert.True(scenarios.LockIcon.gameObject.activeSelf);
		Assert.True(scenarios.ScenarioBrokenMirror.gameObject.activeSelf);
		Assert.True(Field(scenarios, "DLCProductRequired").activeSelf);
		Assert.False(Field(scenarios, "LabelDLCPrice").activeSelf);

		// Two steps forward from the observatory wrap past the manor to the lighthouse, a scenario
		// sold in the app. It shows a banner and a price, the price text matching what the IAP
		// manager reports for its SKU.
		Player.Type("ScenarioSelectionController.PageNext");
		Player.Type("ScenarioSelectionController.PageNext");
		Assert.Equal("SCENARIO_LIGHTHOUSE", scenarios.SelectedScenario.Name.Key);
		Assert.True(scenarios.LockIcon.gameObject.activeSelf);
		Assert.True(Field(scenarios, "DLCBanner").activeSelf);
		Assert.True(Field(scenarios, "LabelDLCPrice").activeSelf);
		Assert.False(Field(scenarios, "DLCProductRequired").activeSelf);
		Assert.Equal(PersistantGameObject.Instance.IAPManager.GetPriceString(scenarios.SelectedScenario.GetSKU()), ((UILabel)SceneKit.Get(scenarios, "LabelDLCPrice")).text);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void QuickSelectSortsByEachOrderAndATileTapLoadsThatScenario()
	{
		Boot();
		Player.Type("TransitionController.TransitionToSetup");
		Player.Type("MoM_QuickSelectView.Show");
		MoM_QuickSelectView view = Get<MoM_QuickSelectView>();
		MoM_ScenarioMiniView[] tiles = view.ScenarioTable.GetComponentsInChildren<MoM_ScenarioMiniView>(true);
		// Expected tile order for each sort key, written as the part of each name key after its
		// first nine characters, so SCENARIO_MANOR becomes MANOR. The tile array is read only
		// once, so each sort has to reassign the tiles' models in place.
		Dictionary<string, string> orders = new Dictionary<string, string>
		{
			{ "UI_SORT_ALPHABETICAL", "OBSERVATORY LIGHTHOUSE MANOR" },
			{ "UI_SORT_DIFFICULTY_LOW", "MANOR LIGHTHOUSE OBSERVATORY" },
			{ "UI_SORT_DIFFICULTY_HIGH", "OBSERVATORY LIGHTHOUSE MANOR" },
			{ "UI_SORT_LENGTH_LOW", "MANOR LIGHTHOUSE OBSERVATORY" },
			{ "UI_SORT_LENGTH_HIGH", "OBSERVATORY LIGHTHOUSE MANOR" },
			{ "UI_SORT_RELEASE", "MANOR LIGHTHOUSE OBSERVATORY" },
		};
		foreach (KeyValuePair<string, string> order in orders)
		{
			view.FilterPopupList.value = order.Key;
			Assert.Equal(order.Value, string.Join(" ", tiles.Select(t => t.Model.Name.Key.Substring(9))));
			Assert.Equal(Localization.Get(order.Key), view.LabelCurFilter.text);
		}
		// Checked after the last order, the release sort, where the manor tile is the only
		// unlocked one.
		Assert.Equal(new[] { false, true, true }, tiles.Select(t => t.LockedImage.activeSelf));

		view.FilterPopupList.value = "UI_SORT_LENGTH_LOW";
		// In length-low order the middle tile is the lighthouse, with its 90 to 120 estimate, and
		// the last is the observatory. Tapping that tile must select it in setup and close the
		// quick select.
		Assert.Equal(Localization.Format("UI_TIME_ESTIMATE", 90, 120), tiles[1].LabelTimeLength.text);
		tiles[2].OnClicked();
		Player.Settle();
		Assert.Equal("SCENARIO_OBSERVATORY", Get<ScenarioSelectionController>().SelectedScenario.Name.Key);
		Assert.False(view.gameObject.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnInAppScenarioIsRefusedUntilTheStoreCompletesAPurchaseATestMarkedPaid()
	{
		Boot();
		ScenarioSelectionController scenarios = SetupOn("SCENARIO_LIGHTHOUSE");
		GameObject investigators = Get<InvestigatorSelectionManager>().gameObject;
		// While the lighthouse is still locked, continuing must not open investigator selection.
		Player.Type("SetupViewController.ContinueFromScenario");
		Assert.False(investigators.activeSelf);
		// The store refuses the unpaid purchase: the scenario stays locked.
		Player.Type("ScenarioSelectionController.OnPurchaseButtonClicked");
		Assert.True(Field(scenarios, "DLCPurchase").activeSelf);
		Assert.True(scenarios.LockIcon.gameObject.activeSelf);

		// Once the SKU is marked paid, the same click succeeds. The input blocker is still up
		// three frames in, and is down once the engine settles.
		StoreStandIn.MarkPaid(scenarios.SelectedScenario.GetSKU());
		scenarios.OnPurchaseButtonClicked();
		Host.RunFrames(3);
		Assert.True(scenarios.InputBlocker.activeSelf);
		Player.Settle();
		Assert.False(scenarios.InputBlocker.activeSelf);
		Assert.False(Field(scenarios, "DLCPurchase").activeSelf);
		Player.Type("SetupViewController.ContinueFromScenario");
		Assert.True(investigators.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ProductRequiredPopupShowsTheProductsNameAndImageThenCloses()
	{
		Boot();
		ScenarioSelectionController scenarios = SetupOn("SCENARIO_OBSERVATORY");
		// The observatory needs a product, not a purchase, so the button opens the
		// product-required popup, which names EXP01 and shows its image.
		Player.Type("ScenarioSelectionController.OnPurchaseButtonClicked");
		Assert.True(scenarios.ProductRequiredTween.gameObject.activeSelf);
		Assert.Equal(Localization.Format("UI_PROD_REQ_1", Localization.Get("PRODUCT_NAME_EXP01")), scenarios.LabelRequired_1.text);
		Assert.Equal("EXP01", scenarios.RequiredProductImage.mainTexture.name);

		Player.Type("ScenarioSelectionController.CloseRequiredProductPopup");
		Assert.False(scenarios.ProductRequiredTween.gameObject.activeSelf);
		Assert.False(scenarios.InputBlocker.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void RestoreIsPendingThenFailsWithItsCodeOrTimesOutWhenTheStoreNeverAnswers()
	{
		Boot();
		ScenarioSelectionController scenarios = SetupOn("SCENARIO_LIGHTHOUSE");
		RestorePurchaseDialog dialog = scenarios.RestorePurchaseView;
		Assert.True(Field(scenarios, "DLCRestorePurchases").activeSelf);
		// Right after a reset the store is unavailable. The status first reads pending, then the
		// failure text with the integer code of PurchasingUnavailable appended, shown in red.
		scenarios.OnRestorePurchasesButtonClicked();
		Assert.Equal(Localization.Get("UI_RESTORE_PENDING"), dialog.StatusText.text);
		Player.Settle();
		Assert.Equal(Localization.Get("UI_RESTORE_FAILED") + (int)PurchaseFailureReason.PurchasingUnavailable, dialog.StatusText.text);
		Assert.Equal(Color.red, dialog.StatusText.color);
		Player.Type("RestorePurchaseDialog.Hide");
		Assert.False(dialog.gameObject.activeSelf);

		// A store never reached: the button hides, and a restore gets no answer until the dialog's 10 s run out.
		StoreStandIn.Reset();
		Player.Type("ScenarioSelectionController.PageNext");
		Assert.False(Field(scenarios, "DLCRestorePurchases").activeSelf);
		scenarios.OnRestorePurchasesButtonClicked();
		// Frame counts are the seconds divided by Host.FrameStep, cut to whole frames. After 9.5 s
		// the status still reads pending, and one more second passes the limit.
		Host.RunFrames((int)(9.5f / Host.FrameStep));
		Assert.Equal(Localization.Get("UI_RESTORE_PENDING"), dialog.StatusText.text);
		Host.RunFrames((int)(1f / Host.FrameStep));
		Assert.Equal(Localization.Get("UI_RESTORE_TIMEDOUT"), dialog.StatusText.text);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheVariantPopupOffersOwnedVariantsAndRandomPicksAnOwnedOne()
	{
		Boot();
		ScenarioSelectionController scenarios = SetupOn("SCENARIO_OBSERVATORY");
		// Owning EXP01 and then repopulating lists the random entry first, followed by the one
		// owned variant. Choosing it sets SetupViewController's SelectedVariant to that same
		// object.
		UserCollectionManager.SetProductQuantity(MoMDBManager.DB.GetProductByCode("EXP01"), 1);
		scenarios.PopulateVariants(scenarios.SelectedScenario);
		Assert.Equal(new[] { "Random Variant", "Variant A" }, scenarios.VariantSelection.items);
		scenarios.VariantSelection.value = "Variant A";
		Assert.Same(scenarios.SelectedScenario.Variants[0], Get<SetupViewController>().SelectedVariant);

		// The random entry picks among the owned variants when the party moves on.
		scenarios.VariantSelection.value = "Random Variant";
		Player.Type("SetupViewController.ContinueFromScenario");
		// Clicking two investigator slots forms a party so ContinueFromInvestigator goes ahead.
		// The random pick can only be the owned variant, whose scene is Observatory_A.
		foreach (InvestigatorSelectionSlot slot in Play.All<InvestigatorSelectionSlot>().Take(2))
		{
			UICamera.HostClick(slot.MyButton.gameObject);
		}
		Player.Type("SetupViewController.ContinueFromInvestigator");
		Assert.Equal("Observatory_A", GameData.ScenarioVariant.SceneName);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void NextWithNoOwnedVariantToPickBeginsNothingAndLeavesInputFree()
	{
		Boot();
		// Without EXP01 the observatory has no owned variant. Continuing must start no variant and
		// leave BlockInput off, so the screen does not stay blocked.
		SetupOn("SCENARIO_OBSERVATORY");
		Player.Type("SetupViewController.ContinueFromScenario");
		foreach (InvestigatorSelectionSlot slot in Play.All<InvestigatorSelectionSlot>().Take(2))
		{
			UICamera.HostClick(slot.MyButton.gameObject);
		}
		Player.Type("SetupViewController.ContinueFromInvestigator");
		Assert.Null(GameData.ScenarioVariant);
		Assert.False(Get<SetupViewController>().BlockInput.activeSelf);
	}

	[Fact]
	public void CollectionTogglesAProductSavesItAndUnlocksWhatItHolds()
	{
		Boot();
		MenuCollectionManager collection = Get<MenuCollectionManager>();
		Player.Type("MenuCollectionManager.ShowCollectionMenu");
		Assert.True(collection.MainMenu.activeSelf);
		Player.Type("MenuCollectionManager.ShowMenu Edition2ndMenu");
		Assert.False(collection.MainMenu.activeSelf);
		CollectionProduct[] tiles = collection.Edition2ndMenu.GetComponentsInChildren<CollectionProduct>();
		// The second-edition tiles in order. The expansion starts with its not-owned graphics, and
		// its popup lists its scenario, its investigator and 8 map tiles.
		Assert.Equal(new[] { "BASE01", "EXP01", "FIG01" }, tiles.Select(t => t.Model.ProductCode));
		CollectionProduct expansion = tiles[1];
		Assert.True(expansion.NotOwnedGraphics.activeSelf);

		expansion.ProductTapped();
		CollectionProductMenu menu = collection.GetComponentInChildren<CollectionProductMenu>();
		Assert.Equal(Localization.Get("PRODUCT_NAME_EXP01"), menu.ProductTitle.text);
		Assert.Equal(Localization.Get("SCENARIO_OBSERVATORY"), menu.ScenarioLabels[0].text);
		Assert.Equal(Localization.Get("INV_JASPER_QUILL"), menu.InvestigatorsLabels[0].text);
		Assert.Equal("8", menu.MapTilesLabel.text);
		Assert.Equal(Localization.Get("UI_DISABLED"), menu.ButtonLabel.text);

		// A toggle saves the collection at once as entries such as EXP01:1. It also makes the
		// observatory and its investigator available without a restart.
		Player.Type("CollectionProductMenu.ToggleProduct");
		Assert.Equal(Localization.Get("UI_ENABLED"), menu.ButtonLabel.text);
		Assert.True(expansion.OwnedGraphics.activeSelf);
		Assert.Contains("EXP01:1", FENVIBEXPlayerPrefs.GetString("PREF_USER_COLLECTION"));
		Assert.True(ScenarioNamed("SCENARIO_OBSERVATORY").IsAvailable());
		Assert.Contains(MoMDBManager.DB.GetAvailableInvestigators(), i => i.name == "INV_JASPER_QUILL");

		Player.Type("CollectionProductMenu.OnWebstoreClicked");
		Assert.Equal(new[] { "http://store.example/productdetails.cfm?sku=EXP01" }, Host.OpenedUrls);
		// Toggling back removes the EXP01 entry from the saved string entirely and locks the
		// observatory again.
		Player.Type("CollectionProductMenu.ToggleProduct");
		Assert.DoesNotContain("EXP01", FENVIBEXPlayerPrefs.GetString("PREF_USER_COLLECTION"));
		Assert.False(ScenarioNamed("SCENARIO_OBSERVATORY").IsAvailable());

		Player.Type("MenuCollectionManager.ShowMenu Edition1stMenu");
		// The first-edition product's popup shows no store button.
		collection.Edition1stMenu.GetComponentInChildren<CollectionProduct>().ProductTapped();
		Assert.Equal(Localization.Get("PRODUCT_NAME_FIRST01"), menu.ProductTitle.text);
		Assert.False(menu.StoreButton.activeSelf);

		// A popup with fewer slots than the Core Box has scenarios and investigators fills what fits and still lists its monsters.
		menu.ScenarioLabels = menu.ScenarioLabels.Take(1).ToArray();
		menu.InvestigatorsLabels = menu.InvestigatorsLabels.Take(1).ToArray();
		Player.Type("MenuCollectionManager.ShowMenu Edition2ndMenu");
		tiles[0].ProductTapped();
		// With one slot each, the first investigator still fills its label, and the monsters list
		// is filled as well.
		Assert.Equal(Localization.Get(tiles[0].Model.Investigators[0].name), menu.InvestigatorsLabels[0].text);
		Assert.Equal(Localization.Get(tiles[0].Model.Monsters[0].monster.name), menu.MonstersLabels[0].text);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void OptionsAreSavedAndReadBackAtTheNextStart()
	{
		string dir = Boot();
		Player.Type("MenuOptions.Show");
		MenuOptions options = Get<MenuOptions>();
		// Every sound toggle is turned off and the second font entry is chosen. Hide saves them,
		// and every ambient loop drops to zero volume.
		foreach (string toggle in new[] { "ToggleNarration", "ToggleSoundFX", "ToggleMusic" })
		{
			((UIToggle)SceneKit.Get(options, toggle)).value = false;
		}
		UIPopupList font = (UIPopupList)SceneKit.Get(options, "PopupFont");
		font.value = font.items[1];
		Player.Type("MenuOptions.Hide");
		Assert.False(FENVIBEXPlayerPrefs.GetBool("PREF_NARRATION", true));
		Assert.False(FENVIBEXPlayerPrefs.GetBool("PREF_SOUNDFX", true));
		Assert.False(FENVIBEXPlayerPrefs.GetBool("PREF_MUSIC", true));
		Assert.Equal("UI_LARGE_TEXTSIZE", FENVIBEXPlayerPrefs.GetString("PREF_FONT"));
		Assert.All(Loops(), a => Assert.Equal(0f, a.volume));

		// A second start on the first start's directory, with the store reset again, proves the
		// options came from saved data.
		Host.Reset();
		Host.SetDataPath(dir);
		StoreStandIn.Reset();
		Assert.True(Player.Boot());
		// Going to setup and back restarts the ambient loop, which must still come up at zero
		// volume.
		Player.Type("TransitionController.TransitionToSetup");
		Player.Type("TransitionController.TransitionToTitle");
		Assert.All(Loops(), a => Assert.Equal(0f, a.volume));
		Player.Type("MenuOptions.Show");
		options = Get<MenuOptions>();
		Assert.All(new[] { "ToggleNarration", "ToggleSoundFX", "ToggleMusic" }, t => Assert.False(((UIToggle)SceneKit.Get(options, t)).value));
		Assert.Equal(Localization.Get("UI_LARGE_TEXTSIZE"), ((UILabel)SceneKit.Get(options, "LabelSelectedFont")).text);
		Player.Type("MenuOptions.Hide");
		// The end-phase popup of a new game must use the large font size, so the saved font
		// reaches gameplay as well.
		Play.NewGame();
		Player.Type("MoM_GameViewManager.OnButtonEndPhaseClicked");
		Assert.Equal(Play.Find<MoM_UIController>().LargeFontSize, Play.Popup().LabelMessage.GetComponent<UILabel>().fontSize);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void LanguageChangeAsksFirstCancelKeepsAllConfirmReloadsAndSaves()
	{
		Boot();
		Player.Type("MenuOptions.Show");
		MenuOptions options = Get<MenuOptions>();
		FENVIBEX_UIPopupList popup = (FENVIBEX_UIPopupList)SceneKit.Get(options, "PopupLanguage");
		GameObject dialog = Field(options, "DialogLanguageConfirm");
		UILabel loading = Get<DownloadIndicator>().GetComponentInChildren<UILabel>(true);
		// Before any language has been picked, confirming must report that it is not available.
		Assert.Contains("not available", Player.Type("MenuOptions.OnLanguageChangeConfirmed"));

		// Picking a language only opens the confirm dialog. Cancel leaves the language, the saved
		// preference, the label and the loading text as they were.
		popup.value = "Français";
		Assert.True(dialog.activeSelf);
		Player.Type("MenuOptions.OnLanguageChangeCanceled");
		Assert.False(dialog.activeSelf);
		Assert.Equal("English", Localization.language);
		Assert.Equal("en", FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE"));
		Assert.Equal("English", ((UILabel)SceneKit.Get(options, "LabelSelectedLanguage")).text);
		Assert.Equal("Loading", loading.text);

		// The popup is set back to English first, so the Français that follows is a new change and
		// opens the dialog again.
		popup.value = "English";
		popup.value = "Français";
		Assert.True(dialog.activeSelf);
		Player.Type("MenuOptions.OnLanguageChangeConfirmed");
		Assert.False(dialog.activeSelf);
		Assert.Equal("French", Localization.language);
		Assert.Equal("fr", FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE"));
		Assert.Equal("Français", ((UILabel)SceneKit.Get(options, "LabelSelectedLanguage")).text);
		Assert.Equal("Chargement", loading.text);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void CreditsScrollLoopAndPageBothWaysWrapping()
	{
		Boot();
		Credits credits = Get<Credits>();
		Assert.Contains("CreditName: Development", Player.Type("Credits.Show"));
		// The offset must pass -500 while scrolling, and 60 frames later it must be back between
		// -100 and 0, which shows the scroll loops back to the top.
		Assert.True(Host.RunUntil(() => credits.PanelClip.clipOffset.y < -500f, 400));
		Host.RunFrames(60);
		Assert.InRange(credits.PanelClip.clipOffset.y, -100f, 0f);

		// Paging wraps both ways: left from Development reaches Special Thanks, and right twice
		// goes back to Development, then Game Design, the second of the three lists.
		Assert.Contains("CreditName: Special Thanks", Player.Type("Credits.ButtonLeft"));
		Assert.Contains("CreditName: Development", Player.Type("Credits.ButtonRight"));
		Assert.Contains("CreditName: Game Design", Player.Type("Credits.ButtonRight"));
		Assert.Equal(new[] { false, true, false }, credits.CreditLists.Select(l => l.gameObject.activeSelf));
		Player.Type("Credits.Hide");
		Assert.False(credits.gameObject.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheVersionLabelReadsTheVersionFile()
	{
		Boot();
		// The file holds two parts split by '#', and the label shows them as v, the first part,
		// then the second in brackets. For example, 1.2#34 gives v1.2(34).
		string[] version = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "_version.txt")).Trim().Split('#');
		Assert.Equal("v" + version[0] + "(" + version[1] + ")", Get<UIVersion>().GetComponent<UILabel>().text);
	}

	[Fact]
	public void OtherAppsRecordTheirStoreLinksAndTheAnalyticsEvent()
	{
		Boot();
		Player.Type("MenuOtherApps.Show");
		StoreItem[] items = Get<MenuOtherApps>().GetComponentsInChildren<StoreItem>();
		Assert.Equal(8, items.Length);
		// Each of the eight items opens the popup, opens its link through more info, and hides the
		// popup again. The links must all differ, and one ProductAdClicked event per item must
		// carry its id, in item order.
		foreach (StoreItem item in items)
		{
			item.Clicked();
			Player.Type("StoreProductPopup.OnMoreInfoClicked");
			Player.Type("StoreProductPopup.Hide");
		}
		Assert.Equal(8, Host.OpenedUrls.Distinct().Count());
		Assert.Contains("market://details?id=com.boardplay.BattleLore", Host.OpenedUrls);
		Assert.Equal(items.Select(i => i.MyID.ToString()), Host.AnalyticsEvents.Where(e => e.name == "ProductAdClicked").Select(e => e.data["Product"]));
		Assert.False(Get<StoreProductPopup>().gameObject.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheWarningDialogCallsBackOnceWithCancelOrConfirm()
	{
		Boot();
		MainMenuDialogWarning warning = Get<MainMenuDialogWarning>();
		List<bool> answers = new List<bool>();
		warning.ShowWarning("MENU_CONFIRM_QUIT", answers.Add);
		Assert.Contains("DialogWarning/_labelWarning: " + Localization.Get("MENU_CONFIRM_QUIT"), Player.Show());
		// The second cancel comes after the dialog has closed and must not call back, so the two
		// shows record exactly one answer each.
		Player.Type("MainMenuDialogWarning.OnButtonCancel");
		Player.Type("MainMenuDialogWarning.OnButtonCancel");
		warning.ShowWarning("MENU_CONFIRM_QUIT", answers.Add);
		Player.Type("MainMenuDialogWarning.OnButtonConfirm");
		Assert.Equal(new[] { true, false }, answers);
		Assert.False(warning.IsShowing);
	}

	[Fact]
	public void TheDownloadIndicatorShowsWhileBundlesLoadAndSaysDownloadingAfter13s()
	{
		Boot();
		float booted = Time.time;
		DownloadIndicator indicator = Get<DownloadIndicator>();
		UIWidget widget = (UIWidget)SceneKit.Get(indicator, "WidgetIndicator");
		Assert.Equal(0f, widget.alpha);
		// Starting the localization bundle downloads makes AssetBundleManager busy within two
		// frames, and the widget turns fully visible. One step after the manager goes idle, the
		// widget is hidden again.
		MoM_AssetLoader.StartBackgroundDownloading(MoM_AssetLoader.GetAllLocalizationAssetBundleNames());
		Host.RunFrames(2);
		Assert.True(AssetBundles.AssetBundleManager.IsBusy);
		Assert.Equal(1f, widget.alpha);
		Assert.True(Host.RunUntil(() => !AssetBundles.AssetBundleManager.IsBusy));
		Host.Step();
		Assert.Equal(0f, widget.alpha);

		Assert.True(Field(indicator, "LabelLoading").activeSelf);
		// When the label switches to Downloading, Time.time must be between 13 and booted plus 13.
		// For example, with booted at 2 the switch falls between 13 s and 15 s.
		Assert.True(Host.RunUntil(() => Field(indicator, "LabelDownloading").activeSelf));
		Assert.False(Field(indicator, "LabelLoading").activeSelf);
		Assert.InRange(Time.time - 13f, 0f, booted);
	}
}
