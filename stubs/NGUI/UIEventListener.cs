// Stand-in for NGUI 3.x's UIEventListener (global namespace): delegates called for the UI events that
// UICamera sends to its object (OnClick, OnPress, OnDrag, OnDragStart, OnDragEnd, OnSubmit).
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public VoidDelegate onSubmit;
	public VoidDelegate onDragStart;
	public VoidDelegate onDragEnd;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	// The object's listener, added on first use.
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
			listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	void OnClick()
	{
		if (onClick != null)
			onClick(gameObject);
	}

	void OnSubmit()
	{
		if (onSubmit != null)
			onSubmit(gameObject);
	}

	void OnPress(bool isPressed)
	{
		if (onPress != null)
			onPress(gameObject, isPressed);
	}

	void OnDragStart()
	{
		if (onDragStart != null)
			onDragStart(gameObject);
	}

	void OnDrag(Vector2 delta)
	{
		if (onDrag != null)
			onDrag(gameObject, delta);
	}

	void OnDragEnd()
	{
		if (onDragEnd != null)
			onDragEnd(gameObject);
	}
}
