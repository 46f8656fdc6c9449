// Stand-in for the DOTween tween library (DG.Tweening): sequences of fades and scales that run
// over game time, in order, with loops, pause and OnComplete. Every ease runs linear.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core { }
namespace DG.Tweening.Plugins.Core { }
namespace DG.Tweening.Plugins.Core.PathCore { }
namespace DG.Tweening.Plugins.Options { }

namespace DG.Tweening {

	public delegate void TweenCallback();

	public enum Ease { Linear, InOutBounce, InOutBack }

	public static class DOTween {
		static List<Sequence> running = new List<Sequence>();

		public static Sequence Sequence() {
			Sequence s = new Sequence();
			running.Add(s);
			return s;
		}

		internal static void Advance(float dt) {
			foreach (Sequence s in running.ToArray()) {
				if (!s.paused && running.Contains(s) && !s.Advance(dt)) {
					running.Remove(s);
				}
			}
		}

		internal static void Kill(Sequence s) {
			running.Remove(s);
		}

		internal static void KillAll() {
			running.Clear();
		}
	}

	// One value going from where it is when it begins to its end value; an interval has no value.
	public class Tweener {
		internal Func<float> get;
		internal Action<float> set;
		internal float from, to, duration;
		internal bool begun;

		public Tweener SetEase(Ease ease) {
			return this;
		}

		internal void Apply(float t) {
			if (!begun) {
				begun = true;
				from = get == null ? 0 : get();
			}
			set?.Invoke(from + (to - from) * t);
		}
	}

	public class Sequence {
		List<Tweener> tweens = new List<Tweener>();
		TweenCallback onComplete;
		int loops = 1, loop, index;
		float elapsed;
		internal bool paused;

		public Sequence Append(Tweener t) {
			tweens.Add(t);
			return this;
		}

		public Sequence AppendInterval(float interval) {
			return Append(new Tweener { duration = interval });
		}

		public Sequence SetLoops(int loops) {
			this.loops = loops;
			return this;
		}

		public Sequence OnComplete(TweenCallback action) {
			onComplete = action;
			return this;
		}

		public Sequence Pause() {
			paused = true;
			return this;
		}

		public Sequence Play() {
			paused = false;
			return this;
		}

		// Moves dt seconds on; false once the last loop has completed.
		internal bool Advance(float dt) {
			elapsed += dt;
			while (true) {
				for (; index < tweens.Count; index++) {
					Tweener t = tweens[index];
					if (elapsed < t.duration) {
						t.Apply(elapsed / t.duration);
						return true;
					}
					t.Apply(1);
					// Each loop reads the start value again, so a repeat runs from wherever the
					// value stands; DOTween's restart loops instead rewind to the start value
					// captured on the first run.
					t.begun = false;
					elapsed -= t.duration;
				}
				index = 0;
				if (++loop == loops) {
					onComplete?.Invoke();
					return false;
				}
			}
		}
	}

	public static class TweenExtensions {
		public static void Kill(this Sequence s) {
			DOTween.Kill(s);
		}

		public static Tweener DOFade(this Image image, float endValue, float duration) {
			return new Tweener { get = () => image.color.a, set = a => image.color.a = a, to = endValue, duration = duration };
		}

		public static Tweener DOScale(this Transform transform, float endValue, float duration) {
			// This stub starts all three axes from the x scale, unlike DOTween, which tweens each
			// axis from its own current value.
			return new Tweener { get = () => transform.localScale.x, set = s => transform.localScale = new Vector3(s, s, s), to = endValue, duration = duration };
		}
	}
}
