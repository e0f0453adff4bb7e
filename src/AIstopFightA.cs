/*
 * Runs the leading villager in a stop-the-fight event. startEvent spawns two house residents
 * offscreen: this one with AIstopFightA and its partner with AIstopFightB. Once the partner's AI
 * is running, the pair link through initByMaster, and this side plays fight gestures while the
 * player taps the partner until its count reaches zero. If the time limit passes with no tap, both
 * leave and the event is given up. Success leads to cheering, a one-shot merchant dialog, and a
 * thanks or blame outcome reported to the tribal manager.
 */
using UnityEngine;
using System.Collections;

public class AIstopFightA : AIbase
{
    #region Fields
    WindowManager windowManager;

    SLGdrager slgDrager;
    SLGtalker slgTalker;
    SLGwalker slgWalker;
    SkeletonAnimation sAnim;

    SLGpeople slave;
    AIstopFightB slaveAI;
    float endTime;
    StopFightMasterStages stage;
    float movementTimer;
    int hitCounter;
    /// <summary>
    /// Stays true unless the merchant dialog opens, so on every other path ending reports the event
    /// as given up.
    /// </summary>
    bool giveUp = true;

    int uiResult;
    OneShotMerchant reward;
    #endregion

    public AIstopFightA()
    {
    }

    public override void begin(float duration, params object[] param)
    {
        base.begin(duration, param);

        windowManager = WindowManager.getRuntime();

        slgDrager = slgPeople.slgDrager;
        slgTalker = slgPeople.slgTalker;
        slgWalker = slgPeople.slgWalker;
        sAnim = slgPeople.villager.sAnim;

        slave = param[0] as SLGpeople;
        reward = param[1] as OneShotMerchant;

        // Supplies the reward item's name as the gossip parameter.
        aiCtrl.gossipParams = new string[] { DatabaseManager.getRuntime().getItemName(reward.itemID) };
        // An absolute deadline, checked in the hint loop only while duration stays positive.
        endTime = Time.time + duration;

        UIEventListener eventListener = GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList.Insert(0, onTap);
        slgDrager.dragLock = true;
        slgTalker.clear();

        StartCoroutine(waitForInit());
    }

    public override string getGossipGroupName()
    {
        return "AIstopFightA(" + stage.ToString() + ")";
    }

    /// <summary>
    /// Waits until the partner's controller reports AIstopFightB as its current AI, so initByMaster
    /// reaches that instance.
    /// </summary>
    IEnumerator waitForInit()
    {
        while (true)
        {
            if (slave.aiCtrl.getCurrentAIname() == "AIstopFightB")
                break;

            yield return null;
        }

        slaveAI = slave.aiCtrl.getCurrentAI() as AIstopFightB;
        slaveAI.initByMaster(this);
        faceToTarget(slave.transform);

        StartCoroutine(eventHintMovement());
    }

    IEnumerator eventHintMovement()
    {
        stage = StopFightMasterStages.eventHint;

        movementTimer = 0f;
        hitCounter = 3;

        while (true)
        {
            // Shows the merchandise bubble again whenever none is displayed.
            if (slgTalker.currentDialogBubble == null)
                slgTalker.say("Merchandise", -1f);

            // give up?
            if (duration > 0f && Time.time > endTime)
            {
                // Any tap on either villager sets duration to -1, which turns off this timeout for
                // the rest of the event.
                StartCoroutine(abortedMovement());
                break;
            }

            // all hit, say hooray!
            if (hitCounter == 0)
            {
                StartCoroutine(hoorayMovement());
                break;
            }

            movementTimer -= Time.deltaTime;
            if (movementTimer <= 0f)
            {
                // Integer Range excludes the max, so rank is 0 or 1 with even odds. A 1 waves and
                // then loops the hit pose (1.83 s base); a 0 loops the hit pose alone (0.86 s
                // base).
                int rank = Random.Range(0, 2);

                if (rank == 1)
                {
                    sAnim.state.SetAnimation(0, "action_hello", false);
                    sAnim.state.AddAnimation(0, "action_hitten", true, 0f);
                    movementTimer = 1.83f;
                }
                else
                {
                    sAnim.state.SetAnimation(0, "action_hitten", true);
                    movementTimer = 0.86f;
                }

                // A random roll, neuroticism and 0.5 are added to the pause; for example, a 0.86
                // base, a roll of 0 and neuroticism 0.4 give 1.76 s before the next gesture.
                movementTimer += AIcontroller.normalRoll(0, 0f, 1f, -3f) + slgPeople.aiCtrl.neuroticism + 0.5f;
            }

            yield return null;
        }
    }

