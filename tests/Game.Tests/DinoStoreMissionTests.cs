using System.Collections.Generic;
using LitJson;
using Player;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Dinosaurs, the store and missions, run through the game's own classes against the game server
// stand-in (GameSession): what each action leaves in the game and in the server's member.
public class DinoStoreMissionTests
{
    // Dinosaurs: leveling from DinoDialogs' leveling dialog. Confirming with a tribute feeds it to
    // the dino (exp, coins, tribe exp on both sides); the dialog then reopens with no tribute
    // picked, and its confirm button refuses (DinoLevelingDialog's own check).
    [Fact]
    public void a_dino_levels_up_on_a_tribute_and_not_without_one()
    {
        start();
        GameServer.Member member = GameSession.member;
        member.tribe["tribalLevel"] = 5;
        JsonData tribute = JsonMapper.ToObject(member.tribe["dinos"][0].ToJson());
        tribute["id"] = 2;
        tribute["staticDataID"] = 3;
        tribute["curSkin"] = 10030;
        member.tribe["dinos"].Add(tribute);
        DatabaseManager dbm = GameSession.dbm;
        GameSession.run(dbm.readTribal());
        int coin = dbm.tribeInfo.coin, tribalExp = dbm.tribeInfo.tribalExp;
        DinoScene.build();
        DinoDynamicInfoObject target = dbm.tribeInfo.dinos.Find(x => x.id == 1);

        WindowManager.getRuntime().open("dinoDialogs", DinoDialogs.DinoDialogEntry.leveling, target, new[] { 2 });
        GameSession.runUntil(() => DinoScene.levelingDialog != null && !DinoScene.levelingDialog.isHiding());
        DinoLevelingDialog dialog = DinoScene.levelingDialog;
        Assert.Equal(22, dialog.cost);
        tap(dialog.transform.Find("ConfirmButton"));
        GameSession.runUntil(() => member.tribe["dinos"].Count == 1);
        Input.press(new Vector2(10f, 10f));
        GameSession.runUntil(() => dbm.tribeInfo.dinos.Count == 1 && !dialog.isHiding());
        Input.release();

        DinoDynamicInfoObject leveled = dbm.tribeInfo.dinos[0];
        JsonData served = member.tribe["dinos"][0];
        Assert.Equal(3, leveled.level);
        Assert.Equal(1, leveled.exp);
        Assert.Equal(leveled.level, (int)served["level"]);
        Assert.Equal(leveled.exp, (int)served["exp"]);
        Assert.Equal(coin - 22, dbm.tribeInfo.coin);
        Assert.Equal(dbm.tribeInfo.coin, server("coin"));
        Assert.Equal(tribalExp + dbm.eventExp[6], dbm.tribeInfo.tribalExp);
        Assert.Equal(dbm.tribeInfo.tribalExp, server("tribalExp"));
        Assert.Empty(dialog.tributeDinoIDs);

        tap(dialog.transform.Find("ConfirmButton"));
        frames(10);

        Assert.False(DinoScene.dinoDialogs.confirmLeveling.isOn());
        Assert.False(dialog.isHiding());
        Assert.Equal(dbm.tribeInfo.coin, server("coin"));
    }

    // Dinosaurs: the ability panel that the dino dialogs hold (here as the evolution page sets it
    // up) names each dino's active ability.
    [Fact]
    public void every_dino_names_its_active_ability()
    {
        start();
        DinoAbilityDesc panel = Build.icon<DinoAbilityDesc>("DinoAbilityDesc", null);
        foreach (string icon in new[] { "PassiveIcon", "AbilityIcon" }) Build.icon<UIEventListener>(icon, panel.transform);
        foreach (string info in new[] { "PassiveInfo", "AbilityInfo" })
        {
            Transform bubble = Build.icon<UIIcon>(info, panel.transform).transform;
            Build.textEx("Name", bubble);
            Build.textEx("Desc", bubble);
        }
        panel.initialize(false);
        foreach (DinoStaticInfoObject dino in GameSession.dbm.dinoSettings.Values)
        {
            panel.setDino(dino);
            Assert.NotEmpty(panel.transform.Find("AbilityInfo/Name").GetComponent<TextMeshEx>().text);
        }
    }

    // Dinosaurs: a species' pieces make the dino, as MenuDialogs' exchange asks; the pieces are
    // used up and the species joins the book.
    [Fact]
    public void a_species_pieces_make_the_dino()
    {
        start();
        DatabaseManager dbm = GameSession.dbm;
        GameServer.Member member = GameSession.member;
        member.give(1003, dbm.dinoPiecesToDinoRate);
        DinoDynamicInfoObject created = null;

        GameSession.run(dbm.createDinoByPieces(3, d => created = d));
        Assert.Equal(3, created.staticDataID);
        Assert.Equal(created.id, (int)member.tribe["dinos"][1]["id"]);
        Assert.Equal(0, member.tribe["backpack"].Count);
        Assert.Contains(3, member.dinoBook.IntArray());
    }

