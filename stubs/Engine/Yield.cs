// Stand-in for the engine's coroutine types (UnityEngine): Coroutine (a running routine, stepped by the
// player loop), WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction and AsyncOperation.
// What a routine yields: null -> next frame; WaitForSeconds -> when that much game time has passed;
// WaitForEndOfFrame -> the end of this frame; a Coroutine -> when it ends; a CustomYieldInstruction ->
// checked each frame until keepWaiting is false; any other IEnumerator -> run nested, step by step.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		enum Wait { None, NextFrame, Seconds, EndOfFrame, Routine }

		readonly MonoBehaviour m_owner;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		Wait m_wait;
		int m_frame;
		double m_until;
		Coroutine m_waitFor;
		List<Coroutine> m_waiters;
		bool m_running;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_stack.Push(routine);
		}

		// Steps the routine until it yields something to wait for, or ends.
		internal void Run()
		{
			if (m_running)
				return;
			m_running = true;
			try {
				m_wait = Wait.None;
				while (!m_done) {
					if (!m_owner.IsAliveForMessages) {
						Finish();
						return;
					}
					IEnumerator top = m_stack.Peek();
					bool more;
					try {
						more = top.MoveNext();
					} catch (Exception e) {
						Debug.LogException(e);
						Finish();
						return;
					}
					if (!more) {
						m_stack.Pop();
						if (m_stack.Count == 0) {
							Finish();
							return;
						}
						continue;
					}
					if (top is CustomYieldInstruction) {
						// still waiting on it: check again next frame
						WaitNextFrame();
						return;
					}
					if (Setup(top.Current))
						return;
				}
			} finally {
				m_running = false;
			}
		}

		void WaitNextFrame()
		{
			m_wait = Wait.NextFrame;
			m_frame = Time.s_frameCount;
		}

		// Returns true when the routine must wait; false to go on stepping now.
		bool Setup(object y)
		{
			if (y == null) {
				WaitNextFrame();
				return true;
			}
			WaitForSeconds ws = y as WaitForSeconds;
			if (ws != null) {
				m_wait = Wait.Seconds;
				m_frame = Time.s_frameCount;
				m_until = Time.s_time + ws.m_seconds;
				return true;
			}
			if (y is WaitForEndOfFrame) {
				m_wait = Wait.EndOfFrame;
				return true;
			}
			Coroutine c = y as Coroutine;
			if (c != null) {
				if (c.m_done)
					return false;
				m_wait = Wait.Routine;
				m_waitFor = c;
				if (c.m_waiters == null)
					c.m_waiters = new List<Coroutine>();
				c.m_waiters.Add(this);
				return true;
			}
			CustomYieldInstruction custom = y as CustomYieldInstruction;
			if (custom != null) {
				// looked at from the next frame on
				m_stack.Push(custom);
				WaitNextFrame();
				return true;
			}
			IEnumerator nested = y as IEnumerator;
			if (nested != null) {
				m_stack.Push(nested);
				return false;
			}
			WaitNextFrame();
			return true;
		}

		// Called by the player loop in its coroutine phase (endOfFrame false) and at the end of the frame.
		internal void Resume(bool endOfFrame)
		{
			if (m_done)
				return;
			if (!m_owner.IsAliveForMessages) {
				Finish();
				return;
			}
			switch (m_wait) {
			case Wait.NextFrame:
				if (!endOfFrame && Time.s_frameCount > m_frame)
					Run();
				break;
			case Wait.Seconds:
				if (!endOfFrame && Time.s_frameCount > m_frame && Time.s_time + 1E-5 >= m_until)
					Run();
				break;
			case Wait.EndOfFrame:
				if (endOfFrame)
					Run();
				break;
			}
		}

		// Stopped from outside (owner destroyed or deactivated).
		internal void Stop()
		{
			if (m_done)
				return;
			Finish();
		}

		void Finish()
		{
			m_done = true;
			m_stack.Clear();
			m_owner.ForgetCoroutine(this);
			List<Coroutine> waiters = m_waiters;
			m_waiters = null;
			if (waiters == null)
				return;
			for (int i = 0; i < waiters.Count; i++) {
				Coroutine w = waiters[i];
				if (!w.m_done && w.m_wait == Wait.Routine && ReferenceEquals(w.m_waitFor, this)) {
					w.m_waitFor = null;
					w.Run();
				}
			}
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame
	{
		public WaitForEndOfFrame()
		{
		}
	}

	// A yield instruction the routine waits on while keepWaiting is true (checked once a frame).
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class AsyncOperation : CustomYieldInstruction
	{
		public bool isDone { get; set; }

		public override bool keepWaiting
		{
			get { return !isDone; }
		}
	}
}
