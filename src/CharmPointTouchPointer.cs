/*
 * Tracks whether the screen is being pressed. It sizes its 2D box collider to the screen's pixel
 * width and height, then sets a flag from Unity's mouse events on that collider.
 */
using UnityEngine;

public class CharmPointTouchPointer : MonoBehaviour
{
    private bool isTouching;
    /// <summary>
    /// When set, getIsTouching reports false regardless of input.
    /// </summary>
    public bool stopUseTouchPoint;

    private void Start()
    {
        BoxCollider2D bc = this.GetComponent<BoxCollider2D>();
        Vector3 rate = new Vector3(Screen.width, Screen.height, 0);
        // The size is in world units and is set to the pixel counts, so a 1920 by 1080 screen
        // gives a 1920 by 1080 box.
        bc.size = new Vector3 (rate.x, rate.y); ;

    }

    private void OnMouseDown()
    {
        isTouching = true;
    }

    private void OnMouseUp()
    {
        isTouching = false;
    }

    /// <summary>
    /// Dragging keeps the flag set between press and release.
    /// </summary>
    private void OnMouseDrag()
    {
        isTouching = true;
    }

    public bool getIsTouching()
    {
        if (stopUseTouchPoint)
        {
            return false;
        }

        return isTouching;
    }
}
