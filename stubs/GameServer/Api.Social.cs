// Stand-in for the game's server: guilds (bands) with their skills and altar, the House of Chiefs,
// friends, clovers, mail and gifts, the leaderboards and the member's name. Each answer is shaped
// as the game's DBC command of that API reads it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using LitJson;

namespace GameServer
{
    public static partial class Api
    {
        static partial void addSocial(Dictionary<string, Func<Call, JsonData>> h)
        {
            h["BandAction/checkBandName"] = Social.checkBandName;
            h["BandAction/checkShortName"] = Social.checkShortName;
            h["BandAction/createBand"] = Social.createBand;
            h["BandAction/readBandSummary"] = Social.readBandSummary;
            h["BandAction/readBandDetail"] = Social.readBandDetail;
            h["BandAction/readApplicants"] = Social.readApplicants;
            h["BandAction/readBandRecommend"] = Social.readBandRecommend;
            h["BandAction/readBandLeaderboard"] = Social.readBandLeaderboard;
            h["BandAction/searchBand"] = Social.searchBand;
            h["BandAction/addBand"] = Social.addBand;
            h["BandAction/agreeClansMan"] = Social.agreeClansMan;
            h["BandAction/delClansMan"] = Social.delClansMan;
            h["BandAction/upChairMan"] = Social.upChairMan;
            h["BandAction/quitClansMan"] = Social.quitClansMan;
            h["BandAction/upBulletin"] = Social.upBulletin;
            h["BandAction/readBandSkillGroup"] = Social.readBandSkillGroup;
            h["BandAction/changeBandSkillRecommend"] = Social.changeBandSkillRecommend;
            h["BandAction/addBandSkillExp"] = Social.addBandSkillExp;
            h["BandAction/readAltarDevoteRecord"] = Social.readAltarDevoteRecord;
            h["BandAction/addAltarDevote"] = Social.addAltarDevote;
            h["BandAction/readAltarDevoteCloseBox"] = Social.readAltarDevoteCloseBox;
            h["BandAction/createDinoByCloseBox"] = Social.createDinoByCloseBox;
            h["BandAction/readNeverReceiveDevoteGifts"] = Social.readNeverReceiveDevoteGifts;
            h["BandAction/receiveNeverReceiveDevoteGifts"] = Social.receiveNeverReceiveDevoteGifts;
            h["TribalAction/readHOCInfo"] = Social.readHOCInfo;
            h["TribalAction/readCanAssistedList"] = Social.readCanAssistedList;
            h["TribalAction/changeHOCAssistedDino"] = Social.changeHOCAssistedDino;
            h["TribalAction/assistSoulExp"] = Social.assistSoulExp;
            h["FriendAction/readFriendList"] = Social.readFriendList;
            h["FriendAction/readRecommend"] = Social.readRecommend;
            h["FriendAction/searchFriend"] = Social.searchFriend;
            h["FriendAction/addFriend"] = Social.addFriend;
            h["FriendAction/agreeFriend"] = Social.agreeFriend;
            h["FriendAction/delFriend"] = Social.delFriend;
            h["FriendAction/giveClover"] = Social.giveClover;
            h["FriendAction/askClover"] = Social.askClover;
            h["FriendAction/convertClover"] = Social.convertClover;
            h["MessageAction/delMessage"] = Social.delMessage;
            h["MessageAction/receiveGift"] = Social.receiveGift;
            h["TribalAction/readLeaderboard"] = Social.readLeaderboard;
            h["MemberAction/updateName"] = Social.updateName;
        }
    }

    public static class Social
    {
        // Answered as the game's checkDataFailed: the request breaks a rule of the game.
        public const int refused = (int)ResponseType.ErrorType.checkDataFailed;
        // Game friends a member may have (SocialHub.gameFriendsUpperLimit).
        public const int friendLimit = 50;
        const int skillCount = (int)GuildSkillList.NumberOfSkills;
        const int listLength = 50;

        public class BandMember
        {
            public long memberId;
            // 1 leader, 2 member (GuildIdentity).
            public int type;
            public int battleExpDevote, skillExpDevote, battleExpDevoteTotal, skillExpDevoteTotal;
        }

        public class Band
        {
            public int id;
            public string name, shortName;
            public string bulletin = string.Empty, outerBulletin = string.Empty;
            public int level = 1, exp;
            public readonly List<BandMember> members = new List<BandMember>();
            public readonly List<long> applicants = new List<long>();
            public readonly int[] skillLevel = new int[skillCount];
            public readonly int[] skillExp = new int[skillCount];
            // The skill the leader rallies members to, -1 none.
            public int recommend = -1;
            // Altar devotes: per member and per devote item (sn), how many dinos.
            public readonly Dictionary<long, Dictionary<int, int>> altarMembers = new Dictionary<long, Dictionary<int, int>>();
            public readonly Dictionary<int, int> altarBand = new Dictionary<int, int>();
            // The end of the altar round those devotes are for (altarRound's endTime).
            public long altarEnd;

            public BandMember find(long memberId) { return members.Find(x => x.memberId == memberId); }

            public int totalSkillLv { get { return skillLevel.Sum(); } }
        }

        // What the server keeps beside each member's own state.
        class Side
        {
            public readonly Dictionary<long, long> cloverSent = new Dictionary<long, long>();
            public readonly Dictionary<long, long> cloverAsked = new Dictionary<long, long>();
            public bool closeBoxFilled;
            public long devoteDay = -1;
            public long hocDay = -1;
            // Altar gifts not yet received: sn -> gifts.
            public JsonData devoteGifts = obj();
            // Assists made on this member's dino.
            public readonly JsonData assistedLog = State.array();
        }

        class Registry
        {
            public readonly List<Band> bands = new List<Band>();
            public int lastBandId;
            public int lastMailId;
            // Every assist on this server, newest last.
            public readonly JsonData assistLog = State.array();
        }

        static readonly ConditionalWeakTable<State, Registry> registries = new ConditionalWeakTable<State, Registry>();
        static readonly ConditionalWeakTable<Member, Side> sides = new ConditionalWeakTable<Member, Side>();

        static Registry registry(State s) { return registries.GetValue(s, x => new Registry()); }
        static Side side(Member m) { return sides.GetValue(m, x => new Side()); }

        // The guilds and each member's side as the members file keeps them (State.save): the
        // registry's fields and "sides", member id -> side.
        public static JsonData save(State s)
        {
            JsonData json = State.write(registry(s));
            json["sides"] = obj();
            foreach (Member m in s.members.Values)
            {
                Side sd;
                if (sides.TryGetValue(m, out sd)) json["sides"][m.id.ToString()] = State.write(sd);
            }
            return json;
        }

        public static void load(State s, JsonData json)
        {
            registries.Add(s, (Registry)State.read(json, typeof(Registry)));
            foreach (string id in json["sides"].Keys) sides.Add(s.find(long.Parse(id)), (Side)State.read(json["sides"][id], typeof(Side)));
        }