    // Missions: a finished mission is claimed (gift on both sides, the next of its group in its
    // place); an unfinished one is not (MissionCenter.completeMission's own check).
    [Fact]
    public void a_finished_mission_is_claimed_and_an_unfinished_one_is_not()
    {
        start();
        DatabaseManager dbm = GameSession.dbm;
        MissionCenter missions = dbm.missionCenter;
        missions.updateMissionProgress();
        MissionDynamicInfoObject tribeLevel = missions.missions.Find(x => x.taskID == 1201);
        MissionDynamicInfoObject dinoLevel = missions.missions.Find(x => x.taskID == 1301);
        Assert.True(tribeLevel.finished);
        Assert.False(dinoLevel.finished);
        int soulGem = dbm.tribeInfo.soulGem, coin = dbm.tribeInfo.coin;

        GameSession.run(missions.completeMission(tribeLevel));

        Assert.Equal(soulGem + 5, dbm.tribeInfo.soulGem);
        Assert.Equal(dbm.tribeInfo.soulGem, server("soulGem"));
        Assert.Contains(missions.missions, x => x.taskID == 1202 && !x.finished);
        Assert.DoesNotContain(missions.missions, x => x.taskID == 1201);
        Assert.Equal(new[] { 1301, 1202 }, serverTasks());

        GameSession.run(missions.completeMission(missions.missions.Find(x => x.taskID == 1301)));

        Assert.Equal(coin, dbm.tribeInfo.coin);
        Assert.Equal(coin, server("coin"));
        Assert.Equal(new[] { 1301, 1202 }, serverTasks());
    }

    // Store: an exchange code typed into the menu's exchange dialog. A code that fails its check
    // letter (WordFilter.isValidForSN) is refused before the server; a good one brings its gifts
    // as a gift mail.
    [Fact]
    public void a_good_exchange_code_brings_its_gifts_and_a_bad_one_is_refused()
    {
        start();
        DinoScene.build();
        MenuDialogs menu = DinoScene.menu();
        DatabaseManager dbm = GameSession.dbm;
        GameServer.Member member = GameSession.member;
        WindowManager.getRuntime().open("menuDialogs", MenuDialogs.MenuDialogEntry.exchangeSerialNumber);
        frames(2);
        ExchangeSNDialog dialog = menu.exchangeSNDialog;

        type(dialog, "DINOSAURGIFT202B");
        tap(dialog.yesBtn.transform);
        frames(2);
        tap(Object.FindObjectOfType<ConfirmDialog>().okBtn.transform);
        frames(2);

        Assert.Empty(member.exchangeCodes);
        Assert.Empty(member.gifts);
        Assert.False(dialog.isHiding());

        type(dialog, "dinosaurgift202a");
        tap(dialog.yesBtn.transform);
        GameSession.runUntil(() => Object.FindObjectOfType<ConfirmDialog>() != null && !Object.FindObjectOfType<ConfirmDialog>().isHiding());
        tap(Object.FindObjectOfType<ConfirmDialog>().okBtn.transform);
        GameSession.runUntil(() => dialog.isHiding());

        Assert.Equal(new[] { "DINOSAURGIFT202A" }, member.exchangeCodes.ToArray());
        Assert.Single(dbm.mailbox.gifts);
        Assert.Equal(30, dbm.mailbox.gifts[0].item[0].amount);
        Assert.Equal(1, member.gifts.Count);
    }

    // Store: a summon as the totem's gacha makes it, a full batch at the batch price; the dinos
    // drawn come as items that createDinoByItem turns into the tribe's dinos.
    [Fact]
    public void a_full_summon_batch_costs_the_batch_price_and_its_dinos_join_the_tribe()
    {
        GameSession.start();
        GameSession.member.tribe["soulGem"] = 300;
        DatabaseManager dbm = GameSession.dbm;
        DrawData draw = dbm.drawSettings[2];
        ItemInfoObject[] gifts = null;

        GameSession.run(dbm.drawGifts(draw.id, draw.batchAmount, draw.resourceType, x => gifts = x, false));
        List<int> species = new List<int>();
        foreach (ItemInfoObject gift in gifts) if (gift.type >= 2000 && gift.type < 3000) species.Add(gift.type - 2000);
        DinoDynamicInfoObject[] dinos = null;
        GameSession.run(dbm.createDinoByItem(species.ToArray(), x => dinos = x));

        Assert.Equal(draw.batchAmount, gifts.Length);
        Assert.Equal(300 - draw.batchCost, server("soulGem"));
        Assert.Equal(species.Count, dinos.Length);
        Assert.Equal(1 + species.Count, GameSession.member.tribe["dinos"].Count);
        Assert.Empty(GameSession.member.tribe["backpack"]);
    }

