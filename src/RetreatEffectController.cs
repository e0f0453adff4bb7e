/*
 * Retreat effect placed at a soldier's BuffLayer child plus an optional offset; when its Spine
 * animation fires an event whose text contains the disappear marker, it passes its own game object
 * to the callback given to init.
 */
using UnityEngine;

public class RetreatEffectController : AbilityEffectController {
	public Transform retreatSoldier;
	VoidDelegate retreatEffectControllerDelegate;
	Vector3 movePosition;

	// Update is called once per frame
	void Update () {
		
	}

	public void init(Transform _soldier ,VoidDelegate disappearDelegate = null, Vector3 move = new Vector3()){
		retreatSoldier = _soldier;
		retreatEffectControllerDelegate = disappearDelegate;
		movePosition = move;
		// With no BuffLayer child the lookup throws, the error is only logged and the effect keeps
		// its spawn position.
		try{
			Transform buffPoint  = retreatSoldier.FindChild ("BuffLayer").transform;
			this.transform.position = buffPoint.position + movePosition;
		}catch{
			Debug.Log ("RetreatEffectController Soldier's BuffLayer Is Null");
		}

	}

	protected override void layerSet(){
		
	}

	public override void onSpineEvent (Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.ToString ().Contains ("disappear")) {
			if(retreatEffectControllerDelegate != null && !retreatEffectControllerDelegate.Target.Equals(null)){
				retreatEffectControllerDelegate(this.gameObject);
			}
		}
	}

}
