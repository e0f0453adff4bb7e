/*
 * Animation controller for a tower whose Spine skeleton sits on this object or a child. It tracks
 * only the Dizzy status. Stun, knock or Dizzy freeze the skeleton by setting its time scale to 0,
 * and only an egg tower plays an attack clip. Run, idle and retreat requests just clear the
 * recorded status.
 */
using UnityEngine;

public class AnimationC_PVPHouse : MonoBehaviour,IAminationController {

	private SkeletonAnimation sAnim;
	private enumAnimation _animationType;
	private Transform invincibleEffect;

	/// <summary>
	/// Set by init; attackAnimation reads its type, so init must run before the first attack
	/// request.
	/// </summary>
	private Tower houseInfo;

    protected bool isStunned;
    protected bool isKnocked;

     void Start()
    {
		sAnim = transform.GetComponentInChildren<SkeletonAnimation>();
    }

	

    void Update()
    {

    }

	public void init(Tower info)
	{
		houseInfo = info;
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

		if (isStunned||isKnocked) {
			stunnedAnimation ();
			return;	
		}

		attackAnimation ();
    }

    public void playDeadAnimation(enumAnimation _type){
		normalAnimation ();
		deadAnimation ();
    }

	public void playRetreatAnimation(enumAnimation _type)
	{
		normalAnimation ();
		retreatAnimation ();
	}

    public void playRunAnimation(enumAnimation _type){
		normalAnimation ();
    }

    public void playIdleAnimation(enumAnimation _type)
    {
		normalAnimation ();
	}

    public void playVictoryAnimation(enumAnimation _type)
    {
        victoryAnimation();
    }


	public void playRestreatAfterDeadAnimation(enumAnimation _type)
	{

	}

	public void playSkillAnimation(enumAnimation _type)
	{

	}

	public void setAnimationSpeed(float speed)
	{
		// While Dizzy is recorded, any requested speed is replaced by 0, which keeps the skeleton
		// frozen.
		if (_animationType == enumAnimation.Dizzy) {
			sAnim.timeScale = 0;
		} else {
			sAnim.timeScale = speed;
		}
	}

	private void runAnimation()
	{
		
	}

	private void attackAnimation()
	{
		
		// Restores normal speed, undoing a freeze set by stunnedAnimation.
		sAnim.timeScale = 1;
		// An exact match with "attack" keeps a running attack clip from being restarted.
		if (houseInfo.type == (int)HouseType.eggTower && sAnim.state.ToString()!="attack") {
			sAnim.state.SetAnimation (0, "attack", false);
		}
	}

	private void deadAnimation()
	{
		// Speed is forced to 1 so the collapse clip plays even if the tower was frozen.
		sAnim.timeScale = 1;
		if(!sAnim.state.ToString().Contains("collapse"))
		{
			sAnim.state.SetAnimation(0, "collapse", false);
		}
	}

	private void idleAnimation()
	{

    }

	private void victoryAnimation()
	{
        
    }

	private void retreatAnimation()
	{
		
	}

	private void stunnedAnimation(){
		// A time scale of 0 stops the skeleton in place until another call sets the speed again.
		sAnim.timeScale = 0;
	}

	protected void playTypeAnimation(enumAnimation _type)
	{
		// Only Dizzy is recorded; every other type clears it.
		if (_type == enumAnimation.Dizzy) {
			concussiveShot ();
		} else {
			normalAnimation();
		}
	}

	private void concussiveShot()
	{
		if (_animationType != enumAnimation.Dizzy) {
			_animationType = enumAnimation.Dizzy;
		}
	}
		
	private void normalAnimation()
	{
		if (_animationType != enumAnimation.None) {
			_animationType = enumAnimation.None;
		}
	}
}
