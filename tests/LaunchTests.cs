using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using Server;
using UnityEngine;
using Xunit;

// Jobs A1-A4: the update screen, the resource update on first run, the launch and the app's
// lifecycle, through a boot of the client as the host does it.
public class LaunchTests
{
	// A1 and A3: the update screen comes from the APK and the launch reaches the ready state with
	// the templates Lua read from data.client; the SDK login answer logs in to the game server.
	[Fact]
	public void LaunchReachesTheReadyState()
	{
		Harness.Boot();
		GameObject frame = GameObject.Find("resupdateframe");
		Assert.NotNull(frame.GetComponent<ResUpdate>());
		Assert.Equal("shield", Harness.Lua("return tpl.item[2].text"));
		Assert.Equal(2.25, Harness.Lua("return tpl.item[2].value"));
		Assert.True(baselogic.mScriptLoadOK);
		Assert.True(Harness.Frames(() => Harness.Game.Received.Any(p => p.id == 1), 3000));
	}

	// A3: the launch's progress bar, frame by frame, counts 30 units for the shader files and one
	// per preloaded file (6 atlases, 4 skeletons, 32 weapons, 20 drops) out of a total that keeps
	// 50 units of headroom, then is set full.
	[Fact]
	public void LaunchProgressCountsEachPreloadedFile()
	{
		Harness.Boot();
		float total = 30 + 6 + 4 + 32 + 20 + 50;
		float[] expected = { 30 / total, 36 / total, 40 / total, 72 / total, 92 / total, 1 };
		List<float> seen = ProgressRecorder.values;
		Assert.Equal(expected, seen.Skip(seen.Count - expected.Length));
	}

	// A2, first run: the APK's content is unpacked into the write path, with done.txt and the
	// APK's version written.
	[Fact]
	public void FirstRunUnpacksTheApk()
	{
		Harness.Boot();
		string persistent = Application.persistentDataPath;
		Assert.True(File.Exists(Path.Combine(persistent, "done.txt")));
		Assert.Equal("1.0.0", File.ReadAllText(Path.Combine(persistent, "version.txt")));
		Assert.True(File.Exists(baselogic.writePath + "/assetbundles/script/entry.assetbundle"));
		Assert.True(File.Exists(baselogic.writePath + "/StreamingAssets/data.client"));
	}

	// A2, newer patch: a second update screen against a server at 1.0.1 offers the patch with its
	// size (a HEAD), and the update button downloads 1.0.0-1.0.1.zip, unzips it into the write path,
	// deletes it and writes the new version (the last step before StartGame, which is not run again).
	[Fact]
	public void NewerPatchIsDownloadedAndUnzipped()
	{
		Harness.Boot();
		UpdateServer server = new UpdateServer(Path.Combine(Harness.Run, "l6update"), 0);
		server.Start();
		string url = Harness.UpdateRoot(server.Root, server.Port, "1.0.0|1.0.1");
		Directory.CreateDirectory(Path.Combine(server.Root, "res", "android"));
		using (ZipArchive zip = ZipFile.Open(Path.Combine(server.Root, "res", "android", "1.0.0-1.0.1.zip"), ZipArchiveMode.Create))
		using (Stream s = zip.CreateEntry("assets/StreamingAssets/l6patch.txt", CompressionLevel.NoCompression).Open()) {
			s.Write(new byte[300 * 1024]);
		}
		string version = Path.Combine(Application.persistentDataPath, "version.txt");
		GameObject frame = baselogic.loadLayout("resupdateframe", null, "l6frame");
		ResUpdate update = frame.GetComponent<ResUpdate>();
		try {
			update.ServerAddrUrl = url;
			GameObject tip = frame.transform.FindChild("tipframe").gameObject;
			UILabel size = update.GetLabel("tipframe/update_info/update_number");
			Assert.True(Harness.Frames(() => tip.activeSelf && size.text != "", 3000));
			Assert.Equal("0.3MB", size.text);
			UICamera.Tap(tip.transform.FindChild("mButton_Update").gameObject);
			Assert.True(Harness.Frames(() => File.ReadAllText(version) == "1.0.1", 3000));
			update.enabled = false;
			Assert.Equal(300 * 1024, new FileInfo(baselogic.writePath + "/StreamingAssets/l6patch.txt").Length);
			Assert.False(File.Exists(baselogic.writePath + "/1.0.0-1.0.1.zip"));
			Assert.False(tip.activeSelf);
		} finally {
			update.enabled = false;
			baselogic.destroyWindow("l6frame");
			File.WriteAllText(version, "1.0.0");
			server.Stop();
		}
	}

