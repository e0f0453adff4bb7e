/*
 * Drives the game's guild, friend, mail, account, House of Chiefs, notification and leaderboard
 * code through its real DatabaseManager coroutines and dialogs, against the server that
 * GameSession.start brings up fresh for each test. Each test checks both sides: the client's dbm
 * fields and the server's Member and Band objects, which tests also edit directly to set up a case
 * and then re-read with a dbm call. Dialog prefabs are registered as factory lambdas that build
 * named child paths. UI is driven through UIEventListener.OnTap and the phone keyboard.
 * GameSession.start must come first, because dbm and Server.state come from it, and a prefab must
 * be registered before its dialog is created or opened.
 */
using System;
using System.Linq;
using GameServer;
using LitJson;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Guilds, friends and mail, account and settings, against the game server stand-in: the dialogs
// built as their prefabs hold them, each button tapped as a finger would.
public class SocialTests
{
    // ---- prefabs: what each dialog's prefab holds ----

    static Transform child(GameObject parent, string path)
    {
        // Walks the '/'-separated path one segment at a time, reusing a child found by name and
        // creating one otherwise, so "Band/Length" and "Band/Title" share a single "Band" node and
        // calling it twice returns the same transform.
        Transform t = parent.transform;
        foreach (string name in path.Split('/'))
        {
            Transform next = t.Find(name);
            t = next != null ? next : Build.obj(name, t).transform;
        }
        return t;
    }

    static TextMeshEx text(GameObject parent, string path)
    {
        // A text node gets a MeshRenderer, a TextMesh and a TextMeshEx whose textMesh field points
        // at that TextMesh.
        Transform t = child(parent, path);
        t.gameObject.AddComponent<MeshRenderer>();
        TextMeshEx ex = t.gameObject.AddComponent<TextMeshEx>();
        ex.textMesh = t.gameObject.AddComponent<TextMesh>();
        return ex;
    }

