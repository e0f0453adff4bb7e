// Stand-in for the game's server: the village, its villagers and production. Each handler checks
// the request against the member's tribe (as DatabaseManager/TribalInfoObject read it) and the
// static sheets, changes the tribe as the game changes its own copy, and answers what the game's
// DBC command reads.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LitJson;

namespace GameServer
{
    public static partial class Api
    {
        const int checkDataFailed = (int)ResponseType.ErrorType.checkDataFailed;
        const int houseIsDamaged = (int)ResponseType.ErrorType.houseIsDamaged;

        const int space = (int)HouseType.space;
        const int profitCoin = (int)DatabaseManager.ProfitType.coin;
        const int profitConstructing = (int)DatabaseManager.ProfitType.constructing;
        const int expCreateHouse = (int)DatabaseManager.EventType.createHouse;
        const int expCreateSpace = (int)DatabaseManager.EventType.createSpace;
        const int expUpgradeHouse = (int)DatabaseManager.EventType.upgradeHouse;
        const int workerClass = (int)People.Type.worker;
        const int attackerClass = (int)People.Type.attacker;

        static readonly Random dice = new Random();
        // The candidate each member was last offered (readPeopleCandidate), until housed.
        static readonly ConditionalWeakTable<Member, JsonData> candidates = new ConditionalWeakTable<Member, JsonData>();
        // A candidate who is a kept villager (Member.peopleKeepings): the villager item it came from.
        static readonly ConditionalWeakTable<JsonData, object> keptOffers = new ConditionalWeakTable<JsonData, object>();

        static partial void addVillage(Dictionary<string, Func<Call, JsonData>> h)
        {
            h["TribalAction/createSpace"] = createSpace;
            h["TribalAction/startCreateHouse"] = startCreateHouse;
            h["TribalAction/finishCreateHouse"] = finishCreateHouse;
            h["TribalAction/upHouse"] = upHouse;
            h["TribalAction/moveHouse"] = moveHouse;
            h["TribalAction/fixHouse"] = fixHouse;
            h["TribalAction/upTribalLv"] = upTribalLv;
            h["TribalAction/upTotem"] = upTotem;
            h["TribalAction/changeDefendedAreaPeopleSequence"] = changeDefendedAreaPeopleSequence;
            h["TribalAction/addHouseLiveArea"] = addHouseLiveArea;
            h["TribalAction/speedUpCreateHouse"] = speedUpCreateHouse;
            h["TribalAction/harvestDailyIncome"] = harvestDailyIncome;
            h["TribalAction/harvestSp"] = harvestSp;
            h["TribalAction/harvestCoin"] = harvestCoin;
            h["TribalAction/startProduceResource"] = startProduceResource;
            h["TribalAction/harvestProduceResource"] = harvestProduceResource;
            h["TribalAction/produceEvoItem"] = produceEvoItem;
            h["TribalAction/harvestEvoItem"] = harvestEvoItem;
            h["TribalAction/speedUpHarvestProduceResource"] = speedUpHarvestProduceResource;
            h["TribalAction/speedUpHarvestEvoItem"] = speedUpHarvestEvoItem;
            h["TribalAction/produceBattleItem"] = produceBattleItem;
            h["TribalAction/ReceiveGhostFires"] = receiveGhostFires;
            h["PeopleAction/readPeopleCandidate"] = readPeopleCandidate;
            h["PeopleAction/peopleSetHouse"] = peopleSetHouse;
            h["PeopleAction/peopleChangHouse"] = peopleChangeHouse;
            h["PeopleAction/peopleDel"] = peopleDel;
            h["PeopleAction/peopleFullStamina"] = peopleFullStamina;
            h["PeopleAction/changePeopleEquipments"] = changePeopleEquipments;
            h["PeopleAction/updatePeopleNickname"] = updatePeopleNickname;
            h["PeopleAction/deleteStaminaExhaustedPeople"] = deleteStaminaExhaustedPeople;
            h["PeopleAction/giveUpPeopleKeeping"] = giveUpPeopleKeeping;
            h["TribalAction/startTribalEvent"] = startTribalEvent;
            h["TribalAction/endTribalEvent"] = endTribalEvent;
        }

        // ---- Village: plots, houses, towers, tribe level ----

        // Buys the next plot (staticMaxPositionIDLimit) with coins or soul gems; a new space.
        static JsonData createSpace(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            int positionID = c.request["house"].Int("positionID");
            int next = 1;
            foreach (JsonData house in tribe["houses"]) if (house.Int("positionID") > 0) next++;
            if (positionID != next) throw new ApiError(checkDataFailed, "the next plot is " + next);
            JsonData req = row(c, "staticMaxPositionIDLimit", "maxPositionID", next);
            if (req == null) throw new ApiError(checkDataFailed, "no more plots");
            if (tribe.Int("tribalLevel") < req.Int("tribalLv")) throw new ApiError(checkDataFailed, "tribal level too low");
            payCoinOrSoulGem(c, tribe, c.request.Int("resourceType"), req.Int("resource"));
            gainExp(c, tribe, expCreateSpace);

            JsonData plot = new JsonData();
            plot["id"] = newId(tribe["houses"]);
            plot["type"] = space;
            plot["level"] = 1;
            plot["positionID"] = positionID;
            plot["profitType"] = 7;
            plot["profitStartTime"] = -1L;
            plot["profit"] = 0;
            plot["photoID"] = 1;
            plot["livingAreaSize"] = 0;
            plot["peopleInHouse"] = State.array();
            // TowerEditPage's five defender slots, empty.
            plot["defendedAreaPeopleSequence"] = JsonMapper.ToObject("[-1,-1,-1,-1,-1]");
            // Soul slots: -2 locked until bought.
            plot["equipDinoIds"] = JsonMapper.ToObject("[-2,-2,-2]");
            plot["damaged"] = false;
            plot["startDamagedTime"] = -1L;
            tribe["houses"].Add(plot);

            JsonData data = new JsonData();
            data["house"] = plot;
            return data;
        }