	// A2, no server: the address fetch fails and the link frame (retry / quit) is shown.
	[Fact]
	public void UnreachableServerShowsTheLinkFrame()
	{
		Harness.Boot();
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		int port = ((IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();
		GameObject frame = baselogic.loadLayout("resupdateframe", null, "l6link");
		ResUpdate update = frame.GetComponent<ResUpdate>();
		try {
			update.ServerAddrUrl = "http://127.0.0.1:" + port + "/";
			PlayerLoop.RunFrame();
			Assert.True(frame.transform.FindChild("linkframe").gameObject.activeSelf);
			Assert.False(frame.transform.FindChild("tipframe").gameObject.activeSelf);
		} finally {
			update.enabled = false;
			baselogic.destroyWindow("l6link");
		}
	}

	// A4: pause reaches Lua onApplicationPause, a screen-size change setShowLevelCallBack(false),
	// Escape the SDK's quit (whose answer reaches onQuitGame); focus changes restart and end the
	// analytics session, a repeated focus does nothing.
	[Fact]
	public void LifecycleReachesLuaTheSdkAndAnalytics()
	{
		Harness.Boot();
		int w = Screen.width, h = Screen.height;
		bool focus = baselogic.onFocus;
		string channel = baselogic.tdChannelID;
		Record("onApplicationPause", "setShowLevelCallBack", "onQuitGame");
		try {
			PlayerLoop.SendApplicationPause(true);
			Screen.SetResolution(w + 16, h, true);
			PlayerLoop.RunFrame();
			Input.SetKeyDown(KeyCode.Escape);
			Assert.True(Harness.Frames(() => RecordedCalls().EndsWith("onQuitGame"), 10));
			Assert.Equal("onApplicationPause;setShowLevelCallBack false;onQuitGame", RecordedCalls());
			Assert.Contains("unityCallSdkQuit(true)", UnityPlayerSdk.calls);

			baselogic.tdChannelID = "l6chan";
			baselogic.onFocus = false;
			int n = TalkingDataGA.calls.Count;
			PlayerLoop.SendApplicationFocus(true);
			PlayerLoop.SendApplicationFocus(true);
			PlayerLoop.SendApplicationFocus(false);
			string[] td;
			lock (TalkingDataGA.calls) td = TalkingDataGA.calls.Skip(n).Where(c => c.StartsWith("On")).ToArray();
			Assert.Equal(new[] { "OnStart|YOUR_TALKINGDATA_APP_ID|l6chan", "OnEnd" }, td);
		} finally {
			Restore();
			Screen.SetResolution(w, h, true);
			PlayerLoop.RunFrame();
			baselogic.onFocus = focus;
			baselogic.tdChannelID = channel;
		}
	}

	// A4: the player gives focus at start, so the first focus loss ends the analytics session.
	[Fact]
	public void FocusAtStartLetsTheFirstLossEndTheSession()
	{
		Harness.Boot();
		Assert.True(baselogic.onFocus);
		int n = TalkingDataGA.calls.Count;
		try {
			PlayerLoop.SendApplicationFocus(false);
			string[] td;
			lock (TalkingDataGA.calls) td = TalkingDataGA.calls.Skip(n).ToArray();
			Assert.Equal(new[] { "OnEnd" }, td);
		} finally {
			PlayerLoop.SendApplicationFocus(true);
		}
	}

	// A4: quitting closes the socket, so a script message sent after it never reaches the server.
	[Fact]
	public void QuitClosesTheSocket()
	{
		Harness.Boot();
		string login = "System.login('127.0.0.1', " + Harness.Game.Port + ", ";
		Harness.Lua(login + "'l6quit', 'l6', 'l6')");
		Assert.True(Harness.Frames(() => Received(1, "l6quit"), 3000));
		Harness.Lua("System.send('l6before')");
		Assert.True(Harness.Frames(() => Received(20, "l6before"), 3000));
		PlayerLoop.SendApplicationQuit();
		Harness.Lua("System.send('l6after')");
		Harness.Frames(() => false, 60);
		Assert.False(Received(20, "l6after"));
		Harness.Lua(login + "'standin', 'standin', 'standin')");
	}

	// E3's answers: each message the platform SDK sends to the AndroidToUnity object reaches its
	// Lua function (the iOS pay answer with the iOS flag appended, the Syr ones without argument).
	[Fact]
	public void SdkAnswersReachTheirLuaFunctions()
	{
		Harness.Boot();
		string[] messages = { "LoginCallbackToUnity", "FreemanLoginCallbackToUnity", "BindFreeman",
			"LoginCallbackErrorToUnity", "AccountSwitchCallbackToUnity", "AccountSwitchCallbackErrorToUnity",
			"getSupportPaymentFromSDK", "PayCallbackToUnity", "IosPayCallbackToUnity", "SyrLoginToUnity",
			"SyrSwitchAccountToUnity", "SyrQuitGameToUnity" };
		string[] expected = { "onLoginCallbackToGame l6", "onFreemanLoginCallbackToGame l6", "onBindFreeman l6",
			"onLoginCallbackErrorToGame l6", "onAccountSwitchCallbackToGame l6", "onAccountSwitchCallbackErrorToGame l6",
			"onGetSupportPaymentToGame l6", "onPayCallbackToGame l6", "onIosPayCallbackToGame l6:" + ResUpdate.IosFlag,
			"onSyrLogin", "onBackLoginToSwitchAccount", "onQuitGame" };
		Record(expected.Select(e => e.Split(' ')[0]).ToArray());
		try {
			foreach (string m in messages) UnityPlayerSdk.UnitySendMessage("AndroidToUnity", m, "l6");
			Assert.Equal(string.Join(";", expected), RecordedCalls());
		} finally {
			Restore();
		}
	}

	// A2, unzip error: a patch entry whose folder is a file in the write path fails the unzip; the
	// unzip ends (its four events set), the screen says it failed, the version and the zip stay.
	[Fact]
	public void FailedUnzipIsShownAndKeepsTheVersion()
	{
		Harness.Boot();
		UpdateServer server;
		ResUpdate update = UpdateScreen("x20unzip", "1.0.0|1.0.1", out server);
		string zipPath = Path.Combine(server.Root, "res", "android", "1.0.0-1.0.1.zip");
		Directory.CreateDirectory(Path.GetDirectoryName(zipPath));
		using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create)) zip.CreateEntry("assets/StreamingAssets/x20file/a.txt");
		string blocker = baselogic.writePath + "/StreamingAssets/x20file";
		File.WriteAllText(blocker, "");
		try {
			Assert.True(Harness.Frames(() => TipShown(update), 3000));
			UICamera.Tap(update.transform.FindChild("tipframe/mButton_Update").gameObject);
			string failed = new resupdateConfig().strUnZipFail;
			Harness.Frames(() => update.GetLabel("progress/label").text == failed, 3000);
			Assert.True(update.writeEvent.All(e => e.WaitOne(0)));
			Assert.Equal(failed, update.GetLabel("progress/label").text);
			Assert.Equal("1.0.0", File.ReadAllText(Path.Combine(Application.persistentDataPath, "version.txt")));
			Assert.True(File.Exists(baselogic.writePath + "/1.0.0-1.0.1.zip"));
		} finally {
			Close(update, server);
			File.Delete(blocker);
			File.Delete(baselogic.writePath + "/1.0.0-1.0.1.zip");
		}
	}

