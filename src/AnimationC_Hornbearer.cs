/*
 * Soldier controller variant that plays a transition clip before the first attack of a chain,
 * staggers the start of its running loop, and picks death and victory clips at random. The base
 * class's play methods call these overrides, and the counter and shared random list come from the
 * base.
 */
using UnityEngine;
using Spine;

public class AnimationC_Hornbearer : AnimationC_Soldier, IAminationController
{

	public int randomSeed;

    /// <summary>
    /// True while attacks follow one another; run and idle clear it, so the next attack plays the
    /// transition again.
    /// </summary>
    private bool inAttackAnimation;


    protected override void runAnimation()
	{
        inAttackAnimation = false;
		// A mirrored x scale is reset to (1, 1, 0), which also sets z to 0.
		if (transform.localScale.x == -1) {
			transform.localScale = new Vector3 (1, 1, 0);
		}
		if(!sAnim.state.ToString().Contains("run") && !sAnim.state.ToString().Contains("rush"))
		{
			// randomSeed shifts the index, so units with different seeds read different entries.
			// The loop starts after 0 to 0.4 seconds; for example, entry 13 gives 13 % 5 * 0.1 =
			// 0.3.
			int i = this.pvpGameManager.randomList[(upDateTime+randomSeed) % pvpGameManager.randomList.Count];
			sAnim.state.SetAnimation(0, "run_01", false);
			sAnim.state.AddAnimation(0, "run_01", true,0.0f + (i%5)*0.1f);
		}
	}

    protected override void attackAnimation()
	{
		if (transform.localScale.x == -1) {
			transform.localScale = new Vector3 (1, 1, 0);
		}
		if(!sAnim.state.ToString().Contains("attack"))
		{

			// This override does not call the base, so the shared counter is not advanced here.
			int i = this.pvpGameManager.randomList[upDateTime % pvpGameManager.randomList.Count];
			string attackString = "attack_"+(i%10 + 1).ToString("00");

            // The first attack of a chain plays "attack_transition" with the chosen attack clip
            // queued behind it.
            if (!inAttackAnimation)
            {
                inAttackAnimation = true;
                sAnim.state.SetAnimation(0, "attack_transition", false);
                sAnim.state.AddAnimation(0, attackString, false, 0f);
            }
            else
            {
                sAnim.state.SetAnimation(0, attackString, false);
			}
			sAnim.state.AddAnimation(0, "idle", true, 0.0f);
        }
    }

    protected override void deadAnimation()
    {
		if(!sAnim.state.ToString().Contains("dead"))
		{
			// Resets the state's time scale so the death clip plays at normal speed.
			sAnim.state.TimeScale = 1;
			// A uniform roll below 0.3 gives dead_01 (30%), below 0.65 dead_02 (35%), and
			// otherwise dead_03 (35%).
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
        inAttackAnimation = false;
        if (!sAnim.state.ToString().Contains("idle"))
		{
			sAnim.state.SetAnimation(0, "idle", true);
		}
    }

    protected override void victoryAnimation()
    {
        if(!sAnim.state.ToString().Contains("victory"))
			{
			int i = this.pvpGameManager.randomList[upDateTime % pvpGameManager.randomList.Count];
			string victoryString = "victory_"+(i%5 + 1).ToString("00");
            sAnim.state.SetAnimation(0, victoryString, false);
			// The same victory clip is queued three more times before idle.
			sAnim.state.AddAnimation(0, victoryString, true, 0.0f);
			sAnim.state.AddAnimation(0, victoryString, true, 0.0f);
			sAnim.state.AddAnimation(0, victoryString, true, 0.0f);
			sAnim.state.AddAnimation(0, "idle", true, 0.0f);
		}
    }

    protected override void retreatAfterDeadAnimation()
    {
		// Checking both names stops a running get-up or leave clip from being restarted.
		if(!sAnim.state.ToString().Contains("get_up") && !sAnim.state.ToString().Contains("leave"))
		{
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