        static JsonData obj()
        {
            JsonData o = new JsonData();
            o.SetJsonType(JsonType.Object);
            return o;
        }

        static JsonData copy(JsonData json) { return JsonMapper.ToObject(json.ToJson()); }

        static JsonData sheet(State s, string name)
        {
            string text = s.staticSheet(name);
            if (text == null) throw new ApiError(Api.systemError, "no static sheet " + name);
            return JsonMapper.ToObject(text);
        }

        static GuildStaticInfoObject guildSettings(State s) { return new GuildStaticInfoObject(sheet(s, "staticBandInfo")); }

        static int misc(State s, string key) { return JsonToValue.Int(sheet(s, "staticMisc"), key, 0); }

        // The day as the game counts it, from one daily reset to the next.
        static long resetDay(State s)
        {
            return (Api.now - misc(s, "dailyResetClock") * 3600000L) / DatabaseManager.millisecondsPerDay;
        }

        static Member registered(State s, long id)
        {
            Member m = s.find(id);
            return m != null && m.registered ? m : null;
        }

        // ---- Guilds ----

        public static Band bandOf(State s, Member m)
        {
            return registry(s).bands.Find(b => b.find(m.id) != null);
        }

        static Band myBand(Call c, Member m)
        {
            Band b = bandOf(c.state, m);
            if (b == null) throw new ApiError(refused, "not in a guild");
            return b;
        }

        static Band leadBand(Call c, Member m)
        {
            Band b = myBand(c, m);
            if (b.find(m.id).type != (int)GuildIdentity.Leader) throw new ApiError(refused, "only the leader may do this");
            return b;
        }

        static void join(State s, Band b, Member m, int type)
        {
            b.members.Add(new BandMember { memberId = m.id, type = type });
            foreach (Band other in registry(s).bands) other.applicants.Remove(m.id);
            m.bandName = b.name;
            m.bandShortName = b.shortName;
        }

        static void leave(State s, Band b, Member m)
        {
            b.members.RemoveAll(x => x.memberId == m.id);
            b.altarMembers.Remove(m.id);
            m.bandName = string.Empty;
            m.bandShortName = string.Empty;
            if (b.members.Count == 0)
            {
                registry(s).bands.Remove(b);
            }
            else if (b.members.Find(x => x.type == (int)GuildIdentity.Leader) == null)
            {
                b.members[0].type = (int)GuildIdentity.Leader;
            }
        }

        // Members the guild may hold: the effect of its Population skill.
        static int populationLimit(State s, Band b)
        {
            List<GuildStaticSkillInfoObject> levels = guildSettings(s).skillInfo[(int)GuildSkillList.Population];
            int level = b.skillLevel[(int)GuildSkillList.Population];
            return level < levels.Count && levels[level] != null ? (int)levels[level].effect : 0;
        }

        static List<Band> leaderboard(State s)
        {
            return registry(s).bands.OrderByDescending(b => b.totalSkillLv).ThenByDescending(b => b.level)
                .ThenByDescending(b => b.exp).ThenBy(b => b.id).ToList();
        }

        // The guild as GuildSummaryInfoObject reads it.
        static JsonData summary(State s, Band b, Member viewer)
        {
            JsonData json = new JsonData();
            json["id"] = b.id;
            json["outerBulletin"] = b.outerBulletin;
            json["name"] = b.name;
            json["shortName"] = b.shortName;
            json["level"] = b.level;
            json["exp"] = b.exp;
            json["totalSkillLv"] = b.totalSkillLv;
            json["rank"] = leaderboard(s).IndexOf(b) + 1;
            json["population"] = b.members.Count;
            json["isApplied"] = b.applicants.Contains(viewer.id);
            json["skillInfo"] = State.array();
            foreach (int level in b.skillLevel) json["skillInfo"].Add(level);
            return json;
        }

        static JsonData summaries(State s, IEnumerable<Band> bands, Member viewer)
        {
            JsonData list = State.array();
            foreach (Band b in bands) list.Add(summary(s, b, viewer));
            return list;
        }

        // A member as GuildMemberInfoObject reads it.
        static JsonData clansMan(State s, BandMember bm)
        {
            JsonData json = s.find(bm.memberId).info(false);
            json["type"] = bm.type;
            json["battleExpDevote"] = bm.battleExpDevote;
            json["skillExpDevote"] = bm.skillExpDevote;
            json["battleExpDevoteTotal"] = bm.battleExpDevoteTotal;
            json["skillExpDevoteTotal"] = bm.skillExpDevoteTotal;
            return json;
        }

        static JsonData skill(Band b, int id)
        {
            JsonData json = new JsonData();
            json["id"] = id;
            json["exp"] = b.skillExp[id];
            json["level"] = b.skillLevel[id];
            json["recommend"] = b.recommend == id;
            return json;
        }

        static string trimmed(Call c, string key) { return (JsonToValue.String(c.request, key) ?? string.Empty).Trim(); }

        // A name the create dialog allows: not empty, at most 16 bytes as its input box counts them.
        static bool validBandName(string name) { return name.Length > 0 && UIInputBox.getByteLength(name) <= 16; }

        static bool validShortName(string shortName) { return Regex.IsMatch(shortName, "^[a-zA-Z0-9]{1,4}$"); }

        static bool nameTaken(State s, string name)
        {
            return registry(s).bands.Exists(b => string.Equals(b.name, name, StringComparison.OrdinalIgnoreCase));
        }

        static bool shortNameTaken(State s, string shortName)
        {
            return registry(s).bands.Exists(b => string.Equals(b.shortName, shortName, StringComparison.OrdinalIgnoreCase));
        }

        static JsonData check(bool ok)
        {
            JsonData data = new JsonData();
            data["check"] = ok;
            return data;
        }

        public static JsonData checkBandName(Call c)
        {
            c.member();
            string name = trimmed(c, "name");
            return check(validBandName(name) && !nameTaken(c.state, name));
        }

        public static JsonData checkShortName(Call c)
        {
            c.member();
            string shortName = trimmed(c, "shortName");
            return check(validShortName(shortName) && !shortNameTaken(c.state, shortName));
        }

