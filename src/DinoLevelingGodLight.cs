/*
 * Fades a spinning god-light sprite in over 0.4 s, holds it for 0.5 s and fades it out over 0.5 s,
 * then destroys its own object. Start makes the sprite transparent first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DinoLevelingGodlight : MonoBehaviour
{
    private const float fadeinTime = 0.4f;
    private const float holdTime = 0.5f;
    private const float fadeoutTime = 0.5f;

    public SpriteRenderer godlight;

    private void Start()
    {
        godlight.color = new Color(1, 1, 1, 0);
    }

    public void begin()
    {
        StartCoroutine("anim");
    }

    IEnumerator anim()
    {
        godlight.gameObject.AddComponent<SpinEffect>().begin(-1, 270);

        float a = 0;
        while (a < 1f)
        {
            // Alpha rises by frame time divided by the fade-in length and is clamped at 1, so the
            // loop ends after about 0.4 s.
            a += Time.deltaTime / fadeinTime;
            if (a > 1) a = 1;
            godlight.color = new Color(1, 1, 1, a);
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        
        a = 1;
        while (a > 0f)
        {
            a -= Time.deltaTime / 0.5f;
            if (a < 0) a = 0;
            godlight.color = new Color(1, 1, 1, a);
            yield return null;
        }

        // Destroys the whole effect object, not just the sprite.
        Destroy(gameObject);
    }

}
