/*
 * Drives one unit's Spine skeleton from calls made through the controller interface. Each play
 * method first tints the skeleton for a status type, then sets a clip on track 0 unless that clip
 * already shows in the state's text. Stun and knock flags, set from outside, turn attack and run
 * requests into idle. The attack clip is picked from the game manager's shared random list,
 * indexed by a counter that grows with each accepted attack, so the same list and call count give
 * the same choice.
 */
using UnityEngine;
using Spine;

public class AnimationC_Dino : MonoBehaviour,IAminationController {

	private SkeletonAnimation sAnim;
	/// <summary>
	/// Last status type applied, so the tint helpers only write colours when the type changes.
	/// </summary>
	private enumAnimation animationType;

	private PVPGameManager pvpGameManager;

    protected bool isStunned;
    protected bool isKnocked;

	/// <summary>
	/// Counts attack requests that got past the stun check; attackAnimation uses it to index the
	/// shared random list.
	/// </summary>
	private int upDateTime;

    /// <summary>
    /// Set after the first victory clip, so later victory requests leave the running clip alone.
    /// </summary>
    private bool victoryType;

    void Start()
    {
		sAnim = GetComponent<SkeletonAnimation>();
		pvpGameManager = PVPGameManager.getRuntime ();
    }

    void Update()
    {

    }

    public void pause()
    {

    }

	public void playStunnedAnimation(bool isStunned)
	{
		this.isStunned = isStunned;
	}

	public void playKnockedAnimation(bool isKnocked)
	{
		this.isKnocked = isKnocked;
	}

	public void playAttackAnimation(enumAnimation _type){
		// The tint is applied before the stun check, so a stunned unit still shows freeze or
		// poison colours.
		playTypeAnimation (_type);

        if (isStunned || isKnocked)
        {
			idleAnimation();
			return;
		}

		attackAnimation ();
		upDateTime++;
    }

    public void playDeadAnimation(enumAnimation _type){
		normalAnimation ();
		deadAnimation ();
    }

    public void playRunAnimation(enumAnimation _type){
		playTypeAnimation (_type);

        if (isStunned || isKnocked)
        {
			idleAnimation();
                return;
        }
		runAnimation ();
    }

    public void playIdleAnimation(enumAnimation _type)
    {
		playTypeAnimation (_type);
		idleAnimation ();

	}

    public void playVictoryAnimation(enumAnimation _type)
    {
        normalAnimation();
        victoryAnimation();
    }

	public void setAnimationSpeed(float speed)
	{
		sAnim.timeScale = speed;
	}

	public void playRetreatAnimation(enumAnimation _type)
	{
		
	}

	public void playRestreatAfterDeadAnimation(enumAnimation _type)
	{

	}

	public void playSkillAnimation(enumAnimation _type)
	{
		skillAnimation();
	}

	public void attackAnimation()
	{
		if(!sAnim.state.ToString().Contains("attack"))
		{
			// Example: with a 20-entry list and a counter of 23, entry 3 is read; if it holds 47,
			// then 47 % 10 + 1 = 8 gives "attack_08". An empty list makes the modulo throw.
			int i = this.pvpGameManager.randomList[upDateTime % pvpGameManager.randomList.Count];
			string attackString = "attack_"+(i%10 + 1).ToString("00");
			sAnim.state.SetAnimation(0, attackString, false);
			// Queues a looping idle behind the one-shot attack clip, so the unit returns to idle
			// on its own.
			sAnim.state.AddAnimation(0, "idle", true, 0.0f);
		}
	}

    public void skillAnimation()
    {
        normalAnimation();
        if (!sAnim.state.ToString().Contains("skill"))
        {
            sAnim.state.SetAnimation(0, "skill", false);
            sAnim.state.AddAnimation(0, "idle", true, 0.0f);
        }
    }

	public void deadAnimation()
	{
		if(!sAnim.state.ToString().Contains("dead"))
		{
			sAnim.state.SetAnimation(0, "dead", false);
		}
	}

	public void idleAnimation()
    {
		if (!sAnim.state.ToString().Contains("idle"))
		{
			sAnim.state.SetAnimation(0, "idle", true);
		}
    }

	public void runAnimation()
	{
		if(!sAnim.state.ToString().Contains("walk"))
		{
			sAnim.state.SetAnimation(0, "walk", true);
		}
	}

    public void victoryAnimation()
    {
        if (!victoryType)
        {
            sAnim.state.SetAnimation(0, "victory", false);
            sAnim.state.AddAnimation(0, "idle", true, 0.0f);
            victoryType = true;
        }
       
    }

	protected void playTypeAnimation(enumAnimation _type)
	{
		// Dizzy only records the type and keeps the current colours; any type other than Freeze,
		// Dizzy or Poison resets to normal colours.
		if (_type == enumAnimation.Freeze) {
			freezeAnimation ();
		} else if (_type == enumAnimation.Dizzy) {
			concussiveShot ();
		} else if (_type == enumAnimation.Poison) {
			poisonShotAnimation ();
		} else {
			normalAnimation();
		}
	}

	private void concussiveShot()
	{
		if (animationType != enumAnimation.Dizzy) {
			animationType = enumAnimation.Dizzy;
		}
	}
	private void poisonShotAnimation()
	{
		if (animationType != enumAnimation.Poison) {
			// Only red and green are written, so blue keeps whatever value it had.
			sAnim.skeleton.R=0;
			sAnim.skeleton.G=1;
			animationType = enumAnimation.Poison;
		}
	}
	private void freezeAnimation()
	{
		if (animationType != enumAnimation.Freeze) {
			sAnim.skeleton.R=0.396f;
			sAnim.skeleton.G=0.851f;
			animationType = enumAnimation.Freeze;
		}
	}

	private void normalAnimation()
	{
		if (animationType != enumAnimation.None) {
			// Writes full red and green, which undoes both the freeze and the poison tint.
			sAnim.skeleton.R=1;
			sAnim.skeleton.G=1;
			animationType = enumAnimation.None;
		}
	}



}
