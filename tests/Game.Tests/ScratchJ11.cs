using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Xunit;

public class ScratchJ11
{
    static void settle()
    {
        var dbm = GameSession.dbm;
        GameSession.runUntil(() => dbm.commandQueue.firstWaitingCommand() == null && dbm.commandQueue.countExecutingCommand() == 0);
    }
    static void ok(string api)
    {
        // any failing answer is logged by server; check via last error
    }

    [Fact]
    public void scratch_all_dino_store_apis()
    {
        GameSession.start();
        var dbm = GameSession.dbm;
        var m = GameSession.member;
        var t = m.tribe;
        t["tribalLevel"] = 5; t["soulGem"] = 1000; t["coin"] = 100000; t["wood"] = 1000; t["stone"] = 1000; t["friendlyPoint"] = 1000;
        t["backpack"] = JsonMapper.ToObject("[{\"type\":11,\"amount\":5},{\"type\":501,\"amount\":1},{\"type\":100,\"amount\":3},{\"type\":21,\"amount\":0}]");
        t["meat"] = 50;
        GameSession.run(dbm.readTribal());
        // draw
        ItemInfoObject[] gifts = null;
        GameSession.run(dbm.drawGifts(2, 10, 2, x => gifts = x, false));
        Assert.Equal(10, gifts.Length);
        Assert.Equal(1000 - 270, (int)t["soulGem"]);
        var ids = new List<int>();
        foreach (var g in gifts) if (g.type >= 2000 && g.type < 3000) ids.Add(g.type - 2000);
        DinoDynamicInfoObject[] made = null;
        GameSession.run(dbm.createDinoByItem(ids.ToArray(), x => made = x));
        Assert.Equal(ids.Count, made.Length);
        Assert.Equal(1 + ids.Count, t["dinos"].Count);
        GameSession.run(dbm.drawGifts(1, 1, 2, x => gifts = x, true));
        Assert.Single(gifts);
        Assert.Equal(1000 - 271, (int)t["soulGem"]);
        // evolve
        GameSession.run(dbm.evolutionDino(1));
        Assert.Equal(2, (int)t["dinos"][0]["staticDataID"]);
        Assert.Equal(10020, (int)t["dinos"][0]["curSkin"]);
        // grow
        GameSession.run(dbm.growingDino(1)); settle();
        Assert.Equal(20, (int)t["dinos"][0]["curLevelCap"]);
        // lock, rename
        GameSession.run(dbm.lockDino(1, true)); GameSession.run(dbm.reNickname(1, "Rex")); settle();
        Assert.True((bool)t["dinos"][0]["isLocked"]); Assert.Equal("Rex", (string)t["dinos"][0]["nickname"]);
        // space
        GameSession.run(dbm.addDinoLimit());
        Assert.Equal(15, (int)t["dinoLimit"]);
        // zoo
        var zi = new DinoZooInfoObject(); zi.positionID = 1;
        GameSession.run(dbm.createDinoZoo(zi));
        Assert.Equal(1, zi.id);
        GameSession.run(dbm.dinoSetDinoZoo(zi.id, 1)); settle();
        Assert.Equal(1, (int)t["dinos"][0]["dinoZooID"]);
        // skins
        t["dinos"][0]["staticDataID"] = 1; t["dinos"][0]["curSkin"] = 10010;
        GameSession.run(dbm.buyDinoSkin(10011)); settle();
        GameSession.run(dbm.changeDinoSkin(1, 10011)); settle();
        Assert.Equal(10011, (int)t["dinos"][0]["curSkin"]);
        // souls
        int soul = (int)t["dinos"][1]["id"];
        GameSession.run(dbm.changeEquipDinoIds(0, 1, new[] { soul, -2, -2 })); settle();
        Assert.True((bool)t["dinos"][1]["isEquipped"]);
        GameSession.run(dbm.buyEquipDinoSlot(0, 1)); settle();
        Assert.Equal(-1, (int)t["dinos"][0]["equipDinoIds"][1]);
        GameSession.run(dbm.changeEquipDinoIds(0, 1, new[] { -1, -1, -2 })); settle();
        Assert.False((bool)t["dinos"][1]["isEquipped"]);
        GameSession.run(dbm.speedUpDinoEquipCDTime(soul, 5)); settle();
        Assert.Equal(-1L, (long)t["dinos"][1]["startEquipCDTime"]);
        // runes
        GameSession.run(dbm.changeRune(1, new[] { 100, -1, -1, -1, -1 }));
        bool up = false;
        GameSession.run(dbm.levelingRune(101, 1, x => up = x));
        Assert.True(up);
        GameSession.run(dbm.regainRune(1, new[] { -1, -1, -1, -1, -1 }, 3));
        Assert.Equal("[{\"type\":11,\"amount\":3},{\"type\":501,\"amount\":0},{\"type\":101,\"amount\":1},{\"type\":100,\"amount\":1}]", t["backpack"].ToJson());
        // feed
        t["dinos"][0]["staminaBase"] = 10;
        GameSession.run(dbm.speedFeedDino(1, 21, 4));
        Assert.Equal(30, (int)t["dinos"][0]["staminaBase"]);
        // backpack slot
        GameSession.run(dbm.buyDinoBackpack(1)); settle();
        // coins
        bool bought = false;
        GameSession.run(dbm.readCashItemList(Shop.GroupId.SoulGemToCoin));
        GameSession.run(dbm.buyCashItem(dbm.shop.soulGemToCoinItemList[0].itemId, x => bought = x));
        Assert.True(bought);
        // market
        GameSession.run(dbm.readMarketData(false));
        Assert.Equal(6, dbm.marketGoods.Count);
        var goods = dbm.marketGoods[0];
        GameSession.run(dbm.purchaseMarketItem(goods.fieldID, goods.resourceType)); settle();
        Assert.True((bool)m.blackMarket["itemIdList"][0]["bought"]);
        GameSession.run(dbm.readMarketData(true));
        // blessing
        GameSession.run(dbm.buyBlessing(1));
        Assert.Equal(1, t["blessings"].Count);
        GameSession.run(dbm.removeBlessing(DatabaseManager.BlessingID.grizzleOfApatosaurus1)); settle();
        Assert.Equal(0, t["blessings"].Count);
        // release
        GameSession.run(dbm.lockDino(1, false)); settle();
        GameSession.run(dbm.releaseDino(soul)); settle();
        GameSession.run(dbm.readTasks(dbm.missionCenter));
        GameSession.run(dbm.read7DayTasks(dbm.missionCenter));
        GameSession.run(dbm.readTribal());
        GameSession.run(dbm.readDinoList());
        GameSession.run(dbm.readDinoSkin());
        Assert.Contains(10011, dbm.possessDinoSkinsList);
    }
}
