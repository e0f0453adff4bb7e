/*
 * Drives a hidden villager in a spot-the-spy event. After an AIstopSpy registers through
 * initByMaster, it loops: fade out, jump sideways, reappear, then walk near another tribe member,
 * until it is tapped or aborted. A tap during that loop calls the master's foundSpy and switches
 * to a capture sequence that cages, fades and destroys the villager. An abort ends the AI, which
 * queues AIfadeout. Dragging stays locked while the AI runs.
 */
using UnityEngine;
using System.Collections;

public class AIspy : AIbase
{
    #region Fields
    Villager villager;
    SLGdrager slgDrager;
    SLGwalker slgWalker;
    SkeletonAnimation sAnim;
    AIstopSpy masterAI;

    StopSpySlaveStages stage;
    int currentMovement;
    float movementTimer;
    #endregion

    public AIspy()
    {
    }

    public override void begin(float duration, params object[] param)
    {
        base.begin(duration, param);

        villager = slgPeople.villager;
        slgDrager = slgPeople.slgDrager;
        slgWalker = slgPeople.slgWalker;
        sAnim = villager.sAnim;

        UIEventListener eventListener = GetComponent<UIEventListener>();
        // Inserting at index 0 puts this handler ahead of any already on the listener.
        eventListener.OnTapDelegateList.Insert(0, onTap);
        slgDrager.dragLock = true;

        StartCoroutine(waitForInit());
    }

    public override string getGossipGroupName()
    {
        return string.Empty;
    }

    /// <summary>
    /// Polls each frame because the master links only after begin; nearestVillager and onTap both
    /// use masterAI.
    /// </summary>
    IEnumerator waitForInit()
    {
        while (true)
        {
            if (masterAI != null)
                break;

            yield return null;
        }

        StartCoroutine(eventHintMovement());
    }

    public void initByMaster(AIstopSpy aiStopSpy)
    {
        this.masterAI = aiStopSpy;
    }

    /// <summary>
    /// Each frame it first checks stage changes made by onTap or onAbort, then runs one step of a
    /// cycle: 0 waits, 1 fades out, 2 waits hidden 1–5 s, 3 fades in and then waits 7–10 s while
    /// walking. The timer starts at 0, so the first frame goes straight to fading out.
    /// </summary>
    IEnumerator eventHintMovement()
    {
        stage = StopSpySlaveStages.eventHint;
        currentMovement = 0;
        movementTimer = 0f;

        while (true)
        {
            if (stage == StopSpySlaveStages.hooray)
            {
                StartCoroutine(hoorayMovement());
                break;
            }

            if (stage == StopSpySlaveStages.aborted)
            {
                ending();
                break;
            }

            if (currentMovement == 0)
            {
                movementTimer -= Time.deltaTime;
                if (movementTimer < 0f)
                    currentMovement = 1;
            }
            else if (currentMovement == 1)
            {
                bool sign = fadeOutStep();
                if (sign)
                {
                    currentMovement = 2;
                    movementTimer = Random.Range(1f, 5f);
                    // Vector3.left times a value in -5..5 shifts the hidden villager up to 5 units
                    // either way along x.
                    villager.transform.position += Vector3.left * Random.Range(-5f, 5f);
                }
            }
            else if (currentMovement == 2)
            {
                movementTimer -= Time.deltaTime;
                if (movementTimer < 0f)
                    currentMovement = 3;
            }
            else if (currentMovement == 3)
            {
                bool sign = fadeInStep();
                if (sign)
                {
                    currentMovement = 0;
                    movementTimer = Random.Range(7f, 10f);

                    SLGpeople victim = nearestVillager();
                    if (victim != null)
                    {
                        float targetX = slgPeopleManager.getNearestAvailablePosition(victim.transform.position.x, villager.transform.position.x); // back off not to overlap
                        slgWalker.setTarget(targetX, 2);
                    }
                    else
                    {
                        float targetX = villager.transform.position.x + Random.Range(-4f, 4f);
                        slgWalker.setTarget(targetX, 1);
                    }
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Returns the first tribe member found within 7 units on x, skipping the master's villager,
    /// rather than the closest one; it returns null when none qualify.
    /// </summary>
    SLGpeople nearestVillager()
    {
        SLGpeople nearestPeople = null;

        foreach (var people in slgPeopleManager.peopleInTribe)
        {
            SLGpeople aPeople = people.slgPeople;
            float distance = Mathf.Abs(people.transform.position.x - this.transform.position.x);
            if (distance < 7f && aPeople != masterAI.GetComponent<SLGpeople>())
            {
                nearestPeople = aPeople;
                break;
            }
        }

        return nearestPeople;
    }

    /// <summary>
    /// Only a tap during the hint stage counts; the stage change makes later taps do nothing.
    /// </summary>
    public void onTap(GameObject go)
    {
        if (stage == StopSpySlaveStages.eventHint)
        {
            stage = StopSpySlaveStages.hooray;
            masterAI.foundSpy();
        }
    }

    public void onAbort()
    {
        if (stage == StopSpySlaveStages.eventHint)
        {
            stage = StopSpySlaveStages.aborted;
        }
    }

    /// <summary>
    /// Raises alpha by deltaTime/0.3, so a full fade takes 0.3 s; at 60 fps that is about 0.056 per
    /// frame, or 18 frames. Returns true once alpha is clamped at 1.
    /// </summary>
    bool fadeInStep()
    {
        float a = sAnim.skeleton.a;
        float fadeTime = 0.3f;
        a += Time.deltaTime / fadeTime;
        if (a > 1f)
            a = 1f;

        sAnim.skeleton.a = a;
        return a == 1f;
    }

    bool fadeOutStep()
    {
        float a = sAnim.skeleton.a;
        float fadeTime = 0.3f;
        a -= Time.deltaTime / fadeTime;
        if (a < 0f)
            a = 0f;

        sAnim.skeleton.a = a;
        return a == 0f;
    }

    /// <summary>
    /// Fades fully in so the caught spy is visible, spawns the SpyCage prefab at its position,
    /// plays the hit animation, then fades out and destroys the villager object; this path does not
    /// call ending.
    /// </summary>
    IEnumerator hoorayMovement()
    {
        slgWalker.stop();

        while (true)
        {
            if (fadeInStep())
                break;

            yield return null;
        }

        Transform cageTrans = Resources.Load<Transform>("Tribe/SpyCage");
        Transform cage = Instantiate(cageTrans, villager.transform.position, Quaternion.identity) as Transform;
        SpyCage spyCage = cage.GetComponent<SpyCage>();
        spyCage.go();
        yield return new WaitForSeconds(0.8f);

        sAnim.state.SetAnimation(0, "action_hitten", true);
        yield return new WaitForSeconds(1.6f);

        while (true)
        {
            if (fadeOutStep())
                break;

            yield return null;
        }

        Destroy(villager.gameObject);
    }

    /// <summary>
    /// Unhooks the tap handler and frees dragging before queuing AIfadeout to run after this AI.
    /// </summary>
    public override void ending()
    {
        GetComponent<UIEventListener>().OnTapDelegateList -= onTap;
        slgDrager.dragLock = false;

        aiCtrl.addAI("AIfadeout", -1f);
        base.ending();
    }

    private enum StopSpySlaveStages
    {
        uninitialized = 0,
        eventHint,
        hooray,
        aborted,
    }
}
