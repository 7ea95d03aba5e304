// The title screen's wiring that the scene's inspector holds and the code needs: popups' and toggles' handlers,
// the quick-select tile, the collection displays, the credit lists, the store items and the download indicator.
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;

public static class TitleJobs
{
	/// <summary>
	/// Each part finds its component anywhere under the root, inactive objects included because of
	/// the true argument. No part checks for null, so each of these components must exist under
	/// root. TitleSetupPath.Continue runs only after all the wiring is done.
	/// </summary>
	public static void Build(GameObject root)
	{
		Scenario(root.GetComponentInChildren<ScenarioSelectionController>(true));
		QuickSelect(root.GetComponentInChildren<MoM_QuickSelectView>(true));
		Options(root.GetComponentInChildren<MenuOptions>(true));
		Collection(root.GetComponentInChildren<MenuCollectionManager>(true));
		Credits(root.GetComponentInChildren<Credits>(true));
		OtherApps(root.GetComponentInChildren<MenuOtherApps>(true));
		Indicator(root.GetComponentInChildren<DownloadIndicator>(true));
		TitleSetupPath.Continue(root);
	}

	static T Widget<T>(GameObject parent, string name) where T : Component
	{
		// Makes a child with the given name and returns the component added to it.
		return SceneKit.Child(parent, name).AddComponent<T>();
	}

	static void OnChange(System.Collections.Generic.List<EventDelegate> list, MonoBehaviour target, string method)
	{
		// The handler is bound by method name. The target needs a method of exactly that name, or
		// the delegate cannot bind.
		list.Add(new EventDelegate(target, method));
	}

	// The scenario title and description follow a language change; the required-product popup and the input blocker start hidden.
	static void Scenario(ScenarioSelectionController scenarios)
	{
		GameObject go = scenarios.gameObject;
		scenarios.ScenarioTitle = Widget<UILabel>(go, "ScenarioTitle");
		// Each label gets its own UILocalize on the same object.
		scenarios.ScenarioTitle.gameObject.AddComponent<UILocalize>();
		scenarios.ScenarioDescription = Widget<UILabel>(go, "ScenarioDescription");
		scenarios.ScenarioDescription.gameObject.AddComponent<UILocalize>();
		scenarios.InputBlocker = SceneKit.Hidden(go, "InputBlocker");
		GameObject popup = SceneKit.Hidden(go, "ProductRequired");
		scenarios.ProductRequiredTween = popup.AddComponent<TweenAlpha>();
		scenarios.LabelRequired_1 = Widget<UILabel>(popup, "LabelRequired_1");
		scenarios.RequiredProductImage = Widget<UITexture>(popup, "RequiredProductImage");
		scenarios.VariantParent = SceneKit.Child(go, "Variants").AddComponent<UIPanel>();
		// The variant popup is a child of the "Variants" panel. A change on it calls
		// OnPopupVariantChanged.
		scenarios.VariantSelection = Widget<FENVIBEX_UIPopupList>(scenarios.VariantParent.gameObject, "VariantSelection");
		OnChange(scenarios.VariantSelection.onChange, scenarios, "OnPopupVariantChanged");
	}

	// The sort popup's values are the sort keys; each tile is a prefab with its five difficulty pips.
	static void QuickSelect(MoM_QuickSelectView view)
	{
		view.FilterPopupList = Widget<UIPopupList>(view.gameObject, "FilterPopupList");
		// The popup lists these six keys in this order.
		view.FilterPopupList.items.AddRange(new[] { "UI_SORT_RELEASE", "UI_SORT_ALPHABETICAL", "UI_SORT_DIFFICULTY_LOW", "UI_SORT_DIFFICULTY_HIGH", "UI_SORT_LENGTH_LOW", "UI_SORT_LENGTH_HIGH" });
		OnChange(view.FilterPopupList.onChange, view, "FilterChange");
		// The tile's TableDifficulty must already be set on the prefab that SceneKit.Prefab
		// returns. The pips hang under that table.
		MoM_ScenarioMiniView tile = SceneKit.Prefab<MoM_ScenarioMiniView>("ScenarioMiniView");
		tile.SpritesDifficulty = new UISprite[5];
		for (int i = 0; i < 5; i++)
		{
			// Index i holds the child "Difficulty" + (i + 1), so the pips are named Difficulty1 to
			// Difficulty5.
			tile.SpritesDifficulty[i] = Widget<UISprite>(tile.TableDifficulty.gameObject, "Difficulty" + (i + 1));
		}
		view.ScenarioViewPrefab = tile.gameObject;
	}

