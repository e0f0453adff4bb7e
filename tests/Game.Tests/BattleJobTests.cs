using System.Collections.Generic;
using GameServer;
using LitJson;
using Player;
using UnityEngine;
using Xunit;

// PvP, PvE with exploration, and the nation war, against the game server stand-in. The battle
// scene has no prefabs, so its start and end go through the DatabaseManager commands that
// PVPGameManager sends, with the values it sends; the dialogs' own checks are called where they
// stand alone, and the nation war tower runs as the village holds it.
public class BattleJobTests
{
    static DatabaseManager dbm { get { return GameSession.dbm; } }

    static int field(Member m, string key) { return JsonToValue.Int(m.tribe, key); }

    static JsonData dino(Member m) { return m.tribe["dinos"][0]; }

    // Another tribe of that nation and level, with coins to rob.
    static Member rival(int country, int level)
    {
        Member o = Server.state.create();
        Server.state.register(o, country, false);
        o.tribe["tribalLevel"] = level;
        o.tribe["coin"] = 1000;
        return o;
    }

    // The member's first dino in the tribe's zoo, so it may fight (DinoFilter.filterForBattle), at
    // this tribe level; the game reads the tribe again.
    static void readyToFight(int level)
    {
        Member me = GameSession.member;
        me.tribe["tribalLevel"] = level;
        JsonData zoo = me.tribe["dinoZoos"][0];
        zoo["dinoInZoo"] = (int)dino(me)["id"];
        dino(me)["dinoZooID"] = (int)zoo["id"];
        GameSession.run(dbm.readTribal());
    }

    // Until the commands sent without waiting (InformServerWithoutACK) are answered.
    static void settle()
    {
        GameSession.runUntil(() => dbm.commandQueue.firstWaitingCommand() == null && dbm.commandQueue.countExecutingCommand() == 0);
    }

    // PVPHouseCreateManger's damagePositionId at the end: the last defence building that fell, or
    // one past the highest when none did.
    static int fallenFrom(bool all)
    {
        int low = int.MaxValue, high = int.MinValue;
        foreach (HouseDynamicInfoObject h in dbm.enemyTribeInfo.houses)
        {
            if (!PVPHouseCreateManger.checkDefenceTowerType((HouseType)h.type)) continue;
            low = System.Math.Min(low, h.positionID);
            high = System.Math.Max(high, h.positionID);
        }
        return all ? low : high + 1;
    }

    static ConfirmDialog confirmDialog { get { return Object.FindObjectOfType<ConfirmDialog>(); } }

    // The village's nation war tower with the camera, and the camera filter, confirm dialog and
    // connecting splash it shows, as the SLG scene and their prefabs hold them.
    static NationWarTower nationWarTower()
    {
        Screen.width = 1280;
        Screen.height = 720;
        CameraControl camera = Scenes.camera();
        Build.speaker(camera.gameObject);
        camera.initialize();
        Prefabs.systemDialogs();
        Prefabs.village();

        // As ZooManager places it, beyond the zoos.
        NationWarTower tower = Object.Instantiate(Resources.Load<Transform>("NationWar/NationWarTower"), new Vector3(20f, 0f, 0f), Quaternion.identity).GetComponent<NationWarTower>();
        tower.initialize();
        return tower;
    }

    // What SaveGamePlay records for the replay: both sides, the presses and the result.
    static Dictionary<string, string> recording(bool won)
    {
        GameResultInfo result = new GameResultInfo { playerName = dbm.userInfo.name, gameResult = won, dinoSpriteID = dbm.tribeInfo.dinos[0].staticDataID };
        return new Dictionary<string, string> {
            { "seed", "1" },
            { "defenseInfo", JsonMapper.ToJson(dbm.enemyTribeInfo.ToObject()) },
            { "offensiveInfo", JsonMapper.ToJson(dbm.tribeInfo.ToObject()) },
            { "gameplay", "[]" },
            { "result", result.ToObject().ToJson() },
            { "randomList", "[1,2,3]" },
        };
    }

