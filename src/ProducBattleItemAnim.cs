/*
 * Plays a result effect around an item in two variants, success and super success. Each variant
 * fades four frame sprites in to a fixed green, starts the matching Spine animation on four flow
 * skeletons, then spins a glow and makes the frames copy the colour of flowA's first slot until
 * reset clears everything. Coroutines are started and stopped by name, since Unity's
 * StopCoroutine(string) only halts coroutines started with a string.
 */
using UnityEngine;
using System.Collections;

public class ProducBattleItemAnim : MonoBehaviour
{
    public SpriteRenderer frameA;
    public SpriteRenderer frameB;
    public SpriteRenderer frameC;
    public SpriteRenderer frameD;
    public SkeletonAnimation flowA;
    public SkeletonAnimation flowB;
    public SkeletonAnimation flowC;
    public SkeletonAnimation flowD;
    public SpriteRenderer glow;

    public void start(bool isSuperSuccess)
    {
        // Nothing running is stopped here; call stop first to cancel an effect in progress.
        if (!isSuperSuccess)
        {
            StartCoroutine("success");
        }
        else
        {
            StartCoroutine("superSuccess");
        }
    }

    private IEnumerator success()
    {
        SFXspeaker.play(gameObject, "runes_composite", 1f);

        reset();

        float alpha = 0;

        while (alpha < 1)
        {
            // At twice the frame time, the fade-in takes about half a second.
            alpha += (Time.deltaTime * 2);
            if (alpha > 1) { alpha = 1; }
            frameA.color = new Color(0.22f, 0.84f, 0f, alpha);
            frameB.color = new Color(0.22f, 0.84f, 0f, alpha);
            frameC.color = new Color(0.22f, 0.84f, 0f, alpha);
            frameD.color = new Color(0.22f, 0.84f, 0f, alpha);
            yield return null;
        }

        flowA.state.SetAnimation(0, "success", false);
        flowB.state.SetAnimation(0, "success", false);
        flowC.state.SetAnimation(0, "success", false);
        flowD.state.SetAnimation(0, "success", false);

        // The skeletons become opaque one frame after their animations are set.
        yield return null;

        flowA.skeleton.a = 1;
        flowB.skeleton.a = 1;
        flowC.skeleton.a = 1;
        flowD.skeleton.a = 1;

        yield return new WaitForSeconds(1.1f);

        // Success uses a 1.5 glow scale and super success uses 2.5.
        glow.transform.localScale = new Vector3(1.5f, 1.5f, 1);

        StartCoroutine("glowAnim");

        // About 2.333 s of colour tracking follows the 1.1 s wait; glowAnim lasts about 1.5 s, so
        // it ends before the final reset.
        float timer = 2.333f;

        // The slot object is kept and read every frame, so the frames follow the colour that the
        // animation gives that slot.
        Spine.Slot slot = flowA.skeleton.slots.Items[0];
        while (timer > 0)
        {
            frameA.color = new Color(slot.r, slot.g, slot.b, slot.a);
            frameB.color = new Color(slot.r, slot.g, slot.b, slot.a);
            frameC.color = new Color(slot.r, slot.g, slot.b, slot.a);
            frameD.color = new Color(slot.r, slot.g, slot.b, slot.a);
            timer -= Time.deltaTime;
            yield return null;
        }

        reset();
    }

