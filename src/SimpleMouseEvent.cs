/*
 * Turns Unity mouse events on this collider into taps on the sibling UIEventListener. A press is
 * recorded only when the main camera has no Raycaster component. OnMouseUpAsButton forwards OnTap
 * only while that press flag is set.
 */
using UnityEngine;

[RequireComponent (typeof (UIEventListener))]
public class SimpleMouseEvent : MonoBehaviour {

    private UIEventListener uie;
    private bool  isPressed;

    private void Start() {
        uie = GetComponent<UIEventListener>();
    }

    private void OnMouseDown() {
        // The Raycaster check makes this path stand aside whenever the main camera carries one.
        if (!isPressed && Camera.main.GetComponent<Raycaster>() == null) {
            isPressed = true;
        }
    }

    private void OnMouseUp() {
        isPressed = false;
    }

    private void OnMouseUpAsButton() {
        if (isPressed) {
            isPressed = false;
            uie.OnTap();
        }
    }
}
