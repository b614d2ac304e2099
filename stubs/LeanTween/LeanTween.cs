// Stand-in for the LeanTween tweening library, written from the way the game's scripts call it.
// Tweens live in one list and advance once per frame through EngineLoop.LeanTweenHook by
// Time.deltaTime: each applies its eased value to the object's transform or hands it to the
// onUpdate callback, then on its last pass applies the end value and calls onComplete. A tween
// whose GameObject has been destroyed is dropped silently. Global namespace, like the library.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType {
	linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
	easeOutQuart, easeInOutQuart, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo,
	easeInCirc, easeOutCirc, easeInOutCirc, easeOutBounce, easeInOutBounce, easeOutBack, easeOutElastic,
	pingPong
}

/// <summary>What a tween drives. The float kinds keep their value in x.</summary>
public enum TweenAction {
	MOVE, MOVE_LOCAL, MOVE_X, MOVE_Y, MOVE_LOCAL_Y, MOVE_LOCAL_Z, SCALE, SCALE_X,
	ROTATE, ROTATE_LOCAL, ROTATE_Z, ROTATE_AROUND_LOCAL, VALUE, VALUE3, VALUE_COLOR, DELAYED_CALL
}

/// <summary>One tween; the setters return it so calls chain.</summary>
public class LTDescr {
	static int nextId;

	public readonly int id = ++nextId;
	/// <summary>Same number as id: ids are never reused, so it identifies the tween on its own.</summary>
	public int uniqueId => id;
	public Action onComplete;
	public Action<object> onCompleteObject;
	public object onCompleteParam;

	internal GameObject gameObject;
	internal TweenAction type;
	internal Vector3 to, axis;
	internal Color fromColor, toColor;
	internal bool paused, done;
	readonly float time;
	float passed;
	Vector3 from;
	bool hasFrom, started;
	Quaternion startRotation;
	LeanTweenType ease = LeanTweenType.linear;
	AnimationCurve curve;
	bool pingPong, backwards;
	/// <summary>Passes to play: 0 or 1 plays once, n plays n passes (a ping-pong leg is one pass), below 0 forever.</summary>
	int loopCount;
	Action<float> onUpdateFloat;
	Action<Vector3> onUpdateVector3;
	Action<Color> onUpdateColor;

	internal LTDescr(GameObject go, TweenAction type, float time) { gameObject = go; this.type = type; this.time = time; }