        // Builds a tower on a space: the type's level 1 costs, within the tribe level's build
        // limit. profitStartTime is when the building is done, as the game sets it.
        static JsonData startCreateHouse(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            JsonData req = c.request["house"];
            JsonData house = findHouse(tribe, req.Int("id"));
            int type = req.Int("type");
            if (house.Int("type") != space) throw new ApiError(checkDataFailed, "not a space");
            JsonData limits = row(c, "staticTribalBuildLimit", "lv", tribe.Int("tribalLevel"));
            string typeName = ((HouseType)type).ToString();
            if (type < (int)HouseType.voodooTower || type > (int)HouseType.wall || limits == null) throw new ApiError(checkDataFailed, "cannot build " + typeName);
            int built = 0;
            foreach (JsonData h in tribe["houses"]) if (h.Int("type") == type) built++;
            if (built >= limits.Int(typeName, 0)) throw new ApiError(checkDataFailed, "build limit reached");
            JsonData cost = houseSetting(c, type, 1);
            pay(tribe, "wood", cost.Int("requiredWood", 0), "stone", cost.Int("requiredStone", 0));

            house["type"] = type;
            house["level"] = 1;
            house["damaged"] = false;
            house["profitType"] = profitConstructing;
            house["profitStartTime"] = req.Long("profitStartTime", now);
            return obj();
        }

        static JsonData finishCreateHouse(Call c)
        {
            Member m = c.member();
            JsonData house = findHouse(m.tribe, c.request["house"].Int("id"));
            if (house.Int("profitType") != profitConstructing) throw new ApiError(checkDataFailed, "not being built");
            if (house.Long("profitStartTime") > now) throw new ApiError(checkDataFailed, "still being built");
            house["profitType"] = profitCoin;
            house["profitStartTime"] = now;
            house["profit"] = 0;
            gainExp(c, m.tribe, expCreateHouse);
            return obj();
        }

        // The next level's wood and stone (members here are in no guild, so no discount); arrow,
        // egg towers and walls show the next picture.
        static JsonData upHouse(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            JsonData house = findHouse(tribe, c.request["house"].Int("id"));
            int type = house.Int("type");
            if (house.Bool("damaged")) throw new ApiError(houseIsDamaged, "the house is damaged");
            if (type < (int)HouseType.voodooTower || type > (int)HouseType.wall || house.Int("profitType") == profitConstructing) throw new ApiError(checkDataFailed, "cannot upgrade this house");
            JsonData next = houseSetting(c, type, house.Int("level") + 1, false);
            if (next == null) throw new ApiError(checkDataFailed, "highest level");
            if (tribe.Int("tribalLevel") < next.Int("requiredTribalLv", 0)) throw new ApiError(checkDataFailed, "tribal level too low");
            pay(tribe, "wood", next.Int("requiredWood", 0), "stone", next.Int("requiredStone", 0));

            foldProfit(c, tribe, house);
            house["level"] = house.Int("level") + 1;
            if (type == (int)HouseType.arrowTower || type == (int)HouseType.eggTower || type == (int)HouseType.wall) house["photoID"] = c.request["house"].Int("photoID", house.Int("photoID")) + 1;
            gainExp(c, tribe, expUpgradeHouse);
            return obj();
        }

        // The whole layout: the placed houses swap places among their own plots.
        static JsonData moveHouse(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            Dictionary<int, int> moves = new Dictionary<int, int>();
            foreach (JsonData pair in c.request["houseList"]) moves[pair.Int("id")] = pair.Int("positionID");
            List<int> before = new List<int>(), after = new List<int>();
            foreach (JsonData house in tribe["houses"])
            {
                int pos = house.Int("positionID");
                int to;
                if (!moves.TryGetValue(house.Int("id"), out to)) to = pos;
                if ((pos > 0) != (to > 0) || (pos <= 0 && pos != to)) throw new ApiError(checkDataFailed, "only placed houses move");
                if (pos > 0) { before.Add(pos); after.Add(to); }
            }
            before.Sort();
            after.Sort();
            if (string.Join(",", before) != string.Join(",", after)) throw new ApiError(checkDataFailed, "plots do not match");
            foreach (JsonData house in tribe["houses"])
            {
                int to;
                if (moves.TryGetValue(house.Int("id"), out to)) house["positionID"] = to;
            }
            return obj();
        }

        // Repairs a damaged defence tower: level × the type's rate in wood (25) and stone (26);
        // its villagers spend the stamina of a defence.
        static JsonData fixHouse(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            JsonData house = findHouse(tribe, c.request.Int("houseId"));
            int type = house.Int("type");
            if (!house.Bool("damaged") || type < (int)HouseType.voodooTower || type > (int)HouseType.wall) throw new ApiError(checkDataFailed, "nothing to repair");
            JsonData misc = sheet(c, "staticMisc");
            int wood = 0, stone = 0;
            if (misc.ContainsKey("buildingFixResourceRate") && misc["buildingFixResourceRate"].ContainsKey(type.ToString()))
            {
                JsonData rate = misc["buildingFixResourceRate"][type.ToString()];
                wood = (int)Math.Ceiling(house.Int("level") * rate.Float("25", 0));
                stone = (int)Math.Ceiling(house.Int("level") * rate.Float("26", 0));
            }
            pay(tribe, "wood", wood, "stone", stone);

            foldProfit(c, tribe, house);
            int staminaCost = misc.Int("peopleStaminaCostForDefend", 0);
            foreach (JsonData id in house["peopleInHouse"])
            {
                JsonData p = findPerson(tribe, num(id), false);
                if (p == null) continue;
                p["stamina"] = Math.Max(0, p.Int("stamina") - staminaCost);
                p["staminaUpdateTime"] = now;
            }
            house["damaged"] = false;
            updateDefenseSequence(tribe, house);
            return obj();
        }

        // Levels up once the experience reaches the next level's (staticUpRequireLv).
        static JsonData upTribalLv(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            int level = tribe.Int("tribalLevel");
            JsonData next = row(c, "staticUpRequireLv", "lv", level + 1);
            int required = next == null ? 0 : next.Int("requireExp");
            if (required <= 0 || tribe.Int("tribalExp") < required) throw new ApiError(checkDataFailed, "not enough experience");
            tribe["tribalExp"] = tribe.Int("tribalExp") - required;
            tribe["tribalLevel"] = level + 1;
            tribe["summonGem"] = 3;
            return obj();
        }

        // The totem shows a species of the member's dino book, as ChangeTotemSkinPage offers them.
        static JsonData upTotem(Call c)
        {
            Member m = c.member();
            int totem = c.request["tribe"].Int("totem");
            if (!new List<int>(m.dinoBook.IntArray()).Contains(totem)) throw new ApiError(checkDataFailed, "species " + totem + " is not in the dino book");
            m.tribe["totem"] = totem;
            return obj();
        }

