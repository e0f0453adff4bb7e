/*
 * Blessing effect that, while delayTime is positive, strikes one random thunder animator at
 * intervals of 0.4 to 1.6 times delayTime. Because timer starts at -1, the first strike fires on
 * the first frame.
 */
using UnityEngine;

public class BlessingAnim_03 : BlessingAnim {
	public float delayTime;
	public Animator[] thunders;

	int triggerHash;
	int animationHash;

	float timer = -1;

	public override void initialize(TribalManager tribalManager){
		triggerHash = Animator.StringToHash("Hit");
		animationHash = Animator.StringToHash("Hitting");

		base.initialize(tribalManager);
	}

	void Update () {
		if(delayTime <= 0){
			return;
		}

		timer -= Time.deltaTime;
		if(timer < 0){
			hit();
			timer = delayTime * Random.Range(0.4f, 1.6f);
		}
	}

	void hit(){
		// Makes up to thunders.Length random picks and skips any thunder already in its Hitting
		// state. If every pick is busy, nothing fires this time.
		for(int i = 0; i < thunders.Length; i ++){
			int idx = Random.Range(0, thunders.Length);
			if(thunders[idx].GetCurrentAnimatorStateInfo(0).fullPathHash != animationHash){
				thunders[idx].SetTrigger(triggerHash);
				break;
			}
		}
	}
}
