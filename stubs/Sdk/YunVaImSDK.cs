// Stand-in for the YunvaIM voice SDK (namespace YunvaIM): YunVaImSDK. No voice service exists here:
// init succeeds, and login, record stop, speech-to-text and playback answer their Action<Im*Resp>
// callbacks on a later frame from this component's Update (main thread), with values made from the
// requests: login -> result 0 with the nickname and uid from the `tt` JSON; record stop -> the path given to
// RecordStartRequest and the game seconds since it; speech-to-text -> result 0, empty text, url = the file
// path; playback -> finished after the clip's recorded length (unknown clips: the next frame).
// While recording, IM_RECORD_VOLUME_NOTIFY listeners get a volume of 50 every 0.2 s of game time.
// Every request is recorded, in order, in YunVaImSDK.calls as "Name|arg|arg..." (e.g. "Init|0|<path>",
// "Login|<tt>|1", "RecordStart|<path>", "RecordStop", "Play|<file>|<url>").
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace YunvaIM
{
	public class YunVaImSDK : MonoSingleton<YunVaImSDK>
	{
		const float VolumeInterval = 0.2f;
		const int RecordVolume = 50;

		sealed class Pending
		{
			internal long notBeforeTick;
			internal float notBeforeTime;
			internal Action action;
		}

		public static readonly List<string> calls = new List<string>();

		readonly List<Pending> pending = new List<Pending>();
		readonly Dictionary<string, float> clipLengths = new Dictionary<string, float>();
		long tick;
		bool recording;
		string recordPath;
		float recordStartTime;
		float nextVolumeTime;
		Pending playing;

		public int YunVa_Init(int context, uint appid, string path, bool isTest)
		{
			Record("Init", appid, path);
			return 0;
		}

		public void YunVaOnLogin(string tt, string gameServerID, string[] wildCard, int readStatus, Action<ImThirdLoginResp> Response, Action<ImChannelLoginResp> ChannelLoginResp)
		{
			Record("Login", tt, gameServerID);
			string nickName = string.Empty;
			string uid = string.Empty;
			Match m = Regex.Match(tt ?? string.Empty, "\"nickname\":\"(.*)\",\"uid\":\"([^\"]*)\"");
			if (m.Success) {
				nickName = m.Groups[1].Value;
				uid = m.Groups[2].Value;
			}
			ImThirdLoginResp login = new ImThirdLoginResp { result = 0, msg = string.Empty, nickName = nickName, userId = UserIdOf(uid) };
			Later(0f, () => {
				if (Response != null) Response(login);
				if (ChannelLoginResp != null) ChannelLoginResp(new ImChannelLoginResp { result = 0 });
			});
		}

		// The voice service's user id is an int; a uid too long for one (src sends a file time) is folded into it.
		static int UserIdOf(string uid)
		{
			long value;
			if (!long.TryParse(uid, out value)) return 0;
			if (value >= int.MinValue && value <= int.MaxValue) return (int)value;
			return (int)(Math.Abs(value) % int.MaxValue);
		}

		public void RecordSetInfoReq(bool isAutoLogin)
		{
			Record("RecordSetInfo", isAutoLogin ? "true" : "false");
		}

		public void SpeechSetLanguage(Yvimspeech_language langueage, yvimspeech_outlanguage outlanguage)
		{
			Record("SpeechSetLanguage", langueage, outlanguage);
		}

		public void RecordStartRequest(string filePath, string ext)
		{
			Record("RecordStart", filePath);
			recording = true;
			recordPath = filePath;
			recordStartTime = Time.time;
			nextVolumeTime = Time.time;
		}

		public void RecordStopRequest(Action<ImRecordStopResp> Response)
		{
			Record("RecordStop");
			ImRecordStopResp resp = new ImRecordStopResp { strfilepath = string.Empty, time = 0 };
			if (recording) {
				float seconds = Time.time - recordStartTime;
				if (seconds < 0f) seconds = 0f;
				resp.strfilepath = recordPath ?? string.Empty;
				resp.time = (uint)Math.Round(seconds);
				clipLengths[resp.strfilepath] = seconds;
				recording = false;
				recordPath = null;
			}
			Later(0f, () => {
				if (Response != null) Response(resp);
			});
		}

		public void SpeechStartRequest(string filePath, string ext, Action<ImSpeechStopResp> Response, int type = 0, string url = "")
		{
			Record("SpeechStart", filePath);
			ImSpeechStopResp resp = new ImSpeechStopResp { result = 0, text = string.Empty, url = filePath };
			Later(0f, () => {
				if (Response != null) Response(resp);
			});
		}

		public void RecordStartPlayRequest(string filePath, string url, string ext, Action<ImRecordFinishPlayResp> Response)
		{
			Record("Play", filePath, url);
			RecordStopPlayRequest();
			float length;
			string clip = string.IsNullOrEmpty(filePath) ? url : filePath;
			if (clip == null || !clipLengths.TryGetValue(clip, out length)) length = 0f;
			playing = Later(length, () => {
				playing = null;
				if (Response != null) Response(new ImRecordFinishPlayResp());
			});
		}

		// Stops the current playback; its finish callback is not called.
		public void RecordStopPlayRequest()
		{
			if (playing != null) {
				pending.Remove(playing);
				playing = null;
			}
		}

		static void Record(string name, params object[] args)
		{
			string line = name;
			foreach (object a in args) line += "|" + a;
			lock (calls) calls.Add(line);
		}

		Pending Later(float seconds, Action action)
		{
			Pending p = new Pending { notBeforeTick = tick + 1, notBeforeTime = Time.time + seconds, action = action };
			pending.Add(p);
			return p;
		}

		void Update()
		{
			tick++;
			if (recording && Time.time >= nextVolumeTime) {
				nextVolumeTime = Time.time + VolumeInterval;
				EventListenerManager.Notify(ProtocolEnum.IM_RECORD_VOLUME_NOTIFY, new ImRecordVolumeNotify { v_volume = RecordVolume });
			}
			foreach (Pending p in pending.ToArray()) {
				if (!pending.Contains(p) || p.notBeforeTick > tick || p.notBeforeTime > Time.time) continue;
				pending.Remove(p);
				p.action();
			}
		}
	}
}
