// Stand-in for the engine's Terrain and TerrainData (UnityEngine): a flat terrain. SampleHeight is, as
// in the engine, relative to the terrain's own position, so a flat terrain answers 0 everywhere and
// callers add GetPosition().y.

namespace UnityEngine
{
	public class Terrain : Behaviour
	{
		public TerrainData terrainData { get; set; }

		// The last enabled terrain among the active scene objects.
		public static Terrain activeTerrain
		{
			get
			{
				Terrain found = null;
				foreach (Terrain t in Object.FindObjectsOfType<Terrain>())
					if (t != null && t.enabled)
						found = t;
				return found;
			}
		}

		public Vector3 GetPosition()
		{
			return transform.position;
		}

		public float SampleHeight(Vector3 worldPosition)
		{
			return 0f;
		}
	}

	public class TerrainData : Object
	{
		public Vector3 size { get; set; }
	}
}
