// Stand-in for the TouchKit gesture library (prime31's TouchKit for Unity): the TouchKit singleton
// and the tap, pan and pinch recognizers the game's scripts use. TouchKit reads UnityEngine.Input
// once a frame (the touches, or the left mouse button when there are none) and feeds every
// recognizer. Distances are screen pixels, as Input reports them. The game defines the library's
// TKGestureRecognizerState and TKSwipeDirection enums itself, so recognizers keep their state in
// private fields instead.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>One pointer as TouchKit saw it this frame.</summary>
internal struct TouchKitPointer {
	public int id;
	public Vector2 position;
	public bool began, ended;
}

/// <summary>The singleton behaviour on a "TouchKit" object that survives scene loads, made by the first addGestureRecognizer.</summary>
public class TouchKit : MonoBehaviour {
	static TouchKit instance;
	readonly List<TKAbstractGestureRecognizer> recognizers = new List<TKAbstractGestureRecognizer>();
	// A pointer not seen last frame counts as going down, even when the press and the release both
	// fell between two frames.
	HashSet<int> seen = new HashSet<int>();

	public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer) {
		if (instance == null) {
			var go = new GameObject("TouchKit");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<TouchKit>();
		}
		if (!instance.recognizers.Contains(recognizer)) instance.recognizers.Add(recognizer);
	}

	public static void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer) {
		if (instance == null || !instance.recognizers.Remove(recognizer)) return;
		recognizer.Reset();
	}

	public static void removeAllGestureRecognizers() {
		if (instance == null) return;
		foreach (TKAbstractGestureRecognizer r in instance.recognizers) r.Reset();
		instance.recognizers.Clear();
	}

	void Update() {
		TouchKitPointer[] pointers = ReadPointers();
		// A handler may add or remove recognizers; removed ones are not fed for the rest of the frame.
		foreach (TKAbstractGestureRecognizer r in recognizers.ToArray()) {
			if (recognizers.Contains(r)) r.Frame(pointers);
		}
	}

	TouchKitPointer[] ReadPointers() {
		TouchKitPointer[] pointers;
		if (Input.touchCount > 0) {
			pointers = Enumerable.Range(0, Input.touchCount).Select(Input.GetTouch).Select(t => new TouchKitPointer {
				id = t.fingerId, position = t.position, began = t.phase == TouchPhase.Began,
				ended = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled
			}).ToArray();
		} else if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
			pointers = new[] { new TouchKitPointer { id = 0, position = Input.mousePosition,
				began = Input.GetMouseButtonDown(0), ended = !Input.GetMouseButton(0) } };
		} else pointers = new TouchKitPointer[0];
		for (int i = 0; i < pointers.Length; i++) pointers[i].began |= !seen.Contains(pointers[i].id);
		seen = new HashSet<int>(pointers.Where(p => !p.ended).Select(p => p.id));
		return pointers;
	}
}

public abstract class TKAbstractGestureRecognizer {
	/// <summary>Where the gesture's pointers are (their average), or were when it last saw them.</summary>
	internal Vector2 location;

	public Vector2 touchLocation() => location;

	internal abstract void Frame(TouchKitPointer[] pointers);
	/// <summary>Forgets a gesture in progress, without events.</summary>
	internal abstract void Reset();

	internal static Vector2 Average(IEnumerable<TouchKitPointer> pointers) {
		Vector2 sum = Vector2.zero; int n = 0;
		foreach (TouchKitPointer p in pointers) { sum += p.position; n++; }
		return n == 0 ? sum : sum / n;
	}
}

/// <summary>
/// A press and release of numberOfTouchesRequired pointers, each staying within maxDistance pixels
/// of where it went down, released within maxDuration seconds (game time) of the press.
/// </summary>
public class TKTapRecognizer : TKAbstractGestureRecognizer {
	const float maxDistance = 20f, maxDuration = 0.5f;
	public int numberOfTouchesRequired = 1;
	public event Action<TKTapRecognizer> gestureRecognizedEvent;

	readonly Dictionary<int, Vector2> starts = new Dictionary<int, Vector2>();
	bool tracking, failed;
	float startTime;

	internal override void Reset() { tracking = false; starts.Clear(); }

