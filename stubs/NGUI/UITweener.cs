// Stand-in for NGUI 3.x's UITweener (global namespace): the base of NGUI's tweens. While enabled it
// advances tweenFactor over `duration` seconds of game time (Once: then disables itself; Loop: starts
// again; PingPong: goes back and forth) and hands each value to the tween through OnUpdate. Disabling it
// pauses it where it is; enabling it resumes.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;
	public float duration = 1f;

	float mFactor;
	float mDirection = 1f;

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		mFactor += step * mDirection;
		bool finished = false;
		if (style == Style.Loop) {
			if (mFactor > 1f)
				mFactor -= Mathf.Floor(mFactor);
		} else if (style == Style.PingPong) {
			if (mFactor > 1f) {
				mFactor = 2f - mFactor;
				mDirection = -1f;
			} else if (mFactor < 0f) {
				mFactor = -mFactor;
				mDirection = 1f;
			}
		} else if (mFactor >= 1f || mFactor <= 0f) {
			mFactor = Mathf.Clamp01(mFactor);
			finished = true;
		}
		OnUpdate(mFactor, finished);
		if (finished)
			enabled = false;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}
