/*
 * Pushes registered 2D rigidbodies sideways. Every windFreq seconds Update calls apply with
 * windSpeed varied by up to 10 percent either way. apply adds that value as a force along +x,
 * which pushes left when negative. Targets destroyed since they were registered are dropped during
 * apply.
 */
using UnityEngine;
using System.Collections.Generic;

public class Wind : MonoBehaviour
{
    public float windSpeed;

    private float timer;
    private float windFreq = 0.1f;
    private List<Rigidbody2D> windTargets = new List<Rigidbody2D>();

    // Use this for initialization
    void Start()
    {
        timer = windFreq;
    }

    // Update is called once per frame
    void Update()
    {
        // A zero frequency or speed stops the countdown as well, so no gusts are applied.
        if (windFreq == 0 || windSpeed == 0)
        {
            return;
        }

        timer -= Time.deltaTime;
        if (timer < 0)
        {
            apply(windSpeed * Random.Range(0.9f, 1.1f));
            timer = windFreq;
        }
    }

    public void registerWindTarget(Rigidbody2D target)
    {
        windTargets.Add(target);
    }

    public void apply(float speed)
    {
        // Apply force on dino
        for (int i = windTargets.Count - 1; i >= 0; i--)
        {
            // Walking the list backward lets RemoveAt drop destroyed entries without skipping the
            // one after them.
            if (windTargets[i] != null)
            {
                windTargets[i].AddForce(Vector2.right * speed);
            }
            else
            {
                windTargets.RemoveAt(i);
            }
        }
    }
}
