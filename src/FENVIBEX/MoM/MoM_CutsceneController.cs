using UnityEngine;
using System.Collections;
using FENVIBEX.Common;
using System.Collections.Generic;
using AssetBundles;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// Plays a story cutscene prefab with narration from an asset bundle, then hands control back
	/// through tap handling.
	/// </summary>
	public class MoM_CutsceneController : FENVIBEX.Common.CutsceneController
	{
		public GameObject CutsceneBG;
		public TweenAlpha SceneTransitioner;
		public TweenAlpha CutsceneFadeIn;
		public UILabel LabelBeginScenario;
		
		protected const string kPrefabResourcePath = "Cutscenes/";
		
		private GameObject _cutsceneObject;
		private bool _isNewGame;
		private MoM_CutsceneItem _cutscene;
		private string _assetBundleName;
		
		// Setting this just from the NGUI message was creating
		// an unwanted double hit firing off the cutscene.
		// Collider in release was somewhere "corrupt" and having
		// the cutscene code save and check against it was helping
		// get around the issue.
		private float _delayStartTime;
		/// <summary>
		/// The minimum gap between the cutscene starting, or a tap completing it, and the next tap
		/// being accepted.
		/// </summary>
		private const float kInputDelayInSeconds = 0.5f;
		
		public static void FullTransitionAndPlay( Cutscene cutsceneID, bool isNewGame )
		{
			MoM_CutsceneController instance = s_instance as MoM_CutsceneController;
			if ( instance != null )
			{
				instance._isNewGame = isNewGame;
				instance._cutsceneCompleted = false;
				instance._showingSkip = false;
				instance.StartCoroutine( instance.CoroutineFullTransitionAndPlay( cutsceneID ) );
			}
		}
		
		/// <summary>
		/// The transitioner fades in to cover the screen, the background is switched on underneath,
		/// and then it fades out to reveal it.
		/// </summary>
		private IEnumerator CoroutineFullTransitionAndPlay( Cutscene cutsceneID )
		{
			SceneTransitioner.gameObject.SetActive( true );
			
			// Play forward
			yield return StartCoroutine( FENVIBEXTools.CoroutinePlayForward( SceneTransitioner ) );
			
			// Show the descriptive artwork.
			CutsceneBG.SetActive( true );
			
			// Play reverse
			yield return StartCoroutine( FENVIBEXTools.CoroutinePlayReverse( SceneTransitioner ) );
			
			SceneTransitioner.gameObject.SetActive( false );
			
			StartCoroutine( CoroutinePlayCutscene( cutsceneID ) );
		}

		public static void HalfTransitionAndPlay( Cutscene cutsceneID, bool isNewGame )
		{
			MoM_CutsceneController instance = s_instance as MoM_CutsceneController;
			if ( instance != null )
			{
				instance._isNewGame = isNewGame;
				instance._cutsceneCompleted = false;
				instance._showingSkip = false;
				instance.StartCoroutine( instance.CoroutineHalfTransitionAndPlay( cutsceneID ) );
			}
		}
		
		private IEnumerator CoroutineHalfTransitionAndPlay( Cutscene cutsceneID )
		{
			// Show the descriptive artwork.
			CutsceneBG.SetActive( true );
			
			// Fade it in.
			SceneTransitioner.tweenFactor = 1.0f;
			yield return StartCoroutine( FENVIBEXTools.CoroutinePlayReverse( SceneTransitioner ) );
			
			StartCoroutine( CoroutinePlayCutscene( cutsceneID ) );
		}

		protected IEnumerator CoroutinePlayCutscene( Cutscene cutsceneID )
		{
			// Taps are measured from here, so taps in the first half second are ignored.
			_delayStartTime = Time.realtimeSinceStartup;
			
			CutsceneBG.SetActive( true );
			
			// Sanitize in case we didn't remember - livebugs were happening because we
			// were finding bad data to load.
			if ( cutsceneID == Cutscene.INVALID )
			{
				cutsceneID = Cutscene.All_InvestigatorDeath;
				DebugBehaviour.LogError( "Cutscene provided was INVALID - showing InvestigatorDeath cutscene instead." );
			}
			
			// We want to create our cutscene, before we increment
			string prefabResourcePath = GetPrefabResourcePathForCutscene( cutsceneID );
			
			// Everything is valid for a 'No Cutscene' selection
			// Just hide the background.
			if ( prefabResourcePath == kPrefabResourcePath )
			{
				// yield return null only waits one frame, so the load below still runs.
				yield return null;
			}
			
			ResourceRequest request = Resources.LoadAsync<GameObject>( prefabResourcePath );
			// Wait for loading to finish.
			yield return request;
			
			// Grab our return value.
			GameObject newPrefab = request.asset as GameObject;
			
			// No asset found.
			if ( newPrefab == null )
			{
				// Nothing to show: the cutscene ends as a tap past it would end it.
				OnExitCutscene();
				yield break;
			}
			
			// Create our scenario cutscene.
			_cutsceneObject = NGUITools.AddChild( UIRoot.gameObject, newPrefab );
			MoM_CutsceneItem newCutsceneComponent = _cutsceneObject.GetComponent<MoM_CutsceneItem>();
			
			// This was seeing multiple events on device, so only ever subscribe once to
			// keep it from re-firing.
			_cutscene = newCutsceneComponent;
			// Removing the handler before adding it keeps one subscription even if the same
			// component is seen again.
			_cutscene.CutsceneCompleted -= OnCutsceneCompleted;
			_cutscene.CutsceneCompleted += OnCutsceneCompleted;
			
			if ( FENVIBEXPlayerPrefs.GetBool( "PREF_NARRATION", true ) )
			{
				bool isCutsceneGameOver = ( cutsceneID == Cutscene.All_InvestigatorDeath );
				
				// A null language preference would make ToUpper below throw.
				string languageCode = FENVIBEXPlayerPrefs.GetString( "PREF_LANGUAGE", null );

				// Skip this for game overs since they don't list audio in the Scenario.
				if ( isCutsceneGameOver == false )
				{
					// MOM-470: This case is for when we are playing cutscene audio for a translation
					// that is incomplete.
					if ( GameData.Scenario != null &&
						GameData.Scenario.IsLanguageAudioSupported( languageCode ) == false )
					{
						// Always default to english in this case.
						languageCode = "en";
					}
				}
				
				// The clip name is the base name plus an upper-case language code, such as
				// Intro_FR. Intro is used here only as an example.
				string clipName = string.Format( "{0}_{1}",
												 newCutsceneComponent.CutsceneAudioName,
												 languageCode.ToUpper() );
				
				if ( MoM_AssetLoader.IsInitialized )
				{
					if ( isCutsceneGameOver )
					{
						// Game-over audio comes from the general bundle, such as audio/general/fr.
						_assetBundleName = GetAudioAssetBundleName( null, languageCode );
					}
					else
					{
						_assetBundleName = GetAudioAssetBundleName( GameData.Scenario, languageCode );
					}

					AssetBundleLoadAssetOperation abRequest = AssetBundleManager.LoadAssetAsync( _assetBundleName, clipName, typeof( AudioClip ) );
					yield return abRequest;
					
					AudioClip clip = abRequest != null ? abRequest.GetAsset<AudioClip>() : null;
					
					// This usually means the localized asset isn't there,
					// so we should try to load the English version.
					if ( clip == null )
					{
						clipName = string.Format( "{0}_{1}",
												 newCutsceneComponent.CutsceneAudioName,
												 "EN" );

						// The localized bundle is released before its name gives way to the English one.
						AssetBundleManager.UnloadAssetBundle( _assetBundleName );
						_assetBundleName = GetAudioAssetBundleName( ( isCutsceneGameOver ? null : GameData.Scenario ), "EN" );

						abRequest = AssetBundleManager.LoadAssetAsync( _assetBundleName, clipName, typeof( AudioClip ) );
						yield return abRequest;	
						
						clip = abRequest != null ? abRequest.GetAsset<AudioClip>() : null;
					}
					
					if ( clip != null )
					{
						CutsceneAudio.LoadCutsceneAudio( clip );
						CutsceneAudio.Play();
					}
				}
			}
			
			// Transition storyArtwork in - after, cutscene transition out.
			FENVIBEXTools.ResetPlayForward( CutsceneFadeIn );
			
			yield return null;
		}

		public static string GetPrefabResourcePathForCutscene( Cutscene cutsceneToLoad )
		{
			return kPrefabResourcePath + cutsceneToLoad.ToString();
		}
		/// <summary>
		/// Inside the delay window taps are ignored. The first valid tap completes the cutscene,
		/// and the next one exits it.
		/// </summary>
		public override void OnCutsceneTapped()
		{
			float curTime = Time.realtimeSinceStartup;
			
			// Hacking in a delay so we don't trigger all cutscene code when
			// just playing.
			if ( curTime - _delayStartTime < kInputDelayInSeconds )
			{
				return;
			}
			
			if ( _cutsceneCompleted == true )
			{
				// Cutscene done - ignore taps.
				return;
			}
			
			if ( _showingSkip == true )
			{
				OnExitCutscene();
			}
			else
			{
				_delayStartTime = curTime;
				
				OnCutsceneCompleted();
			}
		}
		
		/// <summary>
		/// Can be reached from both the item's event and a tap. A second call only repeats the
		/// reveal.
		/// </summary>
		private void OnCutsceneCompleted()
		{
			_showingSkip = true;
			
			// Show the begin label now that the cutscene is completed.
			LabelBeginScenario.gameObject.SetActive( true );

			// Contrary to the intuition on the name, this reveals
			// all labels, be it storyLabels or storyArtwork.
			_cutscene.RevealAllStoryLabels();
			
			if ( _isNewGame )
			{
				LabelBeginScenario.text = Localization.Get( "CUTSCENE_START" );
			}
			else
			{
				LabelBeginScenario.text = Localization.Get( "CUTSCENE_END" );
			}
		}

		protected override void Initialize ()
		{
			// No op.
		}
	
		protected override void OnExitCutscene ()
		{
			StartCoroutine( CoroutineTransitionOut() );
		}

		/// <summary>
		/// Bundle names are lower-case. Scenario "ABC" with "EN" gives audio/abc/en.
		/// </summary>
		private static string GetAudioAssetBundleName( Scenario scenario, string languageCode )
		{
			if ( scenario != null )
			{
				return string.Format( "audio/{0}/{1}",
									  scenario.Abbreviation,
									  languageCode ).ToLower();
			}
			
			return string.Format( "audio/general/{0}", languageCode ).ToLower();
		}
		
		private IEnumerator CoroutineTransitionOut()
		{
			// Put the transition frame in.
			SceneTransitioner.gameObject.SetActive( true );
			
			// Run the transition in.
			yield return StartCoroutine( FENVIBEXTools.CoroutinePlayForward( SceneTransitioner ) );
			

			// The cutscene and background are removed only for new games, otherwise the screen
			// stays covered.
			if ( _isNewGame )
			{
				// Pull down the cutscene.
				if ( _cutsceneObject != null )
				{
					_cutsceneObject.SetActive( false );
				}
				
				CutsceneBG.SetActive( false );
				
				// Run the transition out.
				yield return StartCoroutine( FENVIBEXTools.CoroutinePlayReverse( SceneTransitioner ) );
			}

			CutsceneAudio.Stop();
			
			// Unloads the bundle used last, which may be the English fallback one.
			if ( string.IsNullOrEmpty( _assetBundleName ) == false )
			{
				AssetBundleManager.UnloadAssetBundle( _assetBundleName );
			}
			
			_cutsceneCompleted = true;
		}
	}
}
