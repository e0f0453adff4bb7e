/*
 * Drives the villagers shown in the tribe scene. After initialize, Update spawns a random absent
 * tribe member on a five-second timer, up to a cap that grows with tribe size. It also starts the
 * newcomer coroutine once each time its countdown crosses zero, and drops the recorded speaker
 * once that speaker stops gossiping. Backpackers are created from help-event mail during
 * initialize and are welcomed in order by tapping the backdoor, each one removing its mail.
 * peopleInTribe is the shared list of visible villagers that spawning, placement checks, destroy
 * and show/hide all read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SLGpeopleManager : MonoBehaviour {

    private const float peopleSpawnTime = 5f;
    private const float speechTime = 2.5f;

    private const float peopleWidth = 0.6f;
    private const float peopleThickness = 0.1f;

    private DatabaseManager dbManager;
    private TribalManager tribalManager;
    private PeopleManager peopleManager;
    private HouseManager houseManager;
    private WindowManager windowManager;

    public float ground { get; private set; }
    public float layer { get; private set; }
    /// <summary>
    /// Every read returns a new depth and advances the counter. With the layer at z=0, successive
    /// reads give 0, -0.1, and so on down to -1.9, then wrap back to 0, so up to 20 villagers
    /// spawned in a row get distinct depths.
    /// </summary>
    public float currentZlayer {
        get {

            float z = peopleLayer.position.z - _currentZlayer * peopleThickness;
            _currentZlayer = (_currentZlayer + 1) % 20;

            return z;

        }
    }

    /// <summary>
    /// Starts at 1 so the first spawn attempt comes about a second after start; later attempts come
    /// every peopleSpawnTime.
    /// </summary>
    private float timer = 1f;

    private bool pauseSpawn;

    /// <summary>
    /// enterTime ± enterTimeVariant bounds each random newcomer delay; enterTimer counts down to
    /// the next arrival.
    /// </summary>
    private float enterTime;
    private float enterTimeVariant;
    private float enterTimer;
    private Maiasaura maiasura;

    private bool showPeople = true;

    public List<Villager> peopleInTribe = new List<Villager>();

    /// <summary>
    /// Reset before each arrival; moveInPeople waits on it and does not finish until other code
    /// fires it.
    /// </summary>
    public CoroutineUtility.Trigger moveInPeopleDone = new CoroutineUtility.Trigger();
    public Villager newPeople = null;
    /// <summary>
    /// Starts true, so no newcomers arrive until resumeMoveInPeople is called.
    /// </summary>
    private bool pauseMoveIn = true;
    public bool showNewPeopleNotification = false;

    /// <summary>
    /// Kept index-aligned with backpackerMailIDs: entry 0 of each list belongs to the same visitor,
    /// and both are shortened together.
    /// </summary>
    private List<Villager> backpackers = new List<Villager>();
    private List<int> backpackerMailIDs = new List<int>();
    public SLGpeople lastSpeaker = null;

    private Transform peopleLayer;
    private int _currentZlayer = 0;
    static System.Comparison<int> baz;

    public void initialize(TribalManager tribalManager) {

        dbManager = DatabaseManager.getRuntime();

        this.tribalManager = tribalManager;

        peopleManager = tribalManager.peopleManager;
        houseManager = tribalManager.houseManager;
        windowManager = WindowManager.getRuntime();

        peopleLayer = GameObject.Find("PeopleLayer").transform;
        ground = tribalManager.ground;
        layer = peopleLayer.position.z;


        _currentZlayer = 0; // reset zlayer
        // The maiasaura is created at z=25 and drives the newcomer arrival animation.
        maiasura = GameObject.Instantiate(Resources.Load<Transform>("Dino/Maiasaura"), Vector3.forward * 25f, Quaternion.identity).GetComponent<Maiasaura>();
        maiasura.initialize(tribalManager);

        resetMoveInPeopleParameters();



        instantiateBackpackers();

    }


    /// <summary>
    /// The peopleLayer check makes Update do nothing until initialize has run.
    /// </summary>
    void Update() {

        if (peopleLayer == null) {
            return;
        }

        if (pauseSpawn == false) {

            timer -= Time.deltaTime;
            if (timer < 0f) {
                // Spawning is skipped when the cap is reached, but the timer still restarts, so
                // the next check comes a full interval later.
                if(peopleInTribe.Count < getMaxPeopleInTribe()) {
                    spawnPeopleInTribe();
                }
                timer = peopleSpawnTime;
            }

        }

        if(pauseMoveIn == false) {

            enterTimer -= Time.deltaTime;
            // Fires only on the frame the countdown crosses zero. Example: 0.01 left and a 0.02 s
            // frame give -0.01, and -0.01 + 0.02 > 0, so it starts. Later frames stay negative
            // until moveInPeople sets a new delay, so the coroutine cannot start twice.
            if (enterTimer < 0f && enterTimer + Time.deltaTime > 0f) {
                StartCoroutine(moveInPeople());
            }

        }

        if (lastSpeaker != null) {
            if(lastSpeaker.slgTalker.isGossiping() == false) {
                lastSpeaker = null;
            }
        }

    }

    /// <summary>
    /// Coroutines are stopped first so an arrival in progress cannot keep running on destroyed
    /// objects.
    /// </summary>
    public void destroy() {
        StopAllCoroutines();

        foreach(Villager villager in peopleInTribe) {
            villager.slgPeople.destroy();
            GameObject.Destroy(villager.gameObject);
        }

        pauseMoveInPeople();

        if(maiasura != null) {
            Destroy(maiasura.transform.gameObject);
        }

        if(newPeople != null) {
            newPeople.slgPeople.destroy();
            GameObject.Destroy(newPeople.gameObject);
        }

        Destroy(this);
    }



    /// <summary>
    /// Picks a uniformly random absent member and spawns them at their house door. getHouseByPeople
    /// must find a house for that id.
    /// </summary>
    private void spawnPeopleInTribe() {

        List<int> candidatePeopleIDs = getPeopleInHouses();

        if(candidatePeopleIDs.Count > 0) {
            int id = candidatePeopleIDs[UnityEngine.Random.Range(0, candidatePeopleIDs.Count)];
            instantiateTribePeople(id, houseManager.getHouseByPeople(id).getDoorPosition().x);
        }

    }

    /// <summary>
    /// Returns the ids of every known person without a visible villager, whether or not they have a
    /// house.
    /// </summary>
    public List<int> getPeopleInHouses() {

        List<int> peopleInHouses = new List<int>();

        int tempID;
        foreach(KeyValuePair<int, People> idPeopleObject in peopleManager.people) {
            tempID = idPeopleObject.Value.id;

            if(isNotInTribe(tempID)) {
                peopleInHouses.Add(tempID);
            }
        }
        
        return peopleInHouses;

    }
    private bool isNotInTribe(int id) {

        foreach(Villager villager in peopleInTribe) {
            if(villager.data.id == id) {
                return false;
            }
        }

        return true;

    }
    /// <summary>
    /// The cap is 6 plus one per 8 people, limited to the tribe size. Example: 40 people give 6 + 5
    /// = 11, while 4 people give 4.
    /// </summary>
    private int getMaxPeopleInTribe() {

        int maxNumber = 6 + peopleManager.people.Count / 8;

        if(maxNumber > peopleManager.people.Count) {
            return peopleManager.people.Count;
        }

        return maxNumber;

    }

    public Villager instantiateTribePeople(int peopleID, float posX) {

        Villager villager = instantiateSLGPeople(peopleID, posX);
        peopleInTribe.Add(villager);

        AIcontroller pCtrl = villager.slgPeople.aiCtrl;
        // New tribe villagers start with the fade-in behaviour.
        pCtrl.setAI("AIfadein", -1f);

        return villager;
    }

    public Villager instantiateSLGPeople(int peopleID, float posX) {

        return instantiateSLGPeople(peopleManager.people[peopleID], posX, tribalManager.tribe.country);

    }
    public Villager instantiateSLGPeople(People pio, float posX, int country) {


        // Each call takes the next depth from currentZlayer, so villagers overlap in a stable
        // order.
        Vector3 position = new Vector3(posX, ground, currentZlayer);

        Villager villager = GameObject.Instantiate(Resources.Load<Transform>("People/People"), position, Quaternion.identity).GetComponent<Villager>();

        // false selects the normal atlas regions, not the UI cutoff ones.
        villager.initialize(pio, country, false);

        Transform slgPeopleTransform = GameObject.Instantiate(Resources.Load<Transform>("People/SLGPeople"), villager.transform.position, Quaternion.identity);
        slgPeopleTransform.GetComponent<SLGpeople>().initialize(villager, tribalManager);

        return villager;

    }






    public void pauseSpawnPeople() {

        pauseSpawn = true;

    }

    public void resumeSpawnPeople() {

        pauseSpawn = false;

    }





    /// <summary>
    /// The mail IDs are sorted in descending order, and at most min(people count, 5) are kept.
    /// </summary>
    private void instantiateBackpackers() {

        backpackers.Clear();
        backpackerMailIDs.Clear();

        foreach (KeyValuePair<int, Mail> pair in dbManager.mailbox.mails) {
            if (pair.Value.type == (int)Mailbox.MailType.helpEvent) {
                backpackerMailIDs.Add(pair.Key);
            }
        }

        backpackerMailIDs.Sort(delegate (int x, int y) {
            return y.CompareTo(x);
        });


        int maxBackpacker = peopleManager.people.Count < 5 ? peopleManager.people.Count : 5;

        if(backpackerMailIDs.Count > maxBackpacker) {
            backpackerMailIDs.RemoveRange(maxBackpacker, backpackerMailIDs.Count - maxBackpacker);
        }

        if (backpackerMailIDs.Count <= 0) {
            return;
        }



        // Borrows the first people in dictionary order, one per kept mail, as the visible bodies
        // for the visitors.
        List<int> tempPeopleIDs = new List<int>();
        foreach(KeyValuePair<int, People> pair in peopleManager.people) {
            if(tempPeopleIDs.Count < backpackerMailIDs.Count) {
                tempPeopleIDs.Add(pair.Key);

            } else {
                break;
            }
        }

        Backdoor backdoor = GameObject.Find("Backdoor(Clone)").GetComponent<Backdoor>();

        Villager villager;
        for (int i = 0; i < backpackerMailIDs.Count; ++i) {

            // The Backdoor instance must exist and have at least as many anchors as kept mails.
            villager = instantiateSLGPeople(tempPeopleIDs[i], backdoor.anchors[i].position.x);

            Mail m = dbManager.mailbox.mails[backpackerMailIDs[i]];
            // The mail message must parse as an integer, or Convert.ToInt32 throws.
            villager.slgPeople.aiCtrl.setAI("AIbackpacker", -1f, backdoor, i, m.senderName, Convert.ToInt32(m.message));
            
            backpackers.Add(villager);
            peopleInTribe.Add(villager);
        }


        // Tapping or ending a press on the backdoor both welcome the front visitor.
        backdoor.eventListener.OnTapDelegateList += welcomeBckpacker;
        backdoor.eventListener.OnPressEndDelegateList += welcomeBckpacker;

    }

    public void resetBackpackerPosition() {

        Backdoor backdoor = GameObject.Find("Backdoor(Clone)").GetComponent<Backdoor>();

        for (int i = 0; i < backpackers.Count; ++i) {
            backpackers[i].transform.position = backdoor.anchors[i].position;
            backpackers[i].slgPeople.slgWalker.setTarget(backdoor.anchors[i].position.x);
        }

    }

    /// <summary>
    /// Does nothing while any backpacker is still animating. Otherwise the front visitor proceeds
    /// and is removed, and the friendly points are awarded only if its mail still exists when it is
    /// deleted. The remaining visitors are then told to proceed, moving up one place.
    /// </summary>
    public void welcomeBckpacker(GameObject gameObject) {

        if (backpackers.Count == 0) {
            return;
        }

        foreach (Villager villager in backpackers) {

            if ((villager.slgPeople.aiCtrl.getCurrentAI() as AIbackpacker).isAnimating()) {
                return;
            }

        }

        (backpackers[0].slgPeople.aiCtrl.getCurrentAI() as AIbackpacker).proceed();
        backpackers.RemoveAt(0);


        if(dbManager.mailbox.mails.ContainsKey(backpackerMailIDs[0]) == true) {
            dbManager.tribeInfo.addFriendlyPoint(dbManager.friendFinishYourEventFriendPoint);
            dbManager.mailbox.deleteMail(backpackerMailIDs[0]);
        }

        backpackerMailIDs.RemoveAt(0);

        for (int i = 0; i < backpackers.Count; ++i) {
            (backpackers[i].slgPeople.aiCtrl.getCurrentAI() as AIbackpacker).proceed();
        }
    }
    public Villager getBackpacker() {
        if(backpackers.Count <= 0) {
            return null;
        }

        return backpackers[0];
    }




    /// <summary>
    /// An attacker's id is cleared from its dino's equipment slot, which is set to -1, before it is
    /// removed from both the database list and the lookup. A visible villager for this id is not
    /// removed here.
    /// </summary>
    public void removePeople(int peopleID) {

        if(peopleManager.people.ContainsKey(peopleID) == false) {
            return;
        }

        People p = peopleManager.people[peopleID];

        if(p.type == People.Type.attacker) {

            DinoDynamicInfoObject dinoObject = tribalManager.getDinoByPeopleId(peopleID);
            if (dinoObject != null) {
                dinoObject.equipPeopleIds[dinoObject.equipPeopleIds.FindIndex(x => x == peopleID)] = -1;
            }

        }

        dbManager.tribeInfo.people.Remove(peopleManager.people[peopleID]);
        peopleManager.people.Remove(peopleID);

        dbManager.missionCenter.updateMissionProgress();

    }

    public void addPeople(People pio) {

        dbManager.tribeInfo.people.Add(pio);
        peopleManager.people.Add(pio.id, pio);

        dbManager.missionCenter.updateMissionProgress();

    }

    private IEnumerator moveInPeople() {

        DBCreadPeopleCandidate.Result candidate = null;

        People.Profession profession = rollAPerfectProfession();

        // Waits for the database read; the callback stores the result in candidate.
        yield return StartCoroutine(dbManager.readPeopleCandidate(profession, x => {
            candidate = x;
            }));



        // With no candidate, a new random delay is drawn so Update can try again later.
        if(candidate == null || candidate.people == null) {
            enterTimer = UnityEngine.Random.Range(enterTime - enterTimeVariant, enterTime + enterTimeVariant);
            yield break;
        }

        People pio = new People(candidate.people);
        pio.rollAName(pio.gender);

        pio.avatar = PeopleAtlasDatabase.createAvatarByID(pio.gender, candidate.avatarID);

        Debug.Log(pio.ToString());

        // Spawned at x = -500, far from the tribe, so the AIenterTribe behaviour walks the
        // newcomer in.
        newPeople = instantiateSLGPeople(pio, -500f, tribalManager.tribe.country);
        newPeople.slgPeople.aiCtrl.setAI("AIenterTribe", -1f, candidate.vipSequenceSize);

        moveInPeopleDone.reset();





        maiasura.startMoveInPeopleAnim(newPeople);
        // Fixed pause for the maiasaura animation before the notification is shown.
        yield return new WaitForSeconds(3.2f);

        showNewPeopleNotification = true;
        yield return StartCoroutine(moveInPeopleDone.wait());

        newPeople = null;
        showNewPeopleNotification = false;
        // Only after the trigger fires is a new random delay drawn, so Update cannot start another
        // arrival while this one is pending.
        enterTimer = UnityEngine.Random.Range(enterTime - enterTimeVariant, enterTime + enterTimeVariant);

        yield break;

    }

    /// <summary>
    /// Repeated calls are ignored; the maiasaura animation is stopped only on the first call after
    /// a resume.
    /// </summary>
    public void pauseMoveInPeople() {

        if (pauseMoveIn == true) {
            return;
        }


        maiasura.stopMoveInPeopleAnim();

        pauseMoveIn = true;

    }
    public void resumeMoveInPeople() {

        pauseMoveIn = false;

    }

    /// <summary>
    /// Sets the delay range and the current countdown directly, for example to schedule the next
    /// arrival sooner.
    /// </summary>
    public void setMoveInPeopleParameters(float enterTime, float variant, float enterTimer) {
        this.enterTime = enterTime;
        enterTimeVariant = variant;
        this.enterTimer = enterTimer;
    }
    public void resetMoveInPeopleParameters() {
        enterTime = 15f;
        enterTimeVariant = 5f;
        enterTimer = enterTime;
    }





    /// <summary>
    /// Shifts the maiasaura and any arriving newcomer 3.4 units left. A newcomer still walking is
    /// retargeted just left of the stop sign, and one already at its target is stopped.
    /// </summary>
    public void expandSpace() {
        maiasura.transform.position += Vector3.left * 3.4f;

        if(newPeople != null) {
            newPeople.transform.position += Vector3.left * 3.4f;
            SLGwalker walker = newPeople.slgPeople.GetComponent<SLGwalker>();
            if (!walker.isReachTarget) {
                walker.setTarget(houseManager.stopSign.transform.position.x - 0.76f);
            } else {
                walker.stop();
            }
        }
    }




    /// <summary>
    /// Marks which house groups have free room (towers and walls, barracks, or producers), then
    /// does a weighted random pick over the professions that live in those groups. If none has
    /// room, every profession is eligible.
    /// </summary>
    private People.Profession rollAPerfectProfession() {

        bool[] candidate = new bool[3];
        Dictionary<HouseType, int> toCandidateType = new Dictionary<HouseType, int> {
            { HouseType.voodooTower, 0 },
            { HouseType.arrowTower, 0 },
            { HouseType.eggTower, 0 },
            { HouseType.wall, 0 },
            { HouseType.barrack, 1 },
            { HouseType.farmhouse, 2 },
            { HouseType.gatheringCamp, 2 },
            { HouseType.apiary, 2 }
        };
        foreach (House house in houseManager.livingPlaces) {
            if (toCandidateType.ContainsKey((HouseType)house.type) == true && house.maxCapacity > house.peopleInHouse.Count) {
                candidate[toCandidateType[(HouseType)house.type]] = true;
            }
        }

        DelegateList<Pair<People.Profession, float>> candidateList = new DelegateList<Pair<People.Profession, float>>();
        foreach (var setting in dbManager.professionSettings.Values) {
            if (candidate[toCandidateType[setting.livesIn]] == true) {
                candidateList.Add(new Pair<People.Profession, float>(setting.id, setting.weight));
            }
        }
        if (candidateList.Count == 0) {
            foreach (var setting in dbManager.professionSettings.Values) {
                candidateList.Add(new Pair<People.Profession, float>(setting.id, setting.weight));
            }
        }

        // Weights are turned into running totals in place. Example: weights 2, 3, 5 become 2, 5,
        // 10, and a target of 4 in [0, 10) stops at index 1, since 5 > 4.
        int i = 1;
        for (; i < candidateList.Count; ++i) {
            candidateList[i].second += candidateList[i - 1].second;
        }
        float sum = candidateList[candidateList.Count - 1].second;
        float target = UnityEngine.Random.Range(0, sum);
        for (i = 0; i < candidateList.Count; ++i) {
            if (candidateList[i].second > target) {
                break;
            }
        }

        return candidateList[i].first;
    }






    /// <summary>
    /// Ignored while a window is showing. A different previous speaker's bubble is cleared so only
    /// one bubble is visible at a time.
    /// </summary>
    public void startGossiping(SLGpeople who, string content) {

        if (windowManager.isShowing()) {
            return;
        }

        if (lastSpeaker != null && lastSpeaker != who) {
            lastSpeaker.slgTalker.clear();
        }
        lastSpeaker = who;

        who.slgTalker.say("say:" + content, speechTime);

    }

    /// <summary>
    /// Saying an empty string with time -1 blanks the current speaker's bubble.
    /// </summary>
    public void clearGossiping() {

        if (lastSpeaker != null) {
            lastSpeaker.slgTalker.say(string.Empty, -1f);
        }

    }






    /// <summary>
    /// Moves back toward originX one people width at a time until the spot is clear. Example: with
    /// a villager at 2.0, target 2.1 and origin 0, 2.1 is taken, so the target steps to 1.5, which
    /// is clear.
    /// </summary>
    public float getNearestAvailablePosition(float targetX, float originX) {

        bool turnRight = originX < targetX;

        while(checkPeoplePosition(targetX) == false) {

            if(turnRight) {
                targetX -= peopleWidth;

            } else {
                targetX += peopleWidth;

            }

        }

        return targetX;

    }

    /// <summary>
    /// A villager occupies the half-open range (x - 0.3, x + 0.3], so a target exactly at its left
    /// edge counts as free.
    /// </summary>
    private bool checkPeoplePosition(float targetX) {

        foreach(Villager villager in peopleInTribe) {
            if(targetX > villager.transform.position.x - peopleWidth / 2f && targetX <= villager.transform.position.x + peopleWidth / 2f) { // target touch others
                return false;
            }
        }

        return true;

    }






    /// <summary>
    /// True when someone has exhausted stamina within the keep time and is not yet being healed.
    /// </summary>
    public bool isAnyoneNeedToHeal() {

        foreach(People people in dbManager.tribeInfo.people) {
            if(people.stamina <= 0 && DatabaseManager.now - people.staminaUpdateTime <= dbManager.peopleStaminaExhaustedKeepTime) {
                if(dbManager.tribeInfo.isHealingSomeone(people.id) == false) {
                    return true;
                }
            }
        }

        return false;

    }
    /// <summary>
    /// True when any healing-shrine job's start time plus its produce time has passed.
    /// </summary>
    public bool isAnyoneHealedDone() {

        foreach (ProduceData data in dbManager.tribeInfo.produceDataList.Values) {

            if (TribalInfoObject.isInHealingShrine(data.produceID) == true && data.startProduceTime + dbManager.produceSetting[data.produceID].produceTime < DatabaseManager.now) {
                return true;
            }

        }

        return false;

    }







    /// <summary>
    /// The showPeople flag makes show and hide alternate, so the ±50 z shifts never stack. The
    /// layer moves too, so later spawns follow the same depth.
    /// </summary>
    public void showPeopleInTribe() {

        if (showPeople == true) {
            return;
        }
        showPeople = !showPeople;

        maiasura.transform.position = maiasura.transform.position + Vector3.forward * 50f;
        if(newPeople != null) {
            newPeople.transform.position += Vector3.forward * 50f;
        }
        foreach (Villager villager in peopleInTribe) {
            villager.transform.position = villager.transform.position + Vector3.forward * 50f;
        }

        peopleLayer.position = peopleLayer.position + Vector3.forward * 50f;


    }
    public void hidePeopleInTribe() {

        if (showPeople == false) {
            return;
        }
        showPeople = !showPeople;

        maiasura.transform.position = maiasura.transform.position + Vector3.back * 50f;
        if (newPeople != null) {
            newPeople.transform.position += Vector3.back * 50f; ;
        }
        foreach (Villager villager in peopleInTribe) {
            villager.transform.position = villager.transform.position + Vector3.back * 50f;
        }

        peopleLayer.position = peopleLayer.position + Vector3.back * 50f;

    }

}
