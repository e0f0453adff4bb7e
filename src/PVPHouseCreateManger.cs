/*
 * Builds a fighting PVPHouse for each defence tower and the totem in a HouseManager, then drives
 * those houses each frame. initialize walks the tower list, splits a coin pool among the
 * buildings, and has instantiateTower attach a PVPHouse with its attacker, aiming, special-attack,
 * HP, coin and effect children, appending it to houseList. setCharmRule then precomputes, for each
 * house, the HP thresholds at which charm and anger points burst out. The end of houseList is
 * treated as the front: onGamePlayUpDate puts the front house and an adjacent second house into
 * attack unless stopHouseAtk is set. Hit and death callbacks on each house erupt points, move
 * houses to deadHouseList, and report coins and rewards to PVPGameManager. Start must run before
 * initialize, because it loads the status-effect prefab and fetches the database runtime that
 * initialize relies on.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class PVPHouseCreateManger : MonoBehaviour
{
    /// <summary>
    /// When set, Unity's Update advances the houses with a local frame counter; when clear, houses
    /// only advance if onGamePlayUpDate is called from elsewhere.
    /// </summary>
    public bool useUpdate;

    /// <summary>
    /// Live houses in creation order. getFirstHouse and the other position queries treat the last
    /// element as the front house, so adding or removing entries changes which house attacks.
    /// </summary>
    private List<PVPHouse> houseList = new List<PVPHouse>();
    /// <summary>
    /// Houses that have died but whose GameObject has not yet been destroyed; they keep getting
    /// per-frame updates until houseDestroy drops them.
    /// </summary>
    private List<PVPHouse> deadHouseList = new List<PVPHouse>();

    public PVPGameManager pvpGameManager;
    public PVPSoldierCreateManager pvpSoldierCreateManager;
    public PVPDinoCreateManager pvpDinoCreateManager;
    private DatabaseManager dbManager;
    public PeopleManager peopleManager;
    private Transform statusEffectPoint;
    private Transform houseFlow;
    public Transform sceneAttackPoint;

    private Transform projectile;

    private Transform specialAttack;
    private Transform attack;
    private Transform aimingSpot;

    private Transform housesCollapseEffectMaker;
    private Transform coinEffectMaker;

    private Transform elementHPIcon;
    /// <summary>
    /// Next ID to hand out. instantiateTower uses it for the object name and PVPHouse.houseID, then
    /// increments it, so IDs follow creation order from 0 and key fightintPointDictionary.
    /// </summary>
    private int houseNumber;

    /// <summary>
    /// Starts true, and initialize sets it true again, so houses stay idle until it is cleared from
    /// outside; while it is true, every frame resets living houses to idle.
    /// </summary>
    public bool stopHouseAtk = true;
    private List<PvPHouseCoinInfoObject> houseCoins;
    public HouseMiniMapIconCreater houseMiniMapIconCreater;
    /// <summary>
    /// Set to the totem's PVPHouse when the totem is instantiated.
    /// </summary>
    public PVPHouse lastHouse;

    private Transform waterMoveEffect;

    /// <summary>
    /// Used only by Update; onGamePlayUpDate overwrites it with the frame it is given.
    /// </summary>
    private int gameFrame = 0;
    /// <summary>
    /// Count of instantiated houses other than the totem, taken during initialize.
    /// </summary>
    public int  maxHouseNumber;
    /// <summary>
    /// After initialize, this is one more than the largest positionID of a non-totem house;
    /// houseDead then overwrites it with the positionID of each house that dies.
    /// </summary>
    public int  damagePositionId;

    //各種角力值生成限制
    private float[] houseCPCreatPoint = new float[] { 0.8f, 0.4f, 0.0f };  //房屋生火花點的HP多少生成數目
    /// <summary>
    /// Charm point minimum and maximum for each HP threshold of type-1 houses. These public arrays
    /// start all zero, and where max equals min the count is used as is, so they give no charm
    /// points unless set from outside.
    /// </summary>
    public int[] houseCPMaxNumber = new int[3];
    public int[] houseCPMinNumber = new int[3];
    /// <summary>
    /// Anger point ranges for the same three thresholds: the first two levels roll 0 or 1, and the
    /// last always gives 1.
    /// </summary>
    public int[] houseAPMaxNumber = new int[] { 1, 1, 1 };
    public int[] houseAPMinNumber = new int[] { 0, 0, 1 };


    private float[] towerCPCreatPoint = new float[] { 0.5f, 0.0f };        //圖騰火花點的HP多少生成數目
    /// <summary>
    /// Private and never assigned in this class, so towers get zero charm points at both
    /// thresholds.
    /// </summary>
    private int[] towerCPMaxNumber = new int[2];
    private int[] towerCPMinNumber = new int[2];
    /// <summary>
    /// Towers roll 0 or 1 anger point at the 0.5 threshold and always get 1 at the final threshold.
    /// </summary>
    private int[] towerAPMaxNumber = new int[] { 1, 1 };
    private int[] towerAPMinNumber = new int[] { 0, 1 };


    private float[] wellCPCreatPoint = new float[] { 0.9f, 0.6f, 0.3f, 0.0f };   //角力井火花點的HP多少生成數目
    /// <summary>
    /// Also private and zero-filled, so wells get no charm points. Their anger points roll 0 or 1
    /// at the first three thresholds and are fixed at 1 at the last.
    /// </summary>
    private int[] wellCPMaxNumber = new int[4];
    private int[] wellCPMinNumber = new int[4];
    private int[] wellAPMaxNumber = new int[] { 1, 1, 1, 1 };
    private int[] wellAPMinNumber = new int[] { 0, 0, 0, 1 };

    /// <summary>
    /// Per-type tables filled by setCharmRule and indexed by house type value minus one: index 0
    /// holds the house tables, 1 and 2 both hold the tower tables, and 3 holds the well tables.
    /// </summary>
    List<float[]> CPCreatPointList = new List<float[]>();
    List<int[]> CPMaxNumberList = new List<int[]>();
    List<int[]> CPMinNumberList = new List<int[]>();
    List<int[]> APMaxNumberList = new List<int[]>();
    List<int[]> APMinNumberList = new List<int[]>();


    //建築火花生成變數
    private Dictionary<int, PVPHouseForDinoFightintPoint> fightintPointDictionary = new Dictionary<int, PVPHouseForDinoFightintPoint>();
    /// <summary>
    /// Each delegate receives this manager's GameObject whenever a hit erupts at least one charm or
    /// anger point.
    /// </summary>
    public DelegateList<VoidDelegate> charmPointCreatDelegate = new DelegateList<VoidDelegate>();

    /// <summary>
    /// Copy of PVPGameManager.randomList, taken in initialize. getFightPointList picks from it by
    /// house ID, so the same list always gives the same point counts.
    /// </summary>
    List<int> randomList = new List<int>();
    /// <summary>
    /// Filled only in raid, raid revenge and raid retry modes. instantiateTower gives each house
    /// the first entry whose houseType matches its own, or null.
    /// </summary>
    List<PVPDestoryTowerReward> destoryTowerRewardList = new List<PVPDestoryTowerReward>();

    // Use this for initialization

    void Start()
    {
        // initialize and instantiateTower use these prefabs and dbManager, so Start has to have
        // run before initialize is called.
        statusEffectPoint = Resources.Load<Transform>("PVP/StatusEffectPoint");
        houseFlow = Resources.Load<Transform>("PVP/HouseFlow");
        // Any manager references assigned in the inspector are replaced by the components found on
        // this same GameObject.
        pvpSoldierCreateManager = this.gameObject.GetComponent<PVPSoldierCreateManager>();
        pvpDinoCreateManager = this.gameObject.GetComponent<PVPDinoCreateManager>();
        dbManager = DatabaseManager.getRuntime();
    }

    void Update()
    {
        if(useUpdate)
        {
            // The counter is passed before it is incremented, so the first driven frame is 0.
            onGamePlayUpDate(gameFrame);
            gameFrame++;
        }
    }

    /// <summary>
    /// atkHouse holds the houseList count under which saveHouseAtk last logged, or -1 before the
    /// first call; atkTargetName is the log that saveHouseAtk builds.
    /// </summary>
    private int atkHouse = -1;
    private List<string> atkTargetName = new List<string>();

    public void onGamePlayUpDate(int frame)
    {
        // Resyncs the local counter, so Update continues from the caller's frame if useUpdate is
        // switched on later.
        gameFrame = frame;

        // Attack roles are settled before the houses update, so state changes made here take
        // effect in this frame's house updates.
        if (stopHouseAtk)
        {
            setAllHousesToStopAttackTarget();
        }
        else
        {
            if (houseList.Count != 0)
            {
                // The living house nearest the end of the list gets its special attack enabled;
                // this happens even when only one house remains.
                setHouseOpenSpecialAttack((PVPHouse)getFirstAttackTargetHouse());
            }
            // The attack role is handed out only while at least two houses remain; with a single
            // house left, only its special attack is enabled.
            if (houseList.Count > 1)
            {
                // getSecondHouse may return null, which setHouseToAttackTarget ignores.
                setHouseToAttackTarget(getFirstHouse());
                setHouseToAttackTarget(getSecondHouse());
            }
        }
        for (int i = 0; i < houseList.Count; i++)
        {
            houseList[i].onGamePlayUpDate(frame);
        }
        // sceneAttackPoint is moved onto the front house every frame, so it must be assigned
        // before the first update that has houses.
        if(houseList.Count != 0)
        {
            PVPHouse tmpHouse = getFirstHouse();
            if(tmpHouse != null)
                sceneAttackPoint.position = tmpHouse.transform.position;
        }
        // Dead houses keep being updated until houseDestroy removes them.
        for (int i = 0; i < deadHouseList.Count; i++)
        {
            deadHouseList[i].onGamePlayUpDate(frame);
        }
    }

    /// <summary>
    /// houseStatusDown and houseDamageLevel must hold an entry, keyed by tower.id as a string, for
    /// every non-totem defence tower; otherwise the dictionary lookup throws.
    /// </summary>
    public void initialize(HouseManager hm, PeopleManager pm, List<PvPHouseCoinInfoObject> _houseCoins, int _totemCoin, Dictionary<string, float> houseStatusDown, Dictionary<string, float> houseDamageLevel)
    {
        int houseCoin = 0;
        for (int i = 0; i < _houseCoins.Count; i++)
        {
            houseCoin += _houseCoins[i].coin;
        }
        pvpGameManager = PVPGameManager.getRuntime();
        peopleManager = pm;
        randomList.AddRange(pvpGameManager.randomList);
        houseCoins = _houseCoins;
        housesCollapseEffectMaker = Resources.Load<Transform>("Houses/CollapseEffectMaker");
        coinEffectMaker = Resources.Load<Transform>("PVP/CoinCreater");
        waterMoveEffect = Resources.Load<Transform>("PVP/Water/WaterMovingEffect");
        elementHPIcon = Resources.Load<Transform>("PVP/ElementHPIocn");

        // buildingCount counts every tower except wells and voodoo towers, including the totem,
        // and divides the totem coin below.
        int buildingCount = 0;
        for (int i = 0; i < hm.towers.Count; i++)
        {
            Tower tower = hm.towers[i];
            if (tower.type != (int)HouseType.well && tower.type != (int)HouseType.voodooTower)
            {
                buildingCount++;
            }

        }

        if (dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.raid || dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.raidRevenge || dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.raidTryAgain)
        {
            destoryTowerRewardList.AddRange(dbManager.destoryTowerRewards);
        }

        // Worked example: 100 coins over 3 buildings gives 33 each, and the totem share is 100 -
        // 33*2 = 34, so the remainder from integer division goes to the totem.
        int coinPerBuilding = _totemCoin / buildingCount;
        int totemCoinShare = _totemCoin - coinPerBuilding * (buildingCount - 1);
        for (int i = 0; i < hm.towers.Count; i++)
        {
            Tower tower = hm.towers[i];
            // Only voodoo towers, arrow towers, egg towers, walls and the totem become PVPHouses.
            // The order of the tower list here fixes the order of houseList, and so which house
            // counts as the front.
            if (checkDefenceTowerType((HouseType)tower.type) || tower.type == (int)HouseType.totem)
            {
                PvPHouseCoinInfoObject pvpCoinInfoObject = findHouseCoinInfo(tower.id);
                int coinShare = tower.type == (int)HouseType.totem ? totemCoinShare : coinPerBuilding;
                // The totem always gets full status (1.0) and no damage level; other towers read
                // both values from the dictionaries by id.
                float statusDown = tower.type == (int)HouseType.totem ? 1.0f : houseStatusDown[tower.id.ToString()];
                float damageLevel = tower.type == (int)HouseType.totem ? 0.0f : houseDamageLevel[tower.id.ToString()];

                // Voodoo towers get no coin share, in line with their exclusion from
                // buildingCount.
                instantiateTower(tower, pvpCoinInfoObject, tower.type == (int)HouseType.well || tower.type == (int)HouseType.voodooTower ? 0 : coinShare, statusDown, damageLevel);

                if (hm.towers[i].type == (int)HouseType.totem)
                {
                    // Each blessing of the enemy tribe is attached to the totem's avatar.
                    Transform attackerTransform = hm.towers[i].GetComponent<Totem>().avatar;
                    foreach(var item in dbManager.enemyTribeInfo.blessings)
                    {
                        addBlessingAnim(item, attackerTransform);
                    }
                }
                else
                {
                    maxHouseNumber++;
                    // Tracks the highest positionID seen; the increment after the loop makes the
                    // value one past it.
                    if(damagePositionId < tower.dynamicData.positionID)
                        damagePositionId =  tower.dynamicData.positionID;
                }
            }
        }

        damagePositionId++;
        // Must run after every tower is instantiated, because it builds the point tables from
        // houseList.
        setCharmRule();
        stopHouseAtk = true;
        if(houseMiniMapIconCreater != null)
        {
            houseMiniMapIconCreater.init(hm,false);
        }
    }


    /// <summary>
    /// Instantiates the blessing prefab named by its static settings just in front of the totem
    /// avatar and parents it there. The collapse effects it adds use the HouseFlow child of the
    /// avatar's parent as their flow target.
    /// </summary>
    private void addBlessingAnim(BlessingDynamicInfoObject target,Transform totem)
    {
        Transform point = totem.parent.Find("HouseFlow");
        point = point.transform;

        BlessingStaticInfoObject blessingSetting = dbManager.blessingSettings[target.id];

        Transform blessing = Resources.Load<Transform>("Totem/Blessings/" + blessingSetting.component);
        Transform effect = Instantiate(blessing, totem.position + new Vector3(0,0,-0.01f), Quaternion.identity) as Transform;
        effect.parent = totem;
        effect.GetComponent<BlessingAnim>().initialize(GameObject.Find("Managers").GetComponent<TribalManager>());

        // IDs of 101 and above are handled as flag sets: each child gets its own collapse effect,
        // and children whose name contains "A" get setCollapseDirection(false).
        if ((int)target.id >= 101)
        {
            //子物件含有旗子
            foreach (Transform child in effect)
            {
                FlagCollapseEffect flag = child.gameObject.AddComponent<FlagCollapseEffect>();
                flag.setFlowTarget(point);
                if (child.gameObject.name.Contains("A"))
                {
                    flag.setCollapseDirection(false);
                }
            }
        }
        else
        {
            // Lower IDs collapse as one piece, and their BlessingAnim, when present, gets a 0.3
            // transition time.
            BlessingAnim anim = effect.gameObject.GetComponent<BlessingAnim>();
            if (anim != null)
            {
                anim.transitionTime = 0.3f;
            }
            BlessingCollapseEffect blessingCollapseEffect = effect.gameObject.AddComponent<BlessingCollapseEffect>();
            blessingCollapseEffect.setFlowTarget(point);
        }
    }

    /// <summary>
    /// Returns null when no coin record matches, and houseDead then skips coin reporting for that
    /// house.
    /// </summary>
    private PvPHouseCoinInfoObject findHouseCoinInfo(int houseID)
    {
        return houseCoins.Find(x => x.id == houseID);
    }

    /// <summary>
    /// True only for voodoo towers, arrow towers, egg towers and walls; the totem, wells and any
    /// other type return false.
    /// </summary>
    public static bool checkDefenceTowerType(HouseType type)
    {
        bool result = false;
        switch (type)
        {
            case HouseType.voodooTower:
            case HouseType.arrowTower:
            case HouseType.eggTower:
            case HouseType.wall:
                result = true;
                break;
            default:
                break;
        }
        return result;
    }


    //用檢查過的房屋位置來計算建築角力點生成方法
    public void setCharmRule()
    {
        // Everything is cleared first so the rule can be rebuilt; without the clear,
        // fightintPointDictionary.Add would throw on a repeated houseID.
        CPCreatPointList.Clear();
        CPMaxNumberList.Clear();
        CPMinNumberList.Clear();
        APMaxNumberList.Clear();
        APMinNumberList.Clear();
        fightintPointDictionary.Clear();


        // Each list gets four entries, and their order matters because setHouseDinoSkillPointList
        // indexes them by house type value minus one. The tower arrays are added twice, so types 2
        // and 3 share them.
        CPCreatPointList.Add(houseCPCreatPoint);
        CPCreatPointList.Add(towerCPCreatPoint);
        CPCreatPointList.Add(towerCPCreatPoint);
        CPCreatPointList.Add(wellCPCreatPoint);

        CPMaxNumberList.Add(houseCPMaxNumber);
        CPMaxNumberList.Add(towerCPMaxNumber);
        CPMaxNumberList.Add(towerCPMaxNumber);
        CPMaxNumberList.Add(wellCPMaxNumber);

        CPMinNumberList.Add(houseCPMinNumber);
        CPMinNumberList.Add(towerCPMinNumber);
        CPMinNumberList.Add(towerCPMinNumber);
        CPMinNumberList.Add(wellCPMinNumber);

        APMaxNumberList.Add(houseAPMaxNumber);
        APMaxNumberList.Add(towerAPMaxNumber);
        APMaxNumberList.Add(towerAPMaxNumber);
        APMaxNumberList.Add(wellAPMaxNumber);

        APMinNumberList.Add(houseAPMinNumber);
        APMinNumberList.Add(towerAPMinNumber);
        APMinNumberList.Add(towerAPMinNumber);
        APMinNumberList.Add(wellAPMinNumber);

        // The totem gets no point table, so houseGetHit never erupts points for it.
        for (int i = 0; i < houseList.Count; i++)
        {
            PVPHouse house = houseList[i];
            if (house.houseInfo.type != (int)HouseType.totem) {
                setHouseDinoSkillPointList(house.houseID, house.houseInfo.type);
            }
        }
    }

    /// <summary>
    /// Turns a Tower into a fighting PVPHouse on the same GameObject. It sets stats and callbacks,
    /// registers the house in houseList, instantiates and parents the attacker, aiming,
    /// special-attack and status children, and wires up the HP controller. It then adds
    /// type-specific extras: warning icons, a charm creator and an element icon for non-totems, a
    /// coin creator for non-wells, and a treasure creator for the totem. Child lookups such as
    /// HPBar, FloatTxt and AttackObject rely on the attacker prefab containing them.
    /// </summary>
    private PVPHouse instantiateTower(Tower house, PvPHouseCoinInfoObject houseCoinInfo, int shareTotemCoin, float statusDown, float damageLevel)
    {
        Transform houseParent = GameObject.Find("HouseLayer").transform;
        Transform houseTransform = house.transform;
        houseTransform.gameObject.name = "House_" + houseNumber;

        AnimationC_PVPHouse animationController = houseTransform.gameObject.AddComponent<AnimationC_PVPHouse>();
        animationController.init(house);

        // The status factor is converted to decimal, so atk is multiplied by it in decimal before
        // the result goes back to float; the same factor is later passed to setCurrentHP.
        decimal statuDown = (decimal)statusDown;
        PVPHouse pvpHouse = houseTransform.gameObject.AddComponent<PVPHouse>();

        // When the house dies, houseDead moves it to deadHouseList; when its object is destroyed,
        // houseDestroy drops it from both lists.
        pvpHouse.onDestroyDelegateList += houseDestroy;
        pvpHouse.onDeadDelegateList += houseDead;
        pvpHouse.dps = (float)((decimal)house.atk * statuDown);
        pvpHouse.atkSpeed = house.atkSpeed;
        // Voodoo towers use a special attack trigger time of 2.0, and all other types use 3.0.
        pvpHouse.specialAtkTriggerTime = house.type == (int)HouseType.voodooTower ? 2.0f : 3.0f;
        pvpHouse.state = PVPHouse.DefenserState.idle;
        pvpHouse.pvpSoldierCreateManager = pvpSoldierCreateManager;
        pvpHouse.houseInfo = house;
        pvpHouse.houseCoinInfoObject = houseCoinInfo;
        pvpHouse.attackerMark = new AttackerMark(ActorType.House, pvpHouse);
        pvpHouse.specialAtksList = creatSpecialAttack(house.defendedAreaPeopleSequence, pvpGameManager.pvpDefenceInfoTribalInfo);
        pvpHouse.pvpDinoCreateManager = pvpDinoCreateManager;
        pvpHouse.pvpHouseCreateManger = this;
        // houseID is the creation index, which setCharmRule and houseGetHit use as the key for
        // point tables.
        pvpHouse.houseID = houseNumber;
        pvpHouse.setRandomList(pvpGameManager.randomList);
        pvpHouse.shareTotemCoin = shareTotemCoin;
        pvpHouse.setStartElement(house.element);
        houseNumber++;
        // Because houses are appended here, later-created houses sit nearer the end of the list
        // and count as nearer the front.
        houseList.Add(pvpHouse);

        if (house.type == (int)HouseType.totem)
        {
            lastHouse = pvpHouse;
        }

        // The tower's level is passed as getAttackerName's photoID argument.
        Transform houseAttackerTransform = getAttackerName(house.type, house.level);
        Transform houseAttacker = Instantiate(houseAttackerTransform, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
        houseAttacker.gameObject.name = "HouseAttacker";
        Transform floatTxt = houseAttacker.Find("FloatTxt");
        CreatHitFloatTextController floatTextController = floatTxt.GetComponent<CreatHitFloatTextController>();

        HealthBar healthBar = houseAttacker.Find("HPBar").GetComponent<HealthBar>();

        if (house.type == (int)HouseType.totem)
        {
            healthBar.hide();
        }

        string aimingAttackerName = getAimingSpotName(house.type, house.photoID);
        Transform aimingAttackerTransform = Resources.Load<Transform>(aimingAttackerName);
        Transform aimingAttacker = Instantiate(aimingAttackerTransform, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
        string specialAttackerName = getSpecialAttackerName(house.type, house.photoID);
        Transform specialAttackerTransform = Resources.Load<Transform>(specialAttackerName);

        Transform specialAttacker = Instantiate(specialAttackerTransform, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
        Transform statusEffect = Instantiate(statusEffectPoint, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
        Transform buffPoint = Instantiate(statusEffectPoint, new Vector3(0, 0, 0), Quaternion.identity) as Transform;

        Transform projectileNode = houseAttacker.FindChild("AttackObject").transform;
        AttackController_Launcher attackController = projectileNode.GetComponent<AttackController_Launcher>();
        attackController.projectile = Resources.Load<Transform>(getProjectileName(house.type));

        houseAttacker.parent = houseTransform;
        houseAttacker.localPosition = new Vector3(0, 0, -0.1f);

        // The HP bar sits at local height 87, and its two display thresholds are set to half and a
        // quarter.
        healthBar.setHpBarLocalPositionY(87.0f);

        healthBar.threshold2 = 0.5f;
        healthBar.threshold1 = 0.25f;

        // FloatTxt is looked up again; when found, it is moved up and right and given an
        // additional CreatHitFloatTextController, which the house keeps as its counteract display.
        Transform counterShow = houseAttacker.FindChild("FloatTxt");
        if (counterShow != null)
        {
            counterShow.localPosition = new Vector3(30.0f, 93.0f, counterShow.transform.localPosition.z - 0.4f); ;
            pvpHouse.counteractShow = counterShow.gameObject.AddComponent<CreatHitFloatTextController>();
            pvpHouse.counteractShowTraget = counterShow.gameObject;
        }


        aimingAttacker.parent = houseTransform;
        aimingAttacker.localPosition = new Vector3(0, 0, 0);

        specialAttacker.parent = houseTransform;
        specialAttacker.localPosition = new Vector3(0, 0, 0);
        specialAttacker.name = "SpecialAttack";

        // The special-attack controller receives the house's attacker mark.
        SpecialAttackController splAtkController = specialAttacker.gameObject.GetComponent<SpecialAttackController>();
        pvpHouse.specialAttackController = splAtkController;
        splAtkController.setPVPActor(pvpHouse.attackerMark);


        statusEffect.parent = houseTransform;
        statusEffect.name = "StatusEffectPoint";
        statusEffect.localPosition = new Vector3(1.050976f, 3.521973f, -0.5f);

        buffPoint.parent = houseTransform;
        buffPoint.name = "BuffLayer";
        buffPoint.localPosition = new Vector3(0, 0, -0.1f);


        HPController hpController = houseTransform.gameObject.AddComponent<HPController>();

        pvpHouse.hpController = hpController;
        hpController.targetActor = pvpHouse;
        hpController.healthBar = healthBar;

        // Max HP comes from the tower, and current HP is set from the same status factor used for
        // dps, which is 1.0 for the totem.
        hpController.setMaxHP((int)house.maxHP);
        hpController.setCurrentHP((float)statuDown);

        // houseGetHit runs on each hit and erupts charm and anger points as HP drops past the
        // thresholds.
        hpController.hitDelegate += houseGetHit;
        hpController.floatTextController = floatTextController;



        // An empty child, placed above and to the right of the HP bar, carries the battle item
        // effect display.
        GameObject battleItemShowPointGO = new GameObject();
        battleItemShowPointGO.transform.position = healthBar.transform.position + new Vector3(0.425f, 0.5f, 0f);
        battleItemShowPointGO.transform.parent = houseTransform;
        battleItemShowPointGO.transform.name = "BattleIteamPoint";
        battleItemShowPointGO.AddComponent<BattleIteamEffectShowController>();


        if (house.type != (int)HouseType.totem)
        {
            Transform hpBar = houseAttacker.FindChild("HPBar");
            healthBar.initialize(1.0f);

            Transform layer = GameObject.Find("HightLightLayer").transform;
            Transform abilityWarning = Instantiate(Resources.Load<Transform>("PVP/HouseAbilityWarning"), new Vector3(hpBar.position.x - 0.45f, hpBar.position.y + 0.6f, layer.position.z + 0.08f), Quaternion.identity) as Transform;
            pvpHouse.pvpHouseAbilityWarning = abilityWarning.GetComponent<PVPHouseAbilityWarning>();
            pvpHouse.pvpHouseAbilityWarning.init();


            Transform charmPointCreater = Instantiate(Resources.Load<Transform>("PVP/DinoCharmPointCreater"), statusEffect.position + new Vector3(0, 0, 1), Quaternion.identity) as Transform;
            charmPointCreater.name = "DinoCharmPointCreater";
            charmPointCreater.parent = houseTransform;
            pvpHouse.creatCharmPointController = charmPointCreater.GetComponent<CreatCharmPointController>();



            floatTxt.localPosition = new Vector3(hpBar.localPosition.x + 13, 93f, floatTxt.transform.localPosition.z);
            statusEffect.position = new Vector3(hpBar.position.x + 0.5f, statusEffect.position.y, statusEffect.position.z);

            // Icons for ability IDs 1 through 14 are created up front, so abilitySettings must
            // contain every one of these keys.
            for (int i = 1; i < 15; i++)
            {
                AbilityInfoObject tmp = dbManager.abilitySettings[i];
                pvpHouse.pvpHouseAbilityWarning.createHouseAbilityIcon(tmp.icon, i);
            }

            // damageLevel from initialize drives the tower's damaged look.
            house.showDamagedAnime(damageLevel);

            Transform hpelementIcon = Instantiate(elementHPIcon, hpBar.position, Quaternion.identity) as Transform; ;
            hpelementIcon.parent = hpBar;

            HPElementIcon hpElementIconSc = hpelementIcon.GetComponent<HPElementIcon>();
            hpElementIconSc.init(house.element);

            pvpHouse.hpElementIcon = hpElementIconSc;
        }


        // Wells get no coin creator, so creatCoinController stays unset for them.
        if (house.type != (int)HouseType.well)
        {
            Transform coinCreat = Instantiate(coinEffectMaker, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
            coinCreat.parent = houseTransform;
            coinCreat.localPosition = new Vector3(1, 0, -0.1f);

            pvpHouse.creatCoinController = coinCreat.GetComponent<CreatCoinController>();
        }


        if (house.type == (int)HouseType.totem)
        {
            Transform treasureCreater = Instantiate(Resources.Load<Transform>("PVP/TreasureCreater"), new Vector3(0, 0, 0), Quaternion.identity) as Transform;
            treasureCreater.parent = houseTransform;
            treasureCreater.localPosition = new Vector3(1, 0, -0.1f);

            int treasurenum = 0;
            // The treasure count is nonzero only in PvE, where it is the number of extra win
            // rewards plus win rewards; in other modes the totem's treasure creator gets 0.
            if(dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.PvE)
            {
                if(dbManager.pvpSetInfoObject.extraWinRewards.Count != 0)
                {
                    treasurenum = treasurenum + dbManager.pvpSetInfoObject.extraWinRewards.Count;
                }

                if (dbManager.pvpSetInfoObject.winRewards.Count != 0)
                {
                    treasurenum = treasurenum + dbManager.pvpSetInfoObject.winRewards.Count;
                }
            }

            treasureCreater.GetComponent<CreateTreasureController>().treasureNum = treasurenum;
        }

        houseTransform.parent = houseParent;

        SpecialAttackController splHouseAtkController = specialAttacker.gameObject.GetComponent<SpecialAttackController>(); ;
        splHouseAtkController.pvpSoldierCreateManager = pvpSoldierCreateManager;
        splHouseAtkController.pvpDinoCreateManager = pvpDinoCreateManager;
        splHouseAtkController.pvpGameManager = pvpGameManager;
        splHouseAtkController.houseHP = (int)house.maxHP;
        splHouseAtkController.setRandomList(pvpGameManager.randomList);

        // In water worlds, two moving-water effects are placed at x + 0.5 and x + 1.5 from the
        // house and removed through its destroy delegates.
        if (PVPGameManager.getRuntime().isInWaterWoald)
        {
            Transform waterEffect = Instantiate(waterMoveEffect, new Vector3(pvpHouse.transform.position.x + 0.5f, 0f, 0f), Quaternion.identity) as Transform;
            WaterEffectController waterEffectController = waterEffect.GetComponent<WaterEffectController>();
            pvpHouse.onDestroyDelegateList += waterEffectController.removeWaterEffect;

            Transform waterEffect2 = Instantiate(waterMoveEffect, new Vector3(pvpHouse.transform.position.x + 1.5f, 0f, 0f), Quaternion.identity) as Transform;
            WaterEffectController waterEffectController2 = waterEffect2.GetComponent<WaterEffectController>();
            pvpHouse.onDestroyDelegateList += waterEffectController2.removeWaterEffect;
        }

        // Called after all children exist, with the collapse-effect and flow prefabs that
        // initialize and Start loaded.
        pvpHouse.init(housesCollapseEffectMaker, houseFlow);


        AbilityInfoObject abilityInfo = null;
        List<BuffStaticInfoObject.Order> buffOrderList = new List<BuffStaticInfoObject.Order>();
        BtBuff btBuff = null;

        // Voodoo, arrow and egg towers read ability settings 51, 52 and 53. A buff ability yields
        // a level-1 BtBuff, and any other ability yields a copy of its buff orders; walls and the
        // totem keep an empty order list and a null buff.
        if (house.type == (int)HouseType.voodooTower)
        {
            abilityInfo = dbManager.abilitySettings[51];
            if (abilityInfo.isBuff)
            {
                btBuff = new BtBuff(abilityInfo.buffId, 1);
            }
            else
            {
                buffOrderList.AddRange(dbManager.buffDataTable[abilityInfo.buffId].orders);
            }
        }
        else if (house.type == (int)HouseType.arrowTower)
        {
            abilityInfo = dbManager.abilitySettings[52];
            if (abilityInfo.isBuff)
            {
                btBuff = new BtBuff(abilityInfo.buffId, 1);
            }
            else
            {
                buffOrderList.AddRange(dbManager.buffDataTable[abilityInfo.buffId].orders);
            }
        }
        else if (house.type == (int)HouseType.eggTower)
        {
            abilityInfo = dbManager.abilitySettings[53];
            if (abilityInfo.isBuff)
            {
                btBuff = new BtBuff(abilityInfo.buffId, 1);
            }
            else
            {
                buffOrderList.AddRange(dbManager.buffDataTable[abilityInfo.buffId].orders);
            }
        }

        pvpHouse.attackOrderList = buffOrderList;
        pvpHouse.attackDamageBuff = btBuff;

        // Null when the mode is not a raid mode or when no reward matches this house type.
        PVPDestoryTowerReward destoryTowerReward = destoryTowerRewardList.Find(x => x.houseType == (HouseType)house.type);
        pvpHouse.destoryTowerReward = destoryTowerReward;

        return pvpHouse;
    }
    /// <summary>
    /// The totem maps to the folder path itself. Other types append a type suffix and a three-digit
    /// photo ID, so an arrow tower with photo 7 gives .../AimingSpot_ArrowTower_007; a type with no
    /// case gets only the number suffix.
    /// </summary>
    private string getAimingSpotName(int type, int photoID)
    {
        if (type == (int)HouseType.totem)
        {
            return "Houses/PVPHouseItem/HouseAimingSpot";
        }
        else
        {
            string houseAimingSpotName = "Houses/PVPHouseItem/HouseAimingSpot/AimingSpot";
            string houseAimingSpotNameProtion = string.Empty;
            switch (type)
            {
                case (int)HouseType.voodooTower:
                    houseAimingSpotNameProtion = "_VoodooTower";
                    break;
                case (int)HouseType.wall:
                    houseAimingSpotNameProtion = "_Wall";
                    break;
                case (int)HouseType.eggTower:
                    houseAimingSpotNameProtion = "_EggTower";
                    break;
                case (int)HouseType.arrowTower:
                    houseAimingSpotNameProtion = "_ArrowTower";
                    break;
            }
            houseAimingSpotName += houseAimingSpotNameProtion + "_" + photoID.ToString("000");

            return houseAimingSpotName;
        }
    }
    /// <summary>
    /// Builds the attacker prefab path with the same scheme and loads it, falling back to the
    /// generic PVPHouseAttack prefab when the specific path loads nothing. The totem has no case,
    /// so its path ends in Attack_ followed by the three-digit number.
    /// </summary>
    private Transform getAttackerName(int type, int photoID)
    {
        string houseAttackName = "Houses/PVPHouseItem/PVPHouseAttack/Attack";

        string houseAttackNameProtion = string.Empty;
        switch (type)
        {
            case (int)HouseType.voodooTower:
                houseAttackNameProtion = "_VoodooTower";
                break;
            case (int)HouseType.wall:
                houseAttackNameProtion = "_Wall";
                break;
            case (int)HouseType.eggTower:
                houseAttackNameProtion = "_EggTower";
                break;
            case (int)HouseType.arrowTower:
                houseAttackNameProtion = "_ArrowTower";
                break;
        }
        houseAttackName += houseAttackNameProtion + "_" + photoID.ToString("000");
        Transform houseAttackerTransform = Resources.Load<Transform>(houseAttackName);
        if (houseAttackerTransform == null)
        {
            houseAttackerTransform = Resources.Load<Transform>("Houses/PVPHouseItem/PVPHouseAttack");
        }
        return houseAttackerTransform;
    }

    /// <summary>
    /// Uses the same naming scheme as getAimingSpotName, under HouseSpecialAttack.
    /// </summary>
    private string getSpecialAttackerName(int type, int photoID)
    {
        if (type == (int)HouseType.totem)
        {
            return "Houses/PVPHouseItem/HouseSpecialAttack";
        }
        else
        {
            string specialAttackerName = "Houses/PVPHouseItem/HouseSpecialAttack/SpecialAttack";
            string specialAttackerNameProtion = string.Empty;
            switch (type)
            {
                case (int)HouseType.voodooTower:
                    specialAttackerNameProtion = "_VoodooTower";
                    break;
                case (int)HouseType.wall:
                    specialAttackerNameProtion = "_Wall";
                    break;
                case (int)HouseType.eggTower:
                    specialAttackerNameProtion = "_EggTower";
                    break;
                case (int)HouseType.arrowTower:
                    specialAttackerNameProtion = "_ArrowTower";
                    break;
            }
            specialAttackerName += specialAttackerNameProtion + "_" + photoID.ToString("000");

            return specialAttackerName;
        }
    }

    /// <summary>
    /// Egg towers fire their own projectile, and every other type uses the generic house
    /// projectile.
    /// </summary>
    private string getProjectileName(int type)
    {
        if (type == (int)HouseType.eggTower)
        {
            return "Projectile/EggTowerProjectile";
        }
        else
        {
            return "Projectile/HouseProjectile";
        }
    }



    /// <summary>
    /// Removes the house from both lists, because by destroy time it may be in either one.
    /// </summary>
    public void houseDestroy(GameObject _object)
    {
        PVPHouse pvphouse = _object.GetComponent<PVPHouse>();
        houseList.Remove(pvphouse);
        deadHouseList.Remove(pvphouse);
    }
    /// <summary>
    /// Death handler: it clears the mini-map icon and reports the coin share, robbed coin and any
    /// destroy reward to PVPGameManager. It then moves the house from houseList to deadHouseList,
    /// which changes which house counts as the front.
    /// </summary>
    public void houseDead(GameObject _object)
    {
        PVPHouse pvphouse = _object.GetComponent<PVPHouse>();

        if (houseMiniMapIconCreater != null)
        {
            houseMiniMapIconCreater.deleteHouseIconWithProstionID(pvphouse.houseInfo.positionID);
        }

        // Only houses that received a positive share of the totem coin report it.
        if (pvphouse.shareTotemCoin > 0)
        {
            pvpGameManager.defenseBuildingDestory(pvphouse.shareTotemCoin);
        }

        if (pvphouse.houseCoinInfoObject != null)
        {

            // A new record carries the original id and coin, plus the coin robbed so far.
            pvpGameManager.houseDestroy(new PvPHouseCoinInfoObject(pvphouse.houseCoinInfoObject.id
            , pvphouse.houseCoinInfoObject.coin, pvphouse.robberCoin));
        }

        if (pvphouse.destoryTowerReward != null)
        {
            // The reward is copied before it is handed over.
            pvpGameManager.getDestoryReward(new PVPDestoryTowerReward(pvphouse.destoryTowerReward));
        }

        deadHouseList.Add(pvphouse);
        houseList.Remove(pvphouse);

        if (pvphouse.houseInfo.type != (int)HouseType.totem)
        {
            damagePositionId = pvphouse.houseInfo.dynamicData.positionID;
        }
    }

    /// <summary>
    /// Returns index 1 when more than one house remains, and index 0 otherwise.
    /// </summary>
    public PVPHouse getLastHouse()
    {
        if(houseList.Count == 1)
            return houseList[0];

        return houseList[1];
    }

    /// <summary>
    /// Scans backwards from the end of the list and returns the first house not marked dead, or
    /// null if there is none.
    /// </summary>
    public PVPActor getFirstAttackTargetHouse()
    {
        PVPHouse result = null;

        for (int i = 0; i < houseList.Count; i++)
        {
            if (houseList[houseList.Count - 1 - i].state != PVPHouse.DefenserState.dead)
            {
                result = houseList[houseList.Count - 1 - i];
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// The front house is the last element of the list; returns null when the list is empty.
    /// </summary>
    public PVPHouse getFirstHouse()
    {
        if (houseList.Count == 0)
        {
            return null;
        }
        return houseList[houseList.Count - 1];
    }

    /// <summary>
    /// Returns the house just behind the front, but only if its positionID is at most one below the
    /// front's and it is not the totem. For example, with the front at position 5, a house at 4 is
    /// returned, while a house at 3 gives null.
    /// </summary>
    public PVPHouse getSecondHouse()
    {
        if (houseList.Count <= 1)
        {
            return null;
        }

        int firstHouseIndex = houseList[houseList.Count - 2].houseInfo.positionID;
        int secondHouseIndex = houseList[houseList.Count - 1].houseInfo.positionID;

        if (secondHouseIndex - firstHouseIndex > 1)
        {
            return null;
        }

        if (houseList[houseList.Count - 2].houseInfo.type == (int)HouseType.totem) {

            return null;

        }
        return houseList[houseList.Count - 2];
    }

    /// <summary>
    /// Applies the same test one step further back: the third-from-last house is returned only if
    /// its positionID is adjacent to the second-from-last and it is not the totem. The gap between
    /// the second-from-last house and the front is not checked here.
    /// </summary>
    public PVPHouse getThirdHouse()
    {
        if (houseList.Count <= 2) {
            return null;
        }

        int firstHouseIndex = houseList[houseList.Count - 3].houseInfo.positionID;
        int secondHouseIndex = houseList[houseList.Count - 2].houseInfo.positionID;

        if (secondHouseIndex - firstHouseIndex > 1) {
            return null;
        }

        if (houseList[houseList.Count - 3].houseInfo.type == (int)HouseType.totem) {

            return null;
        }
        return houseList[houseList.Count - 3];
    }

    /// <summary>
    /// With two houses this returns the front (index 1), and with one it returns that house;
    /// otherwise it returns getSecondHouse, which can be null, including for an empty list.
    /// </summary>
    public PVPHouse getNextHouse()
    {
        PVPHouse result = null;
        if (houseList.Count == 2)
            result = houseList[1];
        else if (houseList.Count == 1)
            result = houseList[0];
        else
            result = getSecondHouse();

        return result;
    }

    /// <summary>
    /// Returns a new list, so callers can change it without affecting houseList.
    /// </summary>
    public List<PVPActor> getAllHouseWithoutTotem()
    {
        List<PVPActor> results = new List<PVPActor>();
        for(int i = 0; i < houseList.Count;i++)
        {
            if (houseList[i].houseInfo.type != (int)HouseType.totem)
            {
                results.Add(houseList[i]);
            }
        }
        return results;
    }

    public List<PVPActor> getAllHouses()
    {
        List<PVPActor> results = new List<PVPActor>();
        for (int i = 0; i < houseList.Count; i++)
        {
            results.Add(houseList[i]);
        }
        return results;
    }

    /// <summary>
    /// Only houses whose state is currently attack.
    /// </summary>
    public List<PVPActor> getFightingHouse()
    {
        List<PVPActor> results = new List<PVPActor>();
        for (int i = 0; i < houseList.Count; i++)
        {
            if (houseList[i].state == PVPHouse.DefenserState.attack)
                results.Add(houseList[i]);
        }
        return results;
    }

    /// <summary>
    /// Returns the house one index after the given one, which is one step toward the front, unless
    /// that house is a well. Returns null when the given house is the front or is absent, and also
    /// if any exception occurs during the scan.
    /// </summary>
    public PVPHouse getPreviousHouse(PVPActor house)
    {
        PVPHouse result = null;

        try {
            for (int i = houseList.Count - 1; i >= 0; i--)
            {
                PVPHouse actor = houseList[i];
                if (actor == house && i <= houseList.Count - 2 && houseList[i + 1].houseInfo.type != (int)HouseType.well)
                {
                    result = houseList[i + 1];
                }
            }
        } catch
        {
            return null;
        }

        return result;
    }

    /// <summary>
    /// First live house with that positionID, or null.
    /// </summary>
    public PVPHouse getHouseUsePostionID(int postionID)
    {
        PVPHouse result = null;
        result = houseList.Find(x => x.houseInfo.positionID == postionID);
        return result;
    }


    //房屋動作遊玩中功能

    private void setHouseOpenSpecialAttack(PVPHouse house)
    {
        // Null and dead houses are left untouched; the flag is only ever set to true here.
        if (house == null)
        {
            return;
        }
        if (house.state == PVPHouse.DefenserState.dead) {
            return;
        }

        house.openSpecialAttack = true;
    }

    private void setHouseToAttackTarget(PVPHouse house)
    {
        if (house == null)
        {
            return;
        }

        // Dead and dying houses are never put back into attack.
        if (house.state == PVPHouse.DefenserState.dead|| house.state == PVPHouse.DefenserState.dying || house.state == PVPHouse.DefenserState.intoDying) {
            return;
        }

        if (house.state != PVPHouse.DefenserState.attack) //this add for first house reset in this round
        {
            // This runs every frame, so the guard grants the dino soul buff once per switch into
            // attack rather than once per frame.
            house.addDinoSoulBuff();
        }
        
        house.state = PVPHouse.DefenserState.attack;
    }

    /// <summary>
    /// Dying houses are also reset to idle; only dead houses keep their state.
    /// </summary>
    private void setAllHousesToStopAttackTarget()
    {
        for (int i = 0; i < houseList.Count; i++)
        {
            if (houseList[i].state != PVPHouse.DefenserState.dead)
            {
                houseList[i].state = PVPHouse.DefenserState.idle;
            }
        }
    }

    /// <summary>
    /// Maps each person ID in the tower's defender sequence to their profession's ability ID. IDs
    /// with no matching person in tribalInfo, or whose profession has no ability (-1), are skipped,
    /// so the result can be shorter than the input.
    /// </summary>
    private List<SpecialAttackType> creatSpecialAttack(List<int> peopleIDList, TribalInfoObject tribalInfo)
    {
        List<SpecialAttackType> specialAttackList = new List<SpecialAttackType>();
        for (int i = 0; i < peopleIDList.Count; i++)
        {
            People people = tribalInfo.people.Find(x => x.id == peopleIDList[i]);
            if (people != null)
            {
                int ablilityID = PVPHouse.getDefecneProfessionAbilityID((int)people.profession, dbManager);
                if (ablilityID != -1)
                {
                    specialAttackList.Add((SpecialAttackType)ablilityID);
                }
            }
        }
        return specialAttackList;
    }

    public int getHouseCount()
    {
        return houseList.Count;
    }
    /// <summary>
    /// True while any house, including the totem, is still in houseList.
    /// </summary>
    public bool checkLastHouseLive()
    {
        if (houseList.Count == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Appends atk to a log grouped by the number of live houses: whenever the count differs from
    /// the last call, a header such as -------3-------- is written first. For example, three calls
    /// with 3 houses and then one with 2 give header 3, three entries, header 2, then one entry.
    /// </summary>
    public void saveHouseAtk(string atk)
    {
        if (atkHouse == -1)
        {
            atkHouse = houseList.Count;
            string tmpString = "-------" + houseList.Count.ToString() + "--------";
            atkTargetName.Add(tmpString);
            atkTargetName.Add(atk);
        }
        else
        {
            if (atkHouse == houseList.Count)
            {
                atkTargetName.Add(atk);
            }
            else
            {
                atkHouse = houseList.Count;
                string tmpString = "-------" + houseList.Count.ToString() + "--------";
                atkTargetName.Add(tmpString);
                atkTargetName.Add(atk);
            }
        }
    }

    /// <summary>
    /// Serialises the log as a JSON string array with LitJson.
    /// </summary>
    public string creatActionJsonString()
    {
        return JsonMapper.ToJson(atkTargetName);
    }

    /// <summary>
    /// Replays and negative hits do nothing, and any tower whose type value is at or above well's
    /// is skipped. For other houses, one hit can cross several HP thresholds, and points are
    /// erupted for each level passed.
    /// </summary>
    public void houseGetHit(GameObject go,int hitHp)
    {
        if (dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.replay)
        {
            return;
        }

        PVPHouse pvpHouse = go.GetComponent<PVPHouse>();
        Tower tower = go.GetComponent<Tower>();

        if (tower.type >= (int)HouseType.well || hitHp < 0)
            return;

        // Houses with no table, such as the totem, fall through without erupting anything.
        if (fightintPointDictionary.ContainsKey(pvpHouse.houseID))
        {
            PVPHouseForDinoFightintPoint fightPoint = fightintPointDictionary[pvpHouse.houseID];
            if (fightPoint.hpPointLevel >= fightPoint.getMaxLevelCount)
            {
                return;
            }

            // Loops while current HP is at or below the threshold the record reports for its
            // current level, so one large hit that passes two thresholds erupts both levels in
            // order.
            while (pvpHouse.hpController.HP <= fightPoint.getLevelHp)
            {
                // The eruption direction is set on the front house's creator, Center when the hit
                // house is the front and Back otherwise, while the points themselves come from the
                // hit house's creator.
                PVPHouse firstHouse = getFirstHouse();
                if (firstHouse == pvpHouse)
                {
                    firstHouse.creatCharmPointController.setEruptDirction(CreatCharmPointController.DirectionType.Center);
                }
                else
                {
                    firstHouse.creatCharmPointController.setEruptDirction(CreatCharmPointController.DirectionType.Back);
                }

                int charmPoint = fightPoint.getLevelCharmPointNumber;
                int angerPoint = fightPoint.getLevelAngerPointNumber;
                // Point values are copied from PVPGameManager before every eruption.
                pvpHouse.creatCharmPointController.oneCharmPointGetPoint = pvpGameManager.oneCharmPointGetPoint;
                pvpHouse.creatCharmPointController.oneAngryPointGetPoint = pvpGameManager.oneAngryPointGetPoint;
                pvpHouse.creatCharmPointController.eruptCharmPoint(charmPoint);
                pvpHouse.creatCharmPointController.eruptAngeryPoint(angerPoint);

                if (charmPoint > 0 || angerPoint > 0)
                {
                    if (charmPointCreatDelegate.Count > 0)
                    {
                        foreach (VoidDelegate voidDelegate in charmPointCreatDelegate)
                        {
                            voidDelegate(this.gameObject);
                        }
                    }
                }

                // The level advances on every pass, so each threshold erupts at most once; the
                // break stops at the last level.
                fightPoint.hpPointLevel += 1;

                if(fightPoint.hpPointLevel >= fightPoint.getMaxLevelCount)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Builds a house's point table from the per-type lists at index type minus one. The table
    /// holds HP levels from the creation points, a charm and an anger count per level, and running
    /// totals of each. The counts come from getFightPointList, seeded by houseID.
    /// </summary>
    private void setHouseDinoSkillPointList(int houseID, int housetype)
    {

        float[] tmpCPCreatPointList = CPCreatPointList[housetype - 1];
        int[] tmpCPDamageMinList = CPMinNumberList[housetype - 1];
        int[] tmpCPDamageMaxList = CPMaxNumberList[housetype - 1];

        int[] tmpAPDamageMinList = APMinNumberList[housetype - 1];
        int[] tmpAPDamageMaxList = APMaxNumberList[housetype - 1];

        PVPHouseForDinoFightintPoint tmpPVPHouseForDinoFightintPoint = new PVPHouseForDinoFightintPoint();
        tmpPVPHouseForDinoFightintPoint.setHpLevelList(new List<float>(tmpCPCreatPointList));

        List<int> cpPointList = getFightPointList(new List<int>(tmpCPDamageMaxList),
                                                  new List<int>(tmpCPDamageMinList),
                                                  tmpCPCreatPointList.Length, houseID);
        List<int> apPointList = getFightPointList(new List<int>(tmpAPDamageMaxList),
                                                  new List<int>(tmpAPDamageMinList),
                                                  tmpCPCreatPointList.Length, houseID);
        // Running totals: counts [0,1,1] give [0,1,2].
        List<int> tcpPointList = getTotalFightPointList(cpPointList);
        List<int> tapPointList = getTotalFightPointList(apPointList);
        tmpPVPHouseForDinoFightintPoint.setCharmPointNumberList(cpPointList);
        tmpPVPHouseForDinoFightintPoint.setAngerPointNumberList(apPointList);
        tmpPVPHouseForDinoFightintPoint.setTotalCharmPointNumberList(tcpPointList);
        tmpPVPHouseForDinoFightintPoint.setTotalAngerPointNumberList(tapPointList);

        fightintPointDictionary.Add(houseID, tmpPVPHouseForDinoFightintPoint);
    }

    private List<int> getTotalFightPointList(List<int> pointList)
    {
        List<int> totals = new List<int>();
        int runningTotal = 0;
        for (int i = 0; i < pointList.Count; i++)
        {
            runningTotal += pointList[i];
            totals.Add(runningTotal);
        }
        return totals;
    }

    /// <summary>
    /// For each level, the count is fixed when max equals min; otherwise it is randomList[(seed*i)
    /// % randomList.Count] % (max - min + 1) + min. For example, seed 3, level 2 and a list of 10
    /// pick entry 6; if that entry holds 17 and the range is 0..1, 17 % 2 + 0 = 1. At level 0 the
    /// index is always 0, so every house rolls the same value there.
    /// </summary>
    private List<int> getFightPointList(List<int> maxList, List<int> minList, int listCount, int seed)
    {
        List<int> tmpList = new List<int>();
        for (int i = 0; i < listCount; i++)
        {
            int tmpInt;
            if (maxList[i] == minList[i])
            {
                tmpInt = maxList[i];
            }
            else
            {
                tmpInt = randomList[(seed * i) % randomList.Count] % (maxList[i] - minList[i] + 1) + minList[i];
            }
            tmpList.Add(tmpInt);
        }
        return tmpList;
    }

    /// <summary>
    /// Sums each table's total charm count and scales it by the points given per charm point.
    /// </summary>
    public int getTotalCreateChaemPoint()
    {
        int total = 0;
        foreach (KeyValuePair<int, PVPHouseForDinoFightintPoint> entry in fightintPointDictionary)
        {
            total = total + entry.Value.getLevelTotalCharmPointNumber;
        }
        return total * pvpGameManager.oneCharmPointGetPoint;
    }

    /// <summary>
    /// Same as the charm total, using anger counts and points per anger point.
    /// </summary>
    public int getTotalCreateAngerPoint()
    {
        int total = 0;
        foreach (KeyValuePair<int, PVPHouseForDinoFightintPoint> entry in fightintPointDictionary)
        {
            total = total + entry.Value.getLevelTotalAngerPointNumber;
        }
        return total * pvpGameManager.oneAngryPointGetPoint;
    }

    /// <summary>
    /// The front house reports only its robbed coin, with the coin amount given as 0; it does not
    /// die and stays in houseList.
    /// </summary>
    public void setFirstHouseRobberCoinAtLose()
    {
        PVPHouse firstHouse = getFirstHouse();
        if (firstHouse == null)
        {
            return;
        }

        if (firstHouse.houseCoinInfoObject != null)
        {
            pvpGameManager.houseDestroy(new PvPHouseCoinInfoObject(firstHouse.houseCoinInfoObject.id
            ,0, firstHouse.robberCoin));
        }
    }

    public void pauesAllHouse()
    {
        for(int i =0;i< houseList.Count;i++)
        {
            houseList[i].paues();
        }
    }

    public void hideAllHouseHpBar()
    {
        for (int i = 0; i < houseList.Count; i++)
        {
            houseList[i].hideHpBar();
        }
    }

    public void destoryAllHouse()
    {
        List<PVPHouse> houses = new List<PVPHouse>(houseList);
        for (int i = 0; i < houses.Count; i++)
        {
            var baseHP = houses[i].hp;
            // Hitting each house for its full HP makes it go through the normal death path and
            // rewards. houseDead removes houses from houseList during the loop, so a copy is
            // walked instead.
            houses[i].onHit((int)baseHP, CreatHitFloatTextController.FloatTextType.DEFAULT);
        }
    }
}
