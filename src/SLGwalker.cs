/*
 * Walks a villager along x toward targetX, with a speed and animation chosen by walkingStyle.
 * setTarget picks the target and style and sets isReachTarget. Update keeps isReachTarget current
 * each frame while it moves the villager, turns it to face the target and snaps it onto the target
 * once within one frame's step.
 */
using UnityEngine;


public class SLGwalker : MonoBehaviour {

	const float						walkDepressed	= 0.9f;
	const float						walkSlowSpeed	= 1.5f;
	const float						walkFastSpeed	= 1.9f;
	const float						runSpeed		= 2.5f;

	Villager						villager;
	SkeletonAnimation				sAnim;
	SLGpeople						slgPeople;

	public float					targetX;
	int								walkingStyle;						// 0 slow, 1 fast, 2 run, 3 escape, 4 depressed
	public bool						walkLock;

	public bool						isReachTarget;


	public void initialize(SLGpeople slgPeople){
		this.slgPeople = slgPeople;
		villager = slgPeople.villager;
		sAnim = villager.sAnim;
		targetX = villager.transform.position.x;
		isReachTarget = true;
	}


	void Update () {
		if(walkLock) return;
		if(villager==null) return;
		// can't move if in air
		if(slgPeople.isInAir()){
			isReachTarget = false;
			return;
		}
		// if at target, return
		if(villager.transform.position.x==targetX){
			isReachTarget = true;
			return;
		}
		isReachTarget = false;
		// walk
		float speed = 0f;
		switch(walkingStyle){
		case 0:
			// The loop is set only when another animation is playing, so it does not restart every
			// frame.
			if(sAnim.state.GetCurrent(0)==null || sAnim.state.GetCurrent(0).ToString()!="walk_village_slow"){
				sAnim.state.SetAnimation(0, "walk_village_slow", true);
			}
			speed = walkSlowSpeed;
			break;
		case 1:
			if(sAnim.state.GetCurrent(0)==null || sAnim.state.GetCurrent(0).ToString()!="walk_village_fast"){
				sAnim.state.SetAnimation(0, "walk_village_fast", true);
			}
			speed = walkFastSpeed;
			break;
		case 2:
			if(sAnim.state.GetCurrent(0)==null || sAnim.state.GetCurrent(0).ToString()!="run_village"){
				sAnim.state.SetAnimation(0, "run_village", true);
			}
			speed = runSpeed;
			break;
		case 3:
			if(sAnim.state.GetCurrent(0)==null || sAnim.state.GetCurrent(0).ToString()!="escape"){
				sAnim.state.SetAnimation(0, "escape", true);
			}
			speed = runSpeed;
			break;
		case 4:
			if(sAnim.state.GetCurrent(0)==null || sAnim.state.GetCurrent(0).ToString()!="walk_village_depress"){
				sAnim.state.SetAnimation(0, "walk_village_depress", true);
			}
			speed = walkDepressed;
			break;
		}
		speed *= Time.deltaTime;
		// flip
		float deltaX = targetX - villager.transform.position.x;
		Vector3 p = villager.transform.localScale;
		if(deltaX<0f){
			p.x = -1f * Mathf.Abs(p.x);
		}else if(deltaX>0f){
			p.x = Mathf.Abs(p.x);
		}
		villager.transform.localScale = p;
		// update position
		if(Mathf.Abs(deltaX)<=speed){
			villager.transform.position = new Vector3(targetX, villager.transform.position.y, villager.transform.position.z);
			sAnim.state.SetAnimation(0, "idle_village", true);
		}else{
			villager.transform.position += Mathf.Sign(deltaX)*speed*Vector3.right;
		}
	}

	public void setTarget(float targetX, int walkingStyleOverwrite = -1){
		this.targetX = targetX;
		// Only a positive override is used; 0 and -1 fall back to getWalkingStyle, so style 0 can
		// come only from there.
		if(walkingStyleOverwrite>0){
			walkingStyle = walkingStyleOverwrite;
		}else{
			walkingStyle = getWalkingStyle();
		}
		// if already target, do not walk
		if(targetX==villager.transform.position.x){
			isReachTarget = true;
		}else{
			isReachTarget = false;
		}
	}

	public void stop(){
		setTarget(villager.transform.position.x, -1);
	}

	int getWalkingStyle(){
		// tensionLevel is shifted by 4.5 and rounded before normalSelect picks a style index.
		return AIcontroller.normalSelect(Mathf.RoundToInt(slgPeople.aiCtrl.tensionLevel+4.5f), 1f, 3, 7, 9);
	}
}