    [Fact]
    public void a_raid_robs_the_opponent_found_and_both_sides_log_it()
    {
        GameSession.start();
        Member me = GameSession.member;
        Member target = rival(me.country % 3 + 1, 6);

        // The code's own check: no dino in a zoo, none can fight.
        Assert.Equal((int)CombatModeSelectDialog.dinoStatus.None, CombatModeSelectDialog.getDinoStatus(dbm));
        readyToFight(6);
        Assert.Equal((int)CombatModeSelectDialog.dinoStatus.Confirm, CombatModeSelectDialog.getDinoStatus(dbm));

        // CombatModeSelectDialog → PvPDialogs.refreshOpponent(coins): the search costs level^1.5.
        int coin = field(me, "coin");
        GameSession.run(dbm.readRaidPvp((int)ResourceType.Coin));
        Assert.Equal(PvpModeSet.raid, dbm.pvpSetInfoObject.pvpMode);
        Assert.Equal(target.id, dbm.enemyTribeInfo.memberID);
        Assert.Equal(100, dbm.pvpSetInfoObject.totemCoin);
        Assert.Equal(coin - 15, field(me, "coin"));

        // PVPGameManager: the start uses an attempt and the dino's stamina (5 + level/2) ...
        int dinoID = dbm.tribeInfo.dinos[0].id;
        GameSession.run(dbm.startPvP(dinoID, new List<int> { 0, 0 }));
        long pvpID = dbm.pvpSetInfoObject.id;
        Assert.True(pvpID > 0);
        Assert.Equal(4, field(me, "pvpRaidNum"));
        Assert.Equal(95, (int)dino(me)["staminaBase"]);

        // ... the end: a win, every building fallen, the whole totem share robbed.
        GameSession.run(dbm.endPvP(pvpID, 1, 100, dinoID, 0.5f, fallenFrom(true), new List<PvPHouseCoinInfoObject>(), recording(true), new List<int> { -1, -2, -2 }));
        Assert.Equal(coin - 15 + 100, field(me, "coin"));
        Assert.Equal(900, field(target, "coin"));
        Assert.True(JsonToValue.Long(target.tribe, "lastRaidDefTime") > 0);
        Assert.True((bool)target.tribe["houses"][0]["damaged"]);

        // Back in the village: the log, the defender's log with its revenge, and the replay.
        GameSession.run(dbm.readPvpLogList());
        PvPlogSummaryInfoObject log = Assert.Single(dbm.pvpAttackerRaidLogs);
        Assert.Equal(1, log.result);
        Assert.Equal(100, log.atkAddCoin);
        Assert.False(log.canTryAgain);
        Assert.Equal(target.name, log.opponentName);
        JsonData defence = (JsonData)Assert.Single(target.raidLogs);
        Assert.Equal(3, (int)defence["revengeCost"]);
        GameSession.run(dbm.readReplay(log));
        Assert.True(log.isLoadReplayCorrect);
        Assert.Equal(target.id, dbm.replayInfo.defenseInfo.memberID);
        Assert.True(dbm.replayInfo.result.gameResult);
    }

    // A request as another member's game sends it.
    static JsonData send(Member m, string api, string request)
    {
        JsonData json = JsonMapper.ToObject(request);
        json["member"] = JsonMapper.ToObject("{\"id\":" + m.id + ",\"loginHash\":\"" + m.loginHash + "\"}");
        JsonData res = Api.answer(api, json.ToJson(), Server.state, GameSession.serverUrl);
        Assert.True((bool)res["isSuccess"], api + ": " + res["responseType"]["message"]);
        return res["data"];
    }

    // The tribe's first dino in its first zoo, so it may fight (DinoFilter.filterForBattle).
    static void inZoo(Member m)
    {
        JsonData zoo = m.tribe["dinoZoos"][0];
        zoo["dinoInZoo"] = (int)dino(m)["id"];
        dino(m)["dinoZooID"] = (int)zoo["id"];
    }

