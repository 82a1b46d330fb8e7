// Stand-in for DOTween 1.x (DG.Tweening): Tween (base), Tweener and Sequence.
// A tween plays over game time: DOTween's hidden runner steps every playing top-level tween each frame
// by Time.deltaTime. Start values are captured on the first update (for a tween in a sequence: when the
// sequence reaches it). Loops: -1 = infinite; Restart jumps back to the start, Yoyo plays back and forth
// (Incremental is played like Restart here). A tween whose target was destroyed, or whose setter throws,
// is killed where it is.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		// Game-time tolerance when deciding that a loop has reached its end (keeps n frames of 1/n s exact).
		const double EndTolerance = 1e-5;

		internal object id;
		internal object target;
		internal Ease easeType;
		internal float easeOvershoot = 1.70158f;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal bool isRelative;
		internal bool isSequenced;
		internal bool isActive = true;

		double loopTime;
		int completedLoops;
		double lastPos = -1; // -1: before the start (callbacks at 0 still to fire)

		internal Tween() { }

		// Length of one loop in seconds.
		internal abstract double Duration { get; }

		// Moves the tween from position `from` to `to` (seconds within one loop; from = -1 before the start).
		// Returns false when the tween has to die (target destroyed, setter failed).
		internal abstract bool Render(double from, double to, bool fireCallbacks);

		// Plays the tween on by dt seconds; returns false once it is complete or has to die.
		internal bool Step(double dt)
		{
			double dur = Duration;
			if (dur <= 0) {
				RenderTo(0, true);
				return false;
			}
			loopTime += dt;
			while (true) {
				bool backwards = loopType == LoopType.Yoyo && completedLoops % 2 == 1;
				if (loopTime < dur - EndTolerance) {
					return RenderTo(backwards ? dur - loopTime : loopTime, true);
				}
				double endPos = backwards ? 0 : dur;
				if (!RenderTo(endPos, true)) return false;
				completedLoops++;
				if (loops >= 0 && completedLoops >= Math.Max(loops, 1)) return false;
				loopTime -= dur;
				if (loopTime < 0) loopTime = 0;
				if (loopType != LoopType.Yoyo) {
					// Restart: rewind to the start without callbacks; the start callbacks fire again.
					if (!RenderTo(0, false)) return false;
					lastPos = -1;
				}
			}
		}

		// Jumps to where the tween ends (internal callbacks are not fired). Infinite loops cannot complete.
		internal void Complete()
		{
			if (loops < 0) return;
			int total = Math.Max(loops, 1);
			double endPos = loopType == LoopType.Yoyo && total % 2 == 0 ? 0 : Duration;
			RenderTo(endPos, false);
		}

		bool RenderTo(double pos, bool fireCallbacks)
		{
			bool ok = Render(lastPos, pos, fireCallbacks);
			lastPos = pos;
			return ok && isActive;
		}
	}

	public abstract class Tweener : Tween
	{
		double duration;
		bool startCaptured;
		internal bool snapping;

		internal Tweener(double duration)
		{
			this.duration = duration;
			easeType = Ease.OutQuad;
		}

		internal override double Duration { get { return duration; } }

		// Captures the start value (and the end value when relative).
		internal abstract void CaptureStart();

		// Sets the target to the value at eased fraction e.
		internal abstract void Apply(float e);

		internal override bool Render(double from, double to, bool fireCallbacks)
		{
			if (target is UnityEngine.Object targetObject && targetObject == null) return false;
			try {
				if (!startCaptured) {
					startCaptured = true;
					CaptureStart();
				}
				float e = duration <= 0 ? 1f : EaseCurves.Evaluate(easeType, (float)(to / duration), easeOvershoot);
				Apply(e);
			}
			catch (Exception ex) {
				Debug.Log("DOTween: a tween's setter failed and the tween was killed: " + ex.Message);
				return false;
			}
			return true;
		}

		internal float Snap(float v)
		{
			return snapping ? (float)Math.Round(v) : v;
		}
	}

	public sealed class Sequence : Tween
	{
		sealed class Item
		{
			internal double time;
			internal Tween tween; // null for a callback
			internal TweenCallback callback;
			internal double lastLocal = -1;
		}

		readonly List<Item> items = new List<Item>();
		double duration;

		internal Sequence()
		{
			easeType = Ease.Linear;
		}

		internal override double Duration { get { return duration; } }

		internal void AddTween(Tween t)
		{
			items.Add(new Item { time = duration, tween = t });
			duration += t.Duration;
		}

		internal void AddInterval(double interval)
		{
			duration += interval;
		}

		internal void AddCallback(TweenCallback callback)
		{
			items.Add(new Item { time = duration, callback = callback });
		}

		internal override bool Render(double from, double to, bool fireCallbacks)
		{
			if (easeType != Ease.Linear && duration > 0) {
				if (from >= 0) from = EaseCurves.Evaluate(easeType, (float)(from / duration), easeOvershoot) * duration;
				to = EaseCurves.Evaluate(easeType, (float)(to / duration), easeOvershoot) * duration;
			}
			if (to >= from) {
				for (int i = 0; i < items.Count; i++) {
					if (!RenderItem(items[i], from, to, true, fireCallbacks)) return false;
				}
			}
			else {
				for (int i = items.Count - 1; i >= 0; i--) {
					if (!RenderItem(items[i], from, to, false, fireCallbacks)) return false;
				}
			}
			return true;
		}

		bool RenderItem(Item item, double from, double to, bool forward, bool fireCallbacks)
		{
			if (item.tween == null) {
				bool crossed = forward ? (item.time > from && item.time <= to) : (item.time >= to && item.time < from);
				if (crossed && fireCallbacks && item.callback != null) {
					try {
						item.callback();
					}
					catch (Exception ex) {
						Debug.Log("DOTween: a sequence callback failed: " + ex);
					}
				}
				return isActive;
			}
			if (forward && item.time > to) return true;
			if (!forward && item.lastLocal < 0) return true;
			double local = Math.Min(Math.Max(to - item.time, 0), item.tween.Duration);
			if (local == item.lastLocal) return true;
			double previous = item.lastLocal;
			item.lastLocal = local;
			return item.tween.Render(previous, local, fireCallbacks);
		}
	}
}
