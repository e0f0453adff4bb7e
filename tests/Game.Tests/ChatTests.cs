using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;

// Chat against the chat host (ngircd) at GAME_CHAT_HOST:GAME_CHAT_PORT, default 127.0.0.1:6667;
// .ci/run starts it with stubs/ChatServer/start.
public class ChatTests
{
    const int countrySlot = 1; // the country channel's slot in ChatRoom.chatLog
    static readonly System.Random random = new System.Random();

    static string host { get { return Environment.GetEnvironmentVariable("GAME_CHAT_HOST") ?? "127.0.0.1"; } }
    static int port { get { return int.Parse(Environment.GetEnvironmentVariable("GAME_CHAT_PORT") ?? "6667"); } }

    // A member's DatabaseManager as the game sets it up: initialize creates the ChatRoom, login
    // sets the id and the member's info, the version check's answer names the chat host.
    static DatabaseManager member(string objectName, string name)
    {
        var dbm = new GameObject(objectName).AddComponent<DatabaseManager>();
        dbm.initialize();
        dbm.id = random.Next(100000, 999999);
        dbm.userInfo = new FriendInfoObject { name = name, country = 2 };
        dbm.chatRoom.server = host;
        dbm.chatRoom.port = port;
        return dbm;
    }

    static bool runUntil(Func<bool> done, double seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            Engine.runFrame();
            if (done()) return true;
            Thread.Sleep(2);
        }
        return false;
    }

    static string log(DatabaseManager dbm) { return dbm.chatRoom.chatLog[countrySlot].ToString(); }

    // Both members in the country channel, the first one hearing the second one join. Both live
    // in this one process, where ChatTemplate signs every line with the game's DatabaseManager
    // (the "Database" object): here "Alpha".
    static (DatabaseManager, DatabaseManager) connectBoth()
    {
        Engine.reset();
        var a = member("Database", "Alpha");
        var b = member("OtherMember", "Beta");

        a.chatRoom.resetTimer(); // as the village scene does; ChatRoom connects when it runs out
        Assert.True(runUntil(() => a.chatRoom.countryMessageNotification.isOn()), "Alpha got no channel names from the chat host");
        Assert.Contains(string.Format(a.localeString("dialogs", "chat", "joinChannel"), a.chatRoom.countryChannelName), log(a));

        b.chatRoom.resetTimer(0.1f);
        string joined = string.Format(a.localeString("chatTemplate", "joinChannel"), "Alpha");
        Assert.True(runUntil(() => log(a).Contains(joined)), "Alpha did not hear Beta join");
        return (a, b);
    }

    [Fact]
    public void a_country_message_reaches_the_other_members_chat_log()
    {
        var (a, b) = connectBoth();
        try
        {
            Assert.Equal("#thornTail", a.chatRoom.countryChannelName);
            a.chatRoom.sendMessage(new[] { countrySlot }, "hello from the village");
            Assert.EndsWith("<color=#FFEBA6FF>> </color>hello from the village", log(a));

            Assert.True(runUntil(() => log(b).Contains("hello from the village")));
            Assert.EndsWith("[<color=#2CD600FF>Alpha</color>]: hello from the village", b.chatRoom.lastMessage);
            Assert.True(b.chatRoom.newMessageArrived.isOn());

            b.chatRoom.leaveChannel(b.chatRoom.countryChannelName);
            string left = string.Format(a.localeString("chatTemplate", "leaveChannel"), "Alpha");
            Assert.True(runUntil(() => log(a).Contains(left)), "Alpha did not hear Beta leave");
        }
        finally
        {
            Engine.quit();
        }
    }

    // A dino of 5 stars that the soul gem draw gives is announced as the totem's gacha does
    // (HouseDialogs): a canned IgotAdino message to the general, country and guild channels; the
    // other member reads it in its own words, the dino's name from the "dinos" sheet.
    [Fact]
    public void a_drawn_five_star_dino_is_announced_in_the_other_members_chat_log()
    {
        GameSession.start();
        var a = GameSession.dbm;
        GameSession.member.tribe["soulGem"] = 10000;
        DrawData draw = a.drawSettings[2];
        int species = -1;
        for (int batch = 0; batch < 30 && species < 0; batch++)
        {
            ItemInfoObject[] gifts = null;
            GameSession.run(a.drawGifts(draw.id, draw.batchAmount, draw.resourceType, x => gifts = x, false));
            foreach (ItemInfoObject gift in gifts)
                if (gift.type >= 2000 && gift.type < 3000 && a.dinoSettings[gift.type - 2000].starLevel >= 5) species = gift.type - 2000;
        }
        Assert.True(species > 0, "the soul gem draw gave no dino of 5 stars");

        a.id = random.Next(100000, 999999); // as member() does: Dino1, every fresh server's first member, may still be held on the chat host
        a.chatRoom.server = host;
        a.chatRoom.port = port;
        var b = member("OtherMember", "Beta");
        b.userInfo.country = a.userInfo.country;
        try
        {
            a.chatRoom.resetTimer();
            Assert.True(runUntil(() => a.chatRoom.countryMessageNotification.isOn()), "the drawing member got no channel names");
            b.chatRoom.resetTimer(0.1f);
            Assert.True(runUntil(() => log(a).Contains(string.Format(a.localeString("chatTemplate", "joinChannel"), a.userInfo.name))));

            a.chatRoom.sendMessage(new int[] { 0, 1, 2 }, ChatTemplate.Type.IgotAdino, new string[] { species.ToString() });
            string announced = string.Format(b.localeString("chatTemplate", "IgotAdino"), a.userInfo.name, b.localeString("dinos", species, "name"));
            Assert.True(runUntil(() => log(b).Contains(announced)), "Beta did not hear of the dino");
            Assert.Contains(announced, b.chatRoom.chatLog[0].ToString());
            Assert.Equal(announced, b.chatRoom.lastMessage);
        }
        finally
        {
            Engine.quit();
        }
    }

    [Fact]
    public void an_empty_message_arrives_as_the_name_alone_and_a_line_not_from_the_game_is_dropped()
    {
        var (a, b) = connectBoth();
        var other = new yIRC.IrcClient();
        try
        {
            a.chatRoom.sendMessage(new[] { countrySlot }, "");
            Assert.EndsWith("<color=#FFEBA6FF>> </color>", log(a));
            Assert.True(runUntil(() => log(b).EndsWith("[<color=#2CD600FF>Alpha</color>]: ")));

            // Plain text does not decrypt: ChatRoom drops it; the game's line after it arrives.
            other.Connect(host, port);
            other.Login("Plain" + random.Next(100000, 999999), "plain", 0, "plain");
            other.Join(a.chatRoom.countryChannelName);
            other.SendMessage(yIRC.SendType.Message, a.chatRoom.countryChannelName, "plain words");
            other.SendMessage(yIRC.SendType.Message, a.chatRoom.countryChannelName, ChatTemplate.warp("after", true));
            Assert.True(runUntil(() => log(b).Contains("]: after")));
            Assert.DoesNotContain("plain words", log(b));
        }
        finally
        {
            other.Disconnect();
            Engine.quit();
        }
    }
}