    // Raided twice before it comes back: entering its village (SLGgameManager) the member sees
    // the ghost fires that the raids' recordings placed and its defence report,
    // a row for each raid with what it took and the raider's level, whose revenge finds the
    // raider and scouts its tribe.
    [Fact]
    public void a_raided_tribe_gets_its_defence_report_and_ghost_fires()
    {
        Member raider = null;
        int pvpID = 0;
        Village.start(me =>
        {
            me.tribe["tribalLevel"] = 6;
            me.tribe["coin"] = 1000;
            inZoo(me);
            raider = rival(me.country % 3 + 1, 6);
            inZoo(raider);
            // Raided again once its shield is gone, by the raider grown a level.
            foreach (int level in new[] { 6, 7 })
            {
                raider.tribe["tribalLevel"] = level;
                me.tribe["lastRaidDefTime"] = 0;
                send(raider, "PvpAction/readRaidPvp", "{\"resourceType\":1}");
                pvpID = (int)send(raider, "PvpAction/startPvp", "{\"dinoId\":" + dino(raider)["id"] + ",\"peopleStaminaCost\":[0,0]}")["pvpId"];
                string process = JsonMapper.ToJson(new Dictionary<string, string> { { "GhostFires", "[-2.0,4.5,6.0]" } });
                send(raider, "PvpAction/endPvp", "{\"pvpSet\":{\"id\":" + pvpID + ",\"result\":1,\"totemCoin\":100,\"pvpprocess\":" + System.Text.Json.JsonSerializer.Serialize(process) + "}}");
            }
        });
        PvPNotificationDialog report = null;
        GameSession.runUntil(() => (report = Object.FindObjectOfType<PvPNotificationDialog>()) != null && !report.isHiding() && !report.animating);
        Assert.Equal(-2f, Object.FindObjectOfType<SLGBigGhostFire>().transform.position.x);
        Assert.Equal(4, Object.FindObjectsOfType<SLGghostfire>().Length);
        Assert.Equal(2, report.data.Count);
        Assert.Equal(pvpID, report.data[0].pvpID);
        PvPNotificationDisplay[] rows = report.GetComponentsInChildren<PvPNotificationDisplay>();
        Assert.Equal(new[] { "-90 7", "-100 6" }, System.Array.ConvertAll(rows, r => r.transform.Find("resultAmount").GetComponent<UILabel>().text + " " + r.transform.Find("AttackerLevel").GetComponent<UILabel>().text));

        // Its row's revenge button.
        report.GetComponentInChildren<PvPNotificationDisplay>().transform.Find("Revenge").GetComponent<UIEventListener>().OnTap();
        PvPOpponentSelectDialog opponent = WindowManager.getRuntime().pvpDialogs.pvpOpponentSelectDialog;
        GameSession.runUntil(() => !opponent.isHiding());
        Assert.Equal(PvpModeSet.raidRevenge, dbm.pvpSetInfoObject.pvpMode);
        Assert.Equal(raider.id, dbm.enemyTribeInfo.memberID);
    }

    // A start without attempts is refused (the dialog offers to buy one first); a lost raid may be
    // tried again once, for pvpRaidRefightCost soul gems.
    [Fact]
    public void a_raid_needs_an_attempt_and_a_lost_one_is_tried_again_once()
    {
        GameSession.start();
        Member me = GameSession.member;
        Member target = rival(me.country % 3 + 1, 6);
        readyToFight(6);
        me.tribe["pvpRaidNum"] = 0;
        me.tribe["pvpRaidNumLastAddTime"] = Api.now;
        int dinoID = dbm.tribeInfo.dinos[0].id;

        GameSession.run(dbm.readRaidPvp((int)ResourceType.Coin));
        DBCstartPvP start = new DBCstartPvP(dbm, dinoID, new List<int> { 0, 0 });
        dbm.commandQueue.push(start);
        GameSession.runUntil(() => start.executing == DBCommandBase.Status.completed);
        Assert.Equal((int)ResponseType.ErrorType.startPvPfailed, start.result.type);

        me.tribe["soulGem"] = 10;
        GameSession.run(dbm.buyPvpRaidNumber());
        settle();
        GameSession.run(dbm.readRank());
        Assert.Equal(1, dbm.tribeInfo.pvpRaidTimes);
        Assert.Equal(5, field(me, "soulGem"));
        GameSession.run(dbm.startPvP(dinoID, new List<int> { 0, 0 }));
        GameSession.run(dbm.endPvP(dbm.pvpSetInfoObject.id, 0, 0, dinoID, 0f, fallenFrom(false), new List<PvPHouseCoinInfoObject>(), recording(false), new List<int> { -1, -2, -2 }));
        Assert.False((bool)target.tribe["houses"][0]["damaged"]);

        GameSession.run(dbm.readPvpLogList());
        PvPlogSummaryInfoObject lost = Assert.Single(dbm.pvpAttackerRaidLogs);
        Assert.True(lost.canTryAgain);
        bool ok = false;
        GameSession.run(dbm.tryAgain(lost, x => ok = x));
        Assert.True(ok);
        Assert.Equal(PvpModeSet.raidTryAgain, dbm.pvpSetInfoObject.pvpMode);
        Assert.Equal(target.id, dbm.enemyTribeInfo.memberID);
        GameSession.run(dbm.startPvP(dinoID, new List<int> { 0, 0 }));
        Assert.Equal(2, field(me, "soulGem"));
        Assert.False((bool)((JsonData)Assert.Single(me.raidLogs))["canTryAgain"]);
    }