	static void Options(MenuOptions options)
	{
		GameObject go = options.gameObject;
		FENVIBEX_UIPopupList language = Widget<FENVIBEX_UIPopupList>(go, "PopupLanguage");
		OnChange(language.onChange, options, "OnPopupLanguageChanged");
		// The popup is stored by field name, as are the toggles and the dialog below.
		SceneKit.Set(options, "PopupLanguage", language);
		FENVIBEX_UIPopupList font = Widget<FENVIBEX_UIPopupList>(go, "PopupFont");
		OnChange(font.onChange, options, "OnPopupFontChanged");
		SceneKit.Set(options, "PopupFont", font);
		// Each name gives the object "Toggle" + name and the handler "OnToggle" + name +
		// "Changed". For "SoundFx" these are ToggleSoundFx and OnToggleSoundFxChanged, but the
		// field stored is "ToggleSoundFX", with a capital X.
		foreach (string name in new[] { "Narration", "SoundFx", "Music" })
		{
			UIToggle toggle = Widget<UIToggle>(go, "Toggle" + name);
			OnChange(toggle.onChange, options, "OnToggle" + name + "Changed");
			SceneKit.Set(options, name == "SoundFx" ? "ToggleSoundFX" : "Toggle" + name, toggle);
		}
		// The confirm dialog starts hidden. Its two buttons call the confirm and cancel handlers.
		GameObject dialog = SceneKit.Hidden(go, "DialogLanguageConfirm");
		SceneKit.Set(options, "DialogLanguageConfirm", dialog);
		SceneKit.Button(dialog, "ButtonConfirm", options, "OnLanguageChangeConfirmed");
		SceneKit.Button(dialog, "ButtonCancel", options, "OnLanguageChangeCanceled");
	}

	// One display per product line (the figures with the 2nd edition), all opening one product popup.
	static void Collection(MenuCollectionManager collection)
	{
		GameObject go = collection.gameObject;
		collection.MainMenu = SceneKit.Child(go, "MainMenu");
		collection.Edition1stMenu = SceneKit.Hidden(go, "Edition1stMenu");
		collection.Edition2ndMenu = SceneKit.Hidden(go, "Edition2ndMenu");
		CollectionProductMenu menu = SceneKit.Add<CollectionProductMenu>(SceneKit.Hidden(go, "ProductMenu"));
		// The labels are named Scenario1 to Scenario4, Investigator1 to Investigator12 and
		// Monster1 to Monster8, in array order.
		menu.ScenarioLabels = Labels(menu.gameObject, "Scenario", 4);
		menu.InvestigatorsLabels = Labels(menu.gameObject, "Investigator", 12);
		menu.MonstersLabels = Labels(menu.gameObject, "Monster", 8);
		// All three displays share this one product prefab.
		GameObject product = SceneKit.Prefab<CollectionProduct>("CollectionProduct").gameObject;
		Display(collection.Edition1stMenu, ProductLine.MansionsOfMadness1stEd, product);
		Display(collection.Edition2ndMenu, ProductLine.MansionsOfMadness2ndEd, product);
		Display(collection.Edition2ndMenu, ProductLine.Figures, product);
	}

	static UILabel[] Labels(GameObject parent, string name, int count)
	{
		UILabel[] labels = new UILabel[count];
		for (int i = 0; i < count; i++)
		{
			labels[i] = Widget<UILabel>(parent, name + (i + 1));
		}
		return labels;
	}

