/*
 * Turns each attack into a spawned effect object at this position, giving it the current orders,
 * buffs, actor and target, and tying the effect's delegate to the attacker actor.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackController_Bomber : AttackController {
	public Transform effectPrefab;
	
	public override void onAttackerToAttack(){
		Transform temp = Instantiate (effectPrefab, this.transform.position, Quaternion.identity) as Transform;
		
		AbilityEffectController controller = temp.GetComponent<AbilityEffectController> ();
		// Copies are needed because base.onAttackerToAttack below clears these lists.
		controller.passOrderList = new List<BuffStaticInfoObject.Order> (passOrderList);
		controller.buffList = new List<BtBuff> (buffList);
		controller.setPVPActor (pvpActor);
		controller.setHitTarget (distGameObject);
		controller.abilityEffectyDelegate += pvpActor.attackerActor.onSlaveDestroy;
		
		base.onAttackerToAttack ();
	}
}
