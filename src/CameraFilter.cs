/*
 * Provides a full-screen overlay that blocks all input and, while its sprite is shown, follows the
 * camera's x and y at a fixed z. initialize wires every input event on the collider to be blocked
 * and then hides the overlay. show turns the sprite and collider on at a chosen z, and hide turns
 * both off. Update does nothing until initialize has replaced the starting z marker.
 */
using UnityEngine;

public class CameraFilter : MonoBehaviour {

    public const float defaultZ = -8.5f;

    private SpriteRenderer sprite;
    private Collider2D boxCollider2D;
    /// <summary>
    /// float.MinValue marks that initialize has not run yet, and Update checks for it before
    /// touching the sprite.
    /// </summary>
    private float z = float.MinValue;

    public void initialize()
    {
        sprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        boxCollider2D = GetComponent<Collider2D>();
        trackCamera();

        UIEventListener.setToFullScreen(boxCollider2D as BoxCollider2D);
        var inputBlocker = GetComponent<UIEventListener>();
        inputBlocker.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
        inputBlocker.OnPressStartDelegateList += UIEventListener.blockPressStartEvent;
        inputBlocker.OnDragStartDelegateList += UIEventListener.blockDragEvent;
        inputBlocker.OnTapDelegateList += UIEventListener.blockTapEvent;
        inputBlocker.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
        inputBlocker.OnDeepPressDelegateList += UIEventListener.blockDeepPressEvent;

        z = 0;
        hide();
    }

    void Update()
    {
        if (z == float.MinValue)
            return;

        if (sprite.enabled)
            trackCamera();
    }

    void trackCamera()
    {
        Vector3 pos = Camera.main.transform.position;
        // Unlike the dialogs, this sets an absolute z rather than an offset from the camera.
        pos.z = z;
        transform.position = pos;
    }
    
    /// <summary>
    /// The default equals defaultZ.
    /// </summary>
    public void show(float zOverride=-8.5f)
    {
        sprite.enabled = true;
        boxCollider2D.enabled = true;
        z = zOverride;
        trackCamera();
    }

    public void hide()
    {
        sprite.enabled = false;
        boxCollider2D.enabled = false;
    }
}