    // The nearest tribe in ranking points not protected; a win moves both sides' points by what
    // the opponent offered (today's, so the rank history's last day ends before it); the defender
    // is then protected.
    [Fact]
    public void a_rank_win_moves_both_sides_points_and_protects_the_defender()
    {
        GameSession.start();
        Member me = GameSession.member;
        Member near = rival(me.country % 3 + 1, 6), far = rival(me.country % 3 + 1, 6);
        me.tribe["rank"] = 100;
        near.tribe["rank"] = 140;
        far.tribe["rank"] = 900;
        readyToFight(6);
        int dinoID = dbm.tribeInfo.dinos[0].id;

        GameSession.run(dbm.readRankPvp());
        Assert.Equal(near.id, dbm.enemyTribeInfo.memberID);
        Assert.Equal(12, dbm.pvpSetInfoObject.winStandingsPoint);
        Assert.Equal(0, dbm.pvpSetInfoObject.totemCoin);
        int status = -1;
        GameSession.run(dbm.checkRankPvp(x => status = x));
        Assert.Equal(0, status);
        GameSession.run(dbm.startPvP(dinoID, new List<int> { 0, 0 }));
        GameSession.run(dbm.endPvP(dbm.pvpSetInfoObject.id, 1, 0, dinoID, 1f, fallenFrom(true), new List<PvPHouseCoinInfoObject>(), recording(true), new List<int> { -1, -2, -2 }));

        GameSession.run(dbm.readRank());
        Assert.Equal(112, dbm.tribeInfo.rank);
        Assert.Equal(4, dbm.tribeInfo.pvpRankTimes);
        Assert.Equal(128, field(near, "rank"));
        GameSession.run(dbm.readRankInfo());
        Assert.Equal(1, dbm.rankingHistory.atkWinCnt);
        Assert.Equal(100, dbm.rankingHistory.history[27].point);

        // Another opponent for soul gems: only the far one is left, then none at all.
        int soulGem = field(me, "soulGem");
        GameSession.run(dbm.readRankPvp());
        Assert.Equal(far.id, dbm.enemyTribeInfo.memberID);
        GameSession.run(dbm.resetRankPvp());
        Assert.Null(dbm.pvpSetInfoObject);
        Assert.Equal(soulGem, field(me, "soulGem"));
    }

