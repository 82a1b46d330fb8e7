// Stand-in for NGUI 3.x's UIWidget (global namespace): a rectangle of width x height pixels around its
// pivot, with a depth, a colour (alpha is the colour's alpha) and an optional kept aspect ratio. Nothing is
// drawn; the values are held and the sizes computed as NGUI does.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight,
	}

	const int minSize = 2;

	protected int mWidth = 100;
	protected int mHeight = 100;
	int mDepth = 0;
	Color mColor = Color.white;
	Pivot mPivot = Pivot.Center;
	AspectRatioSource mKeepAspectRatio = AspectRatioSource.Free;
	float mAspectRatio = 1f;

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	// With BasedOnWidth the height follows the width (and the other way round); the ratio is the one the
	// widget has when the setting is made.
	public AspectRatioSource keepAspectRatio
	{
		get { return mKeepAspectRatio; }
		set
		{
			mKeepAspectRatio = value;
			if (value != AspectRatioSource.Free && mHeight > 0)
				mAspectRatio = (float)mWidth / mHeight;
		}
	}

	public int width
	{
		get { return mWidth; }
		set
		{
			if (mKeepAspectRatio == AspectRatioSource.BasedOnHeight)
				return;
			SetDimensions(value, mHeight);
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			if (mKeepAspectRatio == AspectRatioSource.BasedOnWidth)
				return;
			SetDimensions(mWidth, value);
		}
	}

	public Vector2 localSize
	{
		get { return new Vector2(mWidth, mHeight); }
	}

	public void SetDimensions(int w, int h)
	{
		w = Mathf.Max(w, minSize);
		h = Mathf.Max(h, minSize);
		if (mKeepAspectRatio == AspectRatioSource.BasedOnWidth)
			h = Mathf.Max(Mathf.RoundToInt(w / mAspectRatio), minSize);
		else if (mKeepAspectRatio == AspectRatioSource.BasedOnHeight)
			w = Mathf.Max(Mathf.RoundToInt(h * mAspectRatio), minSize);
		else
			mAspectRatio = (float)w / h;
		if (w == mWidth && h == mHeight)
			return;
		mWidth = w;
		mHeight = h;
		OnDimensionsChanged();
	}

	// Sets the size as it is (sprite and label sizing), keeping the aspect ratio setting in step.
	protected void SetDimensionsRaw(int w, int h)
	{
		mWidth = Mathf.Max(w, minSize);
		mHeight = Mathf.Max(h, minSize);
		mAspectRatio = (float)mWidth / mHeight;
	}

	protected virtual void OnDimensionsChanged()
	{
	}

	// Pixel-perfect position: whole pixels. Sprites and labels also take their native size.
	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 p = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
	}

	// Fits the object's BoxCollider to the widget's rectangle.
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null)
			return;
		Vector2 po = NGUIMath.GetPivotOffset(mPivot);
		box.center = new Vector3((0.5f - po.x) * mWidth, (0.5f - po.y) * mHeight, box.center.z);
		box.size = new Vector3(mWidth, mHeight, 0f);
	}

	// The widget's rectangle in its own local space: (xMin, yMin, xMax, yMax).
	internal Vector4 LocalRect()
	{
		Vector2 po = NGUIMath.GetPivotOffset(mPivot);
		float x0 = -po.x * mWidth;
		float y0 = -po.y * mHeight;
		return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
	}
}
