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
}
