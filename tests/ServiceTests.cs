using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using YunvaIM;

// Jobs E1-E4 (issue 13): voice chat, analytics, the platform SDK's calls, device and web, through
// the System library as a script calls it. Every Lua global here starts with s13_.
public class ServiceTests
{
	static ServiceTests()
	{
		Harness.Boot();
		// Each event the code fires is appended to s13_ev as "name,arg,arg" (whole floats as integers).
		Harness.Lua(
			"s13_ev = {}\n" +
			"local function fmt(v) if math.type(v) == 'float' and v == math.floor(v) then return string.format('%d', v) end return tostring(v) end\n" +
			"function s13_rec(name) return function(...) local t = { name }\n" +
			"  for i = 1, select('#', ...) do t[#t + 1] = fmt((select(i, ...))) end\n" +
			"  s13_ev[#s13_ev + 1] = table.concat(t, ',') end end\n" +
			"function s13_take() local s = table.concat(s13_ev, ';') s13_ev = {} return s end\n" +
			"s13_onRecordStop, s13_onRecordPoint, s13_onRecordHorn = s13_rec('stop'), s13_rec('point'), s13_rec('horn')\n" +
			"s13_onUrl = s13_rec('url')\n" +
			"System.setGlobalEvent('onRecordStop', 's13_onRecordStop')\n" +
			"System.setGlobalEvent('onRecordPoint', 's13_onRecordPoint')\n" +
			"System.setGlobalEvent('onRecordHorn', 's13_onRecordHorn')\n");
	}

	// The boot's SDK login answer has reached System.login (its voice login answered too).
	static void Booted()
	{
		Harness.Boot();
		Assert.True(Harness.Frames(() => Voice().Contains("RecordSetInfo|true"), 300), "voice login");
	}

	static List<string> Voice()
	{
		lock (YunVaImSDK.calls) return YunVaImSDK.calls.ToList();
	}

	static string Take()
	{
		return (string)Harness.Lua("return s13_take()");
	}

	static bool WaitEvents(int n, int frames)
	{
		return Harness.Frames(() => Convert.ToInt32(Harness.Lua("return #s13_ev")) >= n, frames);
	}

	// Records one clip of about the given game seconds; returns its file.
	static string Record(float seconds)
	{
		Harness.Lua("System.recordStart()");
		string path = Voice().Last(c => c.StartsWith("RecordStart|")).Substring("RecordStart|".Length);
		float t0 = Time.time;
		Harness.Frames(() => Time.time >= t0 + seconds, 200);
		Harness.Lua("System.recordStop()");
		Assert.True(WaitEvents(1, 20));
		return path;
	}

	// E1: System.login logs in to the voice SDK with the SDK user's time as nickname; a recording
	// goes to a fresh .amr under the write path with sound muted, and recordStop gives onRecordStop
	// with the file and its seconds; queued clips play in turn with onRecordPoint and
	// onRecordHorn begin/end, and sound comes back when the queue is empty.
	[Fact]
	public void VoiceLoginRecordAndPlay()
	{
		Booted();
		List<string> voice = Voice();
		Assert.Contains("Init|0|" + Application.persistentDataPath, voice);
		Assert.Matches("^Login\\|\\{\"nickname\":\"standin\",\"uid\":\"\\d+\"\\}\\|1$", voice.First(c => c.StartsWith("Login|")));
		Assert.Contains("SpeechSetLanguage|im_speech_zn|im_speechout_traditional", voice);

		Harness.Lua("System.setMusicVolume(0.75) System.setSoundEffectVolume(0.5) System.recordStart()");
		Assert.Equal(0f, baselogic.musicVolume);
		Assert.Equal(0f, baselogic.soundEffectVolume);
		string path = Voice().Last(c => c.StartsWith("RecordStart|")).Substring("RecordStart|".Length);
		Assert.Matches("^" + Regex.Escape(baselogic.writePath) + "/\\d+\\.amr$", path);
		float t0 = Time.time;
		Harness.Frames(() => Time.time >= t0 + 2f, 200);
		Harness.Lua("System.recordStop()");
		Assert.Equal(0.75f, baselogic.musicVolume);
		Assert.Equal(0.5f, baselogic.soundEffectVolume);
		Assert.True(WaitEvents(1, 20));
		Assert.Equal("stop," + path + ",2,", Take());

		Harness.Lua("System.recordPlay([[" + path + "]], 's13a') System.recordPlay('s13url', 's13b')");
		Assert.Equal("point,s13a;horn,begin,s13a", Take());
		Assert.Equal(0f, baselogic.musicVolume);
		Assert.True(WaitEvents(4, 100));
		Assert.Equal("horn,end,s13a;point,s13b;horn,begin,s13b;horn,end,s13b", Take());
		Assert.Equal(new[] { "Play||" + path, "Play||s13url" }, Voice().Where(c => c.StartsWith("Play|")).TakeLast(2));
		Assert.Equal(0.75f, baselogic.musicVolume);
		Assert.Equal(0.5f, baselogic.soundEffectVolume);
	}

