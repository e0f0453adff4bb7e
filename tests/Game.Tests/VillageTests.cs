using System.Collections.Generic;
using LitJson;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The village as the player builds the SLG scene (player/Scenes.cs, Prefabs.village): the game's
// own SLGgameManager and TribeCreator put the tribe together, background and all.
static class Village
{
    public static TribalManager tribalManager;
    public static SLGHouseManager slgHouseManager { get { return tribalManager.GetComponent<SLGHouseManager>(); } }
    public static HouseManager houseManager { get { return tribalManager.houseManager; } }

    public static ChooseBuildingDisplay card(ChooseBuildingDialog dialog, HouseType type)
    {
        foreach (ChooseBuildingDisplay d in dialog.GetComponentsInChildren<ChooseBuildingDisplay>()) if (d.type == type) return d;
        return null;
    }

    // A signed-in game (GameSession) in its village, once TribeCreator is done. The prefabs come
    // first: the game caches what it loaded while signing in. before sets the member's state on
    // the server, which the game then reads again.
    public static TribalManager start(System.Action<GameServer.Member> before = null)
    {
        Prefabs.systemDialogs();
        Prefabs.village();
        GameSession.start();
        if (before != null)
        {
            before(GameSession.member);
            GameSession.run(GameSession.dbm.readTribal());
        }
        Program.setUp();
        return enter();
    }

    // Loads the village scene, as each start does with what the game has read, until TribeCreator
    // is done.
    public static TribalManager enter()
    {
        SceneManager.LoadScene("SLG");
        GameObject managers = null;
        GameSession.runUntil(() => (managers = GameObject.Find("Managers")) != null && managers.GetComponent<SLGtribalManager>() != null
            && UnityEngine.Object.FindObjectOfType<TribeCreator>() == null);
        tribalManager = managers.GetComponent<TribalManager>();
        return tribalManager;
    }

    // The arrival that waits by the stop sign, dragged up and to the right as a finger would and
    // held still past the drag's 8-frame route before lifting, so the lift throws nothing and
    // AIenterTribe houses it; returns it once housed.
    public static Villager dragArrivalHome(SLGpeopleManager arrivals)
    {
        GameSession.runUntil(() => arrivals.newPeople != null && !arrivals.newPeople.slgPeople.slgDrager.dragLock);
        Villager newcomer = arrivals.newPeople;
        Vector3 at = Camera.main.WorldToScreenPoint(newcomer.slgPeople.transform.position);
        Input.press(at);
        int frame = Time.frameCount;
        GameSession.runUntil(() => Time.frameCount == frame + 5);
        Input.press(at + new Vector3(30, 30, 0));
        frame = Time.frameCount;
        GameSession.runUntil(() => Time.frameCount == frame + 20);
        Input.release();
        GameSession.runUntil(() => arrivals.newPeople == null);
        return newcomer;
    }

    // Once the village has faded in (past the dialogs it opens on entry), the window layer gets
    // its menu dialogs, as the scene holds them.
    public static MenuDialogs menuDialogs()
    {
        Collider2D fader = CameraControl.getRuntime().GetComponentInChildren<CameraFader>().GetComponent<Collider2D>();
        GameSession.runUntil(() => !fader.enabled);
        return DinoScene.menu();
    }
}

public class VillageTests
{
    static DatabaseManager dbm { get { return GameSession.dbm; } }
    static JsonData tribe { get { return GameSession.member.tribe; } }

    static void settle()
    {
        GameSession.runUntil(() => dbm.commandQueue.firstWaitingCommand() == null && dbm.commandQueue.countExecutingCommand() == 0);
    }

    static JsonData serverHouse(int id)
    {
        foreach (JsonData h in tribe["houses"]) if ((int)h["id"] == id) return h;
        return null;
    }

