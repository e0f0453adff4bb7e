using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drives one battle of the "PVPTest" scene: builds the defending village, the attacking dino and
/// its soldiers from the database, tells the server the battle starts, steps every battle manager
/// once per game frame, records the play (or plays a recorded one back), decides the result, tells
/// the server and returns to the scene the battle was started from.
/// </summary>
public class PVPGameManager : MonoBehaviour
{
    /// <summary>
    /// Steps of a battle in order; Soldier compares them with >=.
    /// </summary>
    public enum PVPGameStep
    {
        GameStart,
        PaueseReady,
        GamePlay,
        GameOver,
        GameOverShow
    }

    /// <summary>
    /// Game frames per second; every battle timer counts in these frames.
    /// </summary>
    public const int gameFrame = 30;

    private static PVPGameManager runtime;

    /// <summary>
    /// The manager on the scene's "PVPManagers" object, or null outside a battle. Its two sides are
    /// set on first use, so other components may read them in their own Awake.
    /// </summary>
    public static PVPGameManager getRuntime()
    {
        if (runtime == null)
        {
            GameObject managers = GameObject.Find("PVPManagers");
            if (managers != null)
            {
                runtime = managers.GetComponent<PVPGameManager>();
            }
        }
        if (runtime != null && !runtime.battleSideSet)
        {
            runtime.setBattleSide();
        }
        return runtime;
    }

    #region Battle objects
    public PVPSoldierCreateManager pvpSoldierCreateManager;
    public PVPHouseCreateManger pvpHouseCreateManger;
    public PVPDinoCreateManager pvpDinoCreateManager;
    public PVPProjectileCreateManager pvpProjectileCreateManager;
    public PVPEffectCreateManager pvpEffectCreateManager;
    public PVPBattleItemManager pvpBattleItemManager;
    public WaterEffectManager waterEffectManger;
    public CharmPointTouchPointer touchPointer;
    public CameraControl cameraCtrl;
    public PVPDinoInfoDialog dinoInfoDialog;
    public TribalManager tribalManager;
    public PVPDino dino;

    private PVPEnemyPeopleCreateManager pvpEnemyPeopleCreateManager;
    private PVEScorerController pveScorerController;
    private SaveGamePlay saveGamePlay;
    private PlayGamePlay playGamePlay;
    private PVPSkillUI skillUI;
    private PVPCloseButtonUI closeButtonUI;
    private BattleResultDialog battleResultDialog;
    private DatabaseManager dbm;
    #endregion

    #region Battle state
    public bool pause;
    public PVPGameStep gameStep = PVPGameStep.GameStart;
    /// <summary>
    /// Seconds left; the battle is lost when it reaches 0.
    /// </summary>
    public float playGameTime;
    public float maxPlayGameTime = 120f;
    /// <summary>
    /// Game frames played; recorded presses are keyed by it.
    /// </summary>
    public int gamePlayFrame;
    /// <summary>
    /// Values 0..99 that stand in for random rolls, so a replay repeats every roll.
    /// </summary>
    public List<int> randomList = new List<int>();

    public int angerPointStartNumber = 0;
    public int oneAngryPointGetPoint = 1;
    public int oneCharmPointGetPoint = 1;

    public People soldier_01;
    public People soldier_02;
    public int soldierStaminaUse_01;
    public int soldierStaminaUse_02;
    public int skillID;
    public bool isInWaterWoald;
    /// <summary>
    /// Set by the tutorial while it talks; the close button's escape is ignored then.
    /// </summary>
    public bool closeButtonUse;
    public GameResultInfo gameResultInfo;

    public TribalInfoObject pvpOffensiveInfoTribalInfo;
    public TribalInfoObject pvpDefenceInfoTribalInfo;
    public GuildSummaryInfoObject pvpOffensiveGuildSummaryInfoObject;
    public GuildSummaryInfoObject pvpDefenceGuildSummaryInfoObject;

    /// <summary>
    /// Share of the dino's skill meter that is filled, 0..1 (the buff system's APRatio).
    /// </summary>
    public float angerPoint
    {
        get
        {
            if (dino == null || dino.angerPointMax <= 0)
                return 0;
            return (float)dino.angerPoint / dino.angerPointMax;
        }
    }

    /// <summary>
    /// What the skill button shows; at 1 the skill can be used.
    /// </summary>
    public float currentAngerPoint
    {
        get { return angerPoint; }
    }
    #endregion

    // Rolls kept in randomList.
    private const int randomListCount = 100;
    // The tutorial steps that run inside a battle.
    private const int exitTutorialStage = 1016;
    private const int soldierTutorialStage = 1025;
    // PvE star rules: the timer star needs a win within this many seconds, the soldier stars no
    // more soldier deaths than this.
    private const float pveStarTimeTarget = 60f;
    private const float pveStarSoldierTarget = 0f;
    // Seconds the water takes to rise (WaterEffectManager tweens it over 2.5 s) and the ready pause.
    private const float waterRiseTime = 2.5f;
    private const float readyTime = 1f;
    // Seconds the victory or defeat plays before the result shows; a win waits for the roar.
    private const float gameOverShowTime = 2f;
    private const float gameOverShowMaxTime = 5f;
    private const int maxFramesPerUpdate = 5;

    private PvpModeSet pvpMode;
    private bool battleSideSet;
    private DinoDynamicInfoObject dinoInfo;
    private int randomIndex;
    private float addedPlayGameTime;
    private float frameTimer;
    private bool lastPause;
    private int pveStartType;
    private int pveStarLevel = -1;

