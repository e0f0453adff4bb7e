/*
 * Runs one villager's ask-for-water event as a small state machine driven by Update, onTap and the
 * thanksPlayer coroutine. startEvent spawns a freshly rolled villager off screen and gives it this
 * AI with a 30-second limit, a random friend and a target x of 1. The villager then alternates
 * between greeting in place and wandering near that x. Two taps start a drinking scene that
 * completes the event and sends the villager away. If time runs out first, the event is given up
 * instead. Either way the AI ends once the villager is off screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIaskForWater : AIbase
{
    Villager villager;
    SLGtalker slgTalker;
    SLGdrager slgDrager;
    SLGwalker slgWalker;
    SkeletonAnimation sAnim;

    //params
    FriendInfoObject friend;
    float targetPosX;

    //other variables
    float endTime;
    /// <summary>
    /// stage starts at its default, eventHint, and movementTimer starts at 0, so the first Update
    /// switches straight to walk.
    /// </summary>
    AskForWaterStages stage;
    float movementTimer;

    /// <summary>
    /// Counts taps made during eventHint or walk; the second tap starts the thanks sequence.
    /// </summary>
    int tapCounter;

    public override void begin(float duration, params object[] param)
    {
        base.begin(duration, param);
        villager = slgPeople.villager;
        slgTalker = slgPeople.slgTalker;
        slgDrager = slgPeople.slgDrager;
        slgWalker = slgPeople.slgWalker;
        sAnim = villager.sAnim;

        // param[1] must be a boxed float, because the unboxing cast accepts no other type;
        // startEvent passes 1f.
        friend = param[0] as FriendInfoObject;
        targetPosX = (float)param[1];
        aiCtrl.gossipParams = new string[] { friend.name };

        endTime = Time.time + duration;
        UIEventListener listener = GetComponent<UIEventListener>();
        // Inserted at the front of the tap delegate list, ahead of any listener already
        // registered.
        listener.OnTapDelegateList.Insert(0, new VoidDelegate(this.onTap));
        slgDrager.dragLock = true;
        // Lowers disgust by 4 and tension by 3 on start; thanksPlayer later lowers disgust by 6
        // more.
        aiCtrl.disgustLevel -= 4;
        aiCtrl.tensionLevel -= 3;

        tapCounter = 0;
    }

    public override string getGossipGroupName()
    {
        switch (stage)
        {
            case AskForWaterStages.eventHint:
            case AskForWaterStages.walk:
                return "AIaskForWater(Hint)";
            case AskForWaterStages.thanksPlayer:
                return "AIthanks";
            case AskForWaterStages.leaveTribe:
                return "AIaskForWater(Leave)";
            case AskForWaterStages.cancelEvent:
                return "AIaskForWater(Canceled)";
            default:
                return string.Empty;
        }
    }

    void Update()
    {
        if (aiCtrl == null)
        {
            return;
        }
        // The timeout fires only while duration is positive. onTap sets duration to -1 on the
        // first tap, and this branch sets it to -1 itself, so the event is given up at most once.
        // Example: begin at Time.time 100 with duration 30 gives endTime 130.
        if (duration > 0 && Time.time > endTime)
        {
            stage = AskForWaterStages.cancelEvent;
            duration = -1;
            slgTribalManager.giveUpEvent();
            slgPeople.startGossiping(gameObject);
            // Walks toward x -100; the cancelEvent case below waits for the villager to leave the
            // screen.
            slgWalker.setTarget(-100, 4);
        }

        switch (stage)
        {
            case AskForWaterStages.eventHint:
                // Re-shows the "EventIssuer" line whenever no bubble is showing, so the request
                // stays up through both the greeting and walking stages.
                if (slgTalker.currentDialogBubble == null)
                {
                    slgTalker.say("EventIssuer", -1);
                }
                // After showHint the timer holds 2.6, so the villager greets for about 2.6 seconds
                // before wandering again.
                movementTimer -= Time.deltaTime;
                if (movementTimer < 0)
                {
                    stage = AskForWaterStages.walk;
                    slgWalker.setTarget(AIcontroller.potentialWalk(villager.transform.position.x, targetPosX, 1.8f, 3.5f), 4);
                }
                break;
            case AskForWaterStages.walk:
                if (slgTalker.currentDialogBubble == null)
                {
                    slgTalker.say("EventIssuer", -1);
                }
                // On arrival the stage returns to eventHint, which gives a repeating cycle of
                // greet, wander and greet.
                if (slgWalker.isReachTarget)
                {
                    stage = AskForWaterStages.eventHint;
                    showHint();
                }
                break;
            case AskForWaterStages.thanksPlayer:
                break;
            case AskForWaterStages.leaveTribe:
            case AskForWaterStages.cancelEvent:
                // Both exit stages call ending only after isInScreen, given a margin of 3, reports
                // the villager out of view.
                if (!CameraControl.isInScreen(villager.transform.position, 3))
                {
                    ending();
                }
                break;
        }
    }

    /// <summary>
    /// Stops walking, starts gossip, plays hello once and then loops idle, and restarts the
    /// 2.6-second greeting timer.
    /// </summary>
    private void showHint()
    {
        slgWalker.stop();
        slgPeople.startGossiping(gameObject);
        sAnim.state.SetAnimation(0, "action_hello", false);
        sAnim.state.AddAnimation(0, "idle_village", true, 0);
        movementTimer = 2.6f;
    }

    System.Collections.IEnumerator thanksPlayer()
    {
        //ready water
        slgWalker.stop();
        // The cup is spawned under the villager and pinned to the "arm_right" bone so it follows
        // the drink animation; it is destroyed after the drink.
        Transform cup = Instantiate(Resources.Load<Transform>("Tribe/Cup")) as Transform;
        cup.parent = transform;
        cup.localPosition = Vector3.zero;
        BoneFollower bFollower = cup.GetComponent<BoneFollower>();
        bFollower.skeletonRenderer = sAnim;
        bFollower.boneName = "arm_right";

        //start action_drink
        sAnim.state.SetAnimation(0, "action_drink", false);
        // The waits add up to 2 + 0.95 + 3.35 = 6.3 seconds before the event is completed.
        yield return new WaitForSeconds(2);

        //finish drinking
        SFXspeaker.play(gameObject, "random_water");
        sAnim.state.AddAnimation(0, "idle_village", true, 0);
        yield return new WaitForSeconds(0.95f);
        aiCtrl.disgustLevel -= 6;
        slgPeople.startGossiping(gameObject);
        Destroy(cup.gameObject);

        //play animation
        sAnim.state.SetAnimation(0, "action_happy_01", false);
        // Three happy_05 clips are queued after happy_01, the first with a -0.05 delay, and then
        // idle loops.
        sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
        sAnim.state.AddAnimation(0, "action_happy_05", false, 0);
        sAnim.state.AddAnimation(0, "action_happy_05", false, 0);
        sAnim.state.AddAnimation(0, "idle_village", true, 0);

        yield return new WaitForSeconds(3.35f);

        //complete event
        slgTribalManager.completeEvent(friend.memberId, false, 1);

        // Completion is reported before the stage changes. The villager then walks toward x -100
        // and gets the same off-screen ending as a cancel.
        stage = AskForWaterStages.leaveTribe;
        slgWalker.setTarget(-100, -1);
    }

    public void onTap(GameObject go)
    {
        // Taps outside the hint and walk stages are ignored, which also keeps the counter from
        // passing 2.
        if (stage != AskForWaterStages.eventHint && stage != AskForWaterStages.walk)
        {
            return;
        }
        //abort waiting time
        duration = -1;

        //thanks player
        ++tapCounter;
        // The first tap only restarts the greeting, which stops any walk; the second tap starts
        // thanksPlayer.
        if (tapCounter == 2)
        {
            stage = AskForWaterStages.thanksPlayer;
            StartCoroutine(thanksPlayer());
        }
        else
        {
            stage = AskForWaterStages.eventHint;
            showHint();
        }
    }

    public override void ending()
    {
        // Queues a fade-out AI before the base teardown runs.
        aiCtrl.addAI("AIfadeout");
        base.ending();
    }

    // ==
    //
    // static members
    //
    // ==

    public static bool isBootable(OneShotMerchant reward, SLGpeopleManager slgPeopleManager, SocialHub socialHub)
    {
        // Bootable only for a zero-cost reward of the friendlyPoint item type, and only when the
        // player has at least one friend for startEvent to pick.
        if (reward.itemID == (int)DatabaseManager.ItemType.friendlyPoint && reward.cost == 0)
        {
            if (socialHub.myFriendList.Count <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    public static SLGpeople startEvent(DatabaseManager dbManager, SLGtribalManager slgTribalManager, SLGpeopleManager slgPeopleManager, OneShotMerchant reward)
    {
        // The int overload of Random.Range excludes its upper bound, so any index in the friend
        // list can be picked.
        FriendInfoObject friend = dbManager.socialHub.myFriendList[Random.Range(0, dbManager.socialHub.myFriendList.Count)];
        People dummyPeople = new People(null, null, null);
        dummyPeople.rollAName();
        dummyPeople.rollAvatar();
        // The issuer is a new person with a rolled name and avatar, created at x -500 with the
        // friend's country.
        SLGpeople issuer = slgPeopleManager.instantiateSLGPeople(dummyPeople, -500, friend.country).slgPeople;
        issuer.villager.attachRandomBackpack();

        Vector3 pos = issuer.villager.transform.position;
        // Example: camera at x -3 gives a spawn x between tribalBoundary.xMin and -5. A camera at
        // x 0 or more gives a spawn x between xMin and 0. Either way the position is then moved to
        // the nearest off-screen spot, using 7.
        if (Camera.main.transform.position.x < 0)
        {
            pos.x = Random.Range(slgTribalManager.GetComponent<TribalManager>().tribalBoundary.xMin, Camera.main.transform.position.x - 2);
        }
        else
        {
            pos.x = Random.Range(slgTribalManager.GetComponent<TribalManager>().tribalBoundary.xMin, 0);
        }
        pos = CameraControl.nearestOffscreenPosition(pos, 7);
        issuer.villager.transform.position = pos;
        // Passes the 30-second limit, the friend as param[0] and 1f as the target x for begin.
        issuer.aiCtrl.setAI("AIaskForWater", 30, friend, 1f);

        return issuer;
    }

    private enum AskForWaterStages
    {
        eventHint,
        walk,
        thanksPlayer,
        leaveTribe,
        cancelEvent,
    }
}