    // Villager items that a draw gives (the soul gem draw's items, as gachaForceItem draws them)
    // wait as kept villagers, each coming as a VIP arrival: thrown out, its confirm tells how many
    // are left, and it is given up; the other one is housed.
    [Fact]
    public void villagers_from_a_draw_come_as_vips_one_thrown_out_and_one_housed()
    {
        Village.start(m => m.tribe["soulGem"] = 300);
        DatabaseManager dbm = GameSession.dbm;
        DrawData draw = dbm.drawSettings[2];
        for (int i = 0; i < 2; i++)
        {
            ItemInfoObject[] gifts = null;
            GameSession.run(dbm.drawGifts(draw.id, 1, draw.resourceType, x => gifts = x, true));
            Assert.InRange(gifts[0].type, 5001, 5999);
        }
        Assert.Equal(2, GameSession.member.peopleKeepings.Count);
        Assert.Empty(GameSession.member.tribe["backpack"]);
        int count = dbm.tribeInfo.people.Count;
        SLGpeopleManager arrivals = Village.tribalManager.GetComponent<SLGpeopleManager>();
        arrivals.setMoveInPeopleParameters(1f, 0f, 0.5f);
        arrivals.resumeMoveInPeople();

        // The first is flung away up and to the left, and the VIP's confirm answered yes.
        GameSession.runUntil(() => arrivals.newPeople != null && !arrivals.newPeople.slgPeople.slgDrager.dragLock);
        Villager vip = arrivals.newPeople;
        Vector3 at = Camera.main.WorldToScreenPoint(vip.slgPeople.transform.position);
        Input.press(at);
        GameSession.runUntil(() => Time.frameCount % 5 == 0);
        for (int f = 1; f <= 10; f++)
        {
            Input.press(at + new Vector3(-40 * f, 40 * f, 0));
            GameSession.runUntil(() => true);
        }
        Input.release();
        YesNoDialog dialog = null;
        GameSession.runUntil(() => (dialog = Object.FindObjectOfType<YesNoDialog>()) != null && dialog.result == -1 && !dialog.isHiding());
        string confirm = string.Format(dbm.localeString("dialogs", "villagerStatusBubble", "confirm"), vip.slgPeople.villager.name, 1);
        Assert.Equal(confirm, dialog.transform.Find("Label").GetComponent<TextMeshEx>().text);
        dialog.yes(null);
        GameSession.runUntil(() => arrivals.newPeople == null);
        GameSession.runUntil(() => dbm.commandQueue.firstWaitingCommand() == null && dbm.commandQueue.countExecutingCommand() == 0);
        Assert.Single(GameSession.member.peopleKeepings);

        // The second is dragged into its house.
        Villager newcomer = Village.dragArrivalHome(arrivals);
        GameSession.runUntil(() => dbm.commandQueue.firstWaitingCommand() == null && dbm.commandQueue.countExecutingCommand() == 0);
        Assert.Empty(GameSession.member.peopleKeepings);
        Assert.Equal(count + 1, GameSession.member.tribe["people"].Count);
        Assert.Contains(newcomer.data, dbm.tribeInfo.people);
    }

    // Rank summon points grow at the rank tier's rate (staticRankReward, the rate the ranking
    // page shows) each hour from profitSpStartTime; the page's harvest takes them once.
    [Fact]
    public void rank_summon_points_accrue_at_the_tiers_rate_and_are_collected_once()
    {
        GameSession.start();
        DatabaseManager dbm = GameSession.dbm;
        JsonData tribe = GameSession.member.tribe;
        tribe["rank"] = 300;
        tribe["profitSpStartTime"] = DatabaseManager.now - 3 * 3600000L - 1000;
        GameSession.run(dbm.readRankInfo());
        int rate = dbm.rankTierData[dbm.getTier(300)].profitSP;
        Assert.True(rate > 0);
        Assert.Equal(3 * rate, dbm.rankingHistory.profitSP);

        int summonPoint = server("summonPoint");
        GameSession.run(dbm.harvestSummonPoint(dbm.rankingHistory.profitSP));
        GameSession.runUntil(() => dbm.commandQueue.firstWaitingCommand() == null && dbm.commandQueue.countExecutingCommand() == 0);
        Assert.Equal(summonPoint + 3 * rate, server("summonPoint"));
        GameSession.run(dbm.readRankInfo());
        Assert.Equal(0, dbm.rankingHistory.profitSP);
    }

