// Stand-in for DOTween 1.x (DG.Tweening): the Transform shortcuts src uses.
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Play(new VectorTweener(target, VectorTweener.Property.LocalPosition, false, endValue, duration), snapping);
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Play(new VectorTweener(target, VectorTweener.Property.Position, false, endValue, duration), snapping);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Play(new VectorTweener(target, VectorTweener.Property.Position, true, new Vector3(0f, endValue, 0f), duration), snapping);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Play(new RotationTweener(target, endValue, duration, mode), false);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Play(new VectorTweener(target, VectorTweener.Property.LocalScale, false, endValue, duration), false);
		}

		static Tweener Play(Tweener t, bool snapping)
		{
			t.snapping = snapping;
			DOTween.Play(t);
			return t;
		}
	}
}