	internal override void Frame(TouchKitPointer[] pointers) {
		if (pointers.Length == 0) { Reset(); return; }
		if (!tracking) {
			if (!pointers.Any(p => p.began)) return;
			tracking = true; failed = false; startTime = Time.time; starts.Clear();
		}
		foreach (TouchKitPointer p in pointers) {
			if (!starts.ContainsKey(p.id)) starts[p.id] = p.position;
			if ((p.position - starts[p.id]).magnitude > maxDistance) failed = true;
		}
		location = Average(pointers);
		if (pointers.All(p => p.ended)) {
			bool ok = !failed && starts.Count == numberOfTouchesRequired && Time.time - startTime <= maxDuration;
			Reset();
			if (ok) gestureRecognizedEvent?.Invoke(this);
		}
	}
}

/// <summary>
/// A drag of at least minimumNumberOfTouches pointers. It starts once their average has moved more
/// than the minimum distance (pixels) from where it went down, then fires gestureRecognizedEvent on
/// each frame it moves, with deltaTranslation the movement since the previous frame; when fewer
/// pointers remain it fires gestureCompleteEvent, deltaTranslation still holding the last move.
/// </summary>
public class TKPanRecognizer : TKAbstractGestureRecognizer {
	public int minimumNumberOfTouches = 1;
	public Vector2 deltaTranslation;
	public event Action<TKPanRecognizer> gestureRecognizedEvent;
	public event Action<TKPanRecognizer> gestureCompleteEvent;

	readonly float minPanDistance;
	bool tracking, started;
	int count;
	Vector2 startPos, lastPos;

	public TKPanRecognizer(float minPanDistance) { this.minPanDistance = minPanDistance; }

	internal override void Reset() { tracking = started = false; }

	internal override void Frame(TouchKitPointer[] pointers) {
		int down = pointers.Count(p => !p.ended);
		if (!tracking) {
			if (down == 0 || down < minimumNumberOfTouches) return;
			tracking = true; started = false; count = pointers.Length;
			startPos = lastPos = location = Average(pointers);
			deltaTranslation = Vector2.zero;
		}
		Vector2 pos = pointers.Length > 0 ? Average(pointers) : lastPos;
		if (pointers.Length != count) {
			// A finger joined or left: the average jumps, which is not movement.
			startPos += pos - lastPos;
			count = pointers.Length;
		} else if (pos != lastPos) {
			if (!started && (pos - startPos).magnitude > minPanDistance) started = true;
			if (started) {
				deltaTranslation = pos - lastPos;
				location = pos;
				gestureRecognizedEvent?.Invoke(this);
			}
		}
		lastPos = pos;
		if (down == 0 || down < minimumNumberOfTouches) {
			bool wasStarted = started;
			Reset();
			if (wasStarted) gestureCompleteEvent?.Invoke(this);
		}
	}
}

/// <summary>
/// Two pointers moving apart or together: deltaScale is the change of their distance since the last
/// frame, relative to it (0.1 = 10% further apart). The mouse scroll wheel drives it too, deltaScale
/// then being the "Mouse ScrollWheel" axis.
/// </summary>
public class TKPinchRecognizer : TKAbstractGestureRecognizer {
	public float deltaScale;
	public event Action<TKPinchRecognizer> gestureRecognizedEvent;

	bool tracking;
	float lastDistance;

	internal override void Reset() { tracking = false; }

	internal override void Frame(TouchKitPointer[] pointers) {
		float scroll = Input.GetAxis("Mouse ScrollWheel");
		if (scroll != 0) {
			deltaScale = scroll;
			location = Input.mousePosition;
			gestureRecognizedEvent?.Invoke(this);
		}
		TouchKitPointer[] down = pointers.Where(p => !p.ended).OrderBy(p => p.id).Take(2).ToArray();
		if (down.Length < 2) { Reset(); return; }
		float distance = Vector2.Distance(down[0].position, down[1].position);
		location = Average(down);
		if (tracking && distance != lastDistance && lastDistance > 0) {
			deltaScale = (distance - lastDistance) / lastDistance;
			lastDistance = distance;
			gestureRecognizedEvent?.Invoke(this);
		}
		tracking = true;
		lastDistance = distance;
	}
}