        // A defence tower's defenders (-1 an empty slot): villagers living in it, each once, in the
        // slots the tribe level opens (staticDefendedArea); the slots after them stay empty. Its
        // coins so far are kept first, as SLGTower.changeProfitSpeed keeps them.
        static JsonData changeDefendedAreaPeopleSequence(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            JsonData house = findHouse(tribe, c.request["house"].Int("id"));
            int[] sequence = c.request["house"].IntArray("defendedAreaPeopleSequence", new int[0]);
            if (house.Bool("damaged")) throw new ApiError(houseIsDamaged, "the house is damaged");
            int slots = 0, open = 0;
            foreach (JsonData r in sheet(c, "staticDefendedArea"))
            {
                if (r.Int("type") != house.Int("type")) continue;
                slots++;
                if (tribe.Int("tribalLevel") >= r.Int("requiredTribalLv", 0)) open++;
            }
            if (sequence.Length > open) throw new ApiError(checkDataFailed, "the tower has " + open + " open slots");
            List<int> living = new List<int>(house["peopleInHouse"].IntArray());
            for (int i = 0; i < sequence.Length; i++)
            {
                if (sequence[i] > 0 && (Array.IndexOf(sequence, sequence[i]) != i || !living.Contains(sequence[i])))
                    throw new ApiError(checkDataFailed, "villager " + sequence[i] + " cannot defend here");
            }

            foldProfit(c, tribe, house);
            JsonData saved = State.array();
            for (int i = 0; i < slots; i++) saved.Add(i < sequence.Length ? sequence[i] : -1);
            house["defendedAreaPeopleSequence"] = saved;
            return obj();
        }

        // Opens a house's next living slot (staticHouseLiveArea): from its tribe level for its soul
        // gems, or its wood and stone when it asks none; before that level for its early price in
        // soul gems, where it has one (the house dialogs' unlock slot).
        static JsonData addHouseLiveArea(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            JsonData house = findHouse(tribe, c.request.Int("houseId"));
            JsonData next = null;
            foreach (JsonData r in sheet(c, "staticHouseLiveArea"))
            {
                if (r.Int("type") == house.Int("type") && r.Int("slotID") == house.Int("livingAreaSize") + 1) next = r;
            }
            if (next == null) throw new ApiError(checkDataFailed, "no more living slots");
            int soulGem = next.Int("requiredSoulgem", 0);
            if (tribe.Int("tribalLevel") < next.Int("requiredTribalLv", 0))
            {
                soulGem = next.Int("earlyAccessRequiredSoulgem", -1);
                if (soulGem < 0) throw new ApiError(checkDataFailed, "tribal level too low");
            }
            if (soulGem > 0) pay(tribe, "soulGem", soulGem);
            else pay(tribe, "wood", next.Int("requiredWood", 0), "stone", next.Int("requiredStone", 0));
            house["livingAreaSize"] = house.Int("livingAreaSize") + 1;
            return obj();
        }

        // Finishes a tower being built for soul gems, one at least (SLGHouseManager.speedUpBuilding).
        static JsonData speedUpCreateHouse(Call c)
        {
            Member m = c.member();
            JsonData house = findHouse(m.tribe, c.request["house"].Int("id"));
            if (house.Int("profitType") != profitConstructing) throw new ApiError(checkDataFailed, "not being built");
            paySpeedUp(m.tribe, c.request.Int("soulGem"), house.Long("profitStartTime"), 1);
            house["profitType"] = profitCoin;
            house["profitStartTime"] = now;
            house["profit"] = 0;
            gainExp(c, m.tribe, expCreateHouse);
            return obj();
        }

        // A House of Chiefs member's soul gems of the day (dailyIncomeSoulgem), once (FortuneSculpture).
        static JsonData harvestDailyIncome(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe, info = Social.plusInfo(c.state, m);
            if (!tribe.Bool("plus", false) || info.Bool("isReceived", false)) throw new ApiError(checkDataFailed, "no daily income to collect");
            tribe["soulGem"] = tribe.Int("soulGem") + sheet(c, "staticMisc").Int("dailyIncomeSoulgem", 0);
            info["isReceived"] = true;
            return obj();
        }

        // The summon points that rank battles earned (profitSp), raised by the guild's summon point
        // skill, all at once (RankStatusPage); a claim above them is refused.
        static JsonData harvestSp(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            accrueSp(c, tribe);
            int claimed = c.request.Int("harvestSp");
            int earned = (int)Math.Floor(tribe.Int("profitSp", 0) * (guildEffect(c, m, GuildSkillList.SummonPoint) + 1f));
            if (claimed < 0 || claimed > earned) throw new ApiError(checkDataFailed, "the tribe earned " + earned + " summon points");
            tribe["summonPoint"] = tribe.Int("summonPoint") + claimed;
            tribe["profitSp"] = 0;
            return obj();
        }

        // profitSp grows by the rate of the tier that the rank points reach (staticRankReward's
        // profitSp, none below its first row, as RankStatusPage shows the rate) for each whole
        // hour since profitSpStartTime; a new member's count starts now.
        internal static void accrueSp(Call c, JsonData tribe)
        {
            int rate = 0, reached = -1;
            foreach (JsonData tier in sheet(c, "staticRankReward"))
            {
                if (tier.Int("rank") <= tribe.Int("rank") && tier.Int("rank") > reached)
                {
                    reached = tier.Int("rank");
                    rate = tier.Int("profitSp");
                }
            }
            long start = tribe.Long("profitSpStartTime", 0), hours = start > 0 ? (now - start) / 3600000 : 0;
            tribe["profitSp"] = tribe.Int("profitSp", 0) + (int)hours * rate;
            tribe["profitSpStartTime"] = start > 0 ? start + hours * 3600000 : now;
        }

        // ---- Production ----

        // The coins a tower holds, as SLGTower counts them; a claim above them is refused, as the
        // house was damaged meanwhile (201) or the claim is wrong.
        static JsonData harvestCoin(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            JsonData req = c.request["harvest"];
            JsonData house = findHouse(tribe, req.Int("houseId"));
            int claimed = req.Int("harvestCoin");
            int held = (int)Math.Floor(Math.Floor(currentProfit(c, tribe, house)) * statusDown(c, house));
            if (claimed < 0 || claimed > held)
            {
                if (house.Bool("damaged")) throw new ApiError(houseIsDamaged, "the house is damaged");
                throw new ApiError(checkDataFailed, "the house holds " + held + " coins");
            }
            tribe["coin"] = tribe.Int("coin") + claimed;
            house["profitStartTime"] = now;
            house["profit"] = 0;
            return obj();
        }

