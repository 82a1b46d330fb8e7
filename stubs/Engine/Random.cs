// Stand-in for the engine's Random (UnityEngine): Range over System.Random.
// Range(float, float) includes both ends; Range(int, int) excludes max.

namespace UnityEngine
{
	public sealed class Random
	{
		static System.Random rng = new System.Random();

		public static float Range(float min, float max)
		{
			double t = rng.Next(0, 16777217) / 16777216.0;
			return (float)(min + (max - min) * t);
		}

		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return rng.Next(min, max);
		}
	}
}
