using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start from the Connecting scene, built as the player builds it, against the game server
// stand-in: login, the member's data, then the next scene by the tutorial stage.
public class StartTests
{
    // Runs Connecting for a signed-in member until it hands over to the Loading scene.
    static DatabaseManager connect(JsonData tasks)
    {
        GameSession.start();
        GameServer.Member member = GameSession.member;
        member.tribe["coin"] = 777;
        if (tasks != null) member.tribe["tasks"] = tasks;
        long oldHash = member.loginHash;

        Player.Program.setUp();
        SceneManager.LoadScene("Connecting");
        GameSession.runUntil(() => SceneManager.GetActiveScene().name == "Loading");

        DatabaseManager dbm = GameSession.dbm;
        Assert.NotEqual(oldHash, member.loginHash);
        Assert.Equal(member.loginHash, dbm.loginHash);
        Assert.Equal(777, dbm.tribeInfo.coin);
        return dbm;
    }

    [Fact]
    public void a_member_past_the_tutorial_goes_to_the_village()
    {
        DatabaseManager dbm = connect(null);
        Assert.Equal(MissionCenter.tutorialEnded, dbm.missionCenter.getTutorialStage());
        Assert.Equal("SLG", LoadingScreen.nxtScene);
    }

    [Fact]
    public void a_member_in_the_tutorial_goes_to_the_tutorial_battle()
    {
        DatabaseManager dbm = connect(JsonMapper.ToObject("[{\"taskId\":1001,\"groupId\":1000,\"finished\":false}]"));
        Assert.Equal(1001, dbm.missionCenter.getTutorialStage());
        Assert.Equal("PVPTest", LoadingScreen.nxtScene);
        Assert.Equal("T-Rex", dbm.tribeInfo.dinos[0].nickname);
    }

    // The announcements that the village opens with, each with its picture and the dialog it leads to.
    [Fact]
    public void announcements_come_with_their_pictures()
    {
        DatabaseManager dbm = connect(null);
        Assert.Equal(2, dbm.advertisementDataList.Count);
        Assert.All(dbm.advertisementDataList, a => Assert.NotNull(a.advertisementPicture));
        Assert.Equal((int)WindowManager.Portal.shop, dbm.advertisementDataList[0].advertisementPortal);
    }

    // The program run again on the same data folder: the stand-in reads its members back, and the
    // title signs the phone in as the same member, with no country to choose.
    [Fact]
    public void a_returning_member_goes_from_the_title_to_connecting_without_a_country()
    {
        GameSession.start();
        long id = GameSession.dbm.id;
        GameServer.Server.save();
        GameServer.Server.stop();
        System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", GameServer.Server.start(0));
        Player.Program.setUp();
        SceneManager.LoadScene("Title");
        // Only the start button is tapped: a country panel would wait for its choice for good.
        bool tapped = false;
        GameSession.runUntil(() =>
        {
            TitlePage page = Object.FindObjectOfType<TitlePage>();
            if (!tapped && page != null && !page.startClick.isHiding())
            {
                Input.press(new Vector2(Screen.width / 2f, Screen.height / 2f));
                Input.release();
                tapped = true;
            }
            return SceneManager.GetActiveScene().name == "Connecting";
        });
        System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        Assert.Equal(id, GameSession.dbm.id);
        Assert.Single(GameServer.Server.state.members);
    }
}
