/*
 * Loads the looping tracks and one-shot effects named by the LoopID and SoundID enums from
 * Resources, and registers them with the base audio controller under numeric audio IDs. Initialize
 * runs the base setup first and then both loaders. A static helper stops background audio.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class MoM_AudioController : AudioController
	{
		protected override void Initialize ()
		{
			base.Initialize ();
			
			LoadLoopTracks();
			LoadEffects();
		}

		#region Private Methods
		public static void StopAmbient()
		{
			// Does nothing when no controller instance exists.
			if ( s_instance != null )
			{
				// This checks for both BG_Effect and BG_Loop.
				StopBG();
			}
		}
		
		private void LoadLoopTracks()
		{
			// Starts at 1, so enum value 0 is skipped; each cast turns a counter into an enum
			// value, which relies on the values running in order up to the name count.
			for ( int curLoopID = 1; curLoopID < Enum.GetNames( typeof( LoopID ) ).Length; ++curLoopID )
			{
				// The description text of each enum value holds its track count.
				int numTracks = Convert.ToInt32( ( (LoopID)curLoopID ).GetDescription() );
				
				string keyName = ((LoopID)curLoopID).ToString();
				// For Ambient_GameViewAtmosphere the folder becomes Ambient, and the part after
				// the last underscore becomes the file stem.
				string typeKeyName = keyName.Remove( keyName.LastIndexOf( '_' ) );
				
				for ( int curIndex = 0; curIndex < numTracks; ++curIndex )
				{
					string curSceneName = keyName.Substring( keyName.LastIndexOf( '_' ) + 1 );
					
					// Convert loop ID's into a range of audio IDs
					int curAudioID = curLoopID * 100 + curIndex;
					
					string curPath = "Audio/Loop/" + typeKeyName + '/' + curSceneName + '_';
					
					// Loop 3 with index 4 gives audio ID 304 and a path ending in _05; index 9
					// gives _10, with no padding.
					if ( curIndex < 9 )
					{
						// First sounds start at 01.
						curPath = curPath + '0' + ( curIndex + 1 ).ToString();
					}
					else
					{
						curPath = curPath + ( curIndex + 1 ).ToString();
					}
					
					AddAudioLoopClip( curAudioID, (AudioClip)Resources.Load( curPath ) );
				}
			}
		}
		
		private void LoadEffects()
		{
			// Follows the same scheme as the loop loader, but reads SoundID, loads from
			// Audio/Single and fills the effect table.
			for ( int curSoundID = 1; curSoundID < Enum.GetNames( typeof( SoundID ) ).Length; ++curSoundID )
			{
				int numSounds = Convert.ToInt32( ( (SoundID)curSoundID ).GetDescription() );
				
				string keyName = ((SoundID)curSoundID).ToString();
				string typeKeyName = keyName.Remove( keyName.LastIndexOf( '_' ) );

				for ( int curIndex = 0; curIndex < numSounds; ++curIndex )
				{
					string curSoundName = keyName.Substring( keyName.LastIndexOf( '_' ) + 1 );
					
					// Convert Sound ID's into a range of Audio ID
					int curAudioID = curSoundID * 100 + curIndex;
					
					string curPath = "Audio/Single/" + typeKeyName + '/' + curSoundName + '_';
					
					if ( curIndex < 9 )
					{
						// First sounds start at 01.
						curPath = curPath + '0' + ( curIndex + 1 ).ToString();
					}
					else
					{
						curPath = curPath + ( curIndex + 1 ).ToString();
					}
					
					AddAudioFxClip( curAudioID, (AudioClip)Resources.Load( curPath ) );
				}
			}
		}
		#endregion
	}
}
