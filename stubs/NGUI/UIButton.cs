// Stand-in for NGUI 3.x's UIButtonColor and UIButton (global namespace): a button's state (Normal, Hover,
// Pressed, Disabled; NGUI's order) follows presses and isEnabled; a UIButton shows the sprite named for the
// state on its object's UISprite and runs its onClick delegates when clicked (see UICamera.Tap).
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	protected State mState = State.Normal;

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	public virtual void SetState(State state, bool instant)
	{
		mState = state;
	}

	// Message sent by UICamera.
	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled)
			SetState(isPressed ? State.Pressed : State.Normal, false);
	}
}

public class UIButton : UIButtonColor
{
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	string mNormalSprite;

	// Setting it while the button is in its normal state shows it at once.
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			if (mState == State.Normal)
				ShowSprite(value);
		}
	}

	// Enabled and its collider (if any) enabled. Disabling turns the collider off and shows the disabled
	// state; a button without a collider is enabled / disabled as a behaviour.
	public override bool isEnabled
	{
		get
		{
			if (!enabled)
				return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled == value)
				return;
			Collider col = GetComponent<Collider>();
			if (col != null) {
				col.enabled = value;
				SetState(value ? State.Normal : State.Disabled, false);
			} else {
				enabled = value;
			}
		}
	}

	void Awake()
	{
		if (string.IsNullOrEmpty(mNormalSprite)) {
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null)
				mNormalSprite = sprite.spriteName;
		}
	}

	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		string name;
		switch (state) {
		case State.Hover: name = hoverSprite; break;
		case State.Pressed: name = pressedSprite; break;
		case State.Disabled: name = disabledSprite; break;
		default: name = mNormalSprite; break;
		}
		if (string.IsNullOrEmpty(name))
			name = mNormalSprite;
		ShowSprite(name);
	}

	void ShowSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
			return;
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null)
			sprite.spriteName = name;
	}

	// Message sent by UICamera.
	void OnClick()
	{
		if (isEnabled)
			EventDelegate.Execute(onClick);
	}
}