    // Loot of the destroyed buildings: the totem shares, the house coins and the tower rewards.
    private int totemCoin;
    private List<PvPHouseCoinInfoObject> houseCoinList = new List<PvPHouseCoinInfoObject>();
    private List<PVPDestoryTowerReward> destoryRewardList = new List<PVPDestoryTowerReward>();
    private List<PVPCharmButton> autoUseCharms = new List<PVPCharmButton>();
    private Dictionary<string, float> houseStatusDown = new Dictionary<string, float>();
    private Dictionary<string, float> houseDamageLevel = new Dictionary<string, float>();
    private List<ItemInfoObject> passGifts = new List<ItemInfoObject>();
    private List<ItemInfoObject> firstTimeGifts = new List<ItemInfoObject>();

    private bool isWin;
    private bool isEscape;
    private bool endCommandDone;
    private bool leaving;

    void Awake()
    {
        runtime = this;
        if (!battleSideSet)
        {
            setBattleSide();
        }
    }

    void OnDestroy()
    {
        if (runtime == this)
        {
            runtime = null;
        }
    }

    void Start()
    {
        StartCoroutine(gameFlow());
    }

    /// <summary>
    /// Game frames run at gameFrame per second while not paused: the play itself during GamePlay,
    /// then only the dino and the falling houses until the result shows.
    /// </summary>
    void Update()
    {
        if (gameStep < PVPGameStep.GamePlay)
            return;

        if (pvpMode == PvpModeSet.replay)
        {
            replayPauseUse();
        }

        if (pause)
            return;

        frameTimer += Time.deltaTime;
        int frames = 0;
        while (frameTimer >= 1f / gameFrame && frames < maxFramesPerUpdate)
        {
            frameTimer -= 1f / gameFrame;
            frames++;
            if (gameStep == PVPGameStep.GamePlay)
            {
                gamePlayUpdate();
            }
            else
            {
                gameOverUpdate();
            }
        }
        // A long hitch is not caught up, so one slow frame never runs a burst of game frames.
        if (frames == maxFramesPerUpdate)
        {
            frameTimer = 0;
        }
    }

    #region Set up
    /// <summary>
    /// Reads both sides from the database: a replay's attacker is in the backup slots, a nation
    /// war's defending guild in the opponent guild list.
    /// </summary>
    void setBattleSide()
    {
        battleSideSet = true;
        dbm = DatabaseManager.getRuntime();
        // The opponent picked on the nation war map keeps the mode of its own listing.
        if (LoadingScreen.prvScene == "NationWar")
        {
            dbm.pvpSetInfoObject.pvpMode = PvpModeSet.nationWar;
        }
        pvpMode = dbm.pvpSetInfoObject.pvpMode;

        if (pvpMode == PvpModeSet.replay)
        {
            pvpOffensiveInfoTribalInfo = dbm.tribeInfoBackup;
            pvpOffensiveGuildSummaryInfoObject = dbm.backupGuildSummary;
        }
        else
        {
            pvpOffensiveInfoTribalInfo = dbm.tribeInfo;
            pvpOffensiveGuildSummaryInfoObject = dbm.guildSummary;
        }
        pvpDefenceInfoTribalInfo = dbm.enemyTribeInfo;
        pvpDefenceGuildSummaryInfoObject = dbm.enemyGuildSummary;

        if (isNationWar())
        {
            int session = dbm.currentNationWarSession;
            pvpDefenceGuildSummaryInfoObject = session < dbm.nationWarOpponentGuildList.Count ? dbm.nationWarOpponentGuildList[session] : null;
        }
        if (pvpOffensiveGuildSummaryInfoObject == null)
        {
            pvpOffensiveGuildSummaryInfoObject = new GuildSummaryInfoObject();
        }
        if (pvpDefenceGuildSummaryInfoObject == null)
        {
            pvpDefenceGuildSummaryInfoObject = new GuildSummaryInfoObject();
        }

        // The chosen dino was moved to the front of the list before the scene was loaded.
        dinoInfo = pvpOffensiveInfoTribalInfo.dinos[0];
        DinoStaticInfoObject dinoSetting = dbm.dinoSettings[dinoInfo.staticDataID];
        skillID = dinoSetting.abilityID;
        // Sea dinos (zoo type 3, the fish eaters) fight in a flooded village.
        isInWaterWoald = dinoSetting.dinoZooType == 3;

        soldier_01 = getEquipPeople(0);
        soldier_02 = getEquipPeople(1);
    }

    People getEquipPeople(int index)
    {
        if (dinoInfo.equipPeopleIds.Count <= index)
            return null;
        int peopleID = dinoInfo.equipPeopleIds[index];
        if (peopleID < 0)
            return null;
        return pvpOffensiveInfoTribalInfo.people.Find(x => x.id == peopleID);
    }

    IEnumerator gameFlow()
    {
        gameStep = PVPGameStep.GameStart;
        // Lets every battle component run its own Start before it is set up.
        yield return null;

        yield return StartCoroutine(setUpBattle());
        yield return StartCoroutine(sendStartCommand());

        gameStep = PVPGameStep.PaueseReady;
        yield return StartCoroutine(readyShow());

        startGamePlay();
    }

