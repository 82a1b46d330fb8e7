// Stand-in for NGUI 3.x's UIToggle (global namespace): a checkbox. A click flips `value`; `activeSprite`
// (if set) is shown (alpha 1) while checked and hidden (alpha 0) otherwise. Before the toggle has started,
// value sets `startsActive` (the serialized starting state), as in NGUI.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public UIWidget activeSprite;
	public bool startsActive = false;

	bool mIsActive;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted)
				startsActive = value;
			else
				Set(value);
		}
	}

	void Start()
	{
		mStarted = true;
		Set(startsActive);
	}

	void Set(bool state)
	{
		mIsActive = state;
		if (activeSprite != null)
			activeSprite.alpha = state ? 1f : 0f;
	}

	// Message sent by UICamera.
	void OnClick()
	{
		if (enabled)
			value = !value;
	}
}
