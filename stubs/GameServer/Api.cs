// Stand-in for the game's server: one handler per API, each answering with the JSON that the
// game's DBC command of that name reads, from the member's state and the request.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LitJson;

namespace GameServer
{
    // An answer with isSuccess false and this responseType.
    public class ApiError : Exception
    {
        public readonly int type;

        public ApiError(int type, string message) : base(message)
        {
            this.type = type;
        }
    }

    public class Call
    {
        public JsonData request;
        public State state;
        // This machine as the game reached it, e.g. "http://127.0.0.1:18080/".
        public string baseUrl;

        // The signed-in member that sent the request.
        public Member member()
        {
            JsonData who = request["member"];
            Member m = state.find(JsonToValue.Long(who, "id"));
            if (m == null || !m.registered) throw new ApiError((int)ResponseType.ErrorType.memberIDfailed, "member not found");
            if (JsonToValue.Long(who, "loginHash") != m.loginHash) throw new ApiError((int)ResponseType.ErrorType.differentLoginHash, "login hash does not match");
            m.lastConnectionTime = Api.now;
            return m;
        }
    }

    public static partial class Api
    {
        public const int systemError = (int)ResponseType.ErrorType.systemError;

        static readonly Dictionary<string, Func<Call, JsonData>> handlers = new Dictionary<string, Func<Call, JsonData>> {
            { "", versionCheck },
            { "MemberAction/readGameServerInfo", readGameServerInfo },
            { "MemberAction/readGFMemberId", readGFMemberId },
            { "MemberAction/checkMemberId", checkMemberId },
            { "MemberAction/register", register },
            { "MemberAction/devRegister", devRegister },
            { "MemberAction/login", login },
            { "MemberAction/logout", logout },
            { "MemberAction/readMemberInfo", readMemberInfo },
            { "StaticDataAction/readStaticData", readStaticData },
            { "TribalAction/readTribal", readTribal },
            { "TribalAction/readRank", readRank },
            { "TribalAction/readFormulas", readFormulas },
            { "DinoAction/readDinoList", readDinoList },
            { "DinoAction/readDinoBook", readDinoBook },
            { "DinoAction/readDinoSkin", readDinoSkin },
            { "PvpAction/readPvpLog", readPvpLog },
            { "FriendAction/readFBShareInfo", readFBShareInfo },
            { "MessageAction/readActivity", readActivity },
            { "MessageAction/readDeposits", readDeposits },
            { "MessageAction/readMessage", readMessage },
            { "MessageAction/readGift", readGift },
            { "CashflowAction/readItemList", readItemList },
        };

        // Each job's APIs are added by its own file (Api.Village.cs, Api.Dinos.cs, Api.Battle.cs, Api.Social.cs).
        static partial void addVillage(Dictionary<string, Func<Call, JsonData>> h);
        static partial void addDinos(Dictionary<string, Func<Call, JsonData>> h);
        static partial void addBattle(Dictionary<string, Func<Call, JsonData>> h);
        static partial void addSocial(Dictionary<string, Func<Call, JsonData>> h);

        static Api()
        {
            addVillage(handlers);
            addDinos(handlers);
            addBattle(handlers);
            addSocial(handlers);
        }

        public static long now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }

        // The whole answer, as ResponseType reads it.
        public static JsonData answer(string api, string requestJson, State state, string baseUrl)
        {
            JsonData res = new JsonData();
            res["now"] = now;
            res["responseType"] = new JsonData();
            try
            {
                Func<Call, JsonData> handler;
                if (!handlers.TryGetValue(api, out handler)) throw new ApiError(systemError, "unknown API: " + api);
                Call call = new Call { request = JsonMapper.ToObject(requestJson), state = state, baseUrl = baseUrl };
                res["data"] = handler(call);
                res["isSuccess"] = true;
                res["responseType"]["type"] = 0;
                res["responseType"]["message"] = string.Empty;
            }
            catch (Exception e)
            {
                res["isSuccess"] = false;
                res["responseType"]["type"] = e is ApiError ? ((ApiError)e).type : systemError;
                res["responseType"]["message"] = e.Message;
            }
            return res;
        }

        static JsonData obj()
        {
            JsonData o = new JsonData();
            o.SetJsonType(JsonType.Object);
            return o;
        }

        // ---- Title: version, servers, sign-in, registration ----