	// recordStart ends a playing clip and clears the queue; while recording recordPlay only queues,
	// and the clips play once resumeValume or recordStop ends the recording; a volume set while
	// muted waits for the restore; resumeValume stops the recording without onRecordStop and
	// restores sound, and later clips play; a third recordPlay argument cuts the queue short.
	[Fact]
	public void RecordingAndPlaybackRules()
	{
		Booted();
		Harness.Lua("System.setMusicVolume(0.75) System.setSoundEffectVolume(0.5)");
		string path = Record(1f);
		Take();
		Harness.Lua("System.recordPlay([[" + path + "]], 's13c')");
		Harness.Lua("System.recordStart()");
		Assert.Equal("point,s13c;horn,begin,s13c;horn,end,s13c", Take());
		Harness.Lua("System.recordPlay('s13u', 's13d') System.setMusicVolume(0.25)");
		Assert.Equal(0f, baselogic.musicVolume);
		int stops = Voice().Count(c => c == "RecordStop");
		Harness.Lua("System.resumeValume()");
		Assert.Equal(stops + 1, Voice().Count(c => c == "RecordStop"));
		Assert.Equal(0.25f, baselogic.musicVolume);
		Assert.Equal(0.5f, baselogic.soundEffectVolume);
		Harness.Frames(() => false, 45);
		Assert.Equal("point,s13d;horn,begin,s13d;horn,end,s13d", Take());

		Harness.Lua("System.recordStop() System.recordPlay('s13t', 's13x') System.recordPlay('s13v', 's13e', true)");
		Assert.Equal("point,s13x;horn,begin,s13x;horn,end,s13x;point,s13e;horn,begin,s13e", Take());
		Assert.True(WaitEvents(1, 20));
		Assert.Equal("horn,end,s13e", Take());
		Assert.Equal(0.25f, baselogic.musicVolume);

		Harness.Lua("System.recordStart() System.resumeValume() System.recordPlay('s13w', 'x23sa')");
		Assert.Equal("point,x23sa;horn,begin,x23sa", Take());
		Assert.True(WaitEvents(1, 20));
		Assert.Equal("horn,end,x23sa", Take());

		Harness.Lua("System.recordStart() System.recordPlay('s13y', 'x23sb') System.recordStop() System.recordPlay('s13z', 'x23sc')");
		Assert.Equal("point,x23sb;horn,begin,x23sb", Take());
		Assert.True(WaitEvents(5, 20));
		Assert.StartsWith("horn,end,x23sb;point,x23sc;horn,begin,x23sc;horn,end,x23sc;stop,", Take());
	}

	// E2: after TDStart and TDSetAccount, each TD call reaches the analytics service with the
	// game's values (the account's name, level and server on that account; the channel as the
	// charge's payment type).
	[Fact]
	public void AnalyticsCallsReachTheService()
	{
		Booted();
		string channel = baselogic.tdChannelID;
		int from = TalkingDataGA.calls.Count;
		try {
			Harness.Lua("System.TDStart('s13chan') System.TDSetAccount('s13user') System.TDAccountName('s13name')\n" +
				"System.TDLevel(12) System.TDSetGameServer('s13srv') System.TDChargeRequest('s13o', 's13p', 6, 'CNY', 60)\n" +
				"System.TDChargeSuccess('s13o') System.TDReward(5, 's13why') System.TDPurchase('s13item', 30)\n" +
				"System.TDBegin('s13m') System.TDCompleted('s13m') System.TDFailed('s13n', 's13cause') System.TDEnd()");
			Assert.Equal(new[] {
				"OnStart|YOUR_TALKINGDATA_APP_ID|s13chan", "SetAccount|s13user", "SetAccountName|s13user|s13name",
				"SetLevel|s13user|12", "SetGameServer|s13user|s13srv", "OnChargeRequest|s13o|s13p|6|CNY|60|s13chan",
				"OnChargeSuccess|s13o", "OnReward|5|s13why", "OnPurchase|s13item|1|30", "OnBegin|s13m",
				"OnCompleted|s13m", "OnFailed|s13n|s13cause", "OnEnd" }, TalkingDataGA.calls.Skip(from));
		} finally {
			baselogic.tdChannelID = channel;
		}
	}

