/*
 * Shows a blinking next-button sprite during cutscene dialogue. When a CutscenePlayer is passed
 * in, a tap or press-end on this object turns on that player's bubbleClicked trigger. The player
 * polls that trigger to move to the next screenplay element. The button starts hidden and only
 * blinks between show and hide.
 */
using UnityEngine;

public class CutsceneNextButton : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;
    private BoxCollider2D boxCollider2D;
    /// <summary>
    /// Seconds per blink phase: with 0.5 the sprite is on for about 0.5 s, then off for about 0.5
    /// s.
    /// </summary>
    public float blinkDelay;
    private float timer;
    private bool isHide = true;
    private bool blink = true;

    /// <summary>
    /// Without a player argument, only the components are cached and the button is hidden, so taps
    /// do nothing.
    /// </summary>
    public void initialize(CutscenePlayer cutscenePlayer = null)
    {
        this.spriteRenderer = this.GetComponent<SpriteRenderer>();
        this.boxCollider2D = this.GetComponent<BoxCollider2D>();

        if(cutscenePlayer != null)
        {
            UIEventListener listener = this.GetComponent<UIEventListener>();
            listener.OnTapDelegateList += cutscenePlayer.bubbleClicked.turnOn;
            listener.OnPressEndDelegateList += cutscenePlayer.bubbleClicked.turnOn;
        }

        this.hide();
    }

    /// <summary>
    /// While hidden, Update leaves the renderer alone, so hide's disabled state holds.
    /// </summary>
    private void Update()
    {
        if (!this.isHide)
        {
            this.timer += Time.deltaTime;
            if (this.timer > this.blinkDelay)
            {
                this.blink = !this.blink;
                this.timer = 0f;
            }

            this.spriteRenderer.enabled = this.blink;
        }
    }

    /// <summary>
    /// Resets blink and timer so every showing starts visible for a full phase, and enables the
    /// collider so taps reach the listener.
    /// </summary>
    public void show()
    {
        this.isHide = false;
        this.blink = true;
        this.timer = 0;

        this.spriteRenderer.enabled = true;
        this.boxCollider2D.enabled = true;
    }

    /// <summary>
    /// Disabling the collider as well as the sprite stops taps from firing bubbleClicked while the
    /// button is hidden.
    /// </summary>
    public void hide()
    {
        this.isHide = true;

        this.spriteRenderer.enabled = false;
        this.boxCollider2D.enabled = false;
    }
}
