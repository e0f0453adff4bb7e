/*
 * Each frame copies the anchor's local y position into the Animator's "speed" parameter, whose
 * hash is computed once in Start. Without an anchor, nothing is set.
 */
using UnityEngine;

public class NationWarBlimpWheels : MonoBehaviour {

	public Transform anchor;

	Animator anim;
	int speedHash;
	
	void Start () {
		anim = GetComponent<Animator> ();
		speedHash = Animator.StringToHash ("speed");
	}

	void Update () {
		if (anchor != null) {
			anim.SetFloat(speedHash, anchor.localPosition.y);
		}
	}
}