        // A villager works a produce slot (staticProduceResource); the slot's cost in coins or
        // soul gems. Refused when the villager has not the stamina for the slot's lowest rate.
        static JsonData startProduceResource(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            int produceId = c.request.Int("produceId");
            JsonData setting = row(c, "staticProduceResource", "produceId", produceId);
            if (setting == null) throw new ApiError(checkDataFailed, "no produce slot " + produceId);
            JsonData p = findPerson(tribe, c.request.Int("peopleId"));
            foreach (JsonData work in tribe["produceResource"])
            {
                if (work.Int("produceId") == produceId) throw new ApiError(checkDataFailed, "the slot is busy");
                if (work.Int("peopleId") == p.Int("id")) throw new ApiError(checkDataFailed, "the villager is busy");
            }
            if (tribe.Int("tribalLevel") < setting.Int("tribalLv", 0)) throw new ApiError(checkDataFailed, "tribal level too low");
            if (!TribalInfoObject.isInHealingShrine(produceId) && p.Int("stamina") < setting["products"][0].Int("staminaCost")) throw new ApiError(checkDataFailed, "not enough stamina");
            payCoinOrSoulGem(c, tribe, c.request.Int("resourceType"), setting.Int("coinCost", 0));

            JsonData entry = new JsonData();
            entry["produceId"] = produceId;
            entry["peopleId"] = p.Int("id");
            entry["startProduceTime"] = now;
            tribe["produceResource"].Add(entry);
            return obj();
        }

        // The best rate the villager's stamina affords: productivity × rate (× the bonus hour's
        // rate), up to the storage left; the villager's luck in percent may find equipment. The
        // healing shrine's slots give the villager its full stamina back instead.
        static JsonData harvestProduceResource(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            int produceId = c.request.Int("produceId");
            JsonData setting = row(c, "staticProduceResource", "produceId", produceId);
            JsonData work = null;
            foreach (JsonData w in tribe["produceResource"]) if (w.Int("produceId") == produceId) work = w;
            if (setting == null || work == null) throw new ApiError(checkDataFailed, "nothing produced in " + produceId);
            if (work.Long("startProduceTime") + setting.Long("produceTime") > now) throw new ApiError(checkDataFailed, "still producing");
            JsonData p = findPerson(tribe, work.Int("peopleId"));
            if (TribalInfoObject.isInHealingShrine(produceId))
            {
                p["stamina"] = p.Int("maxStamina");
                p["staminaUpdateTime"] = now;
                removeWhere(tribe["produceResource"], w => w.Int("produceId") == produceId);
                return obj();
            }

            JsonData rate = setting["products"][0];
            foreach (JsonData r in setting["products"])
            {
                if (r.Int("staminaCost") <= p.Int("stamina") && r.Float("resourceRate") > rate.Float("resourceRate")) rate = r;
            }
            int staminaCost = Math.Min(rate.Int("staminaCost"), p.Int("stamina"));
            string resource = resourceOf((People.Profession)p.Int("profession"));
            int amount = (int)Math.Ceiling(stat(c, tribe, p, "Prod") * rate.Float("resourceRate") * bonusRate(c, produceId / 10));
            int room = Math.Max(0, storage(c, tribe, resource) - tribe.Int(resource));
            tribe[resource] = tribe.Int(resource) + Math.Min(amount, room);
            p["stamina"] = p.Int("stamina") - staminaCost;
            p["staminaUpdateTime"] = now;
            removeWhere(tribe["produceResource"], w => w.Int("produceId") == produceId);

            JsonData data = new JsonData();
            data["staminaCost"] = staminaCost;
            data["resourceType"] = (int)Enum.Parse(typeof(DatabaseManager.ItemType), resource);
            data["resourceAmount"] = amount;
            List<int> finds = new List<int>();
            foreach (JsonData e in sheet(c, "staticProduceEquipment", false)) if (e.Int("produceId") == produceId) finds.Add(e.Int("itemId"));
            if (finds.Count > 0 && dice.Next(100) < stat(c, tribe, p, "Luck"))
            {
                int item = finds[dice.Next(finds.Count)];
                m.give(item, 1);
                data["produceEquipment"] = new JsonData();
                data["produceEquipment"]["itemId"] = item;
                data["produceEquipment"]["amount"] = 1;
            }
            return data;
        }

        // Starts an evolution item (staticEvoItem): coin items may be paid in soul gems instead.
        static JsonData produceEvoItem(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            int id = c.request.Int("evoItemId");
            JsonData setting = row(c, "staticEvoItem", "id", id);
            JsonData info = findEvoItem(tribe, id);
            if (setting == null || info.Bool("producting")) throw new ApiError(checkDataFailed, "cannot produce " + id);
            if (tribe.Int("tribalLevel") < setting.Int("tribalLv", 0)) throw new ApiError(checkDataFailed, "tribal level too low");
            if (setting.Int("resourceType") == (int)ResourceType.Coin) payCoinOrSoulGem(c, tribe, c.request.Int("resourceType"), setting.Int("cost"));
            else pay(tribe, "soulGem", setting.Int("cost"));
            info["producting"] = true;
            info["startTime"] = now;
            return obj();
        }

        static JsonData harvestEvoItem(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            int id = c.request.Int("evoItemId");
            JsonData setting = row(c, "staticEvoItem", "id", id);
            JsonData info = findEvoItem(tribe, id);
            if (setting == null || !info.Bool("producting")) throw new ApiError(checkDataFailed, "nothing produced");
            if (info.Long("startTime") + setting.Long("productTime") > now) throw new ApiError(checkDataFailed, "still producing");
            info["producting"] = false;
            m.give(id, setting.Int("amountPerProduction"));
            return obj();
        }

        // Ends a produce slot's work at once (its start 0, as the game sets it) for soul gems.
        static JsonData speedUpHarvestProduceResource(Call c)
        {
            Member m = c.member();
            int produceId = c.request.Int("produceId");
            JsonData setting = row(c, "staticProduceResource", "produceId", produceId);
            JsonData work = null;
            foreach (JsonData w in m.tribe["produceResource"]) if (w.Int("produceId") == produceId) work = w;
            if (setting == null || work == null) throw new ApiError(checkDataFailed, "nothing produced in " + produceId);
            paySpeedUp(m.tribe, c.request.Int("soulGem"), work.Long("startProduceTime") + setting.Long("produceTime"), 0);
            work["startProduceTime"] = 0L;
            return obj();
        }

        // Ends an evolution item's making at once for soul gems; the item is given.
        static JsonData speedUpHarvestEvoItem(Call c)
        {
            Member m = c.member();
            int id = c.request.Int("evoItemId");
            JsonData setting = row(c, "staticEvoItem", "id", id);
            JsonData info = findEvoItem(m.tribe, id);
            if (setting == null || !info.Bool("producting")) throw new ApiError(checkDataFailed, "nothing produced");
            paySpeedUp(m.tribe, c.request.Int("soulGem"), info.Long("startTime") + setting.Long("productTime"), 0);
            info["producting"] = false;
            m.give(id, setting.Int("amountPerProduction"));
            return obj();
        }