    // The ranking dialog's prefab (MenuDialogs.rankingDialog) with what its code looks up: the
    // tabs' labels, the info text, the lists' and rewards' pages with the member's own row, and
    // the status page with a mark for each of the five tiers and its chart (6 by 3, a step of 100
    // points) with a line for each tier's threshold.
    static void rankingDialogPrefab()
    {
        List<string> children = new List<string> { "Info/ScrollField/Content/InfoIndex:TextMeshEx", "ButtonCancel:UIEventListener", "ButtonBack:UIEventListener",
            "rankingPage/rankingDialogScrollAdder:UIScrollField", "rewardPage/rankingRewardScrollAdder:UIScrollField" };
        foreach (string tab in new[] { "statusTabBtn", "allPlayerTabBtn", "countryTabBtn", "friendTabBtn", "refreshBtn" }) children.Add(tab + "/Label:TextMeshEx");
        foreach (string page in new[] { "rankingPage", "rewardPage" })
            foreach (string part in new[] { "TrophyIcon:SpriteRenderer", "Standings:UILabel", "RankPoint:UILabel", "CountryMark:SpriteRenderer", "Level:UILabel",
                "RealCountryMark:SpriteRenderer", "FBFriendIcon:UIIcon", "FriendIcon:UIIcon", "FBFriendTab:UIIcon", "FBFriendTab/FBName:TextMeshEx", "FBFriendTab/FriendName:TextMeshEx",
                "FriendTab:UIIcon", "FriendTab/FriendName:TextMeshEx" })
                children.Add(page + "/playerRankingDisplay/" + part);
        Prefabs.part<RankingDialog>("UI/MenuDialog/RankingDialog", d =>
        {
            Prefabs.scrollField("ScrollField", Build.obj("Info", d.transform).transform, 8f, 4f);
            d.rankStatusPage = Prefabs.sceneObject<RankStatusPage>("rankStatusPage", d.transform, p =>
            {
                p.tiermarks = new SpriteRenderer[5];
                p.tiermarkShadows = new UIIcon[5];
                p.tierScoreLbl = new UILabel[5];
                p.chart = Prefabs.sceneObject<RankingChart>("chart", p.transform, chart =>
                {
                    Build.art(chart.gameObject, 6f, 3f);
                    chart.stepY = 100;
                    chart.tierLines = new UIIcon[5];
                    chart.startPoints = new Transform[5];
                    chart.upperPoints = new Transform[5];
                    chart.lowerPoints = new Transform[5];
                });
                p.chart.tierLineColors = new Color[5];
            }, "RankBG/Title:TextMeshEx", "SpPanel/Title1:TextMeshEx", "SpPanel/Title2:TextMeshEx", "StandingBG/Title:TextMeshEx", "WinRateBG/Title:TextMeshEx",
                "harvestBtn/Label:TextMeshEx", "goToMarketBtn/Label:TextMeshEx", "tierInfo/InfoCloseBtn:UIEventListener", "tierBubble/Title:TextMeshEx",
                "tierBubble/Label:TextMeshEx", "atkBonusBubble/Label:TextMeshEx", "defBonusBubble/Label:TextMeshEx", "tiermarkHolder:UIEventListener",
                "atkBonusIcn:UIEventListener", "defBonusIcn:UIEventListener", "tiermarks0:UIEventListener", "tiermarks1:UIEventListener",
                "tiermarks2:UIEventListener", "tiermarks3:UIEventListener", "tiermarks4:UIEventListener");
        }, children.ToArray());
    }

    // The heights of the dots that the status page's chart drew, oldest first.
    static List<float> plotted(RankStatusPage page)
    {
        List<Transform> dots = new List<Transform>();
        foreach (Transform t in page.chart.transform) if (t.name == "Dot") dots.Add(t);
        dots.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        return dots.ConvertAll(t => t.localPosition.y);
    }

    // The village's ranking button opens the ranking dialog on its status page, whose chart plots
    // the points held at the end of each day and now, over 7, 14 and 28 days: flat for a new
    // member; once it is raided for rank on two days, they change on those days and carry forward
    // between them.
    [Fact]
    public void the_ranking_page_charts_the_points_held_at_each_days_end_over_7_14_and_28_days()
    {
        Village.start();
        Member me = GameSession.member;
        DinoScene.menu();
        rankingDialogPrefab();
        WindowManager.getRuntime().naviBars.slgSliderPanel.combatNaviBar.rankingBtn.GetComponent<UIEventListener>().OnTap();
        RankingDialog dialog = null;
        GameSession.runUntil(() => (dialog = Object.FindObjectOfType<RankingDialog>()) != null && !dialog.rankStatusPage.isHiding());
        RankStatusPage page = dialog.rankStatusPage;
        foreach (int scope in new[] { 7, 14, 28 })
        {
            if (scope > 7)
            {
                page.zoomOutBtn.GetComponent<UIEventListener>().OnTap();
                GameSession.runUntil(() => true); // the old dots go at the frame's end
            }
            List<float> flat = plotted(page);
            Assert.Equal(scope + 1, flat.Count);
            Assert.All(flat, y => Assert.Equal(flat[0], y));
        }

        // Raided for rank: lost twice five days ago, won two days ago (the records' times set back).
        me.tribe["tribalLevel"] = 5;
        me.tribe["rank"] = 100;
        Member raider = rival(me.country % 3 + 1, 5);
        raider.tribe["rank"] = 100;
        inZoo(raider);
        int[] results = { 1, 1, 0 }, daysAgo = { 5, 5, 2 };
        for (int i = 0; i < 3; i++)
        {
            me.tribe["lastRankDefTime"] = 0;
            send(raider, "PvpAction/readRankPvp", "{}");
            int pvpID = (int)send(raider, "PvpAction/startPvp", "{\"dinoId\":" + dino(raider)["id"] + ",\"peopleStaminaCost\":[0,0]}")["pvpId"];
            send(raider, "PvpAction/endPvp", "{\"pvpSet\":{\"id\":" + pvpID + ",\"result\":" + results[i] + "}}");
            Server.state.battles[pvpID - 1]["startTime"] = Api.now - daysAgo[i] * DatabaseManager.millisecondsPerDay;
        }

        // A minute on (the game's clock), the page's refresh button reads them: the days' ends
        // before those battles hold 100, after the two five days ago 81, after the last 92, as now.
        DatabaseManager.timeDiff += 61000;
        GameSession.runUntil(() => dialog.refreshBtn.enabled);
        dialog.refreshBtn.GetComponent<UIEventListener>().OnTap();
        GameSession.runUntil(() => plotted(page)[0] != plotted(page)[28]);
        int[] held = new int[29];
        for (int day = 0; day < 29; day++) held[day] = day < 23 ? 100 : day < 26 ? 81 : 92;
        Assert.Equal(held, dbm.rankingHistory.history.ConvertAll(h => h.point).ToArray());
        List<float> heights = plotted(page);
        for (int day = 1; day < 29; day++) Assert.Equal(System.Math.Sign(held[day] - held[day - 1]), System.Math.Sign(heights[day] - heights[day - 1]));
    }