    // A teaching mission is closed once: the second close is not sent. On the server a closed
    // mission gives way to the next of its group (the exchange's second step); the last of a
    // group (the raid's only one) stays held, finished.
    [Fact]
    public void a_teaching_mission_closes_once()
    {
        GameSession.start();
        JsonData served = serverTask(501);
        DatabaseManager dbm = GameSession.dbm;

        GameSession.run(dbm.closeTeachingTask(517));
        Assert.Null(serverTask(517));
        Assert.False((bool)serverTask(518)["finished"]);

        GameSession.run(dbm.closeTeachingTask(501));
        Assert.True((bool)served["finished"]);
        served["finished"] = false;
        GameSession.run(dbm.closeTeachingTask(501));

        Assert.True(dbm.missionCenter.missions.Find(x => x.taskID == 501).finished);
        Assert.False((bool)served["finished"]);
    }

    // Teaching missions: a new member holds the first of each group, which the village's
    // MissionFSM queues; once the tribe reaches the raid's level its tutorial runs there, through
    // its taps (the combat button among them), to its close. The raid's group has no second
    // mission, so the closed one stays held, finished.
    [Fact]
    public void a_teaching_mission_runs_in_the_village_at_its_level_through_its_taps()
    {
        Village.start(m => m.tribe["tribalLevel"] = 3);
        DatabaseManager dbm = GameSession.dbm;
        foreach (int group in new[] { 501, 502, 503, 504, 505, 506, 507, 509, 510, 511, 512, 516, 517, 520, 521, 523 })
            Assert.Contains(dbm.missionCenter.missions, x => x.groupID == group && !x.finished);
        MissionTutorialTutor tutor = null;
        GameSession.runUntil(() => (tutor = SLGgameManager.getRuntime().missionTutorialTutor) != null
            && tutor.missionFSM.currentMission is RaidTutor && tutor.missionFSM.currentMission.isExecuting);
        CameraControl camera = CameraControl.getRuntime();

        click();
        Transform combat = WindowManager.getRuntime().naviBars.slgSliderPanel.combatNaviBar.combatBtn.transform;
        Collider2D fader = camera.GetComponentInChildren<CameraFader>().GetComponent<Collider2D>();
        GameSession.runUntil(() => combat.GetComponent<BoxCollider2D>().enabled && !fader.enabled);
        click(Camera.main.WorldToScreenPoint(combat.position));
        CombatModeSelectDialog modes = WindowManager.getRuntime().pvpDialogs.combatModeSelectDialog;
        GameSession.runUntil(() => !modes.isHiding() && modes.GetComponent<BouncyEffect>() == null);
        for (int i = 0; i < 4; i++) click();
        GameSession.runUntil(() => tutor.missionFSM.currentMission == null);

        Assert.True((bool)serverTask(501)["finished"]);
        Assert.True(dbm.missionCenter.missions.Find(x => x.taskID == 501).finished);
        Assert.False((bool)serverTask(502)["finished"]);
    }

    // The daily bonus: one gift a day, the month's next one.
    [Fact]
    public void the_daily_bonus_is_given_once_a_day()
    {
        GameSession.start();
        DatabaseManager dbm = GameSession.dbm;
        int coin = server("coin");

        GameSession.run(dbm.receiveDailyBonus());
        GameSession.run(dbm.receiveDailyBonus());
        GameSession.run(dbm.readTribal());

        Assert.Equal(coin + dbm.dailyBonusList[0].bonus.amount, server("coin"));
        Assert.Equal(1, dbm.tribeInfo.dailyBonusTimes);
        Assert.True(dbm.tribeInfo.dailyBonusLastDate > dbm.dailyResetTime - DatabaseManager.millisecondsPerDay);
    }