    IEnumerator setUpBattle()
    {
        findBattleObjects();

        BtConst.getRuntime().setAgent(new PVPEnvironment());
        BtEventManager.getRuntime().cleanEvent();

        // Recording seeds the rolls from the clock; a replay seeds them as recorded.
        if (pvpMode == PvpModeSet.replay)
        {
            playGamePlay = gameObject.AddComponent<PlayGamePlay>();
            playGamePlay.init();
            randomList.Clear();
            if (dbm.replayInfo.randomList.Count > 0)
            {
                randomList.AddRange(dbm.replayInfo.randomList);
            }
            else
            {
                makeRandomList();
            }
        }
        else
        {
            saveGamePlay = gameObject.AddComponent<SaveGamePlay>();
            saveGamePlay.setRandomSeed();
            makeRandomList();
            saveGamePlay.setRandomList(randomList);
        }

        // The defending village.
        TribeCreator tribeCreator = gameObject.AddComponent<TribeCreator>();
        yield return StartCoroutine(tribeCreator.create(pvpDefenceInfoTribalInfo, pvpDefenceGuildSummaryInfoObject,
            isInWaterWoald ? TribeCreator.InstantiateOption.PvPwithWater : TribeCreator.InstantiateOption.PvP,
            pvpOffensiveInfoTribalInfo.photoID_Background, (TribalManager m) => { tribalManager = m; }));
        if (cameraCtrl != null)
        {
            cameraCtrl.mouseBoundary = tribalManager.tribalBoundary;
        }

        if (isInWaterWoald)
        {
            if (waterEffectManger == null)
            {
                GameObject water = new GameObject("WaterEffectManager");
                waterEffectManger = water.AddComponent<WaterEffectManager>();
            }
            waterEffectManger.initialize();
        }

        setHouseStatus();
        pvpHouseCreateManger.initialize(tribalManager.houseManager, tribalManager.peopleManager,
            new List<PvPHouseCoinInfoObject>(dbm.pvpSetInfoObject.houseCoin), dbm.pvpSetInfoObject.totemCoin,
            houseStatusDown, houseDamageLevel);

        if (pvpEnemyPeopleCreateManager != null)
        {
            pvpEnemyPeopleCreateManager.initialize();
            pvpEnemyPeopleCreateManager.cteatEnemyPeople();
        }

        // The dino enters at the village's left edge and walks right toward the totem.
        pvpDinoCreateManager.pvpHouseCreatManager = pvpHouseCreateManger;
        pvpDinoCreateManager.pvpSldierCreatManager = pvpSoldierCreateManager;
        Vector2 startPoint = new Vector2(tribalManager.tribalBoundary.xMin, 0);
        yield return StartCoroutine(pvpDinoCreateManager.creatDino(pvpOffensiveInfoTribalInfo, dinoInfo, startPoint,
            pvpOffensiveGuildSummaryInfoObject, (PVPDino d) => { dino = d; }));

        List<int> battleItems = new List<int>(dinoInfo.battleItems);
        pvpBattleItemManager.initialize(battleItems);

        // Soldiers: as many summons as the stamina plan chosen before the battle gives.
        SoldierCombatDisplay.StaminaChoice choice1 = dbm.pvpSetInfoObject.soldier1StaminaChoice;
        SoldierCombatDisplay.StaminaChoice choice2 = dbm.pvpSetInfoObject.soldier2StaminaChoice;
        int soldierAmount_01 = soldier_01 != null && choice1 != null ? choice1.amount : 0;
        int soldierAmount_02 = soldier_02 != null && choice2 != null ? choice2.amount : 0;
        if (isServerBattle())
        {
            soldierStaminaUse_01 = getStaminaUse(soldier_01, choice1, soldierAmount_01);
            soldierStaminaUse_02 = getStaminaUse(soldier_02, choice2, soldierAmount_02);
        }
        pvpSoldierCreateManager.dbManager = dbm;
        pvpSoldierCreateManager.pvpProjectileCreateManager = pvpProjectileCreateManager;
        pvpSoldierCreateManager.initialize(soldier_01, soldier_02, soldierAmount_01, soldierAmount_02,
            pvpOffensiveInfoTribalInfo, dinoInfo, battleItems, pvpOffensiveGuildSummaryInfoObject);

        pvpProjectileCreateManager.setRandomList(randomList);

        playGameTime = maxPlayGameTime;

        if (saveGamePlay != null)
        {
            saveGamePlay.setTribeInfo(pvpOffensiveInfoTribalInfo, pvpDefenceInfoTribalInfo, pvpOffensiveGuildSummaryInfoObject,
                pvpDefenceGuildSummaryInfoObject, dbm.possessDinoSkinsList, houseStatusDown, houseDamageLevel);
        }

        if (pvpMode == PvpModeSet.PvE)
        {
            setPvEScorer();
            setTutorial();
        }
    }

    void findBattleObjects()
    {
        if (pvpSoldierCreateManager == null) pvpSoldierCreateManager = GetComponent<PVPSoldierCreateManager>();
        if (pvpHouseCreateManger == null) pvpHouseCreateManger = GetComponent<PVPHouseCreateManger>();
        if (pvpDinoCreateManager == null) pvpDinoCreateManager = GetComponent<PVPDinoCreateManager>();
        if (pvpProjectileCreateManager == null) pvpProjectileCreateManager = FindObjectOfType<PVPProjectileCreateManager>();
        if (pvpEffectCreateManager == null) pvpEffectCreateManager = FindObjectOfType<PVPEffectCreateManager>();
        if (pvpBattleItemManager == null) pvpBattleItemManager = FindObjectOfType<PVPBattleItemManager>();
        if (waterEffectManger == null)
        {
            GameObject water = GameObject.Find("WaterEffectManager");
            if (water != null) waterEffectManger = water.GetComponent<WaterEffectManager>();
        }
        if (touchPointer == null) touchPointer = FindObjectOfType<CharmPointTouchPointer>();
        if (cameraCtrl == null) cameraCtrl = CameraControl.getRuntime();
        if (dinoInfoDialog == null) dinoInfoDialog = FindObjectOfType<PVPDinoInfoDialog>();
        pvpEnemyPeopleCreateManager = FindObjectOfType<PVPEnemyPeopleCreateManager>();
        skillUI = FindObjectOfType<PVPSkillUI>();
        closeButtonUI = FindObjectOfType<PVPCloseButtonUI>();
        battleResultDialog = FindObjectOfType<BattleResultDialog>();

        if (cameraCtrl != null)
        {
            cameraCtrl.initialize();
        }
        if (dinoInfoDialog != null)
        {
            dinoInfoDialog.initialize();
        }
        if (closeButtonUI != null)
        {
            closeButtonUI.init();
            closeButtonUI.OnYesButtonPressEndDelegateList += escapeButtonPress;
        }
        if (battleResultDialog != null)
        {
            battleResultDialog.initialize();
        }
    }