    /// <summary>
    /// The partner calls this on each counted tap with its remaining count; copying it here is how
    /// the hint loop sees the count reach zero.
    /// </summary>
    public void clickOnSlave(int hitCounter)
    {
        if (stage == StopFightMasterStages.eventHint)
        {
            this.hitCounter = hitCounter;
            duration = -1f;

            // Picks 1–4, one of four fight clips.
            int index = Random.Range(1, 5);
            sAnim.state.SetAnimation(0, "action_fight_0" + index.ToString(), false);
            sAnim.state.AddAnimation(0, "idle_village", true, 0f);

            // Holds off the gesture loop for 1.01 s so the punch can play; hoorayMovement also
            // waits out this timer.
            movementTimer = 1.01f;              
        }
    }

    public void onTap(GameObject go)
    {
        if (stage == StopFightMasterStages.eventHint)
            duration = -1f;
    }

    /// <summary>
    /// Waits out the last punch timer while counting t, then waits the rest of 2.5 s, so cheering
    /// starts about 2.5 s after the final hit; for example, t = 1.01 leaves 1.49 s.
    /// </summary>
    IEnumerator hoorayMovement()
    {
        stage = StopFightMasterStages.hooray;

        slgTalker.clear();
        float t = 0f;

        while (true)
        {
            movementTimer -= Time.deltaTime;
            t +=  Time.deltaTime;
            if (movementTimer < 0f)
                break;

            yield return null;
        }

        // wait for a while
        yield return new WaitForSeconds(2.5f - t);
        slgPeople.startGossiping(gameObject);

        sAnim.state.SetAnimation(0, "action_happy_01", false);
        sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
        sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
        sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
        sAnim.state.AddAnimation(0, "idle_village", true, 0f);

        yield return new WaitForSeconds(2.1f);

        StartCoroutine(sellingMovement());
    }

    IEnumerator sellingMovement()
    {
        stage = StopFightMasterStages.selling;

        // From here on ending won't call giveUpEvent, since the outcome is reported through
        // completeEvent.
        giveUp = false;
        windowManager.open("menuDialogs", MenuDialogs.MenuDialogEntry.oneShotMerchant, slgPeople, aiCtrl.getCurrentGossip(), reward);
        uiResult = -1;

        while (true)
        {
            // Exits when uiEventEnds stores a positive result or the window closes; a result of
            // zero or less, or closing without one, leads to the blame path.
            if (uiResult > 0)
                break;
            
            if (!windowManager.isShowing())
                break;

            yield return null;
        }

        if (uiResult > 0)
            StartCoroutine(thanksPlayerMovement());
        else
            StartCoroutine(blamesPlayerMovement());
    }

    /// <summary>
    /// Results that arrive in any other stage are ignored.
    /// </summary>
    public override void uiEventEnds(int result)
    {
        if (stage == StopFightMasterStages.selling)
            uiResult = result;
    }

    IEnumerator thanksPlayerMovement()
    {
        stage = StopFightMasterStages.thanksPlayer;

        sAnim.state.SetAnimation(0, "action_happy_01", false);
        sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
        sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
        sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
        sAnim.state.AddAnimation(0, "idle_village", true, 0f);

        yield return new WaitForSeconds(0.85f);
        slgPeople.startGossiping(gameObject);

        yield return new WaitForSeconds(2.5f);

        // Reports success, passing the dialog's result as the chosen option.
        slgTribalManager.completeEvent(0, true, uiResult);
        ending();
    }

