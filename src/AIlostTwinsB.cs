/*
 * Runs the slave side of the lost-twins event on the resident spawned by AIlostTwinsA. After begin
 * hooks a tap handler and locks dragging, waitForInit polls until the master calls initByMaster,
 * then the villager idles in eventHint, reported as AIstayAtHome for gossip. A tap moves it to
 * hooray and calls foundTwins on the master; it then walks next to the master, plays a happy
 * sequence and chats until the master's abort marks it aborted. Ending hands the villager to
 * AIhesitate.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 迷路雙胞胎
/// </summary>
public class AIlostTwinsB : AIbase
{
    enum LostTwinsSlaveStages
    {
        uninitialized,
        eventHint,
        hooray,
        social,
        aborted
    }

    SLGdrager slgDrager;
    SLGtalker slgTalker;
    SLGwalker slgWalker;
    SkeletonAnimation sAnim;
    /// <summary>
    /// Null until initByMaster; waitForInit blocks on it, so no stage runs before the master has
    /// found this AI.
    /// </summary>
    AIlostTwinsA masterAI;

    LostTwinsSlaveStages stage;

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
        
        StartCoroutine(waitForInit());
    }

    public override string getGossipGroupName()
    {
        if (stage == LostTwinsSlaveStages.eventHint)
        {
            return "AIstayAtHome";  // keep hidden
        }
        return "AIlostTwinsB(" + stage.ToString() + ")";
    }

    private IEnumerator waitForInit()
    {
        while (true)
        {
            if (masterAI != null)
            {
                break;
            }
            yield return null;
        }
        StartCoroutine(eventHintMovement());
    }

    public void initByMaster(AIlostTwinsA aiLostTwinsA)
    {
        masterAI = aiLostTwinsA;
    }

    private IEnumerator eventHintMovement()
    {
        stage = LostTwinsSlaveStages.eventHint;
        StartCoroutine(AIidle.idleAnim(slgPeople, new string[] { }, -1f));
        while (true)
        {
            // stage is changed from outside this loop, by onTap or abort; the loop only polls it
            // each frame.
            if (stage == LostTwinsSlaveStages.hooray)
            {
                StartCoroutine(hoorayMovement());
                break;
            }
            if (stage == LostTwinsSlaveStages.aborted)
            {
                ending();
                break;
            }
            yield return null;
        }
        slgWalker.setTarget(slgPeople.villager.transform.position.x - 0.01f, 3);
    }

    public void onTap(GameObject go)
    {
        if (stage == LostTwinsSlaveStages.eventHint)
        {
            stage = LostTwinsSlaveStages.hooray;
            masterAI.foundTwins();
        }
    }

    /// <summary>
    /// Only eventHint and social react; during hooray the call has no effect and that phase carries
    /// on into social.
    /// </summary>
    public void abort()
    {
        if (stage == LostTwinsSlaveStages.eventHint || stage == LostTwinsSlaveStages.social)
        {
            stage = LostTwinsSlaveStages.aborted;
        }
    }

    private IEnumerator hoorayMovement()
    {
        yield return null;

        // Stops half a unit to the right of the master, inside the 0.7 gap that AIlostTwinsA's
        // hooray waits for.
        slgWalker.setTarget(masterAI.transform.position.x + 0.5f, 2);
        while (true)
        {
            if (slgWalker.isReachTarget)
            {
                break;
            }
            yield return null;
        }

        sAnim.state.SetAnimation(0, "action_happy_01", false);
        sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
        sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
        sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
        sAnim.state.AddAnimation(0, "idle_village", true, 0f);
        yield return new WaitForSeconds(2.1f);


        StartCoroutine(socialMovement());
    }

    private IEnumerator socialMovement()
    {
        stage = LostTwinsSlaveStages.social;
        StartCoroutine(AIidle.idleAnim(slgPeople, new string[] { "action_happy_02", "action_happy_01", "action_happy_04", "action_happy_05" }, -1f));
        float chatTimer = Random.Range(1.5f, 3f);
        while (true)
        {
            // This loop has no timer of its own; it ends only when the master's ending calls
            // abort.
            if (stage == LostTwinsSlaveStages.aborted)
            {
                break;
            }

            chatTimer -= Time.deltaTime;
            if (chatTimer < 0f)
            {
                string[] contents = new string[] { "Gossiping1", "Gossiping2", "Gossiping3", "HappyBubble1", "HappyBubble2" };
                int r = Random.Range(0, contents.Length);
                slgTalker.say("emote:" + contents[r]);
                chatTimer = Random.Range(1.5f, 3f);
            }
            yield return null;
        }
        ending();
    }
    
    public override void ending()
    {
        GetComponent<UIEventListener>().OnTapDelegateList -= onTap;
        slgDrager.dragLock = false;
        aiCtrl.addAI("AIhesitate", 0.5f);
        base.ending();
    }
}