    [Fact]
    public void a_stage_won_gives_its_stars_and_gifts_and_an_exploration_brings_back_its_finds()
    {
        GameSession.start();
        Member me = GameSession.member;
        readyToFight(1);

        // PvEcaveScene.selectStage: the frontier stage's opening is seen; PvEDialogs sets it up.
        Stage frontier = new Stage(dbm.tribeInfo.pveProgress);
        Assert.Equal("1-1-1", frontier.raw);
        GameSession.run(dbm.skipCurrentCutscene());
        settle();
        Assert.Equal(0, (int)me.tribe["pveStages"][0]);
        dbm.enemyTribeInfo = dbm.pveStageSettings[frontier.raw];
        dbm.pvpSetInfoObject = new PvPSetInfoObject(0, 0, frontier.raw, "-1", 0, 0, 0, 0, 0, 0, 0, 0, string.Empty, new PvPHouseCoinInfoObject[0],
            new ItemInfoObject[0], new ItemInfoObject[0], new ItemInfoObject[0], new ItemInfoObject[0], false);

        // PVPGameManager: start and end of the stage, won with 3 stars.
        int dinoID = dbm.tribeInfo.dinos[0].id;
        int coin = field(me, "coin"), soulGem = field(me, "soulGem");
        GameSession.run(dbm.startPvE(new Stage(dbm.pvpSetInfoObject.memberName).stageID, dinoID, new List<int> { 0, 0 }));
        Assert.Equal(1, dbm.pvpSetInfoObject.id);
        Assert.Equal(5, Assert.Single(dbm.pvpSetInfoObject.extraWinRewards).amount);
        Assert.Equal(2, dbm.pvpSetInfoObject.winRewards.Count);
        GameSession.run(dbm.endPvE(dbm.pvpSetInfoObject.id, 1, 3, 0, dinoID, 1f, new List<PvPHouseCoinInfoObject>(), new List<int> { -1, -2, -2 }));
        Assert.Equal(coin + 50, field(me, "coin"));
        Assert.Equal(soulGem + 5, field(me, "soulGem"));
        Assert.Equal(10, field(me, "tribalExp"));
        GameSession.run(dbm.readTribal());
        Assert.Equal(new List<int> { 3 }, dbm.tribeInfo.pveProgress);
        Assert.Equal("1-2-1", new Stage(dbm.tribeInfo.pveProgress).raw);

        // The code's own check: the exploration costs 10 stamina an hour; a dino with 5 is refused.
        Assert.Equal(10, dbm.getExploreStaminaCost(1));
        dino(me)["staminaBase"] = 5;
        GameSession.run(dbm.startExplore(1, dinoID, (int)ResourceType.Coin));
        Assert.Equal(-1, (int)dino(me)["discoverId"]);

        // SelectExploreModeDialog sends the dino out; HouseDialogs collects its finds.
        dino(me)["staminaBase"] = 95;
        GameSession.run(dbm.startExplore(1, dinoID, (int)ResourceType.Coin));
        Assert.Equal(1, (int)dino(me)["discoverId"]);
        Assert.Equal(85, (int)dino(me)["staminaBase"]);
        ItemInfoObject[] finds = new ItemInfoObject[0];
        GameSession.run(dbm.endExplore(1, dinoID, x => finds = x));
        Assert.Null(finds); // not yet back
        dino(me)["startDiscoverTime"] = Api.now - 3600000;
        coin = field(me, "coin");
        GameSession.run(dbm.endExplore(1, dinoID, x => finds = x));
        Assert.Equal((int)DatabaseManager.ItemType.growingHerb1, finds[0].type);
        Assert.Contains(finds, f => f.type == (int)DatabaseManager.ItemType.coin && f.amount == 100);
        Assert.Equal(coin + 100, field(me, "coin"));
        Assert.Equal(-1, (int)dino(me)["discoverId"]);
        Assert.Equal(1, (int)me.tribe["discovery"][0]["exp"]);
    }