        // Paid in coins (resourceType 1) or soul gems (2); the founder leads the new guild.
        public static JsonData createBand(Call c)
        {
            Member m = c.member();
            string name = trimmed(c, "name");
            string shortName = trimmed(c, "shortName");
            if (bandOf(c.state, m) != null) throw new ApiError(refused, "already in a guild");
            if (!validBandName(name) || nameTaken(c.state, name)) throw new ApiError(refused, "guild name refused");
            if (!validShortName(shortName) || shortNameTaken(c.state, shortName)) throw new ApiError(refused, "guild tag refused");
            GuildStaticInfoObject settings = guildSettings(c.state);
            int resourceType = JsonToValue.Int(c.request, "resourceType");
            string field;
            int cost;
            if (resourceType == (int)ResourceType.Coin) { field = "coin"; cost = settings.createGuildCoin; }
            else if (resourceType == (int)ResourceType.SoulGem) { field = "soulGem"; cost = settings.createGuildSoulgem; }
            else throw new ApiError(refused, "no such payment");
            if ((int)m.tribe[field] < cost) throw new ApiError(refused, "not enough " + field);
            m.tribe[field] = (int)m.tribe[field] - cost;

            Registry r = registry(c.state);
            Band b = new Band { id = ++r.lastBandId, name = name, shortName = shortName };
            r.bands.Add(b);
            join(c.state, b, m, (int)GuildIdentity.Leader);
            JsonData data = new JsonData();
            data["bandId"] = b.id;
            return data;
        }

        public static JsonData readBandSummary(Call c)
        {
            Member m = c.member();
            Band b = bandOf(c.state, m);
            JsonData data = obj();
            if (b != null) data["bandSummary"] = summary(c.state, b, m);
            return data;
        }

        // Members in "clansMans"; every skill (by id, from 0) in "bandSkillList".
        public static JsonData readBandDetail(Call c)
        {
            Member m = c.member();
            Band b = bandOf(c.state, m);
            JsonData data = obj();
            if (b == null) return data;
            JsonData detail = new JsonData();
            detail["bulletin"] = b.bulletin;
            detail["outerBulletin"] = b.outerBulletin;
            detail["clansMans"] = State.array();
            foreach (BandMember bm in b.members) detail["clansMans"].Add(clansMan(c.state, bm));
            detail["bandSkillList"] = State.array();
            for (int id = 0; id < skillCount; id++) detail["bandSkillList"].Add(skill(b, id));
            data["bandDetail"] = detail;
            return data;
        }

        public static JsonData readApplicants(Call c)
        {
            Member m = c.member();
            Band b = bandOf(c.state, m);
            JsonData data = obj();
            if (b == null) return data;
            data["applications"] = State.array();
            foreach (long id in b.applicants)
            {
                Member applicant = registered(c.state, id);
                if (applicant != null) data["applications"].Add(applicant.info(false));
            }
            return data;
        }

        // Guilds with room, other than the member's own.
        public static JsonData readBandRecommend(Call c)
        {
            Member m = c.member();
            Band mine = bandOf(c.state, m);
            IEnumerable<Band> open = leaderboard(c.state).Where(b => b != mine && b.members.Count < populationLimit(c.state, b)).Take(10);
            JsonData data = new JsonData();
            data["bandList"] = summaries(c.state, open, m);
            return data;
        }

        public static JsonData readBandLeaderboard(Call c)
        {
            Member m = c.member();
            JsonData data = new JsonData();
            data["bandLeaderboard"] = summaries(c.state, leaderboard(c.state).Take(listLength), m);
            return data;
        }

        // By tag, as the join dialog's search box takes it.
        public static JsonData searchBand(Call c)
        {
            Member m = c.member();
            string shortName = trimmed(c, "shortName");
            JsonData data = new JsonData();
            data["bandList"] = summaries(c.state, registry(c.state).bands.Where(b => string.Equals(b.shortName, shortName, StringComparison.OrdinalIgnoreCase)), m);
            return data;
        }

        // Applies to join; the guild's leader agrees or not.
        public static JsonData addBand(Call c)
        {
            Member m = c.member();
            if (bandOf(c.state, m) != null) throw new ApiError(refused, "already in a guild");
            int bandId = JsonToValue.Int(c.request, "bandId");
            Band b = registry(c.state).bands.Find(x => x.id == bandId);
            if (b == null) throw new ApiError(refused, "no such guild");
            if (b.members.Count >= populationLimit(c.state, b)) throw new ApiError(refused, "the guild is full");
            if (!b.applicants.Contains(m.id)) b.applicants.Add(m.id);
            return obj();
        }

        public static JsonData agreeClansMan(Call c)
        {
            Member m = c.member();
            Band b = leadBand(c, m);
            long id = JsonToValue.Long(c.request, "memberId");
            if (!b.applicants.Remove(id)) throw new ApiError(refused, "no such applicant");
            if (!JsonToValue.Bool(c.request, "agree")) return obj();
            Member applicant = registered(c.state, id);
            if (applicant == null || bandOf(c.state, applicant) != null) throw new ApiError(refused, "the applicant is in another guild");
            if (b.members.Count >= populationLimit(c.state, b)) throw new ApiError(refused, "the guild is full");
            join(c.state, b, applicant, (int)GuildIdentity.Member);
            return obj();
        }

        public static JsonData delClansMan(Call c)
        {
            Member m = c.member();
            Band b = leadBand(c, m);
            long id = JsonToValue.Long(c.request, "memberId");
            if (id == m.id || b.find(id) == null) throw new ApiError(refused, "no such member");
            leave(c.state, b, c.state.find(id));
            return obj();
        }

        // The leader hands the lead to another member.
        public static JsonData upChairMan(Call c)
        {
            Member m = c.member();
            Band b = leadBand(c, m);
            BandMember target = b.find(JsonToValue.Long(c.request, "memberId"));
            if (target == null || target.memberId == m.id) throw new ApiError(refused, "no such member");
            target.type = (int)GuildIdentity.Leader;
            b.find(m.id).type = (int)GuildIdentity.Member;
            return obj();
        }

        // A leader who quits leaves the lead to the longest member; the last one out ends the guild.
        public static JsonData quitClansMan(Call c)
        {
            Member m = c.member();
            leave(c.state, myBand(c, m), m);
            return obj();
        }

        public static JsonData upBulletin(Call c)
        {
            Member m = c.member();
            Band b = leadBand(c, m);
            b.bulletin = JsonToValue.String(c.request, "bulletin") ?? string.Empty;
            b.outerBulletin = JsonToValue.String(c.request, "outerBulletin") ?? string.Empty;
            return obj();
        }

        // The skills of one building (GuildBuildingClassify), as the static sheet groups them.
        public static JsonData readBandSkillGroup(Call c)
        {
            Member m = c.member();
            Band b = myBand(c, m);
            int groupId = JsonToValue.Int(c.request, "groupId");
            GuildStaticInfoObject settings = guildSettings(c.state);
            JsonData data = new JsonData();
            data["bandSkillList"] = State.array();
            for (int id = 0; id < skillCount; id++)
            {
                if (settings.skillInfo[id].Exists(row => row != null && row.groupId == groupId)) data["bandSkillList"].Add(skill(b, id));
            }
            return data;
        }

