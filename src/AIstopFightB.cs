/*
 * Runs the partner villager in a stop-the-fight event. It waits for AIstopFightA to link through
 * initByMaster, then loops random fight animations while the player taps it. Each tap lowers a
 * count from 5 and reports it to the leader; at zero the villager runs off screen, and if the
 * leader aborts first it cheers instead. On every path ending unlocks dragging, removes the tap
 * handler and queues AIhesitate.
 */
using UnityEngine;
using System.Collections;

public class AIstopFightB : AIbase
{
    #region Fields
    SLGdrager slgDrager;
    SLGtalker slgTalker;
    SLGwalker slgWalker;
    SkeletonAnimation sAnim;

    AIstopFightA masterAI;
    StopFightSlaveStages stage;
    float movementTimer;
    int hitCounter;
    #endregion

    public AIstopFightB()
    {
    }

    public override void begin(float duration, params object[] param)
    {
        base.begin(duration, param);

        slgDrager = slgPeople.slgDrager;
        slgTalker = slgPeople.slgTalker;
        slgWalker = slgPeople.slgWalker;
        sAnim = slgPeople.villager.sAnim;

        UIEventListener eventListener = GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList.Insert(0, onTap);
        slgDrager.dragLock = true;
        slgTalker.clear();

        StartCoroutine(waitForInit());
    }

    public override string getGossipGroupName()
    {
        return "AIstopFightB(" + stage.ToString() + ")";
    }

    /// <summary>
    /// Polls each frame because the leader links this AI only after seeing it as the partner's
    /// current AI.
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

    public void initByMaster(AIstopFightA aiStopFightA)
    {
        this.masterAI = aiStopFightA;
        faceToTarget(masterAI.transform);
    }

    /// <summary>
    /// Each frame it checks stage changes made by onTap or onAbort before picking the next gesture.
    /// </summary>
    IEnumerator eventHintMovement()
    {
        stage = StopFightSlaveStages.eventHint;

        movementTimer = 0f;
        // Five counted taps end the fight.
        hitCounter = 5;

        while (true)
        {
            if (stage == StopFightSlaveStages.hooray)
            {
                StartCoroutine(hoorayMovement());
                break;
            }

            if (stage == StopFightSlaveStages.aborted)
            {
                StartCoroutine(abortedMovement());
                break;
            }

            movementTimer -= Time.deltaTime;
            if (movementTimer <= 0f)
            {
                // Integer Range excludes 5, so rank is 1–4 and one of the four cases always
                // matches; each case sets how long to wait before the next pick.
                int rank = Random.Range(1, 5);
                switch (rank)
                {
                    case 1:
                        sAnim.state.SetAnimation(0, "action_fight_01", false);
                        movementTimer = 0.83f;
                        break;
                    case 2:
                        sAnim.state.SetAnimation(0, "action_fight_02", false);
                        movementTimer = 1f;
                        break;
                    case 3:
                        sAnim.state.SetAnimation(0, "action_fight_03", false);
                        movementTimer = 0.73f;
                        break;
                    case 4:
                        sAnim.state.SetAnimation(0, "action_fight_04", false);
                        movementTimer = 0.83f;
                        break;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Taps outside the hint stage are ignored. On the fifth tap the count reaches 0: the leader
    /// sees zero and starts cheering, and this side switches to hooray on its next frame.
    /// </summary>
    public void onTap(GameObject go)
    {
        if (stage == StopFightSlaveStages.eventHint)
        {
            hitCounter--;
            masterAI.clickOnSlave(hitCounter);

            if (hitCounter > 0)
            {
                sAnim.state.SetAnimation(0, "action_hitten", false);
                slgPeople.villager.sAnim.state.AddAnimation(0, "idle_village", true, 0f);
                // Stops the fight loop from overriding the hit reaction for 1.16 s.
                movementTimer = 1.16f;
            }
            else
            {
                stage = StopFightSlaveStages.hooray;
            }
        }
    }

    public void onAbort()
    {
        if (stage == StopFightSlaveStages.eventHint)
        {
            stage = StopFightSlaveStages.aborted;
        }
    }

    /// <summary>
    /// Walks toward a point 500 units to the right and ends once CameraControl.isInScreen, given 6,
    /// no longer reports the villager on screen.
    /// </summary>
    IEnumerator hoorayMovement()
    {
        stage = StopFightSlaveStages.hooray;

        // quickly run away
        slgWalker.setTarget(slgPeople.villager.transform.position.x + 500f, 3);
        slgPeople.startGossiping(gameObject);

        while (true)
        {
            if (!CameraControl.isInScreen(slgPeople.villager.transform.position, 6f))
                break;

            yield return null;
        }

        ending();
    }

    /// <summary>
    /// Cheers with a chain of happy animations for 2.1 s, then ends.
    /// </summary>
    IEnumerator abortedMovement()
    {
        stage = StopFightSlaveStages.aborted;

        slgPeople.startGossiping(gameObject);

        sAnim.state.SetAnimation(0, "action_happy_01", false);
        sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
        sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
        sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
        sAnim.state.AddAnimation(0, "idle_village", true, 0f);

        yield return new WaitForSeconds(2.1f);

        ending();
    }

    public override void ending()
    {
        GetComponent<UIEventListener>().OnTapDelegateList -= onTap;
        slgDrager.dragLock = false;
        slgTalker.clear();

        aiCtrl.addAI("AIhesitate", 0.5f);
        base.ending();
    }

    private enum StopFightSlaveStages
    {
        uninitialized = 0,
        eventHint,
        hooray,
        aborted,
    }
}
