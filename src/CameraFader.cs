/*
 * Provides a full-screen overlay that fades to a color and blocks input while visible. initialize
 * finds the sprite, sizes the collider to the screen, makes every input event on it blocked, and
 * starts the overlay fully transparent and disabled. fadeTo turns the sprite and collider on,
 * moves the color linearly toward the target, and snaps to the target at the end. If the final
 * alpha is zero or less it turns both off again, so input passes through once faded out.
 * initialize must run before fadeTo.
 */
using UnityEngine;
using System.Collections;

public class CameraFader : MonoBehaviour
{
    public const float defaultTransitTime = .8f;

    private SpriteRenderer sprite;
    private Collider2D boxCollider2D;

    public void initialize()
    {
        sprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        boxCollider2D = GetComponent<Collider2D>();

        UIEventListener.setToFullScreen(GetComponent<BoxCollider2D>());
        var inputBlocker = GetComponent<UIEventListener>();
        inputBlocker.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
        inputBlocker.OnPressStartDelegateList += UIEventListener.blockPressStartEvent;
        inputBlocker.OnDragStartDelegateList += UIEventListener.blockDragEvent;
        inputBlocker.OnTapDelegateList += UIEventListener.blockTapEvent;
        inputBlocker.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
        inputBlocker.OnDeepPressDelegateList += UIEventListener.blockDeepPressEvent;

        sprite.color = new Color(0, 0, 0, 0);
        sprite.enabled = false;
        boxCollider2D.enabled = false;
    }

    public IEnumerator fadeTo(Color targetColor, float transitTime=defaultTransitTime)
    {
        if (!sprite.enabled)
        {
            sprite.enabled = true;
            boxCollider2D.enabled = true;
        }

        // This is a per-second rate. For example, fading alpha from 0 to 1 over 0.8 seconds gives
        // 1.25 per second, and each frame adds that times deltaTime. With a transitTime of 0 the
        // loop is skipped and the color is set directly below.
        Color step = (targetColor - sprite.color) / transitTime;
        float timer = 0;
        while(timer < transitTime)
        {
            sprite.color += step * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }

        // Summing deltaTime steps rarely lands exactly on the target, so the color is forced to
        // the exact value.
        sprite.color = targetColor;

        if (sprite.color.a <= 0)
        {
            sprite.enabled = false;
            boxCollider2D.enabled = false;
        }
    }
}