    // Answers the open yes/no dialog with its Yes button.
    static void answerYes()
    {
        YesNoDialog dialog = null;
        GameSession.runUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<YesNoDialog>()) != null && dialog.result == -1 && !dialog.isHiding());
        dialog.yes(null);
    }

    [Fact]
    public void village_plot_is_bought_built_on_and_upgraded()
    {
        Village.start();
        TribalInfoObject mine = dbm.tribeInfo;
        int coin = mine.coin;

        // The expansion sign buys the next plot for coins, once when tapped again during its pan.
        GameSession.runUntil(() => Time.frameCount > 3);
        Village.houseManager.expandSign.expand(null);
        Village.houseManager.expandSign.expand(null);
        answerYes();
        GameSession.runUntil(() => Village.houseManager.getHouseByPositionID(2) != null);
        settle();
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<YesNoDialog>(), d => !d.isHiding());
        Tower plot = Village.houseManager.getHouseByPositionID(2);
        Assert.Equal((int)HouseType.space, plot.type);
        Assert.Equal(coin - 200, mine.coin);
        Assert.Equal(coin - 200, (int)tribe["coin"]);
        Assert.Equal((int)HouseType.space, (int)serverHouse(plot.id)["type"]);
        Assert.Equal(20, (int)tribe["tribalExp"]);

        // Choosing what to build: a wall needs more stone than the tribe has, an arrow tower not.
        ChooseBuildingDialog choose = new GameObject("HouseDialogs").AddComponent<HouseDialogs>().chooseBuildingDlg;
        choose.open(false);
        Village.card(choose, HouseType.wall).tap(null);
        Assert.Equal(ChooseBuildingDisplay.notEnoughResources, choose.availableType);
        Village.card(choose, HouseType.arrowTower).tap(null);
        Assert.Equal(ChooseBuildingDisplay.ok, choose.availableType);

        // Built at once (the game starts it with no build time left), then finished by its overlay.
        Tower arrow = Village.slgHouseManager.startBuilding(Village.slgHouseManager.getSLGTower(plot), choose.result);
        Assert.Equal(100 - 80, mine.wood);
        GameSession.runUntil(() => arrow.profitType == (int)DatabaseManager.ProfitType.coin);
        settle();
        JsonData built = serverHouse(arrow.id);
        Assert.Equal((int)HouseType.arrowTower, (int)built["type"]);
        Assert.Equal((int)DatabaseManager.ProfitType.coin, (int)built["profitType"]);
        Assert.Equal(20, (int)tribe["wood"]);
        Assert.Equal(40, (int)tribe["tribalExp"]);

        Tower upgraded = null;
        GameSession.run(Village.slgHouseManager.upgradeHouse(Village.slgHouseManager.getSLGTower(arrow), t => upgraded = t));
        Assert.Equal(2, upgraded.level);
        Assert.Equal(2, (int)built["level"]);
        Assert.Equal(mine.wood, (int)tribe["wood"]);
        Assert.Equal(mine.stone, (int)tribe["stone"]);
        Assert.Equal((int)built["photoID"], upgraded.photoID);

        // A tower whose building ends half an hour from now (on both sides) is finished at once
        // for the soul gems of its time left, the price the server asks too.
        long end = DatabaseManager.now + 30 * 60 * 1000;
        upgraded.profitType = (int)DatabaseManager.ProfitType.constructing;
        upgraded.profitStartTime = end;
        built["profitType"] = (int)DatabaseManager.ProfitType.constructing;
        built["profitStartTime"] = end;
        int soulGem = mine.soulGem;
        GameSession.run(Village.slgHouseManager.speedUpBuilding(Village.slgHouseManager.getSLGTower(upgraded)));
        Assert.Equal(soulGem - 5, mine.soulGem);
        Assert.Equal(soulGem - 5, (int)tribe["soulGem"]);
        Assert.Equal((int)DatabaseManager.ProfitType.coin, (int)built["profitType"]);
    }

    // A tower's defenders as TowerEditPage.dataWriteback saves them: only the slots the tribe
    // level opens are sent, and the server keeps the others empty.
    [Fact]
    public void a_towers_defenders_are_saved()
    {
        Village.start();
        Tower tower = Village.houseManager.getHouseByPositionID(1);
        tower.peopleInHouse.Add(1);
        serverHouse(tower.id)["peopleInHouse"].Add(1);
        tower.defendedAreaPeopleSequence.Clear();
        tower.defendedAreaPeopleSequence.AddRange(new[] { 1, -1, -1, -1, -1 });

        ResponseType response = null;
        GameSession.run(dbm.changeDefendedAreaPeopleSequence(tower, x => response = x));
        Assert.True(response.isSuccess);
        Assert.Equal(new[] { 1, -1, -1, -1, -1 }, serverHouse(tower.id)["defendedAreaPeopleSequence"].IntArray());
    }

    // A tower's next living slot, below its tribe level, opened for its early price in soul gems
    // as the tower edit dialog's unlock slot opens it.
    [Fact]
    public void a_house_slot_is_opened_early_for_soul_gems()
    {
        Village.start();
        Tower tower = Village.houseManager.getHouseByPositionID(1);
        LivingAreaRequirement next = dbm.livingAreaRequirements[(HouseType)tower.type][tower.dynamicData.livingAreaSize + 1];
        Assert.True(dbm.tribeInfo.tribalLevel < next.requiredTribalLv);

        GameSession.run(dbm.addHouseLiveArea(tower.id));
        dbm.tribeInfo.soulGem -= next.earlyAccessRequiredSoulgem;
        tower.dynamicData.livingAreaSize++;
        settle();
        Assert.Equal(tower.dynamicData.livingAreaSize, (int)serverHouse(tower.id)["livingAreaSize"]);
        Assert.Equal(dbm.tribeInfo.soulGem, (int)tribe["soulGem"]);
    }

    // A villager of each profession that lives in the gathering camp, the apiary or a defence
    // tower comes as the Maiasaura's candidate (readPeopleCandidate) and is housed as AIenterTribe
    // houses it, in a house of its own type; the tower's two defenders (TowerEditPage's first two
    // slots, open at tribe level 3) are saved.
    [Fact]
    public void villagers_of_the_camp_the_apiary_and_a_tower_are_housed_and_two_defend_it()
    {
        Village.start(m => { m.tribe["tribalLevel"] = 3; m.tribe["houses"][0]["livingAreaSize"] = 2; });
        SLGpeopleManager arrivals = Village.tribalManager.GetComponent<SLGpeopleManager>();
        People.Profession[] professions = { People.Profession.lumberjack, People.Profession.miner, People.Profession.beekeeper,
            People.Profession.boulderThrower, People.Profession.boulderThrower };
        HouseType[] homes = { HouseType.gatheringCamp, HouseType.gatheringCamp, HouseType.apiary, HouseType.voodooTower, HouseType.voodooTower };
        List<int> defenders = new List<int>();
        for (int i = 0; i < professions.Length; i++)
        {
            DBCreadPeopleCandidate.Result candidate = null;
            GameSession.run(dbm.readPeopleCandidate(professions[i], x => candidate = x));
            People newcomer = candidate.people;
            newcomer.rollAName(newcomer.gender);
            House home = Village.houseManager.livingPlaces.Find(h => h.type == (int)newcomer.livesIn && h.peopleInHouse.Count < h.maxCapacity);
            Assert.Equal((int)homes[i], home.type);
            GameSession.run(dbm.peopleSetHouse(newcomer, home.id));
            arrivals.addPeople(newcomer);
            Assert.True(Village.slgHouseManager.movePeople(newcomer, home));
            Assert.Contains(newcomer.id, new List<int>(serverHouse(home.id)["peopleInHouse"].IntArray()));
            if (newcomer.type == People.Type.defender) defenders.Add(newcomer.id);
        }

        Tower tower = Village.houseManager.getHouseByPositionID(1);
        Assert.Equal(defenders, tower.peopleInHouse);
        tower.defendedAreaPeopleSequence.Clear();
        tower.defendedAreaPeopleSequence.AddRange(new[] { defenders[0], defenders[1], -1, -1, -1 });
        ResponseType response = null;
        GameSession.run(dbm.changeDefendedAreaPeopleSequence(tower, x => response = x));
        Assert.True(response.isSuccess);
        Assert.Equal(new[] { defenders[0], defenders[1], -1, -1, -1 }, serverHouse(tower.id)["defendedAreaPeopleSequence"].IntArray());
    }

    [Fact]
    public void villager_arrives_is_housed_and_banished()
    {
        Village.start();
        SLGpeopleManager arrivals = Village.tribalManager.GetComponent<SLGpeopleManager>();
        int count = dbm.tribeInfo.people.Count;

        // The Maiasaura brings a candidate; the player drags it from where it stands into a house.
        arrivals.setMoveInPeopleParameters(1f, 0f, 0.5f);
        arrivals.resumeMoveInPeople();
        Villager newcomer = Village.dragArrivalHome(arrivals);
        settle();

        People housed = newcomer.data;
        Assert.Equal(count + 1, dbm.tribeInfo.people.Count);
        Assert.Contains(housed, dbm.tribeInfo.people);
        JsonData server = null;
        foreach (JsonData p in tribe["people"]) if ((int)p["id"] == housed.id) server = p;
        Assert.NotNull(server);
        Assert.Equal((int)housed.profession, (int)server["profession"]);
        Assert.Equal(housed.nickname, (string)server["nickname"]);
        House home = Village.houseManager.getHouseByPeople(housed.id);
        Assert.Equal((int)housed.livesIn, home.type);
        Assert.Contains(housed.id, Village.houseManager.livingPlaces.Find(h => h.id == home.id).peopleInHouse);
        JsonData serverHome = serverHouse(home.id);
        Assert.Contains(housed.id, new List<int>(serverHome["peopleInHouse"].IntArray()));

        // Banished: out of the village and off the server.
        Assert.True(Village.slgHouseManager.movePeople(housed, null));
        settle();
        Assert.Equal(count, dbm.tribeInfo.people.Count);
        Assert.Equal(count, tribe["people"].Count);
        Assert.DoesNotContain(housed.id, new List<int>(serverHouse(home.id)["peopleInHouse"].IntArray()));

        // A name the word filter refuses (the status dialog keeps the old one) is refused by the
        // server too.
        People worker = dbm.tribeInfo.people.Find(p => p.id == 2);
        Assert.False(WordFilter.isValid("shit head"));
        string name = worker.nickname;
        worker.nickname = "shit head";
        GameSession.run(dbm.updatePeopleNickname(worker));
        settle();
        Assert.Equal(name, (string)tribe["people"][1]["nickname"]);
    }

    // The gathering camp's lumberjack and miner bring wood and stone, the apiary's beekeeper
    // honey, and an exhausted villager gets its stamina back in the healing shrine's slot.
    [Fact]
    public void the_camp_gives_wood_and_stone_the_apiary_honey_and_the_shrine_stamina()
    {
        GameSession.start();
        JsonData people = tribe["people"];
        foreach (People.Profession worker in new[] { People.Profession.lumberjack, People.Profession.miner, People.Profession.beekeeper })
        {
            JsonData p = JsonMapper.ToObject(people[1].ToJson());
            p["id"] = people.Count + 1;
            p["profession"] = (int)worker;
            people.Add(p);
        }
        people[0]["stamina"] = 0;
        GameSession.run(dbm.readTribal());

        var work = new[] { (121, People.Profession.lumberjack, DatabaseManager.ItemType.wood),
            (121, People.Profession.miner, DatabaseManager.ItemType.stone), (131, People.Profession.beekeeper, DatabaseManager.ItemType.honey),
            (141, People.Profession.grunt, DatabaseManager.ItemType.coin) };
        foreach (var (slot, profession, resource) in work)
        {
            People villager = dbm.tribeInfo.people.Find(p => p.profession == profession);
            int held = (int)tribe[resource.ToString()];
            GameSession.run(dbm.startProduceResource(slot, villager.id, (int)ResourceType.Coin));
            tribe["produceResource"][0]["startProduceTime"] = DatabaseManager.now - dbm.produceSetting[slot].produceTime - 1000;
            ItemInfoObject product = null;
            GameSession.run(dbm.harvestProduceResource(slot, x => { }, y => product = y, z => { }));
            Assert.Equal(0, tribe["produceResource"].Count);
            if (TribalInfoObject.isInHealingShrine(slot)) continue;
            Assert.Equal((int)resource, product.type);
            Assert.True(product.amount > 0);
            Assert.Equal(held + product.amount, (int)tribe[resource.ToString()]);
        }
        Assert.Equal((int)people[0]["maxStamina"], (int)people[0]["stamina"]);
        GameSession.run(dbm.readTribal());
        Assert.Equal(dbm.tribeInfo.people[0].maxStamina, dbm.tribeInfo.people[0].stamina);

        // Collected in the shrine dialog's slot: while the server still heals him (begun now
        // there, done here as after a refused speed-up) the harvest is refused and he stays
        // exhausted in the slot; once done there too, he gets his stamina back.
        Prefabs.village();
        Prefabs.part<HealingShrineDialog>("UI/HouseDialog/HealingShrineDialog", d =>
        {
            d.patientList = Prefabs.scrollField("patientList", d.transform, 8f, 2f).gameObject.AddComponent<HealingShrineScrollAdder>();
            d.slotDisplays = new[] { Prefabs.sceneObject<HealingShrineSlotDisplay>("slot", d.transform,
                s => s.patient = UnityEngine.Object.Instantiate(Resources.Load<Transform>("People/People")).GetComponent<Villager>()) };
        }, "TitleBar/Title:TextMeshEx", "ButtonCancel:UIEventListener", "ButtonBack:UIEventListener", "npc:SkeletonAnimation", "npc:BoxCollider2D");
        HealingShrineDialog shrine = new GameObject("HouseDialogs").AddComponent<HouseDialogs>().healingShrineDialog;
        HealingShrineSlotDisplay display = shrine.slotDisplays[0];
        People grunt = dbm.tribeInfo.people[0];
        people[0]["stamina"] = 0;
        grunt.consumeStamina(grunt.stamina);
        GameSession.run(dbm.startProduceResource(141, grunt.id, (int)ResourceType.Coin));
        dbm.tribeInfo.produceDataList.Add(141, new ProduceData(141, grunt.id, 0));
        shrine.open(false);
        foreach (bool done in new[] { false, true })
        {
            if (done) tribe["produceResource"][0]["startProduceTime"] = DatabaseManager.now - dbm.produceSetting[141].produceTime - 1000;
            display.collectCollider.OnTap();
            settle();
            int frame = Time.frameCount;
            GameSession.runUntil(() => Time.frameCount > frame + 1);
            Assert.Equal(done ? grunt.maxStamina : 0, grunt.stamina);
            Assert.Equal(done, display.isIdling());
            Assert.Equal(!done, dbm.tribeInfo.produceDataList.ContainsKey(141));
        }
    }

    [Fact]
    public void tower_coins_and_produce_are_harvested()
    {
        Village.start();
        TribalInfoObject mine = dbm.tribeInfo;
        int coin = mine.coin;

        // The first tower has stood long enough to be full: a tap on its coin bubble takes them.
        Tower tower = Village.houseManager.getHouseByPositionID(1);
        int full = tower.profitLimit;
        Village.slgHouseManager.getSLGTower(tower).harvest(null);
        GameSession.runUntil(() => mine.coin != coin);
        settle();
        Assert.Equal(coin + full, mine.coin);
        Assert.Equal(coin + full, (int)tribe["coin"]);
        Assert.Equal(0, (int)serverHouse(tower.id)["profit"]);

        // A hunter goes to work in the farmhouse's first slot, as the produce page sends him.
        People hunter = mine.people.Find(p => p.profession == People.Profession.hunter);
        ProduceSetting slot = dbm.produceSetting[111];
        GameSession.run(dbm.startProduceResource(111, hunter.id, (int)ResourceType.Coin));
        mine.produceDataList.Add(111, new ProduceData(111, hunter.id, DatabaseManager.now));
        Assert.Equal(coin + full - slot.coinCost, (int)tribe["coin"]);
        Assert.Equal(hunter.id, (int)tribe["produceResource"][0]["peopleId"]);

        // Done once the slot's time has passed (here: begun that long ago on both sides).
        long begun = DatabaseManager.now - slot.produceTime - 1000;
        tribe["produceResource"][0]["startProduceTime"] = begun;
        mine.produceDataList[111].startProduceTime = begun;
        int stamina = -1;
        ItemInfoObject meat = null;
        GameSession.run(dbm.harvestProduceResource(111, x => stamina = x, y => meat = y, z => { }));
        Assert.Equal(slot.productRates[slot.productRates.Count - 1].staminaCost, stamina);
        Assert.Equal((int)DatabaseManager.ItemType.meat, meat.type);
        Assert.Equal(Mathf.CeilToInt(hunter.productivity * slot.productRates[slot.productRates.Count - 1].rate), meat.amount);
        Assert.Equal(mine.meat + meat.amount, (int)tribe["meat"]);
        Assert.Equal(hunter.stamina - stamina, (int)tribe["people"][1]["stamina"]);
        Assert.Equal(0, tribe["produceResource"].Count);

        // Too tired for the slot's lowest rate: the slot stays empty.
        tribe["people"][1]["stamina"] = slot.productRates[0].staminaCost - 1;
        GameSession.run(dbm.startProduceResource(111, hunter.id, (int)ResourceType.Coin));
        Assert.Equal(0, tribe["produceResource"].Count);
    }

    // A produce slot finished at once for the soul gems of its time left
    // (ProduceSlotDisplay.speedUpProduce), then harvested.
    [Fact]
    public void a_produce_slot_is_sped_up_for_soul_gems()
    {
        GameSession.start();
        People hunter = dbm.tribeInfo.people.Find(p => p.profession == People.Profession.hunter);
        GameSession.run(dbm.startProduceResource(111, hunter.id, (int)ResourceType.Coin));
        int cost = DatabaseManager.speedUpSoulGemRate(System.TimeSpan.FromMilliseconds(dbm.produceSetting[111].produceTime));
        int soulGem = (int)tribe["soulGem"];

        GameSession.run(dbm.speedUpProduceResource(111, cost));
        Assert.Equal(soulGem - cost, (int)tribe["soulGem"]);
        ItemInfoObject meat = null;
        GameSession.run(dbm.harvestProduceResource(111, x => { }, y => meat = y, z => { }));
        Assert.Equal((int)DatabaseManager.ItemType.meat, meat.type);
        Assert.Equal(0, tribe["produceResource"].Count);
    }

    // The zoo dialog's choice (HouseDialogs): the dino moves in, made from its skin's bundle.
    [Fact]
    public void dino_moves_into_a_zoo_in_its_skin()
    {
        Village.start();
        Zoo zoo = Village.tribalManager.zooManager.zoos[0];
        DinoDynamicInfoObject rex = dbm.tribeInfo.dinos[0];
        GameSession.run(zoo.moveInDino(rex.id));
        settle();
        Assert.Equal(rex.curSkin, zoo.dino.curSkin);
        Assert.Equal(zoo.id, (int)tribe["dinos"][0]["dinoZooID"]);
        Assert.Equal(rex.id, (int)tribe["dinoZoos"][0]["dinoInZoo"]);
    }

    [Fact]
    public void tribe_levels_up_only_with_the_experience_for_it()
    {
        GameSession.start();
        int needed = dbm.expLimit[2];
        tribe["tribalExp"] = needed - 1;
        GameSession.run(dbm.upTribalLv());
        Assert.Equal(1, (int)tribe["tribalLevel"]);

        tribe["tribalExp"] = needed + 5;
        GameSession.run(dbm.upTribalLv());
        Assert.Equal(2, (int)tribe["tribalLevel"]);
        Assert.Equal(5, (int)tribe["tribalExp"]);
    }

    // The totem takes the look of a species in the dino book (ChangeTotemSkinPage.setSelected).
    [Fact]
    public void the_totem_takes_a_species_of_the_dino_book()
    {
        GameSession.start();
        GameSession.member.dinoBook.Add(3);
        GameSession.run(dbm.readDinoBook());
        Assert.True(dbm.dinoBookList[3]);

        dbm.tribeInfo.photoID_Totem = 3;
        GameSession.run(dbm.upTotem());
        settle();
        Assert.Equal(3, (int)tribe["totem"]);
    }

    // In the village: a tribe just short of the next level buys a plot at the expansion sign, whose
    // experience (on both sides) completes it; the village levels the tribe up and shows the
    // level-up dialog, and once that is confirmed the tribe can level up again.
    [Fact]
    public void tribe_levels_up_in_the_village_with_its_dialog_and_again_after_it()
    {
        Village.start();
        SLGgameManager game = SLGgameManager.getRuntime();
        int plotExp = dbm.eventExp[(int)DatabaseManager.EventType.createSpace];
        for (int level = 2; level <= 3; level++)
        {
            dbm.tribeInfo.tribalExp = dbm.expLimit[level] - plotExp;
            tribe["tribalExp"] = dbm.expLimit[level] - plotExp;
            Village.houseManager.expandSign.expand(null);
            answerYes();
            TribeLevelUpDialog dialog = null;
            GameSession.runUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<TribeLevelUpDialog>()) != null && !dialog.isHiding());
            Assert.Equal(level, dbm.tribeInfo.tribalLevel);
            Assert.Equal(level, (int)tribe["tribalLevel"]);
            Assert.Equal(0, (int)tribe["tribalExp"]);
            // Tapped until it closes: taps during its animations don't count.
            UIEventListener confirm = dialog.transform.Find("Confirm").GetComponent<UIEventListener>();
            GameSession.runUntil(() => { confirm.OnTap(); return dialog.isHiding(); });
            GameSession.runUntil(() => !game.isLeveling);
        }
    }

    [Fact]
    public void towers_swap_plots_only_among_their_own_and_repairs_cost_wood_stone_and_stamina()
    {
        GameSession.start();
        var plot = new HouseDynamicInfoObject { positionID = 2 };
        GameSession.run(dbm.createSpace(plot, (int)DatabaseManager.PayType.Coin));
        dbm.tribeInfo.houses.Add(plot);

        // The layout as TowerMoveDialog leaves it: the first tower and the plot change places.
        dbm.tribeInfo.houses.Find(h => h.id == 1).positionID = 2;
        plot.positionID = 1;
        GameSession.run(dbm.moveHouse());
        settle();
        Assert.Equal(2, (int)serverHouse(1)["positionID"]);
        Assert.Equal(1, (int)serverHouse(plot.id)["positionID"]);
        // A plot that is not the tribe's is refused.
        plot.positionID = 7;
        GameSession.run(dbm.moveHouse());
        settle();
        Assert.Equal(1, (int)serverHouse(plot.id)["positionID"]);

        // A raided tower with a defender: repaired for level × its rates, the defender tired.
        JsonData tower = serverHouse(1);
        tower["damaged"] = true;
        tower["startDamagedTime"] = DatabaseManager.now;
        tower["peopleInHouse"].Add(1);
        int wood = (int)tribe["wood"], stone = (int)tribe["stone"];
        GameSession.run(dbm.repairTower(1));
        settle();
        Assert.False((bool)tower["damaged"]);
        Assert.Equal(wood - Mathf.CeilToInt(dbm.buildingFixResourceRate[1][25]), (int)tribe["wood"]);
        Assert.Equal(stone - Mathf.CeilToInt(dbm.buildingFixResourceRate[1][26]), (int)tribe["stone"]);
        Assert.Equal(100 - dbm.peopleStaminaCostForDefend, (int)tribe["people"][0]["stamina"]);
    }

    [Fact]
    public void evolution_item_comes_when_made_and_ghost_fires_give_experience()
    {
        GameSession.start();
        EvoItemStaticInfoObject relic = dbm.evoItemSettings[11];
        int coin = (int)tribe["coin"];
        GameSession.run(dbm.produceEvoItem(relic.id, relic.resourceType));
        Assert.Equal(coin - relic.cost, (int)tribe["coin"]);
        GameSession.run(dbm.harvestEvoItem(relic.id));
        Assert.True((bool)tribe["evoItem"][0]["producting"]);
        tribe["evoItem"][0]["startTime"] = DatabaseManager.now - relic.productTime;
        GameSession.run(dbm.harvestEvoItem(relic.id));
        Assert.False((bool)tribe["evoItem"][0]["producting"]);
        Assert.Equal(relic.amountPerProduction, (int)tribe["backpack"][0]["amount"]);

        // A raid the tribe defended left a big fire and 11 small ones.
        JsonData log = JsonMapper.ToObject("{\"id\": 1, \"attackerId\": 99, \"defendId\": " + dbm.id + ", \"ghostFires\": [1,2,3,4,5,6,7,8,9,10,11,12]}");
        GameSession.member.raidLogs.Add(log);
        int exp = (int)tribe["tribalExp"], points = (int)tribe["summonPoint"];
        GameSession.run(dbm.receiveGhostFires());
        settle();
        Assert.Equal(exp + 110, (int)tribe["tribalExp"]);
        Assert.Equal(points + 1, (int)tribe["summonPoint"]);
        Assert.Equal(0, log["ghostFires"].Count);
    }

    // The level tables reach past the guild's and the nation war's level 15: the status bar reads
    // the next level's experience, the zoo sign the level's zoo limit. The teaching missions of
    // level 12 play cutscenes: with those before them done and a villager worn out just now, the
    // healing shrine's tutorial plays its first two and points at the shrine to be tapped.
    [Fact]
    public void a_tribe_at_level_15_lives_in_its_village()
    {
        Village.start(m =>
        {
            m.tribe["tribalLevel"] = 15;
            foreach (JsonData t in m.tribe["tasks"]) if ((int)t["taskId"] > 500 && (int)t["taskId"] < 516) t["finished"] = true;
            m.tribe["people"][0]["stamina"] = 0;
            m.tribe["people"][0]["staminaUpdateTime"] = DatabaseManager.now;
        });
        int end = Time.frameCount + 2000;
        GameSession.runUntil(() => Time.frameCount > end);
        // More zoos than the one the tribe has: the sign offers the next, no level asked.
        BuildZooSign sign = Village.tribalManager.zooManager.buildZooSign;
        Assert.True(sign.sign.enabled);
        Assert.False(sign.levelRequireLbl.GetComponent<Renderer>().enabled);
        Assert.Equal(Village.houseManager.healingShrine.transform.position.x, UnityEngine.Object.FindObjectOfType<MissionTutorialTutor>().clickPointer.position.x);
    }

    [Fact]
    public void the_guide_bar_shows_the_first_guide_mission_held()
    {
        Village.start();
        MissionGuideBar bar = UnityEngine.Object.FindObjectOfType<MissionGuideBar>();
        GameSession.runUntil(() => bar.anchor.activeSelf);
        Assert.Equal(1201, dbm.missionCenter.getCurrentGuideMission().taskID);
        // Finished (the tribe is at level 1): its gifts are shown to be taken.
        Assert.True(bar.Reward.activeSelf);
    }

    // The tribe holds the construction mission of group 513 for the step at hand (the others
    // before it finished), and no other teaching mission.
    static void holdHocStep(GameServer.Member m, int task)
    {
        JsonData tasks = new JsonData();
        tasks.SetJsonType(JsonType.Array);
        foreach (JsonData t in m.tribe["tasks"]) if ((int)t["taskId"] <= 500) tasks.Add(t);
        for (int id = 513; id <= task; id++)
            tasks.Add(JsonMapper.ToObject("{\"taskId\":" + id + ",\"groupId\":513,\"number\":0,\"finished\":" + (id < task ? "true" : "false") + "}"));
        m.tribe["tasks"] = tasks;
    }

    // A finger on the screen at a point of the world: down, along to each further point, up.
    static void touch(params Vector3[] points)
    {
        foreach (Vector3 p in points)
        {
            Input.press(Camera.main.WorldToScreenPoint(p));
            int next = Time.frameCount + 3;
            GameSession.runUntil(() => Time.frameCount > next);
        }
        Input.release();
    }

    // A villager on screen tapped: the line it says then.
    static string hear(SLGpeople who)
    {
        Transform before = who.slgTalker.currentDialogBubble;
        touch(who.transform.position);
        GameSession.runUntil(() => who.slgTalker.currentDialogBubble != null && who.slgTalker.currentDialogBubble != before);
        return who.slgTalker.currentDialogBubble.GetComponentInChildren<TextMeshEx>().text;
    }

    // The House of Chiefs' building site runs one step for the construction mission the tribe
    // holds (one at each start, as the server puts the next in place): its builder Keen waits to
    // be tapped, then the step runs to its closeTeachingTask. The introduction; the materials,
    // waited for while the tribe lacks wood or stone, Keen naming those it lacks when tapped; the
    // building, three materials dragged from the panel into the site. Once all three are done, the
    // next start builds the finished house.
    [Fact]
    public void the_house_of_chiefs_is_built_in_its_three_construction_steps()
    {
        Village.start(m => holdHocStep(m, 513));
        for (int task = 513; task <= 515; task++)
        {
            if (task > 513)
            {
                holdHocStep(GameSession.member, task);
                GameSession.run(dbm.readTribal());
                Village.enter();
            }
            CameraControl camera = CameraControl.getRuntime();
            Collider2D fader = camera.GetComponentInChildren<CameraFader>().GetComponent<Collider2D>();
            HOCconstruction site = Assert.IsType<HOCconstruction>(Village.houseManager.houseOfChiefs);
            AIhocKeen keen = null;
            GameSession.runUntil(() => site.isActivating && (keen = site.GetComponentInChildren<AIhocKeen>()) != null);
            GameSession.runUntil(() => { camera.moveTo(site.transform.position, true); return !fader.enabled; });
            touch(keen.transform.position);
            if (task == 514)
            {
                // A new member's wood and stone are short of what the site asks: tapped, Keen names
                // both; given the wood, he names the stone alone and the step still waits; given
                // the stone too, it closes.
                SLGpeople builder = keen.GetComponent<SLGpeople>();
                string wood = dbm.localeString("dialogs", "hoc", "construction", "wood");
                string stone = dbm.localeString("dialogs", "hoc", "construction", "stone");
                GameSession.runUntil(() => !site.isActivating && builder.slgTalker.currentDialogBubble == null);
                string said = hear(builder);
                Assert.Contains(wood, said);
                Assert.Contains(stone, said);
                tribe["wood"] = site.materialPanel.required[(int)HOCmaterial.Type.wood];
                GameSession.run(dbm.readTribal());
                said = hear(builder);
                Assert.DoesNotContain(wood, said);
                Assert.Contains(stone, said);
                Assert.Contains(dbm.missionCenter.missions, x => x.taskID == task && !x.finished);
                tribe["stone"] = site.materialPanel.required[(int)HOCmaterial.Type.stone];
                GameSession.run(dbm.readTribal());
            }
            if (task == 515)
            {
                HOCbuildingPanel panel = site.buildingPanel;
                GameSession.runUntil(() => panel.gameObject.activeSelf);
                for (int i = 0; i < site.insertsToBuild; i++)
                {
                    GameSession.runUntil(() => panel.dragPanel.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
                    touch(panel.dragStartArea.transform.position, (panel.dragStartArea.transform.position + panel.dragEndArea.transform.position) / 2, panel.dragEndArea.transform.position);
                }
            }
            GameSession.runUntil(() => dbm.missionCenter.missions.Find(x => x.taskID == task).finished);
            // The introduction needs no waiting: Keen still goes on from it to collecting.
            if (task == 513) GameSession.runUntil(() => keen.getGossipGroupName() == "AIhocKeen(collecting)");
            settle();
            foreach (JsonData t in tribe["tasks"]) Assert.False((int)t["taskId"] == task && !(bool)t["finished"]);
        }

        // The finished house, for a member of the House of Chiefs with a dino of two stars to place
        // there: the tour (mission 516) plays its cutscenes, its actors Keen, Maya and Stone
        // standing out by the house for it to be tapped.
        tribe["tasks"].Add(JsonMapper.ToObject("{\"taskId\":516,\"groupId\":516,\"number\":0,\"finished\":false}"));
        tribe["plus"] = true;
        tribe["dinos"][0]["staticDataID"] = 2;
        GameSession.run(dbm.readTribal());
        Village.enter();
        Assert.IsType<HOCavatar>(Village.houseManager.houseOfChiefs);
        CutscenePlayer player = null;
        GameSession.runUntil(() => (player = UnityEngine.Object.FindObjectOfType<CutscenePlayer>()) != null && player.actors.Count == 3);
        GameSession.runUntil(() => player.actors["Stone"].transform.position.z == -8.1f);
        Assert.Equal(new Vector3(9.3f, 0f, -8.1f), player.actors["Keen"].transform.position);
    }

    [Fact]
    public void an_active_blessing_plays_its_animation_on_the_totem()
    {
        Village.start(m => m.tribe["blessings"].Add(JsonMapper.ToObject("{\"id\":1,\"endTime\":" + (DatabaseManager.now + 3600000) + "}")));
        SLGTotem totem = null;
        GameSession.runUntil(() => (totem = UnityEngine.Object.FindObjectOfType<SLGTotem>()) != null && totem.GetComponentInChildren<BlessingAnim>() != null);
        GameSession.runUntil(() => Time.frameCount % 30 == 0);
        Assert.Single(dbm.tribeInfo.blessings);
    }

    [Fact]
    public void village_event_helps_a_friend_for_the_days_last_friendly_points()
    {
        Village.start();
        GameServer.Member me = GameSession.member, friend = GameServer.Server.state.create();
        GameServer.Server.state.register(friend, 2, false);
        me.friends.Add(friend.id);
        friend.friends.Add(me.id);
        GameSession.run(dbm.readFriendList());
        // Today's friendly points nearly all received: help earns only the rest, on both sides.
        int points = dbm.tribeInfo.friendlyPoint, left = 4;
        dbm.tribeInfo.receiveFriendlyPoint = dbm.receiveFriendlyPointLimitPerDay - left;
        tribe["receiveFriendlyPoint"] = dbm.receiveFriendlyPointLimitPerDay - left;

        // The village's event call, its type fixed: a friend's villager looks for a lost dog.
        SLGtribalManager events = Village.tribalManager.GetComponent<SLGtribalManager>();
        GameSession.run(events.issueTribalEvent(SLGtribalManager.TribalEventType.lostDog));
        Assert.Equal((int)DatabaseManager.ItemType.friendlyPoint, events.currentEventReward.itemID);
        Assert.IsType<AIlostDog>(events.eventIssuer.aiCtrl.getCurrentAI());

        // Once the village has faded in, the player finds the dog on screen and taps it; it runs
        // back to its owner.
        Dog dog = UnityEngine.Object.FindObjectOfType<Dog>();
        CameraControl camera = CameraControl.getRuntime();
        Collider2D fader = camera.GetComponentInChildren<CameraFader>().GetComponent<Collider2D>();
        GameSession.runUntil(() => { camera.moveTo(dog.transform.position, true); return !fader.enabled; });
        Input.press(Camera.main.WorldToScreenPoint(dog.transform.position));
        Input.release();
        GameSession.runUntil(() => events.currentEventReward == null);
        settle();
        Assert.Equal(points + left, dbm.tribeInfo.friendlyPoint);
        Assert.Equal(points + left, (int)tribe["friendlyPoint"]);
        Assert.Equal(dbm.receiveFriendlyPointLimitPerDay, (int)tribe["receiveFriendlyPoint"]);
        // The friend learns who helped, in which event.
        JsonData mail = friend.mails[friend.mails.Count - 1];
        Assert.Equal((int)Mailbox.MailType.helpEvent, (int)mail["type"]);
        Assert.Equal(me.id, (long)mail["senderId"]);
        Assert.Equal(((int)SLGtribalManager.TribalEventType.lostDog).ToString(), (string)mail["message"]);
        // Deleting it gives the friend the event's friendly points, as the friend's client counts them.
        GameServer.Api.answer("MessageAction/delMessage", "{\"member\":{\"id\":" + friend.id + ",\"loginHash\":\"" + friend.loginHash + "\"},\"delId\":[" + mail["id"] + "]}", GameServer.Server.state, GameSession.serverUrl);
        Assert.Equal(dbm.friendFinishYourEventFriendPoint, (int)friend.tribe["receiveFriendlyPoint"]);
    }

    [Fact]
    public void village_event_a_travelling_merchants_equipment_is_bought_into_the_backpack()
    {
        Prefabs.part<OneShotMerchantDialog>("UI/MenuDialog/OneShotMerchantDialog", d =>
            d.avatar = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("People/People"), d.transform).GetComponent<Villager>(),
            "resourceIcon:UIIcon");
        Village.start();
        Village.menuDialogs();
        GameSession.run(dbm.startTribalEvent(x => { })); // the server's next offer: wood for coins
        SLGtribalManager events = Village.tribalManager.GetComponent<SLGtribalManager>();
        GameSession.run(events.issueTribalEvent(SLGtribalManager.TribalEventType.travelingSales));
        // The merchant offers a piece of villager equipment (staticPeopleEquipment), an id above
        // the formulas'.
        OneShotMerchant offer = events.currentEventReward;
        offer.itemID = 4311;
        offer.amount = 1;
        // The player taps the merchant once it walks in.
        OneShotMerchantDialog dialog = null;
        GameSession.runUntil(() =>
        {
            ((AItravelingSales)events.eventIssuer.aiCtrl.getCurrentAI()).onTap(null);
            return (dialog = UnityEngine.Object.FindObjectOfType<OneShotMerchantDialog>()) != null && !dialog.isHiding();
        });
        dialog.yes(null);
        GameSession.runUntil(() => dialog.isHiding());
        Assert.Contains(dbm.tribeInfo.backpack, x => x.type == offer.itemID && x.amount == 1);
        Assert.DoesNotContain(offer.itemID, dbm.formulaList);
    }

    [Fact]
    public void villager_tapped_says_a_line_of_its_ai()
    {
        Village.start();
        // The player finds the first villager out of its house on screen and taps it.
        List<Villager> people = Village.tribalManager.GetComponent<SLGpeopleManager>().peopleInTribe;
        GameSession.runUntil(() => people.Count > 0);
        SLGpeople villager = people[0].slgPeople;
        CameraControl camera = CameraControl.getRuntime();
        Collider2D fader = camera.GetComponentInChildren<CameraFader>().GetComponent<Collider2D>();
        GameSession.runUntil(() => { camera.moveTo(villager.transform.position, true); return !fader.enabled; });
        Input.press(Camera.main.WorldToScreenPoint(villager.transform.position));
        Input.release();
        GameSession.runUntil(() => villager.slgTalker.currentDialogBubble != null);
        string said = villager.slgTalker.currentDialogBubble.GetComponentInChildren<TextMeshEx>().text;
        Assert.False(string.IsNullOrEmpty(said));
        Assert.Contains("\"" + said + "\"", Resources.Load<TextAsset>("Locale/zh_TW/NPClines").text);
    }
}