    // Store: the billing service answers unpaid, so a purchase through Purchaser gives nothing; a
    // purchase the store paid is honoured by the server, first-purchase amount first.
    [Fact]
    public void an_unpaid_purchase_is_not_granted_and_a_paid_one_is()
    {
        start();
        DatabaseManager dbm = GameSession.dbm;
        CashItemInfoObject pack = dbm.shop.cashToSoulGemItemList[0];
        int soulGem = server("soulGem");
        Purchaser purchaser = new Purchaser();
        GameSession.run(purchaser.initProduct());
        List<Purchaser.PurchaseResult> results = new List<Purchaser.PurchaseResult>();
        purchaser.onPurchaseFinish += results.Add;

        purchaser.Buy(1, pack.itemId);
        GameSession.runUntil(() => results.Count == 1);

        Assert.Equal(Purchaser.PurchaseResult.PaymentDeclined, results[0]);
        Assert.Equal(soulGem, server("soulGem"));
        Assert.DoesNotContain(pack.itemId, UnityPurchasing.confirmed);

        StandardPurchasingModule.testPurchaseOnce(pack.itemId);
        purchaser.Buy(1, pack.itemId);
        GameSession.runUntil(() => results.Count == 2);

        Assert.Equal(Purchaser.PurchaseResult.Success, results[1]);
        Assert.Equal(soulGem + pack.gifts[0].first, server("soulGem"));
        Assert.Contains(pack.itemId, UnityPurchasing.confirmed);
        Assert.Equal(-1, dbm.currentDepositId);
    }

    // Store: the store as the status bar opens it, on its coin page. Soul gems buy coins there
    // (both sides); a pack the gems don't cover is refused (StoreCoinPage's own check) and the
    // store turns to its soul gem page.
    [Fact]
    public void coins_are_bought_with_soul_gems_in_the_store_and_not_without_enough()
    {
        start();
        DinoScene.build();
        StoreScene.prefabs();
        DatabaseManager dbm = GameSession.dbm;
        int soulGem = server("soulGem"), coin = server("coin");

        WindowManager.getRuntime().open("storeDialogs", StoreDialogs.StoreDialogEntry.tokenStore);
        StoreDialog store = WindowManager.getRuntime().storeDialogs.storeDialog;
        SoulStoneExchangeDisplay pack = null;
        GameSession.runUntil(() => !store.isHiding() && (pack = StoreScene.coinPack("coin.5500")) != null);
        Assert.Equal(2, store.selectedEventId);
        tap(pack.buyButton.transform);
        ConfirmSpendSoulgemDialog spend = null;
        GameSession.runUntil(() => (spend = Object.FindObjectOfType<ConfirmSpendSoulgemDialog>()) != null && !spend.isHiding());
        tap(spend.yesBtn.transform);
        ConfirmDialog done = null;
        GameSession.runUntil(() => (done = Object.FindObjectOfType<ConfirmDialog>()) != null && !done.isHiding());
        tap(done.okBtn.transform);
        GameSession.runUntil(() => dbm.tribeInfo.coin != coin);

        Assert.Equal(soulGem - 50, dbm.tribeInfo.soulGem);
        Assert.Equal(coin + 5500, dbm.tribeInfo.coin);
        Assert.Equal(dbm.tribeInfo.soulGem, server("soulGem"));
        Assert.Equal(dbm.tribeInfo.coin, server("coin"));

        frames(2);
        tap(pack.buyButton.transform);
        YesNoDialog refused = null;
        GameSession.runUntil(() => (refused = Object.FindObjectOfType<YesNoDialog>()) != null && !refused.isHiding());
        tap(refused.transform.Find("YesButton"));
        GameSession.runUntil(() => store.selectedEventId == 1);
        frames(2);

        Assert.False(Object.FindObjectOfType<StoreSoulGemPage>().isHiding());
        Assert.Equal(soulGem - 50, server("soulGem"));
        Assert.Equal(coin + 5500, server("coin"));
    }

    // ---- set-up ----

    static void start()
    {
        GameSession.start();
        systemDialogs();
    }

    // Taps the box and types on the phone's keyboard.
    static void type(ExchangeSNDialog dialog, string text)
    {
        tap(dialog.inputBox.transform);
        frames(2);
        TouchScreenKeyboard.visible.submit(text);
        frames(2);
    }

    static void frames(int n)
    {
        int last = Time.frameCount + n;
        GameSession.runUntil(() => Time.frameCount >= last);
    }

    // A finger's tap at a screen point (the middle of the screen unless given).
    static void click(Vector2? at = null)
    {
        Input.press(at ?? new Vector2(Screen.width / 2f, Screen.height / 2f));
        frames(2);
        Input.release();
        frames(2);
    }

    static void tap(Transform button)
    {
        button.GetComponent<UIEventListener>().OnTap();
    }

    static int server(string field)
    {
        return (int)GameSession.member.tribe[field];
    }

    static JsonData serverTask(int taskId)
    {
        foreach (JsonData t in GameSession.member.tribe["tasks"]) if ((int)t["taskId"] == taskId) return t;
        return null;
    }

    // The member's missions on the server but the teaching ones (500 to 999).
    static int[] serverTasks()
    {
        List<int> ids = new List<int>();
        foreach (JsonData t in GameSession.member.tribe["tasks"]) if ((int)t["taskId"] >= 1000) ids.Add((int)t["taskId"]);
        return ids.ToArray();
    }

