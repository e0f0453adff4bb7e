using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using LitJson;
using UnityEngine;
using Xunit;

// The village scene's parts as TribeCreator puts them together for the SLG scene (without its
// background art, which no bundle here holds): the managers on "Managers", the houses, the towers'
// SLGTower overlays, and the prefabs they are made from.
static class Village
{
    const BindingFlags fieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static TribalManager tribalManager;
    public static SLGHouseManager slgHouseManager { get { return tribalManager.GetComponent<SLGHouseManager>(); } }
    public static HouseManager houseManager { get { return tribalManager.houseManager; } }

    public static ChooseBuildingDisplay card(ChooseBuildingDialog dialog, HouseType type)
    {
        foreach (ChooseBuildingDisplay d in dialog.GetComponentsInChildren<ChooseBuildingDisplay>()) if (d.type == type) return d;
        return null;
    }

    // A signed-in game (GameSession) in its village. The prefabs come first: the game caches what it
    // loaded while signing in.
    public static TribalManager start()
    {
        registerPrefabs();
        GameSession.start();
        GameObject pivot = new GameObject("CameraPivot");
        CameraControl camera = pivot.AddComponent<CameraControl>();
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.parent = pivot.transform;
        cam.transform.localPosition = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();
        cam.AddComponent<Raycaster>();
        camera.initialize();
        new GameObject("HouseLayer").transform.position = new Vector3(0, 0, 5);
        new GameObject("PeopleLayer").transform.position = new Vector3(0, 0, 3);

        DatabaseManager dbm = GameSession.dbm;
        tribalManager = new GameObject().AddComponent<TribalManager>();
        tribalManager.gameObject.name = "Managers";
        tribalManager.initialize(dbm.tribeInfo, dbm.guildSummary);
        tribalManager.ground = 0f;
        tribalManager.background = fill(new GameObject("Background").AddComponent<Background>(), 0);
        tribalManager.peopleManager.initialize(tribalManager);
        tribalManager.houseManager.initialize(tribalManager, TribeCreator.InstantiateOption.SLG);
        tribalManager.gameObject.AddComponent<SLGpeopleManager>().initialize(tribalManager);
        tribalManager.gameObject.AddComponent<SLGHouseManager>().initialize(tribalManager);
        tribalManager.tribalBoundary = Rect.MinMaxRect(-30f, 2f, 60f, 2f);
        camera.mouseBoundary = tribalManager.tribalBoundary;
        return tribalManager;
    }