        // Points the game, resource and chat servers at this machine.
        static JsonData versionCheck(Call c)
        {
            JsonData data = new JsonData();
            data["server"] = c.baseUrl;
            data["resource"] = new JsonData();
            data["resource"]["server"] = c.baseUrl + Server.resourcePath;
            data["isReview"] = false;
            data["chat"] = new JsonData();
            data["chat"]["server"] = Environment.GetEnvironmentVariable("GAME_CHAT_HOST") ?? "127.0.0.1";
            data["chat"]["port"] = int.Parse(Environment.GetEnvironmentVariable("GAME_CHAT_PORT") ?? "6667");
            return data;
        }

        static JsonData readGameServerInfo(Call c)
        {
            JsonData servers = c.state.readData("servers.json");
            foreach (JsonData server in servers)
            {
                server["hostUrl"] = c.baseUrl;
            }
            JsonData data = new JsonData();
            data["gameServerInfoList"] = servers;
            return data;
        }

        // The member that the sign-in service's token belongs to.
        static JsonData readGFMemberId(Call c)
        {
            string token = JsonToValue.String(c.request, "token");
            if (string.IsNullOrEmpty(token)) throw new ApiError((int)ResponseType.ErrorType.memberIDfailed, "no sign-in token");
            JsonData data = new JsonData();
            data["id"] = c.state.signIn(token).id;
            return data;
        }

        // country -1: registered, go on; otherwise the country to recommend and its gifts.
        static JsonData checkMemberId(Call c)
        {
            long id;
            long.TryParse(JsonToValue.String(c.request, "memberId"), out id);
            Member m = c.state.find(id);
            JsonData data = new JsonData();
            if (m != null && m.registered)
            {
                data["country"] = -1;
                data["member"] = new JsonData();
                data["member"]["id"] = m.id;
                data["member"]["name"] = m.name;
            }
            else
            {
                data["country"] = c.state.recommendCountry();
                data["gifts"] = c.state.readData("newMember.json")["gifts"];
            }
            return data;
        }

        static JsonData registered(Member m)
        {
            JsonData data = new JsonData();
            data["member"] = new JsonData();
            data["member"]["id"] = m.id;
            data["member"]["loginHash"] = m.loginHash;
            data["member"]["name"] = m.name;
            return data;
        }

        static JsonData register(Call c)
        {
            Member m = c.state.find(JsonToValue.Long(c.request, "memberId")) ?? c.state.create();
            if (!m.registered)
            {
                c.state.register(m, JsonToValue.Int(c.request, "country"), JsonToValue.Bool(c.request, "haveGift"));
            }
            return registered(m);
        }

        // A member without a sign-in token.
        static JsonData devRegister(Call c)
        {
            Member m = c.state.create();
            c.state.register(m, JsonToValue.Int(c.request, "country", c.state.recommendCountry()), JsonToValue.Bool(c.request, "haveGift"));
            return registered(m);
        }

        static JsonData login(Call c)
        {
            Member m = c.state.find(JsonToValue.Long(c.request["member"], "id"));
            if (m == null || !m.registered) throw new ApiError((int)ResponseType.ErrorType.memberIDfailed, "member not found");
            JsonData info = c.request["loginInfo"];
            m.pushToken = JsonToValue.String(info, "pushToken");
            m.language = JsonToValue.String(info, "language");
            m.platform = JsonToValue.Int(info, "platform");
            m.loginHash = c.state.newLoginHash();
            m.lastConnectionTime = now;
            JsonData data = new JsonData();
            data["member"] = new JsonData();
            data["member"]["id"] = m.id;
            data["member"]["loginHash"] = m.loginHash;
            return data;
        }

        static JsonData logout(Call c)
        {
            c.member().loginHash = -1;
            return obj();
        }

        // ---- Connecting: static and member data ----

        // Sends each sheet whose hash differs from the game's copy (DBCreadStaticData unescapes it);
        // the altar's sheet with its current round.
        static JsonData readStaticData(Call c)
        {
            JsonData failDat = State.array();
            foreach (JsonData check in c.request["check"])
            {
                string name = (string)check["name"];
                string sheet = name == "staticAltarDevote" ? Social.altarRound(c.state).ToJson() : c.state.staticSheet(name);
                if (sheet == null || DatabaseManager.md5(sheet) == JsonToValue.String(check, "value")) continue;
                JsonData entry = new JsonData();
                entry["name"] = name;
                entry["value"] = Regex.Escape(sheet);
                failDat.Add(entry);
            }
            JsonData data = new JsonData();
            data["failDat"] = failDat;
            return data;
        }

