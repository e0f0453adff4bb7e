using UnityEngine;

/// <summary>
/// A button sprite: shows normal, pressed while the finger is down on it, and disabled while the
/// component is disabled. A disabled button's UIEventListener fires nothing.
/// </summary>
public class UIButton : UIComponent {
	public Sprite normal;
	public Sprite pressed;
	public Sprite disabled;

	bool isPressing;

	SpriteRenderer buttonRenderer {
		get { return renderer as SpriteRenderer; }
	}

	protected virtual void OnEnable() {
		isPressing = false;
		setSprite(normal);
	}

	protected virtual void OnDisable() {
		isPressing = false;
		setSprite(disabled);
	}

	/// <summary>
	/// The sprite changes only when the press state changes, so a sprite set by the owner stays
	/// until the next press.
	/// </summary>
	void Update() {
		bool down = Input.GetMouseButton(0) && isUnderFinger();
		if (down != isPressing) {
			isPressing = down;
			setSprite(down ? pressed : normal);
		}
	}

	bool isUnderFinger() {
		if (collider2D == null || !collider2D.enabled || Camera.main == null) {
			return false;
		}
		Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		return collider2D.OverlapPoint(point) && checkInsideCutoff(Input.mousePosition);
	}

	/// <summary>
	/// Enables the button and colours its label.
	/// </summary>
	public static void enableLabeledButton(UIButton button, UILabel label, Color labelColor) {
		button.enabled = true;
		if (label != null) {
			label.color = labelColor;
		}
	}

	/// <summary>
	/// Disables the button and colours its label, e.g. grey for unavailable or green for the
	/// chosen tab.
	/// </summary>
	public static void disableLabeledButton(UIButton button, UILabel label, Color labelColor) {
		button.enabled = false;
		if (label != null) {
			label.color = labelColor;
		}
	}

	void setSprite(Sprite sprite) {
		if (buttonRenderer != null && sprite != null) {
			buttonRenderer.sprite = sprite;
		}
	}
}
