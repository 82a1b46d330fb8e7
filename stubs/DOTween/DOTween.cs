// Stand-in for DOTween 1.x (DG.Tweening): the DOTween class (creating, killing and running tweens).
// Tweens really run over game time: a hidden GameObject "[DOTween]" (made on first use) carries a
// component whose Update steps every playing top-level tween by Time.deltaTime.
// Kill(targetOrId) matches a tween's id with Equals (a uint id is not matched by an int) or its target.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public class DOTween
	{
		static readonly List<Tween> playing = new List<Tween>();
		static Runner runner;

		public static Sequence Sequence()
		{
			Sequence s = new Sequence();
			Play(s);
			return s;
		}

		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			FloatTweener t = new FloatTweener(setter, startValue, endValue, duration);
			Play(t);
			return t;
		}

		public static int Kill(object targetOrId, bool complete = false)
		{
			if (targetOrId == null) return 0;
			int count = 0;
			foreach (Tween t in playing.ToArray()) {
				if (!t.isActive) continue;
				if (Equals(targetOrId, t.id) || ReferenceEquals(targetOrId, t.target)) {
					KillOne(t, complete);
					count++;
				}
			}
			return count;
		}

		public static int KillAll(bool complete = false)
		{
			int count = 0;
			foreach (Tween t in playing.ToArray()) {
				if (!t.isActive) continue;
				KillOne(t, complete);
				count++;
			}
			return count;
		}

		static void KillOne(Tween t, bool complete)
		{
			if (complete) t.Complete();
			t.isActive = false;
			playing.Remove(t);
		}

		internal static void Play(Tween t)
		{
			if (runner == null) {
				GameObject go = new GameObject("[DOTween]");
				runner = go.AddComponent<Runner>();
			}
			playing.Add(t);
		}

		// A tween put into a sequence is played by the sequence, no longer on its own.
		internal static void Nest(Tween t)
		{
			t.isSequenced = true;
			playing.Remove(t);
		}

		static void StepAll(float deltaTime)
		{
			foreach (Tween t in playing.ToArray()) {
				if (!t.isActive || t.isSequenced) continue;
				if (!t.Step(deltaTime)) {
					t.isActive = false;
					playing.Remove(t);
				}
			}
		}

		sealed class Runner : MonoBehaviour
		{
			void Update()
			{
				StepAll(Time.deltaTime);
			}
		}
	}
}
