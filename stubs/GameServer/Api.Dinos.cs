// Stand-in for the game's server: dinosaurs, the store, missions and the daily bonus. Most of these
// commands tell the server what the game has already done to its own copy of the tribe; each
// handler checks the request against the member's tribe and the static sheets, makes the same
// change to the tribe, and answers what the game's DBC command reads.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public static partial class Api
    {
        static partial void addDinos(Dictionary<string, Func<Call, JsonData>> h)
        {
            h["DinoAction/levelingDino"] = levelingDino;
            h["DinoAction/evolutionDino"] = evolutionDino;
            h["DinoAction/overfulfillDino"] = overfulfillDino;
            h["DinoAction/releaseDino"] = releaseDino;
            h["DinoAction/lockDino"] = lockDino;
            h["DinoAction/reNickname"] = reNickname;
            h["DinoAction/buyDinoSkin"] = buyDinoSkin;
            h["DinoAction/changeDinoSkin"] = changeDinoSkin;
            h["DinoAction/changeEquipDinoIds"] = changeEquipDinoIds;
            h["DinoAction/buyEquipDinoSlot"] = buyEquipDinoSlot;
            h["DinoAction/speedUpDinoEquipCDTime"] = speedUpDinoEquipCDTime;
            h["DinoAction/regainRune"] = regainRune;
            h["DinoAction/changeRune"] = changeRune;
            h["DinoAction/speedFeedDino"] = speedFeedDino;
            h["DinoAction/buyDinoBackpack"] = buyDinoBackpack;
            h["DinoAction/convertDino"] = convertDino;
            h["DinoAction/changeEquipPeopleIds"] = changeEquipPeopleIds;
            h["DinoAction/changeBattleItem"] = changeBattleItem;
            h["DinoAction/convertBlockDino"] = convertBlockDino;
            h["DinoAction/readDinoInfo"] = readDinoInfo;
            h["TribalAction/addDinoLimit"] = addDinoLimit;
            h["TribalAction/createDinoZoo"] = createDinoZoo;
            h["TribalAction/dinoSetDinoZoo"] = dinoSetDinoZoo;
            h["TribalAction/levelingRune"] = levelingRune;
            h["TribalAction/drawGifts"] = drawGifts;
            h["TribalAction/readBlackMarket"] = readBlackMarket;
            h["TribalAction/resetBlackMarket"] = resetBlackMarket;
            h["TribalAction/buyBlackMarketItem"] = buyBlackMarketItem;
            h["TribalAction/buyBlessing"] = buyBlessing;
            h["TribalAction/removeBlessing"] = removeBlessing;
            h["CashflowAction/soulGemToCoin"] = soulGemToCoin;
            h["CashflowAction/purchaseGoogleProducts"] = purchaseGoogleProducts;
            h["MessageAction/receiveExchangeCode"] = receiveExchangeCode;
            h["MessageAction/readTasks"] = readTasks;
            h["MessageAction/read7DayTasks"] = read7DayTasks;
            h["MessageAction/receiveTaskGift"] = receiveTaskGift;
            h["MessageAction/closeTeachingTask"] = closeTeachingTask;
            h["MessageAction/receiveDailyLoginGift"] = receiveDailyLoginGift;
        }

        // ---- Dinosaurs ----

        // Feeds the tributes to the dino: exp as DinoLevelingDialog reckons it, paid in coins or
        // soul gems; the tributes are gone and the tribe gains exp for each.
        static JsonData levelingDino(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            JsonData target = s.dino(c.request.Int("dinoId"));
            int[] tributeIds = c.request.IntArray("tributeDinoIds", new int[0]);
            if (tributeIds.Length == 0) throw new ApiError(DinoStore.checkDataFailed, "no tribute");
            int expGain = 0, soulExpGain = 0;
            List<JsonData> tributes = new List<JsonData>();
            foreach (int id in tributeIds)
            {
                JsonData tribute = s.dino(id);
                if (id == target.Int("id") || tribute.Bool("isLocked") || tribute.Bool("isEquipped") || tribute.Bool("isInHOC") || tribute.Int("discoverId") > 0 || tributes.Contains(tribute))
                    throw new ApiError(DinoStore.checkDataFailed, "dino " + id + " cannot be a tribute");
                tributes.Add(tribute);
                expGain += s.providedExp(tribute);
                if (s.sameEvoGroup(target.Int("staticDataID"), tribute.Int("staticDataID")) || tribute.Int("staticDataID") == 999) soulExpGain += 1000;
            }
            s.payCoinOrSoulGem(c.request.Int("resourceType"), expGain * 2);
            s.gainDinoExp(target, expGain, soulExpGain);
            foreach (JsonData tribute in tributes)
            {
                s.removeDinoFromTribe(tribute);
                s.gainTribalExp(DinoStore.expUpgradeDino);
            }
            return DinoStore.empty();
        }

        // Evolves the dino into its species' evoID for the relics of the star level it reaches.
        static JsonData evolutionDino(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            JsonData dino = s.dino(c.request.Int("dinoId"));
            JsonData from = s.species(dino.Int("staticDataID"));
            if (from.Int("evoID") <= 0) throw new ApiError(DinoStore.checkDataFailed, "the dino does not evolve");
            JsonData to = s.species(from.Int("evoID"));
            JsonData requirement = s.row("staticDinoEvo", "starLv", to.Int("starLevel"));
            if (requirement == null) throw new ApiError(DinoStore.checkDataFailed, "no evolution to star level " + to.Int("starLevel"));
            int[] relics = requirement.IntArray("relics", new int[0]);
            for (int i = 0; i < relics.Length; i++)
            {
                if (s.owned(DinoStore.firstRelic + i) < relics[i]) throw new ApiError(DinoStore.checkDataFailed, "not enough relics");
            }
            for (int i = 0; i < relics.Length; i++) s.take(DinoStore.firstRelic + i, relics[i]);

            // A dino in its species' default skin takes the new species' default skin.
            if (dino.Int("curSkin") == from.Int("defaultSkinId")) dino["curSkin"] = to.Int("defaultSkinId");
            dino["staticDataID"] = to.Int("id");
            dino["staminaBase"] = s.misc("dinoMaxStamina", 100);
            dino["startHealingTime"] = now;
            s.addToBook(to.Int("id"));
            s.gainTribalExp(DinoStore.expEvoluteDino);
            return DinoStore.empty();
        }

        // Raises the dino's level cap by 10 for the growth item of its zoo type and cap band.
        static JsonData overfulfillDino(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            JsonData dino = s.dino(c.request.Int("dinoId"));
            int cap = dino.Int("curLevelCap");
            if (cap >= s.species(dino.Int("staticDataID")).Int("maxLevel")) throw new ApiError(DinoStore.checkDataFailed, "the dino cannot grow");
            int item = 500 + (s.species(dino.Int("staticDataID")).Int("dinoZooType") - 1) * 10 + (cap + 9) / 10;
            s.take(item, 1);
            dino["curLevelCap"] = cap + 10;
            return DinoStore.empty();
        }

        static JsonData releaseDino(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            JsonData dino = s.dino(c.request.Int("dinoId"));
            if (dino.Bool("isLocked")) throw new ApiError(DinoStore.checkDataFailed, "the dino is locked");
            s.removeDinoFromTribe(dino);
            return DinoStore.empty();
        }

        static JsonData lockDino(Call c)
        {
            Member m = c.member();
            new DinoStore(c, m).dino(c.request.Int("dinoId"))["isLocked"] = c.request.Bool("isLocked");
            return DinoStore.empty();
        }

        static JsonData reNickname(Call c)
        {
            Member m = c.member();
            string nickname = c.request.String("nickname");
            if (nickname == null || nickname.Length > 20) throw new ApiError(DinoStore.checkDataFailed, "bad nickname");
            new DinoStore(c, m).dino(c.request.Int("dinoId"))["nickname"] = nickname;
            return DinoStore.empty();
        }

        // A skin on sale (staticDinoSkin), at its discount while that runs.
        static JsonData buyDinoSkin(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            int skinId = c.request.Int("skinId");
            JsonData skin = s.row("staticDinoSkin", "id", skinId);
            if (skin == null || skin.Int("cost") <= 0 || skin.Long("sellEndTime", 0) <= now || DinoStore.contains(m.dinoSkins, skinId))
                throw new ApiError(DinoStore.checkDataFailed, "skin " + skinId + " is not for sale");
            int cost = skin.Int("cost");
            if (skin.Float("discount", 0f) > 0 && skin.Long("discountEndTime", 0) > now) cost = (int)Math.Floor(cost * (1 - skin.Float("discount", 0f)));
            s.pay("soulGem", cost);
            m.dinoSkins.Add(skinId);
            return DinoStore.empty();
        }

        // A skin of the dino's species that it has by default or that the member owns.
        static JsonData changeDinoSkin(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            JsonData dino = s.dino(c.request.Int("dinoId"));
            int skinId = c.request.Int("skinId");
            JsonData species = s.species(dino.Int("staticDataID"));
            if (!DinoStore.contains(species["availableSkinIdList"], skinId) || (skinId != species.Int("defaultSkinId") && !DinoStore.contains(m.dinoSkins, skinId)))
                throw new ApiError(DinoStore.checkDataFailed, "the dino cannot wear skin " + skinId);
            dino["curSkin"] = skinId;
            return DinoStore.empty();
        }

        // Sets the souls on a dino (targetType 0) or tower (its house type): a soul taken off is
        // unequipped and starts its cooldown; one put on is equipped and lets its riders go.
        static JsonData changeEquipDinoIds(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            JsonData slots = s.soulSlots(c.request.Int("targetType"), c.request.Int("targetId"));
            int[] ids = c.request.IntArray("equipDinoIds", new int[0]);
            if (ids.Length != slots.Count) throw new ApiError(DinoStore.checkDataFailed, "wrong number of soul slots");
            for (int i = 0; i < ids.Length; i++)
            {
                int old = DinoStore.num(slots[i]);
                if ((old == -2) != (ids[i] == -2)) throw new ApiError(DinoStore.checkDataFailed, "soul slot " + i + " is locked");
                if (ids[i] > 0 && old != ids[i])
                {
                    JsonData soul = s.dino(ids[i]);
                    if (soul.Bool("isEquipped") && Array.IndexOf(DinoStore.ints(slots), ids[i]) < 0) throw new ApiError(DinoStore.checkDataFailed, "dino " + ids[i] + " is equipped elsewhere");
                }
            }
            foreach (int old in DinoStore.ints(slots))
            {
                if (old > 0 && Array.IndexOf(ids, old) < 0)
                {
                    JsonData soul = s.dino(old);
                    soul["isEquipped"] = false;
                    soul["startEquipCDTime"] = now;
                }
            }
            for (int i = 0; i < ids.Length; i++)
            {
                slots[i] = ids[i];
                if (ids[i] <= 0) continue;
                JsonData soul = s.dino(ids[i]);
                soul["isEquipped"] = true;
                for (int j = 0; j < soul["equipPeopleIds"].Count; j++) soul["equipPeopleIds"][j] = -1;
            }
            return DinoStore.empty();
        }

        // Opens the first locked soul slot for its price in equipDinoSlotCost.
        static JsonData buyEquipDinoSlot(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            int targetType = c.request.Int("targetType");
            JsonData slots = s.soulSlots(targetType, c.request.Int("targetId"));
            int slot = Array.IndexOf(DinoStore.ints(slots), -2);
            if (slot < 0) throw new ApiError(DinoStore.checkDataFailed, "no locked soul slot");
            JsonData costs = s.sheet("staticMisc")["equipDinoSlotCost"];
            s.pay("soulGem", DinoStore.num(costs[targetType][slot]));
            slots[slot] = -1;
            return DinoStore.empty();
        }

        static JsonData speedUpDinoEquipCDTime(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            JsonData dino = s.dino(c.request.Int("dinoId"));
            if (dino.Long("startEquipCDTime") < 0) throw new ApiError(DinoStore.checkDataFailed, "no cooldown running");
            s.pay("soulGem", Math.Max(0, c.request.Int("soulGem")));
            dino["startEquipCDTime"] = -1L;
            return DinoStore.empty();
        }

        // runeIds: the slots left; each rune taken off goes back to the backpack.
        static JsonData regainRune(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            JsonData dino = s.dino(c.request.Int("dinoId"));
            int[] runes = s.runeSlots(dino, c.request.IntArray("runeIds", new int[0]));
            int[] old = DinoStore.ints(dino["runeID"]);
            for (int i = 0; i < runes.Length; i++)
            {
                if (runes[i] != old[i] && runes[i] != -1) throw new ApiError(DinoStore.checkDataFailed, "regainRune only takes runes off");
            }
            s.pay("soulGem", Math.Max(0, c.request.Int("soulGem")));
            for (int i = 0; i < runes.Length; i++)
            {
                if (old[i] > 0 && runes[i] == -1) m.give(old[i], 1);
                dino["runeID"][i] = runes[i];
            }
            return DinoStore.empty();
        }

        // runeIds: the slots after a rune is put in an empty slot; the rune comes out of the backpack.
        static JsonData changeRune(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            JsonData dino = s.dino(c.request.Int("dinoId"));
            int[] runes = s.runeSlots(dino, c.request.IntArray("runeIds", new int[0]));
            int[] old = DinoStore.ints(dino["runeID"]);
            for (int i = 0; i < runes.Length; i++)
            {
                if (runes[i] == old[i]) continue;
                if (old[i] > 0 || runes[i] <= 0) throw new ApiError(DinoStore.checkDataFailed, "changeRune only fills empty slots");
                if (s.owned(runes[i]) < 1) throw new ApiError(DinoStore.checkDataFailed, "no rune " + runes[i]);
            }
            for (int i = 0; i < runes.Length; i++)
            {
                if (runes[i] != old[i]) s.take(runes[i], 1);
                dino["runeID"][i] = runes[i];
            }
            return DinoStore.empty();
        }

        // Crafts the rune from two of the level below, paid per level (staticLevelingRune). Crafting
        // on this server always takes.
        static JsonData levelingRune(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            int runeId = c.request.Int("runeId");
            int level = runeId % 10 + 1;
            JsonData costs = s.sheet("staticLevelingRune");
            if (runeId < 100 || runeId >= 500 || level < 2 || level > costs.Count) throw new ApiError(DinoStore.checkDataFailed, "rune " + runeId + " cannot be crafted");
            if (s.owned(runeId - 1) < 2) throw new ApiError(DinoStore.checkDataFailed, "two runes of the level below are needed");
            s.payCoinOrSoulGem(c.request.Int("resourceType"), costs[level - 1].Int("coin"));
            s.take(runeId - 1, 2);
            m.give(runeId, 1);
            s.gainTribalExp(DinoStore.expUpgradeRune);
            JsonData data = new JsonData();
            data["success"] = true;
            return data;
        }

        // Food or clovers (resourceToDinoStamina) for stamina, up to the maximum.
        static JsonData speedFeedDino(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            JsonData dino = s.dino(c.request.Int("dinoId"));
            int itemType = c.request.Int("itemType");
            int amount = c.request.Int("amount");
            JsonData rates = s.sheet("staticMisc")["resourceToDinoStamina"];
            string key = itemType.ToString();
            if (amount <= 0 || !rates.ContainsKey(key)) throw new ApiError(DinoStore.checkDataFailed, "item " + itemType + " does not feed dinos");
            s.take(itemType, amount);
            int max = s.misc("dinoMaxStamina", 100);
            int stamina = dino.Int("staminaBase") + amount * DinoStore.num(rates[key]);
            if (stamina > max)
            {
                stamina = max;
                dino["startHealingTime"] = now;
            }
            dino["staminaBase"] = stamina;
            return DinoStore.empty();
        }

        // Opens the first locked battle item slot (dinoBackpackSlotCost by slots open).
        static JsonData buyDinoBackpack(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            JsonData dino = s.dino(c.request.Int("dinoId"));
            int slot = Array.IndexOf(DinoStore.ints(dino["battleItems"]), -2);
            if (slot < 0) throw new ApiError(DinoStore.checkDataFailed, "no locked battle item slot");
            int[] costs = s.sheet("staticMisc").IntArray("dinoBackpackSlotCost", new int[] { 0, 10, 20 });
            s.pay("soulGem", costs[slot]);
            dino["battleItems"][slot] = -1;
            return DinoStore.empty();
        }

        // Turns dino items (type 2000 + species) held in the backpack into dinos.
        static JsonData convertDino(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            int[] species = c.request.IntArray("dinoStaticIds", new int[0]);
            foreach (int id in species)
            {
                s.species(id);
                if (s.owned(DinoStore.dinoItemBase + id) < 1) throw new ApiError(DinoStore.checkDataFailed, "no dino item " + (DinoStore.dinoItemBase + id));
            }
            JsonData dinos = State.array();
            foreach (int id in species)
            {
                s.take(DinoStore.dinoItemBase + id, 1);
                dinos.Add(s.newDino(id));
            }
            JsonData data = new JsonData();
            data["dino"] = dinos;
            return data;
        }

        // The villagers riding the dino, two slots (-1 empty), as WarriorSelectionDialog puts them:
        // each once, a newcomer an attacker with stamina who rides no other dino.
        static JsonData changeEquipPeopleIds(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            JsonData dino = s.dino(c.request.Int("dinoId"));
            int[] ids = c.request.IntArray("equipPeopleIds", new int[0]);
            int[] old = DinoStore.ints(dino["equipPeopleIds"]);
            if (ids.Length != 2) throw new ApiError(DinoStore.checkDataFailed, "two rider slots");
            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i] <= 0) continue;
                if (Array.IndexOf(ids, ids[i]) != i) throw new ApiError(DinoStore.checkDataFailed, "villager " + ids[i] + " rides twice");
                if (Array.IndexOf(old, ids[i]) >= 0) continue;
                JsonData p = findPerson(m.tribe, ids[i]);
                JsonData profession = row(c, "staticProfession", "id", p.Int("profession"));
                bool riding = false;
                foreach (JsonData other in m.tribe["dinos"]) riding |= other != dino && DinoStore.contains(other["equipPeopleIds"], ids[i]);
                if (profession == null || profession.Int("classId") != attackerClass || p.Int("stamina") <= 0 || riding)
                    throw new ApiError(DinoStore.checkDataFailed, "villager " + ids[i] + " cannot ride this dino");
            }
            dino["equipPeopleIds"] = JsonMapper.ToObject(JsonMapper.ToJson(ids));
            return DinoStore.empty();
        }

        // The battle item slots (-1 empty, -2 locked) as BattleItemSelectDialog leaves them: an item
        // put in comes out of the backpack, one taken out goes back; no two of a kind (five ids a kind).
        static JsonData changeBattleItem(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            JsonData dino = s.dino(c.request.Int("dinoId"));
            int[] items = c.request.IntArray("battleItems", new int[0]);
            int[] old = DinoStore.ints(dino["battleItems"]);
            if (items.Length != old.Length) throw new ApiError(DinoStore.checkDataFailed, "wrong number of battle item slots");
            List<int> gone = new List<int>(), added = new List<int>();
            foreach (int x in old) if (x >= 0) gone.Add(x);
            for (int i = 0; i < items.Length; i++)
            {
                if ((old[i] == -2) != (items[i] == -2)) throw new ApiError(DinoStore.checkDataFailed, "battle item slot " + i + " is locked");
                if (items[i] < 0) continue;
                for (int j = 0; j < i; j++)
                {
                    if (items[j] >= 0 && items[j] / 5 == items[i] / 5) throw new ApiError(DinoStore.checkDataFailed, "two battle items of a kind");
                }
                if (!gone.Remove(items[i])) added.Add(items[i]);
            }
            foreach (int x in added)
            {
                if (x <= 3003 || x >= 3510 || s.owned(x) < 1) throw new ApiError(DinoStore.checkDataFailed, "no battle item " + x);
            }
            foreach (int x in added) s.take(x, 1);
            foreach (int x in gone) m.give(x, 1);
            dino["battleItems"] = JsonMapper.ToObject(JsonMapper.ToJson(items));
            return DinoStore.empty();
        }

        // A species' pieces (item 1000 + species, dinoPiecesToDinoRate of them) become the dino,
        // while the tribe has room for it (MenuDialogs' dino exchange).
        static JsonData convertBlockDino(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            int species = c.request.Int("dinoStaticId");
            s.species(species);
            if (m.tribe["dinos"].Count >= m.tribe.Int("dinoLimit")) throw new ApiError(DinoStore.checkDataFailed, "no room for another dino");
            int pieces = s.misc("dinoPiecesToDinoRate", 0);
            if (s.owned(DinoStore.dinoPieceBase + species) < pieces) throw new ApiError(DinoStore.checkDataFailed, "not enough pieces");
            s.take(DinoStore.dinoPieceBase + species, pieces);
            JsonData data = new JsonData();
            data["dino"] = s.newDino(species);
            return data;
        }

        static JsonData readDinoInfo(Call c)
        {
            Member m = c.member();
            JsonData data = new JsonData();
            data["dino"] = new DinoStore(c, m).dino(c.request.Int("dinoId"));
            return data;
        }

        static JsonData addDinoLimit(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            if (m.tribe.Int("dinoLimit") >= s.misc("dinoSpaceUpperLimit", 0)) throw new ApiError(DinoStore.checkDataFailed, "dino space is at its limit");
            s.pay("soulGem", s.misc("dinoSpaceCost", 0));
            m.tribe["dinoLimit"] = m.tribe.Int("dinoLimit") + s.misc("dinoSpaceGrowthAmount", 0);
            return DinoStore.empty();
        }

        // The next zoo to the right, for the wood and stone of a level 1 zoo (house type 7).
        static JsonData createDinoZoo(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            JsonData zoos = m.tribe["dinoZoos"];
            int positionID = c.request["dinoZoo"].Int("positionID");
            if (positionID != zoos.Count + 1) throw new ApiError(DinoStore.checkDataFailed, "the next zoo goes at " + (zoos.Count + 1));
            JsonData limits = s.sheet("staticTribalBuildLimit");
            if (zoos.Count >= limits[limits.Count - 1].Int("dinoZoo")) throw new ApiError(DinoStore.checkDataFailed, "no more zoos");
            JsonData cost = null;
            foreach (JsonData r in s.sheet("staticHouse")) if (r.Int("type") == DinoStore.dinoZooHouse && r.Int("level") == 1) cost = r;
            if (cost == null) throw new ApiError(Api.systemError, "no zoo in staticHouse");
            s.pay("wood", cost.Int("requiredWood"), "stone", cost.Int("requiredStone"));
            JsonData zoo = new JsonData();
            zoo["id"] = DinoStore.newId(zoos);
            zoo["positionID"] = positionID;
            zoo["profitStartTime"] = now;
            zoo["isBuilding"] = false;
            zoo["dinoInZoo"] = -1;
            zoos.Add(zoo);
            s.gainTribalExp(DinoStore.expCreateZoo);
            JsonData data = new JsonData();
            data["dinoZoo"] = zoo;
            return data;
        }

        // Moves a dino into the zoo (its former zoo empties, its healing restarts), or the zoo's
        // dino out with dinoId -1.
        static JsonData dinoSetDinoZoo(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            int zooId = c.request.Int("zooId");
            int dinoId = c.request.Int("dinoId");
            JsonData zoo = null;
            foreach (JsonData z in m.tribe["dinoZoos"]) if (z.Int("id") == zooId) zoo = z;
            if (zoo == null) throw new ApiError(DinoStore.checkDataFailed, "no zoo " + zooId);
            foreach (JsonData d in m.tribe["dinos"]) if (d.Int("dinoZooID") == zooId) d["dinoZooID"] = -1;
            zoo["dinoInZoo"] = -1;
            if (dinoId > 0)
            {
                JsonData dino = s.dino(dinoId);
                foreach (JsonData z in m.tribe["dinoZoos"]) if (z.Int("dinoInZoo") == dinoId) z["dinoInZoo"] = -1;
                dino["dinoZooID"] = zooId;
                dino["startHealingTime"] = now;
                zoo["dinoInZoo"] = dinoId;
            }
            return DinoStore.empty();
        }

        // ---- Store ----

        // Draws from the draw's pool (data/draws.json) at its price: the batch price for a full
        // batch. Dinos come as dino items, which convertDino turns into dinos.
        static JsonData drawGifts(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            JsonData draw = s.row("staticDrawSetting_" + DinoStore.locale, "drawId", c.request.Int("drawId"));
            int count = c.request.Int("drawCount");
            if (draw == null || now < draw.Long("startTime", 0) || now > draw.Long("endTime", long.MaxValue)) throw new ApiError(DinoStore.checkDataFailed, "no such draw running");
            if (count != 1 && count != draw.Int("maxDrawCount")) throw new ApiError(DinoStore.checkDataFailed, "draw once or a full batch");
            int price = count == draw.Int("maxDrawCount") ? draw.Int("maxResourceAmount") : draw.Int("resourceAmount");
            int resourceType = c.request.Int("resourceType");
            // A coin draw may be paid in soul gems at the exchange rate.
            if (draw.Int("resourceType") == (int)ResourceType.Coin && resourceType == (int)ResourceType.SoulGem) price = s.soulGemCost(price);
            else if (resourceType != draw.Int("resourceType")) throw new ApiError(DinoStore.checkDataFailed, "wrong currency for this draw");
            s.pay(DinoStore.currencyField(resourceType), price);
            if (resourceType == (int)ResourceType.SoulGem) m.tribe["soulGemNum"] = (m.tribe.Int("soulGemNum", 0) + count) % 30;

            JsonData pool = c.state.readData("draws.json")[draw.Int("drawId").ToString()];
            bool forceItem = c.request.Bool("forceItem");
            JsonData gifts = State.array();
            for (int i = 0; i < count; i++)
            {
                JsonData gift = s.pick(pool, forceItem);
                m.give(gift.Int("type"), gift.Int("amount"));
                JsonData item = new JsonData();
                item["type"] = gift.Int("type");
                item["amount"] = gift.Int("amount");
                gifts.Add(item);
            }
            JsonData data = new JsonData();
            data["gifts"] = gifts;
            return data;
        }

        // The store events of the deposit sheet that are on and that the tribe's level allows join
        // the member's progress (readDeposits), active from their start, nothing done yet.
        static void openStoreEvents(Call c, Member m)
        {
            DinoStore s = new DinoStore(c, m);
            foreach (JsonData e in s.sheet("staticDeposit_" + DinoStore.locale))
            {
                bool known = false;
                foreach (JsonData p in m.storeEvents) if (p.Int("depositId") == e.Int("id")) known = true;
                if (known || e.Long("startTime") > now || now > e.Long("endTime") || e.Int("requiredLevel") > m.tribalLevel) continue;
                JsonData progress = new JsonData();
                progress["depositId"] = e.Int("id");
                progress["amount"] = 0;
                progress["personalFinishCount"] = 0;
                progress["serverFinishCount"] = 0;
                progress["activeTime"] = e.Long("startTime");
                m.storeEvents.Add(progress);
            }
        }

        // Soul gems for coins (the SoulGemToCoin products of data/cashItems.json).
        static JsonData soulGemToCoin(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            JsonData item = s.cashItem(Shop.GroupId.SoulGemToCoin, c.request.String("itemId"));
            if (item == null) throw new ApiError(DinoStore.checkDataFailed, "no such product");
            s.pay("soulGem", (int)item.Float("amount", 0f));
            JsonData gift = item["gifts"][0];
            m.give(gift.Int("type"), gift.Int("offer", 0));
            return DinoStore.empty();
        }

        // A store purchase the billing service paid: gives the product once per purchase token,
        // its first-purchase amount the first time.
        static JsonData purchaseGoogleProducts(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            string productId = c.request.String("productId");
            string token = c.request.String("token");
            JsonData item = s.cashItem(Shop.GroupId.CashToSoulGam, productId) ?? s.cashItem(Shop.GroupId.CashItem, productId);
            if (item == null) throw new ApiError(DinoStore.leGameItemNotFound, "no product " + productId);
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(c.request.String("transactionId"))) throw new ApiError(DinoStore.checkDataFailed, "no purchase token");
            foreach (Member other in c.state.members.Values)
            {
                if (other.purchaseTokens.Contains(token)) throw new ApiError(DinoStore.leGameRepeatedOrder, "purchase already honoured");
            }
            m.purchaseTokens.Add(token);
            JsonData bought = null;
            foreach (JsonData info in m.cashInfo) if (info.String("itemId") == productId) bought = info;
            bool first = bought == null || bought.Int("num") <= 0;
            foreach (JsonData gift in item["gifts"]) m.give(gift.Int("type"), first ? gift.Int("first", gift.Int("offer", 0)) : gift.Int("offer", 0));
            if (bought == null)
            {
                bought = new JsonData();
                bought["itemId"] = productId;
                bought["num"] = 0;
                m.cashInfo.Add(bought);
            }
            bought["num"] = bought.Int("num") + 1;
            return DinoStore.empty();
        }

        // The market on offer; a new one once its hour is up.
        static JsonData readBlackMarket(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            if (m.blackMarket == null || now >= m.blackMarket.Long("resetTime") + DinoStore.marketHour) s.restockMarket();
            return DinoStore.market(m);
        }

        // A new market at once, for soul gems.
        static JsonData resetBlackMarket(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            s.pay("soulGem", DinoStore.marketRefreshCost);
            s.restockMarket();
            return DinoStore.market(m);
        }

        // One offer of the market, at its discounted price; a coin price may be paid in soul gems.
        static JsonData buyBlackMarketItem(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            if (m.blackMarket == null) throw new ApiError(DinoStore.checkDataFailed, "no market read");
            JsonData offer = null;
            foreach (JsonData o in m.blackMarket["itemIdList"]) if (o.Int("fieldID") == c.request.Int("field")) offer = o;
            if (offer == null || offer.Bool("bought")) throw new ApiError(DinoStore.checkDataFailed, "no such offer");
            int itemType = offer.Int("itemId");
            if (itemType >= 3510 && itemType < 4000 && DinoStore.contains(m.formulas, itemType)) throw new ApiError(DinoStore.checkDataFailed, "formula already known");
            int cost = (int)Math.Ceiling((double)((decimal)offer.Int("resourceAmount") * (1 - (decimal)offer.Float("discount", 0f))));
            int resourceType = c.request.Int("resourceType");
            if (offer.Int("resourceType") == (int)ResourceType.Coin && resourceType == (int)ResourceType.SoulGem) cost = s.soulGemCost(cost);
            else if (resourceType != offer.Int("resourceType")) throw new ApiError(DinoStore.checkDataFailed, "wrong currency for this offer");
            s.pay(DinoStore.currencyField(resourceType), cost);
            if (itemType >= 3510 && itemType < 4000) m.formulas.Add(itemType);
            else m.give(itemType, offer.Int("amount"));
            offer["bought"] = true;
            return DinoStore.empty();
        }

        // A blessing (staticBlessing) for its time; it replaces one of the same type.
        static JsonData buyBlessing(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            int id = c.request["blessing"].Int("id");
            JsonData blessing = s.row("staticBlessing", "id", id);
            if (blessing == null) throw new ApiError(DinoStore.checkDataFailed, "no blessing " + id);
            s.pay("soulGem", blessing.Int("soulGem"));
            JsonData kept = State.array();
            foreach (JsonData b in m.tribe["blessings"])
            {
                JsonData kind = s.row("staticBlessing", "id", b.Int("id"));
                if (kind == null || kind.Int("type") != blessing.Int("type")) kept.Add(b);
            }
            JsonData bought = new JsonData();
            bought["id"] = id;
            bought["endTime"] = now + blessing.Long("time");
            kept.Add(bought);
            m.tribe["blessings"] = kept;
            return DinoStore.empty();
        }

        static JsonData removeBlessing(Call c)
        {
            Member m = c.member();
            int id = c.request["blessing"].Int("id");
            JsonData kept = State.array();
            foreach (JsonData b in m.tribe["blessings"]) if (b.Int("id") != id) kept.Add(b);
            m.tribe["blessings"] = kept;
            return DinoStore.empty();
        }

        // A code of data/exchangeCodes.json, once per member and up to its limit in all; its gifts
        // come as a gift mail.
        static JsonData receiveExchangeCode(Call c)
        {
            Member m = c.member();
            string code = c.request.String("code").Trim().ToUpperInvariant();
            JsonData entry = null;
            foreach (JsonData e in c.state.readData("exchangeCodes.json")) if (e.String("code").ToUpperInvariant() == code) entry = e;
            if (entry == null) throw new ApiError(DinoStore.exchangeCodeInvalid, "invalid code");
            if (m.exchangeCodes.Contains(code)) throw new ApiError(DinoStore.exchangeCodeUsed, "code already used");
            int uses = 0;
            foreach (Member other in c.state.members.Values) if (other.exchangeCodes.Contains(code)) uses++;
            if (uses >= entry.Int("limit")) throw new ApiError(DinoStore.exchangeCodeOverUsed, "code used up");
            m.exchangeCodes.Add(code);
            DinoStore.giftMail(m, entry["gifts"]);
            return DinoStore.empty();
        }

        // ---- Missions, daily bonus, tutorials ----

        // The member's missions but the seven-day ones (and their clock, task 3999).
        static JsonData readTasks(Call c)
        {
            Member m = c.member();
            return new DinoStore(c, m).tasks(false);
        }

        static JsonData read7DayTasks(Call c)
        {
            Member m = c.member();
            return new DinoStore(c, m).tasks(true);
        }

        // Gives a held mission's gifts (staticTask); the next mission of its group takes its place.
        static JsonData receiveTaskGift(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            int taskId = c.request.Int("taskId");
            JsonData task = s.task(taskId);
            JsonData setting = s.row("staticTask", "id", taskId);
            if (task == null || setting == null) throw new ApiError(DinoStore.checkDataFailed, "no mission " + taskId);
            if (!s.missionDone(task, setting)) throw new ApiError(DinoStore.checkDataFailed, "mission " + taskId + " is not finished");
            foreach (JsonData gift in setting["gifts"]) m.give(gift.Int("type"), gift.Int("amount"));
            JsonData tasks = State.array();
            foreach (JsonData t in m.tribe["tasks"]) if (t != task) tasks.Add(t);
            foreach (JsonData next in s.sheet("staticTask"))
            {
                if (next.Int("groupId") == setting.Int("groupId") && next.Int("groupSort") == setting.Int("groupSort") + 1) tasks.Add(DinoStore.newTask(next));
            }
            m.tribe["tasks"] = tasks;
            return DinoStore.empty();
        }

        // Marks a held teaching mission finished and gives its gifts (the game adds mission 509's
        // to the tribe as it closes it); the next mission of its group (staticTask), unless held
        // already, takes its place. The last of a group stays held, finished
        // (MissionCenter.isHOCconstructionCompleted).
        static JsonData closeTeachingTask(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            int taskId = c.request.Int("taskId");
            JsonData task = s.task(taskId);
            if (task == null || (bool)task["finished"]) throw new ApiError(DinoStore.checkDataFailed, "no open mission " + taskId);
            task["finished"] = true;
            JsonData setting = s.row("staticTask", "id", taskId);
            if (setting == null) return DinoStore.empty();
            foreach (JsonData gift in setting["gifts"]) m.give(gift.Int("type"), gift.Int("amount"));
            foreach (JsonData next in s.sheet("staticTask"))
            {
                if (next.Int("groupId") != setting.Int("groupId") || next.Int("groupSort") != setting.Int("groupSort") + 1) continue;
                if (s.task(next.Int("id")) != null) continue;
                JsonData tasks = State.array();
                foreach (JsonData t in m.tribe["tasks"]) tasks.Add(t == task ? DinoStore.newTask(next) : t);
                m.tribe["tasks"] = tasks;
            }
            return DinoStore.empty();
        }

        // The next day's gift of this month's list (staticDailyLoginGifts), once per daily period.
        static JsonData receiveDailyLoginGift(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            long nextReset = s.nextDailyReset(now);
            long periodStart = nextReset - DinoStore.day;
            JsonData login = m.tribe.ContainsKey("dailyLogin") ? m.tribe["dailyLogin"] : null;
            long last = login == null ? 0 : login.Long("receiveTime", 0);
            int num = login == null ? 0 : login.Int("num", 0);
            if (last >= periodStart) throw new ApiError(DinoStore.checkDataFailed, "today's gift is taken");
            int month = DinoStore.monthOf(nextReset);
            if (last <= 0 || DinoStore.monthOf(s.nextDailyReset(last)) != month) num = 0;
            JsonData gift = null;
            foreach (JsonData r in s.sheet("staticDailyLoginGifts")) if (r.Int("month") == month && r.Int("num") == num + 1) gift = r;
            if (gift == null) throw new ApiError(DinoStore.checkDataFailed, "this month's gifts are all taken");
            m.give(gift.Int("type"), gift.Int("amount"));
            login = new JsonData();
            login["receiveTime"] = now;
            login["num"] = num + 1;
            m.tribe["dailyLogin"] = login;
            return DinoStore.empty();
        }
    }

    // The rules the handlers above share, on one member's tribe.
    class DinoStore
    {
        public const int checkDataFailed = (int)ResponseType.ErrorType.checkDataFailed;
        public const int exchangeCodeInvalid = (int)ResponseType.ErrorType.exchangeCodeInvalid;
        public const int exchangeCodeUsed = (int)ResponseType.ErrorType.exchangeCodeUsed;
        public const int exchangeCodeOverUsed = (int)ResponseType.ErrorType.exchangeCodeOverUsed;
        public const int leGameRepeatedOrder = (int)ResponseType.ErrorType.leGameRepeatedOrder;
        public const int leGameItemNotFound = (int)ResponseType.ErrorType.leGameItemNotFound;
        public const int expCreateZoo = (int)DatabaseManager.EventType.createZoo;
        public const int expUpgradeDino = (int)DatabaseManager.EventType.upgradeDino;
        public const int expEvoluteDino = (int)DatabaseManager.EventType.evoluteDino;
        public const int expUpgradeRune = (int)DatabaseManager.EventType.upgradeRune;
        // Item types: the five relics from 11; a dino of species n is the item 2000 + n.
        public const int firstRelic = (int)DatabaseManager.ItemType.boneRelic;
        public const int dinoItemBase = 2000;
        // Pieces of species n are the item 1000 + n.
        public const int dinoPieceBase = 1000;
        public const int dinoZooHouse = (int)HouseType.dinoZoo;
        public const long marketHour = 3600000;
        public const int marketRefreshCost = 10;
        public const int marketOffers = 6;
        public const long day = 86400000;
        // The game reads its draw and store sheets in its first locale.
        public const string locale = "zh_TW";

        static readonly Random dice = new Random();
        readonly Call c;
        readonly Member m;
        readonly Dictionary<string, JsonData> sheets = new Dictionary<string, JsonData>();

        public DinoStore(Call c, Member m)
        {
            this.c = c;
            this.m = m;
        }

        public static JsonData empty()
        {
            JsonData o = new JsonData();
            o.SetJsonType(JsonType.Object);
            return o;
        }

        public static int num(JsonData v)
        {
            return Convert.ToInt32(v.ToString());
        }

        public static int[] ints(JsonData list)
        {
            int[] a = new int[list.Count];
            for (int i = 0; i < a.Length; i++) a[i] = num(list[i]);
            return a;
        }

        public static bool contains(JsonData list, int value)
        {
            return Array.IndexOf(ints(list), value) >= 0;
        }

        public static int newId(JsonData list)
        {
            int id = 0;
            foreach (JsonData x in list) id = Math.Max(id, x.Int("id"));
            return id + 1;
        }

        public static string currencyField(int resourceType)
        {
            switch (resourceType)
            {
                case (int)DatabaseManager.ItemType.coin: return "coin";
                case (int)DatabaseManager.ItemType.soulGem: return "soulGem";
                case (int)DatabaseManager.ItemType.summonPoint: return "summonPoint";
                case (int)DatabaseManager.ItemType.friendlyPoint: return "friendlyPoint";
                case (int)DatabaseManager.ItemType.hocPoint: return "hocPoint";
                default: throw new ApiError(checkDataFailed, "unknown currency " + resourceType);
            }
        }

        public JsonData sheet(string name)
        {
            JsonData s;
            if (sheets.TryGetValue(name, out s)) return s;
            string text = c.state.staticSheet(name);
            if (text == null) throw new ApiError(Api.systemError, "no static sheet " + name);
            s = JsonMapper.ToObject(text);
            sheets[name] = s;
            return s;
        }

        public JsonData row(string sheetName, string key, int value)
        {
            foreach (JsonData r in sheet(sheetName)) if (r.Int(key) == value) return r;
            return null;
        }

        public int misc(string key, int fallback)
        {
            return sheet("staticMisc").Int(key, fallback);
        }

        public JsonData species(int id)
        {
            JsonData r = row("staticDinoInfo", "id", id);
            if (r == null) throw new ApiError(checkDataFailed, "no species " + id);
            return r;
        }

        public JsonData dino(int id)
        {
            foreach (JsonData d in m.tribe["dinos"]) if (d.Int("id") == id) return d;
            throw new ApiError(checkDataFailed, "no dino " + id);
        }

        // ---- paying and taking ----

        // Takes the amounts from the tribe's fields, all or nothing.
        public void pay(params object[] fieldsAndAmounts)
        {
            for (int i = 0; i < fieldsAndAmounts.Length; i += 2)
            {
                string field = (string)fieldsAndAmounts[i];
                if (m.tribe.Int(field, 0) < (int)fieldsAndAmounts[i + 1]) throw new ApiError(checkDataFailed, "not enough " + field);
            }
            for (int i = 0; i < fieldsAndAmounts.Length; i += 2)
            {
                string field = (string)fieldsAndAmounts[i];
                m.tribe[field] = m.tribe.Int(field, 0) - (int)fieldsAndAmounts[i + 1];
            }
        }

        // DatabaseManager.getSoulgemCost: coins to soul gems at the exchange rate, rounded up.
        public int soulGemCost(int coins)
        {
            return (int)Math.Ceiling((double)coins / sheet("staticExchangeRate")[0].Int("amount"));
        }

        // resourceType 1: coins, 2: their worth in soul gems.
        public void payCoinOrSoulGem(int resourceType, int coins)
        {
            if (resourceType == (int)ResourceType.Coin) pay("coin", coins);
            else if (resourceType == (int)ResourceType.SoulGem) pay("soulGem", soulGemCost(coins));
            else throw new ApiError(checkDataFailed, "pay with coins or soul gems");
        }

        // How many the tribe holds of an item type: its field (coin, clover, meat, ...) or the backpack.
        public int owned(int type)
        {
            string field = ((DatabaseManager.ItemType)type).ToString();
            if (m.tribe.ContainsKey(field)) return m.tribe.Int(field, 0);
            foreach (JsonData item in m.tribe["backpack"]) if (item.Int("type") == type) return item.Int("amount");
            return 0;
        }

        // Takes items as ItemInfoObject.addToTribe takes them; a backpack entry at 0 is dropped.
        public void take(int type, int amount)
        {
            if (amount <= 0) return;
            if (owned(type) < amount) throw new ApiError(checkDataFailed, "not enough of item " + type);
            string field = ((DatabaseManager.ItemType)type).ToString();
            if (m.tribe.ContainsKey(field))
            {
                m.tribe[field] = m.tribe.Int(field) - amount;
                return;
            }
            JsonData kept = State.array();
            foreach (JsonData item in m.tribe["backpack"])
            {
                if (item.Int("type") == type) item["amount"] = item.Int("amount") - amount;
                if (item.Int("amount") > 0) kept.Add(item);
            }
            m.tribe["backpack"] = kept;
        }

        public void gainTribalExp(int eventType)
        {
            JsonData exp = row("staticEventExp", "id", eventType);
            if (exp != null) m.tribe["tribalExp"] = m.tribe.Int("tribalExp") + exp.Int("exp");
        }

        public void addToBook(int speciesId)
        {
            if (!contains(m.dinoBook, speciesId)) m.dinoBook.Add(speciesId);
        }

        // ---- dinos ----

        // Dino.getProvidedExp: fixed for the exp species, else by level and star level.
        public int providedExp(JsonData d)
        {
            switch (d.Int("staticDataID"))
            {
                case 996: return misc("smallExpDinoProvides", 0);
                case 997: return misc("mediumExpDinoProvides", 0);
                case 998: return misc("largeExpDinoProvides", 0);
            }
            return UnityEngine.Mathf.FloorToInt((10 + d.Int("level")) * UnityEngine.Mathf.Pow(species(d.Int("staticDataID")).Int("starLevel"), 1.5f));
        }

        // Dino.isSameEvoGroup: one species is the other or lies on its evolution line.
        public bool sameEvoGroup(int a, int b)
        {
            if (a == b) return true;
            JsonData low = species(species(a).Int("starLevel") >= species(b).Int("starLevel") ? b : a);
            int high = low.Int("id") == b ? a : b;
            while (low.Int("evoID") > 0)
            {
                low = species(low.Int("evoID"));
                if (low.Int("id") == high) return true;
            }
            return false;
        }

        // Dino.gainExp: levels up to the lower of the tribe level and the dino's cap, and the
        // soul level up to its limit and the species' star level.
        public void gainDinoExp(JsonData target, int gain, int soulGain)
        {
            DinoDynamicInfoObject d = new DinoDynamicInfoObject(target);
            DinoStaticInfoObject st = new DinoStaticInfoObject(species(d.staticDataID));
            int cap = Math.Min(m.tribe.Int("tribalLevel"), d.curLevelCap);
            if (gain > 0 && d.level < cap)
            {
                d.exp += gain;
                while (true)
                {
                    int required = Dino.getMaxExp(d, st);
                    if (d.level == cap)
                    {
                        d.exp = 0;
                        break;
                    }
                    if (d.exp < required) break;
                    d.exp -= required;
                    d.level++;
                }
            }
            int soulCap = Math.Min(d.getSoulLevelLimit(), st.starLevel);
            if (d.soulLevel <= soulCap && d.soulLevel < st.starLevel)
            {
                d.soulExp += soulGain;
                while (true)
                {
                    if (d.soulLevel >= soulCap)
                    {
                        if (d.soulExp > d.getSoulExpLimit()) d.soulExp = d.getSoulExpLimit();
                        break;
                    }
                    if (d.soulExp < d.getSoulExpLimit()) break;
                    d.soulExp -= d.getSoulExpLimit();
                    d.soulLevel++;
                }
            }
            // DinoLevelingAnimation refills a dino that levels up.
            if (d.level > target.Int("level"))
            {
                target["staminaBase"] = misc("dinoMaxStamina", 100);
                target["startHealingTime"] = Api.now;
            }
            target["level"] = d.level;
            target["exp"] = d.exp;
            target["soulLevel"] = d.soulLevel;
            target["soulExp"] = d.soulExp;
        }

        // A dino leaves the tribe: out of its zoo, off whatever it is a soul of, its own souls free.
        public void removeDinoFromTribe(JsonData d)
        {
            int id = d.Int("id");
            foreach (JsonData zoo in m.tribe["dinoZoos"]) if (zoo.Int("dinoInZoo") == id) zoo["dinoInZoo"] = -1;
            foreach (JsonData other in m.tribe["dinos"]) clearSlot(other["equipDinoIds"], id);
            foreach (JsonData house in m.tribe["houses"]) if (house.ContainsKey("equipDinoIds")) clearSlot(house["equipDinoIds"], id);
            foreach (int soul in ints(d["equipDinoIds"]))
            {
                if (soul <= 0) continue;
                foreach (JsonData other in m.tribe["dinos"]) if (other.Int("id") == soul) other["isEquipped"] = false;
            }
            JsonData kept = State.array();
            foreach (JsonData other in m.tribe["dinos"]) if (other.Int("id") != id) kept.Add(other);
            m.tribe["dinos"] = kept;
        }

        static void clearSlot(JsonData slots, int id)
        {
            for (int i = 0; i < slots.Count; i++) if (num(slots[i]) == id) slots[i] = -1;
        }

        // The soul slots of a dino (targetType 0) or of the member's tower of that house type.
        public JsonData soulSlots(int targetType, int targetId)
        {
            if (targetType == 0) return dino(targetId)["equipDinoIds"];
            foreach (JsonData house in m.tribe["houses"])
            {
                if (house.Int("id") == targetId && house.Int("type") == targetType && house.ContainsKey("equipDinoIds")) return house["equipDinoIds"];
            }
            throw new ApiError(checkDataFailed, "no tower " + targetId);
        }

        public int[] runeSlots(JsonData d, int[] runes)
        {
            if (runes.Length != d["runeID"].Count) throw new ApiError(checkDataFailed, "wrong number of rune slots");
            return runes;
        }

        // A new dino of the species as the tribe holds it (newMember.json's shape), in the book.
        public JsonData newDino(int speciesId)
        {
            JsonData st = species(speciesId);
            JsonData d = new JsonData();
            d["id"] = newId(m.tribe["dinos"]);
            d["nickname"] = string.Empty;
            d["staticDataID"] = speciesId;
            d["curSkin"] = st.Int("defaultSkinId");
            d["dinoZooID"] = -1;
            d["isLocked"] = false;
            d["exp"] = 0;
            d["discoverId"] = -1;
            d["startDiscoverTime"] = -1L;
            d["level"] = 1;
            d["curLevelCap"] = Math.Min(10, st.Int("maxLevel"));
            d["soulLevel"] = 1;
            d["soulExp"] = 0;
            d["staminaBase"] = misc("dinoMaxStamina", 100);
            d["startHealingTime"] = -1L;
            d["runeID"] = JsonMapper.ToObject("[-1, -1, -1, -1, -1]");
            d["battleItems"] = JsonMapper.ToObject("[-1, -2, -2]");
            d["isEquipped"] = false;
            d["startEquipCDTime"] = -1L;
            d["equipDinoIds"] = JsonMapper.ToObject("[-1, -2, -2]");
            d["isInHOC"] = false;
            d["gender"] = dice.Next(1, 3);
            d["ivHp"] = Math.Round(dice.NextDouble(), 2);
            d["ivDps"] = Math.Round(dice.NextDouble(), 2);
            d["element"] = dice.Next(1, 4);
            d["equipPeopleIds"] = JsonMapper.ToObject("[-1, -1]");
            m.tribe["dinos"].Add(d);
            addToBook(speciesId);
            return d;
        }

        // One gift of a draw's pool by weight; forceItem leaves the dinos out.
        public JsonData pick(JsonData pool, bool forceItem)
        {
            List<JsonData> entries = new List<JsonData>();
            int total = 0;
            foreach (JsonData e in pool)
            {
                int type = e.Int("type");
                if (forceItem && type >= dinoItemBase && type < dinoItemBase + 1000) continue;
                entries.Add(e);
                total += e.Int("weight", 1);
            }
            if (total <= 0) throw new ApiError(Api.systemError, "the draw has nothing to give");
            int roll = dice.Next(total);
            foreach (JsonData e in entries)
            {
                roll -= e.Int("weight", 1);
                if (roll < 0) return e;
            }
            return entries[entries.Count - 1];
        }

        // ---- store ----

        public JsonData cashItem(Shop.GroupId group, string itemId)
        {
            JsonData items = c.state.readData("cashItems.json")[((int)group).ToString()];
            foreach (JsonData item in items) if (item.String("itemId") == itemId) return item;
            return null;
        }

        // marketOffers offers of data/blackMarket.json, as MarketItemInfoObject reads them.
        public void restockMarket()
        {
            List<JsonData> pool = new List<JsonData>();
            foreach (JsonData o in c.state.readData("blackMarket.json")) pool.Add(o);
            JsonData offers = State.array();
            for (int field = 1; field <= marketOffers && pool.Count > 0; field++)
            {
                JsonData o = pool[dice.Next(pool.Count)];
                pool.Remove(o);
                o["fieldID"] = field;
                o["bought"] = false;
                offers.Add(o);
            }
            m.blackMarket = new JsonData();
            m.blackMarket["resetTime"] = Api.now;
            m.blackMarket["itemIdList"] = offers;
        }

        public static JsonData market(Member m)
        {
            JsonData data = new JsonData();
            data["blackMarket"] = m.blackMarket;
            return data;
        }

        // A gift mail (Mail type gmGift) and its gift, as readMessage and readGift send them.
        public static void giftMail(Member m, JsonData gifts)
        {
            int id = Math.Max(newId(m.mails), newId(m.gifts));
            JsonData mail = new JsonData();
            mail["id"] = id;
            mail["type"] = (int)Mailbox.MailType.gmGift;
            mail["senderId"] = -1;
            mail["senderShowId"] = -1;
            mail["senderName"] = string.Empty;
            mail["senderImg"] = "-1";
            mail["senderTotem"] = -1;
            mail["title"] = string.Empty;
            mail["message"] = string.Empty;
            mail["createTime"] = Api.now;
            m.mails.Add(mail);
            JsonData gift = new JsonData();
            gift["id"] = id;
            gift["messageId"] = id;
            gift["gifts"] = JsonMapper.ToObject(gifts.ToJson());
            gift["createTime"] = Api.now;
            gift["receiveTime"] = -1L;
            m.gifts.Add(gift);
        }

        // ---- missions ----

        public JsonData task(int taskId)
        {
            foreach (JsonData t in m.tribe["tasks"]) if (t.Int("taskId") == taskId) return t;
            return null;
        }

        // MissionCenter.isNewbieMission (group types 100 to 199) and the seven-day clock, task 3999.
        public JsonData tasks(bool sevenDay)
        {
            JsonData list = State.array();
            foreach (JsonData t in m.tribe["tasks"])
            {
                JsonData setting = row("staticTask", "id", t.Int("taskId"));
                bool newbie = t.Int("taskId") == 3999 || (setting != null && setting.Int("groupType") / 100 == 1);
                if (newbie == sevenDay) list.Add(t);
            }
            JsonData data = new JsonData();
            data["tasks"] = list;
            return data;
        }

        // The missions the server can judge from the tribe (tribe level, dino level) must be met;
        // the others the game counts itself.
        public bool missionDone(JsonData task, JsonData setting)
        {
            int target = setting.Int("parameter");
            switch (setting.Int("groupId"))
            {
                case (int)MissionCenter.MissionGroup.tribeLevelup:
                    return m.tribe.Int("tribalLevel") >= target;
                case (int)MissionCenter.MissionGroup.upgradeDino:
                    foreach (JsonData d in m.tribe["dinos"]) if (d.Int("level") >= target) return true;
                    return false;
            }
            return true;
        }

        public static JsonData newTask(JsonData setting)
        {
            JsonData t = new JsonData();
            t["taskId"] = setting.Int("id");
            t["groupId"] = setting.Int("groupId");
            t["number"] = setting.Int("init", 0);
            t["finished"] = false;
            t["receiveStartTime"] = -1L;
            t["taskEndTime"] = -1L;
            t["receiveEndTime"] = -1L;
            return t;
        }

        // DatabaseManager.updateResetTime: the next daily reset (UTC, dailyResetClock) after time.
        public long nextDailyReset(long time)
        {
            DateTime t = DatabaseManager.Jan1st1970.AddMilliseconds(time);
            int hour = misc("dailyResetClock", 0);
            if (t.Hour >= hour) t = t.AddDays(1);
            return (long)(new DateTime(t.Year, t.Month, t.Day, hour, 0, 0) - DatabaseManager.Jan1st1970).TotalMilliseconds;
        }

        public static int monthOf(long time)
        {
            return DatabaseManager.Jan1st1970.AddMilliseconds(time).Month;
        }
    }
}