    static T touchable<T>(GameObject parent, string path) where T : Component
    {
        // The art and the collider are both 1 by 0.5, so the tappable area matches what is drawn.
        // The UIEventListener is what tap() later calls OnTap on.
        GameObject go = child(parent, path).gameObject;
        Build.art(go, 1f, 0.5f);
        go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 0.5f);
        go.AddComponent<UIEventListener>();
        return go.AddComponent<T>();
    }

    static UIButton button(GameObject parent, string path, int id = 0)
    {
        // The id lets a dialog that holds several buttons of one type tell them apart, e.g. 1 for
        // the coin button and 2 for the soul gem button in the guild dialog.
        UIButton b = touchable<UIButton>(parent, path);
        b.id = id;
        text(b.gameObject, "Label");
        return b;
    }

    static UILabel label(GameObject parent, string path)
    {
        GameObject go = child(parent, path).gameObject;
        go.AddComponent<MeshRenderer>();
        go.AddComponent<TextMesh>();
        return go.AddComponent<UILabel>();
    }

    static UIInputBox inputBox(GameObject parent, string path, int id = 0)
    {
        // An input box is a Content text, a thin Cursor art node, a collider left at its default
        // size, a listener and the UIInputBox, in that order.
        GameObject go = child(parent, path).gameObject;
        text(go, "Content");
        Build.art(child(go, "Cursor").gameObject, 0.05f, 0.4f);
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<UIEventListener>();
        UIInputBox box = go.AddComponent<UIInputBox>();
        box.id = id;
        return box;
    }

    static void prefab(string path, Action<GameObject> fill)
    {
        // The prefab root is named after the last path segment, e.g. "UI/MenuDialog/OptionDialog"
        // gives "OptionDialog". With no '/', LastIndexOf gives -1 and Substring(0) keeps the whole
        // path.
        Resources.registerPrefab(path, () =>
        {
            GameObject root = Engine.createPrefab(path.Substring(path.LastIndexOf('/') + 1));
            fill(root);
            return root;
        });
    }

    // The main camera and the system dialogs every scene can show.
    static void systemDialogs()
    {
        // Must run before answer(), which only finds a ConfirmDialog or YesNoDialog once these
        // dialogs exist.
        Scenes.camera().initialize();
        Prefabs.systemDialogs();
    }

    /// <summary>
    /// FindObjectOfType gives null while no such dialog exists, so callers check for null before
    /// reading isHiding.
    /// </summary>
    static ConfirmDialog confirmDialog { get { return UnityEngine.Object.FindObjectOfType<ConfirmDialog>(); } }
    static YesNoDialog yesNoDialog { get { return UnityEngine.Object.FindObjectOfType<YesNoDialog>(); } }

    static void tap(Component c)
    {
        // runUntil(() => true) runs exactly one frame, since done is checked after
        // Engine.runFrame. A script exception raised by the tap therefore still fails the test.
        c.GetComponent<UIEventListener>().OnTap();
        GameSession.runUntil(() => true);
    }

    // Waits for the system dialog to show with this text, then taps its button (yes).
    static void answer(string text)
    {
        // Waits until either dialog is showing and not hiding. If both are up, the confirm dialog
        // is the one checked and tapped. After 3000 frames without a dialog the test fails.
        GameSession.runUntil(() => (confirmDialog != null && !confirmDialog.isHiding()) || (yesNoDialog != null && !yesNoDialog.isHiding()));
        if (confirmDialog != null && !confirmDialog.isHiding())
        {
            Assert.Equal(text, confirmDialog.label.text);
            tap(confirmDialog.okBtn);
        }
        else
        {
            // The yes/no dialog's text and button are found by child name. A Transform is a
            // Component, so tap() can take it.
            Assert.Equal(text, yesNoDialog.transform.Find("Label").GetComponent<TextMeshEx>().text);
            tap(yesNoDialog.transform.Find("YesButton"));
        }
    }

    // Types into an input box through the phone's keyboard.
    static void type(UIInputBox box, string text)
    {
        // The tap opens the phone keyboard. Submitting then ends input, and waiting for inputing
        // to clear ensures the box has taken the text before the caller goes on.
        tap(box);
        GameSession.runUntil(() => TouchScreenKeyboard.visible != null);
        TouchScreenKeyboard.visible.submit(text);
        GameSession.runUntil(() => !box.inputing);
    }

    // ---- the server as other members use it ----

    static Member otherMember(string name)
    {
        // Creates a second member directly in the server state, so tests can have friends, guild
        // leaders or rivals without a second client.
        Member m = Server.state.create();
        Server.state.register(m, 1, false);
        m.name = name;
        return m;
    }

    // An API called by another member, as its game would call it.
    static JsonData call(Member who, string api, string json = "{}")
    {
        // Adds the member's id and loginHash, the latter as a string, to the request and calls
        // Api.answer in process. Any unsuccessful answer fails the test, so refusals are exercised
        // through dbm calls instead.
        JsonData request = JsonMapper.ToObject(json);
        request["member"] = new JsonData();
        request["member"]["id"] = who.id;
        request["member"]["loginHash"] = who.loginHash.ToString();
        JsonData res = Api.answer(api, request.ToJson(), Server.state, GameSession.serverUrl);
        Assert.True((bool)res["isSuccess"], api + ": " + res["responseType"]["message"]);
        return res["data"];
    }

    // ---- guild ----

    static GuildCreateDialog guildCreateDialog()
    {
        // Builds the same Length/Title/Check parts for both the Band and Tag sections. Input ids 1
        // and 2 and button ids 1 (coin) and 2 (soul gem) tell the two apart.
        prefab("UI/MenuDialog/GuildCreateDialog", go =>
        {
            foreach (string part in new[] { "Band", "Tag" })
            {
                label(go, part + "/Length");
                text(go, part + "/Title");
                Build.art(child(go, part + "/Check/Icon").gameObject, 0.3f, 0.3f);
            }
            inputBox(go, "Band/InputBox", 1);
            inputBox(go, "Tag/InputBox", 2);
            text(go, "Hint");
            button(go, "CoinButton", 1);
            button(go, "SoulGemButton", 2);
            touchable<UIButton>(go, "Exit");
            GuildCreateDialog d = go.AddComponent<GuildCreateDialog>();
            d.permitSprite = Build.sprite("Permit", 0.3f, 0.3f);
            d.unpermittedSprite = Build.sprite("Unpermitted", 0.3f, 0.3f);
        });
        // The dialog is created with a fresh MenuDialogs object, which it is given when created,
        // and placed at the origin.
        return (GuildCreateDialog)UIDialog.create("UI/MenuDialog/GuildCreateDialog", Build.obj("MenuDialogs").AddComponent<MenuDialogs>(), Vector3.zero);
    }

    [Fact]
    public void a_guild_is_founded_for_coins_from_the_create_dialog_and_an_empty_tag_is_refused()
    {
        GameSession.start();
        Member member = GameSession.member;
        // Level and coins are set on the server, and readTribal copies them to dbm.tribeInfo
        // before the dialog reads them.
        member.tribe["tribalLevel"] = 15;
        member.tribe["coin"] = 150000;
        GameSession.run(GameSession.dbm.readTribal());
        DatabaseManager dbm = GameSession.dbm;
        systemDialogs();
        GuildCreateDialog dialog = guildCreateDialog();
        Transform t = dialog.transform;
        UIButton byCoin = t.Find("CoinButton").GetComponent<UIButton>();

        int result = -1;
        dialog.StartCoroutine(dialog.open(false, r => result = r));
        GameSession.runUntil(() => !dialog.isHiding());
        // A tag of only spaces counts as empty: the refusal dialog shows, the tag icon turns
        // unpermitted and the coin button stays disabled.
        type(t.Find("Tag/InputBox").GetComponent<UIInputBox>(), "  ");
        answer(dbm.localeString("dialogs", "createGuild", "bandAndTagNameNullOrEmpty"));
        Assert.Equal(dialog.unpermittedSprite, t.Find("Tag/Check/Icon").GetComponent<SpriteRenderer>().sprite);
        Assert.False(byCoin.enabled);

        type(t.Find("Band/InputBox").GetComponent<UIInputBox>(), "Raptors");
        type(t.Find("Tag/InputBox").GetComponent<UIInputBox>(), "RAP");
        // The coin button is enabled only once both names are acceptable, which happens after
        // input, so frames run until then.
        GameSession.runUntil(() => byCoin.enabled);
        Assert.Equal(dialog.permitSprite, t.Find("Tag/Check/Icon").GetComponent<SpriteRenderer>().sprite);

        tap(byCoin);
        // The confirm text carries the coin price of 100000, so 150000 - 100000 leaves the 50000
        // checked on both sides below.
        answer(string.Format(dbm.localeString("dialogs", "createGuild", "confirmCreateGuildWithCoin"), 100000));
        answer(dbm.localeString("dialogs", "createGuild", "createSucceed"));
        GameSession.runUntil(() => result != -1);

        // The open callback reports 1 after a successful founding. It is initialised to -1 so
        // runUntil can wait for it.
        Assert.Equal(1, result);
        Social.Band band = Social.bandOf(Server.state, member);
        Assert.Equal("Raptors", band.name);
        Assert.Equal("RAP", band.shortName);
        Assert.Equal((int)GuildIdentity.Leader, band.find(member.id).type);
        Assert.Equal(50000, (int)member.tribe["coin"]);
        Assert.Equal(50000, dbm.tribeInfo.coin);
        Assert.Equal(band.id, dbm.guildSummary.id);
        Assert.Equal("Raptors", dbm.guildSummary.name);
    }

    [Fact]
    public void an_applicant_joins_when_the_leader_agrees_and_donations_roll_over_into_skill_levels()
    {
        GameSession.start();
        DatabaseManager dbm = GameSession.dbm;
        Member me = GameSession.member, leader = otherMember("Leader");
        leader.tribe["coin"] = 100000;
        // The leader founds the guild through the API, paying with resourceType 1, while this
        // client only reads recommendations.
        int bandId = (int)call(leader, "BandAction/createBand", "{\"name\":\"Owls\",\"shortName\":\"OWL\",\"resourceType\":1}")["bandId"];

        GameSession.run(dbm.readBandRecommend());
        Assert.Equal("Owls", dbm.recommanGuildList.Single().name);
        bool applied = false;
        GameSession.run(dbm.addBand(bandId, a => applied = a));
        Assert.True(applied);
        GameSession.run(dbm.readGuildSummary());
        // While the application is pending, the client's guild summary id is negative.
        Assert.True(dbm.guildSummary.id < 0);

        // Only after the leader agrees does a re-read show the guild, with a population of 2
        // (leader and applicant) and the member identity.
        call(leader, "BandAction/agreeClansMan", "{\"memberId\":" + me.id + ",\"agree\":true}");
        GameSession.run(dbm.readGuildSummary());
        GameSession.run(dbm.readGuildDetail());
        Assert.Equal("Owls", dbm.guildSummary.name);
        Assert.Equal(2, dbm.guildSummary.population);
        Assert.Equal((int)GuildIdentity.Member, dbm.guildDetail.idType);

        // 1000 then 2000 coins at 1 exp a coin: level 0 takes 2000 exp, 1000 carries into level 1.
        me.tribe["coin"] = 5000;
        bool donated = false;
        // Both calls write to donated, so the assert below sees only the second call's result. The
        // two donations total 3000, taken from 5000 coins, leaving 2000.
        GameSession.run(dbm.addBandSkillExp((int)GuildSkillList.Population, ResourceType.Coin, 1000, s => donated = s));
        GameSession.run(dbm.addBandSkillExp((int)GuildSkillList.Population, ResourceType.Coin, 2000, s => donated = s));
        Assert.True(donated);
        Assert.Equal(1, dbm.guildSummary.skillInfo[(int)GuildSkillList.Population]);
        Assert.Equal(1000, dbm.guildDetail.skillInfo[(int)GuildSkillList.Population].exp);
        Assert.Equal(2000, (int)me.tribe["coin"]);
        Assert.Equal(3000, (int)me.tribe["devoteBandSkillByCoin"]);

        GameSession.run(dbm.quitGuild());
        Assert.Null(Social.bandOf(Server.state, me));
        // After quitting, the server no longer maps the member to any band, and the leader is its
        // only member.
        Assert.Single(Social.bandOf(Server.state, leader).members);
    }

    [Fact]
    public void dinos_drawn_from_the_altar_box_are_devoted_up_to_the_items_limit()
    {
        GameSession.start();
        DatabaseManager dbm = GameSession.dbm;
        Member me = GameSession.member;
        me.tribe["coin"] = 100000;
        me.tribe["soulGem"] = 100;
        call(me, "BandAction/createBand", "{\"name\":\"Owls\",\"shortName\":\"OWL\",\"resourceType\":1}");
        GameSession.run(dbm.readTribal());
        GameSession.run(dbm.readGuildSummary());
        systemDialogs();

        DinoDynamicInfoObject[] drawn = null;
        // Ten draws give ten species-1 dinos on top of the one the new member already has (11 in
        // total). They spend 90 of the 100 soul gems and leave 10 in the close box's first entry.
        GameSession.run(dbm.createDinoByCloseBox(10, d => drawn = d));
        Assert.Equal(10, drawn.Length);
        Assert.All(drawn, d => Assert.Equal(1, d.staticDataID));
        Assert.Equal(11, me.tribe["dinos"].Count);
        Assert.Equal(10, (int)me.tribe["soulGem"]);
        Assert.Equal(10, (int)me.closeBox[0]["amount"]);

        // Item 1 takes three dinos of species 1; a fourth is refused.
        bool success = false;
        // Dinos are devoted to item 1 one by one, and only the last call's result stays in
        // success.
        for (int i = 0; i < 3; i++) GameSession.run(dbm.addAltarDevote(1, drawn[i].id, s => success = s));
        Assert.True(success);
        // Started without run() because this request waits on the limit dialog, which answer()
        // must tap while the coroutine is pending.
        dbm.StartCoroutine(dbm.addAltarDevote(1, drawn[3].id, s => success = s));
        answer(dbm.localeString("dialogs", "altarDevoteMax", "description"));
        Assert.False(success);
        Assert.Equal(3, dbm.guildAltarCurRecordList.guildRecordList.Single(r => r.sn == 1).amount);
        Assert.Equal(3, dbm.guildAltarCurRecordList.memberRecordList.Single(r => r.memberId == me.id).recordList.Single().amount);
        // Three of the eleven dinos were devoted and the refused fourth was kept, leaving 8.
        Assert.Equal(8, me.tribe["dinos"].Count);
    }

    // The exp of a member's battles raises the guild's level, and the level opens its skills' higher levels.
    [Fact]
    public void battles_raise_the_guild_level_that_skills_past_level_2_need()
    {
        GameSession.start();
        DatabaseManager dbm = GameSession.dbm;
        Member me = GameSession.member;
        me.tribe["coin"] = 200000;
        call(me, "BandAction/createBand", "{\"name\":\"Owls\",\"shortName\":\"OWL\",\"resourceType\":1}");
        Social.Band band = Social.bandOf(Server.state, me);
        // 9995 exp plus the 10 from one won stage is 10005, so the guild reaches level 2 with 5
        // left over.
        band.exp = 9995;
        band.skillLevel[(int)GuildSkillList.Population] = 2;

        // A stage won gives 10 exp: 5 more than level 1 takes.
        JsonData zoo = me.tribe["dinoZoos"][0];
        // Dino 1 is put in the first zoo, linked from both sides, before the stage is started with
        // dinoId 1.
        zoo["dinoInZoo"] = 1;
        me.tribe["dinos"][0]["dinoZooID"] = (int)zoo["id"];
        call(me, "PveAction/startPve", "{\"pveSet\":{\"pveStageId\":1,\"dinoId\":1,\"peopleStaminaCost\":[0,0]}}");
        call(me, "PveAction/endPve", "{\"pveSet\":{\"id\":1,\"result\":1,\"star\":3}}");
        GameSession.run(dbm.readGuildSummary());
        GameSession.run(dbm.readGuildDetail());
        Assert.Equal(2, dbm.guildSummary.level);
        Assert.Equal(5, dbm.guildSummary.exp);
        // The battle exp is also credited to this member's devotion record in the band.
        Assert.Equal(10, band.find(me.id).battleExpDevote);

        // A skill's level 2 takes exp only in a guild of level 2: 10000 more make it 3.
        bool donated = false;
        // Population is already at level 2 here, and in a level-2 guild 10000 coins of exp lift it
        // to 3.
        GameSession.run(dbm.addBandSkillExp((int)GuildSkillList.Population, ResourceType.Coin, 10000, s => donated = s));
        Assert.True(donated);
        Assert.Equal(3, dbm.guildSummary.skillInfo[(int)GuildSkillList.Population]);
    }

    // A dino devoted in an altar round: once the round is over, its gift is the member's to claim.
    [Fact]
    public void an_altar_rounds_gift_is_claimed_once_the_round_ends()
    {
        GameSession.start();
        DatabaseManager dbm = GameSession.dbm;
        Member me = GameSession.member;
        me.tribe["coin"] = 100000;
        call(me, "BandAction/createBand", "{\"name\":\"Owls\",\"shortName\":\"OWL\",\"resourceType\":1}");
        GameSession.run(dbm.readGuildSummary());
        bool success = false;
        // Devotes dino 1 to item 1, which also opens the band's altar round on the server.
        GameSession.run(dbm.addAltarDevote(1, 1, s => success = s));
        Assert.True(success);
        Social.Band band = Social.bandOf(Server.state, me);
        // The round's end held by the server matches the end the client read with its static altar
        // info, and the client counts the current hour as an altar processing hour.
        Assert.Equal(dbm.guildStaticAltarDevoteInfo.endTime, band.altarEnd);
        Assert.True(AltarFSMSystem.checkProcessingHour());

        // Over (here: it ended a moment ago): item 1's gift, 50 soul gems, and the next round starts empty.
        band.altarEnd = Api.now - 1;
        GameSession.run(dbm.readNeverReceiveDevoteGifts());
        Assert.Equal(50, Assert.Single(Assert.Single(dbm.guildReceiveRewardList).rewards).amount);
        int soulGem = (int)me.tribe["soulGem"];
        GameSession.run(dbm.receiveNeverReceiveDevoteGifts());
        // The claim adds exactly the 50 soul gems read in the reward list, checked against the
        // server's count.
        Assert.Equal(soulGem + 50, (int)me.tribe["soulGem"]);
        GameSession.run(dbm.readAltarDevoteRecord());
        Assert.Empty(dbm.guildAltarCurRecordList.guildRecordList);
    }

    // The stand-in started again on the same data folder: the member is back in its guild, with
    // the clover it sent.
    [Fact]
    public void a_returning_member_is_in_its_guild_with_its_clover_records()
    {
        GameSession.start();
        DatabaseManager dbm = GameSession.dbm;
        Member me = GameSession.member, beta = otherMember("Beta");
        me.tribe["coin"] = 100000;
        call(me, "BandAction/createBand", "{\"name\":\"Owls\",\"shortName\":\"OWL\",\"resourceType\":1}");
        // Friendship is set directly on both members, skipping the request and accept flow, so
        // giveClover has a friend to send to.
        me.friends.Add(beta.id);
        beta.friends.Add(me.id);
        GameSession.run(dbm.giveClover(new long[] { beta.id }));

        // Saving must come before stopping, so the restarted server loads the band and the clover
        // records from the data folder.
        Server.save();
        Server.stop();
        // Restarting on the same port keeps the URL that GameSession.start gave the client valid.
        Server.start(new Uri(GameSession.serverUrl).Port);
        GameSession.run(dbm.readGuildSummary());
        Assert.Equal("Owls", dbm.guildSummary.name);
        GameSession.run(dbm.readFriendList());
        Assert.True(dbm.socialHub.myFriendList.Single().lastSendCloverTime > 0);
    }

    [Fact]
    public void a_member_of_the_house_of_chiefs_assists_another_members_dino()
    {
        GameSession.start();
        DatabaseManager dbm = GameSession.dbm;
        Member me = GameSession.member, other = otherMember("Neighbour");
        JsonData theirDino = other.tribe["dinos"][0];
        // The neighbour's first dino is placed in the House directly on the server.
        theirDino["isInHOC"] = true;

        bool up = true;
        int type = -1;
        GameSession.run(dbm.assistSoulExp((int)other.id, (int)theirDino["id"], (u, t) => { up = u; type = t; }));
        // Without plusInfo the member is not in the House, so the assist is refused with the
        // notHocMember error type.
        Assert.Equal((int)ResponseType.ErrorType.notHocMember, type);

        // A plusInfo ending a day from now makes the member a House member. readTribal and
        // readHOCInfo then load that state and the list of dinos to assist.
        me.tribe["plusInfo"] = JsonMapper.ToObject("{\"endTime\":" + (Api.now + DatabaseManager.millisecondsPerDay) + "}");
        GameSession.run(dbm.readTribal());
        GameSession.run(dbm.readHOCInfo());
        HouseOfChiefsAssistInfoObject target = dbm.hocAssistanceList.Single();
        Assert.Equal("Neighbour", target.name);
        GameSession.run(dbm.assistSoulExp(target.memberId, target.dino.id, (u, t) => { up = u; type = t; }));
        Assert.Equal(0, type);
        // Type 0 is success, and up stays false. The server shows the neighbour's dino at 100 soul
        // exp, 10 House points for the helper and one assist counted.
        Assert.False(up);
        Assert.Equal(100, (int)theirDino["soulExp"]);
        Assert.Equal(10, (int)me.tribe["hocPoint"]);
        Assert.Equal(1, (int)me.tribe["plusInfo"]["assistanceNum"]);

        // My own dino goes into the House, then out again.
        GameSession.run(dbm.changeHOCAssistedDino(1));
        Assert.True((bool)me.tribe["dinos"][0]["isInHOC"]);
        // The client flag is set by hand here before taking the dino out again, so the -1 request
        // below has it to clear.
        dbm.tribeInfo.dinos[0].isInHOC = true; // as MenuDialogs marks it after the request
        GameSession.run(dbm.changeHOCAssistedDino(-1));
        Assert.False(dbm.tribeInfo.dinos[0].isInHOC);
        Assert.False((bool)me.tribe["dinos"][0]["isInHOC"]);
    }

    // A member whose House of Chiefs membership ended, with a dino it had placed there (the game
    // keeps which): the village reads that dino again and shows it in HocDinoInfoDialog, its soul
    // experience going up to what it gained in the House; confirmed, the renewal is offered.
    [Fact]
    public void a_member_whose_house_of_chiefs_membership_ended_sees_its_dino_read_again()
    {
        DinoDynamicInfoObject placed = null;
        JsonData served = null;
        // The lambda edits the new member and client state before the village loads, so the
        // village starts with an ended membership and a placed dino.
        Village.start(m =>
        {
            // Built: the new member's first construction mission and the two after it, finished.
            foreach (JsonData t in m.tribe["tasks"]) if ((int)t["taskId"] == 513) t["finished"] = true;
            foreach (int id in new[] { 514, 515 })
                m.tribe["tasks"].Add(JsonMapper.ToObject("{\"taskId\":" + id + ",\"groupId\":513,\"number\":0,\"finished\":true}"));
            // A plusInfo end 1000 ms in the past means the membership has already ended.
            m.tribe["plusInfo"] = JsonMapper.ToObject("{\"endTime\":" + (Api.now - 1000) + "}");
            placed = GameSession.dbm.tribeInfo.dinos[0];
            GameSession.dbm.hocPlaceDino = placed;
            served = m.tribe["dinos"][0];
            served["isInHOC"] = true;
            // The server's copy is set half a soul-exp limit above the client's, e.g. 10 with a
            // limit of 200 gives 110.
            served["soulExp"] = placed.soulExp + placed.getSoulExpLimit() / 2;
        });
        HocDinoInfoDialog dialog = null;
        // Built after Village.start returns, from values its lambda set, and matched against the
        // dialog's text, e.g. "soul exp: 110/200".
        string gained = "soul exp: " + (int)served["soulExp"] + "/" + placed.getSoulExpLimit();
        GameSession.runUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<HocDinoInfoDialog>()) != null && !dialog.isHiding() && dialog.soulExpText.text == gained);
        Assert.Equal((int)served["soulExp"], GameSession.dbm.tribeInfo.dinos[0].soulExp);

        // Taps the centre button every frame until the dialog starts hiding, since a single tap
        // may land before the button is ready.
        GameSession.runUntil(() => { dialog.btnCenter.GetComponent<UIEventListener>().OnTap(); return dialog.isHiding(); });
        YesNoDialog renewal = null;
        // A result of -1 means the renewal question has not been answered yet. Answering no closes
        // it without renewing.
        GameSession.runUntil(() => (renewal = UnityEngine.Object.FindObjectOfType<YesNoDialog>()) != null && renewal.result == -1 && !renewal.isHiding());
        renewal.no(null);
    }

    // A member of the House of Chiefs opens the house after its placed dino gained soul
    // experience there, without a new soul level: the newbie soul experience mission counts the
    // gain.
    [Fact]
    public void a_house_of_chiefs_members_dino_gain_counts_for_the_soul_exp_mission()
    {
        // Registers the House of Chiefs dialog with a scroll field whose adder lists House dinos.
        Prefabs.part<HouseOfChiefsDialog>("UI/MenuDialog/HouseOfChiefsDialog", d =>
            d.hocScrollAdder = Prefabs.scrollField("ScrollField", d.transform, 8f, 4f).gameObject.AddComponent<HouseOfChiefsScrollAdder>());
        const int task = 20281;
        JsonData served = null;
        Village.start(m =>
        {
            // The mission's static settings are added to the client, and the matching unfinished
            // task is added on the server, so both sides know task 20281 in the newbie soul exp
            // group.
            GameSession.dbm.missionCenter.settings[task] = new MissionStaticInfoObject(task, (int)MissionCenter.MissionGroup.newbieDinoSoulExp, 1, 101, 0, 1, 0, 1000, new ItemInfoObject[0]);
            m.tribe["tasks"].Add(JsonMapper.ToObject("{\"taskId\":" + task + ",\"groupId\":" + (int)MissionCenter.MissionGroup.newbieDinoSoulExp + ",\"number\":0,\"finished\":false}"));
            m.tribe["plusInfo"] = JsonMapper.ToObject("{\"endTime\":" + (Api.now + DatabaseManager.millisecondsPerDay) + "}");
            served = m.tribe["dinos"][0];
            served["isInHOC"] = true;
            served["soulExp"] = 20;
        });
        // It gains 30 in the House before the member opens it.
        DatabaseManager dbm = GameSession.dbm;
        // Both steps come after the village loaded the dino at 20. The server then moves it to 50,
        // so opening the House reads a gain of 50 - 20 = 30, below a new soul level.
        dbm.hocPlaceDino = dbm.tribeInfo.dinos[0];
        served["soulExp"] = 50;
        MenuDialogs menu = Village.menuDialogs();
        WindowManager.getRuntime().open("menuDialogs", MenuDialogs.MenuDialogEntry.houseOfChiefs);
        GameSession.runUntil(() => !menu.houseOfChiefsDialog.isHiding());
        Assert.Equal(30, dbm.missionCenter.missions.Find(x => x.taskID == task).count);
    }

    // ---- account and settings ----

    // The village's menu layer as the scene holds it, with the option and rename dialogs' prefabs.
    static MenuDialogs menuDialogs()
    {
        // Recreates the village's manager and UI layers, with MenuDialogs under the
        // WindowManager's UILayer, so menu.open and WindowManager.open find them.
        GameObject managers = Build.obj("Managers");
        managers.AddComponent<HouseManager>();
        managers.AddComponent<TribalManager>();
        Build.obj("AnimationLayer").AddComponent<AnimationManager>();
        WindowManager windows = Build.obj("UILayer").AddComponent<WindowManager>();
        GameObject menu = Build.obj("MenuDialogs", windows.transform);
        menu.AddComponent<BoxCollider2D>();
        menu.AddComponent<UIEventListener>();
        windows.menuDialogs = menu.AddComponent<MenuDialogs>();
        windows.menuDialogs.initialize();

        prefab("UI/MenuDialog/OptionDialog", go =>
        {
            foreach (string name in new[] { "SFXswitch", "BGMswitch" })
            {
                // Each switch gets a button icon and a background icon, and a maxTimer of 0.5.
                GameObject sw = child(go, name).gameObject;
                sw.AddComponent<BoxCollider2D>();
                sw.AddComponent<UIEventListener>();
                UISwitch s = sw.AddComponent<UISwitch>();
                s.button = Build.icon<UIIcon>("Button", sw.transform, 0f, 0f, 0.4f, 0.4f);
                s.background = Build.icon<UIIcon>("Background", sw.transform, 0f, 0f, 1f, 0.4f);
                s.maxTimer = 0.5f;
            }
            text(go, "Title");
            // These four are plain labelled buttons, while Account is a bare touchable.
            foreach (string name in new[] { "Personal", "LogOut", "ButtonCancel", "ButtonBack" })
                button(go, name);
            touchable<UIButton>(go, "Account");
            go.AddComponent<OptionDialog>();
        });
        // The rename dialog holds a country selector with a flag, a length label, a name input and
        // yes/no buttons.
        prefab("UI/MenuDialog/AccountResetDialog", go =>
        {
            text(go, "RenameTitleLabel");
            touchable<UIIcon>(go, "SelectCountry");
            text(go, "SelectCountry/Content");
            Build.art(child(go, "SelectCountry/CountryFlag").gameObject, 0.5f, 0.3f);
            label(go, "Length");
            inputBox(go, "InputBox");
            button(go, "YesButton");
            button(go, "NoButton");
            go.AddComponent<AccountResetDialog>();
        });
        return windows.menuDialogs;
    }

    [Fact]
    public void the_option_dialog_renames_saves_the_music_switch_to_member_dat_and_logs_out_to_the_title()
    {
        GameSession.start();
        DatabaseManager dbm = GameSession.dbm;
        Member me = GameSession.member;
        string oldName = me.name;
        systemDialogs();
        MenuDialogs menu = menuDialogs();

        menu.open(MenuDialogs.MenuDialogEntry.option);
        GameSession.runUntil(() => !menu.optionDialog.isHiding());
        Transform options = menu.optionDialog.transform;
        // Music is on by default, and one tap on its switch turns it off in dbm.gameSettings at
        // once.
        Assert.True(dbm.gameSettings.bgm);
        tap(options.Find("BGMswitch"));
        Assert.False(dbm.gameSettings.bgm);

        // An empty name is refused with the shipped locale's words; a real one reaches the server.
        tap(options.Find("Personal"));
        GameSession.runUntil(() => !menu.accountResetDialog.isHiding());
        Transform rename = menu.accountResetDialog.transform;
        // The rename box opens holding the member's current name.
        Assert.Equal(oldName, rename.Find("InputBox").GetComponent<UIInputBox>().content);
        type(rename.Find("InputBox").GetComponent<UIInputBox>(), "   ");
        tap(rename.Find("YesButton"));
        // The refusal text is the shipped locale's literal, and the server name stays the same.
        answer("名字不能空白。");
        Assert.Equal(oldName, me.name);
        type(rename.Find("InputBox").GetComponent<UIInputBox>(), "Chief Ugo");
        tap(rename.Find("YesButton"));
        GameSession.runUntil(() => menu.accountResetDialog.isHiding());
        Assert.Equal("Chief Ugo", me.name);
        Assert.Equal("Chief Ugo", dbm.userInfo.name);

        // Closing saves the options; the next start reads them back.
        tap(options.Find("ButtonCancel"));
        GameSession.runUntil(() => menu.optionDialog.isHiding());
        // Clearing the settings and calling initialize again reads back what closing the dialog
        // saved, so bgm is off again only if it was saved.
        dbm.gameSettings = new SettingsInfoObject();
        dbm.initialize();
        Assert.False(dbm.gameSettings.bgm);

        menu.open(MenuDialogs.MenuDialogEntry.option);
        GameSession.runUntil(() => !menu.optionDialog.isHiding());
        tap(options.Find("LogOut"));
        answer(dbm.localeString("dialogs", "logout", "confirm"));
        GameSession.runUntil(() => SceneManager.GetActiveScene().name == "Loading");
        // Log out goes through the Loading scene with Title as the next scene, and the server's
        // loginHash ends at -1.
        Assert.Equal("Title", LoadingScreen.nxtScene);
        GameSession.runUntil(() => me.loginHash == -1);
    }

    [Fact]
    public void a_blessings_end_is_scheduled_on_the_phone_three_minutes_early_unless_it_lands_at_night()
    {
        GameSession.start();
        DatabaseManager dbm = GameSession.dbm;
        // Pushes landing from 01:00 to 05:59 (UTC+8) are dropped: the clock is set so this one
        // lands in the day, then so that it lands at night.
        const long hour = 3600000L;
        // If the hour read here is before 6, the clock is moved 6 hours ahead so the push falls in
        // the day.
        long shift = DatabaseManager.today.AddHours(9).Hour < 6 ? 6 * hour : 0;
        // The blessing ends 1 h 3.5 min after the shifted clock. Scheduled 3 minutes early, the
        // push waits about 1 h + 30000 ms, and the range allows for time already passed.
        long endTime = DatabaseManager.now + shift + hour + 210000;
        GameSession.member.tribe["blessings"] = JsonMapper.ToObject("[{\"id\":1,\"endTime\":" + endTime + "}]");
        GameSession.run(dbm.readTribal());
        DatabaseManager.timeDiff += shift;

        dbm.notifier.generateNotifications();
        Phone.ScheduledNotification push = Phone.notifications[(int)Notifier.NotificationType.noLongerBeBlessed];
        Assert.InRange(push.delayMs, hour + 28000, hour + 30000);
        Assert.Equal("部落通知", push.title);
        Assert.Equal("祝福已經結束。", push.message);
        dbm.notifier.clearAllNotifications();
        Assert.Empty(Phone.notifications);

        // Adds 27 hours minus the current hour, putting the same clock at about 03:xx the next
        // day. An end 1 h 3.5 min later then lands near 04:xx, inside the dropped window.
        DatabaseManager.timeDiff += (24 + 3) * hour - (DatabaseManager.today.AddHours(9).Hour * hour);
        dbm.tribeInfo.blessings[0].endTime = DatabaseManager.now + hour + 210000;
        dbm.notifier.generateNotifications();
        Assert.Empty(Phone.notifications);
    }

    // ---- friends, clovers, mail ----

    static JsonData mailOf(Member m, Mailbox.MailType type)
    {
        // Gives the first of the member's mails with that type, or null if it has none.
        foreach (JsonData mail in m.mails)
            if ((int)mail["type"] == (int)type) return mail;
        return null;
    }

    [Fact]
    public void a_friend_found_by_id_accepts_gets_a_clover_and_a_gift_mail_is_claimed_but_a_full_inviter_is_refused()
    {
        GameSession.start();
        DatabaseManager dbm = GameSession.dbm;
        Member me = GameSession.member, beta = otherMember("Beta");
        systemDialogs();

        GameSession.run(dbm.searchFriend((int)beta.id));
        Assert.Equal("Beta", dbm.socialHub.searchResult.Single().name);
        GameSession.run(dbm.addFriend((int)beta.id));
        // The friend request arrives as an addFriend mail in Beta's server mailbox, carrying the
        // sender's id as its message.
        GameSession.runUntil(() => mailOf(beta, Mailbox.MailType.addFriend) != null);
        Assert.Equal(me.id.ToString(), (string)mailOf(beta, Mailbox.MailType.addFriend)["message"]);
        call(beta, "FriendAction/agreeFriend", "{\"friendId\":" + me.id + ",\"agree\":true}");

        GameSession.run(dbm.readFriendList());
        Assert.Equal("Beta", dbm.socialHub.myFriendList.Single().name);
        Assert.Equal(1, dbm.socialHub.gameFriendsNum);
        // The clover reaches Beta as a giveClover mail with this member's name as sender, and the
        // client's friend list then shows when the clover was sent.
        GameSession.run(dbm.giveClover(new long[] { beta.id }));
        Assert.Equal(me.name, (string)mailOf(beta, Mailbox.MailType.giveClover)["senderName"]);
        GameSession.run(dbm.readFriendList());
        Assert.True(dbm.socialHub.myFriendList.Single().lastSendCloverTime > 0);

        // Beta gives me a clover; I accept it in the inbox and send one back: it counts once the
        // server holds it.
        call(beta, "FriendAction/giveClover", "{\"friendIds\":[" + me.id + "]}");
        GameSession.run(dbm.mailbox.fetchMail());
        // The mail row prefab is registered from "path:Component" parts before the inbox loads it
        // as its row prefab.
        Prefabs.part<MailDisplay>("UI/MailDisplay", "SenderIcon:SpriteRenderer", "SenderName:TextMeshEx", "SendTimeLabel:UILabel", "Title:TextMeshEx",
            "GiftIcon:UIIcon", "Confirm:UIButton", "Confirm/Label:TextMeshEx", "Cancel:UIButton", "Cancel/Label:TextMeshEx", "ItemDisplay:ItemDisplay");
        InboxPage inbox = Prefabs.sceneObject<MailboxDialog>("MailboxDialog", null, "inboxPage/refreshBtn/Label:TextMeshEx", "inboxPage/mailScrollAdder:UIScrollField").inboxPage;
        inbox.mailScrollAdder.mailDisplayPrefab = Resources.Load<Transform>("UI/MailDisplay");
        inbox.initialize();
        inbox.updateInfo();
        int clover = dbm.tribeInfo.clover;
        // Confirming Beta's clover shows a question to send one back and then a sent notice. The
        // clover count rises by one only once the server holds it.
        tap(inbox.mailScrollAdder.GetComponentInChildren<MailDisplay>().transform.Find("Confirm"));
        answer("Beta" + dbm.localeString("dialogs", "mail", "confirmPaybackClover"));
        answer(dbm.localeString("dialogs", "mail", "paybackCloverSended"));
        GameSession.runUntil(() => dbm.tribeInfo.clover > clover);
        Assert.Equal(clover + 1, (int)me.tribe["clover"]);
        Assert.NotNull(mailOf(beta, Mailbox.MailType.returnClover));
        Assert.Null(mailOf(me, Mailbox.MailType.giveClover));

        // Beta takes the clover and sends one back; a gift waits for me too.
        call(beta, "FriendAction/convertClover", "{\"messageIds\":[" + mailOf(beta, Mailbox.MailType.giveClover)["id"] + "],\"returnClover\":true}");
        Assert.Equal(1, (int)beta.tribe["clover"]);
        // The gift mail's id is kept to claim it below and to check that it has left the client
        // mailbox.
        int giftMail = (int)Social.sendGift(Server.state, me, "Welcome", (int)DatabaseManager.ItemType.soulGem, 30)["id"];
        int soulGem = dbm.tribeInfo.soulGem;
        GameSession.run(dbm.mailbox.fetchMail());
        Assert.True(dbm.mailbox.newMailArrives);
        Assert.Contains(dbm.mailbox.mails.Values, m => m.type == (int)Mailbox.MailType.returnClover && m.senderName == "Beta");
        Assert.Equal(30, dbm.mailbox.gifts.Single().item.Single().amount);
        GameSession.run(dbm.mailbox.receiveGift(giftMail));
        Assert.Equal(soulGem + 30, dbm.tribeInfo.soulGem);
        Assert.Equal(soulGem + 30, (int)me.tribe["soulGem"]);
        Assert.DoesNotContain(giftMail, dbm.mailbox.mails.Keys);
        // The server removes the gmGift mail after the claim, so frames run until it is gone.
        GameSession.runUntil(() => mailOf(me, Mailbox.MailType.gmGift) == null);
        Assert.Empty(me.gifts);

        // An inviter with no room for another friend: accepting fails and nothing changes.
        Member full = otherMember("Full");
        // The inviter is filled to Social.friendLimit with other new members, so accepting its
        // request must fail.
        for (int i = 0; i < Social.friendLimit; i++) full.friends.Add(otherMember("F" + i).id);
        call(full, "FriendAction/addFriend", "{\"friendId\":" + me.id + "}");
        bool added = true;
        GameSession.run(dbm.agreeFriend((int)full.id, true, r => added = r));
        Assert.False(added);
        // A refused accept changes neither friend list and leaves the addFriend mail in place.
        Assert.Equal(new[] { beta.id }, me.friends);
        Assert.Equal(Social.friendLimit, full.friends.Count);
        Assert.NotNull(mailOf(me, Mailbox.MailType.addFriend));
    }

    [Fact]
    public void leaderboards_rank_all_tribes_the_country_and_friends_with_my_place_first()
    {
        GameSession.start();
        DatabaseManager dbm = GameSession.dbm;
        Member me = GameSession.member;
        me.tribe["rank"] = 500;
        Member top = otherMember("Top"), low = otherMember("Low"), abroad = otherMember("Abroad");
        top.tribe["rank"] = 900;
        low.tribe["rank"] = 100;
        abroad.tribe["rank"] = 700;
        top.tribe["country"] = low.tribe["country"] = me.country;
        // me.country % 3 + 1 is never me.country, e.g. 2 gives 3 and 3 gives 1, so Abroad is
        // always in another country.
        abroad.tribe["country"] = me.country % 3 + 1;
        me.friends.Add(low.id);

        GameSession.run(dbm.getRankingList(1));
        // Entry 0 is my own place and the rest are ranked by rank points: Top 900, Abroad 700, me
        // 500, Low 100, so my standing is 3.
        Assert.Equal(new[] { "Top", "Abroad", me.name, "Low" }, dbm.allPlayerRankingList.Skip(1).Select(r => r.name));
        Assert.Equal(3, dbm.allPlayerRankingList[0].standingsPoint);
        GameSession.run(dbm.getRankingList(2));
        Assert.Equal(new[] { "Top", me.name, "Low" }, dbm.countryRankingList.Skip(1).Select(r => r.name));
        GameSession.run(dbm.getRankingList(3));
        Assert.Equal(new[] { me.name, "Low" }, dbm.friendsRankingList.Skip(1).Select(r => r.name));
        Assert.Equal(1, dbm.friendsRankingList[0].standingsPoint);
    }
}
