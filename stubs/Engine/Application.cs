// Stand-in for the engine's Application (UnityEngine): paths and network state that the host sets,
// OpenURL (logged), targetFrameRate (kept; the stand-in player loop runs at its own step).
using System;

namespace UnityEngine
{
	public class Application
	{
		// The path of the APK file (a zip); set by the host.
		public static string dataPath { get; set; }

		// A writable folder; set by the host.
		public static string persistentDataPath { get; set; }

		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static int targetFrameRate { get; set; } = -1;

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}
	}
}
