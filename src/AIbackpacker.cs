/*
 * Drives a backpacking villager through stepped moves along a backdoor's anchors. While idle it
 * faces the backdoor and keeps saying "EventDone". Each proceed call walks it to the next lower
 * anchor index. Once the counter runs below zero it celebrates, heads home, drops its backpack and
 * ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class AIbackpacker : AIidle
{
    Backdoor backdoor;
    int sn;
    string friendName;
    SLGtribalManager.TribalEventType eventType;
    string backpackName;

    /// <summary>
    /// Stays true while a move or the ending plays; during that time proceed does nothing and
    /// Update stops facing and speaking.
    /// </summary>
    bool animating = false;

    public override void begin(float duration, params object[] param)
    {
        /*
         * param[0]: backdoor
         * param[1]: terminal serial number
         * param[2]: friend name
         * param[3]: event type (SLGtribalManager.TribalEvent)
        */
        base.begin(duration, param);
        // The attached backpack's name is kept so endingAnim can detach it.
        backpackName = slgPeople.villager.attachRandomBackpack();
        slgPeople.slgDrager.dragLock = true;

        backdoor = param[0] as Backdoor;
        sn = (int)param[1];
        friendName = (string)param[2];
        // param[3] must be a boxed int; it is unboxed first and then cast to the event type.
        eventType = (SLGtribalManager.TribalEventType)((int)param[3]);
        aiCtrl.gossipParams = new string[] { friendName };
    }

    public override string getGossipGroupName()
    {
        return "AIbackpacker(" + eventType.ToString() + ")";
    }

    void Update()
    {
        if (animating == false)
        {
            faceToTarget(backdoor.transform);
            slgPeople.slgTalker.say("EventDone", -1);
        }
    }

    public bool isAnimating()
    {
        return animating;
    }

    public void proceed()
    {
        if (animating == true) return;
        // Example: with sn 2, the first two calls walk to anchors[1] and anchors[0]. The third
        // call makes sn -1 and starts the ending.
        sn--;
        if (sn < 0)
        {
            StopAllCoroutines();
            StartCoroutine("endingAnim");
        }
        else
        {
            StartCoroutine("movingAnim");
        }
    }

    IEnumerator movingAnim()
    {
        animating = true;
        // Waits 2.6 seconds plus up to 0.6 more at random before walking, then polls isReachTarget
        // once per frame.
        yield return new WaitForSeconds(2.6f);
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 0.6f));
        slgPeople.slgWalker.setTarget(backdoor.anchors[sn].position.x, -1);
        while (true)
        {
            if (slgPeople.slgWalker.isReachTarget)
            {
                break;
            }
            yield return null;
        }
        animating = false;
    }

    IEnumerator endingAnim()
    {
        animating = true;
        slgPeople.villager.sAnim.state.SetAnimation(0, "action_happy_01", false);
        slgPeople.villager.sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
        slgPeople.villager.sAnim.state.AddAnimation(0, "action_happy_05", false, 0);
        slgPeople.villager.sAnim.state.AddAnimation(0, "action_happy_05", false, 0);
        slgPeople.villager.sAnim.state.AddAnimation(0, "idle_village", false, 0);
        slgPeople.startGossiping(gameObject);

        yield return new WaitForSeconds(2.5f);
        slgPeople.slgWalker.setTarget(-100, -1);
        // Walks toward x -100 and adds AIgoHome; the backpack is removed 0.5 seconds later, just
        // before ending.
        aiCtrl.addAI("AIgoHome");

        yield return new WaitForSeconds(0.5f);
        slgPeople.villager.detachAccessory(backpackName);
        ending();
    }

    public override void ending()
    {
        // Releases the drag lock set in begin.
        slgPeople.slgDrager.dragLock = false;
        base.ending();
    }
}