        // A learnt formula (staticFormula) makes its battle item of one of each ingredient in the
        // backpack (ManufacturePage).
        static JsonData produceBattleItem(Call c)
        {
            Member m = c.member();
            DinoStore s = new DinoStore(c, m);
            int id = c.request.Int("formulaId");
            JsonData formula = row(c, "staticFormula", "id", id);
            if (formula == null || !new List<int>(m.formulas.IntArray()).Contains(id)) throw new ApiError(checkDataFailed, "formula " + id + " is not learnt");
            int[] ingredients = formula.IntArray("ingredients", new int[0]);
            foreach (int i in ingredients)
            {
                if (s.owned(i) < Array.FindAll(ingredients, x => x == i).Length) throw new ApiError(checkDataFailed, "not enough of item " + i);
            }
            foreach (int i in ingredients) s.take(i, 1);
            m.give(formula.Int("itemId1"), formula.Int("amount1"));

            JsonData data = new JsonData();
            data["item"] = new JsonData();
            data["item"]["type"] = formula.Int("itemId1");
            data["item"]["amount"] = formula.Int("amount1");
            return data;
        }

        // The fires left by battles the member defended (the first of each is the big one): 10
        // experience a small fire, a summon point for ten.
        static JsonData receiveGhostFires(Call c)
        {
            Member m = c.member();
            int fires = 0;
            foreach (JsonData logs in new[] { m.raidLogs, m.rankLogs })
            {
                foreach (JsonData log in logs)
                {
                    if (log.Long("defendId") != m.id || !log.ContainsKey("ghostFires") || log["ghostFires"].Count == 0) continue;
                    fires += log["ghostFires"].Count - 1;
                    log["ghostFires"] = State.array();
                }
            }
            m.tribe["tribalExp"] = m.tribe.Int("tribalExp") + fires * 10;
            m.tribe["summonPoint"] = m.tribe.Int("summonPoint") + fires / 10;
            return obj();
        }

        // ---- Villagers ----

        // A villager of that profession, made as staticPeopleCreateSetting makes one; remembered
        // until housed. A kept villager (a villager item's, Member.give) comes first, as its item
        // makes it, with the count of those kept (the VIP arrival's keepingsCount).
        static JsonData readPeopleCandidate(Call c)
        {
            Member m = c.member();
            int profession = c.request.Int("profession");
            JsonData kind = null;
            if (m.peopleKeepings.Count > 0)
            {
                kind = row(c, "staticPeopleCreateSetting", "id", m.peopleKeepings[0]);
                if (kind.Int("profession") > 0) profession = kind.Int("profession");
            }
            else
            {
                List<JsonData> kinds = new List<JsonData>();
                foreach (JsonData k in sheet(c, "staticPeopleCreateSetting")) if (k.Int("profession") == profession) kinds.Add(k);
                if (kinds.Count == 0) throw new ApiError(checkDataFailed, "no villager of profession " + profession);
                kind = kinds[dice.Next(kinds.Count)];
            }

            JsonData p = new JsonData();
            p["id"] = -1;
            p["gender"] = dice.Next(1, 3);
            p["nickname"] = string.Empty;
            p["profession"] = profession;
            p["maxStamina"] = dice.Next(kind.Int("staminaMin"), kind.Int("staminaMax") + 1);
            p["stamina"] = p.Int("maxStamina");
            p["staminaUpdateTime"] = now;
            p["element"] = kind.Int("element") > 0 ? kind.Int("element") : dice.Next(1, 4);
            foreach (string iv in new[] { "Hp", "Dps", "Prod", "Luck" })
            {
                double scale = Math.Pow(10, kind.Int("iv" + iv + "Digits", 0));
                p["iv" + iv] = dice.Next(kind.Int("iv" + iv + "Min", 0), kind.Int("iv" + iv + "Max", 0) + 1) / scale;
            }
            p["equipmentLevel"] = 1;
            p["equipments"] = JsonMapper.ToObject("[-1,-1,-1]");
            p["avatar"] = new JsonData();
            p["avatar"]["hair"] = 0;
            p["avatar"]["head"] = 0;
            p["avatar"]["body"] = 0;
            p["avatarId"] = 0;
            candidates.AddOrUpdate(m, p);
            if (m.peopleKeepings.Count > 0) keptOffers.Add(p, m.peopleKeepings[0]);

            JsonData data = new JsonData();
            data["people"] = p;
            data["keepingsCount"] = m.peopleKeepings.Count;
            return data;
        }

        // Houses the offered candidate (its name, look and gender as the game rolled them) in a
        // finished, undamaged house of its profession's type with room.
        static JsonData peopleSetHouse(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            JsonData sent = c.request["people"];
            JsonData offered;
            if (!candidates.TryGetValue(m, out offered) || sent.Int("profession") != offered.Int("profession")) throw new ApiError(checkDataFailed, "not the villager offered");
            JsonData house = findHouse(tribe, sent.Int("houseId"));
            checkRoom(c, house, offered);

            JsonData p = new JsonData();
            foreach (string key in offered.Keys) if (key != "avatarId") p[key] = offered[key];
            p["id"] = newId(tribe["people"]);
            p["gender"] = sent.Int("gender");
            p["nickname"] = sent.String("nickname");
            p["avatar"] = sent["avatar"];
            tribe["people"].Add(p);
            house["peopleInHouse"].Add(p.Int("id"));
            candidates.Remove(m);
            object kept;
            if (keptOffers.TryGetValue(offered, out kept)) m.peopleKeepings.Remove((int)kept);

            JsonData data = new JsonData();
            data["id"] = p.Int("id");
            return data;
        }

        static JsonData peopleChangeHouse(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            JsonData p = findPerson(tribe, c.request["people"].Int("id"));
            JsonData target = findHouse(tribe, c.request["people"].Int("houseId"));
            JsonData source = houseOf(tribe, p.Int("id"));
            if (source == target) return obj();
            checkRoom(c, target, p);
            if (source != null) leaveHouse(c, tribe, source, p.Int("id"));
            target["peopleInHouse"].Add(p.Int("id"));
            return obj();
        }

        // Banishes a villager.
        static JsonData peopleDel(Call c)
        {
            Member m = c.member();
            banish(c, m.tribe, findPerson(m.tribe, c.request["people"].Int("id")).Int("id"));
            return obj();
        }