    void makeRandomList()
    {
        for (int i = 0; i < randomListCount; i++)
        {
            randomList.Add(Random.Range(0, 100));
        }
    }

    /// <summary>
    /// How far each defence building is weakened by earlier raids, keyed by its id; a replay uses
    /// the values recorded with it.
    /// </summary>
    void setHouseStatus()
    {
        houseStatusDown.Clear();
        houseDamageLevel.Clear();
        if (pvpMode == PvpModeSet.replay)
        {
            foreach (KeyValuePair<string, float> item in dbm.replayInfo.houseStatusDown) houseStatusDown.Add(item.Key, item.Value);
            foreach (KeyValuePair<string, float> item in dbm.replayInfo.houseDamageLevel) houseDamageLevel.Add(item.Key, item.Value);
            return;
        }

        for (int i = 0; i < pvpDefenceInfoTribalInfo.houses.Count; i++)
        {
            HouseDynamicInfoObject house = pvpDefenceInfoTribalInfo.houses[i];
            if (PVPHouseCreateManger.checkDefenceTowerType((HouseType)house.type))
            {
                houseStatusDown[house.id.ToString()] = Tower.getStatusDown(house, dbm);
                houseDamageLevel[house.id.ToString()] = Tower.getDamagedLevel(house, dbm);
            }
        }
    }

    /// <summary>
    /// Stamina a soldier spends: a roll within the chosen plan's range, no more than it has.
    /// </summary>
    int getStaminaUse(People soldier, SoldierCombatDisplay.StaminaChoice choice, int amount)
    {
        if (soldier == null || choice == null || amount <= 0)
            return 0;
        int use = Random.Range(choice.minStamina, choice.maxStamina + 1);
        return Mathf.Min(use, soldier.stamina);
    }

    /// <summary>
    /// Stars already earned on this stage are kept; only the missing ones are tracked.
    /// </summary>
    void setPvEScorer()
    {
        pveScorerController = GetComponent<PVEScorerController>();
        if (pveScorerController == null)
        {
            pveScorerController = gameObject.AddComponent<PVEScorerController>();
        }

        Stage stage = new Stage(dbm.pvpSetInfoObject.memberName);
        List<int> progress = pvpOffensiveInfoTribalInfo.pveProgress;
        pveStartType = stage.stageID - 1 < progress.Count ? Mathf.Max(0, progress[stage.stageID - 1]) : 0;
        pveScorerController.init(pveStarSoldierTarget, pveStarTimeTarget, pveStartType);
    }

    void setTutorial()
    {
        int tutorialStage = dbm.missionCenter.getTutorialStage();
        if (tutorialStage != exitTutorialStage && tutorialStage != soldierTutorialStage)
            return;

        PVPTutorialController tutorial = gameObject.AddComponent<PVPTutorialController>();
        tutorial.initiailze(this, tutorialStage == exitTutorialStage);
    }

    /// <summary>
    /// The start command of the mode. The dino also pays its battle stamina here.
    /// </summary>
    IEnumerator sendStartCommand()
    {
        if (!isServerBattle())
            yield break;

        List<int> peopleStaminaCost = new List<int> { soldierStaminaUse_01, soldierStaminaUse_02 };
        if (pvpMode == PvpModeSet.PvE)
        {
            yield return StartCoroutine(dbm.startPvE(new Stage(dbm.pvpSetInfoObject.memberName).stageID, dinoInfo.id, peopleStaminaCost));
        }
        else if (pvpMode == PvpModeSet.vsfriend)
        {
            yield return StartCoroutine(dbm.startFriendPvP(dinoInfo.id));
        }
        else
        {
            yield return StartCoroutine(dbm.startPvP(dinoInfo.id, peopleStaminaCost));
        }

        dinoInfo.staminaBase = Mathf.Max(0, dinoInfo.staminaBase - Dino.getRequiredStamina(dinoInfo, dbm));
    }

    IEnumerator readyShow()
    {
        if (cameraCtrl != null)
        {
            cameraCtrl.moveTo(dino.transform.position, true);
            yield return StartCoroutine(cameraCtrl.fadeIn());
        }

        if (isInWaterWoald && waterEffectManger != null)
        {
            waterEffectManger.controlWaterWaveStartSurface();
            yield return new WaitForSeconds(waterRiseTime);
            waterEffectManger.inStart = false;
        }
        else
        {
            yield return new WaitForSeconds(readyTime);
        }
    }

    void startGamePlay()
    {
        gameStep = PVPGameStep.GamePlay;
        pvpHouseCreateManger.stopHouseAtk = false;
        if (pvpEnemyPeopleCreateManager != null)
        {
            pvpEnemyPeopleCreateManager.setPeopleScaredState();
        }
        if (playGamePlay != null)
        {
            playGamePlay.onStartGamePlay();
        }
    }
    #endregion

    #region Game frame
    /// <summary>
    /// One game frame: recorded presses of this frame, then houses, soldiers, dino, projectiles,
    /// effects and the buff events they raised, in that order.
    /// </summary>
    void gamePlayUpdate()
    {
        gamePlayFrame++;

        if (playGamePlay != null)
        {
            playGamePlay.onGamePlayUpDate(gamePlayFrame);
            if (gameStep != PVPGameStep.GamePlay)
                return;
        }

        pvpHouseCreateManger.onGamePlayUpDate(gamePlayFrame);
        pvpSoldierCreateManager.onGamePlayUpDate(gamePlayFrame);
        pvpDinoCreateManager.onGamePlayUpDate(gamePlayFrame);
        pvpProjectileCreateManager.onGamePlayUpDate(gamePlayFrame);
        pvpEffectCreateManager.onGamePlayUpDate(gamePlayFrame);
        BtEventManager.getRuntime().excuteEvents();

        // Counted from frames rather than summed, so a replay times out on the same frame.
        playGameTime = maxPlayGameTime + addedPlayGameTime - (float)gamePlayFrame / gameFrame;

        checkGameOver();
    }

