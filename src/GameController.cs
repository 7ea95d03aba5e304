/*
 * Keeps the single game-wide state: the current phase, objective, win settings and game-over flag.
 * Static wrappers forward each call to the live instance and fall back to defaults when none
 * exists. A phase moves from Setup to Investigator and then alternates with Mythos; each step can
 * autosave and raise PhaseChanged. Starting a game prepares the item pools, frees unused assets,
 * and either loads a save or begins the scenario. Update counts down an input delay and forces a
 * garbage collection every five minutes once that delay has run out.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using FENVIBEX.Common;
using FENVIBEX.MoM;

public class GameController : SingletonBehaviour<GameController>
{
	public delegate void PhaseChangedDelegate( GamePhase newPhase );
	
	public event PhaseChangedDelegate PhaseChanged;
	
	private GamePhase _curPhase;
	private LocalizationPacket _curObjective;
	private bool _isWinEnabled;
	private Cutscene _curWinCutscene;
	private bool _isGameOver;
	/// <summary>
	/// Seconds left before input is accepted again; the setter caps it at 2 s.
	/// </summary>
	private float _curInputDelay = 0.0f;
	private const float kMaxInputDelayInSeconds = 2.0f;
	/// <summary>
	/// Seconds since the last forced collection, compared against 300 s.
	/// </summary>
	private float _timeLastGC = 0.0f;
	private const float kMaxGCDelayInSeconds = 5f * 60f;
	
	public static GameController Instance
	{
		get { return s_instance as GameController; }
	}
	
	/// <summary>
	/// Use this for initialization
	/// </summary>
	IEnumerator Start()
	{
		// Every game begins in Setup; the first EndCurrentPhase moves it to Investigator.
		_curPhase = GamePhase.Setup;
		
		yield break;
	}
	
	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update()
	{
		float dt = Time.deltaTime;
		
		// Update our input delay so we can't click the view manager
		// more than once every so often.
		if ( _curInputDelay > 0.0f )
		{
			// Clamped at zero: a delay of 0.01 with dt 0.016 becomes 0, not negative.
			_curInputDelay = Mathf.Max( _curInputDelay - dt, 0.0f );
		}
		
		_timeLastGC += dt;
		
		// Time to clean up?
		if ( _timeLastGC >= kMaxGCDelayInSeconds && _curInputDelay <= 0.0f )
		{
			GC.Collect();
			_timeLastGC = 0.0f;
		}
	}
	
	/// <summary>
	/// Reads 0 without an instance; writes are capped, so setting 5 stores 2.
	/// </summary>
	public static float InputDelay
	{
		get 
		{	
			GameController instance = s_instance as GameController;
			return ( instance != null ? instance._curInputDelay : 0.0f );
		}
		set
		{
			GameController instance = s_instance as GameController;
			if ( instance != null )
			{
				instance._curInputDelay = Mathf.Min ( value, kMaxInputDelayInSeconds );
			}
		}
	}
	
	/// <summary>
	/// Needs the same Investigator phase that ImplSave requires, and no message on screen.
	/// </summary>
	public static bool CanSave
	{
		get
		{
			GameController instance = s_instance as GameController;
			return instance != null 
				&& ( MoM_Globals.IsShowingMessage == false )
				&& instance._curPhase == GamePhase.Investigator;
		}
	}
	
	public static bool IsWinEnabled
	{
		get
		{
			GameController instance = s_instance as GameController;
			return instance != null && instance._isWinEnabled;
		}
		set
		{
			GameController instance = s_instance as GameController;
			if ( instance != null )
			{
				instance._isWinEnabled = value;
			}
		}
	}
	
	public static Cutscene CurrentWinCutscene
	{
		get 
		{
			GameController instance = s_instance as GameController;
			return ( instance != null ? instance._curWinCutscene : Cutscene.INVALID );
		}
		set 
		{
			GameController instance = s_instance as GameController;
			if ( instance != null )
			{
				instance._curWinCutscene = value;
			}
		}
	}
	
	public static bool IsGameOver
	{
		get
		{
			GameController instance = s_instance as GameController;
			// Reports true when no instance exists.
			return ( instance != null ? instance._isGameOver : true );
		}
	}
	
	public static GamePhase CurrentPhase
	{
		get 
		{
			GameController instance = s_instance as GameController;
			return ( instance != null ? instance._curPhase : GamePhase.Invalid );
		}
	}
	
	public static LocalizationPacket CurrentObjective
	{
		get 
		{
			GameController instance = s_instance as GameController;
			return ( instance != null ? instance._curObjective : null );
		}
		set 
		{
			GameController instance = s_instance as GameController;
			// The menu manager is told only when the new value differs by !=.
			if ( instance != null && instance._curObjective != value )
			{
				instance._curObjective = value;
				MoM_InGameMenuManager.ChangeObjective( value );
			}
		}
	}
	
	public static void EndCurrentPhase( bool autosave = true )
	{
		GameController instance = s_instance as GameController;
		if ( instance != null )
		{
			instance.ImplEndCurrentPhase( autosave );
		}
	}
	
	public static void StartGame()
	{
		GameController instance = s_instance as GameController;
		if ( instance != null )
		{
			instance.StartCoroutine( instance.CoroutineStartGame() );
		}
	}
	
	public static void EndGame( bool isVictory, Cutscene cutscene )
	{
		GameController instance = s_instance as GameController;
		if ( instance != null )
		{
			instance.ImplEndGame( isVictory, cutscene );
		}
	}
	
	public static void QuitToTitlescreen( bool save )
	{
		GameController instance = s_instance as GameController;
		if ( instance != null )
		{
			instance.ImplQuitToTitlescreen( save );
		}
	}
	
	public static bool InputEnabled
	{
		// Input is off while a message shows, or while a monster or item view is visible with a
		// selection.
		get
		{
			return !MoM_Globals.IsShowingMessage &&
				!( MonsterView.IsVisible && MonsterView.IsItemSelected ) &&
				!( ItemView.IsVisible && ItemView.IsItemSelected );
		}
	}
	
	public static void LoadPhase( GamePhase phase )
	{
		GameController instance = s_instance as GameController;
		if ( instance != null )
		{
			instance.ImplForceNewPhase( phase );
		}
	}
	
	public static void Save()
	{
		GameController instance = s_instance as GameController;
		if ( instance != null )
		{
			instance.ImplSave();
		}
	}
	
	public void Load()
	{
		GameController instance = s_instance as GameController;
		if ( instance != null )
		{
			instance.ImplLoad();
		}
	}
	
	#region Private Methods
	private void ImplSave()
	{
		// Every save path, autosaves included, passes through this phase check.
		if ( _curPhase != GamePhase.Investigator )
		{
			// Cannot save outside of the investigator phase.
			return;
		} // end if
		
		GameData.SaveGameData();
		GameSerializer.Save();
	}
	
	private void ImplLoad()
	{
		// Open messages are hidden before the serializer restores state.
		MessageViewManager.Hide();
		
		GameSerializer.Load();
	}
	
	protected override void Initialize()
	{
		// No op.
	}
	
	/// <summary>
	/// A coroutine that runs once per StartGame. The collections must be set before the scenario
	/// starts or a save loads, because both pull items from them.
	/// </summary>
	private IEnumerator CoroutineStartGame()
	{
		InitializeCollections();
		
		AudioController.PlayAmbient( LoopID.Ambient_GameViewAtmosphere, false );
		// This check keeps running until ImplEndGame sets the game-over flag.
		StartCoroutine( CoroutineAmbientAudioCheck() );
		
		// Update our current scenario.
		MoM_MythosManager.SetScenario( GameData.Scenario );
		
		// Unload all resources.
		WaitForSeconds delayUnload = new WaitForSeconds( 0.1f );
		// Waits 0.1 s on each side of the unused-asset unload and the collection.
		yield return delayUnload;
		
		yield return Resources.UnloadUnusedAssets();
		GC.Collect();

		yield return delayUnload;
		
		MoM_TintManager.SetTint( true );
		
		bool isSavedGame = GameData.IsSavedGame;
		
		// A new game logs a StartNewScenario event and then starts the scenario; a saved game
		// skips both.
		if ( isSavedGame == false )
		{
			// Start the scenario.
			const string eventKey = "StartNewScenario";
			var parameters = new Dictionary<string, object>();
			parameters.Add( "Scenario", GameData.Scenario.Abbreviation );
			parameters.Add( "Variant", GameData.ScenarioVariant.SceneName );
			parameters.Add( "PlayerCount", GameData.PlayerCount );
			Analytics.CustomEvent( eventKey, parameters );
			
			MoM_ScenarioController.StartScenario();
		}
		
		yield return null;
		
		// A saved game loads one frame later; a new game shows its phase label and opens the
		// message log fresh, because isSavedGame is false here.
		if ( isSavedGame )
		{
			ImplLoad();
		}
		else
		{
			MoM_GameViewManager.SetPhaseLabel( _curPhase );

			MasterMessageCache.OpenLogStream( MasterMessageCache.kFilePath, isSavedGame );
		}
	}

	/// <summary>
	/// Resets the collection, then marks blacklisted, reserved and already-placed items as used, so
	/// they are taken off the pull count. Starting items spawn only in a new game, and only while
	/// copies remain. Reserved monsters are marked as used last.
	/// </summary>
	private void InitializeCollections()
	{
		// Reset the collections so we don't overpull items.
		MoMDBManager.CollectionManager.Reset();
		Scenario currentScenario = GameData.Scenario;
		
		// Don't spawn items that are in a blacklist and subtract them from the pull count.
		if ( currentScenario.BlacklistedItems != null )
		{
			foreach ( ItemModel itemToStrip in currentScenario.BlacklistedItems )
			{
				if ( itemToStrip != null )
				{
					MoMDBManager.CollectionManager.Use( itemToStrip );
				}
			}
		}
		
		// Don't spawn items that are reserved and subtract them from the pull count.
		if ( currentScenario.ReservedItems != null )
		{
			foreach ( ItemModel itemToReserve in currentScenario.ReservedItems )
			{
				if ( itemToReserve != null )
				{
					MoMDBManager.CollectionManager.Use( itemToReserve );
				}
			}
		}

		// Pull out any of the items that are already in the scene.
		if ( currentScenario.InitialItemsAlreadyInScene != null )
		{
			foreach ( ItemModel itemInScene in currentScenario.InitialItemsAlreadyInScene )
			{
				if ( itemInScene != null )
				{
					MoMDBManager.CollectionManager.Use( itemInScene );
				}
			}
		}
		
		if ( GameData.IsDebugGame )
		{
			// Debug games build their starting items from the current investigators.
			currentScenario.GenerateStartingItems( MoM_InvestigatorManager.Investigators );
		}
		
		if ( GameData.IsSavedGame == false )
		{
			// Spawn in any unavailable items.
			if ( currentScenario.GeneratedStartingItems != null)
			{
				foreach ( ItemModel unspawnedItem in currentScenario.GeneratedStartingItems )
				{
					if ( unspawnedItem != null )
					{
						if ( MoMDBManager.CollectionManager.GetAvailableCount( unspawnedItem ) > 0 )
						{
							MoM_ItemManager.SpawnItem( unspawnedItem );
						}
					}
				}
			}
			else
			{
				Debug.LogWarning( "No starting items found." );
			}
		}
		
		// Pull out any of the reserved monsters.
		if ( currentScenario.ReservedMonsters != null )
		{
			foreach ( MonsterModel monsterToReserve in currentScenario.ReservedMonsters )
			{
				if ( monsterToReserve != null )
				{
					MoMDBManager.CollectionManager.Use( monsterToReserve );
				}
			}
		}
	}

	private void ImplStartGame()
	{
		MoM_ScenarioController.StartScenario();
		
		MoM_TintManager.SetTint( true );
	}
	
	private void ImplEndGame( bool isVictory, Cutscene cutscene )
	{
		// Set first; the ambient check loop ends on its next two-second pass.
		_isGameOver = true;
		
		// Write analytics about the end of this scenario.
		const string kAnalyticsEventKey = "EndScenario";
		var parameters = new Dictionary<string, object>();
		// Missing scenario data is sent as empty strings, so the event is still written.
		parameters.Add( "Scenario", (GameData.Scenario != null ? GameData.Scenario.Abbreviation : String.Empty) );
		parameters.Add( "Variant", (GameData.ScenarioVariant != null ? GameData.ScenarioVariant.SceneName : String.Empty) );
		parameters.Add( "PlayerCount", GameData.PlayerCount );
		parameters.Add( "Round", GameData.Round );
		parameters.Add( "Result", cutscene.ToString() );
		parameters.Add( "Language", FENVIBEXPlayerPrefs.GetString( "PREF_LANGUAGE", null ) );
		Analytics.CustomEvent( kAnalyticsEventKey, parameters );
		
		// Generate some analytics info about the investigators chosen.
		// Written as its own event for easier aggregation.
		if ( MoM_InvestigatorManager.Investigators != null )
		{
			var investigatorParameters = new Dictionary<string, object>();
			// Sends one InvestigatorUsed event per investigator, reusing one cleared dictionary.
			foreach ( InvestigatorModel investigator in MoM_InvestigatorManager.Investigators )
			{
				investigatorParameters.Clear();
				investigatorParameters.Add( "Investigator", investigator.Name.Key );
				Analytics.CustomEvent( "InvestigatorUsed", investigatorParameters );
			}
		}
		
		// Reset this on the game over.
		MoMDBManager.CollectionManager.Reset();
		
		// Delete our save data as one last chance.
		GameData.ClearSavedGameData();
		
		MoM_LevelLoader.EndGame( cutscene );
	}
	
	private void ImplQuitToTitlescreen( bool save )
	{
		if ( save )
		{
			// Only saves if the game is in the Investigator phase, because ImplSave refuses
			// elsewhere.
			ImplSave();
		}
		
		// Reset this on the game over.
		MoMDBManager.CollectionManager.Reset();
		
		MoM_LevelLoader.QuitToTitlescreen();
	}
	
	private void ImplEndCurrentPhase ( bool autosave )
	{
		// Every autosave runs while the phase is Investigator, because ImplSave rejects other
		// phases. That is why it runs before leaving Investigator and after returning to it.
		switch ( _curPhase )
		{
		case GamePhase.Investigator:
			// Save game progress in case of crash between phases.
			if ( autosave )
			{
				ImplSave();
			}
			
			_curPhase = GamePhase.Mythos;
			
			MoM_MythosManager.EndInvestigatorPhase();
			break;
			
		case GamePhase.Mythos:
			// If the mythos events failed, the phase stays Mythos and no event is raised.
			if ( FENVIBEX.MoM.Actions.ExecuteMythosEvents.DidErrorOccur() )
			{
				return;
			}
			
			// Global flags.
			MoM_Globals.IsHorrorStep = false;
			
			MoM_MythosManager.EndMythosPhase();
			
			_curPhase = GamePhase.Investigator;
			
			// Each finished Mythos phase adds one round and one aggression, then clears the map
			// tiles and rooms.
			GameData.SetRound( GameData.Round + 1, true );
			
			GameData.Aggression++;
			
			MoM_MapTileManager.ClearTiles( true );
			MoM_RoomManager.ClearRooms( true );
			
			// Save game progress in case of crash between phases.
			if ( autosave )
			{
				ImplSave();
			}
			break;
			
		case GamePhase.Setup:
			_curPhase = GamePhase.Investigator;

			GameData.SetRound( 1, true );
			
			// Save game progress in case of crash between phases.
			if ( autosave )
			{
				ImplSave();
			}
			break;

		// Any other phase is left as it is and raises no event.
		default:
			return;
		}
		
		// Listeners hear only about the phase just entered.
		if ( PhaseChanged != null )
		{
			PhaseChanged( _curPhase );
		}
	}
	
	/// <summary>
	/// Only Investigator and Mythos can be forced, and forcing the current phase does nothing.
	/// Leaving Investigator or Mythos ends that phase through the mythos manager. Unlike
	/// ImplEndCurrentPhase, this raises no PhaseChanged event and never saves.
	/// </summary>
	private void ImplForceNewPhase( GamePhase newPhase )
	{
		if ( _curPhase == newPhase )
		{
			return;
		}
		
		switch ( newPhase )
		{
		case GamePhase.Investigator:
			MoM_Globals.IsHorrorStep = false;
			MoM_TintManager.SetTint( true );

			if ( _curPhase == GamePhase.Mythos )
			{
				MoM_MythosManager.EndMythosPhase();
			}
			break;
			
		case GamePhase.Mythos:
			MoM_TintManager.SetTint( false );
			
			if ( _curPhase == GamePhase.Investigator )
			{
				MoM_MythosManager.EndInvestigatorPhase();
			}
			break;

		default:
			return;
		}

		_curPhase = newPhase;
		
		MoM_GameViewManager.SetPhaseLabel( _curPhase );
		
		// The tint is on in every phase but Mythos.
		MoM_TintManager.SetTint( _curPhase != GamePhase.Mythos );
	}
	
	private IEnumerator CoroutineAmbientAudioCheck()
	{
		WaitForSeconds audioCheckDuration = new WaitForSeconds( 2.0f );
	
		while ( _isGameOver == false )
		{
			// Ambient audio restarts only when neither background playback nor a loop is running;
			// the check repeats every 2 s.
			if ( AudioController.IsBGPlaying == false && AudioController.IsBGLooping == false )
			{
				AudioController.PlayAmbient( LoopID.Ambient_GameViewAtmosphere, false );
			}
			
			yield return audioCheckDuration;
		}
				
		// If we leave this loop, we're done with the game.
		yield break;
	}
	#endregion
}
