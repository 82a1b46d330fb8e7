// Stand-in for NGUI 3.x's UIPanel (global namespace): holds alpha, depth and the clip region. The clip
// region is baseClipRegion (centre x, y and size z, w in the panel's local space) moved by clipOffset; it
// is active when clipping is not None (bundle content: clipping=SoftClip, or SetRect(x, y, w, h)).
using UnityEngine;

public class UIPanel : UIRect
{
	// NGUI's clipping modes with NGUI's numbers.
	public enum Clipping
	{
		None = 0,
		TextureMask = 1,
		SoftClip = 3,
		ConstrainButDontClip = 4,
	}

	float mAlpha = 1f;
	int mDepth = 0;
	Clipping mClipping = Clipping.None;
	Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	Vector2 mClipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	// Centre of the clip region in the panel's local space, offset included.
	internal Vector2 clipCenter
	{
		get { return new Vector2(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y); }
	}

	// The clip region: centre (x, y) rounded to whole pixels, size rounded to even pixels (at least 2).
	public void SetRect(float x, float y, float width, float height)
	{
		int w = Mathf.Max(2, Mathf.FloorToInt(width + 0.5f) & ~1);
		int h = Mathf.Max(2, Mathf.FloorToInt(height + 0.5f) & ~1);
		mClipRange = new Vector4(Mathf.Floor(x + 0.5f), Mathf.Floor(y + 0.5f), w, h);
	}

	// The clip size when the panel clips, else the screen size in pixels.
	public Vector2 GetViewSize()
	{
		if (mClipping != Clipping.None)
			return new Vector2(mClipRange.z, mClipRange.w);
		return new Vector2(Screen.width, Screen.height);
	}
}