    void gameOverUpdate()
    {
        pvpHouseCreateManger.onGamePlayUpDate(gamePlayFrame);
        pvpDinoCreateManager.onGamePlayUpDate(gamePlayFrame);
    }

    /// <summary>
    /// Won when every building including the totem has fallen; lost when the dino dies or the time
    /// runs out.
    /// </summary>
    void checkGameOver()
    {
        if (!pvpHouseCreateManger.checkLastHouseLive())
        {
            gameOver(true, false);
        }
        else if (dino.state == PVPDino.AttackerState.dead || dino.state == PVPDino.AttackerState.fail)
        {
            gameOver(false, false);
        }
        else if (playGameTime <= 0)
        {
            gameOver(false, false);
        }
    }

    void replayPauseUse()
    {
        // A paused replay shows the attacking dino; the pause button closes it on resume.
        if (pause && !lastPause && dinoInfoDialog != null && gameStep == PVPGameStep.GamePlay)
        {
            StartCoroutine(dinoInfoDialog.open(dinoInfo, pvpOffensiveInfoTribalInfo, pvpOffensiveGuildSummaryInfoObject));
        }
        lastPause = pause;
    }

    /// <summary>
    /// Next value of randomList, 0..99.
    /// </summary>
    public int getRandomNumber()
    {
        int number = randomList[randomIndex % randomList.Count];
        randomIndex++;
        return number;
    }

    public void addGamePlayTime(float time)
    {
        addedPlayGameTime += time;
        playGameTime += time;
    }

    public void upDaterScoreTarget(PVEScorerController.ChallengeType type, float value)
    {
        if (pveScorerController != null && gameStep == PVPGameStep.GamePlay)
        {
            pveScorerController.updateChallenge(type, value);
        }
    }
    #endregion

    #region Presses
    /// <summary>
    /// A battle button was pressed: soldier, retreat, skill or battle item. It is used only when
    /// usable, and recorded for the replay.
    /// </summary>
    public void skillItemUse(GameObject button)
    {
        if (gameStep != PVPGameStep.GamePlay || playGamePlay != null)
            return;

        ButtonSaveInfo.ButtonSaveType type;
        if (!getButtonType(button, out type) || !isButtonUsable(type))
            return;

        recordButton(type, 1);
        skillItemUseInt(type, 1);
    }

    /// <summary>
    /// Carries out one press; a replay calls it with the recorded presses.
    /// </summary>
    public void skillItemUseInt(ButtonSaveInfo.ButtonSaveType type, int value)
    {
        switch (type)
        {
            case ButtonSaveInfo.ButtonSaveType.Soldier01Btn:
                pvpSoldierCreateManager.soldierAttack(1);
                break;
            case ButtonSaveInfo.ButtonSaveType.Soldier02Btn:
                pvpSoldierCreateManager.soldierAttack(2);
                break;
            case ButtonSaveInfo.ButtonSaveType.SkillUseBtn:
                dino.useAngerPointAtk();
                break;
            case ButtonSaveInfo.ButtonSaveType.SoldierRetreatBtn:
                pvpSoldierCreateManager.setSoldierRetreat();
                break;
            case ButtonSaveInfo.ButtonSaveType.BattleIteam01Btn:
                pvpBattleItemManager.useBattleIteam(1);
                break;
            case ButtonSaveInfo.ButtonSaveType.BattleIteam02Btn:
                pvpBattleItemManager.useBattleIteam(2);
                break;
            case ButtonSaveInfo.ButtonSaveType.BattleIteam03Btn:
                pvpBattleItemManager.useBattleIteam(3);
                break;
            case ButtonSaveInfo.ButtonSaveType.AddDinoAP:
                dino.addAngerPoint(value);
                break;
            case ButtonSaveInfo.ButtonSaveType.AddDinoCP:
                pvpSoldierCreateManager.getCharm(value);
                break;
            case ButtonSaveInfo.ButtonSaveType.Exit:
                gameOver(false, true);
                break;
        }
    }

    bool getButtonType(GameObject button, out ButtonSaveInfo.ButtonSaveType type)
    {
        type = ButtonSaveInfo.ButtonSaveType.SkillUseBtn;
        if (button.GetComponent<PVPUIButton>() != null)
            return true;
        if (skillUI == null)
            return false;

        if (button == skillUI.soldier_01_btn.gameObject) type = ButtonSaveInfo.ButtonSaveType.Soldier01Btn;
        else if (button == skillUI.soldier_02_btn.gameObject) type = ButtonSaveInfo.ButtonSaveType.Soldier02Btn;
        else if (button == skillUI.soldier_retreat_btn.gameObject) type = ButtonSaveInfo.ButtonSaveType.SoldierRetreatBtn;
        else if (button == skillUI.battleItem_01_btn.gameObject) type = ButtonSaveInfo.ButtonSaveType.BattleIteam01Btn;
        else if (button == skillUI.battleItem_02_btn.gameObject) type = ButtonSaveInfo.ButtonSaveType.BattleIteam02Btn;
        else if (button == skillUI.battleItem_03_btn.gameObject) type = ButtonSaveInfo.ButtonSaveType.BattleIteam03Btn;
        else return false;
        return true;
    }

