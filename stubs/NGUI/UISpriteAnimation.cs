// Stand-in for NGUI 3.x's UISpriteAnimation (global namespace): plays the sprites of the atlas whose names
// start with namePrefix (in name order) on its object's UISprite (added when missing, as NGUI requires
// one), framesPerSecond frames a second of game time, looping.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	int mFPS = 30;
	string mPrefix = "";

	UISprite mSprite;
	UIAtlas mListAtlas;
	List<string> mNames = new List<string>();
	float mDelta;
	int mIndex;

	public int framesPerSecond
	{
		get { return mFPS; }
		set { mFPS = value; }
	}

	public string namePrefix
	{
		get { return mPrefix; }
		set
		{
			mPrefix = value ?? "";
			Rebuild();
		}
	}

	void Awake()
	{
		if (GetComponent<UISprite>() == null)
			gameObject.AddComponent<UISprite>();
	}

	void Start()
	{
		Rebuild();
	}

	void Update()
	{
		if (mSprite == null || mSprite.atlas != mListAtlas)
			Rebuild();
		if (mNames.Count < 2 || mFPS <= 0)
			return;
		mDelta += Time.deltaTime;
		float rate = 1f / mFPS;
		while (mDelta >= rate) {
			mDelta -= rate;
			if (++mIndex >= mNames.Count)
				mIndex = 0;
			mSprite.spriteName = mNames[mIndex];
		}
	}

	void Rebuild()
	{
		if (mSprite == null)
			mSprite = GetComponent<UISprite>();
		mNames.Clear();
		mListAtlas = mSprite == null ? null : mSprite.atlas;
		if (mListAtlas != null && mListAtlas.spriteList != null) {
			for (int i = 0; i < mListAtlas.spriteList.Count; i++) {
				UISpriteData s = mListAtlas.spriteList[i];
				if (s != null && s.name != null && s.name.StartsWith(mPrefix, System.StringComparison.Ordinal))
					mNames.Add(s.name);
			}
			mNames.Sort(System.StringComparer.Ordinal);
		}
		mIndex = 0;
		mDelta = 0f;
	}
}