        static JsonData readMemberInfo(Call c)
        {
            JsonData data = new JsonData();
            data["myFbInfo"] = c.member().info(false);
            return data;
        }

        static JsonData readTribal(Call c)
        {
            JsonData data = new JsonData();
            data["tribe"] = c.member().tribe;
            return data;
        }

        static JsonData readRank(Call c)
        {
            JsonData tribe = c.member().tribe;
            JsonData data = new JsonData();
            foreach (string key in new[] { "rank", "pvpRaidNum", "pvpRankNum", "pvpRaidNumLastAddTime", "pvpRankNumLastAddTime", "lastRankDefTime" })
            {
                data[key] = tribe[key];
            }
            data["houseList"] = State.array();
            foreach (JsonData house in tribe["houses"])
            {
                JsonData state = new JsonData();
                state["id"] = house["id"];
                state["damaged"] = house["damaged"];
                state["startDamagedTime"] = house["startDamagedTime"];
                data["houseList"].Add(state);
            }
            return data;
        }

        static JsonData readDinoList(Call c)
        {
            JsonData data = new JsonData();
            data["dinos"] = c.member().tribe["dinos"];
            return data;
        }

        static JsonData readDinoBook(Call c)
        {
            JsonData data = new JsonData();
            data["dinoBook"] = c.member().dinoBook;
            return data;
        }

        static JsonData readFormulas(Call c)
        {
            JsonData data = new JsonData();
            data["formulas"] = c.member().formulas;
            return data;
        }

        static JsonData readDinoSkin(Call c)
        {
            JsonData data = new JsonData();
            data["dinoSkins"] = c.member().dinoSkins;
            return data;
        }

        static JsonData readPvpLog(Call c)
        {
            Member m = c.member();
            JsonData data = new JsonData();
            data["pvpRaidLogViewList"] = m.raidLogs;
            data["pvpRankLogViewList"] = m.rankLogs;
            return data;
        }

        // Type 1: shares made, type 2: account linked (SocialHub.checkLinkedFB).
        static JsonData readFBShareInfo(Call c)
        {
            Member m = c.member();
            JsonData list = State.array();
            foreach (int[] pair in new[] { new[] { 1, m.fbShareCount }, new[] { 2, m.fbLinked ? 1 : 0 } })
            {
                JsonData info = new JsonData();
                info["type"] = pair[0];
                info["amount"] = pair[1];
                list.Add(info);
            }
            JsonData data = new JsonData();
            data["fBShareInfo"] = list;
            return data;
        }

        // The announcements of data/activities.json, their pictures on the resource server.
        static JsonData readActivity(Call c)
        {
            c.member();
            JsonData activities = c.state.readData("activities.json");
            foreach (JsonData activity in activities)
            {
                activity["url"] = c.baseUrl + Server.resourcePath + (string)activity["url"];
            }
            JsonData data = new JsonData();
            data["activitys"] = activities;
            return data;
        }

        static JsonData readDeposits(Call c)
        {
            Member m = c.member();
            openStoreEvents(c, m);
            JsonData data = new JsonData();
            data["deposit"] = m.storeEvents;
            data["memberCashInfoList"] = m.cashInfo;
            return data;
        }

        // Mail not yet on the device (haveId lists what it holds).
        static JsonData readMessage(Call c)
        {
            Member m = c.member();
            HashSet<int> have = new HashSet<int>();
            foreach (JsonData id in c.request["haveId"]) have.Add((int)id);
            JsonData list = State.array();
            foreach (JsonData mail in m.mails)
            {
                if (!have.Contains((int)mail["id"])) list.Add(mail);
            }
            JsonData data = new JsonData();
            data["messageList"] = list;
            return data;
        }

        static JsonData readGift(Call c)
        {
            JsonData data = new JsonData();
            data["giftList"] = c.member().gifts;
            return data;
        }

        // The products of the platform's group (Shop.GroupId) in data/cashItems.json.
        static JsonData readItemList(Call c)
        {
            c.member();
            JsonData items = c.state.readData("cashItems.json");
            string group = JsonToValue.Int(c.request, "platform").ToString();
            JsonData data = new JsonData();
            data["itemList"] = items.ContainsKey(group) ? items[group] : State.array();
            return data;
        }
    }
}
