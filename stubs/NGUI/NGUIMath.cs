// Stand-in for NGUI 3.x's NGUIMath (global namespace): ScreenToPixels, plus the stand-in's own helpers for
// moving points between a transform's local space and an ancestor's.
using UnityEngine;

public static class NGUIMath
{
	// A screen position (pixels, origin bottom-left) in relativeTo's local space: the point in the UI root's
	// pixel space (origin at the screen centre, scaled by activeHeight / Screen.height), then carried down
	// the local transforms from the root to relativeTo.
	public static Vector2 ScreenToPixels(Vector2 pos, Transform relativeTo)
	{
		UIRoot root = relativeTo == null ? null : NGUITools.FindInParents<UIRoot>(relativeTo.gameObject);
		if (root == null)
			root = Object.FindObjectOfType<UIRoot>();
		float ratio = PixelRatio(root);
		Vector3 p = new Vector3((pos.x - Screen.width * 0.5f) * ratio, (pos.y - Screen.height * 0.5f) * ratio, 0f);
		Transform ancestor = null;
		if (root != null && IsAncestorOrSelf(root.transform, relativeTo))
			ancestor = root.transform;
		return AncestorToLocal(ancestor, relativeTo, p);
	}

	// UI pixels per screen pixel.
	static float PixelRatio(UIRoot root)
	{
		if (root == null || Screen.height <= 0)
			return 1f;
		return (float)root.activeHeight / Screen.height;
	}

	static bool IsAncestorOrSelf(Transform ancestor, Transform t)
	{
		for (; t != null; t = t.parent)
			if (t == ancestor)
				return true;
		return false;
	}

	// A point in t's local space -> the same point in ancestor's local space (world space when ancestor is
	// null or not above t).
	internal static Vector3 LocalToAncestor(Transform t, Transform ancestor, Vector3 p)
	{
		for (; t != null && t != ancestor; t = t.parent) {
			Vector3 s = t.localScale;
			p = t.localPosition + t.localRotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
		}
		return p;
	}

	// A point in ancestor's local space (world space when ancestor is null) -> t's local space.
	static Vector3 AncestorToLocal(Transform ancestor, Transform t, Vector3 p)
	{
		if (t == null || t == ancestor)
			return p;
		p = AncestorToLocal(ancestor, t.parent, p);
		Vector3 v = Quaternion.Inverse(t.localRotation) * (p - t.localPosition);
		Vector3 s = t.localScale;
		return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
	}

	static float Div(float a, float b)
	{
		return b == 0f ? 0f : a / b;
	}

	// Where the pivot sits in the widget's rectangle: (0, 0) bottom-left .. (1, 1) top-right.
	internal static Vector2 GetPivotOffset(UIWidget.Pivot pivot)
	{
		switch (pivot) {
		case UIWidget.Pivot.TopLeft: return new Vector2(0f, 1f);
		case UIWidget.Pivot.Top: return new Vector2(0.5f, 1f);
		case UIWidget.Pivot.TopRight: return new Vector2(1f, 1f);
		case UIWidget.Pivot.Left: return new Vector2(0f, 0.5f);
		case UIWidget.Pivot.Right: return new Vector2(1f, 0.5f);
		case UIWidget.Pivot.BottomLeft: return new Vector2(0f, 0f);
		case UIWidget.Pivot.Bottom: return new Vector2(0.5f, 0f);
		case UIWidget.Pivot.BottomRight: return new Vector2(1f, 0f);
		default: return new Vector2(0.5f, 0.5f);
		}
	}
}