        // Rallies members to one skill; the rallied skill again calls it off.
        public static JsonData changeBandSkillRecommend(Call c)
        {
            Member m = c.member();
            Band b = leadBand(c, m);
            int id = JsonToValue.Int(c.request, "id");
            if (id <= 0 || id >= skillCount) throw new ApiError(refused, "no such skill");
            b.recommend = b.recommend == id ? -1 : id;
            return obj();
        }

        // Donates coins (within the daily limit) or soul gems to a skill: amount times the sheet's
        // rate, more for the rallied skill and by the InvestEffect skill; full levels roll over.
        public static JsonData addBandSkillExp(Call c)
        {
            Member m = c.member();
            Band b = myBand(c, m);
            int id = JsonToValue.Int(c.request, "id");
            int amount = JsonToValue.Int(c.request, "amount");
            ResourceType resourceType = (ResourceType)JsonToValue.Int(c.request, "resourceType");
            GuildStaticInfoObject settings = guildSettings(c.state);
            if (id <= 0 || id >= skillCount || amount <= 0) throw new ApiError(refused, "no such donation");
            List<GuildStaticSkillInfoObject> levels = settings.skillInfo[id];
            int maxLevel = levels.Count - 1;
            if (b.skillLevel[id] >= maxLevel || levels[b.skillLevel[id]].guildLv > b.level) throw new ApiError(refused, "the skill takes no more exp");

            int rate;
            if (resourceType == ResourceType.Coin)
            {
                Side sd = side(m);
                long day = resetDay(c.state);
                if (sd.devoteDay != day) { m.tribe["devoteBandSkillByCoin"] = 0; sd.devoteDay = day; }
                if ((int)m.tribe["coin"] < amount) throw new ApiError(refused, "not enough coin");
                if ((int)m.tribe["devoteBandSkillByCoin"] + amount > misc(c.state, "devoteBandSkillByCoinLimitPerDay")) throw new ApiError(refused, "daily coin donations used up");
                m.tribe["coin"] = (int)m.tribe["coin"] - amount;
                m.tribe["devoteBandSkillByCoin"] = (int)m.tribe["devoteBandSkillByCoin"] + amount;
                rate = settings.skillExpByCoinRate;
            }
            else if (resourceType == ResourceType.SoulGem)
            {
                if ((int)m.tribe["soulGem"] < amount) throw new ApiError(refused, "not enough soulGem");
                m.tribe["soulGem"] = (int)m.tribe["soulGem"] - amount;
                rate = settings.skillExpBySoulGemRate;
            }
            else throw new ApiError(refused, "no such payment");

            float ralliedRate = b.recommend == id ? settings.skillExpRalliedRate : 0f;
            GuildStaticSkillInfoObject invest = settings.skillInfo[(int)GuildSkillList.InvestEffect][b.skillLevel[(int)GuildSkillList.InvestEffect]];
            int exp = (int)Math.Floor(amount * rate * (1f + (float)((decimal)ralliedRate + (decimal)invest.effect)));

            b.skillExp[id] += exp;
            while (b.skillLevel[id] < maxLevel && b.skillExp[id] >= levels[b.skillLevel[id]].exp)
            {
                b.skillExp[id] -= levels[b.skillLevel[id]].exp;
                b.skillLevel[id]++;
            }
            if (b.skillLevel[id] >= maxLevel) b.skillExp[id] = 0;
            BandMember bm = b.find(m.id);
            bm.skillExpDevote += exp;
            bm.skillExpDevoteTotal += exp;

            JsonData data = new JsonData();
            data["bandSkillList"] = State.array();
            data["bandSkillList"].Add(skill(b, id));
            return data;
        }

        // The exp a member's battle gives goes to its guild too, as the member's battle devote; the
        // guild levels up as staticUpBandRequireLv asks (requireExp -1: the top level).
        public static void addBattleExp(State s, Member m, int exp)
        {
            Band b = bandOf(s, m);
            if (b == null) return;
            BandMember bm = b.find(m.id);
            bm.battleExpDevote += exp;
            bm.battleExpDevoteTotal += exp;
            b.exp += exp;
            foreach (JsonData row in sheet(s, "staticUpBandRequireLv"))
            {
                int need = (int)row["requireExp"];
                if ((int)row["lv"] != b.level || need < 0 || b.exp < need) continue;
                b.exp -= need;
                b.level++;
            }
        }

        // ---- Altar ----

        // The altar sheet with the round that holds now: the sheet's round (startTime to endTime)
        // moved on by whole round lengths.
        public static JsonData altarRound(State s)
        {
            JsonData altar = sheet(s, "staticAltarDevote");
            long start = JsonToValue.Long(altar, "startTime"), length = JsonToValue.Long(altar, "endTime") - start;
            start += (Api.now - start) / length * length;
            altar["startTime"] = start;
            altar["endTime"] = start + length;
            return altar;
        }

        // Once the round is over, each member who devoted to a gift's items (staticAltarDevoteGifts'
        // devoteIds) is given its gifts to claim (readNeverReceiveDevoteGifts), and the guild's
        // altar starts the next round empty.
        static void settleAltar(State s, Band b)
        {
            if (b == null || b.altarBand.Count == 0 || Api.now < b.altarEnd) return;
            foreach (JsonData gift in sheet(s, "staticAltarDevote")["staticAltarDevoteGifts"])
            {
                string id = gift["id"].ToString();
                foreach (KeyValuePair<long, Dictionary<int, int>> devoted in b.altarMembers)
                {
                    bool earned = false;
                    foreach (JsonData sn in gift["devoteIds"]) earned |= devoted.Value.ContainsKey((int)sn);
                    if (!earned) continue;
                    JsonData gifts = side(s.find(devoted.Key)).devoteGifts;
                    if (!gifts.ContainsKey(id)) gifts[id] = State.array();
                    foreach (JsonData item in gift["gifts"]) gifts[id].Add(copy(item));
                }
            }
            b.altarMembers.Clear();
            b.altarBand.Clear();
        }

        static JsonData altarRecords(Band b)
        {
            JsonData data = obj();
            data["altarDevoteMemberRecordList"] = State.array();
            data["altarDevoteBandRecordList"] = State.array();
            if (b == null) return data;
            foreach (KeyValuePair<long, Dictionary<int, int>> member in b.altarMembers)
            {
                JsonData entry = new JsonData();
                entry["memberId"] = member.Key;
                entry["recordList"] = records(member.Value);
                data["altarDevoteMemberRecordList"].Add(entry);
            }
            data["altarDevoteBandRecordList"] = records(b.altarBand);
            return data;
        }

        static JsonData records(Dictionary<int, int> amounts)
        {
            JsonData list = State.array();
            foreach (KeyValuePair<int, int> record in amounts)
            {
                JsonData entry = new JsonData();
                entry["sn"] = record.Key;
                entry["amount"] = record.Value;
                list.Add(entry);
            }
            return list;
        }

