/*
 * Runs a day and night cycle on the real clock. Each frame Update derives level from the local
 * time, and updateDaylight slides the gradient background children vertically and tints the main
 * light. A cycle lasts day plus night minutes; sunrise fills the start of the day span and sunset
 * runs just after it. A separate bloodyLevel, driven by the coroutine entry points, blends the
 * light toward bloodyColor on top of the day and night color.
 */
using UnityEngine;
using System.Collections;

using System; // DateTime

public class DayNight : MonoBehaviour
{
    private Transform bgColorParent; // parent of color gradient backgrounds.
    private Light mainLight;

    // data
    [ReadOnly]
    public float level; // daynight actual level: 1 for day, 0 for night, 0~1 for transition
    /// <summary>
    /// 0 leaves the day and night color untouched, and 1 gives bloodyColor fully.
    /// </summary>
    private float bloodyLevel;
    /// <summary>
    /// Lets the twilight sound play once per sunrise; it is cleared during full day and full night.
    /// </summary>
    private bool played;

    [Header("---- Time Span Settings ---------------------------")]
    public int dayTimeMinutes; // how long a day takes in minutes
    public int nightTimeMinutes; // how long a night takes in minutes
    public int transitionTimeSecound; // how long a sunrise / sunset takes in secounds
    [Header("---- Ambient Light Color Settings -----------------")]
    public Color dayColor;
    public Color nightColor;
    public Color bloodyColor = new Color(0.9f, 0.35f, 0.35f, 1f);
    [Header("---- Sound Effects --------------------------------")]
    public string twilightSoundFilename = "sur_bird03";

    void Start()
    {
        // Update uses both of these references each frame, so the scene must contain these paths.
        mainLight = GameObject.Find("CameraPivot/MainCamera/MainLight").GetComponent<Light>();

        bgColorParent = transform.Find("BackgroundColor");
    }

    void Update()
    {
        level = getDayNightLevel ();
        updateDaylight (level);
    }

    private float getDayNightLevel() 
    {
        // DateTime ticks are 100 ns, so seconds times 10^7 gives ticks. Example: day 20, night 10
        // and transition 60 s give a 30-minute cycle. level rises from 0 to 1 during the first 60
        // s and stays 1 until minute 20. It falls back to 0 by minute 21 and stays 0 for the rest.
        long tSpan = transitionTimeSecound * 10000000L;
        long dSpan = dayTimeMinutes * 60L * 10000000L;
        long divide = dSpan + tSpan;
        // The phase comes from the local clock's absolute tick count, so it does not depend on
        // when the scene started.
        long curTimeStamp = DateTime.Now.Ticks % (((long)dayTimeMinutes + (long)nightTimeMinutes) * 60L * 10000000L);
        float l;

        if(curTimeStamp < tSpan)
        {
            l = (float)curTimeStamp / (float)tSpan;
            // The sound fires once sunrise passes 0.3.
            if(l > 0.3f && !played)
            {
                SFXspeaker.play(gameObject, twilightSoundFilename, 1f);
                played = true;
            }
        }
        else if(curTimeStamp < dSpan) 
        {
            l = 1;
            played = false;
        } 
        else if (curTimeStamp < divide) 
        {
            l = (1f - (float)(curTimeStamp - dSpan) / (float)tSpan);
        }
        else
        {
            l = 0;
            played = false;
        }

        return l;
    }

    private void updateDaylight(float level)
    {
        // Since the scale factorization is 1:47 for triangle BGs, see *.xcf for original data.
        float y = (level - 0.5f) * 47;

        foreach (Transform child in bgColorParent)
        {
            child.localPosition = Vector3.up * y;
        }

        mainLight.color = Color.Lerp(Color.Lerp(nightColor, dayColor, level), bloodyColor, bloodyLevel);
    }

    public void resetBloodySkyAnim()
    {
        bloodyLevel = 1;
    }

    public void startBloodySkyAnim()
    {
        StartCoroutine("bloodySkyAnim");
    }

    IEnumerator bloodySkyAnim()
    {
        // Starts from the current level, so calling resetBloodySkyAnim and then startBloodySkyAnim
        // fades the tint from 1 to 0 over about one second.
        float t = bloodyLevel;
        
        while(t > 0)
        {
            bloodyLevel = t;
            t -= Time.deltaTime;
            yield return null;
        } 
        
        bloodyLevel = 0;
    }

    public void startBloodySkyTwinklingAnim()
    {
        StartCoroutine("bloodySkyTwinklingAnim");
    }

    IEnumerator bloodySkyTwinklingAnim()
    {
        int twinklingIndex = 1;

        while(true)
        {
            // An index of 1 lowers the level and -1 raises it; hitting 0 or 1 clamps the level and
            // flips the direction, so it swings between 0 and 1 about every two seconds until
            // stopped.
            bloodyLevel -= Time.deltaTime * twinklingIndex;

            if(bloodyLevel < 0)
            {
                twinklingIndex = -1;
                bloodyLevel = 0;
            }
            else if(bloodyLevel > 1)
            {
                twinklingIndex = 1;
                bloodyLevel = 1;
            }

            yield return null;
        }
    }

    public void stopBloodySkyTwinklingAnim()
    {
        // The coroutine was started by name, so it can be stopped by the same name; resetting the
        // level to 0 removes the tint at once.
        StopCoroutine("bloodySkyTwinklingAnim");
        bloodyLevel = 0;
    }
}
