// Stand-in for NGUI 3.x's UICamera (global namespace). There is no screen to touch: the host and tests
// touch UI objects through the stand-in-only static methods below (Tap, Press, Drag, DragEnd, Submit).
// Each sends the UI messages NGUI sends by name (OnPress(bool), OnClick, OnDragStart, OnDrag(Vector2),
// OnDragEnd, OnSubmit) to every MonoBehaviour of the object - UIEventListener turns them into its
// delegates, UIButton runs its onClick list, UIToggle flips, UIDragScrollView drags its scroll view - and
// keeps currentTouch and isOverUI up to date meanwhile. An object receives events only when it is active,
// its collider (if it has one) is enabled and its layer is in the eventReceiverMask of a UICamera (when
// any UICamera exists).
using System;
using System.Reflection;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public bool dragStarted;
	}

	public LayerMask eventReceiverMask = -1;

	// The touch of the last (or current) event.
	public static MouseOrTouch currentTouch = new MouseOrTouch();

	static bool s_touching;
	static int s_sending;

	// True while a touch is held on a UI object, and while a UI event is being sent.
	public static bool isOverUI
	{
		get { return s_touching || s_sending > 0; }
	}

	// ---- stand-in only: touching the UI ----

	// Press and release on the object: OnPress(true), OnPress(false), OnClick.
	public static void Tap(GameObject go)
	{
		Press(go, true);
		Press(go, false);
	}

	// Touch down on the object (pos = Input.mousePosition), or release the held touch over it: OnDragEnd
	// if a drag started, OnPress(false) to the pressed object, and OnClick when it is released over the
	// object it was pressed on without dragging.
	public static void Press(GameObject go, bool pressed)
	{
		if (pressed)
			Down(go);
		else
			Release(go, true);
	}

	// Drags the held touch by delta screen pixels (pressing the object first when nothing is held):
	// OnDragStart on the first drag, then OnDrag(delta); currentTouch.delta, totalDelta and pos follow.
	public static void Drag(GameObject go, Vector2 delta)
	{
		if (currentTouch.pressed == null)
			Down(go);
		GameObject target = currentTouch.pressed;
		if (target == null)
			return;
		s_sending++;
		try {
			currentTouch.current = go;
			currentTouch.delta = delta;
			currentTouch.totalDelta = currentTouch.totalDelta + delta;
			currentTouch.pos = currentTouch.pos + delta;
			if (!currentTouch.dragStarted) {
				currentTouch.dragStarted = true;
				Notify(target, "OnDragStart", null, false);
			}
			Notify(target, "OnDrag", delta, true);
		} finally {
			s_sending--;
		}
	}

	// Ends the drag by lifting the touch: OnDragEnd, OnPress(false); no click.
	public static void DragEnd(GameObject go)
	{
		Release(go, false);
	}

	// OnSubmit (the Return key on the object).
	public static void Submit(GameObject go)
	{
		if (!CanReceive(go))
			return;
		s_sending++;
		try {
			currentTouch.current = go;
			Notify(go, "OnSubmit", null, false);
		} finally {
			s_sending--;
		}
	}

	// ---- event delivery ----

	static void Down(GameObject go)
	{
		if (currentTouch.pressed != null)
			Release(currentTouch.pressed, false);
		if (!CanReceive(go))
			return;
		MouseOrTouch t = currentTouch;
		t.current = go;
		t.pressed = go;
		t.pos = Input.mousePosition;
		t.delta = Vector2.zero;
		t.totalDelta = Vector2.zero;
		t.dragStarted = false;
		s_touching = true;
		s_sending++;
		try {
			Notify(go, "OnPress", true, true);
		} finally {
			s_sending--;
		}
	}

	static void Release(GameObject go, bool allowClick)
	{
		MouseOrTouch t = currentTouch;
		GameObject pressed = t.pressed;
		if (pressed == null)
			return;
		s_sending++;
		try {
			t.current = go;
			if (t.dragStarted)
				Notify(pressed, "OnDragEnd", null, false);
			Notify(pressed, "OnPress", false, true);
			if (allowClick && !t.dragStarted && pressed == go)
				Notify(go, "OnClick", null, false);
		} finally {
			t.pressed = null;
			s_touching = false;
			s_sending--;
		}
	}

	static bool CanReceive(GameObject go)
	{
		if (go == null || !go.activeInHierarchy)
			return false;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled)
			return false;
		UICamera[] cams = FindObjectsOfType<UICamera>();
		if (cams.Length == 0)
			return true;
		for (int i = 0; i < cams.Length; i++) {
			if (cams[i].enabled && (cams[i].eventReceiverMask.value & (1 << go.layer)) != 0)
				return true;
		}
		return false;
	}

	// Calls the message on every MonoBehaviour of the object that has it (any access level); an exception
	// in a receiver is logged and the others still get the message.
	static void Notify(GameObject go, string message, object arg, bool hasArg)
	{
		if (go == null || !go.activeInHierarchy)
			return;
		MonoBehaviour[] all = go.GetComponentsInChildren<MonoBehaviour>(true);
		for (int i = 0; i < all.Length; i++) {
			MonoBehaviour mb = all[i];
			if (!ReferenceEquals(mb.gameObject, go) || mb == null)
				continue;
			MethodInfo m = Messages.Find(mb.GetType(), message, hasArg ? 1 : 0);
			if (m == null)
				continue;
			try {
				m.Invoke(mb, hasArg ? new object[] { arg } : null);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
			}
		}
	}
}