        public static JsonData readAltarDevoteRecord(Call c)
        {
            Member m = c.member();
            Band b = bandOf(c.state, m);
            settleAltar(c.state, b);
            return altarRecords(b);
        }

        // Gives a dino of the devote item's species to the guild's altar, up to the item's limit.
        public static JsonData addAltarDevote(Call c)
        {
            Member m = c.member();
            Band b = myBand(c, m);
            int sn = JsonToValue.Int(c.request, "sn");
            int dinoId = JsonToValue.Int(c.request, "dinoId");
            JsonData altar = altarRound(c.state);
            settleAltar(c.state, b);
            if (b.altarBand.Count == 0) b.altarEnd = JsonToValue.Long(altar, "endTime");
            JsonData item = null;
            foreach (JsonData row in altar["staticAltarDevoteItems"])
            {
                if ((int)row["sn"] == sn) item = row;
            }
            if (item == null) throw new ApiError(refused, "no such devote item");
            JsonData dino = findDino(m, dinoId);
            if (dino == null || (int)dino["staticDataID"] != (int)item["dinoId"] || JsonToValue.Bool(dino, "isInHOC")) throw new ApiError(refused, "no such dino to devote");
            int devoted;
            b.altarBand.TryGetValue(sn, out devoted);
            if (devoted >= (int)item["limits"]) throw new ApiError(refused, "the devote item is full");

            removeDino(m, dinoId);
            b.altarBand[sn] = devoted + 1;
            Dictionary<int, int> mine;
            if (!b.altarMembers.TryGetValue(m.id, out mine)) b.altarMembers[m.id] = mine = new Dictionary<int, int>();
            int own;
            mine.TryGetValue(sn, out own);
            mine[sn] = own + 1;
            return altarRecords(b);
        }

        // The altar's box starts as the static sheet fills it; draws take from it.
        static JsonData closeBox(State s, Member m)
        {
            Side sd = side(m);
            if (!sd.closeBoxFilled)
            {
                m.closeBox = copy(sheet(s, "staticAltarDevote")["staticAltarDevoteCloseBox"]);
                sd.closeBoxFilled = true;
            }
            return m.closeBox;
        }

        public static JsonData readAltarDevoteCloseBox(Call c)
        {
            Member m = c.member();
            JsonData data = new JsonData();
            data["altarDevoteCloseBox"] = closeBox(c.state, m);
            return data;
        }

        // Draws num (1 or 10) dinos from the box for soul gems; each draw takes one of the box's
        // dinos at random.
        public static JsonData createDinoByCloseBox(Call c)
        {
            Member m = c.member();
            myBand(c, m);
            int num = JsonToValue.Int(c.request, "num");
            JsonData altar = sheet(c.state, "staticAltarDevote");
            int cost;
            if (num == 1) cost = (int)altar["oneLottery"];
            else if (num == 10) cost = (int)altar["tenLottery"];
            else throw new ApiError(refused, "no such draw");
            JsonData box = closeBox(c.state, m);
            int stock = 0;
            foreach (JsonData entry in box) stock += (int)entry["amount"];
            if (stock < num) throw new ApiError(refused, "the box is empty");
            if ((int)m.tribe["soulGem"] < cost) throw new ApiError(refused, "not enough soulGem");
            m.tribe["soulGem"] = (int)m.tribe["soulGem"] - cost;

            JsonData drawn = State.array();
            for (int i = 0; i < num; i++)
            {
                int pick = random.Next(stock--);
                foreach (JsonData entry in box)
                {
                    int amount = (int)entry["amount"];
                    if (pick < amount)
                    {
                        entry["amount"] = amount - 1;
                        drawn.Add(addDino(c.state, m, (int)entry["dinoId"]));
                        break;
                    }
                    pick -= amount;
                }
            }
            JsonData data = new JsonData();
            data["dino"] = drawn;
            return data;
        }

        static readonly Random random = new Random();

        public static JsonData readNeverReceiveDevoteGifts(Call c)
        {
            Member m = c.member();
            settleAltar(c.state, bandOf(c.state, m));
            JsonData data = new JsonData();
            data["gifts"] = side(m).devoteGifts;
            return data;
        }

        public static JsonData receiveNeverReceiveDevoteGifts(Call c)
        {
            Member m = c.member();
            Side sd = side(m);
            foreach (string sn in sd.devoteGifts.Keys)
            {
                foreach (JsonData gift in sd.devoteGifts[sn]) giveItem(m, (int)gift["type"], (int)gift["amount"]);
            }
            sd.devoteGifts = obj();
            return obj();
        }

        // ---- Dinos as the tribe holds them ----

        static JsonData findDino(Member m, int id)
        {
            foreach (JsonData dino in m.tribe["dinos"])
            {
                if ((int)dino["id"] == id) return dino;
            }
            return null;
        }

        static void removeDino(Member m, int id)
        {
            JsonData kept = State.array();
            foreach (JsonData dino in m.tribe["dinos"])
            {
                if ((int)dino["id"] != id) kept.Add(dino);
            }
            m.tribe["dinos"] = kept;
        }

        // A new level 1 dino of the species, in the tribe and its dino book.
        static JsonData addDino(State s, Member m, int staticId)
        {
            int skin = -1;
            foreach (JsonData row in sheet(s, "staticDinoInfo"))
            {
                if ((int)row["id"] == staticId) skin = JsonToValue.Int(row, "defaultSkinId");
            }
            int id = 0;
            foreach (JsonData d in m.tribe["dinos"]) id = Math.Max(id, (int)d["id"]);
            JsonData dino = JsonMapper.ToObject(
                "{\"nickname\":\"\",\"dinoZooID\":-1,\"isLocked\":false,\"exp\":0,\"discoverId\":-1,\"startDiscoverTime\":-1,\"level\":1," +
                "\"curLevelCap\":10,\"soulLevel\":1,\"soulExp\":0,\"staminaBase\":100,\"startHealingTime\":-1,\"runeID\":[-1,-1,-1,-1,-1]," +
                "\"battleItems\":[-1,-2,-2],\"isEquipped\":false,\"startEquipCDTime\":-1,\"equipDinoIds\":[-1,-2,-2],\"isInHOC\":false," +
                "\"gender\":1,\"ivHp\":1,\"ivDps\":1,\"element\":1,\"equipPeopleIds\":[-1,-1]}");
            dino["id"] = id + 1;
            dino["staticDataID"] = staticId;
            dino["curSkin"] = skin;
            dino["gender"] = random.Next(1, 3);
            m.tribe["dinos"].Add(dino);
            bool known = false;
            foreach (JsonData book in m.dinoBook) known |= (int)book == staticId;
            if (!known) m.dinoBook.Add(staticId);
            return dino;
        }

        // ---- House of Chiefs ----

