/*
 * Runs the master side of a lost-twins event that pairs with AIlostTwinsB on a spawned resident.
 * startEvent spawns both villagers and sets their AIs; begin reads the slave and friend from its
 * parameters, and waitForInit polls until the slave runs AIlostTwinsB, then calls initByMaster,
 * which releases the slave's own wait. The master walks to the front gate and idles with an event
 * bubble until the slave is tapped, which moves it to hooray, or its duration runs out, which
 * moves it to aborted. Both paths reach ending, which calls abort on the slave.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 迷路雙胞胎
/// </summary>
public class AIlostTwinsA : AIbase
{
    enum LostTwinsStages
    {
        uninitialized,
        eventHint,
        search,
        hooray,
        social,
        aborted
    }

    SLGdrager slgDrager;
    SLGtalker slgTalker;
    SLGwalker slgWalker;
    SkeletonAnimation sAnim;
    SLGpeople slave;
    AIlostTwinsB slaveAI;
    FriendInfoObject friend;
    /// <summary>
    /// Stays true unless the twins are found; ending reads it to pick AIfadeout when true or
    /// AIgoHome when false.
    /// </summary>
    bool giveUp = true;
    float endTime;
    LostTwinsStages stage;
    int currentMovement;
    float movementTimer;

    public override void begin(float duration, params object[] param)
    {
        base.begin(duration, param);
        slgDrager = slgPeople.slgDrager;
        slgTalker = slgPeople.slgTalker;
        slgWalker = slgPeople.slgWalker;
        sAnim = slgPeople.villager.sAnim;

        slave = param[0] as SLGpeople;
        friend = param[1] as FriendInfoObject;
        aiCtrl.gossipParams = new string[] { friend.name, slave.villager.name };
        endTime = Time.time + duration;
        
        UIEventListener eventListener = GetComponent<UIEventListener>();
        // Inserted at index 0 so this handler sits first in the tap list; ending removes it again.
        eventListener.OnTapDelegateList.Insert(0, onTap);
        slgDrager.dragLock = true;

        slgTalker.clear();
        StartCoroutine(waitForInit());
    }

    public override string getGossipGroupName()
    {
        return "AIlostTwinsA(" + stage.ToString() + ")";
    }

    private IEnumerator waitForInit()
    {
        while (true)
        {
            if (slave.aiCtrl.getCurrentAIname() == "AIlostTwinsB")
            {
                break;
            }
            yield return null;
        }
        slaveAI = slave.aiCtrl.getCurrentAI() as AIlostTwinsB;
        slaveAI.initByMaster(this);
        StartCoroutine(eventHintMovement());
    }

    private IEnumerator eventHintMovement()
    {
        stage = LostTwinsStages.eventHint;
        // Walks to 4.2 units left of the front gate, keeping the EventIssuer bubble shown, before
        // the idle loop starts.
        float x = (GameObject.Find("Managers").GetComponent<HouseManager>()).frontgate.transform.position.x - 4.2f;
        slgWalker.setTarget(x, -1);
        while (true)
        {
            if (slgTalker.currentDialogBubble == null)
            {
                slgTalker.say("EventIssuer");
            }
            if (slgWalker.isReachTarget)
            {
                break;
            }
            yield return null;
        }

        currentMovement = 0;
        movementTimer = 0;
        while (true)
        {
            if (slgTalker.currentDialogBubble == null)
            {
                slgTalker.say("EventIssuer");
            }
            if (stage == LostTwinsStages.hooray)
            {
                StartCoroutine(hoorayMovement());
                break;
            }
            // duration is the value begin received; onTap sets it to -1, which turns this timeout
            // off for the rest of the event.
            if (duration > 0f && Time.time > endTime)
            {
                StartCoroutine(abortedMovement());
                break;
            }

            movementTimer -= Time.deltaTime;
            if (movementTimer > 0f)
                {yield return null; continue;}
            movementTimer -= Time.deltaTime;
            if (movementTimer > 0f)
                {yield return null; continue;}

            // Adding 1 or 2 mod 3 always gives a different movement from the last one: after 0 the
            // next is 1 or 2, after 2 it is 0 or 1.
            currentMovement = (currentMovement + (Random.Range(0.0f, 1.0f) > 0.5f ? 1 : 2)) % 3;
            switch (currentMovement)
            {
                case 0:
                    if (sAnim.state.GetCurrent(0) == null || sAnim.state.GetCurrent(0).ToString() != "idle_village")
                    {
                        sAnim.state.SetAnimation(0, "idle_village", true); //set idle state
                    }
                    movementTimer = 0.1f;
                    break;
                case 1:
                    sAnim.state.SetAnimation(0, "action_hello", false);
                    sAnim.state.AddAnimation(0, "idle_village", true, -0.033f);
                    movementTimer = 2f;
                    break;
                case 2:
                    // Look for the twins... speaking of looking for things
                    stage = LostTwinsStages.search;
                    slgPeople.startGossiping(gameObject);
                    // stage is search only while startGossiping runs, so getGossipGroupName
                    // returns AIlostTwinsA(search) during it; eventHint is restored before the
                    // loop checks stage again.
                    stage = LostTwinsStages.eventHint;
                    sAnim.state.SetAnimation(0, "action_drink", false);
                    sAnim.state.AddAnimation(0, "idle_village", true, -0.033f);
                    movementTimer = 3f;
                    break;
            }
            // The pause after each movement is its base time plus a random roll, the neuroticism
            // value and 0.5, so a higher neuroticism means a longer wait.
            movementTimer += AIcontroller.normalRoll(0, 0f, 1f, -3f) + slgPeople.aiCtrl.neuroticism + 0.5f;

            yield return null;
        }
    }

    /// <summary>
    /// Called by the slave on tap; it acts only during eventHint, so a call in any other stage
    /// changes nothing.
    /// </summary>
    public void foundTwins()
    {
        if (stage == LostTwinsStages.eventHint)
        {
            stage = LostTwinsStages.hooray;
            giveUp = false;
        }
    }

    /// <summary>
    /// A tap on the master during eventHint disables the timeout and pushes the next movement 2.5
    /// seconds back.
    /// </summary>
    public void onTap(GameObject go)
    {
        if (stage == LostTwinsStages.eventHint)
        {
            duration = -1f;
            movementTimer += 2.5f;
        }
    }

    private IEnumerator hoorayMovement()
    {
        yield return null;

        slgTalker.clear();
        while (true)
        {
            // Waits until the slave, walking over in its own hooray phase, is within 0.7 units
            // along x.
            if (Mathf.Abs(slgPeople.villager.transform.position.x-slave.transform.position.x) < 0.7f)
                {break;}
            yield return null;
        }
        slgPeople.startGossiping(gameObject);

        sAnim.state.SetAnimation(0, "action_happy_01", false);
        sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
        sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
        sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
        sAnim.state.AddAnimation(0, "idle_village", true, 0f);
        yield return new WaitForSeconds(2.1f);

        slgTribalManager.completeEvent (friend.memberId, false, 1);   // complete resident event
        giveUp = false;
        StartCoroutine(socialMovement());
    }

    private IEnumerator socialMovement()
    {
        stage = LostTwinsStages.social;
        // The social phase lasts 30 to 50 seconds, with a random emote bubble every 1.5 to 3
        // seconds.
        movementTimer = Random.Range(30f, 50f);
        StartCoroutine(AIidle.idleAnim(slgPeople, new string[] { "action_happy_02", "action_happy_01", "action_happy_04", "action_happy_05" }, -1f));
        float chatTimer = Random.Range(1.5f, 3f);
        while (true)
        {
            movementTimer -= Time.deltaTime;
            if (movementTimer < 0f)
            {
                break;
            }

            chatTimer -= Time.deltaTime;
            if (chatTimer < 0f)
            {
                string[] contents = new string[] { "Gossiping1", "Gossiping2", "Gossiping3", "HappyBubble1", "HappyBubble2" };
                int r = Random.Range(0, contents.Length);
                slgTalker.say("emote:"+contents[r]);
                chatTimer = Random.Range(1.5f, 3f);
            }
            yield return null;
        }
        ending();
    }

    private IEnumerator abortedMovement()
    {
        yield return null;

        stage = LostTwinsStages.aborted;
        slgPeople.startGossiping(gameObject);

        slgTribalManager.giveUpEvent ();    // give up resident event

        // Walks far to the left and ends once the villager is outside the screen by the margin of
        // 2 passed to isInScreen.
        slgWalker.setTarget(-500f, -1);
        while (true)
        {
            if (!CameraControl.isInScreen(slgPeople.transform.position, 2f))
            {
                break;
            }
            yield return null;
        }
        ending();
    }

    public override void ending()
    {
        // giveUp is still true after an abort, so the villager fades out; after hooray it walks
        // home instead.
        if (giveUp)
        {
            aiCtrl.addAI("AIfadeout", -1f);
        }
        else
        {
            aiCtrl.addAI("AIgoHome", -1f);
        }
        GetComponent<UIEventListener>().OnTapDelegateList -= onTap;
        slgDrager.dragLock = false;
        // abort ends the slave only if it is in eventHint or social.
        slaveAI.abort();
        base.ending();
    }

    /// <summary>
    /// The event can start only for a zero-cost friendlyPoint reward, when the player has at least
    /// one friend and at least one resident lives in a house.
    /// </summary>
    public static bool isBootable(OneShotMerchant reward, SLGpeopleManager slgPeopleManager, SocialHub socialHub)
    {
        if (reward.itemID != (int)DatabaseManager.ItemType.friendlyPoint || reward.cost != 0)
        {
            return false;
        }
        if (socialHub.myFriendList.Count <= 0 || slgPeopleManager.getPeopleInHouses().Count < 1)
        {
            return false;
        }
        return true;
    }

    public static SLGpeople startEvent(
        DatabaseManager dbManager, 
        SLGtribalManager slgTribalManager, 
        SLGpeopleManager slgPeopleManager,
        OneShotMerchant reward 
    ) {
        var availableMembers = slgPeopleManager.getPeopleInHouses();
        if (availableMembers.Count < 1)
        {
            return null;
        }

        // Pick a Friend 
        var friends = dbManager.socialHub.myFriendList;
        // The friend list must be non-empty here, which isBootable checks.
        int idx = Random.Range(0, friends.Count);
        FriendInfoObject friend = friends[idx];

        // Example: with 6 houses, Random.Range(3.4, 10.2) puts x between -8.4 and -15.2 before it
        // is moved to the nearest offscreen spot.
        float x = -5f - Random.Range(3.4f, (dbManager.tribeInfo.houses.Count-3)*3.4f);
        Vector3 pos = new Vector3(x, slgPeopleManager.ground, slgPeopleManager.layer);
        pos = CameraControl.nearestOffscreenPosition(pos, 5f);
        var index = Random.Range(0, availableMembers.Count);
        var residentID = availableMembers[index];
        var slave = slgPeopleManager.instantiateTribePeople(residentID, pos.x).slgPeople;

        // Spawn a Friend AI with twin villager
        pos.x = slgTribalManager.GetComponent<TribalManager>().tribalBoundary.xMin - CameraControl.screenBoundary.width / 2f - 1f;
        var ppl = new People(slave.villager.data);  // copy constructor.. to avoid 2 persons w.  same id on the map
        var master = slgPeopleManager.instantiateSLGPeople(ppl, pos.x, friend.country).slgPeople;
        master.villager.attachRandomBackpack();

        // Turn friend AI into lost twins A AI
        master.aiCtrl.setAI("AIlostTwinsA", 40f, slave, friend);

        // Turn the villager AI into lost twins B AI
        slave.aiCtrl.addAI("AIlostTwinsB", -1f);

        return master;
    }
}
