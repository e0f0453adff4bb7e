/*
 * Holds the client's shared game state in one Unity component: a clock that can be shifted from
 * the device time, a member record saved to local storage, localized text, and many static rule
 * tables parsed from JSON rows, plus a loop that runs database commands each frame. Other code
 * reaches it through getRuntime, which finds and caches the component on the scene object named
 * Database. initialize restarts the command loop, reloads member.dat and the locale files, and
 * attaches the mailbox, mission, notifier, social, shop and chat components. The parse methods
 * fill their tables from raw JSON, and several also copy rows into staticSheets so localized text
 * can pull numbers through value tags resolved by queryStaticSheet. Icon, name and description
 * lookups branch on numeric ranges of ItemType, and the daily and weekly reset times come from
 * values read in parseMiscData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;

public partial class DatabaseManager : MonoBehaviour {
    public const int pvpTimesAmount = 1;
    /// <summary>
    /// Limits how many commands at or above DBCommandBase.tribalOptPriority update lets run at
    /// once; commands below that priority start without checking this limit.
    /// </summary>
    public const int maxConnection = 1;

    /// <summary>
    /// Width and height in pixels of the debug box that OnGUI draws against the right screen edge,
    /// 90 pixels from the top.
    /// </summary>
    const int dbcStatusW = 250;
    const int dbcStatusH = 160;

    /// <summary>
    /// File name under Application.persistentDataPath; getMemberData reads it and updateMemberData
    /// overwrites it whole on every save.
    /// </summary>
    const string memberDataFilename = "member.dat";

    /// <summary>
    /// Unix epoch in UTC; every millisecond timestamp in this class, such as now, dailyResetTime,
    /// adNextResetTime and nextAnnouncementTime, counts from this instant.
    /// </summary>
    public static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// 86,400,000; inspectResetTime and parseDailyBonusData use it to step exactly one calendar day
    /// in epoch milliseconds.
    /// </summary>
    public static readonly long millisecondsPerDay = (long)System.TimeSpan.FromDays(1).TotalMilliseconds;
    /// <summary>
    /// Millisecond offset added to the device's UTC clock in now; at 0 the device clock is used as
    /// is, and at 5000 every time check in the class runs five seconds ahead.
    /// </summary>
    public static long timeDiff = 0;
    /// <summary>
    /// Epoch milliseconds of the device's UTC time plus timeDiff; all reset and expiry checks
    /// compare against this value rather than reading DateTime directly.
    /// </summary>
    public static long now { get { return (long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds + timeDiff; } }
    /// <summary>
    /// The same instant as now, as a UTC DateTime, so its Hour and DayOfWeek are read on the UTC
    /// calendar and reset hours are UTC hours.
    /// </summary>
    public static DateTime today { get { return Jan1st1970.AddMilliseconds(now); } }
    /// <summary>
    /// Date of the next weekly reset at weeklyResetHour, taken from the weekly reset settings held
    /// by the runtime instance, so parseMiscData must have run for the day and hour to be
    /// meaningful.
    /// </summary>
    public static DateTime nextWeeklyResetTime { get {
        // Days from today to the reset weekday, wrapped into 0..6; with a Tuesday reset (2) on a
        // Friday (5), (2 - 5 + 7) % 7 = 4. On the reset day itself diff is 0, so the result is
        // today at the reset hour even after that hour.
        int diff = ((int)getRuntime().weeklyResetDay - (int)today.DayOfWeek + 7) % 7;
        DateTime nextDate = today.AddDays(diff);
        // The DateTime constructor here takes no DateTimeKind, so the result is Unspecified
        // although its parts come from the UTC calendar.
        return new DateTime(nextDate.Year, nextDate.Month, nextDate.Day, getRuntime().weeklyResetHour, 0, 0);
    }}
    /// <summary>
    /// Recomputes dailyResetTime as the next occurrence of dailyResetHour and
    /// dailyCompleteResetTime as the first day of the following month at that hour, both in epoch
    /// milliseconds.
    /// </summary>
    public void updateResetTime() {
        DateTime day = today;
        // Once today's reset hour has been reached the next reset is tomorrow; with dailyResetHour
        // 4, 03:59 gives today at 04:00 while 04:00 or later gives tomorrow at 04:00.
        if(day.Hour >= dailyResetHour) {
            day = day.AddDays(1);
        }
        dailyResetTime = (long)(new DateTime(day.Year, day.Month, day.Day, dailyResetHour, 0, 0) - Jan1st1970).TotalMilliseconds;
        // Uses the possibly advanced day, so at 10:00 on Jan 31 with reset hour 4, day becomes Feb
        // 1 and the monthly reset lands on Mar 1 at 04:00.
        dailyCompleteResetTime = (long)(new DateTime(day.Year, day.Month, 1, dailyResetHour, 0, 0).AddMonths(1) - Jan1st1970).TotalMilliseconds;
    }

    /// <summary>
    /// Soul gems needed to skip a wait, one per started six minutes: 61 minutes gives 61 / 6 =
    /// 10.17, which rounds up to 11, and a zero span gives 0.
    /// </summary>
    public static int speedUpSoulGemRate(System.TimeSpan timeSpan) {
        return Mathf.CeilToInt((float)timeSpan.TotalMinutes / 6f);
    }

    /* Database server status */
    public PvPSetInfoObject pvpSetInfoObject { get; set; }
    public PvPresultInfoObject combatResult { get; set; }
    public ReplayInfoObject replayInfo { get; set; }

    /* Client member status */
    public long id = -1;
    /// <summary>
    /// Initial value and load default are both -1, which is also what gets written to member.dat
    /// when no other value has been set.
    /// </summary>
    public long loginHash = -1;
    public string socialSessionID = string.Empty;
    /// <summary>
    /// Indexes locales by systemLanguage, so any value outside 0..2 throws
    /// IndexOutOfRangeException; getLocaleData sets systemLanguage to 0 before it reads this.
    /// </summary>
    public string locale { get { return locales[systemLanguage]; } }
    public SettingsInfoObject gameSettings = new SettingsInfoObject();
    public FriendInfoObject userInfo;
    /// <summary>
    /// Tutorial flags round-trip through member.dat; each missing key loads as false, so a first
    /// launch leaves them all false.
    /// </summary>
    public bool summonStoneTutorialShow = false;
    public bool mailboxTutorialShow = false;
    public bool houseTutorialShow = false;
    public bool totemTutorialShow = false;
    public bool evoWorkShopTutorialShow = false;
    public bool zooTutorialShow = false;
    public bool watchtowerTutorialShow = false;
    public string prvGuildName = string.Empty;
    /// <summary>
    /// Unlike the other tutorial flags this one starts true and also loads as true when the key is
    /// missing.
    /// </summary>
    public bool adTutorialShow = true;
    /// <summary>
    /// Ad counters: inspectResetTime zeroes adPlayCount and moves adNextResetTime to the next daily
    /// reset once now passes adNextResetTime.
    /// </summary>
    public int adPlayCount = 0;
    public long adPlayTimestamp = 0;
    public long adNextResetTime = 0;
    /// <summary>
    /// Set back to true by inspectResetTime on the same ad reset that zeroes adPlayCount, and
    /// persisted with the member record.
    /// </summary>
    public bool updateFBFriend = true;
    /// <summary>
    /// Epoch milliseconds; 0 means nothing is scheduled, and getMemberData and the daily reset both
    /// clear a value that has already passed.
    /// </summary>
    public long nextAnnouncementTime = 0;
    /// <summary>
    /// getMemberData loads "#001" when the key is missing from the file, not this initial value, so
    /// the two defaults differ.
    /// </summary>
    public string preferredChannelName = "#CH000";
    public bool silentChat = false;
    public bool hideJoinLeaveMessage = false;
    public bool hideNewDinoMessage = false;
    public bool hideHocEnhanceMessage = false;
    public bool evoItemUnlock = false;
    public bool exploreUnlockZone = false;
    /// <summary>
    /// Stored in member.dat as a JSON object with the int keys written as strings; getMemberData
    /// turns them back with int.Parse.
    /// </summary>
    public Dictionary<int, bool> levelPackageShowHints = new Dictionary<int, bool>();
    public Dictionary<int, bool> houseNewSpaceUnlockHint = new Dictionary<int, bool>();
    /// <summary>
    /// -1 before any tier is recorded; also the load default when the key is missing.
    /// </summary>
    public int rankLevelLatestTier = -1;
    public long rankLevelNextUpdateTime = 0;
    public bool hocExpiredNotified = false;
    /// <summary>
    /// Persisted only when it is non-null with id above 0; otherwise the key is left out and the
    /// next load sets this back to null.
    /// </summary>
    public DinoDynamicInfoObject hocPlaceDino = null;
    public int currentDepositId = -1; // 充值商品ID
    public int hostServerShowID = -1;
    /// <summary>
    /// Has no initializer, so it holds 0 until getMemberData runs; a loaded file without the key
    /// gives -1 instead.
    /// </summary>
    public int newbieMissionOpenedDay;
    /* localization sheets */
    JsonData localeData;
    /// <summary>
    /// Maps an AI name to an object whose keys are "1", "2" and so on, each holding a string array;
    /// read by getGossipingGroup.
    /// </summary>
    JsonData npcLines;
    /// <summary>
    /// Filled from the Cutscenes file, keyed by each cutscene's id; getLocaleData clears it before
    /// refilling.
    /// </summary>
    public Dictionary<string, Cutscene> cutscenes = new Dictionary<string, Cutscene>();
    /// <summary>
    /// Index of the last loading hint shown, so getLoadingHint never shows the same hint twice in a
    /// row; -1 before the first call.
    /// </summary>
    int hintNum = -1;

    /* tribal status (and other member related???) */
    public TribalInfoObject tribeInfo;
    public TribalInfoObject enemyTribeInfo;
    public TribalInfoObject tribeInfoBackup;
    public List<PvPlogSummaryInfoObject> pvpAttackerRaidLogs = new List<PvPlogSummaryInfoObject>();
    public List<PvPlogSummaryInfoObject> pvpAttackerRankLogs = new List<PvPlogSummaryInfoObject>();
    public List<PvPlogSummaryInfoObject> pvpDefenderRaidLogs = new List<PvPlogSummaryInfoObject>();
    public List<PvPlogSummaryInfoObject> pvpDefenderRankLogs = new List<PvPlogSummaryInfoObject>();

    /* social status */
    public List<RankingInfoObject> allPlayerRankingList = new List<RankingInfoObject>();
    public List<RankingInfoObject> countryRankingList = new List<RankingInfoObject>();
    public List<RankingInfoObject> friendsRankingList = new List<RankingInfoObject>();
    public List<RankingInfoObject> activityRankingList = new List<RankingInfoObject>();
    /// <summary>
    /// Always three lists, created up front so each index can be filled without a null check.
    /// </summary>
    public List<RankingInfoObject> []nationWarRankingList =
        new List<RankingInfoObject>[] { new List<RankingInfoObject>(),
                                        new List<RankingInfoObject>(),
                                        new List<RankingInfoObject>() };
    public RankingHistoryInfoObject rankingHistory;
    public Mailbox mailbox;
    public MissionCenter missionCenter;
    public Notifier notifier;
    public SocialHub socialHub;
    public Shop shop;
    public ChatRoom chatRoom;

    /* Marketplace */
    public List<MarketItemInfoObject> marketGoods = new List<MarketItemInfoObject>();
    public long lasetMarketResetTime = 0; // 記錄前次刷新時間
    public List<AdvertisementInfoObject> advertisementDataList = new List<AdvertisementInfoObject>();

    /* NationWar */
    public int nationWarTimesCost;
    public int nationWarTimesAmount;
    public int nationWarRefreshOpponentCost;
    public int totalNWTimes;
    public readonly int[] nationWarScores = { 0, 1, 3, 6 };
    public int currentNationWarSession;
    public NationWarStaticInfoObject nationWarSettings;
    public NationWarDymanicInfoObject nationWarStatus;
    /// <summary>
    /// Three slots each, one per nation war dino slot, all starting at 0.
    /// </summary>
    public int[] nationWarDinos = { 0, 0, 0 };
    public int[] nationWarResults = { 0, 0, 0 };
    public List<PvPSetInfoObject> nationWarOpponentSummaries = new List<PvPSetInfoObject>();
    public List<TribalInfoObject> nationWarOpponentTribes = new List<TribalInfoObject>();
    public List<GuildSummaryInfoObject> nationWarOpponentGuildList = new List<GuildSummaryInfoObject>();

    /* Guild */
    public GuildSummaryInfoObject guildSummary = new GuildSummaryInfoObject();
    public GuildSummaryInfoObject enemyGuildSummary = new GuildSummaryInfoObject();
    public GuildSummaryInfoObject backupGuildSummary = new GuildSummaryInfoObject();
    public GuildStaticInfoObject guildSettings;
    public GuildDetailInfoObject guildDetail;
    public List<GuildReceiveRewardInfoObject> guildReceiveRewardList = new List<GuildReceiveRewardInfoObject>();
    public List<GuildMemberInfoObject> guildCandidates = new List<GuildMemberInfoObject>();
    public List<GuildSummaryInfoObject> searchGuildList = new List<GuildSummaryInfoObject>();
    public List<GuildSummaryInfoObject> recommanGuildList = new List<GuildSummaryInfoObject>();
    public List<GuildSummaryInfoObject> leaderBoardGuildList = new List<GuildSummaryInfoObject>();
    public GuildDynamicAltarDevoteRecordList guildAltarCurRecordList = null;
    public GuildStaticAltarDevoteInfoObject guildStaticAltarDevoteInfo;
    public List<GuildCloseBoxItemInfoObjec> guildCloseBoxItemList = new List<GuildCloseBoxItemInfoObjec>();

    /* Harmony */
    public Dictionary<int, bool> dinoBookList = new Dictionary<int, bool>();
    public List<int> formulaList = new List<int>();
    public List<int> possessDinoSkinsList = new List<int>();
    public List<int> backupDinoSkinsList = new List<int>();
    /* Glboal settings */
    public int soulgemToCoinRate; // 1 soulgem => $ coin
    public long soulgemToTimeRate; // 1 soulgem => ms
    public int dinoPiecesToDinoRate; // 30 pieces => 1 dino
    public int smallExpDinoProvides;
    public int mediumExpDinoProvides;
    public int largeExpDinoProvides;
    public int dinoSpaceCost;
    public int dinoSpaceGrowthAmount;
    public int dinoSpaceUpperLimit;
    public int dinoMaxStamina;
    public float staminaCostConst;
    public float staminaCostBase;
    public int dinoStaminaCostForDiscoverPerHour;
    public int friendFinishYourEventFriendPoint;
    public float pvpRaidCost;
    public int pvpRaidRefightCost;
    public int pvpRaidPurchasingCost;
    public int pvpRankChangeCost;
    public int pvpRankRefightCost;
    public int pvpRankPurchasingCost;
    public int pvpVsFriendCost;
    public int pvpRaidLimit;
    public int pvpRankLimit;
    public int pvpRaidNewbieProtectionLVLimit;
    public int pvpRankNewbieProtectionLVLimit;
    public int pvpRaidNewbieCheapLVLimit;
    public int pvpRaidNewbieCheapCost;
    public long pvpRaidProtectionDuration;
    public long pvpRankProtectionDuration;
    public int adPlayCountLimit;
    public long adPlayInterval;
    public int receiveFriendlyPointLimitPerDay;
    public int devoteBandSkillByCoinLimitPerDay;
    /// <summary>
    /// Index into locales; getLocaleData always sets it to 0 before loading text.
    /// </summary>
    public int systemLanguage;
    public float pvpSpeedIncreaseMax;
    public float pvpATKIncreaseMax;
    /// <summary>
    /// Resource folder names under Locale/ that getLocaleData loads from; index 0 is the one used.
    /// </summary>
    public readonly string[] locales = new string[] { "zh_TW", "zh_CN", "en_US" };
    /// <summary>
    /// Falls back to {0, 10, 20} when the misc sheet has no dinoBackpackSlotCost key.
    /// </summary>
    public int[] dinoBackpackSlotCost;
    public int dailyIncomeSoulgem;
    /// <summary>
    /// One inner array per row of the misc sheet's equipDinoSlotCost; stays null when that key is
    /// absent, and equipDinoSlotLevel follows the same rule.
    /// </summary>
    public int[][] equipDinoSlotCost;
    public int[][] equipDinoSlotLevel;
    /// <summary>
    /// Milliseconds: parseMiscData multiplies the sheet's seconds value by 1000.
    /// </summary>
    public long equipDinoCD;
    public int allowAddBandLevel;
    public long pvpNumAddCycle;
    /// <summary>
    /// Member ids checked by isYoutuber; defaults to an empty array, so nobody matches until the
    /// sheet lists ids.
    /// </summary>
    public int[] youtuberMemberId;
    public string youtuberNameColor;
    public string plusMemberNameColor;
    public bool isReviewVersion = false;
    /// <summary>
    /// Day of the weekly reset; parseMiscData falls back to Tuesday for any code other than MON
    /// through SUN.
    /// </summary>
    public DayOfWeek weeklyResetDay;
    public int weeklyResetHour;
    /// <summary>
    /// Half-width in minutes of the window around the weekly reset in which checkResetTime blocks
    /// PvP.
    /// </summary>
    public int weeklyResetBufferMin;
    /// <summary>
    /// Epoch milliseconds of the next daily reset; set by updateResetTime and moved forward one day
    /// at a time by inspectResetTime.
    /// </summary>
    public long dailyResetTime;
    /// <summary>
    /// Epoch milliseconds of the first day of the next month at dailyResetHour, set by
    /// updateResetTime.
    /// </summary>
    public long dailyCompleteResetTime;
    /// <summary>
    /// UTC hour of the daily reset read from dailyResetClock; 0 when the key is missing.
    /// </summary>
    public int dailyResetHour;
    /// <summary>
    /// HideInInspector only keeps these public fields out of the Unity Inspector; they are still
    /// serialized and settable from code.
    /// </summary>
    [HideInInspector] public int assistedNumLimit;
    [HideInInspector] public int assistanceNumLimit;
    [HideInInspector] public int assistanceAddHocpoint;
    // People
    public int peopleFullStaminaHoneyCost;
    public long peopleStaminaExhaustedKeepTime;
    public int peopleStaminaCostForDefend;
    public float strongElementDamageAdjustment;
    public float weakElementDamageAdjustment;
    public float attackNoneElementDamageAdjustment;
    public float noneElementDamageAdjustment;
    public long buildingDamagedBufferTime;
    public long buildingDamagedTotalTime;
    public float buildingDamagedReduceEffectRate;
    /// <summary>
    /// Read from the misc sheet with defaults of 90 and 1 when the keys are missing.
    /// </summary>
    public long battleTimeBase;
    public long battleTimeRate;
    [HideInInspector] public List<HouseOfChiefsAssistInfoObject> hocAssistanceList = new List<HouseOfChiefsAssistInfoObject>();
    [HideInInspector] public int hocAllAssistedLogShowIndex = 0;
    [HideInInspector] public List<HouseOfChiefsLogInfoObject> hocAllAssistedLogList = new List<HouseOfChiefsLogInfoObject>();
    [HideInInspector] public List<HouseOfChiefsLogInfoObject> hocMyAssistedLogList = new List<HouseOfChiefsLogInfoObject>();
    public List<GameServerInfoObject> gameServerList = new List<GameServerInfoObject>();

    /* Static settings */
    public Dictionary<int, Dictionary<int, HouseStaticInfoObject>> houseSettings = new Dictionary<int, Dictionary<int, HouseStaticInfoObject>>();
    public Dictionary<HouseType, Dictionary<int, LivingAreaRequirement>> livingAreaRequirements = new Dictionary<HouseType, Dictionary<int, LivingAreaRequirement>>();
    public Dictionary<HouseType, Dictionary<int, DefenseAreaRequirement>> defenseAreaRequirements = new Dictionary<HouseType, Dictionary<int, DefenseAreaRequirement>>();
    public Dictionary<int, SpaceRequirement> spaceRequirement = new Dictionary<int, SpaceRequirement>();
    public Dictionary<int, TribalBuildLimit> buildLimit = new Dictionary<int, TribalBuildLimit>();
    /// <summary>
    /// Equal to expLimit.Count after parseExpLimitData, which is two more than the number of rows;
    /// 0 before that.
    /// </summary>
    public int maxTribalLevel { get; private set; }
    /// <summary>
    /// Required exp indexed directly by level, with -1 in slots for which no row gave a value.
    /// </summary>
    public List<int> expLimit = new List<int>();
    public Dictionary<int, DinoStaticInfoObject> dinoSettings = new Dictionary<int, DinoStaticInfoObject>();
    public Dictionary<int, int> eventExp = new Dictionary<int, int>();
    public Dictionary<BlessingID, BlessingStaticInfoObject> blessingSettings = new Dictionary<BlessingID, BlessingStaticInfoObject>();
    public Dictionary<int, ItemStaticInfoObject> itemSettings = new Dictionary<int, ItemStaticInfoObject>();
    public Dictionary<int, AbilityInfoObject> abilitySettings = new Dictionary<int, AbilityInfoObject>();
    public Dictionary<int, SoldierStaticInfoObject> soldierSettings = new Dictionary<int, SoldierStaticInfoObject>();
    public Dictionary<int, EvoItemStaticInfoObject> evoItemSettings = new Dictionary<int, EvoItemStaticInfoObject>();
    public Dictionary<int, FormulaInfoObject> formulaSettings = new Dictionary<int, FormulaInfoObject>();
    /// <summary>
    /// Sprite sheets are built in Awake and used by getItemIcon and getEquipmentFrame; they are
    /// null before Awake runs.
    /// </summary>
    SpriteSheet runesSprites;
    SpriteSheet itemSprites;
    /// <summary>
    /// Both keyed by the stage string of the same PvE row, so parsePvEData keeps them in step.
    /// </summary>
    public Dictionary<string, PvEStageSummaryInfoObject> pveStageSummarys = new Dictionary<string, PvEStageSummaryInfoObject>();
    public Dictionary<string, TribalInfoObject> pveStageSettings = new Dictionary<string, TribalInfoObject>();
    public Dictionary<int, DinoEvoluteRequirement> dinoEvoluteRequirements = new Dictionary<int, DinoEvoluteRequirement>();
    public Dictionary<int, ExploreGiftsStaticInfo> exploreGiftsStaticInfo = new Dictionary<int, ExploreGiftsStaticInfo>();
    /// <summary>
    /// rankGroup to rewards sorted from highest to lowest rankingPoint; countryRankRewards follows
    /// the same layout.
    /// </summary>
    public Dictionary<int, List<RankRewardInfoObject>> allRankRewards = new Dictionary<int, List<RankRewardInfoObject>>();
    public Dictionary<int, List<RankRewardInfoObject>> countryRankRewards = new Dictionary<int, List<RankRewardInfoObject>>();
    /// <summary>
    /// Tiers in ascending point order, including one extra tier parseRankTierReward inserts before
    /// the sheet rows.
    /// </summary>
    public List<RankingTierData> rankTierData = new List<RankingTierData>();
    /// <summary>
    /// Bonuses for the month of dailyResetTime and for the month one day later; inspectResetTime
    /// copies the second list into the first at each daily reset.
    /// </summary>
    public List<DailyBonusStaticInfo> dailyBonusList = new List<DailyBonusStaticInfo>();
    public List<DailyBonusStaticInfo> nextDailyBonusList = new List<DailyBonusStaticInfo>();
    /// <summary>
    /// Index 0 holds 0 so that index n is the coin cost from the n-th row of the sheet.
    /// </summary>
    public List<int> runeCraftingCosts = new List<int>();
    public Dictionary<int, DinoSkinStaticInfoObject> dinoSkinsStatic = new Dictionary<int, DinoSkinStaticInfoObject>();
    SpriteSheet battleItemsSprites;
    SpriteSheet equipmentSprites;
    /// <summary>
    /// Discovery id to level to settings.
    /// </summary>
    public Dictionary<int, Dictionary<int, DiscoveryStaticInfoObject>> discoverStaticInfoObject = new Dictionary<int, Dictionary<int, DiscoveryStaticInfoObject>>();
    public Dictionary<string, StaticDiscoverBuff> staticDiscoverBuff = new Dictionary<string, StaticDiscoverBuff>();
    //Produce
    public Dictionary<int, ProduceSetting> produceSetting = new Dictionary<int, ProduceSetting>();
    // Draw
    public Dictionary<int, DrawData> drawSettings = new Dictionary<int, DrawData>();
    /// <summary>
    /// ItemType to stamina value, built from the numeric string keys of the misc sheet's
    /// resourceToDinoStamina object.
    /// </summary>
    public Dictionary<ItemType, int> resourceToDinoStamina = new Dictionary<ItemType, int>();
    /// <summary>
    /// Cost and dialog tag per PvP mode, rebuilt in parseMiscData after the refight costs are read;
    /// revenge modes are stored with cost -1.
    /// </summary>
    public Dictionary<PvpModeSet, PvpCostWithDialogTag> tPvpModeCost = new Dictionary<PvpModeSet, PvpCostWithDialogTag>();
    // Production
    public Dictionary<int, Dictionary<int, float>> buildingFixResourceRate = new Dictionary<int, Dictionary<int, float>>();
    /// <summary>
    /// getResourceMaximun combines these as base plus rate times tribal level for each resource
    /// type.
    /// </summary>
    public Dictionary<ItemType, int> resourceStorageCapacityBase = new Dictionary<ItemType, int>();
    public Dictionary<ItemType, int> resourceStorageCapacityRate = new Dictionary<ItemType, int>();
    /// <summary>
    /// Fixed profession to resource mapping that parseMiscData rebuilds; the storage and harvest
    /// helpers depend on it.
    /// </summary>
    public Dictionary<People.Profession, ItemType> professionResourceChart = new Dictionary<People.Profession, ItemType>();
    // Guild
    public List<int> guildExpLimit = new List<int>();
    // PVP Buff
    public Dictionary<string, BuffStaticInfoObject> buffDataTable = new Dictionary<string, BuffStaticInfoObject>();
    public Dictionary<int, DinoSetInfoObject> dinoSetTable = new Dictionary<int, DinoSetInfoObject>();
    // People
    public Dictionary<People.Profession, People.Setting> professionSettings = new Dictionary<People.Profession, People.Setting>();
    public Dictionary<People.Type, Dictionary<int, PeopleILvBonusSetting>> peopleILvBonusSettings = new Dictionary<People.Type, Dictionary<int, PeopleILvBonusSetting>>();
    public Dictionary<ItemType, PeopleEquipmentSetting> peopleEquipmentSettings = new Dictionary<ItemType, PeopleEquipmentSetting>();
    public List<ProduceEquipmentSetting> produceEquipmentSettings = new List<ProduceEquipmentSetting>();
    public Dictionary<int, PeopleCreateSetting> peopleCreateSettings = new Dictionary<int, PeopleCreateSetting>();
    public Dictionary<int, SpecialAvatarSetting> specialAvatarSettings = new Dictionary<int, SpecialAvatarSetting>();
    public List<ProductionMultiplesSetting> produceMultiplesSettings = new List<ProductionMultiplesSetting>();
    public List<PVPDestoryTowerReward> destoryTowerRewards = new List<PVPDestoryTowerReward>();





    /* data query APIs */
    JsonData staticSheets = new JsonData();

    /// <summary>
    /// Cached result of getRuntime; set on the first call that finds the Database object.
    /// </summary>
    static DatabaseManager currentRuntime = null;
    /// <summary>
    /// Looks the component up on the scene object named Database once and caches it; returns null,
    /// and searches again on the next call, while no such object with this component exists.
    /// </summary>
    public static DatabaseManager getRuntime() {
        if(currentRuntime == null) {
            GameObject database = GameObject.Find("Database");
            if(database != null) {
                currentRuntime = database.GetComponent<DatabaseManager>();
            }
        }
        return currentRuntime;
    }

    /// <summary>
    /// Runs when Unity creates the component, before initialize; the sprite sheets built here back
    /// every sprite lookup in getItemIcon.
    /// </summary>
    void Awake() {
        WordFilter.initialize();
        runesSprites = new SpriteSheet("UI/Rune/Textures/Runes");
        itemSprites = new SpriteSheet("UI/MenuDialog/Textures/LevelUp");
        battleItemsSprites = new SpriteSheet("UI/MenuDialog/Textures/BattleItem");
        equipmentSprites = new SpriteSheet("UI/MenuDialog/Textures/PeopleEquipments");
    }

    /// <summary>
    /// Resets and reloads the runtime; the command loop is stopped and its queue emptied before the
    /// member and locale data are reloaded and the loop is started again.
    /// </summary>
    public void initialize() {
        // Stopping by name only affects coroutines started with the string overload, which is why
        // update is started below by name as well.
        StopCoroutine("update");
        // Dropping queued commands here means nothing queued before a restart executes afterwards.
        commandQueue.clear();
        getMemberData();
        getLocaleData();
        StartCoroutine("update");

        // supposed to tweak to common load module later
        if (GetComponents<Mailbox>().Length == 0) {
            mailbox = gameObject.AddComponent<Mailbox>();
            mailbox.initialize(this);
        }
        if(GetComponents<MissionCenter>().Length == 0) {
            missionCenter = gameObject.AddComponent<MissionCenter>();
            missionCenter.initiailze(this);
        }
        if(GetComponents<Notifier>().Length == 0) {
            notifier = gameObject.AddComponent<Notifier>();
            notifier.initialize(this);
        }
        if(GetComponents<SocialHub>().Length == 0) {
            socialHub = gameObject.AddComponent<SocialHub>();
            socialHub.initialize();
        }
        if(GetComponents<Shop>().Length == 0) {
            shop = gameObject.AddComponent<Shop>();
            shop.initialize(this);
        }
        if(GetComponents<ChatRoom>().Length == 0) {
            chatRoom = gameObject.AddComponent<ChatRoom>();
            chatRoom.initialize(this);
        }
    }

    /// <summary>
    /// Shared queue that other code adds commands to; update drains it and initialize clears it.
    /// </summary>
    public CommandQueue commandQueue = new CommandQueue();
    /// <summary>
    /// The command update picked most recently, whether or not it was started; OnGUI shows its API
    /// and raw result.
    /// </summary>
    DBCommandBase lastCmd;
    /// <summary>
    /// Per-frame loop: looks at the first waiting command, starts it under the rules below, clears
    /// finished commands and waits one frame.
    /// </summary>
    IEnumerator update() {
        while (true) {
            DBCommandBase cmd = commandQueue.firstWaitingCommand();
            if(cmd != null) {
                // Commands below tribalOptPriority start at once; the rest start only while fewer
                // than maxConnection commands are executing, and otherwise stay waiting for a
                // later frame.
                if(cmd.priority < DBCommandBase.tribalOptPriority) {
                    StartCoroutine(cmd.execute());
                } else if(commandQueue.countExecutingCommand() < maxConnection) {
                    StartCoroutine(cmd.execute());
                }
                lastCmd = cmd;
            }
            // Runs every frame even when no command was picked, so finished commands are dropped
            // promptly.
            commandQueue.clearCompletedCommand();
            // Yielding null resumes on the next frame, so at most one command is started per
            // frame.
            yield return null;
        }
    }

    /* reboot game to title, request server restoring status */
    public static void reboot() {
        // Loads the Title scene, leaving the rest to that scene's own startup.
        SceneManager.LoadScene("Title");
    }

    /* need reconnecting?? hacking retrying maybe not a good idea */
    public static void hardRestart() {
        // Loads the Connecting scene; softRestart uses this as its fallback.
        SceneManager.LoadScene("Connecting");
    }

    /* notice scene object to reload */
    public static void softRestart() {
        // Asks the SLGgameManager in the scene to reload itself in place; when that object or its
        // component is missing, falls back to hardRestart.
        GameObject gameManager = GameObject.Find("SLGgameManager");
        if(gameManager != null) {
            SLGgameManager manager = gameManager.GetComponent<SLGgameManager>();
            if(manager != null) {
                manager.softRestart();
                return;
            }
        }
        hardRestart();
    }

    /// <summary>
    /// Debug overlay showing the server URL, the current now, the last transmit time with the last
    /// command's API, and its raw result; drawn only while GlobalSettings.debug is true.
    /// </summary>
    void OnGUI() {
        if(GlobalSettings.debug) {
            string cmdAPI = string.Empty;
            string cmdResult = string.Empty;
            if(lastCmd != null) {
                cmdAPI = lastCmd.targetAPI;
                // A command whose result is still null shows an empty result line.
                cmdResult = lastCmd.result != null ? lastCmd.result.raw : string.Empty;
            }
            GUI.Box(new Rect(Screen.width - dbcStatusW, 90, dbcStatusW, dbcStatusH), string.Empty);
            GUI.Label(new Rect(Screen.width - dbcStatusW + 10, 90, 240, 145), DBCommandBase.serverURL);
            GUI.Label(new Rect(Screen.width - dbcStatusW + 10, 105, 240, 145), "Time:        " + now);
            GUI.Label(new Rect(Screen.width - dbcStatusW + 10, 120, 240, 145), "Last Cmd:  " + DBCommandBase.lastTransmitTime + "\n" + cmdAPI);
            GUI.Label(new Rect(Screen.width - dbcStatusW + 10, 150, 240, 100), "Result:\n" + cmdResult);
        }
    }

    /// <summary>
    /// Loads the member record from member.dat into the fields above, using a per-key default for
    /// anything missing; a missing or unreadable file instead writes the current field values out
    /// as a new file.
    /// </summary>
    void getMemberData() {
        string rawData = readFromFile(memberDataFilename);
        // readFromFile returns an empty string for a missing or unreadable file, so a first launch
        // lands here and saves the initial field values.
        if(string.IsNullOrEmpty(rawData)) {
            updateMemberData();
        } else {
            // Text that is not valid JSON makes JsonMapper throw here, before any field is
            // changed.
            JsonData data = JsonMapper.ToObject(rawData);
            id = JsonToValue.Long(data, "id", -1);
            loginHash = JsonToValue.Long(data, "loginHash", -1);
            socialSessionID = JsonToValue.String(data, "socialSessionID", string.Empty);

            // add 20150313, a better and prettier way to store members' self-defined settings
            if(((IDictionary)data).Contains("settings")) {
                // When the settings key is absent, the existing gameSettings object is kept as is.
                gameSettings = new SettingsInfoObject(data["settings"]);
            }

            summonStoneTutorialShow = JsonToValue.Bool(data, "summonStoneTutorialShow", false);
            mailboxTutorialShow = JsonToValue.Bool(data, "mailboxTutorialShow", false);
            houseTutorialShow = JsonToValue.Bool(data, "houseTutorialShow", false);
            totemTutorialShow = JsonToValue.Bool(data, "totemTutorialShow", false);
            evoWorkShopTutorialShow = JsonToValue.Bool(data, "evoWorkShopTutorialShow", false);
            zooTutorialShow = JsonToValue.Bool(data, "zooTutorialShow", false);
            watchtowerTutorialShow = JsonToValue.Bool(data, "watchtowerTutorialShow", false);
            prvGuildName = JsonToValue.String(data, "prvGuild", string.Empty);
            exploreUnlockZone = JsonToValue.Bool(data, "exploreUnlockZone", false);
            evoItemUnlock = JsonToValue.Bool(data, "evoItemUnlock", false);
            adTutorialShow = JsonToValue.Bool(data, "adTutorialShow", true);
            adPlayCount = JsonToValue.Int(data, "adPlayCount", 0);
            adPlayTimestamp = JsonToValue.Long(data, "adPlayTimestamp", 0);
            adNextResetTime = JsonToValue.Long(data, "adNextResetTime", 0);
            nextAnnouncementTime = JsonToValue.Long(data, "nextAnnouncementTime", 0);
            // An announcement time that has already passed is cleared on load, so 0 again means
            // nothing is scheduled.
            if(now > nextAnnouncementTime && nextAnnouncementTime != 0) {
                nextAnnouncementTime = 0;
            }
            updateFBFriend = JsonToValue.Bool(data, "updateFBFriend", true);
            // Default here is "#001", not the field's initial "#CH000".
            preferredChannelName = JsonToValue.String(data, "preferredChannelName", "#001");
            silentChat = JsonToValue.Bool(data, "silentChat", false);
            hideJoinLeaveMessage = JsonToValue.Bool(data, "hideJoinLeaveMessage", false);
            hideNewDinoMessage = JsonToValue.Bool(data, "hideNewDinoMessage", false);
            hideHocEnhanceMessage = JsonToValue.Bool(data, "hideHocEnhanceMessage", false);
            // Both hint dictionaries are cleared and refilled, so hints not in the file are
            // dropped; a key that is not a plain integer makes int.Parse throw.
            JsonData houseUnlockHintJsonData = data.Keys.Contains("houseNewSpaceUnlockHint") ? data["houseNewSpaceUnlockHint"] : null;
            houseNewSpaceUnlockHint.Clear();
            if(houseUnlockHintJsonData != null) {
                foreach(string key in houseUnlockHintJsonData.Keys) {
                    houseNewSpaceUnlockHint.Add(int.Parse(key), JsonToValue.Bool(houseUnlockHintJsonData, key, false));
                }
            }
            JsonData levelPackageShowHintJsonData = data.Keys.Contains("levelPackageShowHints") ? data["levelPackageShowHints"] : null;
            levelPackageShowHints.Clear();
            if(levelPackageShowHintJsonData != null) {
                foreach(string key in levelPackageShowHintJsonData.Keys) {
                    levelPackageShowHints.Add(int.Parse(key), JsonToValue.Bool(levelPackageShowHintJsonData, key, false));
                }
            }
            rankLevelLatestTier = JsonToValue.Int(data, "rankLevelLatestTier", -1);
            rankLevelNextUpdateTime = JsonToValue.Long(data, "rankLevelNextUpdateTime", 0);
            hocExpiredNotified = JsonToValue.Bool(data, "hocExpiredNotified", false);
            /* Placed dino on HOC */
            if(data.Keys.Contains("hocPlaceDino")) { hocPlaceDino = new DinoDynamicInfoObject(data["hocPlaceDino"]); }
            else { hocPlaceDino = null; }
            currentDepositId = JsonToValue.Int(data, "currentDepositId", -1);
            hostServerShowID = JsonToValue.Int(data, "hostServerShowID", -1);

            // The -1 default marks a file saved before this key was written.
            newbieMissionOpenedDay = JsonToValue.Int(data, "newbieMissionOpenedDay", -1);
        }
    }

    /// <summary>
    /// Missing ids count as false, so only ids stored as true show the hint.
    /// </summary>
    public bool isShowHouseUnlockHint(int id) {
        if(houseNewSpaceUnlockHint.ContainsKey(id)) return houseNewSpaceUnlockHint[id];
        return false;
    }

    /// <summary>
    /// Serializes every persisted field into one JSON object and overwrites member.dat; each key
    /// name must match the one getMemberData reads or the value is lost on the next load.
    /// </summary>
    public void updateMemberData() {
        JsonData data = new JsonData();
        data["id"] = id;
        data["loginHash"] = loginHash;
        data["socialSessionID"] = socialSessionID;
        data["settings"] = gameSettings.ToJson();
        data["summonStoneTutorialShow"] = summonStoneTutorialShow;
        data["mailboxTutorialShow"] = mailboxTutorialShow;
        data["houseTutorialShow"] = houseTutorialShow;
        data["totemTutorialShow"] = totemTutorialShow;
        data["evoWorkShopTutorialShow"] = evoWorkShopTutorialShow;
        data["zooTutorialShow"] = zooTutorialShow;
        data["watchtowerTutorialShow"] = watchtowerTutorialShow;
        // Stored under "prvGuild", the same key getMemberData reads into prvGuildName.
        data["prvGuild"] = prvGuildName;
        data["adTutorialShow"] = adTutorialShow;
        data["adPlayCount"] = adPlayCount;
        data["adPlayTimestamp"] = adPlayTimestamp;
        data["adNextResetTime"] = adNextResetTime;
        data["nextAnnouncementTime"] = nextAnnouncementTime;
        data["updateFBFriend"] = updateFBFriend;
        data["preferredChannelName"] = preferredChannelName;
        data["silentChat"] = silentChat;
        data["hideJoinLeaveMessage"] = hideJoinLeaveMessage;
        data["hideNewDinoMessage"] = hideNewDinoMessage;
        data["hideHocEnhanceMessage"] = hideHocEnhanceMessage;

        JsonData tempLPshowData = new JsonData();
        // Forcing the object type keeps the entry an object even when the dictionary is empty,
        // matching the Keys loop getMemberData runs on load.
        tempLPshowData.SetJsonType(JsonType.Object);
        if(levelPackageShowHints.Keys != null) {
            foreach(int key in levelPackageShowHints.Keys) {
                tempLPshowData[key.ToString()] = levelPackageShowHints[key];
            }
        }
        JsonData tempHouseHintData = new JsonData();
        tempHouseHintData.SetJsonType(JsonType.Object);
        if(houseNewSpaceUnlockHint.Keys != null) {
            foreach(int key in houseNewSpaceUnlockHint.Keys) {
                tempHouseHintData[key.ToString()] = houseNewSpaceUnlockHint[key];
            }
        }
        data["evoItemUnlock"] = evoItemUnlock;
        data["exploreUnlockZone"] = exploreUnlockZone;
        data["houseNewSpaceUnlockHint"] = tempHouseHintData;
        data["levelPackageShowHints"] = tempLPshowData;
        data["rankLevelLatestTier"] = rankLevelLatestTier;
        data["rankLevelNextUpdateTime"] = rankLevelNextUpdateTime;
        data["hocExpiredNotified"] = hocExpiredNotified;
        // The dino is written only when it is set with a positive id; otherwise the key is kept
        // out of the file so a reload gives null.
        if(hocPlaceDino != null && hocPlaceDino.id > 0) { data["hocPlaceDino"] = hocPlaceDino.ToObject(); }
        else { ((IDictionary)data).Remove("hocPlaceDino"); }

        data["currentDepositId"] = currentDepositId;
        data["hostServerShowID"] = hostServerShowID;

        data["newbieMissionOpenedDay"] = newbieMissionOpenedDay;

        string rawData = JsonMapper.ToJson(data);
        // writeToFile returns without writing when the file cannot be opened, so a failed save
        // leaves the previous file in place.
        writeToFile(memberDataFilename, rawData);
    }

    /// <summary>
    /// Loads the Locale_STR, NPClines and Cutscenes text assets from Resources for the current
    /// locale and hands them to the parsing overload.
    /// </summary>
    public void getLocaleData() {
        // Always selects locales[0], so locale resolves to the first folder name.
        systemLanguage = 0;
        string path = "Locale/" + locale + "/Locale_STR";
        // Resources.Load returns null for a missing asset, so each of the three files must exist
        // or reading .text throws.
        string rawLocaleData = Resources.Load<TextAsset>(path).text;
        path = "Locale/" + locale + "/NPClines";
        string npcLines = Resources.Load<TextAsset>(path).text;
        path = "Locale/" + locale + "/Cutscenes";
        string cutscenes = Resources.Load<TextAsset>(path).text;
        getLocaleData(rawLocaleData, npcLines, cutscenes);
    }

    /// <summary>
    /// Parses the three locale texts; cutscene entries replace the old dictionary content and are
    /// keyed by their own id.
    /// </summary>
    public void getLocaleData(string Locale_STR, string NPClines, string Cutscenes) {
        localeData = JsonMapper.ToObject(Locale_STR);
        npcLines = JsonMapper.ToObject(NPClines);
        this.cutscenes.Clear();
        JsonData cutscenedata = JsonMapper.ToObject(Cutscenes);
        for(int i = 0; i < cutscenedata.Count; i++) {
            Cutscene cutscene = new Cutscene(cutscenedata[i]);
            // Dictionary.Add throws on a second cutscene with the same id.
            this.cutscenes.Add(cutscene.id, cutscene);
        }
    }

    /// <summary>
    /// Returns localized text with each value tag resolved: every tag is cut out, its endpoint
    /// looked up through queryStaticSheet with absolute values, and the values fill {0}, {1} and so
    /// on in the order the tags appear.
    /// </summary>
    public string localeString(params object[] path) {
        string result = getOriginalLocaleString(path);
        // A missing row already logged a warning and yields an empty string, which is returned
        // without any tag processing.
        if(string.IsNullOrEmpty(result)) { return result; }
        List<object> values = new List<object>();
        int valueTagIndex = -1, lastValueTagIndex = 0;
        while(lastValueTagIndex >= 0) {
            // value tag format: <value="api endpoint">
            // mark tag: <value=
            valueTagIndex = result.IndexOf("<value=", lastValueTagIndex);
            // The end of the tag is its first ">" after the tag start.
            lastValueTagIndex = result.IndexOf(">", valueTagIndex + 1);
            // No further tag: the loop ends with the values gathered so far.
            if(valueTagIndex < 0) { break; }
            // Skips the 7 characters of the tag prefix; for "<value=staticMisc/dinoSpaceCost>" the
            // endpoint is "staticMisc/dinoSpaceCost".
            string apiEndpoint = result.Substring(valueTagIndex + 7, lastValueTagIndex - valueTagIndex - 7);
            // dispatch to the data
            values.Add(queryStaticSheet(apiEndpoint, true));
            // remove the tag
            result = result.Remove(valueTagIndex, lastValueTagIndex - valueTagIndex + 1);
            // The next search starts where the removed tag began, since the text after it has
            // shifted left.
            lastValueTagIndex = valueTagIndex;
            if(lastValueTagIndex >= result.Length) { break; }
        }
        // Without tags string.Format is never called, so literal braces in plain text are left
        // alone.
        if(values.Count <= 0) { return result; }
        try {
            // With text "Cost {0}<value=staticMisc/dinoSpaceCost>" and a dinoSpaceCost of 50 in
            // the misc sheet, the tag is removed and the result is "Cost 50".
            result = string.Format(result, values.ToArray());
        } catch {
            // On a format error the warning names the locale path joined by "/", and the
            // tag-stripped but unformatted text is returned.
            string pathString = path[0] as string;
            for(int i = 1; i < path.Length; i++) {
                pathString += "/" + path[i];
            }
            Debug.LogWarning("localeString: " + pathString + " value tag format error");
        }
        return result;
    }

    /// <summary>
    /// Like localeString, but also resolves base and diff tags written as "&lt;base=PATH;
    /// diff=PATH&gt;", combining them with multiplier into one value, so a level-dependent number
    /// can be shown from a base and a per-step difference.
    /// </summary>
    public string localeStringWithValue(object multiplier, params object[] path) {
        string valueString = getOriginalLocaleString(path);
        if(string.IsNullOrEmpty(valueString)) { return valueString; }
        List<object> values = new List<object>();
        int valueTagIndex = -1, baseTagIndex, diffTagIndex, tagIndex;
        int lastValueTagIndex = 0;
        while(lastValueTagIndex >= 0) {
            // value tag format: <value="api endpoint">
            //                   <base="api endpoint" diff="api endpoint">
            valueTagIndex = valueString.IndexOf("<value=", lastValueTagIndex);
            // int.MaxValue marks "not found" so Mathf.Min below picks whichever tag type occurs
            // first.
            if(valueTagIndex < 0) { valueTagIndex = int.MaxValue; }
            baseTagIndex = valueString.IndexOf("<base=", lastValueTagIndex);
            if(baseTagIndex < 0) { baseTagIndex = int.MaxValue; }
            // Both tag types exhausted: stop scanning.
            if(valueTagIndex >= int.MaxValue && baseTagIndex >= int.MaxValue) { break; }
            tagIndex = Mathf.Min(valueTagIndex, baseTagIndex);
            string rawapi;
            if(tagIndex == valueTagIndex) {
                // mark tag: <value=
                lastValueTagIndex = valueString.IndexOf(">", tagIndex + 1);
                // 7 is the length of the value prefix, as in localeString; these values are taken
                // as absolute.
                rawapi = valueString.Substring(tagIndex + 7, lastValueTagIndex - tagIndex - 7);
                values.Add(queryStaticSheet(rawapi, true));
                valueString = valueString.Remove(tagIndex, lastValueTagIndex - tagIndex + 1);
                lastValueTagIndex = tagIndex;
            } else {
                // mark tag: <base=
                lastValueTagIndex = valueString.IndexOf(";", tagIndex + 1);
                // 6 is the length of the base prefix; the base path runs up to the semicolon.
                rawapi = valueString.Substring(tagIndex + 6, lastValueTagIndex - tagIndex - 6);
                // Base and diff are queried without taking absolute values so a negative diff can
                // lower the result before the final absolute value is taken.
                object baseValue = queryStaticSheet(rawapi, false);
                // The diff part is searched after the semicolon and must begin with a space, as in
                // "; diff=".
                diffTagIndex = valueString.IndexOf(" diff=", lastValueTagIndex + 1);
                lastValueTagIndex = valueString.IndexOf(">", diffTagIndex + 1);
                // 6 is the length of " diff=", so the diff path runs from there to the closing
                // ">".
                rawapi = valueString.Substring(diffTagIndex + 6, lastValueTagIndex - diffTagIndex - 6);
                object diffValue = queryStaticSheet(rawapi, false);
                // Removes the whole tag from its start to the closing bracket in one step.
                valueString = valueString.Remove(baseTagIndex, lastValueTagIndex - baseTagIndex + 1);
                lastValueTagIndex = baseTagIndex;

                // If either value is text or multiplier is neither float nor int, no arithmetic is
                // done and both raw values are added, so the text needs two placeholders for this
                // tag.
                if(baseValue is string || diffValue is string || !(multiplier is float || multiplier is int)) {
                    values.Add(baseValue);
                    values.Add(diffValue);
                } else if(baseValue is float || diffValue is float || multiplier is float) {
                    // Float case: base 1.5, diff 0.25, multiplier 4 gives |1.5 + 4 × 0.25| = 2.5.
                    values.Add(Mathf.Abs(Convert.ToSingle(baseValue) + Convert.ToSingle(multiplier) * Convert.ToSingle(diffValue)));
                } else {
                    // Integer case: base 10, diff 5, multiplier 3 gives |10 + 3 × 5| = 25; with
                    // diff -5 it gives |10 - 15| = 5.
                    values.Add(Mathf.Abs(Convert.ToInt32(baseValue) + Convert.ToInt32(multiplier) * Convert.ToInt32(diffValue)));
                }
            }
            if(lastValueTagIndex >= valueString.Length) { break; }
        }
        if(values.Count <= 0) { return valueString; }
        try {
            // A format failure is logged under the joined path and the tag-stripped text is
            // returned unformatted.
            valueString = string.Format(valueString, values.ToArray());
        } catch {
            string pathString = path[0] as string;
            for(int i = 1; i < path.Length; i++) {
                pathString += "/" + path[i];
            }
            Debug.LogWarning("getLocaleStringWithValue: " + pathString + " format error");
        }
        return valueString;
    }

    /// <summary>
    /// Looks up raw locale text: path[0] names the sheet, and the row key is every path element,
    /// the sheet name included, joined by underscores.
    /// </summary>
    string getOriginalLocaleString(params object[] path) {
        string sheetName = string.Empty;
        string rowName = string.Empty;
        // Empty or null paths log a warning and return an empty string instead of throwing.
        if(path == null || path.Length == 0) {
            Debug.LogWarning("localeSTR: path is empty!");
            return string.Empty;
        }
        JsonData data = localeData;

        // Elements may be any object; ints are turned into text, so ("dinos", 12, "name") is a
        // valid path.
        sheetName = path[0].ToString();
        if(((IDictionary)data).Contains(sheetName)) {
            data = data[sheetName];
        } else {
            Debug.LogWarning("localeString: sheetName: '" + sheetName + "' not found (dictionary)");
            return string.Empty;
        }

        // ("dialogs", "pvp", "disallowed") builds "dialogs_pvp_disallowed_" and then drops the
        // trailing underscore below.
        foreach(object obj in path) { rowName += obj.ToString() + '_'; }
        rowName = rowName.Substring(0, rowName.Length - 1); //remove the last underscore
        if(((IDictionary)data).Contains(rowName)) {
            data = data[rowName];
        } else {
            Debug.LogWarningFormat("localeString: {0}:{1} not found (dictionary)", sheetName, rowName);
            return string.Empty;
        }
        // For a string entry this gives the text itself; other JSON types give LitJson's string
        // form.
        return data.ToString();
    }

    /// <summary>
    /// Number of entries in the boynames or girlnames collection of the locale sheet; the key must
    /// exist or the indexer throws.
    /// </summary>
    public int getFirstNameCount(People.Gender gender) {
        return localeData[gender == People.Gender.male ? "boynames" : "girlnames"].Count;
    }

    public int getLastNameCount() {
        return localeData["lastnames"].Count;
    }

    /// <summary>
    /// Returns one line group of an NPC: variant wraps around the number of groups and picks key
    /// "1" to "n"; unknown names or empty entries log a warning and return an empty array.
    /// </summary>
    public string[] getGossipingGroup(string aiName, int variant) {
        if(!((IDictionary)npcLines).Contains(aiName)) {
            Debug.LogWarning("getGossipingGroup: '" + aiName + "' not found");
            return new string[0];
        }
        if(npcLines[aiName].Count == 0) {
            Debug.LogWarning("getGossipingGroup: '" + aiName + "' has 0 element");
            return new string[0];
        }
        // With 5 groups, variant 7 gives 7 % 5 + 1 = 3 and reads key "3"; a negative variant keeps
        // its sign under %, so -1 gives key "0".
        int count = (variant % npcLines[aiName].Count) + 1;
        // Passes null as the default, so a missing key yields whatever JsonToValue.StringArray
        // returns for that default.
        return JsonToValue.StringArray(npcLines[aiName], count.ToString(), null);
    }

    /// <summary>
    /// Picks a random loading hint different from the previous one and fills in the weekly and
    /// daily reset times as local-time text.
    /// </summary>
    public string getLoadingHint() {
        int rndHint = UnityEngine.Random.Range(0, localeData["loadingHint"].Count);
        // Redraws until the index differs from the hint shown last time.
        while(hintNum == rndHint) {
            rndHint = UnityEngine.Random.Range(0, localeData["loadingHint"].Count);
        }
        hintNum = rndHint;
        // Reads row "loadingHint_N" of the loadingHint sheet, with value tags already resolved.
        string hint = localeString("loadingHint", hintNum);
        // The daily placeholder uses dailyResetTime as converted from epoch milliseconds; the
        // second argument to getLocalTimeZone differs between the two placeholders.
        hint = hint.Replace("<weekly_reset>", UILabel.getLocalTimeZone(nextWeeklyResetTime, true));
        hint = hint.Replace("<daily_reset>", UILabel.getLocalTimeZone(Jan1st1970.AddMilliseconds(dailyResetTime), false));
        return hint;
    }

    /* House data switched from Google docs to SqLite @20150628 */
    // Note if static sheet change, below parsers need to be modify accordingly!!

    public void parseHouseData(string rawData) {
        // Rebuilds houseSettings grouped by house type, then level; each row is one level of one
        // type.
        houseSettings.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; i++) {
            HouseStaticInfoObject settings = new HouseStaticInfoObject(data[i]);
            if(!houseSettings.ContainsKey(settings.type)) {
                houseSettings.Add(settings.type, new Dictionary<int, HouseStaticInfoObject>());
            }
            // A second row with the same type and level makes Dictionary.Add throw, leaving the
            // table partly filled.
            houseSettings[settings.type].Add(settings.level, settings);
        }
    }

    /// <summary>
    /// Rebuilds the living area slots grouped by house type then slot id; a repeated pair throws.
    /// </summary>
    public void parseLivingAreaData(string rawData) {
        livingAreaRequirements.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; i++) {
            LivingAreaRequirement requirement = new LivingAreaRequirement(data[i]);
            if(!livingAreaRequirements.ContainsKey(requirement.type)) {
                livingAreaRequirements.Add(requirement.type, new Dictionary<int, LivingAreaRequirement>());
            }
            livingAreaRequirements[requirement.type].Add(requirement.slotID, requirement);
        }
    }

    /// <summary>
    /// Same layout as the living area table, for defense slots.
    /// </summary>
    public void parseDefenseAreaData(string rawData) {
        defenseAreaRequirements.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; i++) {
            DefenseAreaRequirement requirement = new DefenseAreaRequirement(data[i]);
            if(!defenseAreaRequirements.ContainsKey(requirement.type)) {
                defenseAreaRequirements.Add(requirement.type, new Dictionary<int, DefenseAreaRequirement>());
            }
            defenseAreaRequirements[requirement.type].Add(requirement.slotID, requirement);
        }
    }

    /// <summary>
    /// Keyed by maxPositionID; two rows with the same id throw.
    /// </summary>
    public void parseSpaceRequirementData(string rawData) {
        spaceRequirement.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; i++) {
            SpaceRequirement requirement = new SpaceRequirement(data[i]);
            spaceRequirement.Add(requirement.maxPositionID, requirement);
        }
    }

    /// <summary>
    /// One build limit per tribal level; repeated levels throw.
    /// </summary>
    public void parseBuildLimitData(string rawData) {
        buildLimit.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; i++) {
            TribalBuildLimit tbl = new TribalBuildLimit(data[i]);
            buildLimit.Add(tbl.level, tbl);
        }
    }

    /// <summary>
    /// Fills expLimit so that expLimit[level] is the exp required for that level.
    /// </summary>
    public void parseExpLimitData(string rawData) {
        expLimit.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        // Pre-sizes the list to rows plus two slots of -1, so levels without a row stay -1; with
        // rows for levels 1 to 30, slots 0 and 31 stay -1.
        for(int i = 0; i < data.Count + 2; i++) { expLimit.Add(-1); } //init -> expTable
        for(int i = 0; i < data.Count; i++) {
            TribalExpLimit el = new TribalExpLimit(data[i]);
            // A level at or beyond rows plus two is outside the list and throws
            // ArgumentOutOfRangeException.
            expLimit[el.lv] = el.requireExp;
        }
        // With 30 rows this is 32.
        maxTribalLevel = expLimit.Count;
    }

    /// <summary>
    /// Rebuilds dino settings and marks every dino as not yet in the book, then links each dino to
    /// the dino that evolves into it.
    /// </summary>
    public void parseDinoData(string rawData) {
        dinoSettings.Clear();
        dinoBookList.Clear();
        Dictionary<int, int> evoToDino = new Dictionary<int, int>();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; i++) {
            DinoStaticInfoObject dino = new DinoStaticInfoObject(data[i]);
            dinoSettings.Add(dino.id, dino);
            dinoBookList.Add(dino.id, false);
            // evoToDino maps an evolution target to the first dino pointing at it; ids of 0 or
            // below mean no evolution, and later dinos with the same target are ignored.
            if(dino.evoID <= 0 || evoToDino.ContainsKey(dino.evoID)) { continue; }
            evoToDino.Add(dino.evoID, dino.id);
        }
        foreach(DinoStaticInfoObject dino in dinoSettings.Values) {
            if(!evoToDino.ContainsKey(dino.id)) { continue; }
            // Second pass after every row is loaded: if dino 5 has evoID 12, dino 12 gets
            // setEvoFromID(5).
            dino.setEvoFromID(evoToDino[dino.id]);
        }
    }

    /// <summary>
    /// Event id to exp reward; a repeated id throws.
    /// </summary>
    public void parseEventExpData(string rawData) {
        eventExp.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; i++) {
            EventExpInfoObject info = new EventExpInfoObject(data[i]);
            eventExp.Add(info.id, info.exp);
        }
    }

    public void parseBlessingData(string rawData) {
        blessingSettings.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; i++) {
            BlessingStaticInfoObject blessing = new BlessingStaticInfoObject(data[i]);
            blessingSettings.Add(blessing.id, blessing);
        }
    }

    public void parseItemData(string rawData) {
        itemSettings.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; i++) {
            ItemStaticInfoObject item = new ItemStaticInfoObject(data[i]);
            itemSettings.Add(item.id, item);
        }
    }

    /// <summary>
    /// Fixed RGBA colour for stamina text, given as 0..255 components scaled to 0..1.
    /// </summary>
    public Color getStaminaColor() {
        return new Color(255 / 255f, 184 / 255f, 33 / 255f, 255 / 255f);
    }

    /// <summary>
    /// Falls back to a fully transparent colour for types without a currency colour.
    /// </summary>
    public Color getCurrencyColor(ItemType type) {
        return getCurrencyColor(type, new Color(0f, 0f, 0f, 0f));
    }

    /// <summary>
    /// Resource types share colours by group: the four food types use one colour and wood and stone
    /// another.
    /// </summary>
    public Color getCurrencyColor(ItemType type, Color defaultColor) {
        switch(type) {
            case ItemType.coin: return new Color(1f, 0.77f, 0f);
            case ItemType.soulGem: return new Color(0.7f, 0.39f, 1f);
            case ItemType.summonPoint: return new Color(0.73f, 0f, 0.08f);
            case ItemType.friendlyPoint: return new Color(0.14f, 0.94f, 0.15f);
            case ItemType.exp: return new Color(0.55f, 1f, 0.71f);
            case ItemType.clover: return new Color(222 / 255f, 1, 189 / 255f);
            case ItemType.rank: return new Color(187 / 255f, 1, 1 / 255f, 1);
            case ItemType.hocPoint: return new Color(184 / 255f, 1, 252 / 255f, 1);
            case ItemType.meat: case ItemType.grass: case ItemType.fish: case ItemType.shell: return new Color(251 / 255f, 151 / 255f, 140 / 255f, 255 / 255f);
            case ItemType.wood: case ItemType.stone: return new Color(250 / 255f, 212 / 255f, 160 / 255f, 255 / 255f);
            case ItemType.honey: return new Color(1, 215 / 255f, 85 / 255f, 255 / 255f);
            default: return defaultColor;
        }
    }

    /// <summary>
    /// Linear cost: at 5 stamina per hour, a 3-hour exploration costs 15.
    /// </summary>
    public int getExploreStaminaCost(int hour) {
        return dinoStaminaCostForDiscoverPerHour * hour;
    }

    /// <summary>
    /// Inserts the cost, wrapped in a colour tag, into the localized explore-cost text.
    /// </summary>
    public string getExploreStaminaDes(int costStamina) {
        return string.Format(localeString("dialogs", "selectExploreMode", "costStamina"), "<color=#F0AB07FF>" + costStamina + "</color>");
    }

    /// <summary>
    /// Resolves an item icon by numeric range: currencies and resources use fixed texture paths,
    /// and other ranges use the sprite sheets or dino icon textures as the branches below show.
    /// </summary>
    public Sprite getItemIcon(int type) {
        // Types below 11 and 16 to 99 are currencies and resources; a type in this range without a
        // case, such as summonGem or dailyIncome, returns null.
        if(type < 11 || (type > 15 && type < 100)) {
            string path = string.Empty;
            switch((ItemType)type) {
                case ItemType.coin: path = "UI/SLG/Textures/Gold_Small"; break;
                case ItemType.soulGem: path = "UI/SLG/Textures/SoulStone_Small"; break;
                case ItemType.summonPoint: path = "UI/SLG/Textures/CallPoint_Small"; break;
                case ItemType.friendlyPoint: path = "UI/SLG/Textures/FriendPoint_Small"; break;
                case ItemType.exp: path = "UI/SLG/Textures/Exp_Small"; break;
                case ItemType.clover: path = "UI/SLG/Textures/LuckyGrass"; break;
                case ItemType.hocPoint: path = "UI/SLG/Textures/hocPoint"; break;
                case ItemType.rank: path = "UI/SLG/Textures/Rank_Point_Small"; break;
                case ItemType.nationWarScore: path = "UI/SLG/Textures/CWar_Score_small"; break;
                case ItemType.wood: path = "UI/SLG/Textures/icon_resource_wood"; break;
                case ItemType.stone: path = "UI/SLG/Textures/icon_resource_mine"; break;
                case ItemType.meat: path = "UI/SLG/Textures/icon_resource_meat"; break;
                case ItemType.grass: path = "UI/SLG/Textures/icon_resource_grass"; break;
                case ItemType.fish: path = "UI/SLG/Textures/icon_resource_fish"; break;
                case ItemType.shell: path = "UI/SLG/Textures/icon_resource_shellfish"; break;
                case ItemType.honey: path = "UI/SLG/Textures/icon_resource_honey_1"; break;
            }
            if(string.IsNullOrEmpty(path)) { return null; }
            return Resources.Load<Sprite>(path);
        }
        if(type < 100) {
            // Left for 11 to 15: the relic seals, looked up by enum name in the level-up sheet.
            return itemSprites.get(((ItemType)type).ToString());
        } else if(type < 501) {
            //runes
            return runesSprites.get(type.ToString());
        } else if(type < 1000) {
            // 501 to 999 are the herb and growing items, looked up by enum name.
            return itemSprites.get(((ItemType)type).ToString());
        } else if(type < 2000) {
            // Dino pieces use type minus 1000 as the dino id and show that dino's default skin;
            // type 1012 needs dinoSettings[12] or the indexer throws.
            return Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + dinoSettings[type - 1000].defaultSkinId.ToString("00000"));
        } else if(type < 3000) {
            return Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + dinoSettings[type - 2000].defaultSkinId.ToString("00000"));
        } else if(type < 3510) {
            // 3000 to 3509 are battle items whose sprite name is the number itself.
            return battleItemsSprites.get(type.ToString());
        } else if(type < 4111) {
            // Formula books pick a level sprite from the remainder: 3512 gives 3512 % 5 + 1 = 3,
            // so "Formula_LV3".
            int level = type % 5 + 1;
            return battleItemsSprites.get("Formula_LV" + level);
        } else if(type < 5001) {
            // 4111 to 5000 are people equipment sprites named after the enum value.
            return equipmentSprites.get(((ItemType)type).ToString());
        } else if(type <= 5999) {
            return Resources.Load<Sprite>("UI/SLG/Textures/icon_people_create");
        } else {
            // Everything from 6000 up is treated as a dino skin id padded to five digits, as in
            // "DinoPick_No10001".
            return Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + type.ToString("00000"));
        }
    }

    /// <summary>
    /// Icon of the resource each producing profession yields; professions without a case return
    /// null.
    /// </summary>
    public Sprite getProduceIcon(People.Profession profession) {
        Sprite icon = null;
        switch(profession) {
            case People.Profession.hunter:
                icon = getItemIcon((int)ItemType.meat);
                break;
            case People.Profession.farmer:
                icon = getItemIcon((int)ItemType.grass);
                break;
            case People.Profession.fisherman:
                icon = getItemIcon((int)ItemType.fish);
                break;
            case People.Profession.clamFarmer:
                icon = getItemIcon((int)ItemType.shell);
                break;
            case People.Profession.miner:
                icon = getItemIcon((int)ItemType.stone);
                break;
            case People.Profession.lumberjack:
                icon = getItemIcon((int)ItemType.wood);
                break;
            case People.Profession.beekeeper:
                icon = getItemIcon((int)ItemType.honey);
                break;
        }
        return icon;
    }

    /// <summary>
    /// Current stock of the resource a profession produces; tribeInfo must be loaded, and unlisted
    /// professions report 0.
    /// </summary>
    public int getResourceByProfession(People.Profession profession) {
        switch(profession) {
            case People.Profession.hunter:
                return tribeInfo.meat;
            case People.Profession.farmer:
                return tribeInfo.grass;
            case People.Profession.fisherman:
                return tribeInfo.fish;
            case People.Profession.clamFarmer:
                return tribeInfo.shell;
            case People.Profession.miner:
                return tribeInfo.stone;
            case People.Profession.lumberjack:
                return tribeInfo.wood;
            case People.Profession.beekeeper:
                return tribeInfo.honey;
            default: return 0;
        }
    }

    /// <summary>
    /// How much of a harvest still fits in storage: with capacity 1000, stock 900 and harvest 250
    /// it returns 100.
    /// </summary>
    public int getAvailableResourceByProfession(People.Profession profession, int harvestAmount) {
        int canSaveMaxAmount = getResourceMaximun(professionResourceChart[profession]);
        int current = getResourceByProfession(profession);

        // Full or over-full storage takes nothing.
        if(current >= canSaveMaxAmount) { return 0; }
        if((harvestAmount + current) > canSaveMaxAmount) {
            return canSaveMaxAmount - current;
        }
        return harvestAmount;
    }

    /// <summary>
    /// True when an item would not fit completely into storage; in the example above, 250 &gt; 100
    /// gives true. Non-resource items always give false.
    /// </summary>
    public bool isItemAmountReachMax(ItemInfoObject item) {
        switch((ItemType)item.type) {
            case ItemType.meat:
                return (item.amount > getAvailableResourceByProfession(People.Profession.hunter, item.amount));
            case ItemType.grass:
                return (item.amount > getAvailableResourceByProfession(People.Profession.farmer, item.amount));
            case ItemType.fish:
                return (item.amount > getAvailableResourceByProfession(People.Profession.fisherman, item.amount));
            case ItemType.shell:
                return (item.amount > getAvailableResourceByProfession(People.Profession.clamFarmer, item.amount));
            case ItemType.wood:
                return (item.amount > getAvailableResourceByProfession(People.Profession.lumberjack, item.amount));
            case ItemType.stone:
                return (item.amount > getAvailableResourceByProfession(People.Profession.miner, item.amount));
            case ItemType.honey:
                return (item.amount > getAvailableResourceByProfession(People.Profession.beekeeper, item.amount));
            default:
                return false;
        }
    }

    /// <summary>
    /// Builds an item's display name wrapped in a colour tag, choosing the locale row by numeric
    /// range; types matching no range below must exist in itemSettings.
    /// </summary>
    public string getItemName(int type) {
        // Currencies and resources have fixed rows; other values in this range fall through to the
        // range checks below.
        if(type < 11 || (type > 15 && type < 100)) {
            switch(type) {
                case (int)ItemType.coin: return "<color=#8effb6ff>" + localeString("dialogs", "coin") + "</color>";
                case (int)ItemType.soulGem: return "<color=#8effb6ff>" + localeString("dialogs", "soulGem") + "</color>";
                case (int)ItemType.summonPoint: return "<color=#8effb6ff>" + localeString("dialogs", "summonPoint") + "</color>";
                case (int)ItemType.friendlyPoint: return "<color=#8effb6ff>" + localeString("dialogs", "friendlyPoint") + "</color>";
                case (int)ItemType.exp: return "<color=#8effb6ff>" + localeString("dialogs", "exp") + "</color>";
                case (int)ItemType.clover: return "<color=#8effb6ff>" + localeString("dialogs", "clover") + "</color>";
                case (int)ItemType.rank: return "<color=#8effb6ff>" + localeString("dialogs", "rankingPoint") + "</color>";
                case (int)ItemType.hocPoint: return "<color=#8effb6ff>" + localeString("dialogs", "hocPoint") + "</color>";

                case (int)ItemType.meat: return "<color=#8effb6ff>" + localeString("dialogs", "meat") + "</color>";
                case (int)ItemType.grass: return "<color=#8effb6ff>" + localeString("dialogs", "grass") + "</color>";
                case (int)ItemType.fish: return "<color=#8effb6ff>" + localeString("dialogs", "fish") + "</color>";
                case (int)ItemType.shell: return "<color=#8effb6ff>" + localeString("dialogs", "shell") + "</color>";
                case (int)ItemType.wood: return "<color=#8effb6ff>" + localeString("dialogs", "wood") + "</color>";
                case (int)ItemType.stone: return "<color=#8effb6ff>" + localeString("dialogs", "stone") + "</color>";
                case (int)ItemType.honey: return "<color=#8effb6ff>" + localeString("dialogs", "honey") + "</color>";
            }
        }
        // Dino and dino skin pieces show the dino's own name, taken from row "dinos_<id>_name".
        if(1000 <= type && type < 2000) {
            //dino pieces
            return "<color=#8effb6ff>" + localeString("dinos", type - 1000, "name") + "</color>";
        } else if(2000 <= type && type < 3000) {
            //dino skin pieces
            return "<color=#8effb6ff>" + localeString("dinos", type - 2000, "name") + "</color>";
        } else if(10000 < type) {
            // Types above 10000 are dino skins named by their full id.
            return "<color=#8effb6ff>" + localeString("dinoSkins", type, "name") + "</color>";
        } else if(5001 <= type && type <= 5999) {
            return "<color=#8effb6ff>" + localeString("items", "peopleCreate", "name") + "</color>";
        } else if(4111 <= type && type <= 4353) {
            // Equipment names combine a level colour tag, the class title, the level title and the
            // part name, and close the colour tag once at the end.
            PeopleEquipmentSetting setting = peopleEquipmentSettings[(ItemType)type];
            string name = string.Empty;
            name += getEquipmentLvColor(setting.level);
            name += localeString("equipments", setting.classID.ToString(), "title");
            name += localeString("equipments", "lv" + setting.level, "title");
            name += localeString("equipments", "part", setting.part.ToString()) + "</color>";
            return name;
        } else {
            // Any remaining type must be a key in itemSettings or this throws
            // KeyNotFoundException.
            ItemStaticInfoObject item = itemSettings[type];
            string key;
            // Battle items 3010 to 3580 use their type name plus level, other types above 500 use
            // their own enum name, and low item types are shifted by 10 onto the relic names.
            if(type >= 3010 && type <= 3580) {
                key = ((ItemType)item.type).ToString() + item.level;
            } else if(type > 500) {
                key = ((ItemType)type).ToString();
            } else if(item.type < 10) {
                // An item type of 1 maps to enum value 11, the first relic name.
                key = ((ItemType)(item.type + 10)).ToString();
            } else {
                key = ((ItemType)item.type).ToString();
            }

            string itemName = localeString("items", key, "name");
            // Runes, whose item type is 100 to 500, get their level appended, so a type-140 item
            // at level 3 ends with "LV3".
            if(item.type >= 100 && item.type < 501) {
                itemName = itemName + "LV" + item.level;
            }
            return "<color=#8effb6ff>" + itemName + "</color>";
        }
    }

    /// <summary>
    /// Returns the name from getItemName followed by a "&lt;p&gt;" separator and a description
    /// chosen by the same numeric ranges; some kinds have no description.
    /// </summary>
    public string getItemDesc(int type) {
        string itemName = getItemName(type);
        if(type < 11 || (type > 15 && type < 100)) { return itemName; } //resources or seals that no need to explain
        if(1000 <= type && type < 2000) {
            //dino pieces
            string des = localeString("dialogs", "dinoPieceDesc");
            // Dino piece text gets dinoPiecesToDinoRate filled in as its single placeholder.
            return itemName + "<p>" + string.Format(des, dinoPiecesToDinoRate);
        } else if(2000 <= type && type < 3000) {
            //dino skin pieces
            return itemName;
        } else if(10000 < type) {
            return itemName;
        } else if(5001 <= type && type <= 5999) {
            return itemName + "<p>" + localeString("items", "peopleCreate", "desc");
        } else if(4111 <= type && type <= 4353) {
            // Equipment descriptions add one line per stat greater than zero, each from its own
            // localized template.
            PeopleEquipmentSetting peopleEquipment = peopleEquipmentSettings[(ItemType)type];
            string result = itemName + "<p>" + localeString("equipments", peopleEquipment.classID.ToString(), "des") + "<p>";
            if(peopleEquipment.hp > 0) { result += string.Format(localeString("equipments", "hp"), peopleEquipment.hp) + " "; }
            if(peopleEquipment.dps > 0) { result += string.Format(localeString("equipments", "dps"), peopleEquipment.dps) + " "; }
            if(peopleEquipment.prod > 0) { result += string.Format(localeString("equipments", "prod"), peopleEquipment.prod) + " "; }
            if(peopleEquipment.luck > 0) { result += string.Format(localeString("equipments", "luck"), peopleEquipment.luck) + " "; }
            return result;
        }
        //runes and items
        ItemStaticInfoObject item = itemSettings[type];
        // Same key rules as in getItemName.
        string key;
        if(type >= 3010 && type <= 3580) {
            key = ((ItemType)item.type).ToString() + item.level;
        } else if(type > 500) {
            key = ((ItemType)type).ToString();
        } else if(item.type < 10) {
            key = ((ItemType)(item.type + 10)).ToString();
        } else {
            key = ((ItemType)item.type).ToString();
        }
        if(3010 <= type && type < 3510) {
            // Battle items keep an ability id in their parameter; the description template takes
            // that ability's first three parameters, so the ability must have at least three.
            int abilityID = Mathf.FloorToInt(item.parameter);
            float[] parameters = abilitySettings[abilityID].parameters;
            return itemName + "<p>" + string.Format(localeString("items", key, "desc"), parameters[0], parameters[1], parameters[2]);
        } else if(140 <= type && type < 501) {
            // Runes from 140 up scale their numbers with their level through the base and diff
            // tags.
            return itemName + "<p>" + localeStringWithValue(item.level, "items", key, "desc");
        } else {
            // Everything else formats its description with the item's single parameter.
            return itemName + "<p>" + string.Format(localeString("items", key, "desc"), item.parameter);
        }
    }

    /// <summary>
    /// Maps each five-id block of soldier-calling items to a soldier id: 3057 falls in 3055 to 3059
    /// and gives 5; anything else gives -1.
    /// </summary>
    public int getItemSoldierID(int type) {
        if(3050 <= type && type < 3055) { return 3; }
        if(3055 <= type && type < 3060) { return 5; }
        if(3060 <= type && type < 3065) { return 6; }
        if(3065 <= type && type < 3070) { return 8; }
        if(3070 <= type && type < 3075) { return 17; }
        if(3075 <= type && type < 3080) { return 18; }
        return -1;
    }

    /// <summary>
    /// Opening colour tag for an equipment level; levels 2 to 5 have their own colour and any other
    /// level gets the default tag.
    /// </summary>
    public string getEquipmentLvColor(int level) {
        switch(level) {
            case 2: return "<color=#A6C631FF>";
            case 3: return "<color=#3B96FFFF>";
            case 4: return "<color=#DF6AFFFF>";
            case 5: return "<color=#FFEA01FF>";
            default: return "<color=#A0A0A0FF>";
        }
    }

    /// <summary>
    /// Frame sprite named "frame_Lv" plus the level from the equipment sheet.
    /// </summary>
    public Sprite getEquipmentFrame(int level) {
        return equipmentSprites.get("frame_Lv" + level);
    }

    /// <summary>
    /// Rebuilds the ability table and mirrors each raw row under staticSheets["staticAbility"][id]
    /// so value tags can read ability fields by path.
    /// </summary>
    public void parseAbilityData(string rawData) {
        if(abilitySettings == null) { abilitySettings = new Dictionary<int, AbilityInfoObject>(); }
        abilitySettings.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        // Replacing the subtree first drops rows from an earlier parse.
        staticSheets["staticAbility"] = new JsonData();
        for(int i = 0; i < data.Count; i++) {
            AbilityInfoObject ability = new AbilityInfoObject(data[i]);
            abilitySettings.Add(ability.id, ability);
            staticSheets["staticAbility"][ability.id.ToString()] = data[i];
        }
    }

    /// <summary>
    /// Formats the ability's description with its first three parameters; unknown ids give an empty
    /// string.
    /// </summary>
    public string getAbilityDesc(int abilityID) {
        if(!abilitySettings.ContainsKey(abilityID)) { return string.Empty; }
        AbilityInfoObject ability = abilitySettings[abilityID];
        return string.Format(localeString("abilities", ability.id, "desc"), ability.parameters[0], ability.parameters[1], ability.parameters[2]);
    }

    /// <summary>
    /// As getAbilityDesc, but base and diff tags in the text are resolved with the given multiplier
    /// first.
    /// </summary>
    public string getAbilityDescWithValue(int abilityID, object multiplier) {
        if(!abilitySettings.ContainsKey(abilityID)) { return string.Empty; }
        AbilityInfoObject ability = abilitySettings[abilityID];
        return string.Format(localeStringWithValue(multiplier, "abilities", ability.id, "desc"), ability.parameters[0], ability.parameters[1], ability.parameters[2]);
    }

    /// <summary>
    /// Soldier id to settings; the dictionary is recreated when null, and a repeated id throws.
    /// </summary>
    public void parseSoldierData(string rawData) {
        if(soldierSettings == null) { soldierSettings = new Dictionary<int, SoldierStaticInfoObject>(); }
        soldierSettings.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; i++) {
            SoldierStaticInfoObject soldier = new SoldierStaticInfoObject(data[i]);
            soldierSettings.Add(soldier.id, soldier);
        }
    }

    /// <summary>
    /// Evo item id to settings, rebuilt the same way.
    /// </summary>
    public void parseEvoItemData(string rawData) {
        if(evoItemSettings == null) { evoItemSettings = new Dictionary<int, EvoItemStaticInfoObject>(); }
        evoItemSettings.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; i++) {
            EvoItemStaticInfoObject evoItem = new EvoItemStaticInfoObject(data[i]);
            evoItemSettings.Add(evoItem.id, evoItem);
        }
    }

    /// <summary>
    /// Keyed by formulaId; a repeated id throws.
    /// </summary>
    public void parseFormulaData(string rawData) {
        formulaSettings.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; i++) {
            FormulaInfoObject formula = new FormulaInfoObject(data[i]);
            formulaSettings.Add(formula.formulaId, formula);
        }
    }

    /// <summary>
    /// Each PvE row is read twice, once as a stage summary and once as a tribe to fight, both
    /// stored under the row's stage name.
    /// </summary>
    public void parsePvEData(string rawData) {
        if(pveStageSummarys == null) {
            pveStageSummarys = new Dictionary<string, PvEStageSummaryInfoObject>();
            pveStageSettings = new Dictionary<string, TribalInfoObject>();
        }
        pveStageSummarys.Clear();
        pveStageSettings.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; i++) {
            PvEStageSummaryInfoObject stageSummary = new PvEStageSummaryInfoObject(data[i]);
            string key = stageSummary.stage;
            TribalInfoObject stageInfo = new TribalInfoObject(data[i]);
            stageInfo.country = 4; //ne
            // The enemy tribe copy carries no currency, exp or totem photo, whatever the row
            // holds.
            stageInfo.coin = 0;
            stageInfo.friendlyPoint = 0;
            stageInfo.summonPoint = 0;
            stageInfo.soulGem = 0;
            stageInfo.tribalExp = 0;
            stageInfo.photoID_Totem = 0;
            // A repeated stage name throws on the first Add, before the second dictionary is
            // touched.
            pveStageSummarys.Add(key, stageSummary);
            pveStageSettings.Add(key, stageInfo);
        }
    }

    /// <summary>
    /// Keyed by star level; a repeated level throws.
    /// </summary>
    public void parseDinoEvoluteRequirementEventData(string rawData) {
        dinoEvoluteRequirements.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; i++) {
            DinoEvoluteRequirement reqs = new DinoEvoluteRequirement(data[i]);
            dinoEvoluteRequirements.Add(reqs.starLv, reqs);
        }
    }

    /// <summary>
    /// Replaces the mission settings held by missionCenter, so initialize must have created it
    /// first, or this throws a null reference.
    /// </summary>
    public void parseMissionData(string rawData) {
        missionCenter.settings.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; i++) {
            MissionStaticInfoObject missionSetting = new MissionStaticInfoObject(data[i]);
            missionCenter.settings.Add(missionSetting.taskID, missionSetting);
        }
        
        // Sorting runs once, after all rows are in.
        missionCenter.sortMissionGuide();
    }

    /// <summary>
    /// Keyed by exploreID; a repeated id throws.
    /// </summary>
    public void parseExploreData(string rawData) {
        exploreGiftsStaticInfo.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; ++i) {
            ExploreGiftsStaticInfo createInfo = new ExploreGiftsStaticInfo(data[i]);
            exploreGiftsStaticInfo.Add(createInfo.exploreID, createInfo);
        }
    }

    /// <summary>
    /// Groups reward rows by rankGroup and sorts each group from highest to lowest rankingPoint.
    /// </summary>
    public void parseAllRankRewardData(string rawData) {
        allRankRewards.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; ++i) {
            RankRewardInfoObject rewardSetting = new RankRewardInfoObject(data[i]);
            if(!allRankRewards.ContainsKey(rewardSetting.rankGroup)) {
                allRankRewards.Add(rewardSetting.rankGroup, new List<RankRewardInfoObject>());
            }
            allRankRewards[rewardSetting.rankGroup].Add(rewardSetting);
        }
        // sort everything
        for(int i = 0; i < allRankRewards.Count; ++i) {
            // The dictionary is indexed by the loop counter, so groups must be numbered 0 to Count
            // - 1; any other numbering throws KeyNotFoundException.
            allRankRewards[i].Sort((RankRewardInfoObject x, RankRewardInfoObject y) => { return y.rankingPoint.CompareTo(x.rankingPoint); });
        }
    }

    /// <summary>
    /// Same grouping and sorting for country rewards, with the same numbering requirement on
    /// groups.
    /// </summary>
    public void parseCountryRankRewardData(string rawData) {
        countryRankRewards.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; ++i) {
            RankRewardInfoObject rewardSetting = new RankRewardInfoObject(data[i]);
            if(!countryRankRewards.ContainsKey(rewardSetting.rankGroup)) {
                countryRankRewards.Add(rewardSetting.rankGroup, new List<RankRewardInfoObject>());
            }
            countryRankRewards[rewardSetting.rankGroup].Add(rewardSetting);
        }
        // sort everything
        for(int i = 0; i < countryRankRewards.Count; ++i) {
            countryRankRewards[i].Sort((RankRewardInfoObject x, RankRewardInfoObject y) => { return y.rankingPoint.CompareTo(x.rankingPoint); });
        }
    }

    /// <summary>
    /// Builds the tier list: one fixed extra entry plus one per row, then sorts it by point so
    /// getTier can scan it.
    /// </summary>
    public void parseRankTierReward(string rawData) {
        rankTierData.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        rankTierData.Add(new RankingTierData(0, 0, -1, -1));
        for(int i = 0; i < data.Count; ++i) {
            RankingTierData threshold = new RankingTierData(data[i]);
            rankTierData.Add(threshold);
        }
        // Ascending order makes the list index the tier number that getTier returns.
        rankTierData.Sort((RankingTierData x, RankingTierData y) => { return x.point.CompareTo(y.point); });
    }

    /// <summary>
    /// Scans from the highest tier down and returns the first index whose threshold is not above
    /// rankPoint.
    /// </summary>
    public int getTier(int rankPoint) {
        for(int i = rankTierData.Count - 1; i >= 0; --i) {
            // With thresholds 0, 100 and 500, a rank of 300 gives 1 and a rank of 500 gives 2.
            if(rankPoint >= rankTierData[i].point) { return i; }
        }
        // Points below every threshold, or an empty list, give tier 0.
        return 0;
    }

    /// <summary>
    /// Splits daily bonus rows into this month's and next month's lists; relies on dailyResetTime,
    /// which parseMiscData sets, so the misc sheet must be parsed first.
    /// </summary>
    public void parseDailyBonusData(string rawData) {
        // UTC month of the next daily reset; nextMonth is the month of the reset one day later.
        int currentMonth = (Jan1st1970 + new TimeSpan(dailyResetTime * TimeSpan.TicksPerMillisecond)).Month;
        int nextMonth = (Jan1st1970 + new TimeSpan((dailyResetTime + millisecondsPerDay) * TimeSpan.TicksPerMillisecond)).Month;

        dailyBonusList.Clear();
        nextDailyBonusList.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; ++i) {
            DailyBonusStaticInfo dailyBonus = new DailyBonusStaticInfo(data[i]);
            // The two checks are separate, so when both dates fall in the same month a row goes
            // into both lists; with a reset on Jan 31 the lists hold January and February rows.
            if(dailyBonus.month == currentMonth) {
                dailyBonusList.Add(dailyBonus);
            } 
            if(dailyBonus.month == nextMonth){
                nextDailyBonusList.Add(dailyBonus);
            }
        }
        // Sorted by num so list order follows the bonus sequence.
        dailyBonusList.Sort((DailyBonusStaticInfo x, DailyBonusStaticInfo y) => { return x.num.CompareTo(y.num); });
        nextDailyBonusList.Sort((DailyBonusStaticInfo x, DailyBonusStaticInfo y) => { return x.num.CompareTo(y.num); });
    }

    /// <summary>
    /// Coin cost per crafting step; a row without coin stores -1.
    /// </summary>
    public void parseRuneCraftingCostData(string rawData) {
        runeCraftingCosts.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        // The leading 0 shifts the rows so index n is the n-th row.
        runeCraftingCosts.Add(0);
        for(int i = 0; i < data.Count; i++) {
            runeCraftingCosts.Add(JsonToValue.Int(data[i], "coin", -1));
        }
    }

    public void parseDinoSkinData(string rawData) {
        dinoSkinsStatic.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; i++) {
            DinoSkinStaticInfoObject skinInfo = new DinoSkinStaticInfoObject(data[i]);
            dinoSkinsStatic.Add(skinInfo.id, skinInfo);
        }
    }

    public void parseAltarDevoteData(string rawData) {
        JsonData data = JsonMapper.ToObject(rawData);
        guildStaticAltarDevoteInfo = new GuildStaticAltarDevoteInfoObject(data);
    }

    /// <summary>
    /// Builds id to level to discovery settings, reusing the inner dictionary when the id was seen
    /// before.
    /// </summary>
    public void parseDiscoverData(string rawData) {
        discoverStaticInfoObject.Clear();
        JsonData data = JsonMapper.ToObject(rawData);

        for(int i = 0; i < data.Count; i++) {
            DiscoveryStaticInfoObject discoverInfoObject = new DiscoveryStaticInfoObject(data[i]);

            Dictionary<int, DiscoveryStaticInfoObject> levelDiscoverData;
            if(discoverStaticInfoObject.ContainsKey(discoverInfoObject.id)) {
                levelDiscoverData = discoverStaticInfoObject[discoverInfoObject.id];
            } else {
                levelDiscoverData = new Dictionary<int, DiscoveryStaticInfoObject>();
            }

            levelDiscoverData.Add(discoverInfoObject.level, discoverInfoObject);
            // Writes the inner dictionary back, which matters only for the first level of a new
            // id.
            discoverStaticInfoObject[discoverInfoObject.id] = levelDiscoverData; 
        }
    }

    /// <summary>
    /// Rebuilds the discover buff table and mirrors baseEffect and AddEffect under
    /// staticSheets["static_discoverbuff"][buffId] for value tags.
    /// </summary>
    public void parseDiscoverBuffData(string rawData) {
        staticDiscoverBuff.Clear();
        staticSheets["static_discoverbuff"] = new JsonData();
        JsonData data = JsonMapper.ToObject(rawData);

        for(int i = 0; i < data.Count; i++) {
            StaticDiscoverBuff discoverBuff = new StaticDiscoverBuff(data[i]);
            staticDiscoverBuff.Add(discoverBuff.buffId, discoverBuff);

            // dispatch to api cache
            staticSheets["static_discoverbuff"][discoverBuff.buffId] = new JsonData();
            // The second key is spelled "AddEffect", so tag paths must use that case.
            staticSheets["static_discoverbuff"][discoverBuff.buffId]["baseEffect"] = discoverBuff.baseEffect;
            staticSheets["static_discoverbuff"][discoverBuff.buffId]["AddEffect"] = discoverBuff.addEffect;
        }
    }

    /// <summary>
    /// Keyed by the raw produceId of each row, -1 when missing, so two rows without it collide and
    /// throw.
    /// </summary>
    public void parseProduceData(string rawData) {
        produceSetting.Clear();

        JsonData data = JsonMapper.ToObject(rawData);

        for(int i = 0; i < data.Count; ++i) {
            ProduceSetting produceSetting = new ProduceSetting(data[i]);
            this.produceSetting.Add(JsonToValue.Int(data[i], "produceId", -1), produceSetting);
        }
    }

    // Draw data
    public void parseDrawSettings(string rawData) {
        // Draw id to draw data; a repeated id throws.
        drawSettings.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; ++i) {
            DrawData dd = new DrawData(data[i]);
            drawSettings.Add(dd.id, dd);
        }
    }

    public void parseExchangeRateData(string rawData) {
        JsonData data = JsonMapper.ToObject(rawData);
        // Only the first row's amount is used, as coins per soul gem; -1 when missing.
        soulgemToCoinRate = JsonToValue.Int(data[0], "amount", -1);
    }

    /// <summary>
    /// Reads global numbers from the misc object into the fields above, rebuilds the lookup tables
    /// that depend on them, and finishes with the reset times, which updateResetTime derives from
    /// the reset hour.
    /// </summary>
    public void parseMiscData(string rawData) {
        JsonData data = JsonMapper.ToObject(rawData);
        staticSheets["staticMisc"] = data; // hacky API cache approach
        // Most values fall back to -1 when missing, so an absent key shows up as a negative
        // setting rather than a thrown exception.
        soulgemToTimeRate = JsonToValue.Long(data, "soulgemToTimeRate", -1);
        dinoPiecesToDinoRate = JsonToValue.Int(data, "dinoPiecesToDinoRate", -1);
        smallExpDinoProvides = JsonToValue.Int(data, "smallExpDinoProvides", -1);
        mediumExpDinoProvides = JsonToValue.Int(data, "mediumExpDinoProvides", -1);
        largeExpDinoProvides = JsonToValue.Int(data, "largeExpDinoProvides", -1);
        dinoSpaceCost = JsonToValue.Int(data, "dinoSpaceCost", -1);
        dinoSpaceGrowthAmount = JsonToValue.Int(data, "dinoSpaceGrowthAmount", -1);
        dinoSpaceUpperLimit = JsonToValue.Int(data, "dinoSpaceUpperLimit", -1);
        friendFinishYourEventFriendPoint = JsonToValue.Int(data, "friendFinishYourEventFriendPoint", -1);
        pvpRaidCost = JsonToValue.Float(data, "pvpRaidCost", -1);
        pvpRaidRefightCost = JsonToValue.Int(data, "pvpRaidRefightCost", -1);
        pvpRaidPurchasingCost = JsonToValue.Int(data, "pvpRaidPurchasingCost", -1);
        pvpRankChangeCost = JsonToValue.Int(data, "pvpRankChangeCost", -1);
        pvpRankRefightCost = JsonToValue.Int(data, "pvpRankRefightCost", -1);
        pvpRankPurchasingCost = JsonToValue.Int(data, "pvpRankPurchasingCost", -1);
        pvpVsFriendCost = JsonToValue.Int(data, "pvpVsFriendCost", -1);
        pvpRaidLimit = JsonToValue.Int(data, "pvpRaidLimit", -1);
        pvpRankLimit = JsonToValue.Int(data, "pvpRankLimit", -1);
        pvpRaidProtectionDuration = JsonToValue.Long(data, "pvpRaidProtectionDuration", -1);
        pvpRankProtectionDuration = JsonToValue.Long(data, "pvpRankProtectionDuration", -1);
        pvpRaidNewbieProtectionLVLimit = JsonToValue.Int(data, "pvpRaidNewbieProtectionLevelLimit", -1);
        pvpRankNewbieProtectionLVLimit = JsonToValue.Int(data, "pvpRankNewbieProtectionLevelLimit", -1);
        pvpRaidNewbieCheapLVLimit = JsonToValue.Int(data, "pvpRaidCheapLevel", -1);
        pvpRaidNewbieCheapCost = JsonToValue.Int(data, "pvpRaidCheapCost", -1);
        adPlayCountLimit = JsonToValue.Int(data, "adPlayCountLimit", -1);
        adPlayInterval = JsonToValue.Long(data, "adPlayInterval", -1);
        receiveFriendlyPointLimitPerDay = JsonToValue.Int(data, "receiveFriendlyPointLimitPerDay", -1);
        devoteBandSkillByCoinLimitPerDay = JsonToValue.Int(data, "devoteBandSkillByCoinLimitPerDay", -1);
        // These nation war and PvP limits have real defaults instead of -1.
        nationWarTimesCost = JsonToValue.Int(data, "nationWarTimesCost", 1);
        nationWarTimesAmount = JsonToValue.Int(data, "nationWarTimesAmount", 3);
        nationWarRefreshOpponentCost = JsonToValue.Int(data, "nationWarRefreshOpponentCost", 1);
        totalNWTimes = JsonToValue.Int(data, "totalNWTimes", 20);
        pvpSpeedIncreaseMax = JsonToValue.Float(data, "pvpSpeedIncreaseMax", 4f);
        pvpATKIncreaseMax = JsonToValue.Float(data, "pvpATKIncreaseMax", 4f);
        dinoBackpackSlotCost = JsonToValue.IntArray(data, "dinoBackpackSlotCost", new int[] { 0, 10, 20 });
        dailyIncomeSoulgem = JsonToValue.Int(data, "dailyIncomeSoulgem", -1);
        // Missing stamina settings default to a 100 cap; the battle stamina constants default to
        // -1.
        dinoMaxStamina = JsonToValue.Int(data, "dinoMaxStamina", 100);
        staminaCostConst = JsonToValue.Float(data, "dinoStaminaCostForBattleConstant", -1f);
        staminaCostBase = JsonToValue.Float(data, "dinoStaminaCostForBattleBase", -1f);
        dinoStaminaCostForDiscoverPerHour = JsonToValue.Int(data, "dinoStaminaCostForDiscoverPerHour", -1);
        battleTimeBase = JsonToValue.Long(data, "battleTimeBase", 90);
        battleTimeRate = JsonToValue.Long(data, "battleTimeRate", 1);

        resourceToDinoStamina.Clear();
        // Keys are ItemType numbers as strings and values numbers, parsed with Convert.ToInt32; a
        // key already present throws.
        if(data.Keys.Contains("resourceToDinoStamina")) {
            JsonData rds = data["resourceToDinoStamina"];
            foreach(string dinoStaminaKey in rds.Keys) {
                ItemType itemType = (ItemType)Convert.ToInt32(dinoStaminaKey);
                int value = Convert.ToInt32(rds[dinoStaminaKey].ToString());
                resourceToDinoStamina.Add(itemType, value);
            }
        }

        // Pvp mode cost id
        tPvpModeCost.Clear();
        // build data
        tPvpModeCost.Add(PvpModeSet.raidRevenge, new PvpCostWithDialogTag(-1, "revengeCost"));
        tPvpModeCost.Add(PvpModeSet.rankRevenge, new PvpCostWithDialogTag(-1, "revengeCost"));
        // Uses the refight costs read above, so this table must be built after them.
        tPvpModeCost.Add(PvpModeSet.raidTryAgain, new PvpCostWithDialogTag(pvpRaidRefightCost, "tryAgainCost"));
        tPvpModeCost.Add(PvpModeSet.rankTryAgain, new PvpCostWithDialogTag(pvpRankRefightCost, "tryAgainCost"));

        // Production
        professionResourceChart.Clear();
        // Fixed mapping rebuilt on every parse; getAvailableResourceByProfession and
        // getProfesstionByFoodType need it.
        professionResourceChart.Add(People.Profession.hunter, ItemType.meat);
        professionResourceChart.Add(People.Profession.farmer, ItemType.grass);
        professionResourceChart.Add(People.Profession.fisherman, ItemType.fish);
        professionResourceChart.Add(People.Profession.clamFarmer, ItemType.shell);
        professionResourceChart.Add(People.Profession.miner, ItemType.stone);
        professionResourceChart.Add(People.Profession.lumberjack, ItemType.wood);
        professionResourceChart.Add(People.Profession.beekeeper, ItemType.honey);

        // Without the key the previous jagged array, or null, is kept.
        if(((IDictionary)data).Contains("equipDinoSlotCost")) {
            equipDinoSlotCost = new int[data["equipDinoSlotCost"].Count][];
            for(int i = 0; i < data["equipDinoSlotCost"].Count; i++) {
                equipDinoSlotCost[i] = JsonToValue.IntArray(data["equipDinoSlotCost"][i]);
            }
        }
        if(((IDictionary)data).Contains("equipDinoSlotLevel")) {
            equipDinoSlotLevel = new int[data["equipDinoSlotLevel"].Count][];
            for(int i = 0; i < data["equipDinoSlotLevel"].Count; i++) {
                equipDinoSlotLevel[i] = JsonToValue.IntArray(data["equipDinoSlotLevel"][i]);
            }
        }
        // Seconds in the sheet become milliseconds; a missing key gives -1 × 1000 = -1000.
        equipDinoCD = JsonToValue.Long(data, "equipDinoColdDownSecond", -1) * 1000;
        allowAddBandLevel = JsonToValue.Int(data, "allowAddBandLevel", -1);
        pvpNumAddCycle = JsonToValue.Long(data, "pvpNumAddCycle", -1);
        youtuberMemberId = JsonToValue.IntArray(data, "youtuberMemberId", new int[0]);
        youtuberNameColor = JsonToValue.String(data, "youtuberNameColor", string.Empty);
        plusMemberNameColor = JsonToValue.String(data, "plusMemberNameColor", string.Empty);
        // Three-letter weekday codes pick weeklyResetDay; anything else, including a missing key,
        // gives Tuesday.
        string day = JsonToValue.String(data, "weeklyResetWeek", string.Empty);
        switch(day) {
            case "MON": weeklyResetDay = DayOfWeek.Monday; break;
            case "TUE": weeklyResetDay = DayOfWeek.Tuesday; break;
            case "WED": weeklyResetDay = DayOfWeek.Wednesday; break;
            case "THU": weeklyResetDay = DayOfWeek.Thursday; break;
            case "FRI": weeklyResetDay = DayOfWeek.Friday; break;
            case "SAT": weeklyResetDay = DayOfWeek.Saturday; break;
            case "SUN": weeklyResetDay = DayOfWeek.Sunday; break;
            default: weeklyResetDay = DayOfWeek.Tuesday; break;
        }
        weeklyResetHour = JsonToValue.Int(data, "weeklyResetClock", 0);
        weeklyResetBufferMin = JsonToValue.Int(data, "weeklyResetBufferMin", 0);
        dailyResetHour = JsonToValue.Int(data, "dailyResetClock", 0);
        // Must follow dailyResetHour so the recomputed reset times use the new hour.
        updateResetTime();
        assistedNumLimit = JsonToValue.Int(data, "assistedNumLimit", 0);
        assistanceNumLimit = JsonToValue.Int(data, "assistanceNumLimit", 0);
        assistanceAddHocpoint = JsonToValue.Int(data, "assistanceAddHocpoint", 0);

        // People
        peopleFullStaminaHoneyCost = JsonToValue.Int(data, "peopleStaminaFullNeedUsedHoney", 0);
        // The key names in the sheet differ from some field names, as with
        // peopleStaminaFullNeedUsedHoney above.
        peopleStaminaExhaustedKeepTime = JsonToValue.Long(data, "peopleStaminaExhaustedKeepTime", 0);
        peopleStaminaCostForDefend = JsonToValue.Int(data, "peopleStaminaCostForDefend", 0);
        strongElementDamageAdjustment = JsonToValue.Float(data, "strongElementDamageAdjustment", 0);
        attackNoneElementDamageAdjustment = JsonToValue.Float(data, "attackNoneElementDamageAdjustment", 0);
        weakElementDamageAdjustment = JsonToValue.Float(data, "weakElementDamageAdjustment", 0);
        noneElementDamageAdjustment = JsonToValue.Float(data, "noneElementDamageAdjustment", 0);
        buildingDamagedBufferTime = JsonToValue.Long(data, "buildingDamagedBufferTime", 0);
        buildingDamagedTotalTime = JsonToValue.Long(data, "buildingDamagedTotalTime", 0);
        buildingDamagedReduceEffectRate = JsonToValue.Float(data, "buildingDamagedReduceEffectRate", 0);

        // Production
        buildingFixResourceRate.Clear();
        // Each outer key is parsed to an int type and each inner key to an int count; a key that
        // is not an integer makes Int32.Parse throw.
        if(((IDictionary)data).Contains("buildingFixResourceRate")) {
            JsonData buildingFixResourceRateData = data["buildingFixResourceRate"];
            if(buildingFixResourceRateData != null) {
                foreach(string key in buildingFixResourceRateData.Keys) {
                    int type = Int32.Parse(key);
                    JsonData workerData = buildingFixResourceRateData[key];
                    Dictionary<int, float> sub = new Dictionary<int, float>();
                    foreach(string workerKey in workerData.Keys) {
                        int num = Int32.Parse(workerKey);
                        sub.Add(num, JsonToValue.Float(workerData, workerKey, 0));
                    }
                    buildingFixResourceRate.Add(type, sub);
                }
            }
        }

        // Resource Storage Base
        resourceStorageCapacityBase.Clear();
        // Base capacity per resource type, keyed by ItemType number as text.
        if(((IDictionary)data).Contains("resourceStorageCapacityBase")) {
            JsonData rscb = data["resourceStorageCapacityBase"];
            foreach(string key in rscb.Keys) {
                ItemType itemType = (ItemType)Convert.ToInt32(key);
                int value = Convert.ToInt32(rscb[key].ToString());
                resourceStorageCapacityBase.Add(itemType, value);
            }
        }

        // Resource Storage Rate
        resourceStorageCapacityRate.Clear();
        if(((IDictionary)data).Contains("resourceStorageCapacityRate")) {
            JsonData rscr = data["resourceStorageCapacityRate"];
            foreach(string key in rscr.Keys) {
                ItemType itemType = (ItemType)Convert.ToInt32(key);
                int value = Convert.ToInt32(rscr[key].ToString());
                resourceStorageCapacityRate.Add(itemType, value);
            }
        }
    }

    /// <summary>
    /// Rounds up: at 100 coins per soul gem, 250 coins cost 3 soul gems.
    /// </summary>
    public int getSoulgemCost(int coinCost) {
        return (int)Mathf.Ceil((float)coinCost / (float)soulgemToCoinRate);
    }

    /// <summary>
    /// Raises the tribal level to pvpRaidCost and rounds up: level 10 with exponent 1.5 gives
    /// 31.62, so 32.
    /// </summary>
    public int getPvpRaidCostByTribalLv() {
        return (int)Mathf.Ceil(Mathf.Pow(tribeInfo.tribalLevel, pvpRaidCost));
    }

    /// <summary>
    /// Linear scan of youtuberMemberId for the current user's member id; userInfo must be set.
    /// </summary>
    public bool isYoutuber() {
        foreach(int youtuber in youtuberMemberId) {
            if(youtuber == userInfo.memberId) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Base plus rate times tribal level: base 500, rate 100 and level 4 give 900. Both
    /// dictionaries need the type or this throws.
    /// </summary>
    public int getResourceMaximun(ItemType type) {
        return resourceStorageCapacityBase[type] + resourceStorageCapacityRate[type] * tribeInfo.tribalLevel;
    }

    /// <summary>
    /// Reverse lookup in professionResourceChart; a resource no profession produces gives
    /// valueHolder.
    /// </summary>
    public People.Profession getProfesstionByFoodType(ItemType foodType) {
        foreach(KeyValuePair<People.Profession, ItemType> element in professionResourceChart) {
            if(element.Value == foodType) {
                return element.Key;
            }
        }
        return People.Profession.valueHolder;
    }

    /// <summary>
    /// The whole sheet becomes one settings object, replacing the previous one.
    /// </summary>
    public void parseNationWarData(string rawData) {
        JsonData data = JsonMapper.ToObject(rawData);
        nationWarSettings = new NationWarStaticInfoObject(data);
    }

    public void parseGuildData(string rawData) {
        JsonData data = JsonMapper.ToObject(rawData);
        guildSettings = new GuildStaticInfoObject(data);
    }

    /// <summary>
    /// As parseExpLimitData but with only one extra slot: rows plus one entries of -1, then each
    /// row's level overwritten.
    /// </summary>
    public void parseGuildExpLimitData(string rawData) {
        guildExpLimit.Clear();
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count + 1; i++) { guildExpLimit.Add(-1); } //init -> expTable
        for(int i = 0; i < data.Count; i++) {
            GuildExpLimit el = new GuildExpLimit(data[i]);
            guildExpLimit[el.lv] = el.requireExp;
        }
    }

    public void parsePVPBuffData(string rawData) {
        buffDataTable.Clear();
        JsonData data = JsonMapper.ToObject(rawData);

        // Accepts either a bare array of rows or an object wrapping it under "buff".
        if(data.IsObject && ((IDictionary)data).Contains("buff")) {
            data = data["buff"]; // hackish, 520 will data wrapped in the data member
        }

        // Rows form blocks by serial; a row with an empty serial continues the current block, and
        // rowStartPos marks where the current block began.
        int rowStartPos = 0;
        string tempSerial = string.Empty;
        for(int i = 0; i < data.Count; i++) {
            string serial = (string)data[i]["serial"];
            // A new nonempty serial starts a block; with serials A, empty, B, block A spans rows 0
            // and 1 and block B row 2.
            if(!string.IsNullOrEmpty(serial) && serial != tempSerial) {
                rowStartPos = i;
                tempSerial = serial;
            }

            //default row check
            if(i + 1 >= data.Count || (!string.IsNullOrEmpty((string)data[i + 1]["serial"]) && (string)data[i + 1]["serial"] != serial)) {
                // The block ends at the last row or when the next row has a different nonempty
                // serial; the first block per serial wins and later ones are logged and skipped.
                if(buffDataTable.ContainsKey(tempSerial)) {
                    Debug.LogError("Error!! Buff [" + tempSerial + "]( Row index [" + i + "] ) is DUPLICATE!! Will abandon the duplicate one.");
                    continue;
                } else {
                    // The object reads all rows from rowStartPos through i.
                    buffDataTable.Add(tempSerial, new BuffStaticInfoObject(data, rowStartPos, i));
                }
            }
        }
        // Mirrors every buff as JSON under staticSheets["staticBuff"] so value tags can read buff
        // fields by serial.
        JsonData dataTmp = new JsonData();
        foreach(string key in buffDataTable.Keys) {
            dataTmp[key] = buffDataTable[key].toJsonData();
        }
        staticSheets["staticBuff"] = dataTmp;
    }

    /// <summary>
    /// Dino set id to set; a repeated id throws.
    /// </summary>
    public void parseDinoSetData(string rawData) {
        dinoSetTable.Clear();
        JsonData data = JsonMapper.ToObject(rawData);

        for(int i = 0; i < data.Count; i++) {
            DinoSetInfoObject dinoSet = new DinoSetInfoObject(data[i]);
            dinoSetTable.Add(dinoSet.id, dinoSet);
        }
    }

    /// <summary>
    /// Finds the first dino set whose members match the three given dinos by evolution group, in
    /// any order; lists of any other length return null.
    /// </summary>
    public static DinoSetInfoObject getDinoSetInfoObject(List<int> dionIDs) {
        if(dionIDs.Count != 3) {
            return null;
        }
        DatabaseManager dbm = getRuntime();
        DinoSetInfoObject dinoSetAnswer = null;
        // Works on a copy so matched ids can be removed without touching the caller's list.
        List<int> dionIDsTmp = new List<int>(dionIDs);
        foreach(var item in dbm.dinoSetTable) {
            DinoSetInfoObject dinoSetTmp = item.Value;
            for(int i = 0; i < dinoSetTmp.dinoIds.Length; ++i) {
                for(int j = 0; j < dionIDsTmp.Count; ++j) {
                    // Each set member removes at most one given dino of its evolution group, so
                    // the same dino cannot satisfy two members.
                    if(Dino.isSameEvoGroup(dinoSetTmp.dinoIds[i], dionIDsTmp[j], dbm)) {
                        dionIDsTmp.Remove(dionIDsTmp[j]);
                        break;
                    }
                }
            }

            // All three consumed means every member found a match.
            if(dionIDsTmp.Count == 0) {
                dinoSetAnswer = dinoSetTmp;
                break;
            } else if(dionIDsTmp.Count != dionIDs.Count) {
                // After a partial match the copy is restored before the next set; with no match it
                // is already intact.
                dionIDsTmp.Clear();
                dionIDsTmp.AddRange(dionIDs);
            }
        }

        // Null when no set matches; sets are tried in dictionary enumeration order.
        return dinoSetAnswer;
    }

    /// <summary>
    /// Rebuilds profession settings starting with the valueHolder entry; a sheet row with that id
    /// would throw on Add.
    /// </summary>
    public void parseProfessionData(string rawData) {
        professionSettings.Clear();
        professionSettings.Add(People.Profession.valueHolder, People.Setting.valueHolder);
        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; ++i) {
            People.Setting setting = new People.Setting(data[i]);
            professionSettings.Add(setting.id, setting);
        }
    }

    /// <summary>
    /// Bonus settings per class and item level; only attacker, defender and worker are prepared, so
    /// a row with another class throws KeyNotFoundException.
    /// </summary>
    public void parseILvBonusSetting(string rawData) {
        peopleILvBonusSettings.Clear();
        peopleILvBonusSettings.Add(People.Type.attacker, new Dictionary<int, PeopleILvBonusSetting>());
        peopleILvBonusSettings.Add(People.Type.defender, new Dictionary<int, PeopleILvBonusSetting>());
        peopleILvBonusSettings.Add(People.Type.worker, new Dictionary<int, PeopleILvBonusSetting>());

        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; ++i) {
            PeopleILvBonusSetting iLvSetting = new PeopleILvBonusSetting(data[i]);
            peopleILvBonusSettings[iLvSetting.classID].Add(iLvSetting.iLv, iLvSetting);
        }
    }

    /// <summary>
    /// Keyed by the equipment's ItemType id; a repeated id throws.
    /// </summary>
    public void parsePeopleEquipmentSetting(string rawData) {
        peopleEquipmentSettings.Clear();

        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; ++i) {
            PeopleEquipmentSetting peopleEquipment = new PeopleEquipmentSetting(data[i]);
            peopleEquipmentSettings.Add(peopleEquipment.id, peopleEquipment);
        }
    }

    public void parseProduceEquipmentSetting(string rawData) {
        produceEquipmentSettings.Clear();

        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; ++i) {
            produceEquipmentSettings.Add(new ProduceEquipmentSetting(data[i]));
        }
    }

    /// <summary>
    /// Keyed by create id; getLiveInHouseType and isPeopleCreatable look entries up here.
    /// </summary>
    public void parsePeopleCreateSetting(string rawData) {
        peopleCreateSettings.Clear();

        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; ++i) {
            PeopleCreateSetting createInfo = new PeopleCreateSetting(data[i]);
            peopleCreateSettings.Add(createInfo.id, createInfo);
        }
    }
    /// <summary>
    /// House type a created person needs: a positive profession uses that profession's livesIn
    /// setting, a negative value names the house type directly, and 0 gives space.
    /// </summary>
    public HouseType getLiveInHouseType(int createId) {
        PeopleCreateSetting createInfo = peopleCreateSettings[createId];
        HouseType t = HouseType.space;
        if(createInfo.profession > 0) {
            People.Profession profession = (People.Profession)createInfo.profession;
            t = professionSettings[profession].livesIn;
        } else if(createInfo.profession < 0) {
            // A profession of -3 means house type 3.
            t = (HouseType)(-createInfo.profession);
        }
        return t;
    }

    /// <summary>
    /// Returns false for an empty request or for any entry without a house type. needSpaces is
    /// incremented once per creation when a house of that type exists. Capacity counts
    /// only undamaged houses of that type.
    /// </summary>
    public bool isPeopleCreatable(int[] createIds) {
        if(createIds.Length <= 0) {
            return false;
        }
        Dictionary<HouseType, int> needSpaces = new Dictionary<HouseType, int>();
        // sum the need size
        foreach(int createId in createIds) {
            HouseType t = getLiveInHouseType(createId);
            if(t == HouseType.space) { return false; }
            foreach(HouseDynamicInfoObject house in tribeInfo.houses) {
                if(house.type == (int)t) {
                    if(needSpaces.ContainsKey(t)) {
                        needSpaces[t]++;
                    } else {
                        needSpaces.Add(t, 1);
                    }
                    break;
                }
            }
        }
        // query the space left
        foreach(HouseType t in needSpaces.Keys) {
            int leftSpace = 0;
            foreach(HouseDynamicInfoObject house in tribeInfo.houses) {
                if(house.type == (int)t) {
                    if(!house.damaged) {
                        // Space is counted only in undamaged houses; sizes 4 and 3 holding 4 and 1
                        // people leave 0 + 2 = 2 places, enough for two creations of that type.
                        leftSpace += house.livingAreaSize - house.peopleInHouse.Count;
                    }
                }
            }
            if(leftSpace < needSpaces[t]) { return false; }
        }
        return true;
    }

    /// <summary>
    /// Picks a random undamaged house of the required type that still has room; returns -1 when
    /// there is none or the type is space.
    /// </summary>
    public int getRandomLivableHouse(int createId) {
        HouseType t = getLiveInHouseType(createId);
        if(t == HouseType.space) { return -1; }

        List<int> houseIds = new List<int>();
        foreach(HouseDynamicInfoObject house in tribeInfo.houses) {
            if(house.type == (int)t && house.peopleInHouse.Count < house.livingAreaSize && !house.damaged) {
                houseIds.Add(house.id);
            }
        }
        // UnityEngine.Random.Range with int bounds excludes the upper bound, so every index in the
        // list can be chosen.
        return houseIds.Count > 0 ? houseIds[UnityEngine.Random.Range(0, houseIds.Count)] : -1;
    }

    public void parseSpecialAvatarSetting(string rawData) {
        specialAvatarSettings.Clear();

        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; ++i) {
            SpecialAvatarSetting setting = new SpecialAvatarSetting(data[i]);
            specialAvatarSettings.Add(setting.avatarID, setting);
        }
    }

    public void parseProductionMultiplesData(string rawData) {
        produceMultiplesSettings.Clear();

        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; ++i) {
            produceMultiplesSettings.Add(new ProductionMultiplesSetting(data[i]));
        }
    }

    public void parseDestoryTowerRewardData(string rawData) {
        destoryTowerRewards.Clear();

        JsonData data = JsonMapper.ToObject(rawData);
        for(int i = 0; i < data.Count; ++i) {
            destoryTowerRewards.Add(new PVPDestoryTowerReward(data[i]));
        }
    }