        // The member's House of Chiefs membership, as readTribal sends it ("plusInfo"); the day's
        // assist counts and collected daily income start again at each daily reset.
        public static JsonData plusInfo(State s, Member m)
        {
            if (!m.tribe.ContainsKey("plusInfo")) m.tribe["plusInfo"] = obj();
            JsonData info = m.tribe["plusInfo"];
            if (!info.ContainsKey("endTime")) info["endTime"] = 0L;
            if (!info.ContainsKey("assistanceNum")) info["assistanceNum"] = 0;
            if (!info.ContainsKey("assistedNum")) info["assistedNum"] = 0;
            if (!info.ContainsKey("isReceived")) info["isReceived"] = false;
            Side sd = side(m);
            long day = resetDay(s);
            if (sd.hocDay != day)
            {
                info["assistanceNum"] = 0;
                info["assistedNum"] = 0;
                info["isReceived"] = false;
                sd.hocDay = day;
            }
            return info;
        }

        static bool hocMember(State s, Member m) { return JsonToValue.Long(plusInfo(s, m), "endTime", 0) > Api.now; }

        static JsonData dinoInHoc(Member m)
        {
            foreach (JsonData dino in m.tribe["dinos"])
            {
                if (JsonToValue.Bool(dino, "isInHOC")) return dino;
            }
            return null;
        }

        // Another member's dino in the House, as HouseOfChiefsAssistInfoObject reads it.
        static JsonData assistTarget(State s, Member viewer, Member other, Band viewerBand)
        {
            JsonData dino = dinoInHoc(other);
            JsonData json = new JsonData();
            json["memberId"] = other.id;
            json["name"] = other.name;
            json["fbName"] = string.Empty;
            json["fbFriend"] = false;
            json["bandName"] = other.bandName;
            json["img"] = "-1";
            json["totem"] = (int)other.tribe["totem"];
            json["clansMan"] = viewerBand != null && viewerBand.find(other.id) != null;
            json["friend"] = viewer.friends.Contains(other.id);
            json["dino"] = dino;
            json["equipDinos"] = State.array();
            foreach (JsonData id in dino["equipDinoIds"])
            {
                JsonData equipped = (int)id > 0 ? findDino(other, (int)id) : null;
                if (equipped != null) json["equipDinos"].Add(equipped);
            }
            return json;
        }

        // Members whose dino in the House may still be assisted today.
        static JsonData canAssistedList(State s, Member m)
        {
            Band mine = bandOf(s, m);
            int limit = misc(s, "assistedNumLimit");
            JsonData list = State.array();
            foreach (Member other in s.members.Values)
            {
                if (other == m || !other.registered || dinoInHoc(other) == null) continue;
                if ((int)plusInfo(s, other)["assistedNum"] >= limit) continue;
                list.Add(assistTarget(s, m, other, mine));
            }
            return list;
        }

        public static JsonData readCanAssistedList(Call c)
        {
            Member m = c.member();
            JsonData data = new JsonData();
            data["canAssistedList"] = canAssistedList(c.state, m);
            return data;
        }

        public static JsonData readHOCInfo(Call c)
        {
            Member m = c.member();
            JsonData data = new JsonData();
            data["canAssistedList"] = canAssistedList(c.state, m);
            JsonData mine = dinoInHoc(m);
            if (mine != null) data["myAssistedDino"] = mine;
            data["assistedNum"] = plusInfo(c.state, m)["assistedNum"];
            data["allAssistedLog"] = registry(c.state).assistLog;
            data["myAssistedLog"] = side(m).assistedLog;
            return data;
        }

        // Puts a dino in the House (-1: takes it out); answers the dino that left.
        public static JsonData changeHOCAssistedDino(Call c)
        {
            Member m = c.member();
            if (!hocMember(c.state, m)) throw new ApiError((int)ResponseType.ErrorType.notHocMember, "not a House of Chiefs member");
            int dinoId = JsonToValue.Int(c.request, "dinoId");
            JsonData next = dinoId == -1 ? null : findDino(m, dinoId);
            if (dinoId != -1 && next == null) throw new ApiError((int)ResponseType.ErrorType.hocNoDino, "no such dino");
            JsonData old = dinoInHoc(m);
            JsonData data = obj();
            if (old != null && old != next)
            {
                old["isInHOC"] = false;
                data["oldInHocDino"] = old;
            }
            if (next != null)
            {
                next["isInHOC"] = true;
                next["dinoZooID"] = -1;
                next["equipPeopleIds"] = JsonMapper.ToObject("[-1,-1]");
            }
            return data;
        }

        // Gives soul exp to another member's dino in the House; the assistant earns House points.
        public static JsonData assistSoulExp(Call c)
        {
            Member m = c.member();
            if (!hocMember(c.state, m)) throw new ApiError((int)ResponseType.ErrorType.notHocMember, "not a House of Chiefs member");
            JsonData mine = plusInfo(c.state, m);
            if ((int)mine["assistanceNum"] >= misc(c.state, "assistanceNumLimit")) throw new ApiError((int)ResponseType.ErrorType.hocAssistedRanOut, "no assists left today");
            Member target = registered(c.state, JsonToValue.Long(c.request, "assistMemberId"));
            JsonData dino = target == null ? null : findDino(target, JsonToValue.Int(c.request, "assistDinoId"));
            if (target == null || target == m || dino == null) throw new ApiError((int)ResponseType.ErrorType.hocNoDino, "no such dino");
            if (!JsonToValue.Bool(dino, "isInHOC")) throw new ApiError((int)ResponseType.ErrorType.notInHoc, "the dino is not in the House");
            JsonData theirs = plusInfo(c.state, target);
            if ((int)theirs["assistedNum"] >= misc(c.state, "assistedNumLimit")) throw new ApiError((int)ResponseType.ErrorType.hocAssistedRanOut, "the dino was assisted enough today");
            DinoDynamicInfoObject soul = new DinoDynamicInfoObject(dino);
            if (soul.isSoulLevelLocked()) throw new ApiError((int)ResponseType.ErrorType.hocSoulLvMax, "the soul is full");

            int before = soul.soulLevel;
            soul.soulExp += misc(c.state, "assistedAddSoulExp");
            while (soul.soulExp >= soul.getSoulExpLimit() && soul.soulLevel < soul.getSoulLevelLimit())
            {
                soul.soulExp -= soul.getSoulExpLimit();
                soul.soulLevel++;
            }
            if (soul.soulLevel >= soul.getSoulLevelLimit()) soul.soulExp = Math.Min(soul.soulExp, soul.getSoulExpLimit());
            dino["soulLevel"] = soul.soulLevel;
            dino["soulExp"] = soul.soulExp;

            mine["assistanceNum"] = (int)mine["assistanceNum"] + 1;
            m.tribe["hocPoint"] = (int)m.tribe["hocPoint"] + misc(c.state, "assistanceAddHocpoint");
            theirs["assistedNum"] = (int)theirs["assistedNum"] + 1;

            JsonData log = new JsonData();
            log["name"] = m.name;
            log["fbName"] = string.Empty;
            log["fbFriend"] = false;
            log["bandName"] = m.bandName;
            log["img"] = "-1";
            log["totem"] = (int)m.tribe["totem"];
            log["assistedName"] = target.name;
            log["assistedImg"] = "-1";
            log["assistedTotem"] = (int)target.tribe["totem"];
            log["assistedTime"] = Api.now;
            side(target).assistedLog.Add(log);
            JsonData all = registry(c.state).assistLog;
            all.Add(log);
            if (all.Count > 20)
            {
                JsonData recent = State.array();
                for (int i = all.Count - 20; i < all.Count; i++) recent.Add(all[i]);
                registry(c.state).assistLog.Clear();
                foreach (JsonData entry in recent) registry(c.state).assistLog.Add(entry);
            }

            JsonData data = new JsonData();
            data["isUpSoulLevel"] = soul.soulLevel > before;
            return data;
        }

