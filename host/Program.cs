// The start: does the engine player's part and no more. It builds the objects of the first scene
// that the client looks up, zips stubs/apk into the APK that Application.dataPath names, points
// persistentDataPath at a folder, and runs the player loop until the client quits.
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using UnityEngine;

public static class FirstScene
{
	// The repository folder: the first parent of the running program that holds stubs/apk.
	public static string FindRoot()
	{
		string dir = AppContext.BaseDirectory;
		while (dir != null && !Directory.Exists(Path.Combine(dir, "stubs", "apk"))) {
			dir = Path.GetDirectoryName(dir);
		}
		return dir;
	}

	public static string MakeApk(string contentDir, string apkPath)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(apkPath));
		File.Delete(apkPath);
		ZipFile.CreateFromDirectory(contentDir, apkPath);
		return apkPath;
	}

	// The first scene: cameras, the background, the SDK callback object and the UI root carrying
	// uiparent, where the client starts.
	public static GameObject Build()
	{
		foreach (string name in new[] { "cgCamera", "MainCamera", "cguiCamera", "DemoCamera" }) {
			new GameObject(name).AddComponent<Camera>();
		}
		new GameObject("background");
		new GameObject("AndroidToUnity").AddComponent<AndroidToUnity>();
		GameObject root = new GameObject("UI Root");
		root.layer = 5;
		root.AddComponent<UIRoot>();
		root.AddComponent<UIPanel>();
		GameObject uiCamera = new GameObject("uiCamera");
		uiCamera.layer = 5;
		uiCamera.transform.parent = root.transform;
		uiCamera.AddComponent<Camera>();
		uiCamera.AddComponent<UICamera>();
		uiCamera.AddComponent<AudioListener>();
		root.AddComponent<uiparent>();
		return root;
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		string root = FirstScene.FindRoot();
		string run = Path.Combine(root, "run");
		int frames = -1;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
			else if (args[i] == "--run") run = Path.GetFullPath(args[i + 1]);
		}
		Application.dataPath = FirstScene.MakeApk(Path.Combine(root, "stubs", "apk"), Path.Combine(run, "client.apk"));
		Application.persistentDataPath = Path.Combine(run, "persistent");
		Directory.CreateDirectory(Application.persistentDataPath);
		Screen.SetResolution(1280, 720, true);
		FirstScene.Build();
		for (int n = 0; (frames < 0 || n < frames) && !PlayerLoop.quitRequested; n++) {
			PlayerLoop.RunFrame();
			Thread.Sleep((int)(PlayerLoop.step * 1000));
		}
		PlayerLoop.SendApplicationQuit();
		return 0;
	}
}