#region "Check static sheet data"
    /// <summary>
    /// Empties the whole cache; value tags resolve to empty strings until the parse methods fill it
    /// again.
    /// </summary>
    public void clearStaticSheets() {
        staticSheets.Clear();
    }

    /// <summary>
    /// Resolves a "/"-separated path against staticSheets: arrays take a numeric index and objects
    /// a key; the final value is turned into an int, float or string by boxType.
    /// </summary>
    public object queryStaticSheet(string pathStr, bool abs = true) {
        // split to static sheet path
        List<string> sheetPath = new List<string>();
        sheetPath.AddRange(pathStr.Split('/'));

        // A path without "/" is treated as a literal, so "5" yields the number 5 without touching
        // the sheets.
        if(sheetPath.Count == 1) {
            // assume a variable
            return boxType(pathStr, abs);
        }

        // "staticMisc/dinoSpaceCost" reads staticSheets["staticMisc"]["dinoSpaceCost"], which
        // parseMiscData placed there.
        JsonData sheet = staticSheets;
        foreach(string cmd in sheetPath) {
            if(sheet.IsArray) {
                // array type, select the index element
                sheet = getArrayElement(sheet, cmd);
            } else if(sheet.IsObject) {
                // object type, select the key value pair
                sheet = getDictionaryElement(sheet, cmd);
            } else {
                // Scalar values cannot be walked further, so a path that continues past one fails.
                sheet = null;
            }

            if(sheet == null) {
                Debug.LogWarning("queryStaticSheet: " + pathStr + " not found.");
                // Returns an empty string rather than null, so callers can still format it.
                return string.Empty;
            }
        }
        // do value type boxing
        return boxType(sheet.ToJson().Trim('"'), abs); // ... there's chance to get double quote wrapped string
    }

    /// <summary>
    /// Converts the segment to an index; text that is not a number, or an index outside 0 to Count
    /// - 1, gives null.
    /// </summary>
    private JsonData getArrayElement(JsonData data, string indexStr) {
        int index = 0;
        try {
            index = Convert.ToInt32(indexStr);
        } catch {
            return null;
        }

        if(index < 0 || data.Count <= index) {
            return null;
        }

        return data[index];
    }

    /// <summary>
    /// Missing keys give null so queryStaticSheet can log the path.
    /// </summary>
    private JsonData getDictionaryElement(JsonData data, string indexStr) {
        if(!((IDictionary)data).Contains(indexStr)) {
            return null;
        }
        return data[indexStr];
    }

    /// <summary>
    /// Converts text to a number when it can: whole values become int, fractional ones float, and
    /// optionally made non-negative; text that is not numeric comes back unchanged.
    /// </summary>
    private object boxType(string valueS, bool abs) {
        float val = 0;
        try {
            // Only FormatException is caught; other conversion failures pass to the caller.
            val = Convert.ToSingle(valueS);
        } catch(FormatException) {
            return valueS; // string?
        }

        int intVal = Mathf.FloorToInt(val);
        // "-3" with abs gives int 3, and "2.5" gives float 2.5.
        if(val == intVal) {
            // it's int...
            return abs ? Mathf.Abs(intVal) : intVal;
        } else {
            // Text such as "abc" or an empty string returned earlier as the same string.
            return abs ? Mathf.Abs(val) : val; // float
        }
    }
