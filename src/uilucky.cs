using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The lucky draw of a window: items are added in slot order, and startLucky moves the selection
/// marker from slot to slot, disccount full turns and then on to slot `state` (1-based), where it
/// stops and shows that item's pop text.
/// </summary>
public class uilucky : MonoBehaviour
{
	public Transform[] mSlots;
	public Transform mSelect;
	public UILabel mPopLabel;
	public float mStepTime = 0.05f;
	public List<uint> mItems = new List<uint>();
	public List<string> mPopTexts = new List<string>();
	public string mParentName;
	public int mKind;
	public int mCurrent = 0;
	private int mStepsLeft = 0;
	private float mTime = 0f;

	public void setParentName(string name)
	{
		mParentName = name;
	}

	public void addItem(uint itemId, string popText)
	{
		mItems.Add(itemId);
		mPopTexts.Add(popText);
	}

	public void startLucky(int state, int kind, int disccount)
	{
		int count = mSlots.Length;
		mKind = kind;
		mStepsLeft = disccount * count + ((state - 1 - mCurrent) % count + count) % count;
		mTime = 0f;
		if(mPopLabel != null) {
			mPopLabel.text = mStepsLeft == 0 && mCurrent < mPopTexts.Count ? mPopTexts[mCurrent] : "";
		}
	}

	void Update()
	{
		if(mStepsLeft <= 0) {
			return;
		}
		mTime += Time.deltaTime;
		while(mTime >= mStepTime && mStepsLeft > 0) {
			mTime -= mStepTime;
			mStepsLeft--;
			mCurrent = (mCurrent + 1) % mSlots.Length;
			if(mSelect != null) {
				mSelect.position = mSlots[mCurrent].position;
			}
		}
		if(mStepsLeft == 0 && mPopLabel != null && mCurrent < mPopTexts.Count) {
			mPopLabel.text = mPopTexts[mCurrent];
		}
	}
}