    bool isButtonUsable(ButtonSaveInfo.ButtonSaveType type)
    {
        switch (type)
        {
            case ButtonSaveInfo.ButtonSaveType.Soldier01Btn: return pvpSoldierCreateManager.soldierCharmUse_1;
            case ButtonSaveInfo.ButtonSaveType.Soldier02Btn: return pvpSoldierCreateManager.soldierCharmUse_2;
            case ButtonSaveInfo.ButtonSaveType.SoldierRetreatBtn: return pvpSoldierCreateManager.retreatUse;
            case ButtonSaveInfo.ButtonSaveType.SkillUseBtn: return dino.cheeckAngerPointToAtk();
            case ButtonSaveInfo.ButtonSaveType.BattleIteam01Btn: return pvpBattleItemManager.getBattleIteamStep(1) > 0;
            case ButtonSaveInfo.ButtonSaveType.BattleIteam02Btn: return pvpBattleItemManager.getBattleIteamStep(2) > 0;
            case ButtonSaveInfo.ButtonSaveType.BattleIteam03Btn: return pvpBattleItemManager.getBattleIteamStep(3) > 0;
        }
        return true;
    }

    /// <summary>
    /// A press between game frames is replayed at the start of the next frame.
    /// </summary>
    void recordButton(ButtonSaveInfo.ButtonSaveType type, int value)
    {
        if (saveGamePlay != null)
        {
            saveGamePlay.buttonAction(new ButtonSaveInfo(type, gamePlayFrame + 1, value));
        }
    }

    /// <summary>
    /// A pickup in view while the screen is touched flies to the player on its own.
    /// </summary>
    public void addCharm(PVPCharmButton charm)
    {
        autoUseCharms.RemoveAll(x => x == null);
        if (charm == null || autoUseCharms.Contains(charm))
            return;
        autoUseCharms.Add(charm);
        charm.setAutoPressUse();
    }

    /// <summary>
    /// Anger points from a collected pickup fill the dino's skill meter.
    /// </summary>
    public void addDinoAP(int point)
    {
        if (gameStep != PVPGameStep.GamePlay || playGamePlay != null)
            return;
        recordButton(ButtonSaveInfo.ButtonSaveType.AddDinoAP, point);
        skillItemUseInt(ButtonSaveInfo.ButtonSaveType.AddDinoAP, point);
    }

    public void addDinoCP(int point)
    {
        if (gameStep != PVPGameStep.GamePlay || playGamePlay != null)
            return;
        recordButton(ButtonSaveInfo.ButtonSaveType.AddDinoCP, point);
        skillItemUseInt(ButtonSaveInfo.ButtonSaveType.AddDinoCP, point);
    }

    void escapeButtonPress(GameObject go)
    {
        if (closeButtonUse || gameStep != PVPGameStep.GamePlay || playGamePlay != null)
            return;
        recordButton(ButtonSaveInfo.ButtonSaveType.Exit, 1);
        skillItemUseInt(ButtonSaveInfo.ButtonSaveType.Exit, 1);
    }
    #endregion

    #region Loot
    /// <summary>
    /// A fallen house's coin: coin is what it held, profit what was robbed from it.
    /// </summary>
    public void houseDestroy(PvPHouseCoinInfoObject houseCoin)
    {
        houseCoinList.Add(houseCoin);
    }

    /// <summary>
    /// A fallen building's share of the totem coin.
    /// </summary>
    public void defenseBuildingDestory(int coin)
    {
        totemCoin += coin;
    }

    public void getDestoryReward(PVPDestoryTowerReward reward)
    {
        destoryRewardList.Add(reward);
    }

    int getLootCoin()
    {
        int coin = totemCoin;
        for (int i = 0; i < houseCoinList.Count; i++)
        {
            coin += houseCoinList[i].coin + houseCoinList[i].profit;
        }
        return coin;
    }
    #endregion

    #region Game over
    void gameOver(bool win, bool escape)
    {
        if (gameStep != PVPGameStep.GamePlay)
            return;

        gameStep = PVPGameStep.GameOver;
        isWin = win;
        isEscape = escape;

        pvpHouseCreateManger.stopHouseAtk = true;
        pvpHouseCreateManger.pauesAllHouse();
        pvpEffectCreateManager.stopEffectCtreat = true;
        pvpEffectCreateManager.removeAllEffect();

        if (win)
        {
            dino.state = PVPDino.AttackerState.victory;
            pvpSoldierCreateManager.setSoldiersVoctory();
        }
        else
        {
            if (dino.state != PVPDino.AttackerState.dead)
            {
                dino.state = PVPDino.AttackerState.fail;
            }
            pvpSoldierCreateManager.setSoldiersFail();
            // The coin already robbed from the front house is kept.
            pvpHouseCreateManger.setFirstHouseRobberCoinAtLose();
            if (pvpEnemyPeopleCreateManager != null)
            {
                pvpEnemyPeopleCreateManager.setPeopleIdleState();
            }
        }
        if (isInWaterWoald && waterEffectManger != null)
        {
            waterEffectManger.setEndWaterLevelPosition();
        }

        makeGameResult();
        StartCoroutine(sendEndCommand());
        StartCoroutine(gameOverShow());
    }

    float getDinoHpRatio()
    {
        int maxHp = pvpDinoCreateManager.getDinoMaxHp();
        return maxHp > 0 ? pvpDinoCreateManager.getDinoHp() / maxHp : 0;
    }