        // Villagers exhausted for longer than peopleStaminaExhaustedKeepTime and not in the healing
        // shrine leave the tribe (SLGtribalManager.banishAllDeadVillagers).
        static JsonData deleteStaminaExhaustedPeople(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            long keep = sheet(c, "staticMisc").Long("peopleStaminaExhaustedKeepTime", 0);
            int[] ids = c.request.IntArray("peopleIds", new int[0]);
            foreach (int id in ids)
            {
                JsonData p = findPerson(tribe, id);
                bool healing = false;
                foreach (JsonData w in tribe["produceResource"]) healing |= TribalInfoObject.isInHealingShrine(w.Int("produceId")) && w.Int("peopleId") == id;
                if (p.Int("stamina") > 0 || now - p.Long("staminaUpdateTime") <= keep || healing) throw new ApiError(checkDataFailed, "villager " + id + " is not exhausted");
            }
            foreach (int id in ids) banish(c, tribe, id);
            return obj();
        }

        // The villager on offer (readPeopleCandidate) is given up, and so is its villager item if
        // it was a kept one.
        static JsonData giveUpPeopleKeeping(Call c)
        {
            Member m = c.member();
            JsonData offered;
            object kept;
            if (!candidates.TryGetValue(m, out offered)) throw new ApiError(checkDataFailed, "no villager on offer");
            candidates.Remove(m);
            if (keptOffers.TryGetValue(offered, out kept)) m.peopleKeepings.Remove((int)kept);
            return obj();
        }

        // Full stamina for honey, one refill's honey a villager.
        static JsonData peopleFullStamina(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            List<JsonData> people = new List<JsonData>();
            foreach (JsonData id in c.request["peopleIds"]) people.Add(findPerson(tribe, num(id)));
            pay(tribe, "honey", people.Count * sheet(c, "staticMisc").Int("peopleStaminaFullNeedUsedHoney", 0));
            foreach (JsonData p in people)
            {
                p["stamina"] = p.Int("maxStamina");
                p["staminaUpdateTime"] = now;
            }
            return obj();
        }

        // Each changed slot takes the item from the backpack; three filled slots raise the
        // equipment level (used up) below 5, or make an attacker a rider (People.increaseILv).
        static JsonData changePeopleEquipments(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            JsonData p = findPerson(tribe, c.request.Int("peopleId"));
            JsonData slots = c.request["equipments"];
            if (slots.Count != 3) throw new ApiError(checkDataFailed, "three slots");
            for (int i = 0; i < 3; i++)
            {
                int item = num(slots[i]);
                if (item == num(p["equipments"][i])) continue;
                if (item < 0) throw new ApiError(checkDataFailed, "equipment cannot be taken off");
                JsonData owned = null;
                foreach (JsonData b in tribe["backpack"]) if (b.Int("type") == item && b.Int("amount") > 0) owned = b;
                if (owned == null) throw new ApiError(checkDataFailed, "no item " + item);
                owned["amount"] = owned.Int("amount") - 1;
                p["equipments"][i] = item;
            }
            bool full = true;
            for (int i = 0; i < 3; i++) full &= num(p["equipments"][i]) >= 0;
            JsonData profession = row(c, "staticProfession", "id", p.Int("profession"));
            bool attacker = profession != null && profession.Int("classId") == attackerClass;
            if (full && !(attacker && p.Int("profession") >= (int)People.Profession.gruntRider))
            {
                if (p.Int("equipmentLevel") < 5)
                {
                    p["equipments"] = JsonMapper.ToObject("[-1,-1,-1]");
                    p["equipmentLevel"] = p.Int("equipmentLevel") + 1;
                }
                else if (attacker)
                {
                    p["profession"] = p.Int("profession") + 1000;
                }
            }
            return obj();
        }

        // Names the game's word filter refuses are refused here too (at most 16 letters).
        static JsonData updatePeopleNickname(Call c)
        {
            Member m = c.member();
            JsonData p = findPerson(m.tribe, c.request.Int("peopleId"));
            string name = c.request.String("nickname");
            if (string.IsNullOrEmpty(name) || name.Length > 16 || !WordFilter.isValid(name)) throw new ApiError(checkDataFailed, "invalid name");
            p["nickname"] = name;
            return obj();
        }

        // ---- Village events ----

        // Each member's village events: how many were started, and the offer of the one under way
        // (null once ended).
        static readonly ConditionalWeakTable<Member, JsonData> tribalEvents = new ConditionalWeakTable<Member, JsonData>();

        // The next offer of data/tribalEvents.json in turn: friendly points (item 4, free) for
        // helping a friend's villager, only to members with friends; else a merchant's item for its cost.
        static JsonData startTribalEvent(Call c)
        {
            Member m = c.member();
            List<JsonData> offers = new List<JsonData>();
            foreach (JsonData offer in c.state.readData("tribalEvents.json"))
            {
                if (offer.Int("itemId") != (int)DatabaseManager.ItemType.friendlyPoint || m.friends.Count > 0) offers.Add(offer);
            }
            JsonData events = tribalEvents.GetValue(m, x => JsonMapper.ToObject("{\"started\": 0}"));
            events["reward"] = offers[events.Int("started") % offers.Count];
            events["started"] = events.Int("started") + 1;
            JsonData data = new JsonData();
            data["reward"] = events["reward"];
            return data;
        }

        // Helping a friend (memberId) earns the friendly points, up to the day's limit, and tells
        // the friend by a helpEvent mail (its message the event); a bought offer is paid in its
        // currency or, for coins, in soul gems (resourceType), and its item given.
        static JsonData endTribalEvent(Call c)
        {
            Member m = c.member();
            JsonData tribe = m.tribe;
            JsonData events, reward = tribalEvents.TryGetValue(m, out events) ? events["reward"] : null;
            if (reward == null) throw new ApiError(checkDataFailed, "no event under way");
            int item = reward.Int("itemId");
            if (item == (int)DatabaseManager.ItemType.friendlyPoint)
            {
                Member friend = m.friends.Contains(c.request.Long("memberId")) ? c.state.find(c.request.Long("memberId")) : null;
                if (friend == null) throw new ApiError(checkDataFailed, "not a friend");
                int points = Math.Min(reward.Int("amount"), sheet(c, "staticMisc").Int("receiveFriendlyPointLimitPerDay") - tribe.Int("receiveFriendlyPoint"));
                tribe["receiveFriendlyPoint"] = tribe.Int("receiveFriendlyPoint") + points;
                tribe["friendlyPoint"] = tribe.Int("friendlyPoint") + points;
                Social.sendMail(c.state, friend, m, Mailbox.MailType.helpEvent, string.Empty, c.request.Int("eventId").ToString());
            }
            else if (c.request.Bool("accept"))
            {
                int payType = c.request.Int("resourceType"), cost = reward.Int("cost");
                if (payType == (int)DatabaseManager.ItemType.soulGem && reward.Int("resourceType") == (int)DatabaseManager.ItemType.coin)
                    cost = (int)Math.Ceiling((double)cost / sheet(c, "staticExchangeRate")[0].Int("amount"));
                else if (payType != reward.Int("resourceType")) throw new ApiError(checkDataFailed, "pay in the offer's currency");
                pay(tribe, ((DatabaseManager.ItemType)payType).ToString(), cost);
                // Recipes (3510 to 3999) are learnt once.
                if (item < 3510 || item >= 4000) m.give(item, reward.Int("amount"));
                else if (!new List<int>(m.formulas.IntArray()).Contains(item)) m.formulas.Add(item);
            }
            events["reward"] = null;
            return obj();
        }

