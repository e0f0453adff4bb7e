using LitJson;
using UnityEngine;
using Xunit;

public class DataParsingTests
{
    [Fact]
    public void dino_from_server_json_is_written_back_with_the_same_values_and_slots()
    {
        // 1700000000123 is past int's range, so startDiscoverTime has to come through as a long;
        // runeID, battleItems and equipDinoIds hold slot values of -1 and -2 that must keep their
        // places.
        string server = "{\"id\":7,\"nickname\":\"Rex\",\"staticDataID\":3,\"curSkin\":10030,\"dinoZooID\":2,\"isLocked\":true,"
            + "\"exp\":420,\"discoverId\":-1,\"startDiscoverTime\":1700000000123,\"level\":12,\"curLevelCap\":20,\"soulLevel\":2,"
            + "\"soulExp\":150,\"staminaBase\":80,\"startHealingTime\":-1,\"runeID\":[31,-1,-1,-1,-1],\"battleItems\":[5,-1,-2],"
            + "\"isEquipped\":false,\"startEquipCDTime\":-1,\"equipDinoIds\":[9,-1,-2],\"isInHOC\":false,\"gender\":2,"
            + "\"ivHp\":1.25,\"ivDps\":0.5,\"element\":2,\"equipPeopleIds\":[4,-1]}";

        var dino = new DinoDynamicInfoObject(JsonMapper.ToObject(server));
        // back is parsed from dino's own written JSON, so a field that ToObject leaves out or
        // renames fails the loop below on its second pass.
        var back = new DinoDynamicInfoObject(JsonMapper.ToObject(JsonMapper.ToJson(dino.ToObject())));

        foreach (var d in new[] { dino, back })
        {
            Assert.Equal(7, d.id);
            Assert.Equal("Rex", d.nickname);
            Assert.True(d.isLocked);
            Assert.Equal(1700000000123L, d.startDiscoverTime);
            Assert.Equal(12, d.level);
            // 1.25 and 0.5 are exact in binary floating point, so an exact Equal on the floats is
            // sound.
            Assert.Equal(1.25f, d.ivHp);
            Assert.Equal(0.5f, d.ivDps);
            Assert.Equal((Element)2, d.element);
            Assert.Equal(new[] { 31, -1, -1, -1, -1 }, d.runeID);
            Assert.Equal(new[] { 5, -1, -2 }, d.battleItems);
            Assert.Equal(new[] { 9, -1, -2 }, d.equipDinoIds);
            // The two entries of equipPeopleIds, [4,-1], are read into soldier1ID and soldier2ID.
            Assert.Equal(4, d.soldier1ID);
            Assert.Equal(-1, d.soldier2ID);
        }

        // Keys the server left out give a new dino's values and slots, each dino its own lists.
        var bare = new DinoDynamicInfoObject(JsonMapper.ToObject("{\"id\":8,\"staticDataID\":1}"));
        Assert.Equal(1, bare.level);
        Assert.Equal(-1, bare.dinoZooID);
        Assert.Equal(new[] { -1, -1, -1, -1, -1 }, bare.runeID);
        // Absent keys give battleItems and equipDinoIds a first slot of -1 followed by two -2
        // slots, unlike runeID's five -1 slots.
        Assert.Equal(new[] { -1, -2, -2 }, bare.battleItems);
        Assert.Equal(new[] { -1, -2, -2 }, bare.equipDinoIds);
        Assert.Equal(new[] { -1, -1 }, bare.equipPeopleIds);
        // Changing bare's list and then reading a fresh dino from "{}" shows that the default
        // lists are not one shared array. If they were, the fresh dino's battleItems[0] would read
        // 5 here.
        bare.battleItems[0] = 5;
        Assert.Equal(-1, new DinoDynamicInfoObject(JsonMapper.ToObject("{}")).battleItems[0]);
    }

