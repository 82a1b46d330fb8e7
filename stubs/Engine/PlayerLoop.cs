// Stand-in for the engine's player loop (stand-in only; the engine has no such public class): the host and
// the tests run frames on their own thread. One frame: advance Time by `step`, Start for new behaviours
// (on the first frame then OnApplicationFocus(true)), FixedUpdate, Start again, Update, resume coroutines,
// LateUpdate, end-of-frame coroutines, pending Destroys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		public static float step = 1f / 30f;
		public static bool quitRequested;
		static bool s_focusSent;

		internal static List<Coroutine> s_coroutines = new List<Coroutine>();

		struct PendingDestroy
		{
			public Object obj;
			public double due;
		}

		static List<PendingDestroy> s_pendingDestroy = new List<PendingDestroy>();

		public static void RunFrame()
		{
			Time.Advance(step);
			Input.BeginFrame();
			RunStarts();
			if (!s_focusSent) {
				s_focusSent = true;
				SendApplicationFocus(true);
			}
			CallAll("FixedUpdate");
			RunStarts();
			CallAll("Update");
			ResumeCoroutines(false);
			CallAll("LateUpdate");
			ResumeCoroutines(true);
			ProcessDestroys();
			Compact();
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++)
				RunFrame();
		}

		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !done(); i++)
				RunFrame();
			return done();
		}

		public static void SendApplicationPause(bool paused)
		{
			SendToAll("OnApplicationPause", paused, true);
		}

		public static void SendApplicationFocus(bool focused)
		{
			SendToAll("OnApplicationFocus", focused, true);
		}

		public static void SendApplicationQuit()
		{
			SendToAll("OnApplicationQuit", null, false);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			PendingDestroy p;
			p.obj = obj;
			p.due = Time.s_time + (delay > 0f ? delay : 0f);
			s_pendingDestroy.Add(p);
		}

		static MonoBehaviour[] Snapshot()
		{
			return MonoBehaviour.s_all.ToArray();
		}

		static void RunStarts()
		{
			MonoBehaviour[] all = Snapshot();
			for (int i = 0; i < all.Length; i++) {
				MonoBehaviour mb = all[i];
				if (!mb.m_started && mb.m_enabledState && mb.IsAliveForMessages)
					mb.CallStart();
			}
		}

		static void CallAll(string message)
		{
			MonoBehaviour[] all = Snapshot();
			for (int i = 0; i < all.Length; i++) {
				MonoBehaviour mb = all[i];
				if (mb.m_started && mb.m_enabledState && mb.IsAliveForMessages)
					Messages.Send(mb, message, null, false);
			}
		}

		// Sent to behaviours of active scene objects (enabled or not).
		static void SendToAll(string message, object arg, bool hasArg)
		{
			MonoBehaviour[] all = Snapshot();
			for (int i = 0; i < all.Length; i++) {
				MonoBehaviour mb = all[i];
				if (mb.IsAliveForMessages && mb.m_awoken && mb.gameObject.activeInHierarchy)
					Messages.Send(mb, message, arg, hasArg);
			}
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			Coroutine[] list = s_coroutines.ToArray();
			for (int i = 0; i < list.Length; i++)
				list[i].Resume(endOfFrame);
		}

		static void ProcessDestroys()
		{
			// Destroys requested by OnDestroy handlers while processing are handled in the same pass.
			for (int guard = 0; guard < 100; guard++) {
				List<Object> due = new List<Object>();
				for (int i = 0; i < s_pendingDestroy.Count; i++) {
					if (s_pendingDestroy[i].due <= Time.s_time + 1E-5) {
						due.Add(s_pendingDestroy[i].obj);
						s_pendingDestroy.RemoveAt(i);
						i--;
					}
				}
				if (due.Count == 0)
					return;
				for (int i = 0; i < due.Count; i++) {
					if (!due[i].m_destroyed)
						due[i].DestroyNow();
				}
			}
		}

		static void Compact()
		{
			s_coroutines.RemoveAll(c => c.m_done);
			MonoBehaviour.s_all.RemoveAll(b => b.m_destroyed);
			GameObject.s_all.RemoveAll(g => g.m_destroyed);
			s_pendingDestroy.RemoveAll(p => p.obj.m_destroyed);
		}
	}
}
