/*
 * Base attack hook: a soldier fills in the actor mark, target transform, buff orders and buffs,
 * then calls onAttackerToAttack, whose base version empties both lists so the next attack starts
 * clean.
 */
using UnityEngine;

public class AttackController : MonoBehaviour {
	public AttackerMark pvpActor;
	public Transform distGameObject;
	public System.Collections.Generic.List<BuffStaticInfoObject.Order> passOrderList = new System.Collections.Generic.List<BuffStaticInfoObject.Order>();
	public System.Collections.Generic.List<BtBuff> buffList = new System.Collections.Generic.List<BtBuff>();

	public virtual void setDistGameObject(Transform distGO){
		distGameObject = distGO;		
	}

	public virtual void setPVPActor(AttackerMark actor){
		pvpActor = actor;		
	}

	public virtual void onAttackerToAttack(){
		passOrderList.Clear ();
		buffList.Clear ();
	}
}
