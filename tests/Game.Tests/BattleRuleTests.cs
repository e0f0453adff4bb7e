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

    // What a PvP battle's end sends as the dino's HP check (PVPDino.checkHPHaveCheat): a dino hit,
    // healed within its max HP and hit again took no more than its max HP and its heals. Hit
    // listeners get each hit's amount.
    [Fact]
    public void a_dino_healed_within_its_max_hp_passes_the_hp_check()
    {
        Engine.reset();
        var hp = new GameObject("Dino").AddComponent<HPController>();
        hp.setMaxHP(1000);
        hp.setCurrentHP(1f);
        var heard = new System.Collections.Generic.List<int>();
        hp.hitDelegate += (go, value) => heard.Add(value);

        hp.onHit(800, CreatHitFloatTextController.FloatTextType.SOLDIER_HIT_NORMAL);
        hp.onHit(-500, CreatHitFloatTextController.FloatTextType.SOLDIER_HIT_NORMAL);
        hp.onHit(500, CreatHitFloatTextController.FloatTextType.SOLDIER_HIT_NORMAL);

        Assert.Equal(200f, hp.getHP(), 3);
        Assert.False(hp.checkHPHaveCheat());
        Assert.Equal(new[] { 800, -500, 500 }, heard);
    }
}
