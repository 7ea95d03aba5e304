// Stand-in for the engine's audio (UnityEngine): AudioClip lengths, AudioSource playback state in frame time, AudioSettings.dspTime.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public static class AudioSettings
	{
		public static double dspTime { get { return Time.realtimeSinceStartup; } }
	}

	// Nothing is heard; isPlaying turns false once the clip's length has passed in frame time, unless it loops.
	public class AudioSource : Behaviour
	{
		double m_Start = -1.0;
		double m_PausedAt = -1.0;
		double m_OneShotEnd = -1.0;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }

		static double Now { get { return AudioSettings.dspTime; } }

		public bool isPlaying
		{
			get
			{
				double now = m_PausedAt >= 0.0 ? m_PausedAt : Now;
				bool main = clip != null && m_Start >= 0.0 && now >= m_Start && (loop || now < m_Start + clip.length);
				return main || (m_PausedAt < 0.0 && Now < m_OneShotEnd);
			}
		}

		public void Play()
		{
			m_Start = Now;
			m_PausedAt = -1.0;
		}

		public void PlayScheduled(double time)
		{
			m_Start = time;
			m_PausedAt = -1.0;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null)
			{
				m_OneShotEnd = System.Math.Max(m_OneShotEnd, Now + clip.length);
			}
		}

		public void Stop()
		{
			m_Start = -1.0;
			m_PausedAt = -1.0;
			m_OneShotEnd = -1.0;
		}

		public void Pause()
		{
			if (m_PausedAt < 0.0 && m_Start >= 0.0)
			{
				m_PausedAt = Now;
			}
		}

		public void UnPause()
		{
			if (m_PausedAt >= 0.0)
			{
				m_Start += Now - m_PausedAt;
				m_PausedAt = -1.0;
			}
		}
	}
}