#endregion

    /// <summary>
    /// Reads a UTF-8 file from Application.persistentDataPath; any failure, including a missing
    /// file, yields an empty string.
    /// </summary>
    public string readFromFile(string filename) {
        StreamReader sr = null;
        string getRawData = null;
        try {
            sr = new StreamReader(Application.persistentDataPath + "/" + filename, System.Text.Encoding.GetEncoding("UTF-8"));
            getRawData = sr.ReadToEnd();
            sr.Close();
        } catch(Exception) {
            getRawData = string.Empty;
        }
        return getRawData;
    }

    /// <summary>
    /// Overwrites the file in UTF-8; if it cannot be opened the method returns without writing
    /// anything.
    /// </summary>
    public void writeToFile(string filename, string rawData) {
        StreamWriter sw = null;
        try {
            sw = new StreamWriter(Application.persistentDataPath + "/" + filename, false, System.Text.Encoding.GetEncoding("UTF-8"));
        } catch(Exception) {
            return;
        }
        sw.Write(rawData);
        sw.Close();
    }

    /// <summary>
    /// Returns the MD5 of the UTF-8 bytes as lowercase hex with leading zeros removed; null input
    /// is hashed as an empty string.
    /// </summary>
    public static string md5(string strToEncrypt) {
        if(string.IsNullOrEmpty(strToEncrypt)) { strToEncrypt = string.Empty; }

        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash
        MD5CryptoServiceProvider md5provider = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5provider.ComputeHash(bytes);

        // string represent
        string hashString = string.Empty;
        for(int i = 0; i < hashBytes.Length; i++) {
            // Each byte becomes two hex digits, so 0x0f gives "0f".
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }
        // shorten for web post... might not a good idea hack!!!
        return hashString.TrimStart('0'); // N.B. pad zero behavior is platform uncertainty
    }

    /// <summary>
    /// Replaces the recommended guild list with one summary per element of the JSON array; search
    /// and leaderboard lists below work the same way.
    /// </summary>
    public void setRecommendGuildList(JsonData data) {
        recommanGuildList.Clear();
        for(int i = 0; i < data.Count; i++) {
            recommanGuildList.Add(new GuildSummaryInfoObject(data[i]));
        }
    }

    public void setSearchGuildList(JsonData data) {
        searchGuildList.Clear();
        for(int i = 0; i < data.Count; i++) {
            searchGuildList.Add(new GuildSummaryInfoObject(data[i]));
        }
    }

    public void setLeaderBoardGuildList(JsonData data) {
        leaderBoardGuildList.Clear();
        for(int i = 0; i < data.Count; i++) {
            leaderBoardGuildList.Add(new GuildSummaryInfoObject(data[i]));
        }
    }

    /// <summary>
    /// Applies daily resets once now passes dailyResetTime, then the ad reset; tribeInfo, its hoc
    /// member info and missionCenter must be loaded.
    /// </summary>
    public void inspectResetTime() {
        // Advances only one day per call, so after several idle days repeated calls each apply one
        // reset until dailyResetTime is ahead of now.
        if(now > dailyResetTime) {
            // reset mission
            missionCenter.resetDailyMission();
            dailyBonusList.Clear();
            // Next month's bonus list becomes the current one.
            dailyBonusList.AddRange(nextDailyBonusList);

            nextAnnouncementTime = 0;
            tribeInfo.receiveFriendlyPoint = 0;
            tribeInfo.devoteBandSkillByCoin = 0;

            // hoc
            tribeInfo.hocMemberInfo.assistanceNum = 0;
            tribeInfo.hocMemberInfo.assistedNum = 0;

            dailyResetTime = dailyResetTime + millisecondsPerDay;
        }

        // Runs after the daily block, so it picks up the advanced dailyResetTime as the next ad
        // reset.
        if(now > adNextResetTime) {
            adPlayCount = 0;
            adNextResetTime = dailyResetTime;
            updateFBFriend = true;
        }
    }

    /// <summary>
    /// Today's date at weeklyResetHour on the UTC calendar.
    /// </summary>
    public DateTime pvpDisallowedTime { get {
        return today.Date + new TimeSpan(weeklyResetHour, 0, 0);
    }}

    /// <summary>
    /// Coroutine that reports through the callback whether now lies within weeklyResetBufferMin
    /// minutes either side of the weekly reset, and shows a blocking dialog first when it does.
    /// </summary>
    public IEnumerator checkResetTime(Action<bool> isBillingTime) {
        bool result = false;
        if(today.DayOfWeek == weeklyResetDay) {
            if(today < pvpDisallowedTime.AddMinutes(weeklyResetBufferMin)) {
                // Both bounds are strict: with a 04:00 reset and a 10-minute buffer, only times
                // after 03:50 and before 04:10 count.
                if(today > pvpDisallowedTime.AddMinutes(-weeklyResetBufferMin)) {
                    yield return StartCoroutine(SystemDialog.confirmDialog(localeString("dialogs", "pvp", "disallowed"), string.Empty));
                    result = true;
                }
            }
        }
        // The callback runs in every case, with false outside the window.
        isBillingTime(result);
    }

    /// <summary>
    /// Membership holds while now is before the end time in tribeInfo's hoc member info.
    /// </summary>
    public bool isHocMember() {
        return now < tribeInfo.hocMemberInfo.endTime;
    }

    /// <summary>
    /// Event kinds numbered from 1.
    /// </summary>
    public enum EventType {
        random = 1,
        createHouse = 2,
        createSpace = 3,
        upgradeHouse = 4,
        createZoo = 5,
        upgradeDino = 6,
        evoluteDino = 7,
        upgradeRune = 8
    }

    /// <summary>
    /// Blessing effect kinds; numbering jumps from 5 to 9.
    /// </summary>
    public enum BlessingEffect {
        houseProfit = 1,
        dinoAtk = 2,
        houseAtk = 3,
        protection = 4,
        decoration = 5,
        serverFlags = 9,
        nationFlags = 10
    }

    /// <summary>
    /// Blessing ids: 1 to 13 for ordinary blessings, the 100s for server top-three awards, the 200s
    /// for nation top-three awards.
    /// </summary>
    public enum BlessingID {
        // growling bites
        grizzleOfApatosaurus1 = 1,
        grizzleOfApatosaurus2 = 2,
        grizzleOfApatosaurus3 = 3,
        rageOfTyrannosaurus1 = 4,
        rageOfTyrannosaurus2 = 5,
        rageOfTyrannosaurus3 = 6,
        roarOfStegosaurus1 = 7,
        roarOfStegosaurus2 = 8,
        roarOfStegosaurus3 = 9,
        mercyOfAnkylosaurus1 = 10,
        mercyOfAnkylosaurus2 = 11,
        mercyOfAnkylosaurus3 = 12,
        // maya of love
        loveFromMaya = 13,
        // post event honor award (server top 3)
        serverTop1 = 101,
        serverTop2 = 102,
        serverTop3 = 103,
        // post event honor award (nation top 3)
        nationTop1 = 201,
        nationTop2 = 202,
        nationTop3 = 203
    }

    /// <summary>
    /// Profit kinds numbered from 1.
    /// </summary>
    public enum ProfitType {
        coin = 1,
        evoItem1 = 2,
        evoItem2 = 3,
        evoItem3 = 4,
        evoItem4 = 5,
        constructing = 6,
        nothing = 7
    }

    /// <summary>
    /// Item type numbers; the range checks in getItemIcon, getItemName and getItemDesc depend on
    /// these values and their blocks.
    /// </summary>
    public enum ItemType {
        coin = 1,
        soulGem = 2,
        summonPoint = 3,
        friendlyPoint = 4,
        exp = 5,
        clover = 6,
        summonGem = 7,
        freebieToken = 8,
        hocPoint = 9,

        /* vision quest relic seal */
        boneRelic = 11, dragonRelic = 12, mysteryRelic = 13, divineRelic = 14, ancientRelic = 15,

        /// <summary>
        /// Resource types 21 to 27; getItemIcon and getItemName treat them like currencies.
        /// </summary>
        meat = 21, grass = 22, fish = 23, shell = 24,
        wood = 25, stone = 26, honey = 27,

        rank = 91, nationWarScore = 92, dailyIncome = 99,

        /// <summary>
        /// Runes step by 10 from 100, matching the 100 to 500 rune range used in the lookups.
        /// </summary>
        runeOfClaw = 100, runeOfScale = 110, runeOfAttack = 120, runeOfShield = 130, runeOfFire = 140,
        runeOfRock = 150, runeOfPoison = 160, runeOfCold = 170, runeOfRaid = 180, runeOfStun = 190,
        runeOfRepel = 200, runeOfWood = 210, runeOfGeavel = 220, runeOfGlue = 230, runeOfArrow = 240,
        runeOfCurse = 250, runeOfPoisonFog = 260,

        /* Ancestral herb */
        growingHerb1 = 501, growingHerb2 = 502, growingHerb3 = 503, growingHerb4 = 504, growingHerb5 = 505,
        /// <summary>
        /// Herb-like items, five levels per kind in blocks of ten.
        /// </summary>
        growingMeat1 = 511, growingMeat2 = 512, growingMeat3 = 513, growingMeat4 = 514, growingMeat5 = 515,
        growingFish1 = 521, growingFish2 = 522, growingFish3 = 523, growingFish4 = 524, growingFish5 = 525,
        growingShelfish1 = 531, growingShelfish2 = 532, growingShelfish3 = 533, growingShelfish4 = 534, growingShelfish5 = 535,

        /* items */
        emptyBottle = 3001, blankReel = 3002, smallDooll = 3003,

        /// <summary>
        /// Battle items step by 5 from 3010; the matching books sit 500 higher from 3510.
        /// </summary>
        healDinoBlood = 3010, attackReel = 3015, speedReel = 3020, soldierATKReel = 3025,
        fearReel = 3030, addBlueBall = 3035, addRedBall = 3040, addTimeReel = 3045, callCubShielder = 3050,
        callBomber = 3055, callPriest = 3060, callGuardian = 3065, callWarlock = 3070, callWarHorn = 3075,

        healDinoBloodBook = 3510, attackReelBook = 3515, speedReelBook = 3520, soldierATKReelBook = 3525,
        fearReelBook = 3530, addBlueBallBook = 3535, addRedBallBook = 3540, addTimeReelBook = 3545,
        callCubShielderBook = 3550, callBomberBook = 3555, callPriestBook = 3560, callGuardianBook = 3565,
        callWarlockBook = 3570, callWarHornBook = 3575,

        /* people equipment */
        attackerHelmetLv1 = 4111, attackerClothesLv1 = 4112, attackerShoesLv1 = 4113,
        /// <summary>
        /// Equipment ids follow the pattern 4, class digit, level digit, part digit, so 4123 is a
        /// class 1 level 2 part 3 item.
        /// </summary>
        attackerHelmetLv2 = 4121, attackerClothesLv2 = 4122, attackerShoesLv2 = 4123,
        attackerHelmetLv3 = 4131, attackerClothesLv3 = 4132, attackerShoesLv3 = 4133,
        attackerHelmetLv4 = 4141, attackerClothesLv4 = 4142, attackerShoesLv4 = 4143,
        attackerHelmetLv5 = 4151, attackerClothesLv5 = 4152, attackerShoesLv5 = 4153,
        defenderHelmetLv1 = 4211, defenderClothesLv1 = 4212, defenderShoesLv1 = 4213,
        defenderHelmetLv2 = 4221, defenderClothesLv2 = 4222, defenderShoesLv2 = 4223,
        defenderHelmetLv3 = 4231, defenderClothesLv3 = 4232, defenderShoesLv3 = 4233,
        defenderHelmetLv4 = 4241, defenderClothesLv4 = 4242, defenderShoesLv4 = 4243,
        defenderHelmetLv5 = 4251, defenderClothesLv5 = 4252, defenderShoesLv5 = 4253,
        workerHelmetLv1 = 4311, workerClothesLv1 = 4312, workerShoesLv1 = 4313,
        workerHelmetLv2 = 4321, workerClothesLv2 = 4322, workerShoesLv2 = 4323,
        workerHelmetLv3 = 4331, workerClothesLv3 = 4332, workerShoesLv3 = 4333,
        workerHelmetLv4 = 4341, workerClothesLv4 = 4342, workerShoesLv4 = 4343,
        workerHelmetLv5 = 4351, workerClothesLv5 = 4352, workerShoesLv5 = 4353,

        /* people create */
        peopleCreateStart = 5001, peopleCreateEnd = 5999
    }
}
