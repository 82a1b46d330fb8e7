// Stand-in for the engine's Input, Touch, TouchPhase, KeyCode and iPhoneKeyboard (UnityEngine): device
// input state that the host and tests set (touches, keys pressed this frame, mouse position).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public struct Touch
	{
		Vector2 m_position;
		TouchPhase m_phase;

		public Touch(Vector2 position, TouchPhase phase)
		{
			m_position = position;
			m_phase = phase;
		}

		public Vector2 position
		{
			get { return m_position; }
		}

		public TouchPhase phase
		{
			get { return m_phase; }
		}
	}

	public class Input
	{
		static Touch[] s_touches = new Touch[0];
		static readonly HashSet<KeyCode> s_keysNextFrame = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_keysThisFrame = new HashSet<KeyCode>();

		// The touches now on the screen (they stay until set again).
		public static void SetTouches(params Touch[] touches)
		{
			s_touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}

		// The key reads as pressed down during the next frame only (until the frame after it begins).
		public static void SetKeyDown(KeyCode key)
		{
			lock (s_keysNextFrame) {
				s_keysNextFrame.Add(key);
			}
		}

		public static int touchCount
		{
			get { return s_touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_touches.Length)
				throw new UnityException("Index out of bounds.");
			return s_touches[index];
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_keysThisFrame.Contains(key);
		}

		public static Vector3 mousePosition { get; set; }

		internal static void BeginFrame()
		{
			s_keysThisFrame.Clear();
			lock (s_keysNextFrame) {
				s_keysThisFrame.UnionWith(s_keysNextFrame);
				s_keysNextFrame.Clear();
			}
		}
	}

	public class iPhoneKeyboard
	{
		// Whether the on-screen keyboard is shown (the host or tests may set it).
		public static bool visible { get; set; }
	}
}
