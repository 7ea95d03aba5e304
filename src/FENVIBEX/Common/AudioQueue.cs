/*
 * Plays clips back to back on two alternating sources, scheduled on the audio DSP clock so each
 * starts when the previous one ends plus a short gap. About one second before the next start time,
 * Update schedules the slot _flip names and then flips, so 1 - _flip is the slot scheduled last. A
 * coroutine then stops the other source and raises ClipChanged when the new clip starts.
 */
using UnityEngine;
using System.Collections;

namespace FENVIBEX.Common
{
	public class AudioQueue : MonoBehaviour
	{
		public delegate void ClipChangeDelegate();
		public event ClipChangeDelegate ClipChanged;

		public float BPM				= 140f; 
		public int BeatsPerSegment 		= 16;
		public bool Running 			= false;		
		
		private double _nextEventTime	= 0;
		private int _flip 				= 0;
		private AudioClip[] _clips 		= new AudioClip[2];
		private AudioSource[] _audioSources = new AudioSource[2];
		
		void Start () 
		{
			if (_audioSources != null)
			{
				for (int i=0; i<2; i++)
				{
					_audioSources[i] = gameObject.AddComponent<AudioSource>();
				}
				
				_nextEventTime = AudioSettings.dspTime + 2.0;
				Running = true;
			}
		}
		
		void Update () 
		{
			if (!Running)
				return;
			
			double time = AudioSettings.dspTime;
			
			if (time + 1.0 > _nextEventTime)
			{
				float length = 0f;
				if (_clips[_flip] != null)
				{
					_audioSources[_flip].clip = _clips[_flip];
					length = _audioSources[_flip].clip.length;
					
					_audioSources[_flip].PlayScheduled(_nextEventTime);
					StartCoroutine(CoroutineNotifyClipChanged((float)((_nextEventTime - time) - 1.0)));
				}
				
				// The gap is 60 / (BPM * BeatsPerSegment), about 0.027 s at 140 and 16. An empty
				// slot adds no length, but the schedule still advances and flips.
				_nextEventTime += length + 60.0f / (BPM * BeatsPerSegment);
				_flip = 1 - _flip;
			}		
		}
		
		public void Pause()
		{
			if (_audioSources[1 - _flip].isPlaying)
			{
				_audioSources[1 - _flip].Pause();
			}
			Running = false;
		}
		
		public void Resume()
		{
			if (_audioSources[1 - _flip].isPlaying)
			{
				_audioSources[1 - _flip].UnPause();
			}
			Running = true;
		}
		
		public AudioClip CurrentClip { get { return _clips != null ? _clips[1 - _flip] : null; } }
		public AudioClip StagedClip { get { return _clips != null ? _clips[_flip] : null; } }
		
		public void SetNextClip(AudioClip clip)
		{
			if (clip == null || _clips == null)
				return;
			
			// A slot whose source is playing cannot be replaced, and clips stay in their slots,
			// repeating until replaced.
			if (_audioSources[_flip] != null && _audioSources[_flip].isPlaying)
				return;
			
			_clips[_flip] = clip;
		}
		
		IEnumerator CoroutineNotifyClipChanged(float delay)
		{
			yield return new WaitForSeconds(delay + 1f);

			_audioSources[_flip].Stop();

			if (ClipChanged != null)
				ClipChanged.Invoke();
		}
	}
}
