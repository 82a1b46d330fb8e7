// Stand-in for NGUI 3.x's UIDragScrollView (global namespace): presses and drags on its object move
// `scrollView` (or, when that is not set, the scroll view above the object).
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	UIScrollView Target()
	{
		if (scrollView != null)
			return scrollView;
		return NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	// Messages sent by UICamera.
	void OnPress(bool pressed)
	{
		UIScrollView sv = Target();
		if (enabled && sv != null)
			sv.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		UIScrollView sv = Target();
		if (enabled && sv != null)
			sv.Drag(delta);
	}
}