    // The camera and the system dialogs' prefabs as the game's scenes hold them.
    static void systemDialogs()
    {
        Screen.width = 1280;
        Screen.height = 720;
        Scenes.camera();
        Prefabs.systemDialogs();
    }
}

// The village's parts that the dinosaur dialogs use, as the SLG scene holds them: the managers
// (the tribe's zoo with its dino), the window and animation layers, and the dialog and animation
// prefabs those load.
static class DinoScene
{
    public static DinoDialogs dinoDialogs { get { return WindowManager.getRuntime().dinoDialogs; } }
    public static DinoLevelingDialog levelingDialog { get { return Object.FindObjectOfType<DinoLevelingDialog>(); } }

    public static void build()
    {
        DatabaseManager dbm = GameSession.dbm;
        CameraControl camera = CameraControl.getRuntime();
        camera.initialize();
        new GameObject("SLGgameManager").AddComponent<SLGgameManager>().enabled = false;

        TribalManager tribal = new GameObject("Managers").AddComponent<TribalManager>();
        tribal.initialize(dbm.tribeInfo, dbm.guildSummary);
        foreach (DinoDynamicInfoObject d in dbm.tribeInfo.dinos)
        {
            if (d.id != 1) continue;
            Zoo zoo = new GameObject("DinoZoo").AddComponent<Zoo>();
            zoo.enabled = false;
            zoo.dino = dino(d);
            tribal.zooManager.zoos.Add(zoo);
        }

        AnimationManager animations = new GameObject("AnimationLayer").AddComponent<AnimationManager>();
        animations.dinoLevelingAnim = animations.gameObject.AddComponent<DinoLevelingAnimation>();
        WindowManager windows = new GameObject("UILayer").AddComponent<WindowManager>();
        windows.center = camera.transform.Find("UIAnchors/Center");
        prefabs();
        animations.initialize();
    }

    // The menu dialogs on the window layer, with the exchange dialog.
    public static MenuDialogs menu()
    {
        WindowManager windows = WindowManager.getRuntime();
        GameObject go = Build.obj("MenuDialogs", windows.center);
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<UIEventListener>();
        windows.menuDialogs = go.AddComponent<MenuDialogs>();
        windows.menuDialogs.initialize();
        Resources.registerPrefab("UI/MenuDialog/ExchangeSNDialog", () =>
        {
            GameObject d = Engine.createPrefab("ExchangeSNDialog");
            ExchangeSNDialog dialog = d.AddComponent<ExchangeSNDialog>();
            dialog.exchangeTitleLabel = Build.textEx("Title", d.transform);
            dialog.lengthLabel = Build.label("Length", d.transform);
            GameObject box = Build.obj("InputBox", d.transform);
            Build.textEx("Content", box.transform);
            Build.art(Build.obj("Cursor", box.transform), 0.05f, 0.4f);
            box.AddComponent<BoxCollider2D>();
            box.AddComponent<UIEventListener>();
            dialog.inputBox = box.AddComponent<UIInputBox>();
            dialog.yesBtn = Prefabs.button("YesButton", d.transform);
            dialog.noBtn = Prefabs.button("NoButton", d.transform);
            return d;
        });
        return windows.menuDialogs;
    }

    // A dino in its zoo: its skeleton, HP and HP bar.
    static Dino dino(DinoDynamicInfoObject data)
    {
        GameObject go = new GameObject("Dino" + data.curSkin);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<SkeletonAnimation>();
        go.AddComponent<HPController>();
        bar(go.transform, "HPBar");
        Dino d = go.AddComponent<Dino>();
        d.initialize(GameSession.dbm.tribeInfo, data, GameSession.dbm.guildSummary);
        return d;
    }

