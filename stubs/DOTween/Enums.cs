// Stand-in for DOTween 1.x (DG.Tweening): the enums and delegate types src names.
// Ease, LoopType and RotateMode keep DOTween's documented member order (src never casts numbers to them).

namespace DG.Tweening
{
	// The eases src names (DOTween's default ease for tweeners is OutQuad; sequences default to Linear).
	public enum Ease
	{
		Linear,
		InSine,
		OutSine,
		InOutSine,
		InQuad,
		OutQuad,
		OutElastic,
		OutBounce
	}

	public enum LoopType
	{
		Restart,
		Yoyo,
		Incremental
	}

	public enum RotateMode
	{
		Fast,
		FastBeyond360,
		WorldAxisAdd,
		LocalAxisAdd
	}

	public delegate void TweenCallback();

	public delegate void DOSetter<in T>(T pNewValue);
}
