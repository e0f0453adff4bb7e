/*
 * Ability effect that calls abilityEffectSet on Start and, in layerSet, parents itself under the
 * target's BuffLayer.
 */
using UnityEngine;

public class RootTypeEffectController : AbilityEffectController {
	
	// Use this for initialization
	void Start () {
		abilityEffectSet ();
	}

	protected override void layerSet(){
		Transform buffLayer  = attackTarget.FindChild ("BuffLayer").transform;
		Transform buffPoint  = attackTarget.FindChild ("StatusEffectPoint").transform;
		
		transform.position = buffPoint.position;
		transform.parent = buffLayer;
		// Zeroing localPosition overrides the StatusEffectPoint placement above, leaving the
		// effect at the BuffLayer origin.
		transform.localPosition = new Vector3 ();
		transform.rotation = new Quaternion ();
	}
}
