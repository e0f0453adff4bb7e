/*
 * Shows a shield effect on a soldier's head bone: setup attaches the follower, hides the object
 * and subscribes to animation end, a show reactivates it and plays the hit animation, and any
 * animation end hides it again.
 */
using UnityEngine;

public class ProtectingMaskAnimation : MonoBehaviour {
	public SkeletonAnimation sAnim;
	public BoneFollower boneFollower;

	public void setAnimationPostion(SkeletonAnimation soldier){
		boneFollower.skeletonRenderer = soldier;
		boneFollower.boneName = "head";
		this.gameObject.SetActive(false);
		if(sAnim != null)
			sAnim.state.End += onSpineEndEvent;
		
	}

	public void protectingMaskShow(){
		this.gameObject.SetActive (true);
		boneFollower.Reset ();
		// The state's text is checked so an already running hit animation is not restarted.
		if (!sAnim.state.ToString().Contains ("man_hit_21")) {
			sAnim.state.SetAnimation (0, "man_hit_21", false);	
		}

	}

	public void onSpineEndEvent(Spine.AnimationState state, int trackIndex) {
		this.gameObject.SetActive(false);
	}
}
