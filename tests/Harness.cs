using System.IO;
using UnityEngine;

// Boots the client the way the host does, on content under tests/.
public static class Harness
{
	public static string Data = Path.Combine(System.AppContext.BaseDirectory, "data");

	// The persistent folder and the write path, with the StreamingAssets files the code reads.
	public static void Paths()
	{
		if (Application.persistentDataPath != null) return;
		string run = Path.Combine(Path.GetTempPath(), "client-tests-" + System.Environment.ProcessId);
		Directory.CreateDirectory(run);
		Application.persistentDataPath = run;
		CopyDir(Data, run);
		baselogic.writePath = run;
	}

	static void CopyDir(string from, string to)
	{
		foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories)) {
			Directory.CreateDirectory(dir.Replace(from, to));
		}
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) {
			File.Copy(file, file.Replace(from, to), true);
		}
	}
}
