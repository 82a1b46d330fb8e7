// Stand-in for the engine's Application (UnityEngine): paths and network state that the host sets,
// OpenURL (logged and recorded), targetFrameRate (kept; the stand-in player loop runs at its own step).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Application
	{
		static readonly object s_lock = new object();

		// The path of the APK file (a zip); set by the host.
		public static string dataPath { get; set; }

		// A writable folder; set by the host.
		public static string persistentDataPath { get; set; }

		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static int targetFrameRate { get; set; } = -1;

		// Every URL passed to OpenURL, in order (for the host and tests).
		public static readonly List<string> openedURLs = new List<string>();

		public static void OpenURL(string url)
		{
			lock (s_lock) {
				openedURLs.Add(url);
			}
			Debug.Log("OpenURL: " + url);
		}
	}
}
