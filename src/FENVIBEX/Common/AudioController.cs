/*
 * Plays sound effects and background loops through one shared instance. The static methods forward
 * to that instance and do nothing while it is unset. Initialize must run first, since it sets the
 * instance and creates the two background sources. Effects are looked up by integer id and played
 * as one-shots on AudioSourceFx. Loops come from a second dictionary and play on two sources that
 * trade places through a crossfade, with volumes moving in steps of 0.05 within 0 to 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace FENVIBEX.Common
{
	public class AudioController : SingletonBehaviour<AudioController>
	{
		/// <summary>
		/// Set by Initialize; every static entry point checks it before reaching the instance.
		/// </summary>
		protected static AudioController	s_instance	= null;
		
		/// <summary>
		/// Checked by PlaySound, PlayAmbient and both PlayFx overloads; PlayBG, StopBG and the
		/// volume calls ignore it.
		/// </summary>
		public static bool IsEnabled = true;
		
		public AudioSource 		AudioSourceFx;
		
		protected Dictionary<int, AudioClip> _dictAudioFx;
		protected Dictionary<int, AudioClip> _dictAudioLoop;
		
		/// <summary>
		/// The two background sources: _currBG is the one heard and _nextBG the one a crossfade
		/// brings in, and CrossFade swaps the two references when it ends.
		/// </summary>
		protected AudioSource[] _audioSources 	= new AudioSource[2];
		private AudioSource _currBG;
		private AudioSource _nextBG;
		private Coroutine _crossFade;
		
		/// <summary>
		/// Looping flag of the background clip started last, reported by IsBGLooping.
		/// </summary>
		private bool _looping;
		
		protected float _FXVolume	= 1f;
		protected float _BGVolume 	= 1f;
		
		#region Static API (Helper functions that call the instance)
		
		public static void PlaySound(SoundID id)
		{
			if (!FENVIBEXPlayerPrefs.GetBool("PREF_SOUNDFX", true))
				return;

			// Invalid is skipped before its description is parsed as a number.
			if (id == SoundID.Invalid)
				return;
			
			if (s_instance != null && IsEnabled)
			{
				// The description must parse as an integer, the number of variants, or Convert
				// throws. Each variant sits at id * 100 + n, so an id of value 3 with description
				// "4" and a Random.value of 0.6 gives n = 2 and clip 302. Variant keys stay apart
				// from the next id only while the range is at most 100.
				int range  = System.Convert.ToInt32(id.GetDescription());
				int random = (int)(Random.value * range);
				int index  = (int)id * 100 + random;
				
				PlayFx(index);
			}
		}
		
		public static void PlayAmbient(LoopID id, bool looping = true)
		{
			if (s_instance != null && IsEnabled)
			{
				int range  = System.Convert.ToInt32(id.GetDescription());
				int random = (int)(Random.value * range);
				int index  = (int)id * 100 + random;
				
				PlayBG(index, looping);
			}
		}

		public static bool IsBGPlaying { get { return s_instance != null ? s_instance._currBG != null && s_instance._currBG.isPlaying : false; } }

		public static bool IsBGLooping { get { return s_instance != null ? s_instance._looping : false; } }

		public static void SetBGVolume(float volume)
		{
			if (s_instance != null)
				s_instance.ImplSetBGVolume(volume);
		}
			
		public static void FXVolumeUp()
		{
			if (s_instance != null)
				s_instance.ImplFXVolumeUp();
		}
		
		public static void FXVolumeDown()
		{
			if (s_instance != null)
				s_instance.ImplFXVolumeDown();
		}
		
		public static void PlayFx(int id)
		{
			if (s_instance != null && IsEnabled)
				s_instance.ImplPlayFx(id);
		}
		
		public static void PlayFx(AudioClip clip)
		{
			if (s_instance != null && IsEnabled)
				s_instance.ImplPlayFx(clip);
		}
		
		public static void PlayBG(int id, bool looping)
		{
			if (s_instance != null)
				s_instance.ImplPlayBG(id, looping);
		}
			
		public static void PlayBG(AudioClip clip, bool looping)
		{
			if (s_instance != null)
				s_instance.ImplPlayBG(clip, looping);
		}
		
		public static void StopBG()
		{
			if (s_instance != null)
				s_instance.ImplStopBG();
		}
		
		public static void BGVolumeUp()
		{
			if (s_instance != null)
				s_instance.ImplBGVolumeUp();
		}
		
		public static void BGVolumeDown()
		{
			if (s_instance != null)
				s_instance.ImplBGVolumeDown();
		}
		#endregion
		
		#region Init/Cleanup
		protected override void Initialize ()
		{
			s_instance = this;
			
			_dictAudioFx   = new Dictionary<int, AudioClip>(64);
			_dictAudioLoop = new Dictionary<int, AudioClip>(32);
			
			if (_audioSources != null)
			{
				// Both background sources exist only after this runs, and each play sets loop
				// again.
				for (int i = 0; i < 2; i++)
				{					
					_audioSources[i] = gameObject.AddComponent<AudioSource>();
					_audioSources[i].loop = true;
				}
			}
			
			_currBG = _audioSources[0];
			_nextBG = _audioSources[1];
		}
		
		protected override void Shutdown()
		{
			base.Shutdown ();
		}
		#endregion
		
		#region FX Audio Methods
		/// <summary>
		/// A repeated uid replaces the stored clip and null clips are dropped, so a lookup finds a
		/// clip or nothing.
		/// </summary>
		protected void AddAudioFxClip(int uid, AudioClip clip)
		{
			if (clip == null)
				return;
			
			if (_dictAudioFx != null)
			{
				if (_dictAudioFx.ContainsKey(uid))
				{
					_dictAudioFx[uid] = clip;
				}
				else
				{
					_dictAudioFx.Add(uid, clip);
				}
			}
		}
		
		private void ImplFXVolumeUp()
		{
			// With steps of 0.05 clamped at 1, twenty steps go from silence to full.
			_FXVolume += 0.05f;
			if (_FXVolume > 1f)
				_FXVolume = 1f;
			
			AudioSourceFx.volume = _FXVolume;
		}
		
		private void ImplFXVolumeDown()
		{
			_FXVolume -= 0.05f;
			if (_FXVolume < 0f)
				_FXVolume = 0f;
			
			AudioSourceFx.volume = _FXVolume;
		}
		
		private void ImplPlayFx(int id)
		{
			if (AudioSourceFx == null)
			{
				return;	
			}
			
			if (_dictAudioFx == null)
			{
				return;	
			}
			
			// An index with no registered clip, such as a variant never added, plays nothing.
			if (_dictAudioFx.ContainsKey(id))
			{
				AudioClip clip = _dictAudioFx[id];
				if (clip == null)
					return;
				
				AudioSourceFx.PlayOneShot(clip);
			}
		}
		
		private void ImplPlayFx(AudioClip clip)
		{
			if (clip == null)
				return;
		
			if (AudioSourceFx == null)
				return;

			// This overload reads the sound preference itself, since callers can reach it without
			// PlaySound.
			if (!FENVIBEXPlayerPrefs.GetBool("PREF_SOUNDFX", true))
				return;
				
			AudioSourceFx.PlayOneShot(clip);
		}
		#endregion
		
		#region BG Audio Methods
		protected void AddAudioLoopClip(int uid, AudioClip clip)
		{
			if (clip == null)
				return;
			
			if (_dictAudioLoop != null)
			{
				if (_dictAudioLoop.ContainsKey(uid))
				{
					_dictAudioLoop[uid] = clip;
				}
				else
				{
					_dictAudioLoop.Add(uid, clip);
				}
			}
		}
		
		private void ImplSetBGVolume(float volume)
		{
			// The clamped level is written to both sources, and CrossFade raises an incoming track
			// only up to it.
			volume = Mathf.Clamp(volume, 0f, 1f);
			
			_BGVolume = volume;
			
			_currBG.volume  = _BGVolume;
			_nextBG.volume  = _BGVolume;
		}
		
		private void ImplBGVolumeUp()
		{
			_BGVolume += 0.05f;
			if (_BGVolume > 1f)
				_BGVolume = 1f;
			
			_audioSources[0].volume = _BGVolume;
			_audioSources[1].volume = _BGVolume;
		}
		
		private void ImplBGVolumeDown()
		{
			_BGVolume -= 0.05f;
			if (_BGVolume < 0f)
				_BGVolume = 0f;
			
			_audioSources[0].volume = _BGVolume;
			_audioSources[1].volume = _BGVolume;
		}
		
		private void ImplPlayBG(int id, bool looping)
		{
			if (_dictAudioLoop == null)
				return;
			
			if (_dictAudioLoop.ContainsKey(id))
			{
				AudioClip clip = _dictAudioLoop[id];
				if (clip == null)
					return;

				ImplPlayBG(clip, looping);
			}
		}
		
		private void ImplPlayBG(AudioClip clip, bool looping)
		{
			// With nothing playing, the clip starts at once on the current source at its existing
			// volume; otherwise it starts silent on the other source and CrossFade brings it in.
			if (!_currBG.isPlaying && !_nextBG.isPlaying)
			{
				_currBG.clip = clip;
				_currBG.Play();
				_looping = looping;
				_currBG.loop = _looping;
			}
			else
			{
				_nextBG.clip = clip;
				_nextBG.volume = 0f;
				_nextBG.Play();
				_looping = looping;
				_nextBG.loop = _looping;
				
				// A fade still under way goes on with the new clip in place of the one it faded in.
				if (_crossFade != null)
					StopCoroutine(_crossFade);
				_crossFade = StartCoroutine(CrossFade());
			}
		}
		
		private void ImplStopBG()
		{
			_currBG.Stop();
		}
		
		private IEnumerator CrossFade()
		{
			// Each frame the old track drops 0.1 and the new one rises 0.1 toward _BGVolume, so
			// from levels of 1 and 0 the swap takes about ten frames, tied to frame rate rather
			// than time.
			while (_currBG.volume > 0)
			{
				if (_currBG.volume > 0.1f)
				{
					_currBG.volume -= 0.1f;
				}
				else
				{
					_currBG.volume = 0;
				}
				if (_nextBG.volume < _BGVolume - 0.1f)
				{
					_nextBG.volume += 0.1f;
				}
				else
				{
					_nextBG.volume = _BGVolume;
				}
				yield return null;
			}
			// A fade taken over partway ends before the new track is up, so it is set to full.
			_nextBG.volume = _BGVolume;
			
			// The swap makes _currBG name the track now heard, and the silenced old one is stopped
			// so it is free for the next fade.
			AudioSource temp = _nextBG;
			_nextBG = _currBG;
			_currBG = temp;
			
			_nextBG.Stop();
		}
		#endregion
	}
}