	// A channel on the code's blocked list makes no analytics call at all; no channel makes no
	// start, while the other calls still go.
	[Fact]
	public void AnalyticsChannelRules()
	{
		Booted();
		string channel = baselogic.tdChannelID;
		int from = TalkingDataGA.calls.Count;
		try {
			Harness.Lua("System.TDStart('prironor') System.TDSetAccount('s13x') System.TDAccountName('s13x')\n" +
				"System.TDLevel(3) System.TDSetGameServer('s13x') System.TDChargeRequest('s13x', 's13x', 1, 'CNY', 10)\n" +
				"System.TDChargeSuccess('s13x') System.TDReward(1, 's13x') System.TDPurchase('s13x', 1)\n" +
				"System.TDBegin('s13x') System.TDCompleted('s13x') System.TDFailed('s13x', 's13x') System.TDEnd()");
			Assert.Empty(TalkingDataGA.calls.Skip(from));
			Harness.Lua("System.TDStart('') System.TDBegin('s13y')");
			Assert.Equal(new[] { "OnBegin|s13y" }, TalkingDataGA.calls.Skip(from));
		} finally {
			baselogic.tdChannelID = channel;
		}
	}

	// E3: each call reaches the platform SDK's activity with the script's values; the pay is
	// answered unpaid through PayCallbackToUnity to onPayCallbackToGame; the platform is android
	// and the iOS flag the client's.
	[Fact]
	public void PlatformSdkCalls()
	{
		Booted();
		Take();
		string[] answers = { "onPayCallbackToGame", "onLoginCallbackToGame", "onAccountSwitchCallbackToGame", "onQuitGame" };
		Harness.Lua("s13_saved = {} for _, n in ipairs({'" + string.Join("','", answers) + "'}) do s13_saved[n] = _G[n] _G[n] = s13_rec(n) end");
		int from = UnityPlayerSdk.calls.Count;
		try {
			Harness.Lua("System.callLogin() System.switchAccount('s13type') System.userCenter()\n" +
				"System.openSDKPay('s13sid', 's13sname', 3, 's13subj', 's13body', '6', 's13role', 's13order', 's13priv', 's13uri', 's13rid', '2')\n" +
				"System.setSDKExtraData('s13uid', 's13oid', 's13sid', 'c', 'g', 'f', '9', 's13gs', 's13guild', '1')\n" +
				"System.registerLocalNotification(7, 2, 's13title', 's13msg', 's13icon', 2027, 1, 2, 3) System.quitGame()");
			Assert.Equal(new[] {
				"unityCallSdkLogin(true)", "unityCallSdkAccountSwitch(true, s13type)", "unityCallSdkUserCenter()",
				"unityCallSdkPay(true, s13sid, s13sname, 3, s13subj, s13body, 6, s13role, s13order, s13priv, s13uri, s13rid, 2)",
				"unityCallSdkSetExtraData(s13uid, s13oid, s13sid, c, g, f, 9, s13gs, s13guild, 1)",
				"setNotification(7:2:s13title:s13msg:s13icon:2027:1:2:3)", "unityCallSdkQuit(true)" }, UnityPlayerSdk.calls.Skip(from));
			Assert.True(WaitEvents(4, 20));
			Assert.Contains("onPayCallbackToGame,fail", Take().Split(';'));
		} finally {
			Harness.Lua("for n, f in pairs(s13_saved) do _G[n] = f end");
		}
		Assert.Equal("android", Harness.Lua("return System.getPlatformName()"));
		Assert.Equal(ResUpdate.IosFlag, Harness.Lua("return System.getIosFlag()"));
	}

