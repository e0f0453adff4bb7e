// Stand-in for the game's server: the members it knows, each one's state kept in memory and, with
// the PvP battles and the guilds, in the members file of the data folder (GAME_DATA_DIR) between runs.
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
        // Villager items (staticPeopleCreateSetting) given, each a villager waiting to come.
        public List<int> peopleKeepings = new List<int>();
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

        // Gives an item as the tribe holds it: the tribe's field of the item type's name (coin,
        // soulGem, wood, ...), a villager item as villagers kept to come, else the backpack.
        public void give(int type, int amount)
        {
            if (type >= (int)DatabaseManager.ItemType.peopleCreateStart && type <= (int)DatabaseManager.ItemType.peopleCreateEnd)
            {
                for (int i = 0; i < amount; i++) peopleKeepings.Add(type);
                return;
            }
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
        // The members file: {"members": [...], "battles": [...], "social": the guilds (Api.Social.cs)}.
        readonly string membersFile;
        readonly Random random = new Random();
        long lastId;

        // The members, battles and guilds of the members file, if there is one.
        public State(string dataDir, string membersFile)
        {
            this.dataDir = dataDir;
            this.membersFile = membersFile;
            if (!File.Exists(membersFile)) return;
            JsonData saved = JsonMapper.ToObject(File.ReadAllText(membersFile));
            foreach (JsonData json in saved["members"])
            {
                Member m = (Member)read(json, typeof(Member));
                members.Add(m.id, m);
                if (m.token != null) byToken.Add(m.token, m);
                lastId = Math.Max(lastId, m.id);
            }
            foreach (JsonData battle in saved["battles"]) battles.Add(battle);
            Social.load(this, saved["social"]);
        }

        public void save()
        {
            JsonData saved = new JsonData();
            saved["members"] = array();
            foreach (Member m in members.Values) saved["members"].Add(write(m));
            saved["battles"] = array();
            foreach (JsonData battle in battles) saved["battles"].Add(battle);
            saved["social"] = Social.save(this);
            File.WriteAllText(membersFile, saved.ToJson());
        }

        // A value as the members file keeps it: an object's public fields under their names, lists
        // and dictionaries as arrays and objects.
        public static JsonData write(object v)
        {
            if (v == null || v is JsonData) return (JsonData)v;
            if (v is string || v.GetType().IsPrimitive) return new JsonData(v);
            JsonData json = new JsonData();
            if (v is IDictionary)
            {
                json.SetJsonType(JsonType.Object);
                foreach (DictionaryEntry e in (IDictionary)v) json[e.Key.ToString()] = write(e.Value);
            }
            else if (v is IEnumerable)
            {
                json.SetJsonType(JsonType.Array);
                foreach (object x in (IEnumerable)v) json.Add(write(x));
            }
            else
            {
                foreach (FieldInfo f in v.GetType().GetFields()) json[f.Name] = write(f.GetValue(v));
            }
            return json;
        }

        // The value of type t that write gave.
        public static object read(JsonData v, Type t)
        {
            if (v == null || t == typeof(JsonData)) return v;
            if (v.IsArray)
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
                foreach (JsonData x in v) list.Add(read(x, e));
                if (!t.IsArray) return list;
                Array a = Array.CreateInstance(e, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            if (!v.IsObject) return Convert.ChangeType(v.IsString ? (string)v : v.IsBoolean ? (bool)v : v.IsLong ? (long)v : (int)v, t);
            object o = Activator.CreateInstance(t);
            if (o is IDictionary)
            {
                Type[] kv = t.GetGenericArguments();
                foreach (string k in v.Keys) ((IDictionary)o).Add(Convert.ChangeType(k, kv[0]), read(v[k], kv[1]));
                return o;
            }
            foreach (FieldInfo f in t.GetFields())
            {
                if (v.ContainsKey(f.Name)) f.SetValue(o, read(v[f.Name], f.FieldType));
            }
            return o;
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
