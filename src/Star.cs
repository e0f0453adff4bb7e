/*
 * Fades a star sprite in as night falls, with alpha set to one minus the DayNight level, times
 * alphaOverride, clamped to 0 to 1.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Star : MonoBehaviour
{
    public DayNight dayNight;
    private SpriteRenderer spriteRenderer;

    public float alphaOverride = 1f;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (dayNight == null)
        {
            return;
        }

        Color starColor = spriteRenderer.color;
        // Example: level 0.25 with alphaOverride 2 gives 1.5, clamped to 1, so stars reach full
        // alpha before night is complete.
        starColor.a = Mathf.Clamp01((1 - dayNight.level) * alphaOverride);
        spriteRenderer.color = starColor;
    }
}