	static void Display(GameObject menu, ProductLine line, GameObject productPrefab)
	{
		// The child is named "Products" plus the enum name, such as "ProductsFigures". Two
		// displays therefore sit side by side under the second edition menu.
		CollectionProductDisplay display = SceneKit.Add<CollectionProductDisplay>(SceneKit.Child(menu, "Products" + line));
		display.Line = line;
		display.ProductPrefab = productPrefab;
		GameObject view = SceneKit.Child(display.gameObject, "ScrollView");
		// The "ScrollView" object carries both the scroll view and its panel. The "Pages" child
		// carries both the grid and the centering component.
		display.ProductScrollView = view.AddComponent<UIScrollView>();
		view.AddComponent<UIPanel>();
		GameObject pages = SceneKit.Child(view, "Pages");
		display.PageGrid = pages.AddComponent<UIGrid>();
		display.ProductCenter = pages.AddComponent<UICenterOnChild>();
	}

	// The clip panel scrolls; each list names its credits by key and ends its scroll at a height.
	static void Credits(Credits credits)
	{
		GameObject view = SceneKit.Child(credits.gameObject, "ScrollView");
		credits.ScrollView = view.AddComponent<UIScrollView>();
		credits.ScrollView.movement = UIScrollView.Movement.Vertical;
		credits.PanelClip = view.AddComponent<UIPanel>();
		// The clip panel scrolls vertically, with a scroll speed of 40.
		credits.ScrollSpeed = 40f;
		string[] keys = { "CREDITS_DEVELOPMENT", "CREDITS_GAME_DESIGN", "CREDITS_SPECIAL_THANKS" };
		credits.CreditLists = new MoM_CreditList[keys.Length];
		for (int i = 0; i < keys.Length; i++)
		{
			// Each list is a hidden child named after its key, and the same key becomes its
			// CreditNameKey. All three lists share the scroll end of -600.
			credits.CreditLists[i] = SceneKit.Hidden(view, keys[i]).AddComponent<MoM_CreditList>();
			credits.CreditLists[i].CreditNameKey = keys[i];
			credits.CreditLists[i].ScrollEnd = -600f;
		}
	}

	// One store item per other app, each showing its thumbnail and opening the store popup.
	static void OtherApps(MenuOtherApps apps)
	{
		foreach (StoreItem.ItemID id in System.Enum.GetValues(typeof(StoreItem.ItemID)))
		{
			// Every enum value gets a store item except Invalid. Each item sits on a child named
			// after the value.
			if (id == StoreItem.ItemID.Invalid)
			{
				continue;
			}
			StoreItem item = SceneKit.Add<StoreItem>(SceneKit.Child(apps.gameObject, id.ToString()));
			item.gameObject.AddComponent<UITexture>();
			item.MyID = id;
			// Each item starts with two new, empty runtime textures for its small and large image.
			item.SmallImage = new RuntimeTexture();
			item.LargeImage = new RuntimeTexture();
		}
	}

	static void Indicator(DownloadIndicator indicator)
	{
		// All three parts are stored on the indicator by field name. The loading label starts
		// shown and the downloading label hidden, each localized by its own key.
		UISprite widget = Widget<UISprite>(indicator.gameObject, "WidgetIndicator");
		SceneKit.Set(indicator, "WidgetIndicator", widget);
		GameObject loading = SceneKit.Child(widget.gameObject, "LabelLoading");
		loading.AddComponent<UILabel>();
		loading.AddComponent<UILocalize>().key = "UI_LOADING";
		SceneKit.Set(indicator, "LabelLoading", loading);
		GameObject downloading = SceneKit.Hidden(widget.gameObject, "LabelDownloading");
		downloading.AddComponent<UILabel>();
		downloading.AddComponent<UILocalize>().key = "UI_DOWNLOADING";
		SceneKit.Set(indicator, "LabelDownloading", downloading);
	}
}
