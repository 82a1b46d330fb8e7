// Stand-in for the engine's ParticleSystem (UnityEngine): a holder of its start values and of whether
// it plays (it plays from the start, as with the engine's play-on-awake); no particles exist.

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool m_Playing = true;

		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startRotation { get; set; }

		public bool isPlaying { get { return m_Playing; } }

		// withChildren: also the particle systems below this object.
		public void Stop(bool withChildren)
		{
			m_Playing = false;
			if (!withChildren)
				return;
			foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>(true))
				p.m_Playing = false;
		}
	}
}
