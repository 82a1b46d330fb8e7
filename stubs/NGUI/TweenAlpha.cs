// Stand-in for NGUI 3.x's TweenAlpha (global namespace): a UITweener that fades the alpha of the UIRect
// (widget or panel) on its object from `from` to `to`.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null)
			rect.alpha = Mathf.Lerp(from, to, factor);
	}
}