    static void prefabs()
    {
        Resources.registerPrefab("UI/DinoDialog/DinoDialogs", () =>
        {
            GameObject go = Engine.createPrefab("DinoDialogs");
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<UIEventListener>();
            DinoDialogs dialogs = go.AddComponent<DinoDialogs>();
            dialogs.blocker = listener(go.transform, "Blocker").transform;
            return go;
        });
        Resources.registerPrefab("UI/DinoDialog/DinoLevelingDialog", () =>
        {
            GameObject go = Engine.createPrefab("DinoLevelingDialog");
            foreach (string side in new[] { "MergeDinoInfo(Before)", "MergeDinoInfo(After)" })
            {
                Transform info = Build.obj(side, go.transform).transform;
                Build.textEx("Name", info);
                foreach (string label in new[] { "Level", "XP", "HP", "DPS", "SoulLevel", "SoulXP" }) Build.label(label, info);
                bar(info, "XPBar");
                bar(info, "SoulXPBar");
            }
            UIButton confirm = Build.touchable<UIButton>("ConfirmButton", go.transform, 0f, -2f, 2f, 0.6f);
            Build.icon<UIIcon>("Coin", confirm.transform, -0.5f, 0f, 0.3f, 0.3f);
            Build.label("Label", confirm.transform);
            Build.textEx("Title", go.transform);
            Transform area = listener(go.transform, "TributeDinoArea").transform;
            Build.textEx("Hint1", Build.obj("ChooseDinoHint", area).transform);
            Build.textEx("Hint2", area.Find("ChooseDinoHint"));
            listener(go.transform, "ButtonCancel");
            listener(go.transform, "ButtonBack");
            DinoLevelingDialog dialog = go.AddComponent<DinoLevelingDialog>();
            dialog.targetDinoIcon = Build.art(Build.obj("TargetDino", go.transform), 1f, 1f);
            dialog.tributeDinoIcons = new SpriteRenderer[5];
            for (int i = 0; i < 5; i++) dialog.tributeDinoIcons[i] = Build.art(Build.obj("TributeDino" + i, area, i - 2f, 0f), 1f, 1f);
            dialog.tributeDinoHint = Build.icon<UIIcon>("TributeHint", area);
            return go;
        });
        Resources.registerPrefab("Animations/DinoLeveling/LevelingTributeAnimation", () =>
        {
            GameObject go = Engine.createPrefab("LevelingTributeAnimation");
            Build.art(Build.obj("Icon", go.transform), 1f, 1f);
            Build.skeleton("Spark", go.transform);
            go.AddComponent<LevelingTributeAnimation>();
            return go;
        });
        Resources.registerPrefab("Animations/DinoLeveling/XPbar", () =>
        {
            GameObject go = Engine.createPrefab("XPbar");
            Build.obj("Level", go.transform).AddComponent<ImageFloatText>();
            bar(go.transform, null, go);
            return go;
        });
        Resources.registerPrefab("Animations/DinoLeveling/DinoLevelingGodlight", () =>
        {
            GameObject go = Engine.createPrefab("DinoLevelingGodlight");
            go.AddComponent<DinoLevelingGodlight>().godlight = Build.art(Build.obj("Godlight", go.transform), 4f, 4f);
            return go;
        });
    }

    static GameObject listener(Transform parent, string name)
    {
        GameObject go = Build.obj(name, parent);
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<UIEventListener>();
        return go;
    }

    static HealthBar bar(Transform parent, string name, GameObject on = null)
    {
        GameObject go = on ?? Build.obj(name, parent);
        Build.art(Build.obj("Health", go.transform), 4f, 0.2f);
        Build.art(Build.obj("HealthLeft", go.transform, -2f), 0.1f, 0.2f);
        Build.art(Build.obj("HealthRight", go.transform, 2f), 0.1f, 0.2f);
        return go.AddComponent<HealthBar>();
    }
}

// The store's prefabs as the SLG scene loads them: the store dialog with its tabs and its pages
// (soul gems, coins) and the reward dialog; the pages ask with the player's system dialogs.
static class StoreScene
{
    public static SoulStoneExchangeDisplay coinPack(string itemId)
    {
        foreach (SoulStoneExchangeDisplay d in Object.FindObjectsOfType<SoulStoneExchangeDisplay>())
            if (d.infoObject != null && d.infoObject.itemId == itemId) return d;
        return null;
    }

    public static void prefabs()
    {
        Resources.registerPrefab("UI/StoreDialog/StoreDialogs", () =>
        {
            GameObject go = Engine.createPrefab("StoreDialogs");
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<UIEventListener>();
            StoreDialogs dialogs = go.AddComponent<StoreDialogs>();
            dialogs.storeDialog = storeDialog(go.transform);
            dialogs.storePromotionRewardInfoDialog = rewardDialog(go.transform);
            return go;
        });
    }

    static StoreDialog storeDialog(Transform parent)
    {
        StoreDialog d = Build.icon<StoreDialog>("StoreDialog", parent, 0f, 0f, 12f, 7f);
        UIScrollField tabs = Prefabs.scrollField("NavigationScrollField", d.transform, 2.5f, 6f);
        tabs.gameObject.AddComponent<StoreNavigationScrollAdder>().storeNavigationDisplayPrefab = tab().transform;
        StorePageField pages = Build.icon<StorePageField>("PageField", d.transform, 2f, 0f, 9f, 6f);
        pages.storeSoulGemPagePrefab = page<StoreSoulGemPage, SoulStoneShopScrollAdder>(soulGemPack()).transform;
        pages.storeCoinPagePrefab = page<StoreCoinPage, SoulStoneExchangeScrollAdder>(coinPack()).transform;
        listener(d.transform, "ButtonCancel");
        return d;
    }