    static void registerPrefabs()
    {
        Resources.registerPrefab("Houses/BuildingAvatar", () =>
        {
            GameObject go = Engine.createPrefab("BuildingAvatar");
            go.AddComponent<MeshRenderer>();
            go.AddComponent<SkeletonAnimation>();
            child(go, "building/pivot").AddComponent<SpriteRenderer>();
            return go;
        });
        // Towers get their avatar from BuildingAvatar (HouseManager.appendAvatar).
        foreach (string tower in new[] { "voodooTower_001", "arrowTower_001", "arrowTower_002" }) part<Tower>("Houses/" + tower, "-");
        part<SLGTower>("Houses/SLGHouseItem/SLGTower", ".:HouseBumper");
        Resources.registerPrefab("Houses/SLGHouseItem/TowerGlow", () =>
        {
            GameObject go = Engine.createPrefab("TowerGlow");
            go.AddComponent<SpriteRenderer>();
            return go;
        });
        part<GuildSign>("Guild/GuildSign", ".:HouseBumper");
        part<StopSign>("Houses/Enter/StopSign", "stopsign", "hint:TextMeshEx");
        part<Frontgate>("Houses/Enter/Frontgate", "Door", "door_smoke", "BreakPiece", "Foreground", "DoorExplosion:SkeletonAnimation", "BackgroundPiece", "ForegroundPiece");
        part<PostOffice>("Houses/PostOffice");
        part<ExpandSign>("Houses/Enter/ExpandSign", ".:HouseBumper", "Label:TextMeshEx", "LevelRequire:TextMeshEx", "Gold_Small:SpriteRenderer", "Cost:TextMesh");
        part<Totem>("Totem/Totem", "Avatar:SkeletonAnimation", "Avatar/TotemBottom/Pivot", "Avatar/TotemMiddle/Pivot", "Avatar/TotemTop/Pivot");
        Resources.registerPrefab("Totem/TotemBottom_01", () =>
        {
            GameObject go = Engine.createPrefab("TotemBottom_01");
            child(go, "CountryMarker").AddComponent<SpriteRenderer>();
            return go;
        });
        Resources.registerPrefab("Totem/TotemTop", () =>
        {
            GameObject go = Engine.createPrefab("TotemTop");
            go.AddComponent<SpriteRenderer>();
            return go;
        });
        part<SLGTotem>("Totem/SLGTotem", ".:HouseBumper");
        part<FortuneSculpture>("Houses/FortuneSculpture", ".:Animator");
        part<EvoWorkshop>("Houses/EvoWorkshop_001", ".:HouseBumper");
        part<HouseOfChiefs>("Houses/HOCconstruction");
        part<HouseOfChiefs>("Houses/HouseOfChiefs");
        part<GatheringCamp>("Houses/GatheringCamp");
        part<Farmhouse>("Houses/Farmhouse");
        part<Apiary>("Houses/Apiary");
        part<Barrack>("Houses/Barrack");
        part<HealingShrine>("Houses/HealingShrine", ".:HouseBumper");
        part<YesNoDialog>("UI/SystemDialog/YesNoDialog", "Label:TextMeshEx", "YesButton:UIButton", "YesButton/Label:TextMeshEx", "NoButton:UIButton", "NoButton/Label:TextMeshEx");
        Resources.registerPrefab("UI/HouseDialog/ChooseBuildingDialog", () =>
        {
            GameObject go = Engine.createPrefab("ChooseBuildingDialog");
            foreach (string c in new[] { "Title", "ButtonCancel", "ButtonBack" }) add(child(go, c), c == "Title" ? typeof(TextMeshEx) : typeof(UIEventListener));
            foreach (HouseType type in new[] { HouseType.voodooTower, HouseType.arrowTower, HouseType.eggTower, HouseType.wall })
            {
                ChooseBuildingDisplay card = (ChooseBuildingDisplay)add(child(go, type.ToString()), typeof(ChooseBuildingDisplay));
                card.type = type;
                fill(card, 1);
                add(card.button.gameObject, typeof(UIEventListener));
            }
            add(go, typeof(ChooseBuildingDialog));
            return go;
        });
        part<Maiasaura>("Dino/Maiasaura", "-", ".:SkeletonAnimation", "Mouth");
        part<Villager>("People/People", "-", ".:SkeletonAnimation");
        part<SLGpeople>("People/SLGPeople", ".:SLGwalker", ".:SLGdrager", ".:AIcontroller", "Head", ".:SLGtalker");
        part<CameraFilter>("Camera/CameraFilter", "Sprite:SpriteRenderer");
        part<ConnectingSplash>("UI/SystemDialog/ConnectingSplash", "ConnectingSplash:SkeletonFixedAnimation", "UIBlocker:UIEventListener");
    }

    // A prefab holding T with its serialized parts filled in (unless "-": its fields are its code's
    // to set), plus what its code looks up: "path" a child, "path:Component" a child holding that
    // component, ".:Component" the component on the prefab itself.
    static void part<T>(string path, params string[] children) where T : Component
    {
        Resources.registerPrefab(path, () => prefab(typeof(T), path.Substring(path.LastIndexOf('/') + 1), children));
    }

    static GameObject prefab(Type type, string name, params string[] children)
    {
        GameObject go = Engine.createPrefab(name);
        body(go, type);
        foreach (string c in children)
        {
            if (c == "-") continue;
            string[] pc = c.Split(':');
            GameObject ch = pc[0] == "." ? go : child(go, pc[0]);
            if (pc.Length > 1) complete(add(ch, Type.GetType(pc[1] + ", Game") ?? Type.GetType(pc[1] + ", Plugins") ?? Type.GetType("UnityEngine." + pc[1] + ", UnityEngine")), 1, ch != go);
        }
        complete(go.GetComponent(type) ?? go.AddComponent(type), 0, Array.IndexOf(children, "-") < 0);
        return go;
    }

