// Stand-in for the game's server: the members it knows, each one's state kept in memory and, with
// the PvP battles, in the members file of the data folder (GAME_DATA_DIR) between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LitJson;

namespace GameServer
{
    public class Member
    {
        public long id;
        public long loginHash = -1;
        public string name = string.Empty;
        public string countryName = string.Empty;
        // The guild the member belongs to (Api.Social.cs keeps the guilds).
        public string bandName = string.Empty;
        public string bandShortName = string.Empty;
        public string token;
        public string language;
        public string pushToken;
        public int platform;
        public long lastConnectionTime;
        // Null until the member has registered a tribe (country chosen).
        public JsonData tribe;
        public List<long> friends = new List<long>();
        public bool fbLinked;
        public int fbShareCount;
        public JsonData raidLogs = State.array();
        public JsonData rankLogs = State.array();
        public JsonData mails = State.array();
        public JsonData gifts = State.array();
        public JsonData storeEvents = State.array();
        public JsonData cashInfo = State.array();
        public JsonData closeBox = State.array();
        // Species ever owned, battle item formulas learnt, skins bought.
        public JsonData dinoBook = State.array();
        public JsonData formulas = State.array();
        public JsonData dinoSkins = State.array();
        // The black market on offer (null until first read), exchange codes used, purchase tokens honoured.
        public JsonData blackMarket;
        public List<string> exchangeCodes = new List<string>();
        public List<string> purchaseTokens = new List<string>();
        // The opponent found or the battle begun (null: none), and the nation war's record.
        public JsonData battle;
        public JsonData nationWar;

        public bool registered { get { return tribe != null; } }

        public int country { get { return registered ? (int)tribe["country"] : 0; } }

        public int tribalLevel { get { return registered ? (int)tribe["tribalLevel"] : 0; } }

        // The member as FriendInfoObject reads it.
        public JsonData info(bool fbFriend)
        {
            JsonData info = new JsonData();
            info["memberId"] = id;
            info["showId"] = id;
            info["country"] = country;
            info["tribalLevel"] = tribalLevel;
            info["totem"] = registered ? (int)tribe["totem"] : 0;
            info["name"] = name;
            info["fbFriend"] = fbFriend;
            info["countryName"] = countryName;
            info["bandName"] = bandName;
            info["bandShortName"] = bandShortName;
            info["lastConnectionTime"] = lastConnectionTime;
            info["rank"] = registered ? (int)tribe["rank"] : 0;
            info["fbId"] = string.Empty;
            info["fbName"] = string.Empty;
            // "-1": no picture, as the client reads it.
            info["img"] = "-1";
            info["lastSendCloverTime"] = 0;
            info["lastAskCloverTime"] = 0;
            return info;
        }

        // The member as the members file keeps it: each field under its name.
        public JsonData save()
        {
            JsonData json = new JsonData();
            foreach (FieldInfo f in typeof(Member).GetFields())
            {
                object v = f.GetValue(this);
                json[f.Name] = v == null || v is JsonData ? (JsonData)v : v is IList ? JsonMapper.ToObject(JsonMapper.ToJson(v)) : new JsonData(v);
            }
            return json;
        }

        public static Member load(JsonData json)
        {
            Member m = new Member();
            foreach (FieldInfo f in typeof(Member).GetFields())
            {
                if (!json.ContainsKey(f.Name)) continue;
                JsonData v = json[f.Name];
                if (v == null || f.FieldType == typeof(JsonData)) f.SetValue(m, v);
                else if (v.IsArray) f.SetValue(m, JsonMapper.ToObject(v.ToJson(), f.FieldType));
                else f.SetValue(m, Convert.ChangeType(v.IsString ? (string)v : v.IsBoolean ? (bool)v : v.IsLong ? (long)v : (int)v, f.FieldType));
            }
            // The guilds are not kept (Api.Social.cs): the member comes back in none.
            m.bandName = m.bandShortName = string.Empty;
            return m;
        }

