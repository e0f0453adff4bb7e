/*
 * Bobs a fire and its shadow up and down together along a cosine wave of amplitude amp with a
 * cycle of period seconds. Both animators and the bob phase start startTime of the way through
 * their cycles.
 */
using UnityEngine;

public class BlessingAnim_02prefab : MonoBehaviour {
	public Animator fire;
	public Animator shadow;

	Vector3 fireStartLocation;
	Vector3 shadowStartLocation;

	public float startTime;
	public float period;
	public float amp;
	float timer;

	void Start () {
		fireStartLocation = fire.transform.localPosition;
		shadowStartLocation = shadow.transform.localPosition;
		
		AnimatorStateInfo animationState = fire.GetCurrentAnimatorStateInfo(0);
		// The last argument is a normalized time offset, so startTime works as a 0 to 1 fraction
		// of the clip.
		fire.CrossFade(animationState.fullPathHash, 0.0f, 0, startTime);
		AnimatorStateInfo animationState2 = shadow.GetCurrentAnimatorStateInfo(0);
		shadow.CrossFade(animationState2.fullPathHash, 0.0f, 0, startTime);

		// For example, startTime 0.25 with period 2 starts timer at 0.5 s, a quarter cycle in,
		// where the cosine offset is 0.
		timer = startTime * period;
	}

	void Update () {
		float locationOffset = Mathf.Cos(timer / period * Mathf.PI * 2) * amp;

		timer += Time.deltaTime;
		// Wrapping keeps timer within one period so the phase stays small.
		if(timer > period){
			timer -= period;
		}

		fire.transform.localPosition 		= fireStartLocation 	+ Vector3.up * locationOffset;
		shadow.transform.localPosition 		= shadowStartLocation 	+ Vector3.up * locationOffset;
	}
}