        // ---- Friends and clovers ----

        // A friend as FriendInfoObject reads it, with the clovers this member last sent and asked.
        static JsonData friendInfo(Member m, Member friend)
        {
            JsonData info = friend.info(false);
            long time;
            info["lastSendCloverTime"] = side(m).cloverSent.TryGetValue(friend.id, out time) ? time : 0;
            info["lastAskCloverTime"] = side(m).cloverAsked.TryGetValue(friend.id, out time) ? time : 0;
            return info;
        }

        public static JsonData readFriendList(Call c)
        {
            Member m = c.member();
            JsonData list = State.array();
            foreach (long id in m.friends) list.Add(friendInfo(m, c.state.find(id)));
            JsonData data = new JsonData();
            data["friendList"] = list;
            return data;
        }

        // Members not yet friends, the most recently seen first.
        public static JsonData readRecommend(Call c)
        {
            Member m = c.member();
            JsonData list = State.array();
            foreach (Member other in c.state.members.Values.Where(x => x != m && x.registered && !m.friends.Contains(x.id))
                         .OrderByDescending(x => x.lastConnectionTime).Take(10))
            {
                list.Add(other.info(false));
            }
            JsonData data = new JsonData();
            data["friendList"] = list;
            return data;
        }

        // No "friend" when nobody has that id.
        public static JsonData searchFriend(Call c)
        {
            Member m = c.member();
            Member found = registered(c.state, JsonToValue.Long(c.request, "friendId"));
            JsonData data = obj();
            if (found != null && found != m) data["friend"] = m.friends.Contains(found.id) ? friendInfo(m, found) : found.info(false);
            return data;
        }

        // The mail the game reads (Mail, MailDisplay); message carries what the type needs.
        public static JsonData sendMail(State s, Member to, Member from, Mailbox.MailType type, string title, string message)
        {
            Registry r = registry(s);
            foreach (JsonData held in to.mails) r.lastMailId = Math.Max(r.lastMailId, (int)held["id"]);
            JsonData mail = new JsonData();
            mail["id"] = ++r.lastMailId;
            mail["type"] = (int)type;
            mail["senderId"] = from == null ? -1 : from.id;
            mail["senderShowId"] = from == null ? -1 : from.id;
            mail["senderName"] = from == null ? string.Empty : from.name;
            mail["senderImg"] = "-1";
            mail["senderTotem"] = from == null ? -1 : (int)from.tribe["totem"];
            mail["title"] = title;
            mail["message"] = message;
            mail["createTime"] = Api.now;
            to.mails.Add(mail);
            return mail;
        }

        // A gift from the game's staff: a mail with the items, received with receiveGift.
        public static JsonData sendGift(State s, Member to, string title, params int[] typeAmountPairs)
        {
            JsonData mail = sendMail(s, to, null, Mailbox.MailType.gmGift, title, string.Empty);
            JsonData gift = new JsonData();
            gift["id"] = mail["id"];
            gift["messageId"] = mail["id"];
            gift["gifts"] = State.array();
            for (int i = 0; i + 1 < typeAmountPairs.Length; i += 2)
            {
                JsonData item = new JsonData();
                item["type"] = typeAmountPairs[i];
                item["amount"] = typeAmountPairs[i + 1];
                gift["gifts"].Add(item);
            }
            gift["createTime"] = mail["createTime"];
            gift["receiveTime"] = -1;
            to.gifts.Add(gift);
            return mail;
        }

        // An invitation mail whose message is the inviter's id.
        public static JsonData addFriend(Call c)
        {
            Member m = c.member();
            Member target = registered(c.state, JsonToValue.Long(c.request, "friendId"));
            if (target == null || target == m) throw new ApiError(refused, "no such member");
            if (m.friends.Contains(target.id)) throw new ApiError(refused, "already friends");
            bool invited = false;
            foreach (JsonData mail in target.mails)
            {
                invited |= (int)mail["type"] == (int)Mailbox.MailType.addFriend && JsonToValue.Long(mail, "senderId") == m.id;
            }
            if (!invited) sendMail(c.state, target, m, Mailbox.MailType.addFriend, string.Empty, m.id.ToString());
            return obj();
        }

        static int gameFriends(Member m) { return m.friends.Count; }

        // Answers an invitation (its mail goes); fails, keeping it, when either side has no room for
        // another friend.
        public static JsonData agreeFriend(Call c)
        {
            Member m = c.member();
            Member inviter = registered(c.state, JsonToValue.Long(c.request, "friendId"));
            if (inviter == null || inviter == m) throw new ApiError(refused, "no such member");
            bool agree = JsonToValue.Bool(c.request, "agree") && !m.friends.Contains(inviter.id);
            if (agree && gameFriends(inviter) >= friendLimit) throw new ApiError(refused, "the inviter has too many friends");
            if (agree && gameFriends(m) >= friendLimit) throw new ApiError(refused, "too many friends");
            if (agree)
            {
                m.friends.Add(inviter.id);
                inviter.friends.Add(m.id);
            }
            removeMails(m, mail => (int)mail["type"] == (int)Mailbox.MailType.addFriend && JsonToValue.Long(mail, "senderId") == inviter.id);
            return obj();
        }

        public static JsonData delFriend(Call c)
        {
            Member m = c.member();
            long id = JsonToValue.Long(c.request, "friendId");
            if (!m.friends.Remove(id)) throw new ApiError(refused, "not a friend");
            Member friend = c.state.find(id);
            if (friend != null) friend.friends.Remove(m.id);
            return obj();
        }

        static IEnumerable<Member> friendsIn(Call c, Member m)
        {
            foreach (JsonData id in c.request["friendIds"])
            {
                long friendId = Convert.ToInt64(id.ToString());
                Member friend = m.friends.Contains(friendId) ? c.state.find(friendId) : null;
                if (friend != null) yield return friend;
            }
        }

