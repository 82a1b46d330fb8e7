// Stand-in for the engine's Screen and SleepTimeout (UnityEngine): the screen size is device state that the
// host sets through SetResolution (as the code itself does).
using System;

namespace UnityEngine
{
	public class Screen
	{
		static int s_width = 1280;
		static int s_height = 720;

		public static int width
		{
			get { return s_width; }
		}

		public static int height
		{
			get { return s_height; }
		}

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_width = width;
			s_height = height;
		}
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
