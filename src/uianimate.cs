using UnityEngine;

/// <summary>
/// A sprite frame animation on a window: frames are the sprites mPrefix1 .. mPrefixN of the
/// sprite's atlas, shown at mFPS; Play starts it and Stop holds a given frame.
/// </summary>
public class uianimate : MonoBehaviour
{
	public UISprite mSprite;
	public string mPrefix = "";
	public int mFrameCount = 1;
	public float mFPS = 10f;
	public bool mLoop = true;
	public bool mPlaying = false;
	public int mFrame = 1;
	private float mTime = 0f;

	public void Play()
	{
		mPlaying = true;
		mTime = 0f;
		showFrame(1);
	}

	public void Stop(int frame)
	{
		mPlaying = false;
		showFrame(frame);
	}

	private void showFrame(int frame)
	{
		mFrame = frame;
		if(mSprite != null) {
			mSprite.spriteName = mPrefix + frame;
		}
	}

	void Update()
	{
		if(!mPlaying || mFrameCount <= 0) {
			return;
		}
		mTime += Time.deltaTime;
		int frame = (int)(mTime * mFPS);
		if(frame >= mFrameCount && !mLoop) {
			Stop(mFrameCount);
			return;
		}
		frame = frame % mFrameCount + 1;
		if(frame != mFrame) {
			showFrame(frame);
		}
	}
}
