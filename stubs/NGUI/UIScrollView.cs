// Stand-in for NGUI 3.x's UIScrollView (global namespace), on an object with a UIPanel: its content (the
// widgets below it) moves inside the panel's clip region. Moving the scroll view moves the panel's
// transform and shifts its clipOffset the other way, so the clip region stays put on screen while the
// content slides. A drag (through UIDragScrollView) moves it along its movement axes; on release it
// springs back inside the clip region, or re-centres on a child when it has a UICenterOnChild.
// `initPos` is the field the project's copy of NGUI added (written and read by viewfunction.cs).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public Movement movement = Movement.Horizontal;
	public UICenterOnChild centerOnChild = null;
	public Vector3 initPos;

	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
				mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	internal bool canMoveHorizontally
	{
		get { return movement != Movement.Vertical; }
	}

	internal bool canMoveVertically
	{
		get { return movement != Movement.Horizontal; }
	}

	void Awake()
	{
		if (GetComponent<UIPanel>() == null)
			gameObject.AddComponent<UIPanel>();
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition = transform.localPosition + relative;
		UIPanel p = panel;
		if (p != null)
			p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
	}

	// Puts the content's top-left corner at the clip region's top-left corner (along the movement axes).
	public void ResetPosition()
	{
		StopSpring();
		Vector4 b;
		if (!ContentBounds(out b))
			return;
		Vector4 c = ClipRect();
		Vector3 d = Vector3.zero;
		if (canMoveHorizontally)
			d.x = c.x - b.x;
		if (canMoveVertically)
			d.y = c.w - b.w;
		MoveRelative(d);
	}

	// ---- dragging (UIDragScrollView) ----

	internal void Press(bool pressed)
	{
		if (pressed) {
			StopSpring();
			return;
		}
		if (centerOnChild != null && centerOnChild.enabled)
			centerOnChild.Recenter();
		else
			RestrictWithinBounds();
	}

	// Moves the content by a drag of screenDelta pixels.
	internal void Drag(Vector2 screenDelta)
	{
		Transform parent = transform.parent;
		Vector2 d = NGUIMath.ScreenToPixels(screenDelta, parent) - NGUIMath.ScreenToPixels(Vector2.zero, parent);
		MoveRelative(new Vector3(canMoveHorizontally ? d.x : 0f, canMoveVertically ? d.y : 0f, 0f));
	}

	// Springs the content back so that it covers the clip region (content smaller than the region goes
	// to its top / left side).
	void RestrictWithinBounds()
	{
		Vector4 b;
		if (!ContentBounds(out b))
			return;
		Vector4 c = ClipRect();
		Vector3 d = Vector3.zero;
		if (canMoveHorizontally)
			d.x = Constrain(b.x, b.z, c.x, c.z, false);
		if (canMoveVertically)
			d.y = Constrain(b.y, b.w, c.y, c.w, true);
		if (d.sqrMagnitude < 0.01f)
			return;
		SpringPanel.Begin(gameObject, transform.localPosition + d, 13f);
	}

	static float Constrain(float min, float max, float clipMin, float clipMax, bool toHigh)
	{
		if (max - min <= clipMax - clipMin)
			return toHigh ? clipMax - max : clipMin - min;
		if (min > clipMin)
			return clipMin - min;
		if (max < clipMax)
			return clipMax - max;
		return 0f;
	}

	void StopSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null)
			sp.enabled = false;
	}

	// The clip region in the panel's local space: (xMin, yMin, xMax, yMax).
	Vector4 ClipRect()
	{
		UIPanel p = panel;
		if (p == null)
			return Vector4.zero;
		Vector2 c = p.clipCenter;
		Vector4 r = p.baseClipRegion;
		return new Vector4(c.x - r.z * 0.5f, c.y - r.w * 0.5f, c.x + r.z * 0.5f, c.y + r.w * 0.5f);
	}

	// The rectangle around the enabled widgets below the scroll view, in its local space.
	bool ContentBounds(out Vector4 bounds)
	{
		bounds = Vector4.zero;
		bool any = false;
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		for (int i = 0; i < widgets.Length; i++) {
			UIWidget w = widgets[i];
			if (!w.enabled || ReferenceEquals(w.gameObject, gameObject))
				continue;
			Vector4 r = w.LocalRect();
			for (int k = 0; k < 4; k++) {
				Vector3 corner = new Vector3((k & 1) == 0 ? r.x : r.z, (k & 2) == 0 ? r.y : r.w, 0f);
				Vector3 p = NGUIMath.LocalToAncestor(w.transform, transform, corner);
				if (!any) {
					bounds = new Vector4(p.x, p.y, p.x, p.y);
					any = true;
				} else {
					bounds = new Vector4(Mathf.Min(bounds.x, p.x), Mathf.Min(bounds.y, p.y), Mathf.Max(bounds.z, p.x), Mathf.Max(bounds.w, p.y));
				}
			}
		}
		return any;
	}
}