        // ---- helpers ----

        static int num(JsonData v)
        {
            return Convert.ToInt32(v.ToString());
        }

        static JsonData sheet(Call c, string name, bool required = true)
        {
            string text = c.state.staticSheet(name);
            if (text == null)
            {
                if (required) throw new ApiError(systemError, "no static sheet " + name);
                return State.array();
            }
            return JsonMapper.ToObject(text);
        }

        // The sheet's first row whose key holds value, or null.
        static JsonData row(Call c, string sheetName, string key, int value)
        {
            foreach (JsonData r in sheet(c, sheetName)) if (r.Int(key) == value) return r;
            return null;
        }

        static JsonData houseSetting(Call c, int type, int level, bool required = true)
        {
            foreach (JsonData r in sheet(c, "staticHouse"))
            {
                if (r.Int("type") == type && r.Int("level") == level) return r;
            }
            if (required) throw new ApiError(checkDataFailed, "no house " + type + " of level " + level);
            return null;
        }

        static JsonData findHouse(JsonData tribe, int id)
        {
            foreach (JsonData house in tribe["houses"]) if (house.Int("id") == id) return house;
            throw new ApiError(checkDataFailed, "no house " + id);
        }

        static JsonData houseOf(JsonData tribe, int peopleId)
        {
            foreach (JsonData house in tribe["houses"])
            {
                foreach (JsonData id in house["peopleInHouse"]) if (num(id) == peopleId) return house;
            }
            return null;
        }

        static JsonData findPerson(JsonData tribe, int id, bool required = true)
        {
            foreach (JsonData p in tribe["people"]) if (p.Int("id") == id) return p;
            if (required) throw new ApiError(checkDataFailed, "no villager " + id);
            return null;
        }

        static JsonData findEvoItem(JsonData tribe, int id)
        {
            foreach (JsonData info in tribe["evoItem"]) if (info.Int("id") == id) return info;
            throw new ApiError(checkDataFailed, "no evolution item " + id);
        }

        static int newId(JsonData list)
        {
            int id = 0;
            foreach (JsonData x in list) id = Math.Max(id, x.Int("id"));
            return id + 1;
        }

        static void removeWhere(JsonData list, Func<JsonData, bool> match)
        {
            JsonData kept = State.array();
            foreach (JsonData x in list) if (!match(x)) kept.Add(x);
            list.Clear();
            foreach (JsonData x in kept) list.Add(x);
        }

        // Takes the amounts from the tribe's fields, all or nothing.
        static void pay(JsonData tribe, params object[] fieldsAndAmounts)
        {
            for (int i = 0; i < fieldsAndAmounts.Length; i += 2)
            {
                string field = (string)fieldsAndAmounts[i];
                if (tribe.Int(field) < (int)fieldsAndAmounts[i + 1]) throw new ApiError(checkDataFailed, "not enough " + field);
            }
            for (int i = 0; i < fieldsAndAmounts.Length; i += 2)
            {
                string field = (string)fieldsAndAmounts[i];
                tribe[field] = tribe.Int(field) - (int)fieldsAndAmounts[i + 1];
            }
        }

        // DatabaseManager.PayType: 1 coins, 2 soul gems at the exchange rate (staticExchangeRate).
        static void payCoinOrSoulGem(Call c, JsonData tribe, int payType, int coins)
        {
            if (payType == (int)ResourceType.Coin) pay(tribe, "coin", coins);
            else if (payType == (int)ResourceType.SoulGem) pay(tribe, "soulGem", (int)Math.Ceiling((double)coins / sheet(c, "staticExchangeRate")[0].Int("amount")));
            else throw new ApiError(checkDataFailed, "pay with coins or soul gems");
        }

        // A speed-up's soul gems as the game reckoned them, no fewer than the time left until end
        // costs now (DatabaseManager.speedUpSoulGemRate), nor than least.
        static void paySpeedUp(JsonData tribe, int soulGem, long end, int least)
        {
            int price = Math.Max(least, DatabaseManager.speedUpSoulGemRate(TimeSpan.FromMilliseconds(Math.Max(0, end - now))));
            if (soulGem < price) throw new ApiError(checkDataFailed, "the speed-up costs " + price + " soul gems");
            pay(tribe, "soulGem", soulGem);
        }

        // GuildStaticSkillInfoObject.getGuildStaticSkillInfo: the effect of the member's guild's
        // level in the skill; none without a guild.
        static float guildEffect(Call c, Member m, GuildSkillList skill)
        {
            Social.Band band = Social.bandOf(c.state, m);
            if (band == null) return 0;
            List<GuildStaticSkillInfoObject> levels = new GuildStaticInfoObject(sheet(c, "staticBandInfo")).skillInfo[(int)skill];
            int level = band.skillLevel[(int)skill];
            return level < levels.Count && levels[level] != null ? levels[level].effect : 0;
        }

        static void gainExp(Call c, JsonData tribe, int eventType)
        {
            JsonData exp = row(c, "staticEventExp", "id", eventType);
            if (exp != null) tribe["tribalExp"] = tribe.Int("tribalExp") + exp.Int("exp");
        }

        // A house takes a villager when built, undamaged, with room and of the type its
        // profession lives in.
        static void checkRoom(Call c, JsonData house, JsonData p)
        {
            if (house.Bool("damaged")) throw new ApiError(houseIsDamaged, "the house is damaged");
            JsonData profession = row(c, "staticProfession", "id", p.Int("profession"));
            if (house.Int("profitType") == profitConstructing || house["peopleInHouse"].Count >= house.Int("livingAreaSize")
                || profession == null || profession.Int("houseType") != house.Int("type")) throw new ApiError(checkDataFailed, "the house does not take this villager");
        }

