using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's touch input, on the main camera. When the finger goes down it lists the listeners
/// whose colliders are under it, nearest to the camera first, and through the touch it sends each
/// event to the first of them with handlers for it:
/// - OnTouchStart when the finger goes down;
/// - OnDragStart once the finger has moved dragThres (world units) from where it went down;
/// - OnPressStart once it has stayed down pressThres seconds without a drag;
/// - on release, OnPressEnd if a press started, else OnTap if no drag started.
/// Each event is also reported to the CameraControl, and a drag that no listener takes pans it.
/// </summary>
public class Raycaster : MonoBehaviour {

	/// <summary>
	/// Distance in world units the finger must move before a drag starts.
	/// </summary>
	public float dragThres = 0.16f;
	/// <summary>
	/// Most a drag may move in one report, in world units; longer jumps are cut to this length.
	/// </summary>
	public float dragLimit = 3.2f;
	/// <summary>
	/// Seconds the finger must stay down without dragging before a press starts.
	/// </summary>
	public float pressThres = 0.5f;

	Camera cam;
	List<UIEventListener> hits = new List<UIEventListener>();
	bool touching;
	bool dragStarted;
	bool pressStarted;
	bool cameraDragging;
	float pressTimer;
	// Screen points where the finger went down and where it was last frame.
	Vector3 downScreen;
	Vector3 lastScreen;

	void Awake() {
		cam = GetComponent<Camera>();
	}

	void Update() {
		Camera c = (cam != null) ? cam : Camera.main;
		if (c == null) {
			return;
		}

		if (Input.GetMouseButtonDown(0)) {
			touchDown(c);
		}
		else if (touching && Input.GetMouseButton(0)) {
			touchHold(c);
		}
		else if (touching) {
			touchUp();
		}
	}

	/// <summary>
	/// The world move between two screen points, both read with the camera where it is now, so a
	/// moving camera does not count as the finger's move.
	/// </summary>
	static Vector2 worldDelta(Camera c, Vector3 fromScreen, Vector3 toScreen) {
		return c.ScreenToWorldPoint(toScreen) - c.ScreenToWorldPoint(fromScreen);
	}

	void touchDown(Camera c) {
		touching = true;
		dragStarted = false;
		pressStarted = false;
		cameraDragging = false;
		pressTimer = 0;
		downScreen = Input.mousePosition;
		lastScreen = downScreen;
		Vector2 downPosition = c.ScreenToWorldPoint(downScreen);

		// Nearest to the camera first; equal depths keep the order they were found in.
		hits.Clear();
		List<float> depths = new List<float>();
		foreach (Collider2D collider in Physics2D.OverlapPointAll(downPosition)) {
			if (collider == null || !collider.enabled) continue;
			UIEventListener listener = collider.GetComponent<UIEventListener>();
			if (listener == null || hits.Contains(listener)) continue;

			float depth = Vector3.Dot(collider.transform.position - c.transform.position, c.transform.forward);
			int index = 0;
			while (index < depths.Count && depths[index] <= depth) index++;
			hits.Insert(index, listener);
			depths.Insert(index, depth);
		}

		send("OnTouchStart", 0f, Vector2.zero);
	}

	void touchHold(Camera c) {
		Vector3 nowScreen = Input.mousePosition;
		Vector2 moved = worldDelta(c, downScreen, nowScreen);
		pressTimer += Time.deltaTime;

		if (!dragStarted && moved.magnitude > dragThres) {
			dragStarted = true;
			UIEventListener taker = send("OnDragStart", 0f, limit(moved));
			// Nobody took the drag, so it moves the camera.
			cameraDragging = (taker == null);
		}
		else if (!dragStarted && !pressStarted && pressTimer >= pressThres) {
			pressStarted = true;
			send("OnPressStart", pressTimer, Vector2.zero);
		}

		if (cameraDragging) {
			CameraControl camCtrl = CameraControl.getRuntime();
			if (camCtrl != null) {
				camCtrl.drag(limit(worldDelta(c, lastScreen, nowScreen)));
			}
		}
		lastScreen = nowScreen;
	}

	void touchUp() {
		touching = false;

		if (pressStarted) {
			send("OnPressEnd", 0f, Vector2.zero);
		}
		else if (!dragStarted) {
			send("OnTap", 0f, Vector2.zero);
		}
		else if (cameraDragging) {
			// Ends the camera's drag.
			report(null, "OnPressEnd");
		}

		cameraDragging = false;
		hits.Clear();
	}

	Vector2 limit(Vector2 delta) {
		Vector2 d = delta;
		if (d.magnitude > dragLimit) {
			d = d.normalized * dragLimit;
		}
		return d;
	}

	/// <summary>
	/// Sends the event to the first listener still active with handlers for it and returns that
	/// listener, or null when none has any.
	/// </summary>
	UIEventListener send(string eventName, float value, Vector2 delta) {
		UIEventListener taker = null;
		for (int i = 0; i < hits.Count; ++i) {
			UIEventListener listener = hits[i];
			if (listener == null || !listener.isActiveAndEnabled) continue;
			if (!hasHandlers(listener, eventName)) continue;
			taker = listener;
			break;
		}

		report(taker != null ? taker.transform : null, eventName);

		if (taker != null) {
			switch (eventName) {
			case "OnTouchStart": taker.OnTouchStart(); break;
			case "OnPressStart": taker.OnPressStart(value); break;
			case "OnDragStart":  taker.OnDragStart(delta); break;
			case "OnTap":        taker.OnTap(); break;
			case "OnPressEnd":   taker.OnPressEnd(); break;
			}
		}
		return taker;
	}

	static bool hasHandlers(UIEventListener listener, string eventName) {
		switch (eventName) {
		case "OnTouchStart": return listener.OnTouchStartDelegateList.Count > 0;
		case "OnPressStart": return listener.OnPressStartDelegateList.Count > 0;
		case "OnDragStart":  return listener.OnDragStartDelegateList.Count > 0;
		case "OnTap":        return listener.OnTapDelegateList.Count > 0;
		case "OnPressEnd":   return listener.OnPressEndDelegateList.Count > 0;
		}
		return false;
	}

	static void report(Transform dest, string eventName) {
		CameraControl camCtrl = CameraControl.getRuntime();
		if (camCtrl != null) {
			camCtrl.onTouchEvent(dest, eventName);
		}
	}
}
