using UnityEngine;
using Xunit;

public class BattleRuleTests
{
    // What PVPGameManager's end of a PvE stage sends: the stage's stars from its challenges
    // (pass 1, within the time 1, no soldier lost 2; a lost stage none).
    [Fact]
    public void pve_stars_come_from_pass_time_and_soldier_challenges()
    {
        Engine.reset();
        int stars(float timer, int pass, float soldiersLost)
        {
            var s = new GameObject("S").AddComponent<PVEScorerController>();
            s.init(0f, 60f, 0);
            if (soldiersLost > 0) s.updateChallenge(PVEScorerController.ChallengeType.SoldierChallenge, soldiersLost);
            s.updateChallenge(PVEScorerController.ChallengeType.TimerChallenge, timer);
            s.updateChallenge(PVEScorerController.ChallengeType.PassLevelChallenge, pass);
            return s.checkStarNumber();
        }

        Assert.Equal(4, stars(45f, 1, 0));
        Assert.Equal(3, stars(75f, 1, 0));
        Assert.Equal(2, stars(45f, 1, 1));
        Assert.Equal(0, stars(45f, 0, 0));
    }
}