    [Fact]
    public void a_nation_war_station_fought_scores_for_the_member_and_its_nation()
    {
        GameSession.start(1);
        Member me = GameSession.member;
        Member[] foes = { rival(2, 10), rival(3, 10), rival(2, 12) };
        readyToFight(14);
        int dinoID = dbm.tribeInfo.dinos[0].id;
        NationWarTower tower = nationWarTower();

        // The code's own check (NationWarTower): below tribe level 15 the war stays closed, and
        // the server refuses its opponents too.
        tower.GetComponent<UIEventListener>().OnTap();
        GameSession.runUntil(() => confirmDialog != null && !confirmDialog.isHiding());
        Assert.Equal(dbm.localeString("dialogs", "nationWar", "towerLevelLimit"), confirmDialog.label.text);
        confirmDialog.okBtn.GetComponent<UIEventListener>().OnTap();
        GameSession.run(dbm.readNationWarList(1, false));
        Assert.Null(dbm.nationWarOpponentSummaries[0]);
        Assert.Null(dbm.nationWarStatus);

        // At 15 the tower reads the war's status and leaves for the war's scene.
        me.tribe["tribalLevel"] = 15;
        GameSession.run(dbm.readTribal());
        tower.GetComponent<UIEventListener>().OnTap();
        GameSession.runUntil(() => LoadingScreen.nxtScene == "NationWar");
        Assert.Equal(0, dbm.nationWarStatus.nationWarTimes);
        Assert.Equal(6, dbm.nationWarStatus.scores.Length);
        GameSession.run(dbm.readNationWarList(1, false));
        Assert.All(dbm.nationWarOpponentSummaries, s => Assert.Equal(PvpModeSet.nationWar, s.pvpMode));
        long[] opponents = dbm.nationWarOpponentTribes.ConvertAll(t => t.memberID).ToArray();
        Assert.All(opponents, id => Assert.Contains(foes, f => f.id == id));

        // NationWarDialogs' auto attack: two of three won give 3 points to the member and nation 1.
        GameSession.run(dbm.endNationWar(1, opponents, new[] { dinoID, dinoID, dinoID }, new[] { 1, 1, -1 }, true));
        settle();
        GameSession.run(dbm.readNationWarStatus());
        Assert.Equal(1, dbm.nationWarStatus.nationWarTimes);
        Assert.Equal(2, dbm.nationWarStatus.wins);
        Assert.Equal(3, dbm.nationWarStatus.rankingPoints);
        Assert.Equal(new[] { 3, 0, 0 }, dbm.nationWarStatus.scores[1]);
        Assert.Equal(1, dbm.nationWarStatus.nationStandings[0]);

        GameSession.run(dbm.getNationWarRankingList());
        Assert.Equal(me.id, dbm.nationWarRankingList[0][1].memeberID);
        Assert.Equal(1, dbm.nationWarRankingList[0][1].standingsPoint);
        Assert.Equal(3, dbm.nationWarRankingList[0][1].ranking);
    }
}
