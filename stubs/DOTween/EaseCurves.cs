// Stand-in for DOTween 1.x (DG.Tweening): the easing curves (standard Penner formulas) for the eases src names.
using System;

namespace DG.Tweening
{
	internal static class EaseCurves
	{
		const float HalfPi = (float)(Math.PI / 2);

		// t is the normalized time (0..1); returns the eased fraction (0 at t=0, 1 at t=1; elastic and bounce may leave 0..1 in between).
		// amplitude is the "overshoot" given to SetEase: for Elastic it is the amplitude (below 1 means 1).
		internal static float Evaluate(Ease ease, float t, float amplitude)
		{
			if (t <= 0f) return 0f;
			if (t >= 1f) return 1f;
			switch (ease) {
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - (float)Math.Cos(t * HalfPi);
				case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
				case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
				case Ease.InQuad: return t * t;
				case Ease.OutQuad: return -t * (t - 2f);
				case Ease.OutElastic: return OutElastic(t, amplitude);
				case Ease.OutBounce: return OutBounce(t);
				default: return t;
			}
		}

		static float OutElastic(float t, float amplitude)
		{
			const float period = 0.3f;
			float s;
			if (amplitude < 1f) {
				amplitude = 1f;
				s = period / 4f;
			}
			else {
				s = period / (2f * (float)Math.PI) * (float)Math.Asin(1f / amplitude);
			}
			return amplitude * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * (2 * Math.PI) / period) + 1f;
		}

		static float OutBounce(float t)
		{
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) {
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f) {
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}
