// Stand-in for LeanTween: delayed calls and tweens of objects and values that advance in the frame loop and call back when done.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInOutSine, easeInBack, easeOutBack, easeInOutBack, easeOutBounce, pingPong }

public class LTDescr
{
	static int lastId;
	public Action onComplete;
	// Tells this tween from any other, so a cancel by id never reaches another tween.
	public readonly int uniqueId = ++lastId;
	readonly GameObject target;
	readonly float time;
	readonly Func<Action<float>> setup;
	Action<float> apply;
	float passed, delay;
	LeanTweenType ease = LeanTweenType.linear;
	bool pingPong, unscaled;

	// setup runs when the tween starts (after its delay): it reads the start value and returns the setter for a factor 0..1.
	internal LTDescr(GameObject target, float time, Func<Action<float>> setup)
	{
		this.target = target; this.time = time; this.setup = setup;
		LeanTween.running.Add(this);
	}

	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	// Runs there and back until cancelled.
	public LTDescr setLoopPingPong() { pingPong = true; return this; }
	public LTDescr setLoopType(LeanTweenType loopType) { pingPong = loopType == LeanTweenType.pingPong; return this; }
	// true: runs on unscaled time, so it goes on while the game's time scale is 0.
	public LTDescr setUseEstimatedTime(bool useEstimatedTime) { unscaled = useEstimatedTime; return this; }
	// Nothing resumes a paused tween here, so it stops where it is.
	public LTDescr pause() { LeanTween.running.Remove(this); return this; }
	public void cancel() => LeanTween.running.Remove(this);

	internal void Step()
	{
		if ((object)target != null && target == null) { cancel(); return; }
		passed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
		if (passed < delay) return;
		if (apply == null && setup != null) apply = setup();
		float p = time > 0f ? (passed - delay) / time : 1f;
		bool done = !pingPong && p >= 1f;
		int n = done ? 0 : (int)p;
		float f = done ? 1f : p - n;
		apply?.Invoke(Curve(n % 2 == 1 ? 1f - f : f));
		if (!done) return;
		cancel();
		onComplete?.Invoke();
	}

	// Back, bounce and sine curves share the quad shape here.
	float Curve(float t)
	{
		switch (ease)
		{
			case LeanTweenType.easeInQuad: case LeanTweenType.easeInBack: return t * t;
			case LeanTweenType.easeOutQuad: case LeanTweenType.easeOutBack: case LeanTweenType.easeOutBounce: return t * (2f - t);
			case LeanTweenType.easeInOutQuad: case LeanTweenType.easeInOutSine: case LeanTweenType.easeInOutBack:
				return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			default: return t;
		}
	}
}

public static class LeanTween
{
	internal static readonly List<LTDescr> running = new List<LTDescr>();
	static LeanTween()
	{
		EngineLoop.FrameUpdate += _ => { foreach (var d in running.ToArray()) if (running.Contains(d)) d.Step(); };
		EngineLoop.Resetting += running.Clear;
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float k) => a + (b - a) * k;
	static Vector3 With(Vector3 v, int axis, float value) { if (axis == 0) v.x = value; else v.y = value; return v; }
	static LTDescr Tween(GameObject go, float time, Func<Action<float>> setup) => new LTDescr(go, time, setup);

	public static void cancel(int uniqueId) => running.RemoveAll(d => d.uniqueId == uniqueId);
	public static LTDescr delayedCall(float delayTime, Action callback) => new LTDescr(null, delayTime, null) { onComplete = callback };

	public static LTDescr alpha(GameObject gameObject, float to, float time) => Tween(gameObject, time, () =>
	{
		var rs = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
		var s = Array.ConvertAll(rs, r => r.color.a);
		return k => { for (int i = 0; i < rs.Length; i++) { var c = rs[i].color; c.a = Mathf.Lerp(s[i], to, k); rs[i].color = c; } };
	});

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
		=> Tween(gameObject, time, () => { var t = gameObject.transform; var s = t.position; return k => t.position = Lerp(s, to, k); });
	public static LTDescr moveX(GameObject gameObject, float to, float time) => MoveAxis(gameObject, 0, false, to, time);
	public static LTDescr moveY(GameObject gameObject, float to, float time) => MoveAxis(gameObject, 1, false, to, time);
	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
		=> Tween(gameObject, time, () => { var t = gameObject.transform; var s = t.localPosition; return k => t.localPosition = Lerp(s, to, k); });
	public static LTDescr moveLocalX(GameObject gameObject, float to, float time) => MoveAxis(gameObject, 0, true, to, time);
	public static LTDescr moveLocalY(GameObject gameObject, float to, float time) => MoveAxis(gameObject, 1, true, to, time);

	static LTDescr MoveAxis(GameObject gameObject, int axis, bool local, float to, float time) => Tween(gameObject, time, () =>
	{
		var t = gameObject.transform;
		var p = local ? t.localPosition : t.position;
		var s = axis == 0 ? p.x : p.y;
		return k =>
		{
			if (local) t.localPosition = With(t.localPosition, axis, Mathf.Lerp(s, to, k));
			else t.position = With(t.position, axis, Mathf.Lerp(s, to, k));
		};
	});

	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
		=> Tween(gameObject, time, () => { var t = gameObject.transform; var s = t.eulerAngles; return k => t.eulerAngles = Lerp(s, to, k); });
	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
		=> Tween(gameObject, time, () => { var t = gameObject.transform; var s = t.localScale; return k => t.localScale = Lerp(s, to, k); });
	public static LTDescr scaleY(GameObject gameObject, float to, float time)
		=> Tween(gameObject, time, () => { var t = gameObject.transform; var s = t.localScale.y; return k => t.localScale = With(t.localScale, 1, Mathf.Lerp(s, to, k)); });

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
		=> Tween(gameObject, time, () => k => callOnUpdate(Mathf.Lerp(from, to, k)));
	public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
		=> Tween(gameObject, time, () => k => callOnUpdate(Color.Lerp(from, to, k)));
}
