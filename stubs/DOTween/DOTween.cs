// Stand-in for DOTween: tweens of transforms and sprite colours that advance in the frame loop, loop, and call back when done.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public enum Ease { Linear, InQuad, OutQuad, InOutQuad, OutBack, InOutBack }
	/// <summary>
	/// Yoyo is the only loop type, and SetLoops ignores the type it is given, so every repeat plays
	/// backwards on odd loops. DOTween's default Restart type, which jumps back to the start each
	/// loop, is not offered here.
	/// </summary>
	public enum LoopType { Yoyo }

	public abstract class Tween
	{
		readonly Component target;
		readonly float duration;
		readonly Func<Action<float>> setup;
		Action<float> apply;
		float elapsed;
		internal float delay;
		internal Ease ease = Ease.OutQuad;
		internal int loops = 1;
		internal bool unscaled;
		internal TweenCallback onComplete;

		// setup runs when the tween starts (after its delay): it reads the start value and returns the setter for a factor 0..1.
		internal Tween(Component target, float duration, Func<Action<float>> setup)
		{
			this.target = target; this.duration = duration; this.setup = setup;
			TweenManager.running.Add(this);
		}

		internal void Stop() => TweenManager.running.Remove(this);

		internal void Step()
		{
			if (target == null) { Stop(); return; }
			elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
			if (elapsed < delay) return;
			if (apply == null) apply = setup();
			float p = duration > 0f ? (elapsed - delay) / duration : 1f;
			bool done = loops >= 0 && p >= loops;
			int n = done ? loops - 1 : (int)p;
			float f = done ? 1f : p - n;
			apply(EaseOptions.Evaluate(ease, n % 2 == 1 ? 1f - f : f)); // odd loops run back (Yoyo)
			if (!done) return;
			Stop();
			onComplete?.Invoke();
		}
	}

	public abstract class Tweener : Tween
	{
		internal Tweener(Component target, float duration, Func<Action<float>> setup) : base(target, duration, setup) { }
	}

	public static class ShortcutExtensions
	{
		static Tweener To(Transform t, float duration, Func<Action<float>> setup) => new TweenerCore(t, duration, setup);
		static Vector3 Lerp(Vector3 a, Vector3 b, float k) => a + (b - a) * k;
		static Vector3 WithX(Vector3 v, float x) { v.x = x; return v; }
		static Vector3 WithY(Vector3 v, float y) { v.y = y; return v; }

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
			=> To(target, duration, () => { var s = target.localPosition; return k => target.localPosition = Lerp(s, endValue, k); });
		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
			=> To(target, duration, () => { var s = target.localPosition.x; return k => target.localPosition = WithX(target.localPosition, Mathf.Lerp(s, endValue, k)); });
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
			=> To(target, duration, () => { var s = target.localPosition.y; return k => target.localPosition = WithY(target.localPosition, Mathf.Lerp(s, endValue, k)); });
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
			=> To(target, duration, () => { var s = target.position; return k => target.position = Lerp(s, endValue, k); });
		public static Tweener DOMoveX(this Transform target, float endValue, float duration)
			=> To(target, duration, () => { var s = target.position.x; return k => target.position = WithX(target.position, Mathf.Lerp(s, endValue, k)); });
		/// <summary>
		/// Each Euler angle is interpolated as a plain number, so going from 350 to 10 turns 340
		/// degrees backwards. DOTween's default fast rotate mode takes the shortest route instead.
		/// </summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
			=> To(target, duration, () => { var s = target.eulerAngles; return k => target.eulerAngles = Lerp(s, endValue, k); });
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
			=> To(target, duration, () => { var s = target.localScale; return k => target.localScale = Lerp(s, endValue, k); });
	}

	public static class ShortcutExtensions43
	{
		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
			=> new TweenerCore(target, duration, () =>
			{
				var s = target.color.a;
				return k => { var c = target.color; c.a = Mathf.Lerp(s, endValue, k); target.color = c; };
			});
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		// loops -1 repeats until killed.
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		// true: runs on unscaled time, so it moves while the game's time scale is 0.
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class TweenExtensions
	{
		public static void Kill(this Tween t) => t.Stop();
	}
}

namespace DG.Tweening.Core
{
	sealed class TweenerCore : Tweener
	{
		internal TweenerCore(Component target, float duration, Func<Action<float>> setup) : base(target, duration, setup) { }
	}

	static class TweenManager
	{
		internal static readonly List<Tween> running = new List<Tween>();
		static TweenManager()
		{
			EngineLoop.FrameUpdate += _ => { foreach (var t in running.ToArray()) if (running.Contains(t)) t.Step(); };
			EngineLoop.Resetting += running.Clear;
		}
	}
}

namespace DG.Tweening.Plugins.Options
{
	static class EaseOptions
	{
		// Back and quad curves share the quad shape here.
		internal static float Evaluate(Ease ease, float t) => ease switch
		{
			Ease.Linear => t,
			Ease.InQuad => t * t,
			Ease.OutQuad or Ease.OutBack => t * (2f - t),
			_ => t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t),
		};
	}
}
