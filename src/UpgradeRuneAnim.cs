/*
 * Plays the feedback for a rune upgrade attempt. start picks a success or failure coroutine, and
 * each one fades the two frames in, plays a Spine growth animation on both flows, then copies
 * flowA's first slot color onto both frames for a fixed time. On success a separate glow coroutine
 * spins and fades the glow sprite. reset returns every renderer to invisible and runs at the start
 * and end of each attempt and in stop. Coroutines are started by string name because Unity's
 * StopCoroutine(string) only stops coroutines that were started with that same string.
 */
using System.Collections;
using UnityEngine;

public class UpgradeRuneAnim : MonoBehaviour
{
    public SpriteRenderer frameA;
    public SpriteRenderer frameB;
    public SkeletonAnimation flowA;
    public SkeletonAnimation flowB;
    public SpriteRenderer glow;

    /// <summary>
    /// Each branch starts exactly one coroutine. Only the success path later adds glowAnim.
    /// </summary>
    public void start(bool isSuccess)
    {
        if (isSuccess)
        {
            StartCoroutine("updateTrue");
        }
        else
        {
            StartCoroutine("updateFalse");
        }
    }

    private IEnumerator updateTrue()
    {
        SFXspeaker.play(gameObject, "runes_composite", 1f);
        this.reset();
        // Alpha rises by 2 per second, so the fade-in takes about 0.5 s (about 30 frames at 60
        // fps). The clamp makes the last frame exactly 1.
        float alpha = 0f;
        while (alpha < 1f)
        {
            alpha += Time.deltaTime * 2f;
            if (alpha > 1) alpha = 1f;
            frameA.color = new Color(0.22f, 0.84f, 0f, alpha);
            frameB.color = new Color(0.22f, 0.84f, 0f, alpha);
            yield return null;
        }
        flowA.state.SetAnimation(0, "green_growth", false);
        flowB.state.SetAnimation(0, "green_growth", false);
        yield return null;
        // The skeletons have stayed at alpha 0 since reset. They become visible only one frame
        // after the animation is set.
        flowA.skeleton.a = 1f;
        flowB.skeleton.a = 1f;

        yield return new WaitForSeconds(1.1f);
        // glowAnim waits 0.1 s more, so the glow begins 1.2 s after the growth animation starts.
        StartCoroutine("glowAnim");
        float t = 2.333f;
        // The frame tint follows the Spine animation's color keys on flowA's first slot. Both
        // frames, including frameB, track flowA.
        Spine.Slot slot = flowA.skeleton.slots.Items[0];
        while (t > 0f)
        {
            frameA.color = new Color(slot.r, slot.g, slot.b, slot.a);
            frameB.color = new Color(slot.r, slot.g, slot.b, slot.a);
            t -= Time.deltaTime;
            yield return null;
        }
        // glowAnim lasts 0.1 + 0.4 + 0.5 + 0.5 = 1.5 s from its start at 1.1 s, so it has ended
        // well before this loop's 2.333 s run out and reset hides everything.
        this.reset();
    }

    private IEnumerator updateFalse()
    {
        SFXspeaker.play(gameObject, "runes_composite", 1f);
        this.reset();
        float alpha = 0f;
        while (alpha < 1)
        {
            alpha += Time.deltaTime * 2f;
            if (alpha > 1f) alpha = 1f;
            frameA.color = new Color(0.22f, 0.84f, 0f, alpha);
            frameB.color = new Color(0.22f, 0.84f, 0f, alpha);
            yield return null;
        }
        flowA.state.SetAnimation(0, "green_growth_fail", false);
        flowB.state.SetAnimation(0, "green_growth_fail", false);
        yield return null;
        flowA.skeleton.a = 1f;
        flowB.skeleton.a = 1f;
        // The failure path mirrors the slot color for 2.8 s, pauses 0.1 s, then resets. It has no
        // glow.
        float t = 2.8f;
        Spine.Slot slot = flowA.skeleton.slots.Items[0];
        while (t > 0f)
        {
            frameA.color = new Color(slot.r, slot.g, slot.b, slot.a);
            frameB.color = new Color(slot.r, slot.g, slot.b, slot.a);
            t -= Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);
        this.reset();
    }

    /// <summary>
    /// Rotates the glow at 390 degrees per second for its whole life: 0.1 s delay, fade in at 2.5
    /// per second (0.4 s), hold for 0.5 s, fade out at 2 per second (0.5 s). rz keeps accumulating
    /// across all three loops, so the spin never jumps.
    /// </summary>
    private IEnumerator glowAnim()
    {
        yield return new WaitForSeconds(0.1f);
        float rz = 0f;
        float alpha = 0f;
        while (alpha < 1f)
        {
            alpha += Time.deltaTime * 2.5f;
            if (alpha > 1f) alpha = 1f;
            glow.color = new Color(1f, 1f, 1f, alpha);
            rz += Time.deltaTime * 390f;
            glow.transform.localRotation = Quaternion.Euler(0f, 0f, rz);
            yield return null;
        }
        float timer = 0f;
        while (timer < 0.5f)
        {
            timer += Time.deltaTime;
            rz += Time.deltaTime * 390f;
            glow.transform.localRotation = Quaternion.Euler(0f, 0f, rz);
            yield return null;
        }
        while (alpha > 0f)
        {
            alpha -= Time.deltaTime * 2f;
            if (alpha < 0f) alpha = 0f;
            glow.color = new Color(1f, 1f, 1f, alpha);
            rz += Time.deltaTime * 390f;
            glow.transform.localRotation = Quaternion.Euler(0f, 0f, rz);
            yield return null;
        }
    }

    /// <summary>
    /// Uses the same string names as the StartCoroutine calls, which lets these stop calls take
    /// effect, then clears all visuals.
    /// </summary>
    public void stop()
    {
        StopCoroutine("updateTrue");
        StopCoroutine("updateFalse");
        StopCoroutine("glowAnim");
        this.reset();
    }

    /// <summary>
    /// Frames become transparent green, and the skeleton tint becomes white with alpha 0. The glow
    /// loses its rotation and becomes fully transparent until glowAnim sets it to white.
    /// </summary>
    private void reset()
    {
        frameA.color = new Color(0f, 1f, 0f, 0f);
        frameB.color = new Color(0f, 1f, 0f, 0f);
        flowA.skeleton.r = 1f;
        flowA.skeleton.g = 1f;
        flowA.skeleton.b = 1f;
        flowA.skeleton.a = 0f;
        flowB.skeleton.r = 1f;
        flowB.skeleton.g = 1f;
        flowB.skeleton.b = 1f;
        flowB.skeleton.a = 0f;
        glow.transform.localRotation = Quaternion.identity;
        glow.color = new Color(0f, 0f, 0f, 0f);
    }
}