    IEnumerator blamesPlayerMovement()
    {
        stage = StopFightMasterStages.blamesPlayer;

        slgPeople.startGossiping(gameObject);

        yield return new WaitForSeconds(2.5f);

        slgTribalManager.completeEvent(0, false, 1); // 1; means the option of being blamed!
        ending();
    }

    /// <summary>
    /// Tells the partner to abort, walks 4 units left and ends once the target is reached; giveUp
    /// is still true here, so ending gives the event up.
    /// </summary>
    IEnumerator abortedMovement()
    {
        stage = StopFightMasterStages.aborted;
        slaveAI.onAbort();

        // run away
        slgWalker.setTarget(slgPeople.villager.transform.position.x - 4f, 3);
        slgTalker.clear();

        while (true)
        {
            if (slgWalker.isReachTarget)
                break;

            yield return null;
        }

        ending();
    }

    public override void ending()
    {
        if (giveUp)
            slgTribalManager.giveUpEvent();

        GetComponent<UIEventListener>().OnTapDelegateList -= onTap;
        slgDrager.dragLock = false;
        slgTalker.say(string.Empty, -1f);

        // Queues a 0.5 s AIhesitate to run after this AI.
        aiCtrl.addAI("AIhesitate", 0.5f);

        base.ending();
    }

    #region Methods of SLGEventManager
    /// <summary>
    /// The event can start only with a reward that isn't friendly points and with at least two
    /// villagers in houses.
    /// </summary>
    public static bool isBootable(OneShotMerchant reward, SLGpeopleManager slgPeopleManager, SocialHub socialHub)
    {
        if (reward == null)
            return false;

        if (reward.itemID == (int)DatabaseManager.ItemType.friendlyPoint)
            return false;

        var people = slgPeopleManager.getPeopleInHouses();
        var nr = people.Count;
        if (nr < 2)
            return false;

        return true;
    }

    public static SLGpeople startEvent(DatabaseManager dbManager, SLGtribalManager slgTribalManager, SLGpeopleManager slgPeopleManager, OneShotMerchant reward)
    {
        var people = slgPeopleManager.getPeopleInHouses();
        var nr = people.Count;
        if (nr < 2)
            return null;

        // bring in new villager(s)
        float posX = -5f - UnityEngine.Random.Range(3.4f, (dbManager.tribeInfo.houses.Count - 2) * 3.4f);
        Vector3 pos = new Vector3(posX, slgPeopleManager.ground, slgPeopleManager.layer);
        pos = CameraControl.nearestOffscreenPosition(pos, 5f); // 5f; offscreen threshold
        
        int first, second;
        first = UnityEngine.Random.Range(0, nr);
        // With at least two residents, (first + 1) % nr always picks a different index; for
        // example, nr = 3 and first = 2 give second = 0.
        second = (first + 1) % nr;

        // Replaces the list positions with the entries stored there, which are what
        // instantiateTribePeople receives.
        first = people[first];
        second = people[second];

        SLGpeople slgPeople1 = slgPeopleManager.instantiateTribePeople(first, pos.x - 0.3f).slgPeople;
        SLGpeople slgPeople2 = slgPeopleManager.instantiateTribePeople(second, pos.x + 0.3f).slgPeople;

        // The leader gets a 30 s limit, with the partner and reward as param[0] and param[1]; the
        // partner has no limit and waits to be linked.
        slgPeople1.aiCtrl.addAI("AIstopFightA", 30f, slgPeople2, reward);
        slgPeople2.aiCtrl.addAI("AIstopFightB", -1f);

        return slgPeople1;
    }
    #endregion

    private enum StopFightMasterStages
    {
        uninitialized = 0,
        eventHint,
        hooray,
        selling,
        thanksPlayer,
        blamesPlayer,
        aborted,
    }
}
