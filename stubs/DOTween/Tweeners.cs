// Stand-in for DOTween 1.x (DG.Tweening): the concrete tweeners behind DOTween.To and the Transform shortcuts.
using System;
using UnityEngine;

namespace DG.Tweening
{
	// DOTween.To(setter, start, end, duration): a float from a fixed start value.
	internal sealed class FloatTweener : Tweener
	{
		readonly DOSetter<float> setter;
		readonly float startValue;
		readonly float endArgument;
		float endValue;

		internal FloatTweener(DOSetter<float> setter, float startValue, float endValue, float duration) : base(duration)
		{
			this.setter = setter;
			this.startValue = startValue;
			endArgument = endValue;
		}

		internal override void CaptureStart()
		{
			endValue = isRelative ? startValue + endArgument : endArgument;
		}

		internal override void Apply(float e)
		{
			setter(Snap(startValue + (endValue - startValue) * e));
		}
	}

	// Vector3 properties of a Transform (localPosition, position, localScale), optionally one axis only.
	internal sealed class VectorTweener : Tweener
	{
		internal enum Property { LocalPosition, Position, LocalScale }

		readonly Transform transform;
		readonly Property property;
		readonly bool onlyY;
		readonly Vector3 endArgument;
		Vector3 startValue;
		Vector3 endValue;

		internal VectorTweener(Transform transform, Property property, bool onlyY, Vector3 endValue, float duration) : base(duration)
		{
			this.transform = transform;
			this.property = property;
			this.onlyY = onlyY;
			endArgument = endValue;
			target = transform;
		}

		Vector3 Get()
		{
			switch (property) {
				case Property.LocalPosition: return transform.localPosition;
				case Property.Position: return transform.position;
				default: return transform.localScale;
			}
		}

		void Set(Vector3 v)
		{
			switch (property) {
				case Property.LocalPosition: transform.localPosition = v; break;
				case Property.Position: transform.position = v; break;
				default: transform.localScale = v; break;
			}
		}

		internal override void CaptureStart()
		{
			startValue = Get();
			endValue = isRelative ? startValue + endArgument : endArgument;
		}

		internal override void Apply(float e)
		{
			if (onlyY) {
				Vector3 current = Get();
				current.y = Snap(startValue.y + (endValue.y - startValue.y) * e);
				Set(current);
				return;
			}
			Vector3 v = startValue + (endValue - startValue) * e;
			Set(new Vector3(Snap(v.x), Snap(v.y), Snap(v.z)));
		}
	}

	// Transform.rotation by euler angles. Fast takes the shortest way (unless relative), FastBeyond360 the
	// full difference, LocalAxisAdd / WorldAxisAdd add the given angles around the local / world axes.
	internal sealed class RotationTweener : Tweener
	{
		readonly Transform transform;
		readonly RotateMode mode;
		readonly Vector3 endArgument;
		Quaternion startRotation;
		Vector3 startEuler;
		Vector3 change;

		internal RotationTweener(Transform transform, Vector3 endValue, float duration, RotateMode mode) : base(duration)
		{
			this.transform = transform;
			this.mode = mode;
			endArgument = endValue;
			target = transform;
		}

		internal override void CaptureStart()
		{
			startRotation = transform.rotation;
			startEuler = startRotation.eulerAngles;
			if (mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd || isRelative) {
				change = endArgument;
			}
			else {
				change = endArgument - startEuler;
				if (mode == RotateMode.Fast) {
					change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
				}
			}
		}

		static float Shortest(float angle)
		{
			angle = angle % 360f;
			if (angle > 180f) angle -= 360f;
			else if (angle < -180f) angle += 360f;
			return angle;
		}

		internal override void Apply(float e)
		{
			Vector3 amount = change * e;
			switch (mode) {
				case RotateMode.LocalAxisAdd:
					transform.rotation = startRotation * Quaternion.Euler(amount);
					break;
				case RotateMode.WorldAxisAdd:
					transform.rotation = Quaternion.Euler(amount) * startRotation;
					break;
				default:
					transform.rotation = Quaternion.Euler(startEuler + amount);
					break;
			}
		}
	}
}