        // Gives an item as the tribe holds it: the tribe's field of the item type's name (coin,
        // soulGem, wood, ...), else the backpack.
        public void give(int type, int amount)
        {
            string field = type == (int)DatabaseManager.ItemType.exp ? "tribalExp" : ((DatabaseManager.ItemType)type).ToString();
            if (tribe.ContainsKey(field))
            {
                tribe[field] = (int)tribe[field] + amount;
                return;
            }
            foreach (JsonData item in tribe["backpack"])
            {
                if ((int)item["type"] == type)
                {
                    item["amount"] = (int)item["amount"] + amount;
                    return;
                }
            }
            JsonData newItem = new JsonData();
            newItem["type"] = type;
            newItem["amount"] = amount;
            tribe["backpack"].Add(newItem);
        }
    }

    // All members, the sign-in tokens that map to them, and the data files.
    public class State
    {
        public readonly Dictionary<long, Member> members = new Dictionary<long, Member>();
        readonly Dictionary<string, Member> byToken = new Dictionary<string, Member>();
        // Every PvP battle begun, its id its index + 1: both sides, the mode, the result, the replay.
        public readonly List<JsonData> battles = new List<JsonData>();
        readonly string dataDir;
        // The members file: {"members": [...], "battles": [...]}.
        readonly string membersFile;
        readonly Random random = new Random();
        long lastId;

        // The members and battles of the members file, if there is one.
        public State(string dataDir, string membersFile)
        {
            this.dataDir = dataDir;
            this.membersFile = membersFile;
            if (!File.Exists(membersFile)) return;
            JsonData saved = JsonMapper.ToObject(File.ReadAllText(membersFile));
            foreach (JsonData json in saved["members"])
            {
                Member m = Member.load(json);
                members.Add(m.id, m);
                if (m.token != null) byToken.Add(m.token, m);
                lastId = Math.Max(lastId, m.id);
            }
            foreach (JsonData battle in saved["battles"]) battles.Add(battle);
        }

        public void save()
        {
            JsonData saved = new JsonData();
            saved["members"] = array();
            foreach (Member m in members.Values) saved["members"].Add(m.save());
            saved["battles"] = array();
            foreach (JsonData battle in battles) saved["battles"].Add(battle);
            File.WriteAllText(membersFile, saved.ToJson());
        }

        public static JsonData array()
        {
            JsonData a = new JsonData();
            a.SetJsonType(JsonType.Array);
            return a;
        }

        public JsonData readData(string name)
        {
            return JsonMapper.ToObject(File.ReadAllText(Path.Combine(dataDir, name)));
        }

        // The text of a static sheet, or null when the server has none by that name.
        public string staticSheet(string name)
        {
            string path = Path.Combine(dataDir, "static", name + ".json");
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public Member find(long id)
        {
            Member m;
            return members.TryGetValue(id, out m) ? m : null;
        }

        public Member create()
        {
            Member m = new Member();
            m.id = ++lastId;
            members.Add(m.id, m);
            return m;
        }

        // The member that a sign-in token belongs to; a new token gets a new member.
        public Member signIn(string token)
        {
            Member m;
            if (!byToken.TryGetValue(token, out m))
            {
                m = create();
                m.token = token;
                byToken.Add(token, m);
            }
            return m;
        }

        public long newLoginHash()
        {
            return random.NextInt64(1, long.MaxValue);
        }

        // The country with the fewest tribes, so new members even them out.
        public int recommendCountry()
        {
            int[] counts = new int[4];
            foreach (Member m in members.Values)
            {
                if (m.registered) counts[m.country]++;
            }
            int best = 1;
            for (int c = 2; c <= 3; c++)
            {
                if (counts[c] < counts[best]) best = c;
            }
            return best;
        }

        // Makes the member's tribe from the new member's data file.
        public void register(Member m, int country, bool haveGift)
        {
            JsonData newMember = readData("newMember.json");
            m.name = (string)newMember["name"] + m.id;
            m.tribe = newMember["tribe"];
            m.tribe["memberId"] = m.id;
            m.tribe["country"] = country;
            foreach (JsonData dino in m.tribe["dinos"])
            {
                m.dinoBook.Add((int)dino["staticDataID"]);
            }
            if (haveGift)
            {
                foreach (JsonData gift in newMember["gifts"])
                {
                    m.give((int)gift["type"], (int)gift["amount"]);
                }
            }
            m.loginHash = newLoginHash();
        }
    }
}