    static GameObject child(GameObject go, string path)
    {
        Transform t = go.transform;
        foreach (string name in path.Split('/'))
        {
            Transform next = t.Find(name);
            if (next == null)
            {
                next = new GameObject(name).transform;
                next.SetParent(t, false);
            }
            t = next;
        }
        return t.gameObject;
    }

    // What a part of that type stands on: art or text to draw, a collider and a listener to touch.
    static void body(GameObject go, Type type)
    {
        bool text = typeof(TextMesh).IsAssignableFrom(type) || typeof(TextMeshEx).IsAssignableFrom(type) || typeof(UILabel).IsAssignableFrom(type);
        bool skeleton = typeof(Spine.Unity.SkeletonRenderer).IsAssignableFrom(type);
        if (!typeof(Renderer).IsAssignableFrom(type) && go.GetComponent<Renderer>() == null)
        {
            if (text || skeleton) go.AddComponent<MeshRenderer>();
            else go.AddComponent<SpriteRenderer>();
        }
        if (text && type != typeof(TextMesh) && go.GetComponent<TextMesh>() == null) go.AddComponent<TextMesh>();
        // Art and text are touched as the UI's icons and labels too.
        if ((type == typeof(TextMesh) || type == typeof(TextMeshEx)) && go.GetComponent<UILabel>() == null) go.AddComponent<UILabel>();
        if (!text && !skeleton && !typeof(UIComponent).IsAssignableFrom(type) && go.GetComponent<SpriteRenderer>() != null && go.GetComponent<UIIcon>() == null) go.AddComponent<UIIcon>();
        if (typeof(MonoBehaviour).IsAssignableFrom(type) && !skeleton)
        {
            if (go.GetComponent<Collider2D>() == null) go.AddComponent<BoxCollider2D>();
            if (type != typeof(UIEventListener) && go.GetComponent<UIEventListener>() == null) go.AddComponent<UIEventListener>();
            if (typeof(UIGeneralHouse).IsAssignableFrom(type) && go.GetComponent<HouseBumper>() == null) go.AddComponent<HouseBumper>();
        }
    }

    static Component add(GameObject go, Type type)
    {
        if (type == typeof(Renderer)) type = typeof(SpriteRenderer);
        if (type == typeof(Collider2D)) type = typeof(BoxCollider2D);
        Component c = go.GetComponent(type);
        if (c != null) return c;
        body(go, type);
        if (type == typeof(HealthBar))
        {
            foreach (string side in new[] { "Health", "HealthLeft", "HealthRight" }) child(go, side).AddComponent<SpriteRenderer>();
        }
        c = go.GetComponent(type) ?? go.AddComponent(type);
        if (c is TextMeshEx) ((TextMeshEx)c).textMesh = go.GetComponent<TextMesh>();
        return c;
    }

