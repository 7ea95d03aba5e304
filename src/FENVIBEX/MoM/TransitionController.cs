/*
 * Drives the fades between the title view, the setup view and the loading screen.
 * CoroutineBlackTransition fades a black mask in, switches the ambient loop to match the target
 * view, swaps which view is active and fades the mask out. TransitionToLoadingScreen, called
 * directly or from TransitionToSavedGameScreen, runs CoroutineQuoteTransition. That coroutine
 * reads GameData.Scenario, so GameData must be initialized first. It shows a random background and
 * quote, loads the scenario localization, preloads the game and finally calls LoadingComplete.
 * That call sets _loadingCompleted, which is the only thing that lets LoadGameScene proceed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class TransitionController : MonoBehaviour
	{
		public GameObject 		TitleScreenView;
		public GameObject		SetupView;

		public UISprite			SpriteBlackMask;
		public TweenAlpha		TweenBlackMask;
			
		public TweenAlpha 		TweenQuoteTransition;
		public GameObject		QuoteTransition;

		public TweenAlpha		TweenQuoteLabels;
		public TweenAlpha 		TweenBeginScenario;
		public GameObject 		LoadingEllipsis;

		public UITexture		TextureBackground;

		[SerializeField] 
		private UILabel			LabelQuote;

		[SerializeField] 
		private UILabel			LabelAuthor;

		[SerializeField] 
		private UILabel			LabelLoading;

		/// <summary>
		/// Cleared when the quote transition starts and when a game-scene load begins; set only by
		/// LoadingComplete.
		/// </summary>
		private 	bool		_loadingCompleted;

		/// <summary>
		/// Indexed with the same random number as _authorPool, so the two arrays must stay the same
		/// length and in matching order.
		/// </summary>
		private string[] _quotePool = new string[] {
			"LOADING_QUOTE_0",
			"LOADING_QUOTE_1",
			"LOADING_QUOTE_2",
			"LOADING_QUOTE_3",
			"LOADING_QUOTE_4",
			"LOADING_QUOTE_5",
			"LOADING_QUOTE_6",
			"LOADING_QUOTE_7"
		};

		private string[] _authorPool = new string[] {
			"AUTHOR_QUOTE_0",
			"AUTHOR_QUOTE_1",
			"AUTHOR_QUOTE_2",
			"AUTHOR_QUOTE_3",
			"AUTHOR_QUOTE_4",
			"AUTHOR_QUOTE_5",
			"AUTHOR_QUOTE_6",
			"AUTHOR_QUOTE_7"
		};


		public void TransitionToTitle()
		{
			AudioController.PlaySound(SoundID.UI_Button1);
			StartCoroutine( CoroutineBlackTransition( TitleScreenView, SetupView ) );
		}


		public void TransitionToSetup()
		{
			AudioController.PlaySound(SoundID.UI_Button1);
			// The investigator pages are built before the fade starts, so the setup view is
			// populated when it appears.
			SetupView.GetComponent<SetupViewController>().LoadInvestigators();
			StartCoroutine( CoroutineBlackTransition( SetupView, TitleScreenView ) );
		}


		/// <summary>
		/// Returns an error without changing GameData when there is no save or the saved scenario
		/// is an unpurchased IAP. Otherwise it initializes GameData from the save and starts the
		/// loading screen.
		/// </summary>
		public ErrorCode TransitionToSavedGameScreen()
		{	
			GameDataModel gameData = GameData.LoadSavedGameData();
			if ( gameData == null ) {
				return ErrorCode.LOAD_ERROR;
			}

			if ( gameData.GameScenario.IsIAP && 
				!PersistantGameObject.Instance.IAPManager.HasPurchased(gameData.GameScenario.GetSKU())) {
				
				return ErrorCode.IAP_NOT_OWNED;
			}

			GameData.Initialize(gameData);
			TransitionToLoadingScreen();

			return ErrorCode.NO_ERROR;
		}


		public void TransitionToLoadingScreen()
		{
			StartCoroutine ( CoroutineQuoteTransition( SetupView ) );
		}


		public void LoadingComplete()
		{
			if (TweenBeginScenario != null) {
				UISprite spriteToolTip = TweenBeginScenario.GetComponent<UISprite> ();
				// Restores the button sprite that CoroutineQuoteTransition cleared while loading.
				spriteToolTip.spriteName = "Button";
			}

			if ( LabelLoading != null ) {
				LabelLoading.text = Localization.Get("UI_BEGIN_SCENARIO");	
			}

			// hide ellipsis
			TweenBeginScenario.gameObject.SetActive (true);
			// The begin prompt is activated and its tween replayed, while the loading ellipsis is
			// hidden.
			FENVIBEXTools.ResetPlayForward (TweenBeginScenario);
			LoadingEllipsis.SetActive (false);

			_loadingCompleted = true;
		}

		public void LoadGameScene()
		{
			// Taps before preloading finishes are ignored.
			if ( _loadingCompleted ) {
				StartCoroutine( CoroutineLoadGameScene() );
			}
		}


		private IEnumerator CoroutineLoadGameScene()
		{
			// The first run clears the flag, so a second tap before the scene changes starts
			// nothing.
			if ( _loadingCompleted ) {
				_loadingCompleted = false;
				// A new game fades to black, calls BeginGame with the prologue cutscene and fades
				// back. A saved game was already begun during preloading, so it only hides the
				// title view and plays the quote tween.
				if ( !GameData.IsSavedGame ) {
					SpriteBlackMask.gameObject.SetActive( true );
					yield return StartCoroutine( FENVIBEXTools.CoroutinePlayForward( TweenBlackMask ) );

					QuoteTransition.SetActive ( false );

					MoM_LevelLoader.BeginGame(true, GameData.Scenario.PrologueCutscene);

					yield return StartCoroutine( FENVIBEXTools.CoroutinePlayReverse( TweenBlackMask ) );

					SpriteBlackMask.gameObject.SetActive( false );

				}
				else {
					TitleScreenView.SetActive( false );
					yield return StartCoroutine( FENVIBEXTools.CoroutinePlayForward( TweenQuoteTransition ) );
				}

				yield return new WaitForSeconds(1.5f);

				// After a 1.5 second pause, the parent object of this whole menu is destroyed, and
				// then unused assets are unloaded.
				Destroy( transform.parent.gameObject );
				yield return Resources.UnloadUnusedAssets();
			}
		}


		private IEnumerator CoroutineBlackTransition( GameObject viewTo, GameObject viewFrom )
		{
			SpriteBlackMask.gameObject.SetActive( true );
			yield return StartCoroutine( FENVIBEXTools.CoroutinePlayForward( TweenBlackMask ) );

			// The title view and the setup view each get their own ambient loop; any other target,
			// such as the quote view, stops ambient sound.
			if ( viewTo == TitleScreenView ) 
			{
				AudioController.PlayAmbient( LoopID.Ambient_MainMenu, true );
			}
			else if ( viewTo == SetupView )
			{
				AudioController.PlayAmbient( LoopID.Ambient_Setup, true );
			}
			else {
				MoM_AudioController.StopAmbient();
			}

			// Views are swapped while the screen is fully black, so the swap is hidden.
			viewTo.SetActive( true );
			viewFrom.SetActive( false );

			yield return StartCoroutine( FENVIBEXTools.CoroutinePlayReverse( TweenBlackMask ) );

			SpriteBlackMask.gameObject.SetActive( false );
		}


		private IEnumerator CoroutineQuoteTransition( GameObject viewFrom )
		{
			// reset the preload detection
			_loadingCompleted = false;

			// before we unblackMask so we see something in the artwork
			if ( TextureBackground != null ) {
				// Random.Range with integers excludes its upper bound, so this loads
				// LoadingScreen01, 02 or 03. The extra frame lets the texture apply before the
				// mask fades out.
				TextureBackground.mainTexture = Resources.Load<Texture>("Textures/LoadingScreen/LoadingScreen0"+UnityEngine.Random.Range(1,4) );
				yield return null;
			}

			LoadingEllipsis.SetActive (true);

			// One index picks both the quote and its author, so each quote is shown with its
			// matching author key.
			int randIndex = UnityEngine.Random.Range(0, _quotePool.Length); 

			if ( LabelQuote != null ) {
				LabelQuote.text = Localization.Get( _quotePool[ randIndex ] );	
			}

			if ( LabelAuthor != null ) {
				LabelAuthor.text = Localization.Get( _authorPool[randIndex ]);
			}

			if ( TweenBeginScenario != null ) {
				UISprite spriteToolTip = TweenBeginScenario.GetComponent<UISprite> ();
				// The button sprite is cleared until LoadingComplete sets it back to "Button".
				spriteToolTip.spriteName = null;
			}

			if ( LabelLoading != null ) {
				LabelLoading.text = Localization.Get("UI_LOADING");	
			}

			// Tween mask out while the preload happens
			yield return StartCoroutine( CoroutineBlackTransition( QuoteTransition, viewFrom ) );
			// Quote labels fade in only after the black transition to the quote view has
			// completed.
			yield return StartCoroutine( FENVIBEXTools.CoroutinePlayForward( TweenQuoteLabels ) );

			MoM_LevelLoader loader = PersistantGameObject.Instance.GetComponent<MoM_LevelLoader>();
			if ( loader != null ) {

				// load the scenario localization
				string languageCode = FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", "en");
				// English scenario text is always loaded first. A second language is loaded after
				// it only when the stored preference differs from "en" and the scenario supports
				// that language.
				yield return StartCoroutine ( PersistantGameObject.Instance.CoroutineLoadScenarioLocalization(GameData.Scenario.Name.Key, "en") );
				if (languageCode != "en" && GameData.Scenario.IsLanguageTextSupported (languageCode)) {
					yield return StartCoroutine ( PersistantGameObject.Instance.CoroutineLoadScenarioLocalization(GameData.Scenario.Name.Key, languageCode) );
				}

				// preload non-additive data and scene
				yield return StartCoroutine ( loader.CoroutinePreloadGame (GameData.ScenarioVariant.SceneName, !GameData.IsSavedGame, GameData.Scenario.PrologueCutscene) );
				// A saved game is begun right away with its prologue flag set to false. A new game
				// instead clears any stored save and waits for LoadGameScene.
				if ( GameData.IsSavedGame ) {
					yield return StartCoroutine( loader.CoroutineBeginGame (false, GameData.Scenario.PrologueCutscene) );	
				}
				else {
					// If no MoM_LevelLoader is found, preloading is skipped, but LoadingComplete
					// still runs.
					GameData.ClearSavedGameData();
				}
			}

			// show the begin scenario prompt
			LoadingComplete();
		}
	} 
} // namespace FENVIBEX.MoM
