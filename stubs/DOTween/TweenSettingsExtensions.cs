// Stand-in for DOTween 1.x (DG.Tweening): the fluent settings and Sequence building src uses.
// Settings apply when the tween starts (SetRelative has no effect on a Sequence, as in DOTween).
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static Sequence Append(this Sequence s, Tween t)
		{
			DOTween.Nest(t);
			s.AddTween(t);
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			s.AddCallback(callback);
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			s.AddInterval(interval);
			return s;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.easeType = ease;
			return t;
		}

		// overshoot: the amplitude for Elastic eases (DOTween's overshootOrAmplitude).
		public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
		{
			t.easeType = ease;
			t.easeOvershoot = overshoot;
			return t;
		}

		public static T SetId<T>(this T t, object id) where T : Tween
		{
			t.id = id;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}

		public static T SetRelative<T>(this T t) where T : Tween
		{
			if (!(t is Sequence)) t.isRelative = true;
			return t;
		}
	}
}
