using System;
using System.IO;
using System.Linq;
using System.Threading;
using LuaInterface;
using Server;
using UnityEngine;

// Boots the client the way the host does: the first scene, an APK zipped from stubs/apk with the
// test content of tests/data/apk laid over it, the stand-in update and game servers on free
// loopback ports; then runs frames until the launch has reached the ready state.
public static class Harness
{
	public static string Data = Path.Combine(AppContext.BaseDirectory, "data");
	public static string Run;
	public static UpdateServer Update;
	public static GameServer Game;

	// The persistent folder and the write path, with the StreamingAssets files the code reads.
	public static void Paths()
	{
		if (Run != null) return;
		Run = Path.Combine(Path.GetTempPath(), "client-tests-" + Environment.ProcessId);
		if (Directory.Exists(Run)) Directory.Delete(Run, true);
		Application.persistentDataPath = Path.Combine(Run, "persistent");
		CopyDir(Path.Combine(Data, "StreamingAssets"), Path.Combine(Application.persistentDataPath, "StreamingAssets"));
		baselogic.writePath = Application.persistentDataPath;
	}

	// The update server's files for a server on the given port: ipconfig.txt and version.txt.
	public static string UpdateRoot(string dir, int port, string version)
	{
		string url = "http://127.0.0.1:" + port + "/";
		Directory.CreateDirectory(Path.Combine(dir, "android", "default"));
		Directory.CreateDirectory(Path.Combine(dir, "ver"));
		File.WriteAllText(Path.Combine(dir, "android", "default", "ipconfig.txt"),
			"serverResURL=" + url + "res/\r\nserverVerURL=" + url + "ver/\r\nserverOperURL=" + url + "oper/\r\n");
		File.WriteAllText(Path.Combine(dir, "ver", "version.txt"), version);
		return url;
	}

	public static void Boot()
	{
		if (Game != null) return;
		Paths();
		string root = FirstScene.FindRoot();
		string staging = Path.Combine(Run, "apk");
		CopyDir(Path.Combine(root, "stubs", "apk"), staging);
		if (Directory.Exists(Path.Combine(Data, "apk"))) CopyDir(Path.Combine(Data, "apk"), staging);
		Application.dataPath = FirstScene.MakeApk(staging, Path.Combine(Run, "client.apk"));
		Update = new UpdateServer(Path.Combine(Run, "update"), 0);
		Update.Start();
		string url = UpdateRoot(Update.Root, Update.Port, "1.0.0|1.0.0");
		Game = new GameServer(0);
		Game.Start();
		luahelper.luaModule.DoString("serverPort = " + Game.Port, "harness");
		FirstScene.Build();
		Assert(Frames(() => GameObject.Find("resupdateframe") != null, 100), "update screen");
		GameObject.Find("resupdateframe").GetComponent<ResUpdate>().ServerAddrUrl = url;
		Assert(Frames(() => baselogic.mScriptLoadOK, 3000), "launch");
		// The launch's own login (the SDK's answer) is in before any test logs in (LaunchTests checks it).
		Frames(() => Game.Received.Any(p => p.id == 1), 3000);
	}

	// The scene frame (layout sceneframe: the name list and the pad), made once as the window
	// "sceneframe" and shared by every test; no test destroys it.
	public static void SceneFrame()
	{
		if (windowfunction.getWindowObject("sceneframe") == null)
			Lua("Window.createWindow('sceneframe', 'sceneframe', 0, 0, 1, nil)");
	}

	// Runs frames until done() holds, giving threads and sockets time between frames.
	public static bool Frames(Func<bool> done, int maxFrames)
	{
		return PlayerLoop.RunUntil(() => { Thread.Sleep(1); return done(); }, maxFrames);
	}

	// A window element by its path, as the Lua libraries find it.
	public static GameObject Win(string path)
	{
		return windowfunction.getWindowObject(path);
	}

	public static T Get<T>(string path) where T : Component
	{
		return Win(path).GetComponent<T>();
	}

	public static object Lua(string chunk)
	{
		object[] r = luahelper.luaModule.DoString(chunk, "test");
		return r != null && r.Length > 0 ? r[0] : null;
	}

	static void Assert(bool ok, string what)
	{
		if (!ok) throw new Exception("harness: " + what + " not reached");
	}

	static void CopyDir(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories)) {
			Directory.CreateDirectory(Path.Combine(to, Path.GetRelativePath(from, dir)));
		}
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) {
			File.Copy(file, Path.Combine(to, Path.GetRelativePath(from, file)), true);
		}
	}
}