	public LTDescr setEase(LeanTweenType ease) { this.ease = ease; curve = null; return this; }
	public LTDescr setEase(AnimationCurve curve) { this.curve = curve; return this; }
	/// <summary>A tween has one completion callback: each setOnComplete replaces the one set before.</summary>
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; onCompleteObject = null; return this; }
	/// <summary>Called with onCompleteParam; a null parameter here leaves one set earlier in place.</summary>
	public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam = null) {
		onCompleteObject = onComplete;
		this.onComplete = null;
		if (onCompleteParam != null) this.onCompleteParam = onCompleteParam;
		return this;
	}
	public LTDescr setOnCompleteParam(object onCompleteParam) { this.onCompleteParam = onCompleteParam; return this; }
	public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
	public LTDescr setOnUpdate(Action<Vector3> onUpdate) { onUpdateVector3 = onUpdate; return this; }
	/// <summary>The parameter is accepted for the library's signature; an Action&lt;Vector3&gt; cannot receive it.</summary>
	public LTDescr setOnUpdate(Action<Vector3> onUpdate, object onUpdateParam) { onUpdateVector3 = onUpdate; return this; }
	public LTDescr setOnUpdate(Action<Color> onUpdate) { onUpdateColor = onUpdate; return this; }
	/// <summary>Ping-pong; forever unless a count was or will be set.</summary>
	public LTDescr setLoopPingPong() { pingPong = true; if (loopCount == 0) loopCount = -1; return this; }
	/// <summary>Restarts from the beginning; forever unless a count was or will be set.</summary>
	public LTDescr setLoopClamp() { pingPong = false; if (loopCount == 0) loopCount = -1; return this; }
	public LTDescr setLoopType(LeanTweenType loopType) { pingPong = loopType == LeanTweenType.pingPong; return this; }
	public LTDescr setLoopCount(int loopCount) { this.loopCount = loopCount; return this; }
	public LTDescr setRepeat(int repeat) { loopCount = repeat; return this; }
	/// <summary>The start value, instead of the object's state when the tween starts.</summary>
	public LTDescr setFrom(Vector3 from) { this.from = from; hasFrom = true; return this; }

	public void pause() { paused = true; }
	public void resume() { paused = false; }
	/// <summary>Stops the tween without calling onComplete.</summary>
	public void cancel() => LeanTween.Remove(this);

	internal bool live => !done && gameObject != null;

	/// <summary>Advances by dt; true once the last pass has ended. The first step starts the tween at its start value.</summary>
	internal bool Step(float dt) {
		if (!started) { started = true; Begin(); Apply(0); }
		passed += dt;
		if (time > 0 && passed < time - 1e-5f) { Apply(passed / time); return false; }
		Apply(1);
		if (loopCount >= 0 && loopCount <= 1) return true;
		if (loopCount > 1) loopCount--;
		passed = time > 0 ? Mathf.Clamp(passed - time, 0, time) : 0;
		if (pingPong) backwards = !backwards;
		return false;
	}

	/// <summary>Reads the start value from the object, unless setFrom gave one.</summary>
	void Begin() {
		Transform t = gameObject.transform;
		startRotation = t.localRotation;
		if (hasFrom) return;
		switch (type) {
			case TweenAction.MOVE: from = t.position; break;
			case TweenAction.MOVE_LOCAL: from = t.localPosition; break;
			case TweenAction.MOVE_X: from.x = t.position.x; break;
			case TweenAction.MOVE_Y: from.x = t.position.y; break;
			case TweenAction.MOVE_LOCAL_Y: from.x = t.localPosition.y; break;
			case TweenAction.MOVE_LOCAL_Z: from.x = t.localPosition.z; break;
			case TweenAction.SCALE: from = t.localScale; break;
			case TweenAction.SCALE_X: from.x = t.localScale.x; break;
			case TweenAction.ROTATE: from = t.eulerAngles; break;
			case TweenAction.ROTATE_LOCAL: from = t.localEulerAngles; break;
			case TweenAction.ROTATE_Z: from.x = t.localEulerAngles.z; break;
		}
	}

	/// <summary>Sets the value at ratio r of the current pass (run backwards on a ping-pong return).</summary>
	void Apply(float r) {
		if (type == TweenAction.DELAYED_CALL) return;
		if (backwards) r = 1 - r;
		float e = curve != null ? curve.Evaluate(r) : LeanTween.Ease(ease, r);
		Vector3 v = from + (to - from) * e;
		Transform t = gameObject.transform;
		switch (type) {
			case TweenAction.MOVE: t.position = v; break;
			case TweenAction.MOVE_LOCAL: t.localPosition = v; break;
			case TweenAction.MOVE_X: { Vector3 p = t.position; p.x = v.x; t.position = p; break; }
			case TweenAction.MOVE_Y: { Vector3 p = t.position; p.y = v.x; t.position = p; break; }
			case TweenAction.MOVE_LOCAL_Y: { Vector3 p = t.localPosition; p.y = v.x; t.localPosition = p; break; }
			case TweenAction.MOVE_LOCAL_Z: { Vector3 p = t.localPosition; p.z = v.x; t.localPosition = p; break; }
			case TweenAction.SCALE: t.localScale = v; break;
			case TweenAction.SCALE_X: { Vector3 s = t.localScale; s.x = v.x; t.localScale = s; break; }
			case TweenAction.ROTATE: t.eulerAngles = v; break;
			case TweenAction.ROTATE_LOCAL: t.localEulerAngles = v; break;
			case TweenAction.ROTATE_Z: { Vector3 a = t.localEulerAngles; a.z = v.x; t.localEulerAngles = a; break; }
			case TweenAction.ROTATE_AROUND_LOCAL: t.localRotation = startRotation * Quaternion.AngleAxis(v.x, axis); break;
		}
		bool single = type == TweenAction.VALUE || type == TweenAction.MOVE_X || type == TweenAction.MOVE_Y || type == TweenAction.MOVE_LOCAL_Y
			|| type == TweenAction.MOVE_LOCAL_Z || type == TweenAction.SCALE_X || type == TweenAction.ROTATE_Z || type == TweenAction.ROTATE_AROUND_LOCAL;
		onUpdateFloat?.Invoke(single ? v.x : e);
		onUpdateVector3?.Invoke(v);
		onUpdateColor?.Invoke(fromColor + (toColor - fromColor) * e);
	}

	internal void Complete() {
		if (onComplete != null) onComplete();
		else onCompleteObject?.Invoke(onCompleteParam);
	}
}

