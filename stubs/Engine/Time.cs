// Stand-in for the engine's Time (UnityEngine): game time advances by a fixed step per frame of the
// stand-in player loop (deterministic).
using System;

namespace UnityEngine
{
	public class Time
	{
		internal static double s_time;
		internal static int s_frameCount;
		static float s_deltaTime = 1f / 30f;
		static float s_fixedDeltaTime = 1f / 30f;

		public static float time
		{
			get { return (float)s_time; }
		}

		// No level is ever loaded after the first, so this is the game time.
		public static float timeSinceLevelLoad
		{
			get { return (float)s_time; }
		}

		public static float deltaTime
		{
			get { return s_deltaTime; }
		}

		public static float smoothDeltaTime
		{
			get { return s_deltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return s_fixedDeltaTime; }
			set { s_fixedDeltaTime = value; }
		}

		internal static void Advance(float step)
		{
			s_frameCount++;
			s_time += step;
			s_deltaTime = step;
			s_fixedDeltaTime = step;
		}
	}
}
