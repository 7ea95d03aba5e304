/*
 * Drives one cutscene prefab. Start hides every story label and adjusts its font for the stored
 * language, then lays out the table. Update fades the labels in at their set times and raises
 * CutsceneCompleted once, after the continue time has passed. RevealAllStoryLabels lets a listener
 * fade every label in at once.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class MoM_CutsceneItem : MonoBehaviour
	{
		public delegate void CutsceneCompletedDelegate();
		/// <summary>
		/// Raised at most once per item, from Update.
		/// </summary>
		public event CutsceneCompletedDelegate CutsceneCompleted;
		
		public UILabel[]	StoryLabels;

		/// <summary>
		/// Seconds after Start, one entry per story label, expected to rise strictly.
		/// </summary>
		public float[]		StoryLabelRevealTime;
		public string		CutsceneAudioName;
		public UITable		TableStoryLabels;
		/// <summary>
		/// Seconds after Start at which CutsceneCompleted fires.
		/// </summary>
		public float		DisplayContinueTime;
		
		private float _startingTime;
		public float _currentTime;
		/// <summary>
		/// Index of the next label to reveal, shared by both arrays.
		/// </summary>
		private int _nextLabelReveal;

		private bool _cutsceneCompleted;
		private bool _isAnimating = true;

		#region Monobehaviour Calls
		void Start () 
		{
			_startingTime = Time.time;
			
			// A mismatch is only logged; nothing is corrected.
			if (StoryLabels.Length != StoryLabelRevealTime.Length)
			{
				DebugBehaviour.LogError("Cutscene - Num of Storylabels does not match Num of RevealTimes");
			}
			
			float lastRevealTime = 0.0f;
			
			// Sanitize our data before doing anything.
			for ( int index = 0; index < StoryLabelRevealTime.Length; ++index )
			{
				// The check is strict: {1, 1} logs at the second entry, and a first entry of 0
				// logs too.
				if ( StoryLabelRevealTime[ index ] > lastRevealTime )
				{
					lastRevealTime = StoryLabelRevealTime[ index ];
				}
				else
				{
					DebugBehaviour.LogError("Cutscene - Reveal Time array has improper value");
				}
			}
			
			UILocalize localizeComponent = null;
			
			// True for ja, zh, ru, ko and th, which shrinks the labels to size 17.
			bool useSmallFont = UseSmallFont();
			
			// Fade out all storyLabels
			foreach (UILabel label in StoryLabels) 
			{
				label.alpha = 0.0f;
				
				if ( useSmallFont == true )
				{
					label.fontSize = 17;
				}
				
				if ( MoM_Globals.IsThai() == true )
				{
					label.spacingY = 7;
				}
				
				// We're going to be Manually updating the UI localize for the
				// storylabels, since they might have changed due to a language
				// force from multiplayer.
				localizeComponent = label.GetComponent<UILocalize>();
				if ( localizeComponent != null )
				{
					localizeComponent.OnLocalize();
				}
			}
			
			// We should update our table now that all font changes are done.
			TableStoryLabels.repositionNow = true;
		}
		
		void Update ()
		{
			_currentTime = Time.time - _startingTime;
			
			if ( _isAnimating == true )
			{
				// At most one label is revealed per frame; if two times have already passed, the
				// second waits for the next frame.
				if ( _currentTime > StoryLabelRevealTime[ _nextLabelReveal ] )
				{
					RevealStoryLabel( StoryLabels[ _nextLabelReveal ] );
					_nextLabelReveal++;
				}
				
				if ( _nextLabelReveal >= StoryLabelRevealTime.Length )
				{
					_isAnimating = false;
				}
			}
			
			// Runs whether or not the labels are still animating.
			if ( _cutsceneCompleted == false && _currentTime > DisplayContinueTime )
			{
				if ( CutsceneCompleted != null )
				{
					CutsceneCompleted();
				}
				
				_cutsceneCompleted = true;
			}
		}
		#endregion
		
		#region Public Methods
		private void RevealStoryLabel (UILabel storyLabel) 
		{
			// The table is repositioned before the label starts to fade in.
			TableStoryLabels.Reposition();
			storyLabel.GetComponent<TweenAlpha>().PlayForward();
		}
		
		public void RevealAllStoryLabels()
		{
			foreach (UILabel label in StoryLabels) 
			{
				TweenAlpha tween = label.GetComponent<TweenAlpha>();
				// Overrides each tween's own duration, so every label fades in over 0.5 s.
				tween.duration = 0.5f;
				tween.PlayForward();
			}
		}
		#endregion
		
		#region Private Methods
		private static bool UseSmallFont()
		{
			// Falls back to "en", which keeps the normal font.
			string languageCode = FENVIBEXPlayerPrefs.GetString( "PREF_LANGUAGE", "en" );
			
			return ( languageCode == "ja" ||
					 languageCode == "zh" ||
					 languageCode == "ru" ||
					 languageCode == "ko" ||
					 languageCode == "th" );
		}
		#endregion
	}
}
