/*
 * Forwards taps on a sprite to a named method on a target transform, passing a fixed float, and
 * shrinks the object slightly while the mouse is held on it. Awake caches the sprite renderer and
 * collider, which show and hide switch on and off together.
 */
using UnityEngine;

public class UIScreenButton : MonoBehaviour {
	public Transform target;
	public string methodName = string.Empty;
	public float parameter;

	public SpriteRenderer renderer { get; private set; }
	public Collider2D collider2D { get; private set; }

	void Awake() {
		renderer = GetComponent<SpriteRenderer>();
		collider2D = GetComponent<Collider2D>();
	}

	void Start() {
		
		GetComponent<UIEventListener>().OnTapDelegateList += onTap;
		GetComponent<UIEventListener> ().OnPressEndDelegateList += onTap;
	}

	void OnMouseDown() {
		transform.localScale = new Vector3(0.9f, 0.9f, 1);
	}

	void OnMouseUp() {
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Both tap and press-end events call this. With no target or an empty method name nothing is
	/// sent, and a target without that method raises no error.
	/// </summary>
	public void onTap(GameObject go) {
		if (target != null && !string.IsNullOrEmpty(methodName)) {
			target.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void show() {
		renderer.enabled = true;
		collider2D.enabled = true;
	}

	public void hide() {
		renderer.enabled = false;
		collider2D.enabled = false;
	}
}