    /// <summary>
    /// What the battle gave: coins of the fallen buildings, their wood and stone, and on a win the
    /// experience, the ranking points of a rank battle or the stage gifts of PvE; then the result
    /// the scene behind reads from dbm.combatResult.
    /// </summary>
    void makeGameResult()
    {
        PvPSetInfoObject setInfo = dbm.pvpSetInfoObject;
        int coin = getLootCoin();
        int exp = isWin ? setInfo.winExp : 0;
        int rank = 0;
        passGifts.Clear();
        firstTimeGifts.Clear();

        // An escape is quit with the server, which then grants nothing.
        bool giveRewards = !isNationWar() && pvpMode != PvpModeSet.replay && !isEscape;
        if (giveRewards)
        {
            passGifts.AddRange(isWin ? setInfo.winRewards : setInfo.lossRewards);
            firstTimeGifts.AddRange(isWin ? setInfo.extraWinRewards : setInfo.extraLossRewards);
        }

        if (pvpMode == PvpModeSet.PvE)
        {
            if (isWin)
            {
                pveScorerController.updateChallenge(PVEScorerController.ChallengeType.TimerChallenge, (float)gamePlayFrame / gameFrame);
                pveScorerController.updateChallenge(PVEScorerController.ChallengeType.PassLevelChallenge, 1);
                pveStarLevel = pveScorerController.checkStarNumber();
            }
            else
            {
                // A lost stage keeps the stars it had.
                pveScorerController.updateChallenge(PVEScorerController.ChallengeType.PassLevelChallenge, 0);
                pveStarLevel = pveStartType;
            }
        }
        else if (giveRewards)
        {
            if (setInfo.isRankMode())
            {
                rank = isWin ? setInfo.winStandingsPoint : -setInfo.loseStandingsPoint;
                passGifts.Add(new ItemInfoObject((int)DatabaseManager.ItemType.rank, rank));
            }
            if (exp > 0)
            {
                passGifts.Add(new ItemInfoObject((int)DatabaseManager.ItemType.exp, exp));
            }
        }

        if (giveRewards)
        {
            if (coin > 0)
            {
                passGifts.Add(new ItemInfoObject((int)DatabaseManager.ItemType.coin, coin));
            }
            for (int i = 0; i < destoryRewardList.Count; i++)
            {
                ItemInfoObject gift = passGifts.Find(x => x.type == (int)destoryRewardList[i].rewardType);
                if (gift != null)
                    gift.amount += destoryRewardList[i].amount;
                else
                    passGifts.Add(new ItemInfoObject((int)destoryRewardList[i].rewardType, destoryRewardList[i].amount));
            }
        }

        gameResultInfo = new GameResultInfo();
        gameResultInfo.playerName = dbm.userInfo != null ? dbm.userInfo.name : string.Empty;
        gameResultInfo.playerLevel = pvpOffensiveInfoTribalInfo.tribalLevel;
        gameResultInfo.coin = coin;
        gameResultInfo.rank = rank;
        gameResultInfo.dinoHP = getDinoHpRatio();
        gameResultInfo.dinoLevel = dinoInfo.level;
        gameResultInfo.dinoSpriteID = dinoInfo.staticDataID;
        gameResultInfo.gameResult = isWin;
        gameResultInfo.exp = exp;
        gameResultInfo.isPlus = pvpOffensiveInfoTribalInfo.plus;
        gameResultInfo.pveStartType = pveStartType;
        gameResultInfo.pveStarNumber = pvpMode == PvpModeSet.PvE ? (isWin ? pveStarLevel : 0) : -1;
        gameResultInfo.houseCoin = new List<PvPHouseCoinInfoObject>(houseCoinList);
        gameResultInfo.passGifts = new List<ItemInfoObject>(passGifts);
        gameResultInfo.firstTimeGifts = new List<ItemInfoObject>(firstTimeGifts);

        if (pvpMode == PvpModeSet.replay)
        {
            // A replay shows the result the battle had.
            if (dbm.replayInfo.result != null)
            {
                gameResultInfo = dbm.replayInfo.result;
            }
            return;
        }

        // Items used in the battle leave the dino's slots (-1).
        dinoInfo.battleItems.Clear();
        dinoInfo.battleItems.AddRange(pvpBattleItemManager.battleIteamList);

        if (isNationWar())
        {
            dbm.nationWarResults[dbm.currentNationWarSession % 3] = isWin ? 1 : -1;
            dinoInfo.startHealingTime = DatabaseManager.now;
            return;
        }

        // The showcase dino (id -1) was lent for the first battle only; nothing is reported.
        if (dinoInfo.id < 0)
            return;

        List<ItemInfoObject> gifts = new List<ItemInfoObject>(passGifts);
        gifts.AddRange(firstTimeGifts);
        dbm.combatResult = new PvPresultInfoObject(setInfo.id, isWin ? 1 : 2, dinoInfo.id, false, gifts,
            pvpBattleItemManager.useBattleItemTimes, pveStarLevel);
    }

    /// <summary>
    /// The end command of the mode, or its quit command on escape. Result codes: 0 lost, 1 won.
    /// </summary>
    IEnumerator sendEndCommand()
    {
        if (isServerBattle())
        {
            long battleID = dbm.pvpSetInfoObject.id;
            int result = isWin ? 1 : 0;
            float dinoHp = getDinoHpRatio();
            List<int> battleItems = new List<int>(pvpBattleItemManager.battleIteamList);

            if (isEscape)
            {
                if (pvpMode == PvpModeSet.PvE)
                    yield return StartCoroutine(dbm.quitPVE(dinoInfo.id, dinoHp));
                else if (pvpMode == PvpModeSet.vsfriend)
                    yield return StartCoroutine(dbm.quitFriendPvP());
                else
                    yield return StartCoroutine(dbm.quitPVP(dinoInfo.id, dinoHp));
            }
            else if (pvpMode == PvpModeSet.PvE)
            {
                yield return StartCoroutine(dbm.endPvE(battleID, result, pveStarLevel, totemCoin, dinoInfo.id, dinoHp, houseCoinList, battleItems));
            }
            else if (pvpMode == PvpModeSet.vsfriend)
            {
                yield return StartCoroutine(dbm.endFriendPvP(battleID, result));
            }
            else
            {
                saveGamePlay.setresultInfo(gameResultInfo);
                Dictionary<string, string> pvpprocess = saveGamePlay.createRePlayData();
                yield return StartCoroutine(dbm.endPvP(battleID, result, totemCoin, dinoInfo.id, dinoHp,
                    pvpHouseCreateManger.damagePositionId, houseCoinList, pvpprocess, battleItems));
            }
        }
        endCommandDone = true;
    }

