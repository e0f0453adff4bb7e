// Stand-in for the game's server: PvP (raid, rank, revenge, try again, replays, friends), PvE stages,
// exploration and the nation war. A member's battle state is kept in m.battle (the opponent found,
// then the battle begun) and m.nationWar; every PvP battle in State.battles.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public static partial class Api
    {
        static partial void addBattle(Dictionary<string, Func<Call, JsonData>> h)
        {
            h["PvpAction/readRaidPvp"] = Battle.readRaidPvp;
            h["PvpAction/readRankPvp"] = Battle.readRankPvp;
            h["PvpAction/reSetRankPvp"] = Battle.resetRankPvp;
            h["PvpAction/checkRankPvp"] = Battle.checkRankPvp;
            h["PvpAction/quitCandidate"] = Battle.quitCandidate;
            h["PvpAction/quitFriendList"] = Battle.quitCandidate;
            h["PvpAction/buyPvpRaidNum"] = c => Battle.buyAttempt(c, "pvpRaidNum", "pvpRaidPurchasingCost");
            h["PvpAction/buyPvpRankNum"] = c => Battle.buyAttempt(c, "pvpRankNum", "pvpRankPurchasingCost");
            h["PvpAction/startPvp"] = Battle.startPvp;
            h["PvpAction/endPvp"] = Battle.endPvp;
            h["PvpAction/quitPvp"] = Battle.quitPvp;
            h["PvpAction/revenge"] = Battle.revenge;
            h["PvpAction/tryAgain"] = Battle.tryAgain;
            h["PvpAction/readReplay"] = Battle.readReplay;
            h["TribalAction/readRankInfo"] = Battle.readRankInfo;
            h["PvpAction/readFriendlyPvpList"] = c => Battle.friendOpponent(c, PvpModeSet.practice);
            h["PvpAction/assignPvpList"] = c => Battle.friendOpponent(c, PvpModeSet.vsfriend);
            h["PvpAction/startFriendPvp"] = Battle.startFriendPvp;
            h["PvpAction/endFriendPvp"] = Battle.endFriendPvp;
            h["PvpAction/quitFriendPvp"] = Battle.endFriendPvp;
            h["PveAction/startPve"] = Battle.startPve;
            h["PveAction/endPve"] = Battle.endPve;
            h["PveAction/quitPve"] = Battle.quitPve;
            h["PveAction/lookedOpCg"] = Battle.lookedOpCg;
            h["TribalAction/startDiscover"] = Battle.startDiscover;
            h["TribalAction/endDiscover"] = c => Battle.endDiscover(c, false);
            h["TribalAction/speedUpDiscover"] = c => Battle.endDiscover(c, true);
            h["TribalAction/upDiscoveryLv"] = Battle.upDiscoveryLv;
            h["PvpAction/readNationWar"] = Battle.readNationWar;
            h["PvpAction/readNationWarLeaderLoard"] = Battle.readNationWarLeaderboards;
            h["PvpAction/readNationWarList"] = c => Battle.readNationWarList(c, false);
            h["PvpAction/resetNationWarList"] = c => Battle.readNationWarList(c, true);
            h["PvpAction/buyNationWar"] = Battle.buyNationWar;
            h["PvpAction/endNationWar"] = Battle.endNationWar;
        }
    }

    static class Battle
    {
        const int refused = (int)ResponseType.ErrorType.checkDataFailed, startFailed = (int)ResponseType.ErrorType.startPvPfailed, endFailed = (int)ResponseType.ErrorType.endPvPfailed, alreadyRevenged = (int)ResponseType.ErrorType.alreadyRevenged;
        // The game's own rules: the nation war's tribe level (NationWarTower) and its points for
        // 0..3 wins of a station's three battles (DatabaseManager.nationWarScores).
        const int nationWarLevel = 15;
        static readonly int[] nationWarScores = { 0, 1, 3, 6 };
        static readonly Random random = new Random();

        // ---- sheets and state ----

        static JsonData sheet(Call c, string name)
        {
            string text = c.state.staticSheet(name);
            if (text == null) throw new ApiError(Api.systemError, "no static sheet " + name);
            return JsonMapper.ToObject(text);
        }

        static int misc(Call c, string key) { return JsonToValue.Int(sheet(c, "staticMisc"), key, 0); }

        static long miscLong(Call c, string key) { return JsonToValue.Long(sheet(c, "staticMisc"), key, 0); }

        static JsonData obj()
        {
            JsonData o = new JsonData();
            o.SetJsonType(JsonType.Object);
            return o;
        }

        static int num(JsonData j)
        {
            return j.IsInt ? (int)j : j.IsLong ? (int)(long)j : j.IsDouble ? (int)(double)j : 0;
        }

        static long numLong(JsonData j)
        {
            return j.IsLong ? (long)j : num(j);
        }

        static int get(JsonData j, string key) { return JsonToValue.Int(j, key, 0); }

        static long getLong(JsonData j, string key) { return JsonToValue.Long(j, key, 0); }

        static void add(JsonData j, string key, int amount) { j[key] = get(j, key) + amount; }

        static void refuse(string message, int type = refused) { throw new ApiError(type, message); }

        // Pays a cost in coins or soul gems, or refuses when the tribe has too few.
        static void pay(JsonData tribe, string field, int amount)
        {
            if (get(tribe, field) < amount) refuse("not enough " + field);
            add(tribe, field, -amount);
        }

        // An item as ItemInfoObject.addToTribe adds it: exp and rank to their counters, the rest as
        // the member holds it.
        static void give(Member m, int type, int amount)
        {
            if (type == (int)DatabaseManager.ItemType.exp) add(m.tribe, "tribalExp", amount);
            else if (type == (int)DatabaseManager.ItemType.rank) m.tribe["rank"] = Math.Max(0, get(m.tribe, "rank") + amount);
            else m.give(type, amount);
        }

        static JsonData item(int type, int amount)
        {
            JsonData i = new JsonData();
            i["type"] = type;
            i["amount"] = amount;
            return i;
        }

        static JsonData findById(JsonData list, int id)
        {
            foreach (JsonData e in list)
            {
                if (get(e, "id") == id) return e;
            }
            return null;
        }

        // ---- dinos ----

        // The dino that is to fight or explore: the tribe's, in a zoo, not exploring, equipped or in
        // the House of Chiefs (DinoFilter.filterForBattle), with the stamina it costs.
        static JsonData readyDino(Call c, Member m, int dinoId, int stamina)
        {
            JsonData dino = findById(m.tribe["dinos"], dinoId);
            if (dino == null) refuse("no such dino");
            if (get(dino, "dinoZooID") < 0 || get(dino, "discoverId") > 0 || JsonToValue.Bool(dino, "isEquipped") || JsonToValue.Bool(dino, "isInHOC"))
                refuse("the dino cannot fight");
            if (get(dino, "staminaBase") < stamina) refuse("the dino has too little stamina");
            return dino;
        }

        // Dino.getRequiredStamina.
        static int battleStamina(Call c, JsonData dino)
        {
            JsonData s = sheet(c, "staticMisc");
            return (int)Math.Floor(JsonToValue.Float(s, "dinoStaminaCostForBattleConstant", 0) + get(dino, "level") * JsonToValue.Float(s, "dinoStaminaCostForBattleBase", 0));
        }

        // The soldiers (the dino's equipped villagers) pay the stamina of the plan chosen.
        static void soldierStamina(Member m, JsonData dino, JsonData costs)
        {
            if (costs == null || !costs.IsArray || !dino.ContainsKey("equipPeopleIds")) return;
            for (int i = 0; i < costs.Count && i < dino["equipPeopleIds"].Count; i++)
            {
                JsonData person = findById(m.tribe["people"], num(dino["equipPeopleIds"][i]));
                if (person != null) person["stamina"] = Math.Max(0, get(person, "stamina") - num(costs[i]));
            }
        }

        static void startBattle(Call c, Member m, JsonData dino, JsonData staminaCosts)
        {
            int stamina = battleStamina(c, dino);
            readyDino(c, m, get(dino, "id"), stamina);
            dino["staminaBase"] = get(dino, "staminaBase") - stamina;
            soldierStamina(m, dino, staminaCosts);
        }

        // After a battle: the items used leave the dino's slots, and it starts healing.
        static void endBattle(Member m, int dinoId, JsonData battleItems)
        {
            JsonData dino = findById(m.tribe["dinos"], dinoId);
            if (dino == null) return;
            if (battleItems != null && battleItems.IsArray && battleItems.Count == dino["battleItems"].Count) dino["battleItems"] = battleItems;
            dino["startHealingTime"] = Api.now;
        }

        // ---- PvP: opponents ----

        // Adds the attempts that refilled since the last one (CombatModeSelectDialog counts them the
        // same way).
        static void refill(Call c, JsonData tribe, string field, string limitKey)
        {
            int limit = misc(c, limitKey);
            long cycle = miscLong(c, "pvpNumAddCycle");
            string last = field + "LastAddTime";
            while (cycle > 0 && get(tribe, field) < limit && getLong(tribe, last) + cycle <= Api.now)
            {
                add(tribe, field, 1);
                tribe[last] = getLong(tribe, last) + cycle;
            }
        }

        static void useAttempt(Call c, JsonData tribe, string field, string limitKey)
        {
            refill(c, tribe, field, limitKey);
            if (get(tribe, field) <= 0) refuse("no attempts left");
            if (get(tribe, field) >= misc(c, limitKey)) tribe[field + "LastAddTime"] = Api.now;
            add(tribe, field, -1);
        }

        static bool raidMode(int mode) { return mode == (int)PvpModeSet.raid || mode == (int)PvpModeSet.raidRevenge || mode == (int)PvpModeSet.raidTryAgain; }

        static bool rankMode(int mode) { return mode == (int)PvpModeSet.rank || mode == (int)PvpModeSet.rankRevenge || mode == (int)PvpModeSet.rankTryAgain; }

        static bool protectedFrom(Call c, Member o, bool rank)
        {
            string kind = rank ? "Rank" : "Raid";
            return getLong(o.tribe, "last" + kind + "DefTime") + miscLong(c, "pvp" + kind + "ProtectionDuration") > Api.now;
        }

        // Members the member may attack: others above the newbie level, not protected.
        static List<Member> opponents(Call c, Member m, bool rank, long except)
        {
            int level = misc(c, rank ? "pvpRankNewbieProtectionLevelLimit" : "pvpRaidNewbieProtectionLevelLimit");
            List<Member> list = new List<Member>();
            foreach (Member o in c.state.members.Values)
            {
                if (o == m || !o.registered || o.id == except || o.tribalLevel < level || protectedFrom(c, o, rank)) continue;
                list.Add(o);
            }
            return list;
        }

        // The opponent as PvPSetInfoObject reads it: what a win gives (exp, ranking points of a
        // rank battle) and the coins that can be robbed (a tenth of the defender's, and what its
        // coin houses hold).
        static JsonData pvpSet(Call c, Member m, Member o, PvpModeSet mode)
        {
            JsonData set = new JsonData();
            set["id"] = o.id;
            set["isPvP"] = (int)mode;
            set["memberName"] = o.name;
            set["img"] = "-1";
            set["memberCountryName"] = o.countryName;
            set["atkWinExp"] = o.tribalLevel;
            set["atkLoseExp"] = 0;
            int diff = (get(o.tribe, "rank") - get(m.tribe, "rank")) / 20;
            set["atkWinRank"] = rankMode((int)mode) ? Math.Max(1, Math.Min(20, 10 + diff)) : 0;
            set["atkLoseRank"] = rankMode((int)mode) ? Math.Max(1, Math.Min(20, 10 - diff)) : 0;
            bool loot = raidMode((int)mode);
            int totemCoin = loot ? get(o.tribe, "coin") / 10 : 0;
            int maxCoin = totemCoin;
            JsonData houseCoin = State.array();
            foreach (JsonData house in o.tribe["houses"])
            {
                int profit = get(house, "profit");
                if (!loot || get(house, "profitType") != (int)DatabaseManager.ProfitType.coin || profit <= 0) continue;
                JsonData hc = new JsonData();
                hc["id"] = get(house, "id");
                hc["coin"] = profit;
                hc["profit"] = 0;
                houseCoin.Add(hc);
                maxCoin += profit;
            }
            set["totemCoin"] = totemCoin;
            set["maxCoin"] = maxCoin;
            set["houseCoin"] = houseCoin;
            set["plus"] = JsonToValue.Bool(m.tribe, "plus");
            return set;
        }

        // The answer of every opponent search; no "pvpSet" when none is found.
        static JsonData offer(Call c, Member m, Member o, PvpModeSet mode, int atkType, JsonData log)
        {
            JsonData data = obj();
            m.battle = null;
            if (o == null) return data;
            JsonData set = pvpSet(c, m, o, mode);
            m.battle = new JsonData();
            m.battle["mode"] = (int)mode;
            m.battle["atkType"] = atkType;
            m.battle["defenderId"] = o.id;
            m.battle["offer"] = set;
            m.battle["logId"] = log == null ? 0 : get(log, "id");
            m.battle["id"] = 0;
            data["pvpSet"] = set;
            data["tribal"] = o.tribe;
            return data;
        }

        static Member pick(List<Member> list)
        {
            return list.Count == 0 ? null : list[random.Next(list.Count)];
        }

        // Raid: pays the search in coins (resourceType 1) or soul gems (2) once an opponent is found.
        public static JsonData readRaidPvp(Call c)
        {
            Member m = c.member();
            if (m.tribalLevel < misc(c, "pvpRaidNewbieProtectionLevelLimit")) refuse("tribe level too low for raids");
            Member o = pick(opponents(c, m, false, -1));
            if (o != null)
            {
                int level = m.tribalLevel;
                int coinCost = level < misc(c, "pvpRaidCheapLevel") ? misc(c, "pvpRaidCheapCost")
                    : (int)Math.Ceiling(Math.Pow(level, JsonToValue.Float(sheet(c, "staticMisc"), "pvpRaidCost", 1)));
                if (JsonToValue.Int(c.request, "resourceType", 1) == (int)ResourceType.SoulGem)
                    pay(m.tribe, "soulGem", (int)Math.Ceiling((double)coinCost / get(sheet(c, "staticExchangeRate")[0], "amount")));
                else
                    pay(m.tribe, "coin", coinCost);
            }
            return offer(c, m, o, PvpModeSet.raid, (int)PvPlogSummaryInfoObject.attackTypeSet.raidNormal, null);
        }

        // Rank: the opponent nearest in ranking points.
        static Member nearestRank(Call c, Member m, long except)
        {
            Member best = null;
            int rank = get(m.tribe, "rank");
            foreach (Member o in opponents(c, m, true, except))
            {
                if (best == null || Math.Abs(get(o.tribe, "rank") - rank) < Math.Abs(get(best.tribe, "rank") - rank)) best = o;
            }
            return best;
        }

        public static JsonData readRankPvp(Call c)
        {
            Member m = c.member();
            if (m.tribalLevel < misc(c, "pvpRankNewbieProtectionLevelLimit")) refuse("tribe level too low for rank battles");
            return offer(c, m, nearestRank(c, m, -1), PvpModeSet.rank, (int)PvPlogSummaryInfoObject.attackTypeSet.rankNormal, null);
        }

        // Another rank opponent for pvpRankChangeCost soul gems.
        public static JsonData resetRankPvp(Call c)
        {
            Member m = c.member();
            long except = m.battle != null ? getLong(m.battle, "defenderId") : -1;
            Member o = nearestRank(c, m, except);
            if (o != null) pay(m.tribe, "soulGem", misc(c, "pvpRankChangeCost"));
            return offer(c, m, o, PvpModeSet.rank, (int)PvPlogSummaryInfoObject.attackTypeSet.rankNormal, null);
        }

        // 0 attackable, 1 under attack, 2 under rank protection (DinoSelectDialog's order).
        public static JsonData checkRankPvp(Call c)
        {
            Member m = c.member();
            if (m.battle == null) refuse("no opponent");
            long defender = getLong(m.battle, "defenderId");
            int state = 0;
            foreach (Member o in c.state.members.Values)
            {
                if (o != m && o.battle != null && get(o.battle, "id") > 0 && getLong(o.battle, "defenderId") == defender) state = 1;
            }
            if (protectedFrom(c, c.state.find(defender), true)) state = 2;
            JsonData data = new JsonData();
            data["state"] = state;
            return data;
        }

        public static JsonData quitCandidate(Call c)
        {
            Member m = c.member();
            if (m.battle != null && get(m.battle, "id") == 0) m.battle = null;
            return obj();
        }

        public static JsonData buyAttempt(Call c, string field, string costKey)
        {
            Member m = c.member();
            pay(m.tribe, "soulGem", misc(c, costKey));
            add(m.tribe, field, 1);
            return obj();
        }

        // ---- PvP: the battle ----

        // Uses an attempt (raid, rank) or pays the retry (try again, revenge), and the dino's and
        // soldiers' stamina; the member gives up its own protection of the kind.
        public static JsonData startPvp(Call c)
        {
            try
            {
                return beginPvp(c);
            }
            catch (ApiError e) when (e.type == refused)
            {
                throw new ApiError(startFailed, e.Message);
            }
        }

        static JsonData beginPvp(Call c)
        {
            Member m = c.member();
            if (m.battle == null || get(m.battle, "id") != 0) refuse("no opponent");
            int mode = get(m.battle, "mode");
            JsonData dino = findById(m.tribe["dinos"], JsonToValue.Int(c.request, "dinoId"));
            if (dino == null) refuse("no such dino");
            readyDino(c, m, get(dino, "id"), battleStamina(c, dino));
            if (mode == (int)PvpModeSet.raid) useAttempt(c, m.tribe, "pvpRaidNum", "pvpRaidLimit");
            else if (mode == (int)PvpModeSet.rank) useAttempt(c, m.tribe, "pvpRankNum", "pvpRankLimit");
            else if (mode == (int)PvpModeSet.raidTryAgain) pay(m.tribe, "soulGem", misc(c, "pvpRaidRefightCost"));
            else if (mode == (int)PvpModeSet.rankTryAgain) pay(m.tribe, "soulGem", misc(c, "pvpRankRefightCost"));
            JsonData log = mode == (int)PvpModeSet.raidRevenge || mode == (int)PvpModeSet.rankRevenge || mode == (int)PvpModeSet.raidTryAgain || mode == (int)PvpModeSet.rankTryAgain
                ? ownLog(m, get(m.battle, "logId")) : null;
            if (log == null && get(m.battle, "logId") > 0) refuse("no such log");
            if (mode == (int)PvpModeSet.raidRevenge || mode == (int)PvpModeSet.rankRevenge)
            {
                pay(m.tribe, "soulGem", Math.Max(0, get(log, "revengeCost")));
                log["revengeCost"] = -1;
            }
            else if (log != null)
            {
                log["canTryAgain"] = false;
            }
            startBattle(c, m, dino, c.request["peopleStaminaCost"]);
            string kind = rankMode(mode) ? "Rank" : "Raid";
            m.tribe["last" + kind + "DefTime"] = Api.now - miscLong(c, "pvp" + kind + "ProtectionDuration");

            JsonData record = new JsonData();
            record["id"] = c.state.battles.Count + 1;
            record["attackerId"] = m.id;
            record["defendId"] = getLong(m.battle, "defenderId");
            record["mode"] = mode;
            record["atkType"] = get(m.battle, "atkType");
            record["dinoId"] = get(dino, "id");
            record["skinId"] = get(dino, "curSkin");
            record["dinoLv"] = get(dino, "level");
            record["element"] = get(dino, "element");
            record["startTime"] = Api.now;
            record["result"] = -1;
            c.state.battles.Add(record);
            m.battle["id"] = get(record, "id");

            JsonData data = new JsonData();
            data["pvpId"] = get(record, "id");
            return data;
        }

        static JsonData runningBattle(Call c, Member m, long id)
        {
            if (m.battle == null || get(m.battle, "id") <= 0 || (id > 0 && get(m.battle, "id") != id)) refuse("no such battle", endFailed);
            return c.state.battles[get(m.battle, "id") - 1];
        }

        // Result 1 won, 0 lost. The attacker robs what it says it robbed, up to what was offered
        // and the defender holds; a rank battle moves both sides' ranking points. Both sides get a
        // log entry; the defender is protected from the same kind of attack for a while.
        public static JsonData endPvp(Call c)
        {
            Member m = c.member();
            JsonData req = c.request["pvpSet"];
            JsonData record = runningBattle(c, m, JsonToValue.Long(req, "id"));
            JsonData offer = m.battle["offer"];
            Member d = c.state.find(getLong(record, "defendId"));
            int mode = get(record, "mode");
            bool won = JsonToValue.Int(req, "result") == 1;

            int coin = Math.Min(JsonToValue.Int(req, "totemCoin", 0), get(offer, "totemCoin"));
            if (req.ContainsKey("houseCoin") && req["houseCoin"].IsArray)
            {
                foreach (JsonData robbed in req["houseCoin"])
                {
                    JsonData offered = findById(offer["houseCoin"], get(robbed, "id"));
                    if (offered != null) coin += Math.Min(Math.Max(0, get(robbed, "coin")) + Math.Max(0, get(robbed, "profit")), get(offered, "coin"));
                }
            }
            coin = Math.Max(0, Math.Min(coin, get(d.tribe, "coin")));
            int rank = rankMode(mode) ? (won ? get(offer, "atkWinRank") : -get(offer, "atkLoseRank")) : 0;
            add(m.tribe, "coin", coin);
            add(d.tribe, "coin", -coin);
            if (won)
            {
                add(m.tribe, "tribalExp", get(offer, "atkWinExp"));
                Social.addBattleExp(c.state, m, get(offer, "atkWinExp"));
            }
            Api.accrueSp(c, m.tribe);
            Api.accrueSp(c, d.tribe);
            int atkRank = get(m.tribe, "rank"), defRank = get(d.tribe, "rank");
            m.tribe["rank"] = Math.Max(0, atkRank + rank);
            d.tribe["rank"] = Math.Max(0, defRank - rank);
            d.tribe[rankMode(mode) ? "lastRankDefTime" : "lastRaidDefTime"] = Api.now;
            // The defence buildings from damagePositionId on fell (PVPHouseCreateManger): they are
            // damaged, and a raid gets what each gives (staticHouseDamagedGain, if any).
            int fallen = JsonToValue.Int(req, "damagePositionId", int.MaxValue);
            JsonData gains = c.state.staticSheet("staticHouseDamagedGain") != null ? sheet(c, "staticHouseDamagedGain") : State.array();
            foreach (JsonData house in d.tribe["houses"])
            {
                if (!PVPHouseCreateManger.checkDefenceTowerType((HouseType)get(house, "type")) || get(house, "positionID") < fallen) continue;
                house["damaged"] = true;
                house["startDamagedTime"] = Api.now;
                foreach (JsonData gain in gains)
                {
                    if (raidMode(mode) && get(gain, "houseType") == get(house, "type")) give(m, get(gain, "rewardType"), get(gain, "amount"));
                }
            }
            endBattle(m, get(record, "dinoId"), c.request.ContainsKey("battleItems") ? c.request["battleItems"] : null);

            record["result"] = won ? 1 : 0;
            record["attAddCoin"] = coin;
            record["attAddRank"] = get(m.tribe, "rank") - atkRank;
            record["defAddCoin"] = -coin;
            record["defAddRank"] = get(d.tribe, "rank") - defRank;
            record["attRank"] = get(m.tribe, "rank");
            record["defRank"] = get(d.tribe, "rank");
            record["pvpprocess"] = JsonToValue.String(req, "pvpprocess", string.Empty);
            writeLogs(c, record, m, d);
            m.battle = null;
            return obj();
        }

        // An escape: lost, nothing robbed, no replay.
        public static JsonData quitPvp(Call c)
        {
            Member m = c.member();
            JsonData record = runningBattle(c, m, 0);
            Member d = c.state.find(getLong(record, "defendId"));
            endBattle(m, get(record, "dinoId"), null);
            record["result"] = 0;
            record["attAddCoin"] = 0;
            record["attAddRank"] = 0;
            record["defAddCoin"] = 0;
            record["defAddRank"] = 0;
            record["attRank"] = get(m.tribe, "rank");
            record["defRank"] = get(d.tribe, "rank");
            writeLogs(c, record, m, d);
            m.battle = null;
            return obj();
        }

        // The battle as PvPlogSummaryInfoObject reads it, seen by one side: a lost normal attack
        // may be tried again, a defence revenged.
        static void writeLogs(Call c, JsonData record, Member a, Member d)
        {
            int mode = get(record, "mode");
            bool rank = rankMode(mode);
            bool normal = mode == (int)PvpModeSet.raid || mode == (int)PvpModeSet.rank;
            foreach (Member side in new[] { a, d })
            {
                Member o = side == a ? d : a;
                JsonData log = new JsonData();
                foreach (string key in new[] { "id", "attackerId", "defendId", "atkType", "skinId", "dinoLv", "element", "result", "startTime", "attAddCoin", "attAddRank", "defAddCoin", "defAddRank" })
                {
                    log[key] = record[key];
                }
                log["opnName"] = o.name;
                log["opnCountryName"] = o.countryName;
                log["opnImg"] = "-1";
                log["opnTotem"] = get(o.tribe, "totem");
                log["opnCountry"] = o.country;
                log["opnTribalLv"] = o.tribalLevel;
                log["opnBandName"] = o.bandName;
                log["revengeCost"] = side == d ? misc(c, rank ? "pvpRankRefightCost" : "pvpRaidRefightCost") : -1;
                log["canTryAgain"] = side == a && normal && get(record, "result") != 1;
                log["ghostFires"] = side == d ? ghostFires(record) : State.array();
                log["replay"] = record.ContainsKey("pvpprocess") && JsonToValue.String(record, "pvpprocess").Length > 0;
                (rank ? side.rankLogs : side.raidLogs).Add(log);
            }
            // The defence report (Mailbox.defenceReports) names the battle's log.
            Social.sendMail(c.state, d, a, Mailbox.MailType.defenceReport, string.Empty, get(record, "id").ToString());
        }

        // The ghost fires that the attacker's recording placed in the defender's village
        // (SaveGamePlay's "GhostFires": the big fire's spot, then the small ones).
        static JsonData ghostFires(JsonData record)
        {
            string process = JsonToValue.String(record, "pvpprocess", string.Empty);
            JsonData recording = process.Length > 0 ? JsonMapper.ToObject(process) : null;
            return recording != null && recording.ContainsKey("GhostFires") ? JsonMapper.ToObject((string)recording["GhostFires"]) : State.array();
        }

        static JsonData ownLog(Member m, int id)
        {
            foreach (JsonData list in new[] { m.raidLogs, m.rankLogs })
            {
                JsonData log = findById(list, id);
                if (log != null) return log;
            }
            return null;
        }

        // Revenge: the attacker of one of the member's defences, once.
        public static JsonData revenge(Call c)
        {
            Member m = c.member();
            JsonData log = ownLog(m, JsonToValue.Int(c.request["pvpSet"], "id"));
            if (log == null || getLong(log, "defendId") != m.id) refuse("no such defence");
            if (get(log, "revengeCost") < 0) refuse("already revenged", alreadyRevenged);
            bool rank = get(log, "atkType") >= (int)PvPlogSummaryInfoObject.attackTypeSet.rankNormal;
            return offer(c, m, c.state.find(getLong(log, "attackerId")), rank ? PvpModeSet.rankRevenge : PvpModeSet.raidRevenge,
                (int)(rank ? PvPlogSummaryInfoObject.attackTypeSet.rankRevenge : PvPlogSummaryInfoObject.attackTypeSet.raidRevenge), log);
        }

        // Try again: the defender of one of the member's lost normal attacks, once.
        public static JsonData tryAgain(Call c)
        {
            Member m = c.member();
            JsonData log = ownLog(m, JsonToValue.Int(c.request["pvpSet"], "id"));
            if (log == null || getLong(log, "attackerId") != m.id) refuse("no such attack");
            if (!JsonToValue.Bool(log, "canTryAgain")) refuse("cannot try again");
            bool rank = get(log, "atkType") >= (int)PvPlogSummaryInfoObject.attackTypeSet.rankNormal;
            return offer(c, m, c.state.find(getLong(log, "defendId")), rank ? PvpModeSet.rankTryAgain : PvpModeSet.raidTryAgain,
                (int)(rank ? PvPlogSummaryInfoObject.attackTypeSet.rankTryAgain : PvPlogSummaryInfoObject.attackTypeSet.raidTryAgain), log);
        }

        // The recording the attacker's game sent with the battle's end, to either side.
        public static JsonData readReplay(Call c)
        {
            Member m = c.member();
            int id = JsonToValue.Int(c.request, "pvpId");
            if (id <= 0 || id > c.state.battles.Count) refuse("no such battle");
            JsonData record = c.state.battles[id - 1];
            if (getLong(record, "attackerId") != m.id && getLong(record, "defendId") != m.id) refuse("not the member's battle");
            string process = JsonToValue.String(record, "pvpprocess");
            if (process.Length == 0) refuse("no replay");
            JsonData data = new JsonData();
            data["pvpprocess"] = process;
            return data;
        }

        // The days of rank points readRankInfo sends: RankStatusPage's widest scope.
        const int rankDays = 28;

        // Rank battles won and fought on each side, and the ranking points at the end of each of
        // the last 28 days (from one daily reset to the next), oldest first, each stamped with its
        // day's start; the game adds those held now. A day holds the points after its last rank
        // battle, else those of the day before; the days before the first battle hold the points
        // held before it, and with no battle at all, those held now.
        public static JsonData readRankInfo(Call c)
        {
            Member m = c.member();
            int atkWin = 0, atkTotal = 0, defWin = 0, defTotal = 0;
            long today = new DinoStore(c, m).nextDailyReset(Api.now) - DinoStore.day;
            JsonData history = State.array();
            int days = 0, points = -1;
            foreach (JsonData record in c.state.battles)
            {
                if (!rankMode(get(record, "mode")) || get(record, "result") < 0) continue;
                bool attacker = getLong(record, "attackerId") == m.id;
                if (!attacker && getLong(record, "defendId") != m.id) continue;
                bool won = get(record, "result") == 1;
                if (attacker) { atkTotal++; if (won) atkWin++; }
                else { defTotal++; if (!won) defWin++; }
                // The battle's end wrote each side's points after it (attRank, defRank).
                string side = attacker ? "att" : "def";
                if (points < 0) points = get(record, side + "Rank") - get(record, side + "AddRank");
                for (; days < rankDays && today - (rankDays - 1 - days) * DinoStore.day <= getLong(record, "startTime"); days++) history.Add(rankPoint(today, days, points));
                points = get(record, side + "Rank");
            }
            if (points < 0) points = get(m.tribe, "rank");
            for (; days < rankDays; days++) history.Add(rankPoint(today, days, points));
            JsonData winRate = new JsonData();
            winRate["attackWinCount"] = atkWin;
            winRate["attackTotal"] = atkTotal;
            winRate["defendWinCount"] = defWin;
            winRate["defendTotal"] = defTotal;
            JsonData data = new JsonData();
            Api.accrueSp(c, m.tribe);
            data["profitSp"] = get(m.tribe, "profitSp");
            data["winRate"] = winRate;
            data["rankInfoList"] = history;
            data["rank"] = get(m.tribe, "rank");
            data["rankGroup"] = get(m.tribe, "rankGroup");
            return data;
        }

        // Day n of those that end at today's start: its start and the points at its end.
        static JsonData rankPoint(long today, int n, int points)
        {
            JsonData point = new JsonData();
            point["logTime"] = today - (rankDays - n) * DinoStore.day;
            point["rank"] = points;
            return point;
        }

        // ---- PvP: friends ----

        // A friend's village for practice or a friendly battle; nothing to rob or win.
        public static JsonData friendOpponent(Call c, PvpModeSet mode)
        {
            Member m = c.member();
            long id = JsonToValue.Long(c.request, "memberId");
            if (!m.friends.Contains(id)) refuse("not a friend");
            JsonData data = offer(c, m, c.state.find(id), mode, (int)PvPlogSummaryInfoObject.attackTypeSet.Friendy, null);
            if (!data.ContainsKey("pvpSet")) return data;
            JsonData set = data["pvpSet"];
            foreach (string key in new[] { "atkWinExp", "totemCoin", "maxCoin" }) set[key] = 0;
            set["houseCoin"] = State.array();
            return data;
        }

        public static JsonData startFriendPvp(Call c)
        {
            Member m = c.member();
            if (m.battle == null || get(m.battle, "mode") != (int)PvpModeSet.vsfriend || get(m.battle, "id") != 0) refuse("no friend to fight");
            JsonData dino = findById(m.tribe["dinos"], JsonToValue.Int(c.request, "dinoId"));
            if (dino == null) refuse("no such dino");
            readyDino(c, m, get(dino, "id"), 0);
            m.battle["id"] = -(c.state.battles.Count + 1);
            JsonData data = new JsonData();
            data["pvpId"] = -get(m.battle, "id");
            return data;
        }

        // Ends or quits a friendly battle; it is kept nowhere.
        public static JsonData endFriendPvp(Call c)
        {
            Member m = c.member();
            if (m.battle == null || get(m.battle, "mode") != (int)PvpModeSet.vsfriend) refuse("no friendly battle");
            m.battle = null;
            return obj();
        }

        // ---- PvE ----

        static JsonData stageRow(Call c, int stageId)
        {
            string name = Stage.toStageName(stageId);
            foreach (JsonData row in sheet(c, "staticPveTribal"))
            {
                if (JsonToValue.String(row, "stage") == name) return row;
            }
            refuse("no stage " + name);
            return null;
        }

        static List<int> progress(Member m)
        {
            List<int> list = new List<int>();
            foreach (JsonData p in m.tribe["pveStages"]) list.Add(num(p));
            return list;
        }

        static void setProgress(Member m, List<int> list)
        {
            JsonData a = State.array();
            foreach (int p in list) a.Add(p);
            m.tribe["pveStages"] = a;
        }

        static JsonData gifts(JsonData row, string key)
        {
            JsonData list = State.array();
            if (row.ContainsKey(key))
            {
                foreach (JsonData g in row[key]) list.Add(item(get(g, "type"), get(g, "amount")));
            }
            return list;
        }

        // A stage up to the first one not yet cleared; its first-clear gifts only until cleared.
        public static JsonData startPve(Call c)
        {
            Member m = c.member();
            JsonData set = c.request["pveSet"];
            int stageId = JsonToValue.Int(set, "pveStageId");
            List<int> done = progress(m);
            if (stageId < 1 || stageId > new Stage(done).stageID) refuse("stage not reached");
            JsonData row = stageRow(c, stageId);
            JsonData dino = findById(m.tribe["dinos"], JsonToValue.Int(set, "dinoId"));
            if (dino == null) refuse("no such dino");
            startBattle(c, m, dino, set["peopleStaminaCost"]);

            bool cleared = stageId <= done.Count && done[stageId - 1] > 0;
            m.battle = new JsonData();
            m.battle["mode"] = (int)PvpModeSet.PvE;
            m.battle["id"] = stageId;
            m.battle["dinoId"] = get(dino, "id");
            JsonData stage = new JsonData();
            stage["firstGifts"] = cleared ? State.array() : gifts(row, "firstGiftList");
            stage["passGifts"] = gifts(row, "passGiftList");
            m.battle["stage"] = stage;
            JsonData data = new JsonData();
            data["pveId"] = stageId;
            data["pveStage"] = stage;
            return data;
        }

        // A win keeps the best stars and gives the stage's gifts; a loss marks the stage reached.
        public static JsonData endPve(Call c)
        {
            Member m = c.member();
            JsonData set = c.request["pveSet"];
            if (m.battle == null || get(m.battle, "mode") != (int)PvpModeSet.PvE || get(m.battle, "id") != JsonToValue.Int(set, "id")) refuse("no such stage battle");
            int stageId = get(m.battle, "id");
            List<int> done = progress(m);
            while (done.Count < stageId) done.Add(1);
            bool won = JsonToValue.Int(set, "result") == 1;
            if (won)
            {
                done[stageId - 1] = Math.Max(done[stageId - 1], Math.Max(1, JsonToValue.Int(set, "star", 1)));
                foreach (string key in new[] { "firstGifts", "passGifts" })
                {
                    foreach (JsonData g in m.battle["stage"][key])
                    {
                        give(m, get(g, "type"), get(g, "amount"));
                        if (get(g, "type") == (int)DatabaseManager.ItemType.exp) Social.addBattleExp(c.state, m, get(g, "amount"));
                    }
                }
            }
            else
            {
                done[stageId - 1] = Math.Max(done[stageId - 1], 0);
            }
            setProgress(m, done);
            endBattle(m, get(m.battle, "dinoId"), c.request.ContainsKey("battleItems") ? c.request["battleItems"] : null);
            m.battle = null;
            return obj();
        }

        public static JsonData quitPve(Call c)
        {
            Member m = c.member();
            if (m.battle != null && get(m.battle, "mode") == (int)PvpModeSet.PvE)
            {
                endBattle(m, get(m.battle, "dinoId"), null);
                m.battle = null;
            }
            return obj();
        }

        // The frontier stage's opening was watched (PvEcaveScene.selectStage: its progress 0).
        public static JsonData lookedOpCg(Call c)
        {
            Member m = c.member();
            List<int> done = progress(m);
            Stage.update(new Stage(done), 0, done);
            setProgress(m, done);
            return obj();
        }

        // ---- Exploration ----

        static JsonData zoneLevel(Call c, int id, int level)
        {
            foreach (JsonData row in sheet(c, "staticDiscovery"))
            {
                if (get(row, "id") == id && get(row, "level") == level) return row;
            }
            return null;
        }

        // The tribe's record of a zone, made at level 1 on first use (as WatchtowerDialog does).
        static JsonData zone(Call c, Member m, int id)
        {
            JsonData d = findById(m.tribe["discovery"], id);
            if (d != null) return d;
            if (zoneLevel(c, id, 1) == null) refuse("no such zone");
            d = new JsonData();
            d["id"] = id;
            d["level"] = 1;
            d["exp"] = 0;
            m.tribe["discovery"].Add(d);
            return d;
        }

        // Costs the dino dinoStaminaCostForDiscoverPerHour for each whole hour the zone takes.
        public static JsonData startDiscover(Call c)
        {
            Member m = c.member();
            JsonData d = zone(c, m, JsonToValue.Int(c.request, "discoverId"));
            JsonData setting = zoneLevel(c, get(d, "id"), get(d, "level"));
            if (m.tribalLevel < get(setting, "requireTribalLV")) refuse("tribe level too low for the zone");
            foreach (JsonData other in m.tribe["dinos"])
            {
                if (get(other, "discoverId") == get(d, "id")) refuse("the zone is being explored");
            }
            int stamina = misc(c, "dinoStaminaCostForDiscoverPerHour") * (int)TimeSpan.FromMilliseconds(getLong(setting, "productTime")).Hours;
            JsonData dino = readyDino(c, m, JsonToValue.Int(c.request, "dinoId"), stamina);
            dino["staminaBase"] = get(dino, "staminaBase") - stamina;
            dino["discoverId"] = get(d, "id");
            dino["startDiscoverTime"] = Api.now;
            return obj();
        }

        static int zooType(Call c, JsonData dino)
        {
            foreach (JsonData row in sheet(c, "staticDinoInfo"))
            {
                if (get(row, "id") == get(dino, "staticDataID")) return JsonToValue.Int(row, "dinoZooType", 1);
            }
            return 1;
        }

        // Ends an exploration that has run its time, or sooner for the soul gems of the time left
        // (DatabaseManager.speedUpSoulGemRate). The dino brings back the zone's ancestral herb of
        // its own food (500 + 10 * (dinoZooType - 1) + zone, the fixed reward the dialogs show
        // first) and each possible gift by its probability; the zone gains exp by the dino's
        // level (Discovery.getExploreExp), up to what its next level needs (ExploreRewardsDialog).
        public static JsonData endDiscover(Call c, bool speedUp)
        {
            Member m = c.member();
            JsonData dino = findById(m.tribe["dinos"], JsonToValue.Int(c.request, "dinoId"));
            int id = JsonToValue.Int(c.request, "discoverId");
            if (dino == null || get(dino, "discoverId") != id || id <= 0) refuse("the dino is not exploring the zone");
            JsonData d = zone(c, m, id);
            JsonData setting = zoneLevel(c, id, get(d, "level"));
            long left = getLong(dino, "startDiscoverTime") + getLong(setting, "productTime") - Api.now;
            if (left > 0)
            {
                if (!speedUp) refuse("the exploration has not ended");
                pay(m.tribe, "soulGem", DatabaseManager.speedUpSoulGemRate(TimeSpan.FromMilliseconds(left)));
            }
            JsonData found = State.array();
            found.Add(item(500 + (zooType(c, dino) - 1) * 10 + id, 1));
            foreach (JsonData g in setting["gifts"])
            {
                if (random.NextDouble() < JsonToValue.Float(g, "probability", 1)) found.Add(item(get(g, "type"), get(g, "amount")));
            }
            foreach (JsonData g in found) give(m, get(g, "type"), get(g, "amount"));
            if (zoneLevel(c, id, get(d, "level") + 1) != null)
                d["exp"] = Math.Min(get(d, "exp") + Discovery.getExploreExp(get(dino, "level"), null), get(setting, "exp"));
            dino["discoverId"] = -1;
            dino["startDiscoverTime"] = -1;
            JsonData data = new JsonData();
            data["gifts"] = found;
            return data;
        }

        // The next level once the zone has its exp, for its soul gem cost.
        public static JsonData upDiscoveryLv(Call c)
        {
            Member m = c.member();
            JsonData d = zone(c, m, JsonToValue.Int(c.request, "discoverId"));
            JsonData setting = zoneLevel(c, get(d, "id"), get(d, "level"));
            if (zoneLevel(c, get(d, "id"), get(d, "level") + 1) == null) refuse("the zone is at its top level");
            if (get(d, "exp") < get(setting, "exp")) refuse("the zone lacks exp");
            pay(m.tribe, "soulGem", get(setting, "requireCost"));
            add(d, "level", 1);
            d["exp"] = 0;
            return obj();
        }

        // ---- Nation war ----

        static JsonData war(Member m)
        {
            if (m.nationWar == null)
            {
                m.nationWar = new JsonData();
                m.nationWar["nationWarTimes"] = 0;
                m.nationWar["wins"] = 0;
                m.nationWar["rankingPoints"] = 0;
                m.nationWar["points"] = obj();
                m.nationWar["opponents"] = obj();
            }
            return m.nationWar;
        }

        static void warOpen(Call c, Member m)
        {
            if (m.tribalLevel < nationWarLevel) refuse("tribe level too low for the nation war");
            JsonData s = sheet(c, "staticNationWar");
            if (Api.now < getLong(s, "startTime") || Api.now > getLong(s, "endTime")) refuse("the nation war is not on");
        }

        // Each station's points by nation (row 0 holds no station), the member's own record and
        // its standing in its nation.
        public static JsonData readNationWar(Call c)
        {
            Member m = c.member();
            int stations = get(sheet(c, "staticNationWar"), "stations");
            JsonData scores = State.array();
            for (int i = 0; i <= stations; i++)
            {
                JsonData row = State.array();
                for (int n = 0; n < 3; n++) row.Add(0);
                scores.Add(row);
            }
            int standing = 1;
            foreach (Member o in c.state.members.Values)
            {
                if (o.nationWar == null || o.country < 1 || o.country > 3) continue;
                foreach (string station in o.nationWar["points"].Keys)
                {
                    int s = int.Parse(station);
                    if (s <= stations) scores[s][o.country - 1] = num(scores[s][o.country - 1]) + get(o.nationWar["points"], station);
                }
                if (o != m && o.country == m.country && get(o.nationWar, "rankingPoints") > get(war(m), "rankingPoints")) standing++;
            }
            JsonData status = new JsonData();
            status["nationScores"] = scores;
            status["nationWarTimes"] = get(war(m), "nationWarTimes");
            status["wins"] = get(war(m), "wins");
            status["rankingPoints"] = get(war(m), "rankingPoints");
            status["standings"] = standing;
            JsonData data = new JsonData();
            data["NationWarDymanic"] = status;
            return data;
        }

        // One list per nation of its members by ranking points: standingsPoint the place, rank the
        // points (RankingDisplay).
        public static JsonData readNationWarLeaderboards(Call c)
        {
            c.member();
            JsonData boards = State.array();
            for (int n = 1; n <= 3; n++)
            {
                List<Member> list = new List<Member>();
                foreach (Member o in c.state.members.Values)
                {
                    if (o.nationWar != null && o.country == n) list.Add(o);
                }
                list.Sort((x, y) => get(y.nationWar, "rankingPoints").CompareTo(get(x.nationWar, "rankingPoints")));
                JsonData board = State.array();
                for (int i = 0; i < list.Count; i++)
                {
                    JsonData row = list[i].info(false);
                    row["standingsPoint"] = i + 1;
                    row["rank"] = get(list[i].nationWar, "rankingPoints");
                    board.Add(row);
                }
                boards.Add(board);
            }
            JsonData data = new JsonData();
            data["leaderboards"] = boards;
            return data;
        }

        // A station's three opponents from the other nations, kept until fought; new ones for
        // nationWarRefreshOpponentCost soul gems. Fewer than three: none.
        public static JsonData readNationWarList(Call c, bool refresh)
        {
            Member m = c.member();
            warOpen(c, m);
            string station = JsonToValue.Int(c.request, "point").ToString();
            JsonData kept = war(m)["opponents"];
            JsonData data = obj();
            if (refresh || !kept.ContainsKey(station))
            {
                List<Member> list = new List<Member>();
                foreach (Member o in c.state.members.Values)
                {
                    if (o.registered && o.country != m.country && o.country > 0) list.Add(o);
                }
                if (list.Count < 3) return data;
                if (refresh) pay(m.tribe, "soulGem", misc(c, "nationWarRefreshOpponentCost"));
                JsonData ids = State.array();
                while (ids.Count < 3)
                {
                    Member o = list[random.Next(list.Count)];
                    list.Remove(o);
                    ids.Add(o.id);
                }
                kept[station] = ids;
            }
            JsonData infos = State.array(), tribes = State.array(), bands = State.array();
            foreach (JsonData id in kept[station])
            {
                Member o = c.state.find(numLong(id));
                infos.Add(pvpSet(c, m, o, PvpModeSet.nationWar));
                tribes.Add(o.tribe);
                bands.Add(null);
            }
            data["defMemberInfos"] = infos;
            data["defTribals"] = tribes;
            data["defBandSummarys"] = bands;
            return data;
        }

        // nationWarTimesAmount more battles for nationWarTimesCost soul gems.
        public static JsonData buyNationWar(Call c)
        {
            Member m = c.member();
            pay(m.tribe, "soulGem", JsonToValue.Int(sheet(c, "staticMisc"), "nationWarTimesCost", 1));
            add(war(m), "nationWarTimes", -JsonToValue.Int(sheet(c, "staticMisc"), "nationWarTimesAmount", 3));
            return obj();
        }

        // A station's three battles (fought or auto): its wins give the member and its nation
        // nationWarScores[wins] points and the win rewards reached; the opponents are read again
        // next time.
        public static JsonData endNationWar(Call c)
        {
            Member m = c.member();
            warOpen(c, m);
            JsonData w = war(m);
            string station = JsonToValue.Int(c.request, "point").ToString();
            if (!w["opponents"].ContainsKey(station)) refuse("no opponents at the station");
            if (get(w, "nationWarTimes") >= JsonToValue.Int(sheet(c, "staticMisc"), "totalNWTimes", 20)) refuse("no nation war battles left");
            JsonData kept = w["opponents"][station];
            int wins = 0;
            for (int i = 0; i < 3; i++)
            {
                if (numLong(kept[i]) != numLong(c.request["memberIds"][i])) refuse("not the station's opponents");
                if (num(c.request["results"][i]) == 1) wins++;
                JsonData dino = findById(m.tribe["dinos"], num(c.request["dinoIds"][i]));
                if (dino != null) dino["startHealingTime"] = Api.now;
            }
            JsonData items = c.request.ContainsKey("battleItems") ? c.request["battleItems"] : null;
            for (int i = 0; items != null && i < items.Count && i < 3; i++)
            {
                JsonData dino = findById(m.tribe["dinos"], num(c.request["dinoIds"][i]));
                if (dino != null && items[i].Count == dino["battleItems"].Count) dino["battleItems"] = items[i];
            }
            add(w, "nationWarTimes", 1);
            int before = get(w, "wins");
            add(w, "wins", wins);
            // The rewards for the wins reached (NationWarSceneManager.updateSelfRankingRewardWithUI).
            foreach (JsonData reward in sheet(c, "staticNationWar")["winRewards"])
            {
                int at = get(reward, "rank");
                if (before >= at || at > get(w, "wins")) continue;
                foreach (JsonData g in reward["gifts"]) give(m, get(g, "type"), get(g, "amount"));
            }
            add(w, "rankingPoints", nationWarScores[wins]);
            add(w["points"], station, nationWarScores[wins]);
            ((System.Collections.IDictionary)w["opponents"]).Remove(station);
            return obj();
        }
    }
}
