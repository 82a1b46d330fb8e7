// Stand-in for the game's servers as one program: starts the update server (HTTP) and the game server (TCP)
// on 127.0.0.1 and logs each request and protocol until killed.
using System;
using System.IO;
using System.Threading;

namespace Server
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int updatePort = 8081;
			int gamePort = 8090;
			string updateRoot = null;
			for (int i = 0; i < args.Length; i += 2)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				if (args[i] == "--update-port" && value != null)
					updatePort = int.Parse(value);
				else if (args[i] == "--game-port" && value != null)
					gamePort = int.Parse(value);
				else if (args[i] == "--update-root" && value != null)
					updateRoot = value;
				else
				{
					Console.Error.WriteLine("usage: Server [--update-port N] [--game-port N] [--update-root DIR]");
					return 2;
				}
			}
			if (updateRoot == null)
				updateRoot = FindUpdateRoot();
			if (updateRoot == null || !Directory.Exists(updateRoot))
			{
				Console.Error.WriteLine("update root not found: " + (updateRoot ?? "stubs/update") + " (give --update-root DIR)");
				return 2;
			}

			UpdateServer update = new UpdateServer(updateRoot, updatePort);
			update.Start();
			GameServer game = new GameServer(gamePort);
			game.Start();
			Console.WriteLine("update server: http://127.0.0.1:" + update.Port + "/ root " + update.Root);
			Console.WriteLine("game server: 127.0.0.1:" + game.Port);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		/// <summary>The stubs/update folder, looked for upwards from the program's folder, then from the working folder.</summary>
		private static string FindUpdateRoot()
		{
			foreach (string start in new string[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string candidate = Path.Combine(d.FullName, "stubs", "update");
					if (Directory.Exists(candidate))
						return candidate;
				}
			}
			return null;
		}
	}
}