        // A clover to each friend, by mail.
        public static JsonData giveClover(Call c)
        {
            Member m = c.member();
            foreach (Member friend in friendsIn(c, m).ToList())
            {
                sendMail(c.state, friend, m, Mailbox.MailType.giveClover, string.Empty, string.Empty);
                side(m).cloverSent[friend.id] = Api.now;
            }
            return obj();
        }

        public static JsonData askClover(Call c)
        {
            Member m = c.member();
            foreach (Member friend in friendsIn(c, m).ToList())
            {
                sendMail(c.state, friend, m, Mailbox.MailType.requestClover, string.Empty, string.Empty);
                side(m).cloverAsked[friend.id] = Api.now;
            }
            return obj();
        }

        // Takes the clover of each given or returned clover mail; returnClover sends one back.
        public static JsonData convertClover(Call c)
        {
            Member m = c.member();
            bool giveBack = JsonToValue.Bool(c.request, "returnClover");
            foreach (JsonData id in c.request["messageIds"])
            {
                JsonData mail = null;
                foreach (JsonData held in m.mails)
                {
                    if ((int)held["id"] == (int)id) mail = held;
                }
                if (mail == null) continue;
                int type = (int)mail["type"];
                if (type != (int)Mailbox.MailType.giveClover && type != (int)Mailbox.MailType.returnClover) continue;
                m.tribe["clover"] = (int)m.tribe["clover"] + 1;
                removeMails(m, x => x == mail);
                Member sender = registered(c.state, JsonToValue.Long(mail, "senderId"));
                if (giveBack && type == (int)Mailbox.MailType.giveClover && sender != null)
                {
                    sendMail(c.state, sender, m, Mailbox.MailType.returnClover, string.Empty, string.Empty);
                }
            }
            return obj();
        }

        // ---- Mail and gifts ----

        static void removeMails(Member m, Func<JsonData, bool> match)
        {
            JsonData kept = State.array();
            foreach (JsonData mail in m.mails)
            {
                if (!match(mail)) kept.Add(mail);
            }
            m.mails = kept;
        }

        public static JsonData delMessage(Call c)
        {
            Member m = c.member();
            HashSet<int> ids = new HashSet<int>();
            foreach (JsonData id in c.request["delId"]) ids.Add((int)id);
            // Each helpEvent mail deleted gives the event's friendly points, up to the day's limit
            // (TribalInfoObject.addFriendlyPoint).
            int helps = m.mails.Cast<JsonData>().Count(mail => ids.Contains((int)mail["id"]) && (int)mail["type"] == (int)Mailbox.MailType.helpEvent);
            int points = Math.Min(helps * misc(c.state, "friendFinishYourEventFriendPoint"), misc(c.state, "receiveFriendlyPointLimitPerDay") - m.tribe.Int("receiveFriendlyPoint"));
            if (helps > 0) { m.tribe["receiveFriendlyPoint"] = m.tribe.Int("receiveFriendlyPoint") + points; m.tribe["friendlyPoint"] = m.tribe.Int("friendlyPoint") + points; }
            removeMails(m, mail => ids.Contains((int)mail["id"]));
            JsonData kept = State.array();
            foreach (JsonData gift in m.gifts)
            {
                if (!ids.Contains((int)gift["messageId"])) kept.Add(gift);
            }
            m.gifts = kept;
            return obj();
        }

        // An item as Mailbox.receiveGift hands it out: recipes and skins once, the rest to the tribe.
        static void giveItem(Member m, int type, int amount)
        {
            JsonData list = type >= 3510 && type < 3580 ? m.formulas : type >= 10000 ? m.dinoSkins : null;
            if (list == null)
            {
                m.give(type, amount);
                return;
            }
            foreach (JsonData held in list)
            {
                if ((int)held == type) return;
            }
            list.Add(type);
        }

        public static JsonData receiveGift(Call c)
        {
            Member m = c.member();
            int messageId = JsonToValue.Int(c.request, "messageId");
            JsonData gift = null;
            foreach (JsonData held in m.gifts)
            {
                if ((int)held["messageId"] == messageId) gift = held;
            }
            if (gift == null) throw new ApiError(refused, "no such gift");
            foreach (JsonData item in gift["gifts"]) giveItem(m, (int)item["type"], (int)item["amount"]);
            JsonData kept = State.array();
            foreach (JsonData held in m.gifts)
            {
                if (held != gift) kept.Add(held);
            }
            m.gifts = kept;
            removeMails(m, mail => (int)mail["id"] == messageId);
            return obj();
        }

        // ---- Leaderboards ----

        // Type 1 every tribe, 2 the member's country, 3 the member and friends; by rank, then level.
        public static JsonData readLeaderboard(Call c)
        {
            Member m = c.member();
            int type = JsonToValue.Int(c.request, "type");
            IEnumerable<Member> pool = c.state.members.Values.Where(x => x.registered);
            if (type == 2) pool = pool.Where(x => x.country == m.country);
            else if (type == 3) pool = pool.Where(x => x == m || m.friends.Contains(x.id));
            else if (type != 1) throw new ApiError(refused, "no such leaderboard");
            List<Member> ordered = pool.OrderByDescending(x => (int)x.tribe["rank"]).ThenByDescending(x => x.tribalLevel).ThenBy(x => x.id).ToList();
            JsonData list = State.array();
            for (int i = 0; i < ordered.Count && i < listLength; i++) list.Add(standing(m, ordered[i], i + 1));
            JsonData data = new JsonData();
            data["myLeaderboard"] = standing(m, m, ordered.IndexOf(m) + 1);
            data["Leaderboard"] = list;
            return data;
        }

        // A tribe as RankingInfoObject reads it: standingsPoint is its place.
        static JsonData standing(Member viewer, Member m, int place)
        {
            JsonData json = new JsonData();
            json["memberId"] = m.id;
            json["name"] = m.name;
            json["countryName"] = m.countryName;
            json["bandName"] = m.bandName;
            json["bandShortName"] = m.bandShortName;
            json["tribalLevel"] = m.tribalLevel;
            json["country"] = m.country;
            json["totem"] = (int)m.tribe["totem"];
            json["standingsPoint"] = place;
            json["rank"] = (int)m.tribe["rank"];
            json["fbFriend"] = false;
            json["img"] = "-1";
            json["fbId"] = string.Empty;
            json["fbName"] = string.Empty;
            return json;
        }

        // ---- Account ----

        public static JsonData updateName(Call c)
        {
            Member m = c.member();
            string name = trimmed(c, "name");
            if (name.Length == 0) throw new ApiError(refused, "empty name");
            m.name = name;
            m.countryName = JsonToValue.String(c.request, "countryName") ?? string.Empty;
            return obj();
        }
    }
}