        // A villager leaves the tribe: out of its house and its dino's riders.
        static void banish(Call c, JsonData tribe, int id)
        {
            JsonData source = houseOf(tribe, id);
            if (source != null) leaveHouse(c, tribe, source, id);
            foreach (JsonData dino in tribe["dinos"])
            {
                if (!dino.ContainsKey("equipPeopleIds")) continue;
                for (int i = 0; i < dino["equipPeopleIds"].Count; i++) if (num(dino["equipPeopleIds"][i]) == id) dino["equipPeopleIds"][i] = -1;
            }
            removeWhere(tribe["people"], x => x.Int("id") == id);
        }

        static void leaveHouse(Call c, JsonData tribe, JsonData house, int peopleId)
        {
            foldProfit(c, tribe, house);
            JsonData kept = State.array();
            foreach (JsonData id in house["peopleInHouse"]) if (num(id) != peopleId) kept.Add(num(id));
            house["peopleInHouse"] = kept;
            updateDefenseSequence(tribe, house);
        }

        // Defenders no longer living here leave their place as -1 (Tower.updateDefenseSequence).
        static void updateDefenseSequence(JsonData tribe, JsonData house)
        {
            JsonData seq = house["defendedAreaPeopleSequence"];
            for (int i = 0; i < seq.Count; i++)
            {
                int id = num(seq[i]);
                bool lives = false;
                foreach (JsonData x in house["peopleInHouse"]) lives |= num(x) == id;
                if (!lives || findPerson(tribe, id, false) == null) seq[i] = -1;
            }
        }

        // Coins earned so far kept in profit, counted again from now (SLGTower.changeProfitSpeed).
        static void foldProfit(Call c, JsonData tribe, JsonData house)
        {
            if (house.Int("profitType") != profitCoin) return;
            house["profit"] = (int)Math.Floor(currentProfit(c, tribe, house));
            house["profitStartTime"] = now;
        }

        // SLGTower.getCurrentProfit: (defenders + 1) × profitBasis × (1 + house profit blessing) a
        // whole minute, up to profitLimit; towers (types 1 to 4) only.
        static double currentProfit(Call c, JsonData tribe, JsonData house)
        {
            int type = house.Int("type");
            if (type < (int)HouseType.voodooTower || type > (int)HouseType.wall) return 0;
            JsonData setting = houseSetting(c, type, house.Int("level"));
            float minutes = (now - house.Long("profitStartTime")) / 1000 / 60f;
            float defenders = 0;
            foreach (JsonData id in house["defendedAreaPeopleSequence"]) if (num(id) > 0) defenders++;
            float blessing = 0;
            foreach (JsonData b in tribe["blessings"])
            {
                JsonData bs = row(c, "staticBlessing", "id", b.Int("id"));
                if (bs != null && bs.Int("type") == (int)DatabaseManager.BlessingEffect.houseProfit) { blessing = Convert.ToSingle(bs["parameter"][0].ToString()); break; }
            }
            float profit = house.Int("profit") + minutes * ((defenders + 1) * setting.Float("profitBasis", 0) * (1f + blessing));
            return Math.Min(profit, setting.Int("profitLimit", 0));
        }

        // Tower.getStatusDown: past its first level of damage a house yields less.
        static float statusDown(Call c, JsonData house)
        {
            long start = house.Long("startDamagedTime");
            if (!house.Bool("damaged") || now < start) return 1;
            JsonData misc = sheet(c, "staticMisc");
            long buffer = misc.Long("buildingDamagedBufferTime", 0), total = misc.Long("buildingDamagedTotalTime", 0);
            if (now <= start + buffer || total <= buffer) return 1;
            float level = 1f + Math.Min(1f, (float)(now - start - buffer) / (total - buffer));
            return 1 - (level - 1) * misc.Float("buildingDamagedReduceEffectRate", 0);
        }

        // A worker's productivity or luck (People.productivity, People.luck): the level's share
        // of the profession's range × its IV, plus equipment level and equipment bonuses.
        static int stat(Call c, JsonData tribe, JsonData p, string name)
        {
            string key = name.ToLowerInvariant();
            JsonData profession = row(c, "staticProfession", "id", p.Int("profession"));
            if (profession == null) return 0;
            float lvRate = (float)tribe.Int("tribalLevel") / (sheet(c, "staticUpRequireLv").Count + 2);
            float lo = profession.Int("base" + name, 0), hi = profession.Int("max" + name, 0);
            float value = (lo + (hi - lo) * Math.Min(1f, lvRate)) * p.Float("iv" + name, 0);
            foreach (JsonData bonus in sheet(c, "staticPeopleEquipmentLevel", false))
            {
                if (bonus.Int("classId") == profession.Int("classId") && bonus.Int("level") == p.Int("equipmentLevel")) value += bonus.Int(key, 0);
            }
            foreach (JsonData slot in p["equipments"])
            {
                if (num(slot) <= 0) continue;
                foreach (JsonData e in sheet(c, "staticPeopleEquipment", false)) if (e.Int("itemId") == num(slot)) value += e.Int(key, 0);
            }
            return (int)Math.Floor(value);
        }

        // DatabaseManager.professionResourceChart
        static string resourceOf(People.Profession profession)
        {
            switch (profession)
            {
                case People.Profession.hunter: return "meat";
                case People.Profession.farmer: return "grass";
                case People.Profession.fisherman: return "fish";
                case People.Profession.clamFarmer: return "shell";
                case People.Profession.miner: return "stone";
                case People.Profession.lumberjack: return "wood";
                case People.Profession.beekeeper: return "honey";
            }
            throw new ApiError(checkDataFailed, profession + " produces nothing");
        }

        // DatabaseManager.getResourceMaximun: base + rate × tribal level.
        static int storage(Call c, JsonData tribe, string resource)
        {
            JsonData misc = sheet(c, "staticMisc");
            string type = ((int)Enum.Parse(typeof(DatabaseManager.ItemType), resource)).ToString();
            return misc["resourceStorageCapacityBase"].Int(type, 0) + misc["resourceStorageCapacityRate"].Int(type, 0) * tribe.Int("tribalLevel");
        }

        // The bonus hour's rate for this house type now (staticProductionMultiples), else 1.
        static float bonusRate(Call c, int houseType)
        {
            foreach (JsonData r in sheet(c, "staticProductionMultiples", false))
            {
                if (r.Int("houseType") == houseType && r.Long("startTime") <= now && now <= r.Long("endTime")) return r.Float("rate", 1);
            }
            return 1;
        }
    }
}
