using System.Collections;
using UnityEngine;

/// <summary>
/// Rocks blocking a merchant: each tap cracks them and tells the merchant's AI how many taps are
/// left; the last one, or the merchant giving up, breaks them apart.
/// </summary>
public class Rocks : MonoBehaviour
{
    public int hitsToBreak = 3;

    AIbreakTheRock ai;
    int hitsLeft;
    bool broken;

    public void initialize(AIbreakTheRock ai)
    {
        this.ai = ai;
        hitsLeft = hitsToBreak;
        broken = false;

        UIEventListener listener = GetComponent<UIEventListener>();
        listener.OnTapDelegateList += onTap;
    }

    public void onTap(GameObject go)
    {
        if (broken || hitsLeft <= 0)
            return;

        hitsLeft--;
        gameObject.AddComponent<ShakeEffect>().begin(0.2f, null, 0.05f, 0.05f, 0f, 0.2f);
        SFXspeaker.play(gameObject, "click");
        ai.hitRocks(hitsLeft);

        if (hitsLeft == 0)
            breakdown();
    }

    /// <summary>
    /// Breaks the rocks apart and removes them.
    /// </summary>
    public void breakdown()
    {
        if (broken)
            return;
        broken = true;
        StartCoroutine(fadeout());
    }

    IEnumerator fadeout()
    {
        float alpha = 1f;
        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
        while (alpha > 0)
        {
            alpha = Mathf.Max(0f, alpha - Time.deltaTime / 0.5f);
            foreach (SpriteRenderer s in sprites)
            {
                Color c = s.color;
                c.a = alpha;
                s.color = c;
            }
            yield return null;
        }
        Destroy(gameObject);
    }
}
