/*
 * Soldier controller variant for melee units. It picks attack and victory clips from the shared
 * random list and staggers its running loop by a per-unit seed. Its attack and victory overrides
 * call the base first, which advances the counter and resets the tint.
 */
using UnityEngine;
using Spine;

public class AnimationC_Melee : AnimationC_Soldier, IAminationController
{

	/// <summary>
	/// Offset added to the counter only when picking the run delay, so units with different seeds
	/// start their loops at different times.
	/// </summary>
	public int randomSeed;


    protected override void runAnimation()
	{
		if (transform.localScale.x == -1) {
			transform.localScale = new Vector3 (1, 1, 0);
		}
		if(!sAnim.state.ToString().Contains("run") && !sAnim.state.ToString().Contains("rush"))
		{
			// run_01 plays once, then loops after 0 to 0.4 seconds; for example, entry 7 gives 7 %
			// 5 * 0.1 = 0.2.
			int i = this.pvpGameManager.randomList[(upDateTime+randomSeed) % pvpGameManager.randomList.Count];
			sAnim.state.SetAnimation(0, "run_01", false);
			sAnim.state.AddAnimation(0, "run_01", true,0.0f + (i%5)*0.1f);
		}
	}

    protected override void attackAnimation()
    {
        // The counter advances before the index is read, so consecutive attacks read consecutive
        // list entries.
        base.attackAnimation();
		if (transform.localScale.x == -1) {
			transform.localScale = new Vector3 (1, 1, 0);
		}
		if(!sAnim.state.ToString().Contains("attack"))
		{
			int i = this.pvpGameManager.randomList[upDateTime % pvpGameManager.randomList.Count];
			// Example: entry 30 gives 30 % 10 + 1 = 1, which is "attack_01"; the results run from
			// 01 to 10.
			string attackString = "attack_"+(i%10 + 1).ToString("00");
			sAnim.state.SetAnimation(0, attackString, false);
			sAnim.state.AddAnimation(0, "idle", true, 0.0f);
        }
    }

    protected override void deadAnimation()
    {
		if(!sAnim.state.ToString().Contains("dead"))
		{
			sAnim.state.TimeScale = 1;
			// Uniform roll: below 0.3 is dead_01, below 0.65 is dead_02, and the rest is dead_03.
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

    protected override void victoryAnimation()
    {
        // The base resets the tint before the victory clip starts.
        base.victoryAnimation();
        if(!sAnim.state.ToString().Contains("victory"))
			{
			int i = this.pvpGameManager.randomList[upDateTime % pvpGameManager.randomList.Count];
			string victoryString = "victory_"+(i%5 + 1).ToString("00");
            sAnim.state.SetAnimation(0, victoryString, false);
			// The victory clip is queued three more times before the looping idle.
			sAnim.state.AddAnimation(0, victoryString, true, 0.0f);
			sAnim.state.AddAnimation(0, victoryString, true, 0.0f);
			sAnim.state.AddAnimation(0, victoryString, true, 0.0f);
			sAnim.state.AddAnimation(0, "idle", true, 0.0f);
		}
    }

    protected override void retreatAfterDeadAnimation()
    {
		if(!sAnim.state.ToString().Contains("get_up") && !sAnim.state.ToString().Contains("leave"))
		{
			// Resets the time scale so the get-up clip plays at normal speed.
			sAnim.state.TimeScale = 1;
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