	// A2, newer major version: the update button downloads <version>.apk; when the server has none,
	// the screen says the download failed.
	[Fact]
	public void FailedApkDownloadIsShown()
	{
		Harness.Boot();
		UpdateServer server;
		ResUpdate update = UpdateScreen("x20apk", "1.0.0|2.0.0", out server);
		try {
			Assert.True(Harness.Frames(() => TipShown(update), 3000));
			UICamera.Tap(update.transform.FindChild("tipframe/mButton_Update").gameObject);
			string failed = new resupdateConfig().strDownloadFail;
			Assert.True(Harness.Frames(() => update.GetLabel("progress/label").text == failed, 3000));
		} finally {
			Close(update, server);
			File.Delete(baselogic.writePath + "/2.0.0.apk");
		}
	}

	// A2, a channel without its own ipconfig.txt: the default one is read and the version check
	// offers the patch (no link frame).
	[Fact]
	public void MissingChannelAddressFileFallsBackToTheDefault()
	{
		Harness.Boot();
		UpdateServer server;
		UnityPlayerSdk.channelLabel = "x20chan";
		ResUpdate update = UpdateScreen("x20chan", "1.0.0|1.0.1", out server);
		GameObject link = update.transform.FindChild("linkframe").gameObject;
		try {
			Assert.True(Harness.Frames(() => TipShown(update) || link.activeSelf, 3000));
			Assert.False(link.activeSelf);
		} finally {
			UnityPlayerSdk.channelLabel = "default";
			Close(update, server);
		}
	}

