// Stand-in for the engine's AudioSource, AudioClip and AudioListener (UnityEngine): no sound is made.
// An AudioSource holds what is set on it and plays over game time: it stops by itself when its clip's
// length has passed (unless the clip's length is unknown, i.e. 0).

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_StartTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || clip == null)
					return false;
				if (clip.length <= 0f)
					return true;
				return Time.time - m_StartTime < clip.length;
			}
		}

		public void Play()
		{
			m_Playing = true;
			m_StartTime = Time.time;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