    // A villager whose JSON has no equipments has its slots empty, as a new villager's.
    [Fact]
    public void villager_from_server_json_without_equipments_has_empty_slots()
    {
        // With no equipments key, the villager still gets three slots, each -1.
        Assert.Equal(new[] { -1, -1, -1 }, new People.Data(JsonMapper.ToObject("{\"id\":3,\"profession\":1}")).equipments);
    }

    [Fact]
    public void house_from_server_json_is_written_back_with_its_lists_even_when_empty()
    {
        string server = "{\"id\":12,\"type\":5,\"level\":3,\"positionID\":4,\"profitType\":1,\"profitStartTime\":1700000000456,"
            + "\"profit\":75,\"photoID\":2,\"livingAreaSize\":3,\"peopleInHouse\":[],\"defendedAreaPeopleSequence\":[6,2],"
            + "\"equipDinoIds\":[7,-1,-2],\"damaged\":true,\"startDamagedTime\":1700000000789}";

        var house = new HouseDynamicInfoObject(JsonMapper.ToObject(server));
        string written = JsonMapper.ToJson(house.ToObject());
        // Checked on the written text before it is parsed again: the empty peopleInHouse list must
        // appear as an empty array, not disappear from the JSON.
        Assert.Contains("\"peopleInHouse\":[]", written);
        var back = new HouseDynamicInfoObject(JsonMapper.ToObject(written));

        foreach (var h in new[] { house, back })
        {
            Assert.Equal(12, h.id);
            Assert.Equal(5, h.type);
            Assert.Equal(3, h.level);
            Assert.Equal(1700000000456L, h.profitStartTime);
            Assert.Equal(75, h.profit);
            Assert.Empty(h.peopleInHouse);
            Assert.Equal(new[] { 6, 2 }, h.defendedAreaPeopleSequence);
            Assert.Equal(new[] { 7, -1, -2 }, h.equipDinoIds);
            Assert.True(h.damaged);
            Assert.Equal(1700000000789L, h.startDamagedTime);
        }
    }

    // Every sheet DBCreadStaticDataExt loads: with an outdated copy of each kept, the server sends
    // its own, which the game parses and keeps in its place.
    [Fact]
    public void every_static_sheet_the_game_loads_is_served_and_parses()
    {
        GameSession.start();
        DatabaseManager dbm = GameSession.dbm;
        // Two keys end in dbm.locale, so the deposit and draw sheets asked for depend on the
        // member's locale.
        string[] keys = { "staticMisc", "staticProfession", "staticHouse", "staticHouseLiveArea", "staticDefendedArea",
            "staticMaxPositionIDLimit", "staticTribalBuildLimit", "staticUpRequireLv", "staticDinoInfo", "staticEventExp",
            "staticBlessing", "staticSoldierInfo", "staticEvoItem", "staticItemInfo", "staticPveTribal", "staticAbility",
            "staticDinoEvo", "staticTask", "staticExchangeRate", "staticRankGifts", "staticCountryRankGifts",
            "staticDailyLoginGifts", "staticLevelingRune", "staticDeposit_" + dbm.locale, "staticNationWar", "staticBandInfo",
            "staticUpBandRequireLv", "staticFormula", "staticDinoSkin", "staticAltarDevote", "staticDiscovery",
            "staticDiscoverBuff", "staticRankReward", "staticDrawSetting_" + dbm.locale, "staticDinoSet",
            "staticProduceResource", "staticHouseDamagedGain", "staticPeopleEquipmentLevel", "staticPeopleEquipment",
            "staticProduceEquipment", "staticPeopleCreateSetting", "staticPeopleAvatar", "staticProductionMultiples" };
        // Each key starts as "[]", so any key still holding "[]" after readStaticData is a sheet
        // the server did not send.
        foreach (string key in keys) PlayerPrefs.SetString(key, "[]");
        GameSession.run(dbm.readStaticData());
        foreach (string key in keys) Assert.True(PlayerPrefs.GetString(key) != "[]", key + " was not served");
    }
}