	// A second update screen, window `name`, against its own update server at `versions`, after its
	// first frame (which hides the tip and link frames).
	static ResUpdate UpdateScreen(string name, string versions, out UpdateServer server)
	{
		server = new UpdateServer(Path.Combine(Harness.Run, name), 0);
		server.Start();
		ResUpdate update = baselogic.loadLayout("resupdateframe", null, name).GetComponent<ResUpdate>();
		update.ServerAddrUrl = Harness.UpdateRoot(server.Root, server.Port, versions);
		PlayerLoop.RunFrame();
		return update;
	}

	static bool TipShown(ResUpdate update)
	{
		return update.transform.FindChild("tipframe").gameObject.activeSelf;
	}

	static void Close(ResUpdate update, UpdateServer server)
	{
		update.enabled = false;
		baselogic.destroyWindow(update.name);
		server.Stop();
	}

	static bool Received(int id, string text)
	{
		return Harness.Game.Received.Any(p => p.id == id && Encoding.UTF8.GetString(p.body).Contains(text));
	}

	// Replaces the named Lua functions by recorders of "name arg ..." (kept in l6log); Restore puts
	// the script's own back.
	static void Record(params string[] names)
	{
		Harness.Lua("l6log = {} l6saved = {} for _, n in ipairs({'" + string.Join("', '", names) + "'}) do "
			+ "l6saved[n] = _G[n] or false _G[n] = function(...) local a = { n } "
			+ "for i = 1, select('#', ...) do a[#a + 1] = tostring((select(i, ...))) end "
			+ "l6log[#l6log + 1] = table.concat(a, ' ') end end");
	}

	static string RecordedCalls()
	{
		return (string)Harness.Lua("return table.concat(l6log, ';')");
	}

	static void Restore()
	{
		Harness.Lua("for n, f in pairs(l6saved) do _G[n] = f or nil end l6saved = {}");
	}
}

// Records the update screen's progress bar at the end of each frame in which it changed, until the
// launch is ready. Made when the test assembly loads, so it sees the one launch whichever test boots.
public class ProgressRecorder : MonoBehaviour
{
	public static List<float> values = new List<float>();
	UIProgressBar bar;

	[ModuleInitializer]
	internal static void Install()
	{
		new GameObject("l6progress").AddComponent<ProgressRecorder>();
	}

	void LateUpdate()
	{
		if (bar == null) {
			GameObject frame = GameObject.Find("resupdateframe");
			if (frame == null) return;
			bar = frame.GetComponentInChildren<UIProgressBar>();
		}
		if (!baselogic.mScriptLoadOK && (values.Count == 0 || values[values.Count - 1] != bar.value)) values.Add(bar.value);
	}
}
