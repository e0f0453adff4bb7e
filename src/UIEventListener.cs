using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Touch events of one collider. The Raycaster on the main camera finds the colliders under the
/// finger and sends each event to the nearest listener that has handlers for it, so a listener
/// with no handlers for an event lets it through to the one behind, and the block handlers below
/// stop it. Handlers run in list order and get this GameObject.
/// </summary>
public class UIEventListener : MonoBehaviour {

	/// <summary>
	/// The finger went down on the collider.
	/// </summary>
	public DelegateList<VoidDelegate> OnTouchStartDelegateList = new DelegateList<VoidDelegate>();
	/// <summary>
	/// The finger has stayed down without dragging for the Raycaster's press time, given in seconds.
	/// </summary>
	public DelegateList<FloatDelegate> OnPressStartDelegateList = new DelegateList<FloatDelegate>();
	/// <summary>
	/// The finger moved past the drag threshold; the delta is the move so far, in world units.
	/// </summary>
	public DelegateList<VectorDelegate> OnDragStartDelegateList = new DelegateList<VectorDelegate>();
	/// <summary>
	/// The finger was lifted before a press or a drag started.
	/// </summary>
	public DelegateList<VoidDelegate> OnTapDelegateList = new DelegateList<VoidDelegate>();
	/// <summary>
	/// The finger was lifted after a press started.
	/// </summary>
	public DelegateList<VoidDelegate> OnPressEndDelegateList = new DelegateList<VoidDelegate>();
	/// <summary>
	/// The finger pressed hard, with the pressure given.
	/// </summary>
	public DelegateList<DeepPressDelegate> OnDeepPressDelegateList = new DelegateList<DeepPressDelegate>();

	#region Events
	/// <summary>
	/// A UIButton on the same object that is disabled takes the event and fires nothing.
	/// </summary>
	bool isInteractable() {
		UIButton button = GetComponent<UIButton>();
		return button == null || button.enabled;
	}

	// Handlers may add or remove handlers while they run, so each event walks a copy of its list.
	public void OnTouchStart() {
		if (!isInteractable()) return;
		foreach (VoidDelegate d in new List<VoidDelegate>(OnTouchStartDelegateList)) {
			if (d != null) d(gameObject);
		}
	}

	public void OnPressStart(float delta) {
		if (!isInteractable()) return;
		foreach (FloatDelegate d in new List<FloatDelegate>(OnPressStartDelegateList)) {
			if (d != null) d(gameObject, delta);
		}
	}

	public void OnDragStart(Vector2 delta) {
		if (!isInteractable()) return;
		foreach (VectorDelegate d in new List<VectorDelegate>(OnDragStartDelegateList)) {
			if (d != null) d(gameObject, delta);
		}
	}

	public void OnTap() {
		if (!isInteractable()) return;
		foreach (VoidDelegate d in new List<VoidDelegate>(OnTapDelegateList)) {
			if (d != null) d(gameObject);
		}
	}

	public void OnPressEnd() {
		if (!isInteractable()) return;
		foreach (VoidDelegate d in new List<VoidDelegate>(OnPressEndDelegateList)) {
			if (d != null) d(gameObject);
		}
	}

	public void OnDeepPress(float pressure) {
		if (!isInteractable()) return;
		foreach (DeepPressDelegate d in new List<DeepPressDelegate>(OnDeepPressDelegateList)) {
			if (d != null) d(gameObject, pressure);
		}
	}
	#endregion

	#region Blockers
	// Handlers that do nothing: added to a listener, they make it take the event so nothing behind
	// it gets it.
	public static void blockTouchStartEvent(GameObject go) {}
	public static void blockPressStartEvent(GameObject go, float delta) {}
	public static void blockDragEvent(GameObject go, Vector2 delta) {}
	public static void blockTapEvent(GameObject go) {}
	public static void blockPressEndEvent(GameObject go) {}
	public static void blockDeepPressEvent(GameObject go, float pressure) {}
	#endregion

	/// <summary>
	/// Sizes the box to the main camera's view and centres it on the camera, in the box's own
	/// scale, so it catches every touch on the screen.
	/// </summary>
	public static void setToFullScreen(BoxCollider2D box) {
		Camera cam = Camera.main;
		if (box == null || cam == null) {
			return;
		}

		float h = cam.orthographicSize * 2f;
		float w = h * cam.aspect;
		Vector3 scale = box.transform.lossyScale;
		float sx = (scale.x == 0) ? 1f : Mathf.Abs(scale.x);
		float sy = (scale.y == 0) ? 1f : Mathf.Abs(scale.y);
		box.size = new Vector2(w / sx, h / sy);

		Vector3 center = box.transform.InverseTransformPoint(cam.transform.position);
		box.offset = new Vector2(center.x, center.y);
	}
}
