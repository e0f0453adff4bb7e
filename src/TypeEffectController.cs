/*
 * Ability effect that calls abilityEffectSet on Start and, in layerSet, parents itself under the
 * target's BuffLayer at the StatusEffectPoint with identity rotation.
 */
using UnityEngine;

public class TypeEffectController : AbilityEffectController {
	
	// Use this for initialization
	void Start () {
		abilityEffectSet ();
	}

	protected override void layerSet(){
		Transform buffLayer  = attackTarget.FindChild ("BuffLayer").transform;
		Transform buffPoint  = attackTarget.FindChild ("StatusEffectPoint").transform;

		transform.position = buffPoint.position;
		transform.parent = buffLayer;

		// Setting parent keeps the world position, so local x and y still carry the status point
		// offset; only local z is flattened to 0.
		Vector3 layerForward = new Vector3 (transform.localPosition.x, transform.localPosition.y, 0.0f);
		transform.localPosition = layerForward;
		transform.rotation = new Quaternion ();
	}
}
