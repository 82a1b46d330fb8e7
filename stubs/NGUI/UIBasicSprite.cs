// Stand-in for NGUI 3.x's UIBasicSprite (global namespace): how a sprite is drawn (type, flip, fill).
// The enums keep NGUI's member order: scripts pass their numbers.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced,
	}

	public enum FillDirection
	{
		Horizontal,
		Vertical,
		Radial90,
		Radial180,
		Radial360,
	}

	public enum Flip
	{
		Nothing,
		Horizontally,
		Vertically,
		Both,
	}

	protected Type mType = Type.Simple;
	FillDirection mFillDirection = FillDirection.Radial360;
	float mFillAmount = 1f;
	Flip mFlip = Flip.Nothing;

	public Type type
	{
		get { return mType; }
		set { mType = value; }
	}

	public Flip flip
	{
		get { return mFlip; }
		set { mFlip = value; }
	}

	public FillDirection fillDirection
	{
		get { return mFillDirection; }
		set { mFillDirection = value; }
	}

	// Kept within 0..1.
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
