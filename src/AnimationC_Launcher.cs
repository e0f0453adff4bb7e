/*
 * Soldier controller variant with one fixed attack clip, a run clip followed by a rush clip,
 * random death clips and a victory clip picked from the shared list. The attack and victory
 * overrides call the base first, so the counter is advanced and the tint reset before a clip is
 * chosen.
 */
using UnityEngine;
using Spine;

public class AnimationC_Launcher : AnimationC_Soldier, IAminationController
{
	protected override void attackAnimation()
	{
        // The base advances the counter that victoryAnimation later uses as its list index.
        base.attackAnimation();
		if (transform.localScale.x == -1) {
			transform.localScale = new Vector3 (1, 1, 0);
		}
		if(!sAnim.state.ToString().Contains("attack"))
		{
			sAnim.state.SetAnimation(0, "attack_01", false);
        }
    }

    protected override void deadAnimation()
    {
		if(!sAnim.state.ToString().Contains("dead"))
		{
			sAnim.state.TimeScale = 1;
			// Same split as the other soldiers: 30% dead_01, 35% dead_02, 35% dead_03.
			float i = UnityEngine.Random.Range(0.0f, 1.0f);
			if(i<0.3f)
			{
				sAnim.state.SetAnimation(0, "dead_01", false);
			}
			else if(i<0.65f)
			{
				sAnim.state.SetAnimation(0, "dead_02", false);
			}
			else
			{
				sAnim.state.SetAnimation(0, "dead_03", false);
			}
		}
    }

    protected override void idleAnimation()
    {
        if (!sAnim.state.ToString().Contains("idle"))
		{
			sAnim.state.SetAnimation(0, "idle", true);
		}
    }

    protected override void runAnimation()
	{
		if (transform.localScale.x == -1) {
			transform.localScale = new Vector3 (1, 1, 0);
		}
		if(!sAnim.state.ToString().Contains("run") && !sAnim.state.ToString().Contains("rush"))
		{
			sAnim.state.SetAnimation(0, "run_01", true);
			// spear_rush_02 is queued behind run_01, so both start only when neither name shows in
			// the state.
			sAnim.state.AddAnimation(0, "spear_rush_02", true, 0.0f);
		}
	}

    protected override void victoryAnimation()
    {
        base.victoryAnimation();
		if(!sAnim.state.ToString().Contains("victory"))
			{
			int i = this.pvpGameManager.randomList[upDateTime % pvpGameManager.randomList.Count];
			// Example: entry 12 gives 12 % 5 + 1 = 3, which is "victory_03".
			string victoryString = "victory_"+(i%5 + 1).ToString("00");
            sAnim.state.SetAnimation(0, victoryString, false);
			sAnim.state.AddAnimation(0, "idle", true, 0.0f);
		}
    }

    protected override void retreatAfterDeadAnimation()
    {
		if(!sAnim.state.ToString().Contains("get_up") && !sAnim.state.ToString().Contains("leave"))
		{
			sAnim.state.TimeScale = 1;
			// Plays get_up_03 once, then loops run_leave_03; the time scale is reset to 1 first.
			sAnim.state.SetAnimation(0, "get_up_03", false);
			sAnim.state.AddAnimation(0, "run_leave_03", true,0.0f);
		}
    }

    protected override void retreatAnimation()
    {
		if(!sAnim.state.ToString().Contains("retreat"))
		{
			sAnim.state.SetAnimation(0, "retreat", false);
		}
    }
}