public static class LeanTween {
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static GameObject empty;

	static LeanTween() { EngineLoop.LeanTweenHook += Update; }

	/// <summary>An object for tweens that belong to no object (timers); made on first use and kept across scenes.</summary>
	public static GameObject tweenEmpty {
		get {
			if (empty == null) {
				empty = new GameObject("~LeanTween");
				UnityEngine.Object.DontDestroyOnLoad(empty);
			}
			return empty;
		}
	}

	static LTDescr Add(GameObject go, TweenAction type, float time, Vector3 to) {
		var d = new LTDescr(go, type, time) { to = to };
		tweens.Add(d);
		return d;
	}
	static LTDescr Add(GameObject go, TweenAction type, float time, float to) => Add(go, type, time, new Vector3(to, 0, 0));

	public static LTDescr value(GameObject go, float from, float to, float time) => Add(go, TweenAction.VALUE, time, to).setFrom(new Vector3(from, 0, 0));
	public static LTDescr value(GameObject go, Vector3 from, Vector3 to, float time) => Add(go, TweenAction.VALUE3, time, to).setFrom(from);
	public static LTDescr value(GameObject go, Color from, Color to, float time) {
		LTDescr d = Add(go, TweenAction.VALUE_COLOR, time, Vector3.one).setFrom(Vector3.zero);
		d.fromColor = from; d.toColor = to;
		return d;
	}
	public static LTDescr move(GameObject go, Vector3 to, float time) => Add(go, TweenAction.MOVE, time, to);
	public static LTDescr moveLocal(GameObject go, Vector3 to, float time) => Add(go, TweenAction.MOVE_LOCAL, time, to);
	public static LTDescr moveX(GameObject go, float to, float time) => Add(go, TweenAction.MOVE_X, time, to);
	public static LTDescr moveY(GameObject go, float to, float time) => Add(go, TweenAction.MOVE_Y, time, to);
	public static LTDescr moveLocalY(GameObject go, float to, float time) => Add(go, TweenAction.MOVE_LOCAL_Y, time, to);
	public static LTDescr moveLocalZ(GameObject go, float to, float time) => Add(go, TweenAction.MOVE_LOCAL_Z, time, to);
	public static LTDescr scale(GameObject go, Vector3 to, float time) => Add(go, TweenAction.SCALE, time, to);
	public static LTDescr scaleX(GameObject go, float to, float time) => Add(go, TweenAction.SCALE_X, time, to);
	/// <summary>Euler angles run straight from the current ones to the given ones, so whole extra turns are kept.</summary>
	public static LTDescr rotate(GameObject go, Vector3 to, float time) => Add(go, TweenAction.ROTATE, time, to);
	public static LTDescr rotateLocal(GameObject go, Vector3 to, float time) => Add(go, TweenAction.ROTATE_LOCAL, time, to);
	public static LTDescr rotateZ(GameObject go, float to, float time) => Add(go, TweenAction.ROTATE_Z, time, to);
	/// <summary>Turns by degrees about a local axis, from the rotation the object has when the tween starts.</summary>
	public static LTDescr rotateAroundLocal(GameObject go, Vector3 axis, float degrees, float time) {
		LTDescr d = Add(go, TweenAction.ROTATE_AROUND_LOCAL, time, degrees).setFrom(Vector3.zero);
		d.axis = axis;
		return d;
	}
	/// <summary>Calls the action after the given seconds; the timer lives on tweenEmpty.</summary>
	public static LTDescr delayedCall(float delayTime, Action callback) => Add(tweenEmpty, TweenAction.DELAYED_CALL, delayTime, 0).setOnComplete(callback);

	internal static void Remove(LTDescr d) { d.done = true; tweens.Remove(d); }