    static StorePromotionRewardInfoDialog rewardDialog(Transform parent)
    {
        GameObject go = Build.obj("StorePromotionRewardInfoDialog", parent);
        go.AddComponent<BoxCollider2D>();
        Prefabs.scrollField("RewardScrollField", go.transform, 6f, 2f).gameObject.AddComponent<StorePromotionRewardInfoScrollAdder>();
        UIScrollField text = Prefabs.scrollField("TextScrollField", go.transform, 6f, 2f);
        Build.textEx("Hint", text.scrollContent.transform);
        text.gameObject.AddComponent<StorePromotionTextScrollAdder>();
        Build.textEx("Label", Build.obj("Title", go.transform).transform);
        Build.icon<UIIcon>("GetRewardPage", go.transform);
        Prefabs.button("ConfirmBtn", go.transform);
        listener(go.transform, "ButtonCancel");
        return go.AddComponent<StorePromotionRewardInfoDialog>();
    }

    // A store tab: its title, frame, "hot" badge and level badge.
    static GameObject tab()
    {
        GameObject go = Engine.createPrefab("StoreNavigationDisplay");
        Build.art(go, 2.4f, 0.8f);
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<UIEventListener>();
        Build.textEx("Title", go.transform);
        Build.icon<UIIcon>("UnchooseFrame", go.transform);
        UIIcon hot = Build.icon<UIIcon>("HotBG", go.transform);
        Build.icon<UIIcon>("Hot1", hot.transform);
        Build.icon<UIIcon>("Hot2", hot.transform);
        UIIcon lv = Build.icon<UIIcon>("LV", go.transform);
        Build.icon<UIIcon>("Digit", Build.icon<UIIcon>("Tens", lv.transform).transform);
        Build.icon<UIIcon>("Digit", lv.transform);
        go.AddComponent<StoreNavigationDisplay>();
        return go;
    }

    // A page holding a scroll field of its packs, made from the pack prefab.
    static GameObject page<P, A>(GameObject pack) where P : UIIcon where A : UIScrollFieldAdder
    {
        GameObject go = Engine.createPrefab(typeof(P).Name);
        P p = go.AddComponent<P>();
        A adder = Prefabs.scrollField("ScrollField", go.transform, 7f, 5f).gameObject.AddComponent<A>();
        StoreSoulGemPage gems = p as StoreSoulGemPage;
        StoreCoinPage coins = p as StoreCoinPage;
        if (gems != null)
        {
            gems.soulStoneShopScrollAdder = adder as SoulStoneShopScrollAdder;
            gems.soulStoneShopScrollAdder.soulStoneDisplayPrefab = pack.transform;
        }
        else
        {
            coins.soulStoneExchangeScrollAdder = adder as SoulStoneExchangeScrollAdder;
            coins.soulStoneExchangeScrollAdder.soulStoneExchangePrefab = pack.transform;
        }
        return go;
    }

    static GameObject coinPack()
    {
        GameObject go = Engine.createPrefab("SoulStoneExchangeDisplay");
        Build.art(go, 2f, 2.4f);
        SoulStoneExchangeDisplay d = go.AddComponent<SoulStoneExchangeDisplay>();
        d.coinAmount = Build.textEx("CoinAmount", go.transform);
        d.soulStoneAmount = Build.textEx("SoulStoneAmount", go.transform);
        d.buyButton = Prefabs.button("BuyButton", go.transform);
        return go;
    }

    static GameObject soulGemPack()
    {
        GameObject go = Engine.createPrefab("SoulStoneShopDisplay");
        Build.art(go, 2f, 2.4f);
        SoulStoneShopDisplay d = go.AddComponent<SoulStoneShopDisplay>();
        d.bonusBG = Build.icon<UIIcon>("BonusBG", go.transform);
        d.bonusTitle = Build.label("BonusTitle", go.transform);
        d.bonusTitle.gameObject.AddComponent<TextMeshEx>().textMesh = d.bonusTitle.GetComponent<TextMesh>();
        d.noBonusTitle = Build.label("NoBonusTitle", go.transform);
        d.amount = Build.textEx("Amount", go.transform);
        d.cost = Build.textEx("Cost", go.transform);
        d.buyButton = Prefabs.button("Buy", go.transform);
        return go;
    }

    static void listener(Transform parent, string name)
    {
        GameObject go = Build.obj(name, parent);
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<UIEventListener>();
    }
}