    IEnumerator gameOverShow()
    {
        // The victory roar or the fall plays first.
        float timer = 0;
        while (timer < gameOverShowTime || (isWin && !dino.roarOver && timer < gameOverShowMaxTime))
        {
            timer += Time.deltaTime;
            yield return null;
        }

        // An escape leaves at once; there is nothing to show.
        if (isEscape && playGamePlay == null)
        {
            StartCoroutine(leave(false));
            yield break;
        }

        gameStep = PVPGameStep.GameOverShow;
        if (battleResultDialog != null)
        {
            battleResultDialog.setResultInfo(gameResultInfo, gameResultInfo.passGifts, gameResultInfo.firstTimeGifts,
                gameResultInfo.plasGifts, !gameResultInfo.isPlus);
        }
    }
    #endregion

    #region Leave
    public void backToSLG(GameObject go)
    {
        if (leaving || gameStep != PVPGameStep.GameOverShow)
            return;
        StartCoroutine(leave(false));
    }

    /// <summary>
    /// Back to the stage map, which sets the same stage up again at once.
    /// </summary>
    public void retryPvEStage(GameObject go)
    {
        if (leaving || gameStep != PVPGameStep.GameOverShow)
            return;
        StartCoroutine(leave(true));
    }

    public void replayBackToSLG(GameObject go)
    {
        if (leaving)
            return;
        leaving = true;
        if (playGamePlay != null)
        {
            playGamePlay.resetInfoAtDBTribe();
        }
        LoadingScreen.loadNextScene(getBackScene());
    }

    /// <summary>
    /// Plays the replay again from its start.
    /// </summary>
    public void replayPVP(GameObject go)
    {
        if (leaving)
            return;
        leaving = true;
        LoadingScreen.loadNextScene("PVPTest", LoadingScreen.prvScene);
    }

    IEnumerator leave(bool quickRematch)
    {
        leaving = true;
        while (!endCommandDone)
        {
            yield return null;
        }

        // The soldiers pay the stamina of their plan after the result has shown it.
        if (soldier_01 != null && soldierStaminaUse_01 > 0) soldier_01.consumeStamina(soldierStaminaUse_01);
        if (soldier_02 != null && soldierStaminaUse_02 > 0) soldier_02.consumeStamina(soldierStaminaUse_02);

        if (dbm.combatResult != null)
        {
            dbm.combatResult.quickRematch = quickRematch;
        }
        if (dinoInfo.id < 0 && pvpOffensiveInfoTribalInfo == dbm.tribeInfo)
        {
            dbm.tribeInfo.dinos.Remove(dinoInfo);
        }

        if (isNationWar() && nextNationWarBattle())
            yield break;

        if (cameraCtrl != null)
        {
            yield return StartCoroutine(cameraCtrl.fadeOut());
        }
        LoadingScreen.loadNextScene(getBackScene());
    }

    /// <summary>
    /// A station is three battles in a row; a lost one ends it. At the end the results go to the
    /// server and the opponents are read again next time.
    /// </summary>
    bool nextNationWarBattle()
    {
        int index = dbm.currentNationWarSession % 3;
        if (isWin && !isEscape && index < 2)
        {
            dbm.currentNationWarSession++;
            int session = dbm.currentNationWarSession;
            dbm.pvpSetInfoObject = dbm.nationWarOpponentSummaries[session];
            dbm.pvpSetInfoObject.pvpMode = PvpModeSet.nationWar;
            dbm.enemyTribeInfo = dbm.nationWarOpponentTribes[session];
            TribalInfoObject.swapDinoToFirst(dbm.tribeInfo.dinos, dbm.nationWarDinos[index + 1]);
            LoadingScreen.loadNextScene("PVPTest", "NationWar");
            return true;
        }

        int station = dbm.currentNationWarSession / 3 + 1;
        int first = station * 3 - 3;
        long[] memberIDs = new long[3];
        for (int i = 0; i < 3; i++)
        {
            TribalInfoObject opponent = dbm.nationWarOpponentTribes[first + i];
            memberIDs[i] = opponent != null ? opponent.memberID : -1;
        }
        dbm.StartCoroutine(dbm.endNationWar(station, memberIDs, dbm.nationWarDinos, dbm.nationWarResults));
        dbm.nationWarStatus.nationWarTimes++;

        for (int i = 0; i < 3; i++)
        {
            dbm.nationWarOpponentSummaries[first + i] = null;
            dbm.nationWarOpponentTribes[first + i] = null;
            dbm.nationWarOpponentGuildList[first + i] = null;
        }
        return false;
    }

    /// <summary>
    /// The scene the battle came from; the village when it came from elsewhere (the first
    /// showcase battle comes from the connecting screen).
    /// </summary>
    string getBackScene()
    {
        string prvScene = LoadingScreen.prvScene;
        if (prvScene == "PVE" || prvScene == "Guild" || prvScene == "NationWar")
            return prvScene;
        return "SLG";
    }

    bool isNationWar()
    {
        return pvpMode == PvpModeSet.nationWar;
    }

    /// <summary>
    /// Battles the server keeps: not replays, practice, test battles or nation war (which reports
    /// its three battles at once), and not the showcase dino (id -1) that no member owns.
    /// </summary>
    bool isServerBattle()
    {
        if (pvpMode == PvpModeSet.replay || pvpMode == PvpModeSet.practice || pvpMode == PvpModeSet.dummyPVP)
            return false;
        if (isNationWar())
            return false;
        return dinoInfo.id >= 0;
    }
    #endregion
}
