/*
 * Base animation controller for soldier units. Its public play methods apply a status tint, check
 * the stun and knock flags, and then call virtual clip methods that subclasses override. The base
 * clip methods only advance the counter or reset the tint. Death and retreat requests clear the
 * tint and force speed 1 first.
 */
using UnityEngine;
using Spine;

public class AnimationC_Soldier : MonoBehaviour,IAminationController {


	/// <summary>
	/// Nothing in this class assigns it, yet every tint and speed change reads it, so it must be
	/// set before any play call.
	/// </summary>
	public SkeletonAnimation sAnim;
	protected enumAnimation animationType;

	protected PVPGameManager _pvpGameManager;

	/// <summary>
	/// Advanced only by the base attackAnimation; subclasses use it as their index into the shared
	/// random list.
	/// </summary>
	protected int upDateTime;

	protected bool isStunned;
	protected bool isKnocked;


	#region properties
	/// <summary>
	/// Looks up the runtime game manager on first use and caches it for later calls.
	/// </summary>
	protected PVPGameManager pvpGameManager
	{
		get {
			if (_pvpGameManager == null)
			{
				_pvpGameManager = PVPGameManager.getRuntime();
			}
			return _pvpGameManager;
		}
	}
	#endregion

    void Start()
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
		playTypeAnimation (_type);

		// A stunned or knocked unit shows idle instead of attacking, but only after the tint has
		// been applied.
		if (isStunned||isKnocked) {
			idleAnimation ();
			return;	
		}

		attackAnimation ();

    }

    public void playDeadAnimation(enumAnimation _type){
		normalAnimation ();
		// Speed is forced to 1 so the death clip plays even if the unit was slowed or stopped.
		setAnimationSpeed (1);
		deadAnimation ();

    }

	public void playRestreatAfterDeadAnimation(enumAnimation _type)
	{
		normalAnimation ();
		setAnimationSpeed (1);
		retreatAfterDeadAnimation ();
	}

	public void playRetreatAnimation(enumAnimation _type)
	{
		normalAnimation ();
		setAnimationSpeed (1);
		retreatAnimation ();
	}

    public void playRunAnimation(enumAnimation _type){
		playTypeAnimation (_type);

		if (isStunned||isKnocked) {
			idleAnimation ();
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
        victoryAnimation();
    }

	public void setAnimationSpeed(float speed)
	{
		sAnim.timeScale = speed;
	}

	public void playSkillAnimation(enumAnimation _type)
	{
        
    }

	protected virtual void runAnimation()
	{
		
	}

	protected virtual void attackAnimation()
	{
		// Subclasses must call this base method for the counter to advance.
		upDateTime++;
	}

	protected virtual void deadAnimation()
	{
		
	}

	protected virtual void idleAnimation()
	{
		
    }
	protected virtual void victoryAnimation()
	{
		// Subclasses that call this base method get the tint reset before their victory clip.
		normalAnimation();
    }

	protected virtual void retreatAfterDeadAnimation()
	{
		
    }

	protected virtual void retreatAnimation()
	{
		
	}

	protected void playTypeAnimation(enumAnimation _type)
	{
		// Poison and Mucus write the same colours but record different types; Dizzy records only
		// the type; any other value restores normal colours.
		if (_type == enumAnimation.Freeze) {
			freezeAnimation ();	
		} else if (_type == enumAnimation.Poison) {
			posinFogAnimation();
		} else if (_type == enumAnimation.Mucus) {
			mucusAnimation();
		} else if (_type == enumAnimation.Dizzy) {
			dizzyAnimation();
		} else {
			normalAnimation();
		}
	}
	protected void freezeAnimation()
	{
		if (animationType != enumAnimation.Freeze) {
			// Freeze tint: red 0.396 and green 0.851, with blue left as it was.
			sAnim.skeleton.R=0.396f;
			sAnim.skeleton.G=0.851f;
			animationType = enumAnimation.Freeze;
		}
	}

	protected void dizzyAnimation()
	{
		if (animationType != enumAnimation.Dizzy) {
			animationType = enumAnimation.Dizzy;
		}
	}
	protected void mucusAnimation()
	{
		if (animationType != enumAnimation.Mucus) {
			sAnim.skeleton.R=0;
			sAnim.skeleton.G=1;
			animationType = enumAnimation.Mucus;
		}
	}

	protected void posinFogAnimation()
	{
		if (animationType != enumAnimation.Poison) {
			sAnim.skeleton.R=0;
			sAnim.skeleton.G=1;
			animationType = enumAnimation.Poison;
		}
	}
	protected void normalAnimation()
	{
		if (animationType != enumAnimation.None) {
			// Restores red and green to 1; no tint method changes blue.
			sAnim.skeleton.R=1;
			sAnim.skeleton.G=1;
			animationType = enumAnimation.None;
		}
	}
}
