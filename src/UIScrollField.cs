/*
 * Scrolls a content object inside a clipped rectangle by dragging, then lets it coast toward a
 * computed destination after release. A drag that starts inside the cutoff sets mousePressing, and
 * each Update while pressing feeds the clamped pointer delta into route and moves the content by
 * route's value. On left mouse release, route's value becomes a velocity and a destination,
 * optionally snapped by a UIScrollFieldAdder. Update then moves toward that destination and
 * decelerates once the remaining gap fits in its stopping distance. Every move is clamped by
 * checkBoundary, and the cutoff rectangle is pushed to the children whenever scale or position
 * change.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIScrollField : UIComponent {
	/// <summary>
	/// With breaker = speed·friction, the stopping distance v²/(2·breaker) equals v/(2·friction),
	/// the same offset used for newPosition. For example, speed 12 gives offset 12·0.5/1.2 = 5 and
	/// stopping distance 144/14.4/2 = 5.
	/// </summary>
	const float friction = 1.2f;
	const float minSpeed = 5f;

	public UIContent scrollContent;
	public UIScrollbar scrollbarVertical;
	public UIScrollbar scrollbarHorizontal;

	UIScrollFieldAdder scrollFieldAdder;

	#region Positions

	float _scaledWidth;
	float _scaledHeight;
	float _x;
	float _y;
	#endregion

	AverageTrack route = new AverageTrack(5);

	public float scaledWidth{
		get{
			return _scaledWidth;
		}
	}

	public float scaledHeight{
		get{
			return _scaledHeight;
		}
	}

	Vector2 lastPosition;
	bool mousePressing;
	Vector3 newPosition;
	Vector2 speed = Vector2.zero;
	Vector2 breaker = Vector2.zero;

	public override void show () {
		collider2D.enabled = true;
		speed = Vector2.zero;

		SendMessage("updateScrollFieldElements", SendMessageOptions.DontRequireReceiver);

		// Unless the field sits exactly at y 500, this makes the following updateClippingArea call
		// see a changed position and resend the cutoff to every child.
		_y = 500;
		updateClippingArea ();
		base.show ();
	}

	public override void hide () {
		collider2D.enabled = false;
		speed = Vector2.zero;
		hideScrollBar ();
		base.hide ();
	}

	#region Scrollbar
	public void hideScrollBar () {
		if (scrollbarVertical != null) {
			scrollbarVertical.hide ();
		}
		if (scrollbarHorizontal != null) {
			scrollbarHorizontal.hide ();
		}
	}
	#endregion

	void Start() {
		if (scrollContent == null) {
			Debug.LogError (gameObject.name + "Cannot found content in scroll view");
		}
		scrollFieldAdder = GetComponent<UIScrollFieldAdder> ();

		updateClippingArea ();

		(collider2D as BoxCollider2D).size = new Vector2(width, height);
		(collider2D as BoxCollider2D).offset = new Vector2(width / 2f, -height / 2f);

		GetComponent<UIEventListener> ().OnDragStartDelegateList += OnDragStart;
	}

	void Update() {
		if (isHiding()) {
			return;
		}

		SendMessage("updateScrollFieldElements", SendMessageOptions.DontRequireReceiver);
		updateClippingArea ();
		updateScrollbars ();

		if (Input.GetMouseButtonUp (0)) {
			OnMouseUpUpdate ();
		}

		//input
		if (mousePressing) {
			Vector2 v2 = getMousePosition();
			Vector2 vector = v2 - lastPosition;

			// Each frame's drag step is capped at 1.5 world units, whatever its direction.
			if (vector.magnitude > 1.5f) {
				vector = vector.normalized * 1.5f;
			}

			route.add((Vector3)vector);

			lastPosition = v2;

			Vector3 newPos = scrollContent.transform.localPosition + route.value ();
			scrollContent.transform.localPosition = checkBoundary(newPos);
		}

		// When the content is not coasting, it is still clamped every frame, so it returns into
		// range if the content or view size changes.
		if (speed == Vector2.zero) {
			scrollContent.transform.localPosition = checkBoundary(scrollContent.transform.localPosition);
			return;
		}

		Vector3 diff = newPosition - scrollContent.transform.localPosition;
		// Speed stays constant until the remaining gap is smaller than v²/(2·breaker). From there
		// it drops by breaker per second, so it reaches zero near the target.
		if (Mathf.Abs (diff.x) < speed.x * speed.x / breaker.x / 2f) {
			speed.x -= breaker.x * Time.deltaTime;
			if (speed.x < 0) {speed.x = 0;}
		}
		if (Mathf.Abs (diff.y) < speed.y * speed.y / breaker.y / 2f) {
			speed.y -= breaker.y * Time.deltaTime;
			if (speed.y < 0) {speed.y = 0;}
		}
			
		Vector3 pos = scrollContent.transform.localPosition;
		// Moves one step of speed·deltaTime toward the target, or lands exactly on the target when
		// the gap is shorter than one step, so it does not overshoot.
		if (Mathf.Abs (diff.x) > speed.x * Time.deltaTime) {
			pos.x += Mathf.Sign (diff.x) * speed.x *Time.deltaTime;
		} else {
			pos.x = newPosition.x;
		}
		
		if (Mathf.Abs (diff.y) > speed.y * Time.deltaTime) {
			pos.y += Mathf.Sign (diff.y) * speed.y *Time.deltaTime;
		} else {
			pos.y = newPosition.y;
		}
		pos = checkBoundary (pos);
			
		scrollContent.transform.localPosition = pos;
	}

	/// <summary>
	/// Keeps local x within [leftSide, 0] and y within [0, topSide], and zeroes the speed on any
	/// axis that hits an edge. With width 100, content width 300 and scale 1, leftSide is −200.
	/// </summary>
	Vector3 checkBoundary(Vector3 pos) {
		if (pos.x > 0) {
			pos.x = 0;
			speed.x = 0;
		} 
		if (pos.y < 0) {
			pos.y = 0;
			speed.y = 0;
		}

		//bottom right
		float leftSide = (width - scrollContent.width) * (_scaledWidth / width);
		if (pos.x < leftSide) {
			pos.x = leftSide;
			speed.x = 0;
		}
		float topSide = (scrollContent.height - height) * (_scaledHeight / height);
		if (pos.y > topSide) {
			pos.y = topSide;
			speed.y = 0;
		}
		return pos;
	}

	/// <summary>
	/// The vertical value is 1 at the top and falls as the content moves up. With content 300 tall
	/// and view 100 tall, a 100-unit rise gives 1 − 100/200 = 0.5. The horizontal value grows as
	/// the content moves left.
	/// </summary>
	void updateScrollbars() {
		if (scrollbarVertical != null) {
			if (scrollContent.height > height) {
				float dis = scrollContent.height - height;
				float dis2 = scrollContent.transform.position.y - transform.position.y;
				scrollbarVertical.value = 1 - dis2 / dis;
				scrollbarVertical.show();
			}
			else {
				scrollbarVertical.value = 1;
				scrollbarVertical.hide ();
			}
		}
		if (scrollbarHorizontal != null) {
			if (scrollContent.width > width) {
				float dis = scrollContent.width - width;
				float dis2 = transform.position.x - scrollContent.transform.position.x;
				scrollbarHorizontal.value = dis2 / dis;
				scrollbarHorizontal.show();
			} else {
				scrollbarHorizontal.value = 0;
				scrollbarHorizontal.hide ();
			}
		}
	}

	/// <summary>
	/// A drag is accepted only inside the cutoff area. It stops any coasting and clears the
	/// averaged route so earlier motion does not carry over.
	/// </summary>
	public void OnDragStart(GameObject go, Vector2 delta) {
		if (checkInsideCutoff (Input.mousePosition)) {
			speed = Vector2.zero;
			lastPosition = getMousePosition();
			route.clear();
			mousePressing = true;
		}
	}

	public void OnMouseUpUpdate() {
		if (mousePressing) {
			// Divides the per-frame delta by deltaTime to get units per second. This local
			// variable hides the field until it is assigned back below.
			Vector3 speed = route.value () / Time.deltaTime * 1;
			speed = adjustSpeedToSnap(speed);
			newPosition = scrollContent.transform.localPosition + speed * friction * (1 / friction) * (1 / friction) * 0.5f;
			// The destination is fixed before the speeds are made positive. Update takes the
			// direction from newPosition minus the position, not from the sign of speed.
			speed.x = Mathf.Abs (speed.x);
			speed.y = Mathf.Abs (speed.y);
			this.speed = speed;
			breaker = this.speed * friction;
			mousePressing = false;
		}
	}

	Vector2 getMousePosition() {
		Vector2 mouseWorldPos = (Vector2)CameraControl.convertMousePositionToWorld (Input.mousePosition);
		return mouseWorldPos - (Vector2)transform.position;
	}

	/// <summary>
	/// newSpeed actually holds the predicted resting position. When snapTo returns a number for an
	/// axis, the speed is set to diff·2·friction, which makes the later newPosition offset,
	/// speed·0.5/friction, equal diff exactly. A NaN axis keeps the original speed.
	/// </summary>
	Vector2 adjustSpeedToSnap(Vector2 speed) {
		Vector2 newSpeed;
		newSpeed = new Vector2();
		newSpeed.x = scrollContent.transform.localPosition.x + speed.x * friction * (1 / friction) * (1 / friction) * 0.5f;
		newSpeed.y = scrollContent.transform.localPosition.y + speed.y * friction * (1 / friction) * (1 / friction) * 0.5f;
		if (scrollFieldAdder != null) {
			Vector2 result = scrollFieldAdder.snapTo(newSpeed);
			if (!float.IsNaN (result.x)) {
				float diff = result.x - scrollContent.transform.localPosition.x;
				speed.x = diff * 2 / (1 / friction);
			} 
			if (!float.IsNaN (result.y)) {
				float diff = result.y - scrollContent.transform.localPosition.y;
				speed.y = diff * 2 / (1 / friction);
			}
		}
		return speed;
	}

	/// <summary>
	/// The cutoff is (left, bottom, right, top) in world units, with the transform as the top-left
	/// corner. It is rebuilt and sent to the children only when the scaled size or world position
	/// changed.
	/// </summary>
	private void updateClippingArea() {
		Vector3 scale = getWorldScale ();
		float newSezeWidth = width * scale.x;
		float newSizeHeight = height * scale.y;
		if (newSezeWidth != _scaledWidth || newSizeHeight != _scaledHeight || transform.position.x != _x || transform.position.y != _y) {
			cutoffArea = new Vector4(transform.position.x, transform.position.y - newSizeHeight, transform.position.x + newSezeWidth, transform.position.y);

			foreach (UIComponent c in children) {
				c.setCutoff (true, cutoffArea);
			}

			_scaledWidth = newSezeWidth;
			_scaledHeight = newSizeHeight;
			_x = transform.position.x;
			_y = transform.position.y;
		}
	}

	/// <summary>
	/// Multiplies the local scales of this transform and every parent up to the root.
	/// </summary>
	private Vector3 getWorldScale() {
		Vector3 scale = transform.localScale;
		Transform parent = transform.parent;
		while (parent != null) {
			scale = Vector3.Scale (scale, parent.localScale);
			parent = parent.parent;
		}
		return scale;
	}

	/// <summary>
	/// Passes the list to any component on this object that has a matching initializingAdder
	/// method.
	/// </summary>
	public void initializingAdder(List<int> _list) {
		SendMessage ("initializingAdder", _list, SendMessageOptions.DontRequireReceiver);
	}
}
