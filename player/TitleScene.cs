// The "TitleScreen" scene: the title view, the setup view (scenario, investigators, starting items),
// the transition to a game, and the title's popups, all under one UI root.
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;

public static class TitleScene
{
	public static void Build()
	{
		// The UI root; TransitionController destroys its parent (this root) once a game has begun.
		GameObject root = SceneKit.Root("TitleScreen");
		root.tag = "UIRoot";
		SceneKit.Add<UIRoot>(root);
		SceneKit.Add<MoM_UIController>(root);

		// Title view (shown) and its popups (hidden until their Show).
		GameObject title = SceneKit.Child(root, "TitleScreenView");
		SceneKit.Add<UIVersion>(SceneKit.Child(title, "Version")).gameObject.AddComponent<UILabel>();
		SceneKit.Add<MenuOptions>(SceneKit.Hidden(title, "Options"));
		SceneKit.Add<Credits>(SceneKit.Hidden(title, "Credits"));
		SceneKit.Add<MenuCollectionManager>(SceneKit.Hidden(title, "Collection"));
		SceneKit.Add<MenuOtherApps>(SceneKit.Hidden(title, "OtherApps"));
		SceneKit.Add<StoreProductPopup>(SceneKit.Hidden(title, "StoreProductPopup"));
		SceneKit.Add<MainMenuDialogWarning>(SceneKit.Hidden(title, "DialogWarning"));

		// Setup view (hidden until TransitionToSetup): scenario panel first, the others hidden until shown.
		GameObject setup = SceneKit.Hidden(root, "SetupView");
		SetupViewController setupController = SceneKit.Add<SetupViewController>(setup);
		setupController.BlockInput = SceneKit.Hidden(setup, "BlockInput");
		ScenarioSelectionController scenarios = SceneKit.Add<ScenarioSelectionController>(SceneKit.Child(setup, "ScenarioSelect"));
		scenarios.DifficultySprites = new UISprite[5];
		for (int i = 0; i < 5; i++)
		{
			scenarios.DifficultySprites[i] = SceneKit.Child(scenarios.gameObject, "Difficulty" + (i + 1)).AddComponent<UISprite>();
		}
		// The scenario art is drawn through the mirrors' materials.
		scenarios.ScenarioMirror = SceneKit.Child(scenarios.gameObject, "ScenarioMirror").AddComponent<MeshRenderer>();
		scenarios.ScenarioMirror.sharedMaterial = new Material();
		scenarios.ScenarioBrokenMirror = SceneKit.Child(scenarios.gameObject, "ScenarioBrokenMirror").AddComponent<MeshRenderer>();
		scenarios.ScenarioBrokenMirror.sharedMaterial = new Material();
		GameObject investigators = SceneKit.Hidden(setup, "InvestigatorSelect");
		SceneKit.Add<InvestigatorSelectionManager>(investigators);
		investigators.AddComponent<UIPanel>();
		SceneKit.Add<SetupStartingItems>(SceneKit.Hidden(setup, "StartingItems"));
		SceneKit.Add<MoM_QuickSelectView>(SceneKit.Hidden(setup, "QuickSelect"));
		SceneKit.Add<RestorePurchaseDialog>(SceneKit.Hidden(setup, "RestorePurchaseDialog"));
		TitleSetupPath.Build(setup);

		// The transition: black mask and the quote/loading screen, hidden until a transition.
		TransitionController transition = SceneKit.Add<TransitionController>(SceneKit.Child(root, "Transition"));
		transition.TitleScreenView = title;
		transition.SetupView = setup;
		GameObject mask = SceneKit.Hidden(transition.gameObject, "BlackMask");
		transition.SpriteBlackMask = mask.AddComponent<UISprite>();
		transition.TweenBlackMask = mask.AddComponent<TweenAlpha>();
		GameObject quote = SceneKit.Hidden(transition.gameObject, "QuoteTransition");
		transition.QuoteTransition = quote;
		transition.TweenQuoteTransition = quote.AddComponent<TweenAlpha>();
		GameObject begin = SceneKit.Hidden(quote, "BeginScenario");
		begin.AddComponent<UISprite>();
		transition.TweenBeginScenario = begin.AddComponent<TweenAlpha>();
		transition.LoadingEllipsis = SceneKit.Hidden(quote, "LoadingEllipsis");
		transition.TweenQuoteLabels = SceneKit.Child(quote, "QuoteLabels").AddComponent<TweenAlpha>();
		SceneKit.Set(transition, "LabelQuote", SceneKit.Child(transition.TweenQuoteLabels.gameObject, "LabelQuote").AddComponent<UILabel>());
		SceneKit.Set(transition, "LabelAuthor", SceneKit.Child(transition.TweenQuoteLabels.gameObject, "LabelAuthor").AddComponent<UILabel>());
		SceneKit.Set(transition, "LabelLoading", SceneKit.Child(quote, "LabelLoading").AddComponent<UILabel>());
		transition.TextureBackground = SceneKit.Child(quote, "Background").AddComponent<UITexture>();

		SceneKit.Add<DownloadIndicator>(SceneKit.Child(root, "DownloadIndicator"));

		// Sounds and the ambient loop of the title and of the game begun from it.
		SceneKit.Make<MoM_AudioController>(null, "AudioController");

		TitleJobs.Build(root);
		root.AddComponent<SettingsLoader>();
	}

	// The title's own controller (not in src) applies the saved settings as the title loads.
	class SettingsLoader : MonoBehaviour
	{
		void Start()
		{
			GetComponentInChildren<MenuOptions>(true).LoadSettingsFromDisk();
		}
	}
}
