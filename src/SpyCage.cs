/*
 * Once go is called, plays the fall animation on every skeleton under the object, waits stayTime,
 * then fades them all out together over fadeTime and destroys the object.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The cage that drops on a caught spy; it fades out with the spy.
/// </summary>
public class SpyCage : MonoBehaviour
{
    const float stayTime = 2.4f;
    const float fadeTime = 0.3f;

    public void go()
    {
        StartCoroutine(drop());
    }

    IEnumerator drop()
    {
        SkeletonAnimation[] anims = GetComponentsInChildren<SkeletonAnimation>();
        foreach (SkeletonAnimation a in anims)
        {
            a.state.SetAnimation(0, "fall", false);
        }

        yield return new WaitForSeconds(stayTime);

        float alpha = 1f;
        while (alpha > 0f)
        {
            // Clamped at zero so the last frame is fully clear and the loop ends.
            alpha = Mathf.Max(0f, alpha - Time.deltaTime / fadeTime);
            foreach (SkeletonAnimation a in anims)
            {
                a.skeleton.a = alpha;
            }
            yield return null;
        }
        Destroy(gameObject);
    }
}
