/*
 * Flashes the main light for a lightning strike. Setting hit starts thunderAnim unless one is
 * already running. It plays one to three flashes, each jumping the intensity to a peak and fading
 * back toward the original at recoverSpeed per second. It then restores the intensity and clears
 * hit and animating. Update drops the strike when the light is missing or already brighter than
 * maxIntensity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Thunder : MonoBehaviour
{
    public float maxIntensity;
    public float recoverSpeed;
    public bool hit;

    private bool animating;

    private Light mainLight;

    void Start()
    {
        mainLight = GameObject.Find("CameraPivot/MainCamera/MainLight").GetComponent<Light>();
    }

    void Update()
    {
        if (hit && !animating)
        {
            if (mainLight == null)
            {
                Debug.LogWarning("Thunder: Main light not found");
                hit = false;
                return;
            }
            else if (maxIntensity < mainLight.intensity)
            {
                Debug.LogWarning("Thunder: Maximum intensity setting is lower than current value");
                hit = false;
                return;
            }
            StartCoroutine(thunderAnim());
        }
    }

    IEnumerator thunderAnim()
    {
        animating = true;

        float originIntensity = mainLight.intensity;

        // Decide repeat time: 1~3
        int repeatTime = Random.Range(1, 4);

        // instensity[i].Key = random time need to wait
        // instensity[i].Value = random highest insensity
        List<KeyValuePair<float, float>> instensities = new List<KeyValuePair<float, float>>();
        for (int i = 0; i < repeatTime; ++i)
        {
            // Peaks drop by 30 percent of maxIntensity per index, so three flashes with max 2 peak
            // at 2, 1.4 and 0.8; the keys are random, so sorting on them shuffles the order of the
            // peaks.
            instensities.Add(new KeyValuePair<float, float>(Random.Range(-1f, 1f), maxIntensity * (1 - 0.3f * i)));
        }
        instensities.Sort((KeyValuePair<float, float> a, KeyValuePair<float, float> b) =>
        {
            return a.Key.CompareTo(b.Key);
        });

        for (int i = 0; i < repeatTime; ++i)
        {
            // A full fade from the peak takes peak / recoverSpeed seconds, for example 0.5 s for
            // peak 2 at speed 4; only the last flash gets all of it, and earlier ones are cut to
            // 50 to 80 percent.
            float timer = instensities[i].Value / recoverSpeed * 
                (i == repeatTime - 1 ? 1 : Random.Range(0.5f, 0.8f));

            mainLight.intensity = instensities[i].Value;

            while (timer > 0f)
            {
                // Clamps at the starting intensity so a fade never dims the light below where it
                // began.
                if (mainLight.intensity - recoverSpeed * Time.deltaTime < originIntensity)
                {
                    mainLight.intensity = originIntensity;
                }
                else
                {
                    mainLight.intensity -= recoverSpeed * Time.deltaTime;
                }
                timer -= Time.deltaTime;
                // hit stays true for the whole animation and is cleared only once the last flash
                // ends.
                hit = true;

                yield return null;
            }
        }

        mainLight.intensity = originIntensity;
        animating = false;
        hit = false;
    }
}
