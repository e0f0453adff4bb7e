/*
 * Spawns, tracks and queries the player's summoned PVP soldiers. Start loads the effect prefabs
 * and initialize builds per-type creation data and type buckets; after that, soldierAttack (charm
 * slots 1 and 2) and battleIteamCreateSoldier (slot 3) both go through createSoldier, which
 * instantiates a soldier, wires its callbacks and files it into several overlapping lists. Each
 * game frame, onGamePlayUpDate points living soldiers at the first attack-target house, advances
 * living, retreating and dead soldiers, and counts down the charm and retreat cooldowns. The
 * soldiers' own callbacks move them between the lists and refund charm bottles, and the get*
 * methods pick targets from those lists, most of them returning nothing while a retreat is
 * running.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Spine;

public class PVPSoldierCreateManager : MonoBehaviour
{
  public GameObject creatPoint;					//	創造兵位置
  public PVPHouseCreateManger pvpHouseCreateManger;
  public PVPDinoCreateManager pvpDinoCreateManager;
  public PVPProjectileCreateManager pvpProjectileCreateManager;
  public TribalInfoObject tribalInfoObject;
  public DatabaseManager dbManager;
  public SoldierHPIconCreater soldierHPIconCreater;
  /// <summary>
  /// Filled in initialize with every key of soldierSettings and then handed to
  /// soldierHPIconCreater.
  /// </summary>
  List<int> slodierIDList = new List<int>();	//  會用到的兵ID
  /// <summary>
  /// Creation data for each soldier type id, used by createSoldier for slot-3 (battle item) spawns;
  /// it is filled with Add and never cleared, so a second initialize on the same manager throws on
  /// the first duplicate key.
  /// </summary>
  Dictionary<int, SoldierCreateInfoObject> soldierCreateInfoDic = new Dictionary<int, SoldierCreateInfoObject>();

  /// <summary>
  /// Creation data for charm slots 1 and 2, null when the matching People is null;
  /// checkSoliderToCreat refuses a slot whose data is null outside replay mode.
  /// </summary>
  private SoldierCreateInfoObject creatSoldier_01;
  private SoldierCreateInfoObject creatSoldier_02;
  public People soldierInfo_01;
  public People soldierInfo_02;

  #region "Transform FlyWeight"
  /// <summary>
  /// Prefabs loaded once in Start; createSoldier instantiates a fresh copy of each per soldier, so
  /// Start must have run before the first spawn.
  /// </summary>
  private Transform aimingSpot;
  private Transform soldierAttacker;
  /// <summary>
  /// Refreshed each frame from the first attack-target house; soldiers created while it is null are
  /// given a null target.
  /// </summary>
  private PVPActor attackTarget;
  private Transform meleeSoldierHitShowObject;
  private Transform launcherSoldierHitShowObject;
  private Transform summon;
  private Transform propsSummon;
  private Transform waterMoveEffect;
  private Transform propsGlowEffect;
  private Transform protectingMaskEffect;
  #endregion
  /// <summary>
  /// One bucket per soldier type from soldierSettings, created in initialize; createSoldier,
  /// soldierDead and soldierDestroy index it directly, so the type must be one of those keys.
  /// </summary>
  public Dictionary<enumTarget, List<Soldier>> soldierDic;
  /// <summary>
  /// Spawn counter used in the GameObject name and depth; it is incremented only after a soldier is
  /// fully built.
  /// </summary>
  private int peopleID;
  /// <summary>
  /// Incremented at the start of each spawn and never decremented, so besides counting spawns it
  /// shifts which randomList entry is used for offsets and random picks.
  /// </summary>
  public int soldiersNumber;
  /// <summary>
  /// A living charm-slot soldier is in soldiersList, activeSoldierList, its soldierDic bucket,
  /// soldier01List or soldier02List, the melee or launcher list and, unless it is a Soullink type,
  /// notSoulLinkSoldier; slot-3 soldiers use soldier03List in place of the slot lists.
  /// </summary>
  public List<Soldier> soldiersList = new List<Soldier>();
  /// <summary>
  /// Soldiers that have started retreating; they still get per-frame updates until destroyed.
  /// </summary>
  public List<Soldier> retreatSoldiersList = new List<Soldier>();
  /// <summary>
  /// Dead soldiers keep receiving per-frame updates here until soldierDestroy removes them.
  /// </summary>
  public List<Soldier> deadSoldiersList = new List<Soldier>();
  public List<Soldier> soldier01List = new List<Soldier>();
  public List<Soldier> soldier02List = new List<Soldier>();
  public List<Soldier> soldier03List = new List<Soldier>();
  /// <summary>
  /// Removed through activeSoldierRemove or soldierDestroy, not on death, so it can differ from
  /// soldiersList.
  /// </summary>
  public List<Soldier> activeSoldierList = new List<Soldier>();
  public List<Soldier> meleeSoldiersList = new List<Soldier>();
  public List<Soldier> launcherSoldiersList = new List<Soldier>();
  /// <summary>
  /// Candidates that getNotSoulLinkSoldier can pair with a soul-link soldier.
  /// </summary>
  public List<Soldier> notSoulLinkSoldier = new List<Soldier>();
  /// <summary>
  /// Frame number last passed to onGamePlayUpDate while useUpdate was false; it seeds the random
  /// offsets and picks.
  /// </summary>
  private int framNumber;
  /// <summary>
  /// Shared list taken from PVPGameManager; every index into it is taken modulo Count, so it must
  /// not be empty when soldiers are spawned or picked.
  /// </summary>
  private List<int> randomList = new List<int>();
  /// <summary>
  /// When true, soldiers are not updated here, but hit-show positions and cooldowns still advance.
  /// </summary>
  public bool useUpdate;
  /// <summary>
  /// Set by setSoldierRetreat while charm-slot soldiers leave; cleared in onGamePlayUpDate once
  /// soldier01List and soldier02List are both empty.
  /// </summary>
  public bool inRetreatType;
  public bool counteractShow = true;

  /// <summary>
  /// Copied into the matching charm timer on each spawn from that slot.
  /// </summary>
  private float soldierCharmCDTime_1;
  private float soldierCharmCDTime_2;
  private float charmCDTimer_1;
  private float charmCDTimer_2;
  /// <summary>
  /// Seconds left before charms and retreat can be used again, set to soldierRetreatCDTime when a
  /// retreat starts.
  /// </summary>
  private float retreatCDTimer;
  private float soldierRetreatCDTime = 5f;

  /// <summary>
  /// Profession of slot 1 as an int, or the int of People.Profession.valueHolder when the slot is
  /// empty; soldierAttack passes it as the type id.
  /// </summary>
  public int creatSoldierID_01
  {
    get
    {
      return (int)(soldierInfo_01 != null ? soldierInfo_01.profession : People.Profession.valueHolder);
    }
  }

  public int creatSoldierID_02
  {
    get
    {
      return (int)(soldierInfo_02 != null ? soldierInfo_02.profession : People.Profession.valueHolder);
    }
  }

  // 參考默認攻擊怪物次數的魅惑值
  private decimal referenceCharmPoint;

  // 煙霧魅惑值的Code
  decimal referenceCharmPointCode = 10.0m;

  /// <summary>
  /// The value is kept transformed: the setter stores -(v / 10) - 1 and the getter reverses it; for
  /// 3 the field holds -1.3 and the getter gives -(-1.3 + 1) * 10 = 3. With the field still at zero
  /// the getter returns -10.
  /// </summary>
  public int soldierCharmPoint
  {
    get
    {
      return System.Convert.ToInt32((-1.0m) * (referenceCharmPoint + 1.0m) * referenceCharmPointCode);
    }
    private set
    {
      referenceCharmPoint = (-1.0m) * (System.Convert.ToDecimal(value) / referenceCharmPointCode) - 1.0m;
    }
  }

  // 紀錄怪物獲得的魅惑值
  public int recordGetCharmPoint;
  // 參考大、小瓶魅惑值的值
  private decimal referenceCharmAmount_01;

  /// <summary>
  /// Backing value for slot 2's bottle count, stored in the same transformed form as slot 1.
  /// </summary>
  private decimal referenceCharmAmount_02;

  // 魅惑瓶Code
  decimal referenceCharmAmountCode = 200m;

  // 換算大魅惑瓶數量
  // 以小魅惑瓶數值為基準數值計算
  public int soldierCharmAmount_01
  {
    // Reverses the setter's -(v / 200) - 1: for 5 the field holds -1.025 and this returns
    // -(-0.025) * 200 = 5. Before initialize sets it, the field is zero and this returns -200, so
    // every check of "> 0" fails.
    get
    {
      return System.Convert.ToInt32((-1.0m) * (referenceCharmAmount_01 + 1.0m) * referenceCharmAmountCode);
    }
    // Private: only initialize, soldierCharmPointUsed and soldierRetreatOver change the bottle
    // count.
    private set
    {
      referenceCharmAmount_01 = (-1.0m) * (System.Convert.ToDecimal(value) / referenceCharmAmountCode) - 1.0m;
    }
  }

  // 換算小魅惑瓶數量
  public int soldierCharmAmount_02
  {
    get
    {
      return System.Convert.ToInt32((-1.0m) * (referenceCharmAmount_02 + 1.0m) * referenceCharmAmountCode);
    }
    private set
    {
      referenceCharmAmount_02 = (-1.0m) * (System.Convert.ToDecimal(value) / referenceCharmAmountCode) - 1.0m;
    }
  }

  #region "UI Propertys"
  /// <summary>
  /// Value shown for slot 1's button: while a retreat cooldown runs it takes priority; otherwise
  /// the charm timer is truncated, so 2.7 seconds shows as 2.
  /// </summary>
  public int getCharmCDTimer_1
  {
    get
    {
      if (soldierInfo_01 == null) return 0;
      return getRetreatCDTimer != 0 ? getRetreatCDTimer : (int)charmCDTimer_1;
    }
  }

  public int getCharmCDTimer_2
  {
    get
    {
      if (soldierInfo_02 == null) return 0;
      return getRetreatCDTimer != 0 ? getRetreatCDTimer : (int)charmCDTimer_2;
    }
  }

  /// <summary>
  /// Rounded up so any remaining fraction counts as a full second: 4.2 gives 5, 0.01 gives 1, and
  /// only an exact zero gives 0.
  /// </summary>
  public int getRetreatCDTimer
  {
    get
    {
      return (int)Mathf.Ceil(retreatCDTimer);
    }
  }

  /// <summary>
  /// True only when slot 1 has bottles left, its charm cooldown and the retreat cooldown are both
  /// at zero, and no retreat is running.
  /// </summary>
  public bool soldierCharmUse_1
  {
    get
    {
      return soldierCharmAmount_01 > 0 && charmCDTimer_1 == 0 && getRetreatCDTimer == 0 && !inRetreatType;
    }
  }

  public bool soldierCharmUse_2
  {
    get
    {
      return soldierCharmAmount_02 > 0 && charmCDTimer_2 == 0 && getRetreatCDTimer == 0 && !inRetreatType;
    }
  }

  /// <summary>
  /// Compares slot 1's element with the current element of the first house and returns true for
  /// Strong or StrongNone; false when the slot is empty, a retreat is running or there is no house.
  /// </summary>
  public bool isSoldierElementStrong_1
  {
    get
    {
      if (soldierInfo_01 == null || inRetreatType || pvpHouseCreateManger.getFirstHouse() == null) { return false; }
      enumElementRelation relation = BtConst.CheckElementRelation(PVPActor.swithEnumElementAndBuffCountElement(soldierInfo_01.element), pvpHouseCreateManger.getFirstHouse().getCurrentElement());
      return relation == enumElementRelation.Strong || relation == enumElementRelation.StrongNone;
    }
  }

  public bool isSoldierElementStrong_2
  {
    get
    {
      if (soldierInfo_02 == null || inRetreatType || pvpHouseCreateManger.getFirstHouse() == null) { return false; }
      enumElementRelation relation = BtConst.CheckElementRelation(PVPActor.swithEnumElementAndBuffCountElement(soldierInfo_02.element), pvpHouseCreateManger.getFirstHouse().getCurrentElement());
      return relation == enumElementRelation.Strong || relation == enumElementRelation.StrongNone;
    }
  }

  /// <summary>
  /// Retreat needs at least one living soldier, no retreat cooldown and no retreat in progress.
  /// </summary>
  public bool retreatUse
  {
    get
    {
      return soldiersList.Count != 0 && getRetreatCDTimer == 0 && !inRetreatType;
    }
  }
  #endregion "UI Propertys"

  //取SoldierInfoObject並載入暫存
  public static SoldierInfoObject getSoldierInfoWithPeople(People people)
  {
    DatabaseManager dbManager = DatabaseManager.getRuntime();

    // A negative profession returns null; otherwise the profession must be a key of
    // soldierSettings or the lookup below throws.
    if ((int)people.profession < 0)
    {
      return null;
    }

    SoldierStaticInfoObject soldierStaticObject = dbManager.soldierSettings[(int)people.profession];

    // Type, attack type and skills come from the static settings, but hp and dps come from the
    // People record itself.
    SoldierInfoObject soldier = new SoldierInfoObject(soldierStaticObject.id, soldierStaticObject.attackType, (float)people.hp, (float)people.dps, soldierStaticObject.activeSkills, soldierStaticObject.passiveSkills);

    return soldier;
  }

  //將牧場值算入角色攻怪血量
  public static SoldierInfoObject getSoldierInfoWithBonus(TribalInfoObject tribalTarget, DinoDynamicInfoObject dinoInfo, int dinoSolider, GuildSummaryInfoObject guildSummaryInfoObject)
  {
    DatabaseManager dbManager = DatabaseManager.getRuntime();

    // A negative id returns null; otherwise the id must be a key of soldierSettings.
    if (dinoSolider < 0)
    {
      return null;
    }

    SoldierStaticInfoObject soldierStaticObject = dbManager.soldierSettings[dinoSolider];
    return setSoldierInfoWithBonus(tribalTarget, dinoInfo, soldierStaticObject, guildSummaryInfoObject);
  }

  /// <summary>
  /// Builds a soldier's stats in order: level interpolation, flat rune and skin bonuses, then guild
  /// and blessing multipliers.
  /// </summary>
  public static SoldierInfoObject setSoldierInfoWithBonus(TribalInfoObject tribalTarget, DinoDynamicInfoObject dinoInfo, SoldierStaticInfoObject staticData, GuildSummaryInfoObject guildSummaryInfoObject)
  {
    // Attack and HP move linearly from base at level 1 to max at level 60: baseATK 100, maxATK 690
    // at level 30 gives 100 + 590 * 29 / 59 = 390.
    DatabaseManager dbManager = DatabaseManager.getRuntime();

    //攻怪
    float attack = staticData.baseATK + (staticData.maxATK - staticData.baseATK) * ((dinoInfo.level - 1f) / (60 - 1f));
    //血量
    float health = staticData.baseHP + (staticData.maxHP - staticData.baseHP) * ((dinoInfo.level - 1f) / (60 - 1f));

    float buff = 0;
    // Rune slots holding -1 are skipped; rune items of type 120 add their parameter to attack.
    for (int k = 0; k < dinoInfo.runeID.Count; k++)
    {
      if (dinoInfo.runeID[k] != -1)
      {
        ItemStaticInfoObject petItem = dbManager.itemSettings[dinoInfo.runeID[k]];
        if (petItem.type == 120)
        {
          buff += petItem.parameter;
        }
      }
    }
    attack += buff;

    buff = 0;
    // Same pass again, with rune items of type 130 adding to health.
    for (int k = 0; k < dinoInfo.runeID.Count; k++)
    {
      if (dinoInfo.runeID[k] != -1)
      {
        ItemStaticInfoObject petItem = dbManager.itemSettings[dinoInfo.runeID[k]];
        if (petItem.type == 130)
        {
          buff += petItem.parameter;
        }
      }
    }
    health += buff;

    //計算龍的時裝HP/ATK加佔比的說明文字效果[ATK]
    attack += DinoSkinStaticInfoObject.getSkillsEffect(dinoInfo, dbManager, staticData.id, DinoSkinSkillType.ATK);
    //計算龍的時裝HP/ATK加佔比的說明文字效果[HP]
    health += DinoSkinStaticInfoObject.getSkillsEffect(dinoInfo, dbManager, staticData.id, DinoSkinSkillType.HP);

    // Multipliers start at 1 and each guild skill effect is added to them.
    float dinoATKBuff = 1;
    float dinoHPBuff = 1;

    //公會技能: 佣兵攻擊增加%
    GuildStaticSkillInfoObject guildSkillForATK = GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.SoilderAtk, dbManager, guildSummaryInfoObject);
    dinoATKBuff += guildSkillForATK.effect;

    //公會技能: 佣兵減益減少%
    GuildStaticSkillInfoObject guildSkillForHP = GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.SoilderDef, dbManager, guildSummaryInfoObject);
    dinoHPBuff += guildSkillForHP.effect;

    // The blessing adds only to the attack multiplier.
    dinoATKBuff += TribalInfoObject.getBlessingParameter(tribalTarget, dbManager, DatabaseManager.BlessingEffect.dinoAtk, 0, 0);

    // Flat bonuses are applied before scaling: attack 390 plus a rune's 10 gives 400, and a
    // multiplier of 1 + 0.1 + 0.05 = 1.15 gives 460.
    attack *= dinoATKBuff;
    health *= dinoHPBuff;

    SoldierInfoObject soldier = new SoldierInfoObject(staticData.id, staticData.attackType, health, attack, staticData.activeSkills, staticData.passiveSkills);

    return soldier;
  }

  void Start()
  {
    aimingSpot   = Resources.Load<Transform>("Soldier/SoliderAimingSpot");
    soldierAttacker = Resources.Load<Transform>("Soldier/PVPSoldierAttack");
    summon       = Resources.Load<Transform>("Soldier/summon");
    propsSummon  = Resources.Load<Transform>("Soldier/propsSummon");

    // Replaces any references set in the inspector with the components on this same GameObject.
    pvpHouseCreateManger    = this.gameObject.GetComponent<PVPHouseCreateManger>();
    pvpDinoCreateManager    = this.gameObject.GetComponent<PVPDinoCreateManager>();
    waterMoveEffect = Resources.Load<Transform>("PVP/Water/WaterMovingEffect");
    propsGlowEffect = Resources.Load<Transform>("Ability/BattleIteamAbility/PropsGlowEffect");
    protectingMaskEffect = Resources.Load<Transform>("Soldier/ProtectingMaskEffect");
  }

  /// <summary>
  /// Must run once before any spawn: it stores both charm slots and their bottle counts, and it
  /// builds creation data and type buckets for every soldier setting.
  /// </summary>
  public void initialize(People soldier_01, People soldier_02, int soldierAmount_01, int soldierAmount_02, TribalInfoObject tribalInfo, DinoDynamicInfoObject dinoInfo, List<int> battleIteamSoldier, GuildSummaryInfoObject guildSummaryInfoObject)
  {
    // Recreated on every call, unlike soldierCreateInfoDic and slodierIDList, which keep growing.
    soldierDic = new Dictionary<enumTarget, List<Soldier>>();
    soldiersNumber = 0;

    randomList = PVPGameManager.getRuntime().randomList;
    tribalInfoObject = tribalInfo;
    soldierInfo_01 = soldier_01;
    soldierInfo_02 = soldier_02;
    soldierCharmAmount_01 = soldierAmount_01;
    soldierCharmAmount_02 = soldierAmount_02;
    creatSoldier_01 = soldier_01 != null ? new SoldierCreateInfoObject(soldier_01) : null;
    creatSoldier_02 = soldier_02 != null ? new SoldierCreateInfoObject(soldier_02) : null;

    foreach (KeyValuePair<int, SoldierStaticInfoObject> em in DatabaseManager.getRuntime().soldierSettings)
    {
      SoldierCreateInfoObject temp;
      temp = new SoldierCreateInfoObject(em.Key, tribalInfo, dinoInfo, guildSummaryInfoObject);
      this.soldierCreateInfoDic.Add(em.Key, temp);
      if (temp.soldierPrefab != null)
      {
        // An inactive instance of each prefab is created at near-zero scale; no field keeps a
        // reference to it.
        Transform latestActor = Instantiate(temp.soldierPrefab, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
        latestActor.localScale = new Vector3(0.001f, 0.001f, 0);
        latestActor.gameObject.SetActive(false);
      }
      slodierIDList.Add(em.Key);
      soldierDic.Add((enumTarget)em.Key, new List<Soldier>());
    }
    if (soldierHPIconCreater != null)
    {
      soldierHPIconCreater.soldierIDSet(slodierIDList);
    }
    // Both hit-show objects must exist in the scene, or these lines throw.
    meleeSoldierHitShowObject = GameObject.Find("MeleeSoldierHitShow").transform;
    launcherSoldierHitShowObject = GameObject.Find("LauncherSoldierHitShow").transform;
    // Moves the melee hit show 0.01 toward negative z, so it is offset in depth from the launcher
    // one.
    meleeSoldierHitShowObject.position = new Vector3(meleeSoldierHitShowObject.position.x, meleeSoldierHitShowObject.position.y, meleeSoldierHitShowObject.position.z - 0.01f);

    int currentStageID = dbManager.missionCenter.getTutorialStage();

    // In PvE before the soldier tutorial stage, the HP icon panel is hidden.
    if (dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.PvE && currentStageID < MissionCenter.pvpSoldierTutorial) {
      soldierHPIconCreater.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Driven once per game frame; cooldowns drop by 1 / PVPGameManager.gameFrame per call, so a
  /// 5-second retreat cooldown runs out after 5 * gameFrame calls.
  /// </summary>
  public void onGamePlayUpDate(int frame)
  {
    if (!useUpdate)
    {
      framNumber = frame;
      PVPActor houseTemp = pvpHouseCreateManger.getFirstAttackTargetHouse();
      attackTarget = houseTemp == null ? null : houseTemp;
      if (attackTarget != null)
      {
        // Each frame every living soldier is retargeted at the current house and given a fresh
        // offSetSeed.
        setSoldiersAttackTarget();
      }
      for (int i = 0; i < soldiersList.Count; i++)
      {
        if (soldiersList[i] != null)
        {
          soldiersList[i].onGamePlayUpDate(frame);
        }
      }
      for (int i = 0; i < retreatSoldiersList.Count; i++)
      {
        if (retreatSoldiersList[i] != null)
        {
          retreatSoldiersList[i].onGamePlayUpDate(frame);
        }
      }
      // A retreat ends when both charm-slot lists are empty, which happens as
      // removePlayerSummonSoldier or soldierDestroy remove the soldiers.
      if (inRetreatType && soldier01List.Count + soldier02List.Count == 0)
      {
        inRetreatType = false;
      }
      for (int i = 0; i < this.deadSoldiersList.Count; i++)
      {
        if (this.deadSoldiersList[i] != null)
        {
          this.deadSoldiersList[i].onGamePlayUpDate(frame);
        }
      }
    }

    // The hit-show text follows the first soldier of each charm slot, 0.7 above for melee and 1.0
    // above for launcher.
    if (soldier01List.Count != 0)
    {
      float y = soldier01List[0].transform.position.y + 0.7f;
      float x = soldier01List[0].transform.position.x;
      meleeSoldierHitShowObject.position = new Vector3(x, y, meleeSoldierHitShowObject.position.z);
    }
    if (soldier02List.Count != 0)
    {
      float y = soldier02List[0].transform.position.y + 1.0f;
      float x = soldier02List[0].transform.position.x;
      launcherSoldierHitShowObject.position = new Vector3(x, y, launcherSoldierHitShowObject.position.z);
    }


    // 扣魅惑值時間
    if(charmCDTimer_1 != 0)
    {
      // Clamped at zero so that the "== 0" checks in the UI properties become true.
      charmCDTimer_1 -= 1f / PVPGameManager.gameFrame;
      charmCDTimer_1 = charmCDTimer_1 < 0 ? 0 : charmCDTimer_1;
    }
    if(charmCDTimer_2 != 0)
    {
      charmCDTimer_2 -= 1f / PVPGameManager.gameFrame;
      charmCDTimer_2 = charmCDTimer_2 < 0 ? 0 : charmCDTimer_2;
    }
    if(retreatCDTimer != 0)
    {
      retreatCDTimer -= 1f / PVPGameManager.gameFrame;
      retreatCDTimer = retreatCDTimer < 0 ? 0 : retreatCDTimer;
    }
  }

  /// <summary>
  /// soldierID 1 or 2 means a charm slot, whose own creation data is used and whose cooldown
  /// restarts; any other id takes data from soldierCreateInfoDic by typeID.
  /// </summary>
  private void createSoldier(int soldierID, int typeID, bool isBattleItemCreate)
  {
    soldiersNumber++;
    SoldierCreateInfoObject creatDetla = null;

    if (soldierID == 1)
    {
      creatDetla = creatSoldier_01;
      charmCDTimer_1 = soldierCharmCDTime_1;
    }
    else if (soldierID == 2)
    {
      creatDetla = creatSoldier_02;
      charmCDTimer_2 = soldierCharmCDTime_2;
    }
    else
    {
      creatDetla = soldierCreateInfoDic[typeID];
    }

    // Slot 1 spawns exactly at the creation point; other ids are shifted right by a randomList
    // entry / 100, so an entry of 37 gives 0.37.
    float soldierOffSet = soldierID < 2 ? 0 : randomList[soldiersNumber % randomList.Count] / 100f;
    Transform protopyte = creatDetla.soldierPrefab;
    Transform latestActor = Instantiate(protopyte, new Vector3(creatPoint.transform.position.x + soldierOffSet, 0, 0), Quaternion.identity) as Transform;
    latestActor.gameObject.name = "Soldier_" + peopleID.ToString();

    var soldier = latestActor.gameObject.AddComponent<Soldier>();
    soldier.init(ActorType.Soldier);
    soldier.state = Soldier.AttackerState.action;
    soldier.creatPoint = creatPoint;
    soldier.soldierID = soldierID;
    soldier.summon = summon;
    soldier.attackerMark = new AttackerMark(ActorType.Soldier, soldier);
    // Callbacks that move the soldier between this manager's lists when it dies, retreats or is
    // destroyed.
    soldier.onDestroyDelegateList += soldierDestroy;
    soldier.onDeadDelegateList += soldierDead;
    soldier.onHitDelegateList += soldierHit;
    soldier.soldierRetreatStartDelegate += soldierRetreatStart;
    // These two are assigned rather than added, so each soldier holds only this manager's handler.
    soldier.soldierRetreatOverDelegate = soldierRetreatOver;
    soldier.activeSoldierRemoveDelegate += activeSoldierRemove;
    soldier.removePlayerSummonSoldierDelegate = removePlayerSummonSoldier;
    soldier.soldierTypeID = (enumTarget)creatDetla.soldierInfo.type;
    // attackType 1 makes a melee soldier; every other value makes a launcher.
    soldier._soldier = creatDetla.soldierInfo.attackType == 1 ? Soldier.SoldierState.melee : Soldier.SoldierState.launcher;
    if (counteractShow)
    {
      if (creatDetla.soldierInfo.attackType == 1)
        soldier.counteractShow = meleeSoldierHitShowObject.GetComponent<CreatHitFloatTextController>();
      else
        soldier.counteractShow = launcherSoldierHitShowObject.GetComponent<CreatHitFloatTextController>();
    }
    soldier.dps = creatDetla.soldierInfo.attackBuff;
    HPController hpController = latestActor.gameObject.AddComponent<HPController>();
    hpController.setMaxHP((int)creatDetla.soldierInfo.hpBuff);
    soldier.counteractShowTraget = soldier.gameObject;
    soldier.setStartElement(creatDetla.element);
    // Uses the same randomList slot as the y jitter below, so both come from one entry.
    soldier.offSetSeed = randomList[(framNumber + soldiersNumber) % randomList.Count];
    soldier.setAttackTarget(attackTarget);

    // Registered in the shared lists before any slot-specific list.
    soldiersList.Add(soldier);
    activeSoldierList.Add(soldier);
    soldierDic[soldier.soldierTypeID].Add(soldier);
    // Only charm-slot spawns use a bottle and join soldier01List or soldier02List; battle-item
    // spawns go to soldier03List and leave the bottle counts alone.
    if (!isBattleItemCreate)
    {
      soldierCharmPointUsed(soldierID);

      if (soldierID == 1)
      {
        soldier01List.Add(soldier);
      }
      else if (soldierID == 2)
      {
        soldier02List.Add(soldier);
      }
    }
    else
    {
      soldier03List.Add(soldier);
    }
    if (soldier._soldier == Soldier.SoldierState.melee)
    {
      meleeSoldiersList.Add(soldier);
    }
    else
    {
      launcherSoldiersList.Add(soldier);
    }
    if (soldier.soldierTypeID != enumTarget.Soullink)
    {
      notSoulLinkSoldier.Add(soldier);
    }


    // The prefab must have a "Soldier" child; a WaterSoldierMove on it raises the aiming and
    // attack points to the water wave height.
    bool isWaterSoldier = false;
    Transform soldierBody = latestActor.Find("Soldier");
    isWaterSoldier = soldierBody.GetComponent<WaterSoldierMove>() != null;
    float waterWaveStartY = isWaterSoldier ? PVPGameManager.getRuntime().waterEffectManger.waterWaveStartY : 0;
    HPController soldierHp = latestActor.gameObject.GetComponent<HPController>();
    soldierHp.setCurrentHP(1f);
    soldier.hpController = soldierHp;
    soldierHp.targetActor = soldier;
    MoveController_Soldier moveController = latestActor.gameObject.AddComponent<MoveController_Soldier>();
    moveController.moveSpeedMax = 2.5f;
    soldier.moveController = moveController;
    latestActor.localScale = new Vector3(1, 1, 1);

    Transform Aspot = (Transform)Instantiate(aimingSpot);
    Transform Atarget = (Transform)Instantiate(soldierAttacker);
    Aspot.parent = latestActor;
    Aspot.localPosition = new Vector3(0, waterWaveStartY, 0);
    Atarget.parent = latestActor;
    Atarget.localPosition = new Vector3(0, waterWaveStartY, 0);

    // Vertical jitter of entry * 0.0005, so an entry of 40 lowers the soldier by 0.02.
    float random = randomList[(framNumber + soldiersNumber) % randomList.Count] * 0.0005f;

    int soldierOrder = (int)soldier.soldierTypeID;
    // soldierHPIconCreater must be set here, although initialize checks it for null.
    SoldierHPIcon hpIcon = soldierHPIconCreater.cereatSoldierIcon(creatDetla.creatSoldierID, 1);
    soldier.soldierHPIcon = hpIcon;

    // Battle-item spawns use the props summon effect with no offset; charm spawns use the normal
    // one raised by 0.45.
    Transform summonTemp = isBattleItemCreate ? propsSummon : summon;
    Vector3 offset = isBattleItemCreate ? Vector3.zero : new Vector3(0, 0.45f, 0);
    Transform propsSummonTemp = (Transform)Instantiate(summonTemp, this.transform.position, Quaternion.identity);
    propsSummonTemp.GetComponent<RetreatEffectController>().init(latestActor, null, offset);

    // Battle-item soldiers also get a glow effect removed on their destroy, death or retreat
    // start, and are placed on their own layer.
    if (isBattleItemCreate)
    {
      // 道具槽
      Vector3 fireMakerPoint = latestActor.position + new Vector3(0,0.4f,-0.01f);
      Transform _propsGlowEffect = (Transform)Instantiate(propsGlowEffect, fireMakerPoint, Quaternion.identity);

      BattleItemSoldierEffect _scripts = _propsGlowEffect.GetComponent<BattleItemSoldierEffect>();
      soldier.onDestroyDelegateList += _scripts.removeBattleItemSoldierEffect;
      soldier.onDeadDelegateList += _scripts.removeBattleItemSoldierEffect;

      soldier.soldierRetreatStartDelegate += _scripts.removeBattleItemSoldierEffect;
      _scripts.setHitTarget(latestActor);

      latestActor.parent = GameObject.Find("PropsMeleeSoldierLayer").transform;
    }
    else
    {
      // 魅惑槽
      latestActor.parent = GameObject.Find("MeleeSoldierLayer").transform;
    }
    // Type ids above 1000 drop the 1000 before depth is computed: type 1003 with peopleID 5 gives
    // z = -(0.05 + 3 * 0.4) = -1.25; later spawns get slightly more negative z.
    int soldierOrderCode = soldierOrder > 1000 ? (soldierOrder - 1000) : soldierOrder;
    latestActor.localPosition = new Vector3(latestActor.localPosition.x, latestActor.localPosition.y - random, -(0.01f * peopleID + soldierOrderCode * 0.4F));

    //创建水面漂浮效果
    if (PVPGameManager.getRuntime().isInWaterWoald)
    {
      // The water effect follows the soldier's GhostFireMaker child and is removed on destroy,
      // death or retreat start.
      Transform WaterEffect = (Instantiate(waterMoveEffect)) as Transform;
      WaterEffectController controller = WaterEffect.GetComponent<WaterEffectController>();
      controller.followTransForm = latestActor.FindChild("GhostFireMaker");

      soldier.onDestroyDelegateList += controller.removeWaterEffect;
      soldier.onDeadDelegateList += controller.removeWaterEffect;
      soldier.soldierRetreatStartDelegate += controller.removeWaterEffect;
    }

    // Puts an empty status object at the HP bar point, parented to the soldier, for battle item
    // effect display.
    Transform hpBarPoint = soldier.transform.FindChild("HPBarFlower/HPBarPoint").transform;
    GameObject StatusPoint = new GameObject();
    StatusPoint.transform.position = hpBarPoint.transform.position;
    StatusPoint.transform.parent = soldier.transform;
    StatusPoint.name = "BattleIteamPoint";

    // Status Box Controller
    StatusPoint.AddComponent<BattleIteamEffectShowController>();


    // Active skills marked as buffs become attack buffs; the others add their buff's orders to the
    // attack sequence.
    for (int i = 0; i < creatDetla.soldierInfo.activeSkills.Length; i++)
    {
      AbilityInfoObject ability = dbManager.abilitySettings[creatDetla.soldierInfo.activeSkills[i]];
      if (ability.isBuff)
      {
        soldier.attackSkillBuff.Add(new BtBuff(ability.buffId, 1));
      }
      else
      {
        soldier.attackSkillOrder.AddRange(dbManager.buffDataTable[ability.buffId].orders);
      }
    }
    // Passive skills are added as buffs right away.
    for (int i = 0; i < creatDetla.soldierInfo.passiveSkills.Length; i++)
    {
      AbilityInfoObject ability = dbManager.abilitySettings[creatDetla.soldierInfo.passiveSkills[i]];
      soldier.buffKeeper.addBuff(new BtBuff(ability.buffId, 1));
    }

    // 添加護盾
    Transform _protectingMask = (Instantiate(protectingMaskEffect, new Vector3(0, 0, 0), Quaternion.identity)) as Transform;
    // The shield effect is parented to the soldier at local z -0.1 and aligned to its skeleton
    // animation.
    _protectingMask.parent = soldier.transform;

    Transform _soldier = soldier.transform.Find("Soldier");
    SkeletonAnimation soldierAnimation = _soldier.GetComponent<SkeletonAnimation>();
    _protectingMask.localPosition = new Vector3(0, 0, -0.1f);
    ProtectingMaskAnimation _maskScripts = _protectingMask.GetComponent<ProtectingMaskAnimation>();
    _maskScripts.setAnimationPostion(soldierAnimation);
    soldier.protectingMask = _maskScripts;

    peopleID++;
  }

  /// <summary>
  /// Spawns a slot-3 soldier of the given type unless the dino is dead or the battle is already won
  /// or lost; no bottle or cooldown check applies.
  /// </summary>
  public void battleIteamCreateSoldier(int soldierNumID)
  {
    if (pvpDinoCreateManager.pvpDino.state == PVPDino.AttackerState.dead ||
      pvpDinoCreateManager.pvpDino.state == PVPDino.AttackerState.victory ||
      pvpDinoCreateManager.pvpDino.state == PVPDino.AttackerState.fail)
    { return; }

    createSoldier(3, soldierNumID, true);
  }

  /// <summary>
  /// For slots 1 and 2 the type id passed on is the slot's profession, while createSoldier still
  /// takes the prefab data from the slot itself; each spawn broadcasts a Summon trigger.
  /// </summary>
  public void soldierAttack(int soldierID)
  {
    if (!checkSoliderToCreat(soldierID))
    {
      return;
    }

    int soldierTypeID = soldierID == 1 ? creatSoldierID_01 : creatSoldierID_02;
    createSoldier(soldierID, soldierTypeID, false);
    BtTrigger.Notification notify = new BtTrigger.Notification(enumTriggerTiming.Summon);
    BtTrigger.BroadcastGlobal(notify);
  }

  /// <summary>
  /// Replay mode returns true before any other check; otherwise the dino must still be fighting,
  /// the slot must exist and it must have bottles left, and ids other than 1 or 2 are refused.
  /// </summary>
  public bool checkSoliderToCreat(int soldierID)
  {
    if (dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.replay)
    { return true; }

    if (pvpDinoCreateManager.pvpDino.state == PVPDino.AttackerState.dead ||
      pvpDinoCreateManager.pvpDino.state == PVPDino.AttackerState.victory ||
      pvpDinoCreateManager.pvpDino.state == PVPDino.AttackerState.fail)
    {
      return false;
    }

    // 無召喚物 
    if (soldierID == 1 && creatSoldier_01 == null)
    {
      return false;
    }
    else if (soldierID == 2 && creatSoldier_02 == null)
    {
      return false;
    }

    if (soldierID == 1)
    {
      return soldierCharmAmount_01 > 0;
    }
    else if (soldierID == 2)
    {
      return soldierCharmAmount_02 > 0;
    }

    return false;
  }

  private void soldierCharmPointUsed(int soldierID)
  {
    // 更換此方法時 需要和 soldierCharmUse_1 一起修改 (依照soldierCharmUse_1的回傳值修正)
    if (soldierID == 1)
    {
      // Stops at zero instead of going below it.
      soldierCharmAmount_01 -= soldierCharmAmount_01 == 0 ? 0 : 1;
    }
    else if (soldierID == 2)
    {
      soldierCharmAmount_02 -= soldierCharmAmount_02 == 0 ? 0 : 1;
    }
  }

  public void getCharm(int point)
  {
  }

  /// <summary>
  /// Living soldiers linked to the dead one lose that link, then it is moved from the living lists
  /// to deadSoldiersList; it stays in activeSoldierList until activeSoldierRemove or
  /// soldierDestroy.
  /// </summary>
  public void soldierDead(GameObject soldierGameObject)
  {
    Soldier deadSoldier = soldierGameObject.GetComponent<Soldier>();
    if (deadSoldier == null)
    {
      return;
    }
    foreach (Soldier item in soldiersList)
    {
      if (deadSoldier == item.soulLinkMaster)
      {
        item.soulLinkMaster = null;
      }
    }

    soldiersList.Remove(deadSoldier);
    soldier01List.Remove(deadSoldier);
    soldier02List.Remove(deadSoldier);
    launcherSoldiersList.Remove(deadSoldier);
    meleeSoldiersList.Remove(deadSoldier);
    soldierDic[deadSoldier.soldierTypeID].Remove(deadSoldier);
    notSoulLinkSoldier.Remove(deadSoldier);
    deadSoldiersList.Add(deadSoldier);
    // A non-zero ghost fire position is recorded with the current frame when a SaveGamePlay
    // component is present.
    if (deadSoldier.ghostFirePostion != 0 && this.GetComponent<SaveGamePlay>() != null)
    {
      SaveGamePlay record = this.GetComponent<SaveGamePlay>();
      record.ghostFiePostionMake(deadSoldier.ghostFirePostion);
      record.recordSoldierTime(soldierGameObject.name, framNumber);
    }
  }

  /// <summary>
  /// Removes the soldier from every list, so it is the final cleanup whatever state the soldier was
  /// in.
  /// </summary>
  public void soldierDestroy(GameObject soldierGameObject)
  {
    Soldier ef = soldierGameObject.GetComponent<Soldier>();
    // Clears the single-handler callbacks so a destroyed soldier no longer calls back into this
    // manager.
    ef.soldierRetreatOverDelegate = null;
    ef.soldierRetreatStartDelegate = null;
    ef.removePlayerSummonSoldierDelegate = null;
    soldiersList.Remove(ef);
    soldier01List.Remove(ef);
    soldier02List.Remove(ef);
    launcherSoldiersList.Remove(ef);
    meleeSoldiersList.Remove(ef);
    soldierDic[ef.soldierTypeID].Remove(ef);
    notSoulLinkSoldier.Remove(ef);
    retreatSoldiersList.Remove(ef);
    deadSoldiersList.Remove(ef);
    activeSoldierList.Remove(ef);
  }

  /// <summary>
  /// Called from the soldier itself, independent of death or retreat.
  /// </summary>
  public void activeSoldierRemove(GameObject _object)
  {
    Soldier _soldier = _object.GetComponent<Soldier>();
    activeSoldierList.Remove(_soldier);
  }

  /// <summary>
  /// A retreating soldier leaves the living lists but stays in soldier01List or soldier02List and
  /// its soldierDic bucket until removePlayerSummonSoldier or soldierDestroy.
  /// </summary>
  public void soldierRetreatStart(GameObject _object)
  {
    Soldier _soldier = _object.GetComponent<Soldier>();
    soldiersList.Remove(_soldier);
    launcherSoldiersList.Remove(_soldier);
    meleeSoldiersList.Remove(_soldier);
    retreatSoldiersList.Add(_soldier);
    // Soldiers that were linked to the retreating soldier lose that link.
    foreach (Soldier item in soldiersList)
    {
      if (_soldier == item.soulLinkMaster)
      {
        item.soulLinkMaster = null;
      }
    }
  }

  public void soldierRetreatOver(GameObject _object)
  {
    Soldier _soldier = _object.GetComponent<Soldier>();

    // 退魅惑怪物後 魅惑值增加
    if (_soldier.soldierID == 1)
    {
      // Each finished retreat returns one bottle: soldierID 1 refunds slot 1 and every other id
      // refunds slot 2.
      soldierCharmAmount_01 ++;
    }
    else
    {
      soldierCharmAmount_02 ++;
    }
  }

  /// <summary>
  /// Emptying both slot lists lets onGamePlayUpDate end the retreat.
  /// </summary>
  public void removePlayerSummonSoldier(GameObject _object)
  {
    Soldier _soldier = _object.GetComponent<Soldier>();
    soldier01List.Remove(_soldier);
    soldier02List.Remove(_soldier);
  }

  public void soldierHit(GameObject _object)
  {
  }
  
  /// <summary>
  /// 怪物死亡 召喚物退散
  /// </summary>
  public void setSoldierRetreat()
  {
    // 魅惑物１退散
    if (soldier01List.Count > 0)
    {
      // Only charm-slot soldiers retreat; battle-item soldiers in soldier03List stay on the field.
      for (int i = 0; i < soldier01List.Count; i++ )
      {
        soldier01List[i].setRetreat();
      }

      inRetreatType = true;
    }

    // 魅惑物２退散
    if (soldier02List.Count > 0)
    {
      for (int i = 0; i < soldier02List.Count; i++ )
      {
        soldier02List[i].setRetreat();
      }

      inRetreatType = true;
    }    
    
    // When any soldier retreats, charm cooldowns are cleared and the retreat cooldown covers both
    // slots instead.
    if (inRetreatType) {
      retreatCDTimer = soldierRetreatCDTime;
      charmCDTimer_1 = 0;
      charmCDTimer_2 = 0;
    }

    // The Retreat trigger is broadcast even when there was nothing to retreat.
    BtTrigger.Notification notify = new BtTrigger.Notification(enumTriggerTiming.Retreat);
    BtTrigger.BroadcastGlobal(notify);
  }

  /// <summary>
  /// Hides the HP icon panel after every living soldier is set to victory.
  /// </summary>
  public void setSoldiersVoctory()
  {
    for (int i = 0; i < soldiersList.Count; i++)
    {
      soldiersList[i].setVictory();
    }
    soldierHPIconCreater.gameObject.SetActive(false);
  }

  public void setSoldiersFail()
  {
    // Loops over a copy, so it covers the soldiers present at the call even if soldiersList
    // changes while setFail runs.
    List<Soldier> temp = new List<Soldier>();
    temp.AddRange(soldiersList);
    for (int i = 0; i < temp.Count; i++)
    {
      temp[i].setFail();
    }
    soldierHPIconCreater.gameObject.SetActive(false);
  }

  private void setSoldiersAttackTarget()
  {
    for (int i = 0; i < soldiersList.Count; i++)
    {
      // Each soldier's seed comes from randomList at framNumber + its index, so seeds differ per
      // soldier and per frame.
      soldiersList[i].offSetSeed = randomList[(framNumber + i) % randomList.Count];
      soldiersList[i].setAttackTarget(attackTarget);
    }
  }

  /// <summary>
  /// Returns null for an empty list; otherwise the pick is fixed by framNumber and soldiersNumber.
  /// </summary>
  private Soldier setOneSoldierFromList(List<Soldier> list)
  {
    if (list.Count == 0)
    {
      return null;
    }

    // With framNumber 10, soldiersNumber 3 and entry 13 equal to 47, a list of 4 gives index 47 %
    // 4 = 3; repeated calls in the same frame with no new spawn return the same soldier.
    int random = randomList[(framNumber + soldiersNumber) % randomList.Count];
    int ramdonIndex = random % list.Count;
    return list[ramdonIndex];
  }

  /// <summary>
  /// Melee soldiers are preferred; launchers are picked only when no melee soldier remains.
  /// </summary>
  public PVPActor getOneSoldier()
  {
    if (inRetreatType)
    {
      return null;
    }

    if (soldiersList.Count == 0)
    { return null; }

    Soldier temp = null;

    if (meleeSoldiersList.Count != 0)
    {
      temp = setOneSoldierFromList(meleeSoldiersList);
    }
    else
    {
      temp = setOneSoldierFromList(soldiersList);
    }
    return temp;
  }

  public PVPActor getOneRandomSoldier()
  {
    if (inRetreatType)
    {
      return null;
    }

    if (soldiersList.Count == 0)
    {
      return null;
    }
    return setOneSoldierFromList(soldiersList);
  }

  public int getSoldierCount()
  {
    return soldiersList.Count;
  }

  /// <summary>
  /// Counts only charm-slot soldiers, including those still retreating.
  /// </summary>
  public int getCharmSoldierCount()
  {
    return soldier01List.Count + soldier02List.Count;
  }

  /// <summary>
  /// Returns a new list, so callers may change it without touching soldiersList.
  /// </summary>
  public List<PVPActor> getAllSoldier()
  {
    List<PVPActor> soldierList = new List<PVPActor>();
    if (inRetreatType)
    {
      return soldierList;
    }
    for (int i = 0; i < soldiersList.Count; i++)
    {
      soldierList.Add(soldiersList[i]);
    }
    return soldierList;
  }

  public List<PVPActor> getActiveSoldier()
  {
    List<PVPActor> tempList = new List<PVPActor>();
    if (inRetreatType)
    {
      return tempList;
    }
    for (int i = 0; i < activeSoldierList.Count; i++)
    {
      tempList.Add(activeSoldierList[i]);
    }
    return tempList;
  }

  /// <summary>
  /// Returns an empty list during a retreat, which also makes getOneHpLowerSoldier return null
  /// then.
  /// </summary>
  public List<PVPActor> getAllSoldiersOfState(Soldier.SoldierState _state)
  {
    if (inRetreatType)
    {
      return new List<PVPActor>();
    }
    List<PVPActor> soldierList = new List<PVPActor>();
    for (int i = 0; i < soldiersList.Count; i++)
    {
      if (soldiersList[i]._soldier == _state)
        soldierList.Add(soldiersList[i]);
    }
    return soldierList;
  }

  /// <summary>
  /// Lists are sorted ascending by HP ratio, so index 0 is the most hurt; a melee soldier at hp 1
  /// is passed over for the most hurt launcher when one exists.
  /// </summary>
  public PVPActor getOneHpLowerSoldier()
  {
    PVPActor heal = null;
    if (soldiersList.Count != 0)
    {
      List<PVPActor> meleeSoldierList = new List<PVPActor>();
      meleeSoldierList.AddRange(getAllSoldiersOfState(Soldier.SoldierState.melee));
      List<PVPActor> launcherSoldierList = new List<PVPActor>();
      launcherSoldierList.AddRange(getAllSoldiersOfState(Soldier.SoldierState.launcher));
      if (meleeSoldierList.Count > 0)
      {

        meleeSoldierList.Sort(new Comparison<PVPActor>((PVPActor x, PVPActor y) => x.getHPRatio().CompareTo(y.getHPRatio())));
        heal = meleeSoldierList[0];
        if (heal.hp == 1 && launcherSoldierList.Count > 0)
        {

          (launcherSoldierList).Sort(new Comparison<PVPActor>((PVPActor x, PVPActor y) => x.getHPRatio().CompareTo(y.getHPRatio())));
          heal = launcherSoldierList[0];
        }
      }
      else if (launcherSoldierList.Count > 0)
      {

        launcherSoldierList.Sort(new Comparison<PVPActor>((PVPActor x, PVPActor y) => x.getHPRatio().CompareTo(y.getHPRatio())));
        heal = launcherSoldierList[0];
      }
    }
    return heal;
  }

  /// <summary>
  /// Returns the existing partner if there is one; otherwise the first unlinked candidate is linked
  /// to soulMaster in both directions.
  /// </summary>
  public PVPActor getNotSoulLinkSoldier(Soldier soulMaster)
  {
    PVPActor temp = null;
    if (soulMaster.soulLinkMaster != null)
    {
      temp = soulMaster.soulLinkMaster;
    }
    else
    {
      for (int i = 0; i < notSoulLinkSoldier.Count; i++)
      {
        if (notSoulLinkSoldier[i].soulLinkMaster == null)
        {
          temp = notSoulLinkSoldier[i];
          notSoulLinkSoldier[i].soulLinkMaster = soulMaster;
          soulMaster.soulLinkMaster = notSoulLinkSoldier[i];
          break;
        }
      }
    }
    return temp;
  }

  /// <summary>
  /// Returns the first living soldier with a SpecialState buff; unlike most getters it ignores
  /// inRetreatType.
  /// </summary>
  public PVPActor getHaveSpecialStateSoldier()
  {
    PVPActor heal = null;
    if (soldiersList.Count != 0)
    {
      for (int i = 0; i < soldiersList.Count; i++)
      {
        if (soldiersList[i].buffKeeper.hasCategory("SpecialState"))
        {
          heal = soldiersList[i];
          break;
        }
      }
    }
    return heal;
  }

  public List<PVPActor> getTheSpecifiedTypeSoldiersList(enumTarget type)
  {
    List<PVPActor> soldierList = new List<PVPActor>();
    // Soldier buckets keep retreating soldiers, and this does not check inRetreatType, so it can
    // return them during a retreat.
    if (soldierDic.ContainsKey(type)) { soldierList.AddRange(soldierDic[type].ToArray()); }
    return soldierList;
  }

  /// <summary>
  /// Picks from the type's bucket with the same rule as setOneSoldierFromList; unknown types return
  /// null.
  /// </summary>
  public PVPActor getOneSpecifiedTypeSoldier(enumTarget type)
  {
    if (soldierDic.ContainsKey(type))
    {
      return setOneSoldierFromList(soldierDic[type]);
    }
    return null;
  }
}