    private IEnumerator superSuccess()
    {
        SFXspeaker.play(gameObject, "runes_composite", 1f);

        reset();

        float alpha = 0;

        while (alpha < 1)
        {
            alpha += (Time.deltaTime * 2);
            if (alpha > 1) { alpha = 1; }
            frameA.color = new Color(0.22f, 0.84f, 0f, alpha);
            frameB.color = new Color(0.22f, 0.84f, 0f, alpha);
            frameC.color = new Color(0.22f, 0.84f, 0f, alpha);
            frameD.color = new Color(0.22f, 0.84f, 0f, alpha);
            yield return null;
        }

        flowA.state.SetAnimation(0, "super_success", false);
        flowB.state.SetAnimation(0, "super_success", false);
        flowC.state.SetAnimation(0, "super_success", false);
        flowD.state.SetAnimation(0, "super_success", false);

        yield return null;

        flowA.skeleton.a = 1;
        flowB.skeleton.a = 1;
        flowC.skeleton.a = 1;
        flowD.skeleton.a = 1;

        yield return new WaitForSeconds(1.1f);

        glow.transform.localScale = new Vector3(2.5f, 2.5f, 1);

        StartCoroutine("glowAnim");

        float timer = 1.1f;

        Spine.Slot slot = flowA.skeleton.slots.Items[0];
        while (timer > 0)
        {
            frameA.color = new Color(slot.r, slot.g, slot.b, slot.a);
            frameB.color = new Color(slot.r, slot.g, slot.b, slot.a);
            frameC.color = new Color(slot.r, slot.g, slot.b, slot.a);
            frameD.color = new Color(slot.r, slot.g, slot.b, slot.a);
            timer -= Time.deltaTime;
            yield return null;
        }

        // The second sound plays 1.1 s into the tracking, and the two stages add up to 2.333 s,
        // the same as in success.
        SFXspeaker.play(gameObject, "item_syn", 1f);

        timer = 1.233f;
        while (timer > 0)
        {
            frameA.color = new Color(slot.r, slot.g, slot.b, slot.a);
            frameB.color = new Color(slot.r, slot.g, slot.b, slot.a);
            frameC.color = new Color(slot.r, slot.g, slot.b, slot.a);
            frameD.color = new Color(slot.r, slot.g, slot.b, slot.a);
            timer -= Time.deltaTime;
            yield return null;
        }

        reset();
    }


    IEnumerator glowAnim()
    {
        // Fade-in takes 0.4 s at 2.5 per second, the hold lasts 0.5 s and fade-out takes 0.5 s,
        // with 390 degrees per second of rotation throughout.
        yield return new WaitForSeconds(0.1f);

        float rz = 0;
        float alpha = 0;

        while(alpha < 1)
        {
            alpha += (Time.deltaTime * 2.5f);
            if(alpha > 1) { alpha = 1;}
            glow.color = new Color(1, 1, 1, alpha);
            rz += Time.deltaTime * 390;
            glow.transform.localRotation = Quaternion.Euler(0, 0, rz);
            yield return null;
        }

        float timer = 0;
        while (timer < 0.5f)
        {
            timer += Time.deltaTime;
            rz += Time.deltaTime * 390;
            glow.transform.localRotation = Quaternion.Euler(0, 0, rz);
            yield return null;
        }

        while (alpha > 0)
        {
            alpha -= (Time.deltaTime * 2);
            if (alpha < 0) { alpha = 0; }
            glow.color = new Color(1, 1, 1, alpha);
            rz += Time.deltaTime * 390;
            glow.transform.localRotation = Quaternion.Euler(0, 0, rz);
            yield return null;
        }
    }

    /// <summary>
    /// All three names are stopped because either variant may have started glowAnim.
    /// </summary>
    public void stop()
    {
        StopCoroutine("success");
        StopCoroutine("superSuccess");
        StopCoroutine("glowAnim");
        reset();
    }

    private void reset()
    {
        // Frames return to transparent green and skeleton tints to white with zero alpha, so the
        // next run fades in from nothing.
        frameA.color = new Color(0, 1, 0, 0);
        frameB.color = new Color(0, 1, 0, 0);
        frameC.color = new Color(0, 1, 0, 0);
        frameD.color = new Color(0, 1, 0, 0);
        flowA.skeleton.r = 1;
        flowA.skeleton.g = 1;
        flowA.skeleton.b = 1;
        flowA.skeleton.a = 0;
        flowB.skeleton.r = 1;
        flowB.skeleton.g = 1;
        flowB.skeleton.b = 1;
        flowB.skeleton.a = 0;
        flowC.skeleton.r = 1;
        flowC.skeleton.g = 1;
        flowC.skeleton.b = 1;
        flowC.skeleton.a = 0;
        flowD.skeleton.r = 1;
        flowD.skeleton.g = 1;
        flowD.skeleton.b = 1;
        flowD.skeleton.a = 0;
        glow.transform.localRotation = Quaternion.identity;
        // The glow's rotation is zeroed so the next run starts its spin from zero.
        glow.color = new Color(0, 0, 0, 0);


    }
}
