/*
 * Two-state switch whose knob slides across its background. timer runs from 0 (off, left end) to
 * maxTimer (on, right end) and sets the knob's x. A tap or press-end inside the cutoff flips the
 * state and nudges timer 0.01 off its end, so Update starts the animation.
 */
using UnityEngine;

public class UISwitch : UIComponent {
	public UIIcon button;
	public UIIcon background;

	float backgroundWidth;

	bool on = false;
	public float maxTimer;
	float timer;

	protected override void Awake() {
		base.Awake ();
		float bWidth = (button.renderer as SpriteRenderer).bounds.size.x;
		// The knob's travel is the background width minus the knob width, so the knob never leaves
		// the background.
		backgroundWidth = (background.renderer as SpriteRenderer).bounds.size.x - bWidth;
		timer = 0.5f;

		UIEventListener eListener = GetComponent<UIEventListener>();
		eListener.OnTapDelegateList += onMouseUp;
		eListener.OnPressEndDelegateList += onMouseUp;
	}

	void Update() {
		// Animates only while timer is strictly between 0 and 1, so it stops once timer rests at
		// an end.
		if (timer > 0 && timer < 1) {
			moveButton ();
		}
	}

	void moveButton() {
		if (on) {
			timer += Time.deltaTime;
			if (timer > maxTimer) {
				timer = maxTimer;
			}
		}
		else {
			timer -= Time.deltaTime;
			if (timer < 0) {
				timer = 0;
			}
		}
		Vector3 buttonPos = button.transform.position;
		// With the background centered at 0, travel 4 and timer half of maxTimer, x = −2 + 0.5·4 =
		// 0.
		buttonPos.x = background.transform.position.x - backgroundWidth / 2 + timer / maxTimer * backgroundWidth;
		button.transform.position = buttonPos;
	}

	public void setValue(bool value) {
		on = value;
		if (on) {
			timer = maxTimer;
		} else {
			timer = 0;
		}
		moveButton ();
	}

	public bool getValue() {
		return on;
	}

	public void onMouseUp(GameObject go) {
		if (checkInsideCutoff (Input.mousePosition)) {
			if (on) {
				timer -= 0.01f;
			} else {
				timer += 0.01f;
			}
			on = !on;
		}
	}
}
