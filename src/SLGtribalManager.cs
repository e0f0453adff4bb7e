using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SLGtribalManager : MonoBehaviour
{
    // ---- fields and constructors

    // The spawn/event times below are how many seconds they take to complete a full loop on the stage
    //
    // param: time to spawn npc
    private const float spawnTime = 20;

    // param: time to issue an event
    private const float eventTime = 50;
    private const float eventTimeVariant = 10;

    // param: time to expire ghostfire
    private const float ghostfireExpire = 30;

    // managers
    private DatabaseManager dbManager;
    private WindowManager windowManager;
    private TribalManager tribalManager;
    private SLGHouseManager slgHouseManager;
    private SLGpeopleManager slgPeopleManager;

    // NPCs
    private enum NPC
    {
        dog, cat, stone, sandwichman
    }

    // Events
    public enum TribalEventType
    {
        beeAttack = 1,      // simulated event
        lostDog = 2,        // npc 
        lostCat = 3,        // npc
        stopThief = 4,      // fetch & deliver
        stopFighting = 5,   // simulated event
        cleanUp = 6,        // simulated event

        // npc craft request
        lostTwins = 7,
        firstAid = 8,
        askForWater = 9,
        lostBasket = 10,
        breakTheRock = 11,

        wolfAttack = 12,
        hogAttack = 13,

        // event interaction, +200 reward
        stopSpy = 14,

        // event interaction, +300 reward
        travelingSales = 15
    }

    // This class is for making changing the open& close method of the events easier. To adding new events, simply add more entries 
    // to eventSettings collection, and write the event's open&close methods in the ending part of this class.
    private class TribalEventUtility
    {
        // delegates
        public delegate bool IsBootable(
            OneShotMerchant reward,
            SLGpeopleManager slgPeopleManager,
            SocialHub socialHub);
        public delegate SLGpeople StartEvent(
            DatabaseManager dbManager,
            SLGtribalManager slgTribalManager,
            SLGpeopleManager slgPeopleManager,
            OneShotMerchant reward);

        public IsBootable isBootable;
        public StartEvent startEvent;

        // constructor
        public TribalEventUtility(IsBootable isBootable, StartEvent startEvent)
        {
            this.isBootable = isBootable;
            this.startEvent = startEvent;
        }
    }

    /// <summary>
    /// Keys must match TribalEventType values, because selectEventType and issueTribalEvent look
    /// events up through this map.
    /// </summary>
    private Dictionary<TribalEventType, TribalEventUtility> eventSettings = new Dictionary<TribalEventType, TribalEventUtility>
        {
            {
                TribalEventType.beeAttack, 
                new TribalEventUtility(AIbeeAttack.isBootable, AIbeeAttack.startEvent)
            },

            {
                TribalEventType.lostDog, 
                new TribalEventUtility(AIlostDog.isBootable, AIlostDog.startEvent)
            },

            {
                TribalEventType.lostCat, 
                new TribalEventUtility(AIlostCat.isBootable, AIlostCat.startEvent)
            },

            {
                TribalEventType.stopThief, 
                new TribalEventUtility(AIstopThief.isBootable, AIstopThief.startEvent)
            },

            {
                TribalEventType.askForWater, 
                new TribalEventUtility(AIaskForWater.isBootable, AIaskForWater.startEvent)
            },

            {
                TribalEventType.stopFighting, 
                new TribalEventUtility(AIstopFightA.isBootable, AIstopFightA.startEvent)
            },

            {
                TribalEventType.cleanUp, 
                new TribalEventUtility(AIcleanUpA.isBootable, AIcleanUpA.startEvent)
            },

            {
                TribalEventType.lostTwins, 
                new TribalEventUtility(AIlostTwinsA.isBootable, AIlostTwinsA.startEvent)
            },

            {
                TribalEventType.firstAid, 
                new TribalEventUtility(AIfirstAid.isBootable, AIfirstAid.startEvent)
            },

            {
                TribalEventType.lostBasket, 
                new TribalEventUtility(AIlostBasket.isBootable, AIlostBasket.startEvent)
            },

            {
                TribalEventType.breakTheRock, 
                new TribalEventUtility(AIbreakTheRock.isBootable, AIbreakTheRock.startEvent)
            },

            {
                TribalEventType.wolfAttack, 
                new TribalEventUtility(AIwolfAttack.isBootable, AIwolfAttack.startEvent)
            },

            {
                TribalEventType.hogAttack, 
                new TribalEventUtility(AIhogAttack.isBootable, AIhogAttack.startEvent)
            },

            {
                TribalEventType.stopSpy, 
                new TribalEventUtility(AIstopSpy.isBootable, AIstopSpy.startEvent)
            },

            {
                TribalEventType.travelingSales, 
                new TribalEventUtility(AItravelingSales.isBootable, AItravelingSales.startEvent)
            }
        };

    // tribalization
    private float spawnTimer = 5;
    /// <summary>
    /// The first NPC spawn comes 5 seconds after start, and after that it follows the spawnTime
    /// cycle.
    /// </summary>
    private bool pauseSpawn = false;

    // assets
    private Transform dogPrefab;
    private Transform catPrefab1;
    private Transform catPrefab2;
    private Transform stonePrefab;
    private Transform sandwichmanPrefab;

    // id: 1
    private Dog dog;

    // id: 2
    private Cat cat;

    // id: 3
    private SLGpeople stone;

    // id: 4
    private Sandwichman sandwichman;
    
    // used to compensate for the offset introduced by hiding NPCs
    private bool isNPCshowing = true;
    
    private float eventTimer = eventTime;
    private bool pauseEvent = false;

    // current event type, value of TribalEventType
    private int currentEventType;
    public OneShotMerchant currentEventReward;
    public SLGpeople eventIssuer;

    private float ghostfireTimer = 0;
    private bool harvestingGhostfire = false;
    private bool pauseHarvestCountdown = false;
    private List<SLGghostfire> ghostfires = new List<SLGghostfire>();
    private List<SLGBigGhostFire> bigGhostFires = new List<SLGBigGhostFire>();
    private List<SLGfireAndDirt> dirtsAndFires = new List<SLGfireAndDirt>();
    
    // ---- public methods
    public void initialize(TribalManager tribalManager)
    {
        // managers
        this.dbManager = DatabaseManager.getRuntime();
        this.windowManager = WindowManager.getRuntime();
        this.tribalManager = tribalManager;
        this.slgHouseManager = tribalManager.GetComponent<SLGHouseManager>();
        this.slgPeopleManager = tribalManager.GetComponent<SLGpeopleManager>();
        
        // npcs must be loaded after the managers are ready
        loadNPCs();

        // bidding man
        spawnSandwichman();
    }

    // ---- overridden methods
    private void Update()
    {
        banishAllDeadVillagers();
        
        // check if we need to harvest the ghostfires
        if (!pauseHarvestCountdown && ghostfires.Count > 0 && !harvestingGhostfire)
        {
            ghostfireTimer += Time.deltaTime;
            // The automatic harvest starts about ghostfireExpire (30) seconds after the first
            // small fire appears and is centred on the camera.
            if (ghostfireTimer > ghostfireExpire)
            {
                harvestAllGhostfire(Camera.main.transform.position.x);
            }
        }
        
        // check if we need to spawn a random npc
        if (pauseSpawn == false)
        {
            spawnTimer -= Time.deltaTime;
            if (spawnTimer < 0)
            {
                spawnNPCbyRandom();
                // The next spawn comes after 16 to 24 seconds, which is spawnTime scaled by 0.8 to
                // 1.2.
                spawnTimer = spawnTime * Random.Range(0.8f, 1.2f);
            }
        }

        // check if we need to issue an event
        if (pauseEvent == false && currentEventReward == null)
        {
            eventTimer -= Time.deltaTime;
            if (eventTimer < 0)
            {
                // While a window is open, the event is put off by 5 seconds instead of starting
                // under the UI.
                if (windowManager.isShowing())
                {
                    eventTimer += 5;
                }
                else
                {
                    // start a new event
                    StopCoroutine("issueTribalRandomEvent");
                    StartCoroutine("issueTribalRandomEvent");
                }
            }
        }
    }

    public void banishAllDeadVillagers()
    {
        List<int> deadPeople = null;
        foreach (People people in tribalManager.tribe.people)
        {
            // A villager is removed only when stamina is at or below zero, the exhausted time is
            // longer than the configured keep time, and nobody is healing them.
            if (people.stamina <= 0 && (DatabaseManager.now - people.staminaUpdateTime > dbManager.peopleStaminaExhaustedKeepTime) && !dbManager.tribeInfo.isHealingSomeone(people.id))
            {
                if (deadPeople == null)
                {
                    deadPeople = new List<int>();
                }
                
                deadPeople.Add(people.id);
            }
        }

        // No coroutine is started and no villager is touched when nobody qualifies.
        if (deadPeople == null || deadPeople.Count <= 0)
        {
            return;
        }
        
        // The server deletion is started first. The local house, toast and mission updates then
        // follow for each id in the same frame.
        StartCoroutine(dbManager.deleteStaminaExhaustedPeople(deadPeople.ToArray()));
        for (int i = 0; i < deadPeople.Count; i++)
        {
            print("SLGtribalManager: remove dead villager with ID " + deadPeople[i].ToString());
            // The id comes from the same tribe list, so the lookup finds the villager that was
            // collected above.
            People people = tribalManager.tribe.people.Find(x => x.id == deadPeople[i]);
            slgHouseManager.movePeople(people, null, true);
            windowManager.naviBars.toastNaviBar.addPeopleLeaveMessage(people);

            dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.abandonHealing, 1);
        }
    }

    // ---- local methods
    private void loadNPCs()
    {
        dogPrefab = Resources.Load<Transform>("Tribe/Dog");
        catPrefab1 = Resources.Load<Transform>("Tribe/Cat_01");
        catPrefab2 = Resources.Load<Transform>("Tribe/Cat_02");
        stonePrefab = Resources.Load<Transform>("Tribe/NPC_Stone");
        sandwichmanPrefab = Resources.Load<Transform>("Tribe/Sandwichman");
    }

    private void spawnNPCbyRandom()
    {
        // Only stone and sandwichman are offered here. Dog and cat appear only through spawnDog or
        // spawnCat being called directly.
        List<NPC> availableNPClist = new List<NPC>();

        // id: 3
        if (stone == null) availableNPClist.Add(NPC.stone);
        // id: 4
        if (sandwichman == null) availableNPClist.Add(NPC.sandwichman);
        
        // Nothing spawns while both NPCs already exist. The timer still resets.
        if (availableNPClist.Count == 0) return;
        int target = Random.Range(0, availableNPClist.Count);

        switch (availableNPClist[target])
        {
            case NPC.dog:
                spawnDog();
                break;
            case NPC.cat:
                spawnCat();
                break;
            case NPC.stone:
                spawnStone();
                break;
            case NPC.sandwichman:
                spawnSandwichman();
                break;
        }
    }

    // ---- getters

    public Dog spawnDog()
    {
        if(dog == null)
        {
            Vector3 pos = new Vector3(Random.Range(tribalManager.tribalBoundary.xMin + eventTimeVariant, 0), tribalManager.ground, slgPeopleManager.currentZlayer);
            pos = CameraControl.nearestOffscreenPosition(pos, 1f);
            dog = (Instantiate(dogPrefab, pos, Quaternion.identity) as Transform).GetComponent<Dog>();
            dog.initialize();
        }
        return dog;
    }

    public Cat spawnCat()
    {
        if (cat == null)
        {
            Vector3 pos = new Vector3(Random.Range(tribalManager.tribalBoundary.xMin + eventTimeVariant, 0), tribalManager.ground, slgPeopleManager.currentZlayer);
            pos = CameraControl.nearestOffscreenPosition(pos, 1f);
            cat = (Instantiate((Random.Range(0, 2) == 0 ? catPrefab1 : catPrefab2), pos, Quaternion.identity) as Transform).GetComponent<Cat>();
            cat.initialize();
        }
        return cat;
    }

    public SLGpeople spawnStone()
    {
        if(stone == null)
        {
            // This depends on a scene object named exactly "Totem(Clone)". The stone appears
            // within 3.5 units of it on either side.
            Vector3 totemPos = GameObject.Find("Totem(Clone)").transform.position;
            Vector3 pos = new Vector3(Random.Range(-3.5f, 3.5f) + totemPos.x, tribalManager.ground, slgPeopleManager.currentZlayer);

            // The SLGpeople component sits on a child named "SLGPeople", and its Villager sits on
            // the prefab root.
            stone = (Instantiate(stonePrefab, pos, Quaternion.identity) as Transform).Find("SLGPeople").GetComponent<SLGpeople>();
            
            // initialize the people, set states
            stone.initialize(stone.transform.parent.GetComponent<Villager>(), tribalManager);
            // The AI queue runs fade in, then the stone behaviour, then fade out. setAI must come
            // first so the queue starts empty.
            stone.aiCtrl.setAI("AIfadein", -1);
            stone.aiCtrl.addAI("AInpcStone", -1);
            stone.aiCtrl.addAI("AIfadeout", -1);
        }
        return stone;
    }

    public Sandwichman spawnSandwichman()
    {
        if (sandwichman == null)
        {
            Vector3 pos = new Vector3(Random.Range(-4, 4), tribalManager.ground, slgPeopleManager.currentZlayer);
            // The sandwichman is pushed to the nearest off-screen point so it walks in rather than
            // popping into view.
            pos = CameraControl.nearestOffscreenPosition(pos, 1.6f);
            sandwichman = (Instantiate(sandwichmanPrefab, pos, Quaternion.identity) as Transform).GetComponent<Sandwichman>();
            sandwichman.initialize();
        }
        return sandwichman;
    }

    /// <summary>
    /// Shows all TribalEvent NPCs if they're hidden
    /// </summary>
    public void showNPCs()
    {
        // The isNPCshowing guard keeps the z offset from being applied twice. Show and hide must
        // stay paired so positions return to where they were.
        if (isNPCshowing) return;
        isNPCshowing = !isNPCshowing;
        
        pauseSpawn = false;
        // NPCs are moved along z by eventTime (50) to hide or show them, and are never disabled.
        // Spawning is paused while they are hidden.
        if (cat != null) cat.transform.position += Vector3.forward * eventTime;
        if (dog != null) dog.transform.position += Vector3.forward * eventTime;
        if (stone != null) stone.villager.transform.position += Vector3.forward * eventTime;
        if (sandwichman != null) sandwichman.transform.position += Vector3.forward * eventTime;

    }

    /// <summary>
    /// Hides all TribalEvent NPCs if they're shown
    /// </summary>
    public void hideNPCs()
    {
        if (!isNPCshowing) return;
        isNPCshowing = !isNPCshowing;

        pauseSpawn = true;
        if (cat != null) cat.transform.position += Vector3.back * eventTime;
        if (dog != null) dog.transform.position += Vector3.back * eventTime;
        if (stone != null) stone.villager.transform.position += Vector3.back * eventTime;
        if (sandwichman != null) sandwichman.transform.position += Vector3.back * eventTime;
    }

    private IEnumerator issueTribalRandomEvent()
    {
        // The timer is reset before waiting on the server, so the next event is already 40 to 60
        // seconds away.
        resetEventTimer();
        // The server reply sets currentEventReward. Update's null check on it then blocks further
        // issues until the event ends.
        yield return StartCoroutine(dbManager.startTribalEvent(x => currentEventReward = x));
        
        // select an event by event type, then let the event takes over the procedures.
        currentEventType = selectEventType(currentEventReward);
        // When no event is bootable, the reward is cleared so a later event can still be issued.
        if (currentEventType < 0)
        {
            currentEventReward = null;
            yield break;
        }
        
        // the event is issued after the start has been validated
        eventIssuer = eventSettings[(TribalEventType)currentEventType].startEvent(dbManager, this, slgPeopleManager, currentEventReward);
    }
    
	/// <summary>
	/// This issues the given type without the bootable check and needs that type to be present in
	/// eventSettings.
	/// </summary>
	public IEnumerator issueTribalEvent(TribalEventType type)
    {
        resetEventTimer();
        yield return StartCoroutine(dbManager.startTribalEvent(x => currentEventReward = x));

        // select an event by event type, then let the event takes over the procedures.
        currentEventType = (int)type;
        
        // the event is issued after the start has been validated
        eventIssuer = eventSettings[(TribalEventType)currentEventType].startEvent(dbManager, this, slgPeopleManager, currentEventReward);
    }
    
    /// <summary>
    /// Select an event that will be issued next time from server-side validated candidates.
    /// </summary>
    /// <returns>
    /// The index of selected event.
    /// </returns>
    /// <param name='reward'>
    /// The reward of the event.
    /// </param>
    private int selectEventType(OneShotMerchant reward)
    {
        // narrow down the eligible events against user status
        List<TribalEventType> bootableEvents = new List<TribalEventType>();
        foreach (var item in eventSettings)
        {
            // Each event decides its own eligibility from the reward, the people manager and
            // social state.
            if (item.Value.isBootable(reward, slgPeopleManager, dbManager.socialHub))
            {
                bootableEvents.Add(item.Key);
            }
        }
        
        // if the narrowed down list is empty then there's no event to issue, return the error value.
        if (bootableEvents.Count <= 0) return -1;
        
        // pick one of the eligible events at random
        return (int)bootableEvents [Random.Range(0, bootableEvents.Count)];
    }

    private void resetEventTimer()
    {
        // The float Random.Range includes both ends, giving a delay between 40 and 60 seconds.
        eventTimer = Random.Range(40f, 60f);
    }

    /// <summary>
    /// Closes the current event.
    /// </summary>
    /// <param name='friendID'>
    /// friendID: the ID of friend who the player is interacting with this time
    /// </param>   
    /// <param name='acceptBuying'>
    /// acceptBuying: last user action during processing the event. effective only when the item type
    /// offered by the event is dinosaur package.
    /// </param>    
    /// <param name='resourceType'> 
    /// resourceType: used only for dragon fire trial to send the elementID back to the server.
    /// </param>
	public void completeEvent(int friendID, bool acceptBuying, int resourceType)
    {
        // currentEventType still holds the event being closed here, since the server call is made
        // before the local state is cleared.
        StartCoroutine(dbManager.endTribalEvent(
                    friendID, currentEventType, acceptBuying, resourceType));
        dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderExecutedHelpEvent, 1);

        // friendly points are given at event termination only for rewards of item type 4.
        if (currentEventReward.itemID == 4)
            dbManager.tribeInfo.addFriendlyPoint(currentEventReward.amount);

        // clean up all object of this event on the client side
        currentEventReward = null;
        eventIssuer = null;
        resetEventTimer();

        // sfx
        SFXspeaker.play(gameObject, "randomevent_done", 0.5f);
    }

    /// <summary>
    /// Closes the current event.
    /// </summary>
    public void giveUpEvent()
    {
        // clean up all object of this event on the client side
        currentEventReward = null;
        eventIssuer = null;
        resetEventTimer();        
    }

    public void pauseTribalEvent()
    {
        pauseEvent = true;
    }

    public void resumeTribalEvent()
    {
        pauseEvent = false;
    }
    
    /// <summary>
    /// Creates ghost fires and dirty things on the ground when a peak-PvP soul is sacrificed.
    /// working on multiple tower defence
    /// </summary>
    public void createGhostFire()
    {
        // preload assets of fires
        Transform ghostfirePrefab = Resources.Load<Transform>("Tribe/Ghostfire");
        Transform bigGhostfirePrefab = Resources.Load<Transform>("Tribe/BigGhostfire");
        
        Transform[] dirts = {
            Resources.Load<Transform>("Tribe/Dirt01"),
            Resources.Load<Transform>("Tribe/Dirt02"),
            Resources.Load<Transform>("Tribe/Dirt03"),
            Resources.Load<Transform>("Tribe/Dirt04"),
            Resources.Load<Transform>("Tribe/Shit")
        };

        Transform[] fireNDirts = {
            Resources.Load<Transform>("Tribe/VillageFire01"),
            Resources.Load<Transform>("Tribe/VillageFire02"),
            Resources.Load<Transform>("Tribe/VillageFire03")
        };

        // defenceReports are already sorted by descending order due to db implementation
        for (int i = 0; i < dbManager.mailbox.defenceReports.Count; i++)
        {
                // defencereport.message stores the pvp ID of the defenceReport.
                // pvpID will be used for searching the matched pvpLog
                int pvpID = System.Convert.ToInt32(dbManager.mailbox.defenceReports[i].message);
                
                // Find the corresponding pvpLog legitimated by the pvpID, in the raid logs first, then in the rank logs.
                // The pvpLog contains battle result, resolved ghostfires and other stuffs.
                PvPlogSummaryInfoObject pvpInfoObject = dbManager.pvpDefenderRaidLogs.Find(x => x.pvpID == pvpID);
                // Raid logs are searched first, then rank logs, and reports with no matching log
                // are skipped.
                if (pvpInfoObject == null)
                {
                    pvpInfoObject = dbManager.pvpDefenderRankLogs.Find(x => x.pvpID == pvpID);
                }

                if (pvpInfoObject != null && pvpInfoObject.ghostfires.Count > 0)
                {
                    float posX;
                    
                    // create ghost fire from server response data
                    // first ghostfire for a peak is the BIG one
                    posX = pvpInfoObject.ghostfires[0];
                    Transform bgfTrans = Instantiate(bigGhostfirePrefab, new Vector3(posX, tribalManager.ground, -3), Quaternion.identity) as Transform;
                    SLGBigGhostFire bgFire = bgfTrans.GetComponent<SLGBigGhostFire>();
                    // Any result other than Win shows as Lose.
                    bgFire.initialize(pvpInfoObject.result == SLGBigGhostFire.BattleResult.Win ? SLGBigGhostFire.BattleResult.Win : SLGBigGhostFire.BattleResult.Lose) ;
                    
                    // Load battle opponent's photo from server, stored in the battle log.
                    if (pvpInfoObject.opponentImage.Contains("https://"))
                    {
                        bgFire.setImageSizeHaveFBImage(true);
                        dbManager.socialHub.getFBimage(pvpInfoObject.opponentImage, delegate(Sprite x)
                        {
                            bgFire.imageRenderer.sprite = x;
                        });
                    }
                    else
                    {
                        bgFire.setImageSizeHaveFBImage(false);
                        bgFire.setFBImage(Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + pvpInfoObject.dinoSkinID.ToString("00000")));
                    }
                    
                    bigGhostFires.Add(bgFire);

                    // following the d'wau' forks of ghost fires
                    for (int j = 1; j < pvpInfoObject.ghostfires.Count; j++)
                    {
                        posX = pvpInfoObject.ghostfires[j];
                        
                        // first ghostfire for a peak is the big
                        if (j == 0) continue;

                        Transform gfTrans = Instantiate(ghostfirePrefab, new Vector3(posX, tribalManager.ground, -3), Quaternion.identity) as Transform;
                        SLGghostfire gFire = gfTrans.GetComponent<SLGghostfire>();
                        gFire.initialize();
                        ghostfires.Add(gFire);
                    }
                    
                    // clean up the server date since we have set them up
                    pvpInfoObject.ghostfires.Clear();
                }
        }
        
        // if no ghostfire, nothing to do
        if (ghostfires.Count + bigGhostFires.Count <= 0) return;
        
        // re-arrange the ghost fire positions
        
        // sort ghostfire list from left to right
        ghostfires.Sort(delegate (SLGghostfire x, SLGghostfire y) 
        {
            return x.transform.position.x.CompareTo(y.transform.position.x);
        });
        
        // Big fires at the same x, within 0.1, form a series. Each later one steps 0.2 further
        // left of the series start, so three fires at x=5 end up at 5, 4.8 and 4.6. A fire farther
        // away starts a new series.
        float serialStartPosX = bigGhostFires[0].transform.position.x;
        int nstep = 0;
        for (int i = 1; i < bigGhostFires.Count; i++)
        {
            Transform t = bigGhostFires[i].transform;
            if (Mathf.Abs(serialStartPosX - t.position.x) > 0.1f)
            {
                serialStartPosX = t.position.x;
                nstep = 0;
            }
            else
            {
                ++nstep;
                t.position = new Vector3(serialStartPosX - nstep * 0.2f, t.position.y, t.position.z); 
            }
            
            // move to right that i=0 is front of i=1 & i=2 & ...
            t.position += new Vector3(0.0f, 0.0f, -0.02f * i);
        }

        // make the left edge of the barren to the left edge of the first SLGhouse
        float scorchedBorderXleft = HouseManager.getPositionX(dbManager.tribeInfo.houses.Count - 1.75f);
        float scorchedBorderXright = bigGhostFires[0].transform.position.x;
        foreach (SLGBigGhostFire bgfire in bigGhostFires)
        {
            if (scorchedBorderXright < bgfire.transform.position.x)
            {
                scorchedBorderXright = bgfire.transform.position.x;
            }
        }
        
        //make the right edges of the barren to the right edge of the ghost fires array
        for (float x = scorchedBorderXleft; x < scorchedBorderXright; x += 3.4f)
        {
            // The dirt sits 0.04 below ground and at z -2.95, just behind the fires at z -3.
            dirtsAndFires.Add((Instantiate(dirts[Random.Range(0, dirts.Length)], new Vector3(x, tribalManager.ground - 0.04f, -2.95f), Quaternion.identity) as Transform).GetComponent<SLGfireAndDirt>());
        }
        
        // be roll fires on houses
        
        // i = 1 to skip the first house since the barren side of it is not scorched.
        int hi = 1; 

        // If you have at least one defenceReport for the current tribe, then the first SLGhouse gest burned because of
        // the big ghostfire of the defence lost(which should be the only source that has chance to spawn SLGfireAndDirt).
        // skip all houses who are no more at the Peak PvP's destination    
        for (; HouseManager.getPositionX(hi) > scorchedBorderXright; ++hi) continue;
        
        // fire up the rest houses
        for (; hi < dbManager.tribeInfo.houses.Count - 1; ++hi)  // "-1" to skip the last house since it has NO pivot built on!
        {
            Vector3 localPos;
            
            Tower localTower = tribalManager.houseManager.getHouseByPositionID(hi);
            if (localTower == null) continue;
                 
            // only tower types 1, 2, 4 and 6 have a pivot
            Bounds pivotBound;
            // Tower types 1, 2, 4 and 6 carry a "building/pivot" child, and the fire area uses its
            // renderer bounds. Other types use the avatar's own renderer.
            if (localTower.type == 1 || localTower.type == 4 || localTower.type == 2 || localTower.type == 6)
            {
                // use the Bounds of the pivot
                pivotBound = localTower.avatar.Find("building/pivot").GetComponent<Renderer>().bounds;
            }
            else
            { 
                pivotBound = localTower.avatar.GetComponent<Renderer>().bounds;
            }
            
            // create piles of fire and dirt
            
            // Create at least 3 units on the ground of each tower in area [...MIN BOUNDS..., ...MAX BOUNDS...]
            for (int k = Random.Range(3, 6); k > 0; --k)
            {    
                // use edge line 1) as the bound of toy's X axis to simulate the perspective illusion,
                // use edge line 2) as the baseline of toys's Y axis     
                localPos = new Vector3(
                    Random.Range(pivotBound.min.x + 0.1f, pivotBound.max.x - 0.1f) +1,
                    Random.Range(pivotBound.min.y, pivotBound.max.y * 0.8f), 
                    tribalManager.houseManager.houseLayer.position.z - 0.2f);
                
                // adjust ground, fire and dirt units' z-layer position overall for effect composition
                dirtsAndFires.Add((Instantiate(fireNDirts[Random.Range(0, fireNDirts.Length)], localPos, Quaternion.identity) as Transform).GetComponent<SLGfireAndDirt>());
            }
        } // for loop ends
        
        // bloody sunset will not fade until tribe is renovated
        tribalManager.background.GetComponent<DayNight>().resetBloodySkyAnim();
    } // createGhostFire() ends

    public void harvestAllGhostfire(float startPosX)
    {
        // Once set, harvestingGhostfire keeps Update's countdown from calling this again, and a
        // repeated call does nothing.
        if (harvestingGhostfire == false)
        {
            harvestingGhostfire = true;
            
            // All three lists are ordered by distance from startPosX. The harvest animation then
            // clears them outward from that point, usually the camera x.
            bigGhostFires.Sort(delegate (SLGBigGhostFire x, SLGBigGhostFire y) {
                Vector3 xpos = x.transform.position;
                float subx = Mathf.Abs(xpos.x - startPosX);
                return subx.CompareTo(Mathf.Abs(y.transform.position.x - startPosX));
            });
            
            ghostfires.Sort(delegate (SLGghostfire x, SLGghostfire y) {
                Vector3 xpos = x.transform.position;
                float subx = Mathf.Abs(xpos.x - startPosX);
                return subx.CompareTo(Mathf.Abs(y.transform.position.x - startPosX));
            });
            
            dirtsAndFires.Sort(delegate (SLGfireAndDirt x, SLGfireAndDirt y) {
                Vector3 xpos = x.transform.position;
                float subx = Mathf.Abs(xpos.x - startPosX);
                return subx.CompareTo(Mathf.Abs(y.transform.position.x - startPosX));
            });
            
            // The sort has to finish before the coroutine starts, because the coroutine walks the
            // lists in index order.
            StartCoroutine("harvestAllGhostfireAnim");
            
            // for UI display
            dbManager.tribeInfo.tribalExp += ghostfires.Count * 10;
            // Integer division runs before the floor. For example, 25 small fires give 250
            // experience and 2 summon points, and big fires and dirt add nothing.
            dbManager.tribeInfo.summonPoint += Mathf.FloorToInt(ghostfires.Count / 10);
            
            // server-side processes
            StartCoroutine(dbManager.receiveGhostFires());
        }
    } 

    private IEnumerator harvestAllGhostfireAnim()
    {

        tribalManager.background.GetComponent<DayNight>().startBloodySkyAnim();
        
        // The loop runs for the length of the longest list, and each step touches at most one item
        // from each list. With 0.1 s per step, 30 items take about 3 seconds.
        int max = bigGhostFires.Count;
        max = max > ghostfires.Count ? max : ghostfires.Count;
        max = max > dirtsAndFires.Count ? max : dirtsAndFires.Count;
        
        for (int i = 0; i < max; i++)
        {
            if (bigGhostFires.Count > i)
            {
                bigGhostFires[i].harvest(gameObject);
            }
            
            if (ghostfires.Count > i)
            {
                ghostfires[i].harvest(gameObject);
            }
            
            if (dirtsAndFires.Count > i)
            {
                dirtsAndFires[i].harvest(gameObject);
            }
            
            yield return new WaitForSeconds(0.1f);
        }
        
        // The lists are cleared only after the last step, so they stay filled for the whole
        // animation.
        bigGhostFires.Clear();
        ghostfires.Clear();
        dirtsAndFires.Clear();
    }

    public void pauseHarvestGhostfireCountdown()
    {
        pauseHarvestCountdown = true;
    }

    public void resumeHarvestGhostfireCountdown()
    {
        pauseHarvestCountdown = false;
    }
}
