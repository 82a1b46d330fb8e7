// Stand-in for the engine's Debug (UnityEngine): each log call writes one line to the console.
using System;

namespace UnityEngine
{
	public class Debug
	{
		static readonly object s_lock = new object();

		public static void Log(object message)
		{
			Write(message == null ? "Null" : message.ToString());
		}

		public static void LogError(object message)
		{
			Write("Error: " + (message == null ? "Null" : message.ToString()));
		}

		// Exceptions caught in engine messages and coroutine steps.
		internal static void LogException(Exception e)
		{
			Write("Exception: " + e);
		}

		static void Write(string line)
		{
			lock (s_lock) {
				Console.WriteLine(line);
			}
		}
	}
}