    // Each unset serialized field that names a part gets a child of the field's name holding it.
    static T fill<T>(T component, int depth) where T : Component
    {
        for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(fieldFlags))
            {
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                object value = f.GetValue(component);
                if (value is UnityEngine.Object ? (UnityEngine.Object)value != null : value != null) continue;
                object made = make(f.FieldType, f.Name, component.gameObject, depth);
                if (made != null) f.SetValue(component, made);
            }
        }
        return component;
    }

    static object make(Type type, string name, GameObject parent, int depth)
    {
        if (type == typeof(Sprite)) return Resources.Load<Sprite>("placeholder/" + name);
        if (type.IsArray && type.GetElementType().IsPrimitive) return Array.CreateInstance(type.GetElementType(), 0);
        if (type.IsArray && (typeof(Component).IsAssignableFrom(type.GetElementType()) || type.GetElementType() == typeof(Sprite) || type.GetElementType() == typeof(GameObject)))
        {
            // Art sets are indexed by enums (house types, elements, ranks): one picture for each.
            int n = type.GetElementType() == typeof(Sprite) ? 32 : 3;
            Array array = Array.CreateInstance(type.GetElementType(), n);
            for (int i = 0; i < n; i++) array.SetValue(make(type.GetElementType(), name + i, parent, depth), i);
            return array;
        }
        if (depth > 5) return null;
        if (type == typeof(GameObject) || type == typeof(Transform))
        {
            GameObject go = child(parent, name);
            if (go.GetComponent<Renderer>() == null) go.AddComponent<SpriteRenderer>();
            if (go.GetComponent<Animator>() == null) go.AddComponent<Animator>();
            return type == typeof(GameObject) ? (object)go : go.transform;
        }
        if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract && type != typeof(Renderer) && type != typeof(Collider2D)) return null;
        // Managers, houses and villagers are the scene's, found or handed over at run time.
        if (type.Name.EndsWith("Manager") || type == typeof(CameraControl) || typeof(House).IsAssignableFrom(type)
            || type == typeof(SLGpeople) || type == typeof(Villager)) return null;
        return complete(add(child(parent, name), type), depth + 1, true);
    }

    static Component complete(Component c, int depth, bool filled)
    {
        if (filled && c is MonoBehaviour) fill(c, depth);
        Action<Component> finish;
        if (finishing.TryGetValue(c.GetType(), out finish)) finish(c);
        return c;
    }

    // The pieces some parts copy from a template child, by the names their code looks up.
    static readonly Dictionary<Type, Action<Component>> finishing = new Dictionary<Type, Action<Component>>
    {
        { typeof(SLGtalker), c =>
            {
                SLGtalker t = (SLGtalker)c;
                t.speechBubblePrefab = prefab(typeof(Transform), "SpeechBubble", "SpeechBubble/Info:TextMeshEx", ".:SpeechBubble").transform;
                t.statusBubblePrefab = prefab(typeof(Transform), "StatusBubble", "StatusBubble:StatusBubble", "StatusBubble/compareBtn/Label:TextMeshEx").transform;
                t.goHomeBubblePrefab = prefab(typeof(GoHomeBubble), "GoHomeBubble").transform;
                foreach (string n in new[] { "eventDoneBubblePrefab", "dialogBubblePrefab", "eventIssuerPrefab", "eventIssuerExPrefab", "merchandisePrefab" })
                    typeof(SLGtalker).GetField(n).SetValue(t, prefab(typeof(Transform), n).transform);
            } },
        { typeof(PeopleNumberBar), c => child(((PeopleNumberBar)c).pnbarMidPrefab.gameObject, "PeopleNumberDot").AddComponent<SpriteRenderer>() },
        { typeof(SoulNumberBar), c => child(((SoulNumberBar)c).dnbarMidPrefab.gameObject, "DinoNumberDot").AddComponent<SpriteRenderer>() },
        { typeof(HarvestItemBubble), c =>
            {
                foreach (string n in new[] { "Treasure", "ItemWorking", "NewSpace", "Bonus" }) child(((HarvestItemBubble)c).itembarMidPrefab.gameObject, n).AddComponent<SpriteRenderer>();
            } },
    };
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

        // The expansion sign buys the next plot for coins.
        GameSession.runUntil(() => Time.frameCount > 3);
        Village.houseManager.expandSign.expand(null);
        answerYes();
        GameSession.runUntil(() => Village.houseManager.getHouseByPositionID(2) != null);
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
        GameSession.runUntil(() => arrivals.newPeople != null && !arrivals.newPeople.slgPeople.slgDrager.dragLock);
        Villager newcomer = arrivals.newPeople;
        Vector3 at = Camera.main.WorldToScreenPoint(newcomer.slgPeople.transform.position);
        Input.press(at);
        GameSession.runUntil(() => Time.frameCount % 5 == 0);
        Input.press(at + new Vector3(30, 30, 0));
        GameSession.runUntil(() => Time.frameCount % 20 == 0);
        Input.release();
        GameSession.runUntil(() => arrivals.newPeople == null);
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
}
