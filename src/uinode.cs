using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An item slot of the "node" layout: the item frame, its count, the quality border, the red
/// frame and the hover frame, set through the Lua library "Node". Frames are "atlas:sprite", or a
/// sprite name in the frame's current atlas. Slots of one group share one hover frame.
/// </summary>
public class uinode : MonoBehaviour
{
	public UISprite mFrame;
	public UISprite mDisplay;
	public UILabel mNumber;
	public UISprite mQuality;
	public UISprite mRedFrame;
	public UISprite mHover;
	public int mGroup = 0;
	private static Dictionary<int, uinode> sHovered = new Dictionary<int, uinode>();

	// A uinode added to a plain sprite (Node.setNodeFrame on a window without one) frames that sprite.
	void Awake()
	{
		if(mFrame == null) {
			mFrame = GetComponent<UISprite>();
		}
	}

	private static void setSprite(UISprite sprite, string frame)
	{
		if(sprite == null) {
			return;
		}
		sprite.enabled = !string.IsNullOrEmpty(frame);
		if(!sprite.enabled) {
			return;
		}
		string[] names = frame.Split(':');
		if(names.Length > 1) {
			sprite.atlas = baselogic.getAtlas(names[0]);
		}
		sprite.spriteName = names[names.Length - 1];
	}

	public void setNodeFrame(string frame)
	{
		setSprite(mFrame, frame);
	}

	public void setDisplayFrame(string frame)
	{
		setSprite(mDisplay, frame);
	}

	public void setNumber(uint number)
	{
		if(mNumber != null) {
			// A single item shows no count.
			mNumber.text = number > 1 ? number.ToString() : "";
		}
	}

	public void setNodeGroup(int group)
	{
		mGroup = group;
	}

	public void setNodeQuality(int quality, string prefix)
	{
		setSprite(mQuality, quality > 0 ? prefix + quality : null);
	}

	public void setNodeColour(float r, float g, float b)
	{
		if(mFrame != null) {
			mFrame.color = new Color(r, g, b);
		}
	}

	public void setNodeQualityEffectColor(float r, float g, float b)
	{
		if(mQuality != null) {
			mQuality.color = new Color(r, g, b);
		}
	}

	public void showNodeRedFrame(bool show)
	{
		if(mRedFrame != null) {
			mRedFrame.enabled = show;
		}
	}

	public void setNodeHover(GameObject obj)
	{
		uinode last = null;
		if(sHovered.TryGetValue(mGroup, out last) && last != null && last.mHover != null) {
			last.mHover.enabled = false;
		}
		uinode node = obj.GetComponent<uinode>();
		sHovered[mGroup] = node;
		if(node.mHover != null) {
			node.mHover.enabled = true;
		}
	}

	public void reset()
	{
		setNodeFrame(null);
		setDisplayFrame(null);
		setNumber(0);
		setNodeQuality(0, "");
		showNodeRedFrame(false);
		setNodeColour(1f, 1f, 1f);
		if(mHover != null) {
			mHover.enabled = false;
		}
	}
}
