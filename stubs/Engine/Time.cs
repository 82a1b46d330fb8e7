// Stand-in for the engine's Time (UnityEngine): game time advances by a fixed step per frame of the
// stand-in player loop (deterministic); realtimeSinceStartup is the real clock.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public class Time
	{
		internal static double s_time;
		internal static int s_frameCount;
		static float s_deltaTime = 1f / 30f;
		static float s_fixedDeltaTime = 1f / 30f;
		static readonly Stopwatch s_clock = Stopwatch.StartNew();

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

		public static float realtimeSinceStartup
		{
			get { return (float)s_clock.Elapsed.TotalSeconds; }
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