	// E4: openUrl fetches a page from an HTTP server and gives the callback the body and true; an
	// unreachable URL gives the error and false.
	[Fact]
	public void OpenUrlGivesThePageOrTheError()
	{
		Booted();
		Take();
		string root = Path.Combine(Harness.Run, "s13web");
		Directory.CreateDirectory(root);
		File.WriteAllText(Path.Combine(root, "s13page.txt"), "s13 page body");
		Server.UpdateServer web = new Server.UpdateServer(root, 0);
		web.Start();
		try {
			Harness.Lua("System.openUrl('http://127.0.0.1:" + web.Port + "/s13page.txt', 's13_onUrl')");
			Assert.True(WaitEvents(1, 3000));
			Assert.Equal("url,s13 page body,true", Take());
		} finally {
			web.Stop();
		}
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int closed = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		Harness.Lua("System.openUrl('http://127.0.0.1:" + closed + "/s13none', 's13_onUrl')");
		Assert.True(WaitEvents(1, 3000));
		string failed = Take();
		Assert.StartsWith("url,", failed);
		Assert.EndsWith(",false", failed);
		Assert.True(failed.Length > "url,,false".Length);
	}

	// E4: power saving lowers frame rate, volume and brightness and leaving puts them back; the
	// device calls answer from the device's state; trace prints; include runs a script bundle.
	[Fact]
	public void DeviceCalls()
	{
		Booted();
		ApiDLL.SetBrightness(0.7f);
		Harness.Lua("System.enterPowerSaving(true)");
		Assert.Equal((15, 0f, 0.02f), (Application.targetFrameRate, AudioListener.volume, ApiDLL.GetBrightness()));
		Harness.Lua("System.enterPowerSaving(false)");
		Assert.Equal((30, 1f, 0.7f), (Application.targetFrameRate, AudioListener.volume, ApiDLL.GetBrightness()));

		try {
			Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
			Assert.Equal(1.0, Harness.Lua("return System.getNetState()"));
			Application.internetReachability = NetworkReachability.NotReachable;
			Assert.Equal(0.0, Harness.Lua("return System.getNetState()"));
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Assert.Equal(2.0, Harness.Lua("return System.getNetState()"));
			iPhoneKeyboard.visible = true;
			Assert.Equal(true, Harness.Lua("return System.isMobileKeyboardVisible()"));
		} finally {
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			iPhoneKeyboard.visible = false;
		}

		File.Delete(Path.Combine(Application.persistentDataPath, "FB.txt"));
		Assert.Equal(true, Harness.Lua("return System.isFirstBoot()"));
		Assert.Equal(false, Harness.Lua("return System.isFirstBoot()"));
		Assert.Equal("1.0.0", Harness.Lua("return System.getLocalResVersion()"));
		double tick = Convert.ToDouble(Harness.Lua("return System.getCurTick()"));
		Harness.Frames(() => false, 30);
		Assert.Equal(1.0, Convert.ToDouble(Harness.Lua("return System.getCurTick()")) - tick, 3);

		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try {
			Harness.Lua("System.trace('s13 traced')");
		} finally {
			Console.SetOut(console);
		}
		Assert.Contains("s13 traced", printed.ToString());
		Harness.Lua("System.include('s13inc') System.include('s13inc')");
		Assert.Equal(1.0, Harness.Lua("return s13_included"));
	}

	// Low brightness saves the device brightness once (a second entry keeps it) and leaving puts
	// back the saved one; including a script that does not exist is a Lua error a script can catch.
	[Fact]
	public void BrightnessAndIncludeRules()
	{
		Booted();
		ApiDLL.SetBrightness(0.6f);
		Harness.Lua("System.enterLowBrightness(true) System.enterLowBrightness(true)");
		Assert.Equal(0.02f, ApiDLL.GetBrightness());
		Harness.Lua("System.enterLowBrightness(false)");
		Assert.Equal(0.6f, ApiDLL.GetBrightness());
		Assert.Equal(false, Harness.Lua("return (pcall(System.include, 's13_missing'))"));
	}
}