	/// <summary>Cancels every tween on the object without calling onComplete.</summary>
	public static void cancel(GameObject go) => cancel(go, false);
	/// <summary>Cancels every tween on the object, calling each onComplete when asked to.</summary>
	public static void cancel(GameObject go, bool callOnComplete) {
		foreach (LTDescr d in tweens.ToArray()) {
			if (d.done || !ReferenceEquals(d.gameObject, go)) continue;
			Remove(d);
			if (callOnComplete) d.Complete();
		}
	}
	/// <summary>Cancels the tween with this id if it runs on the object.</summary>
	public static void cancel(GameObject go, int id) {
		LTDescr d = tweens.Find(t => t.id == id && ReferenceEquals(t.gameObject, go));
		if (d != null) Remove(d);
	}
	public static void cancelAll(bool callComplete) {
		foreach (LTDescr d in tweens.ToArray()) {
			if (d.done) continue;
			Remove(d);
			if (callComplete && d.gameObject != null) d.Complete();
		}
	}

	public static bool isTweening(GameObject go) => go != null && tweens.Exists(t => t.live && ReferenceEquals(t.gameObject, go));
	public static bool isTweening(int id) => tweens.Exists(t => t.live && t.id == id);
	/// <summary>The earliest started running tween of that kind on the object, or null.</summary>
	public static LTDescr GetFirstActiveTween(GameObject go, TweenAction action) =>
		go == null ? null : tweens.Find(t => t.live && t.type == action && ReferenceEquals(t.gameObject, go));

	/// <summary>The per-frame tick. Works on a snapshot, so callbacks may add or cancel tweens.</summary>
	static void Update() {
		float dt = Time.deltaTime;
		foreach (LTDescr d in tweens.ToArray()) {
			if (d.done || d.paused) continue;
			if (d.gameObject == null) { Remove(d); continue; }
			try {
				if (!d.Step(dt)) continue;
				Remove(d);
				d.Complete();
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}
	}

	/// <summary>Robert Penner's easing equations: progress t in [0, 1] to eased progress.</summary>
	internal static float Ease(LeanTweenType type, float t) {
		const float c1 = 1.70158f, pi = Mathf.PI;
		switch (type) {
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeOutQuad: return t * (2 - t);
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeOutCubic: return 1 - Pow(1 - t, 3);
			case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Pow(2 - 2 * t, 3) / 2;
			case LeanTweenType.easeOutQuart: return 1 - Pow(1 - t, 4);
			case LeanTweenType.easeInOutQuart: return t < 0.5f ? 8 * Pow(t, 4) : 1 - Pow(2 - 2 * t, 4) / 2;
			case LeanTweenType.easeInSine: return 1 - Mathf.Cos(t * pi / 2);
			case LeanTweenType.easeOutSine: return Mathf.Sin(t * pi / 2);
			case LeanTweenType.easeInOutSine: return (1 - Mathf.Cos(t * pi)) / 2;
			case LeanTweenType.easeInExpo: return t <= 0 ? 0 : Pow(2, 10 * t - 10);
			case LeanTweenType.easeOutExpo: return t >= 1 ? 1 : 1 - Pow(2, -10 * t);
			case LeanTweenType.easeInCirc: return 1 - Sqrt(1 - t * t);
			case LeanTweenType.easeOutCirc: return Sqrt(1 - (t - 1) * (t - 1));
			case LeanTweenType.easeInOutCirc: return t < 0.5f ? (1 - Sqrt(1 - 4 * t * t)) / 2 : (1 + Sqrt(1 - Pow(2 - 2 * t, 2))) / 2;
			case LeanTweenType.easeOutBounce: return Bounce(t);
			case LeanTweenType.easeInOutBounce: return t < 0.5f ? (1 - Bounce(1 - 2 * t)) / 2 : (1 + Bounce(2 * t - 1)) / 2;
			case LeanTweenType.easeOutBack: return 1 + (c1 + 1) * Pow(t - 1, 3) + c1 * Pow(t - 1, 2);
			case LeanTweenType.easeOutElastic: return t <= 0 ? 0 : t >= 1 ? 1 : Pow(2, -10 * t) * Mathf.Sin((10 * t - 0.75f) * 2 * pi / 3) + 1;
			default: return t;
		}
	}

	static float Pow(float x, float p) => (float)Math.Pow(x, p);
	static float Sqrt(float x) => (float)Math.Sqrt(Math.Max(0, x));

	static float Bounce(float t) {
		const float n = 7.5625f, d = 2.75f;
		if (t < 1 / d) return n * t * t;
		if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
		if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}
}
