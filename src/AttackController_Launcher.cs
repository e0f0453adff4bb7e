/*
 * Fires projectiles through the game manager's projectile creation manager: one per transform
 * returned by the attack patterns, or a single one at the set target when there are no patterns.
 * Projectiles handed to projectileCreate are tracked until their destroy delegate calls
 * projectileDestroy, which unsubscribes and forgets them.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackController_Launcher : AttackController {
	private const float force = 100f;
	private const float variance = 5f;
	public Transform projectile;
	
	PVPGameManager pvpGameManager;
	
	List<Projectile> projectleList = new List<Projectile>();

	public List<AttackPattern> attackPatternList = new List<AttackPattern>();

	List<Transform> attackPatternListAttack(){
		List<Transform> attackActors = new List<Transform> ();
		for (int i = 0; i < attackPatternList.Count; i++) {
			attackActors.AddRange(attackPatternList[i].getAttackActorTransform (pvpActor.attackerActor));
		}
		return attackActors;
	}

	public override void onAttackerToAttack(){
		// Damage amplification is the attacker actor's dps, or 0 when no actor mark is set.
		float damgeAmplification = pvpActor != null ? pvpActor.attackerActor.dps : 0.0f;
		pvpGameManager = PVPGameManager.getRuntime ();

		// Patterns take priority, so distGameObject is ignored whenever at least one pattern
		// exists, even if the patterns yield no targets.
		if (attackPatternList.Count != 0) {
			List<Transform> attackTargetTransformList = attackPatternListAttack();
			for (int i = 0; i < attackTargetTransformList.Count; i++) {
				pvpGameManager.pvpProjectileCreateManager.setProjectileInfo (projectile, attackTargetTransformList[i], this.transform.position, pvpActor, passOrderList, buffList, damgeAmplification,this);
			}
		} else if (distGameObject != null) {
			pvpGameManager.pvpProjectileCreateManager.setProjectileInfo (projectile, distGameObject, this.transform.position, pvpActor, passOrderList, buffList, damgeAmplification,this);
		}
		base.onAttackerToAttack ();
	}
	/// <summary>
	/// Same shot at the set target, but with fresh empty order and buff lists and zero
	/// amplification, so the stored lists are neither used nor cleared.
	/// </summary>
	public void createEmptyProjectile() {
		if (distGameObject != null) {
			pvpGameManager = PVPGameManager.getRuntime ();
			List<BtBuff> emptyBuffList = new List<BtBuff> ();
			List<BuffStaticInfoObject.Order> emptyOrders = new List<BuffStaticInfoObject.Order> ();
			pvpGameManager.pvpProjectileCreateManager.setProjectileInfo (projectile, distGameObject, this.transform.position, pvpActor, emptyOrders, emptyBuffList, 0.0f, this);	
		}
	}

	public void projectileCreate(Projectile p){
		projectleList.Add (p);
		p.projectileDestroyDelegate += projectileDestroy;
	}

	public void projectileDestroy(GameObject projectileSender){
		Projectile p = projectileSender.GetComponent<Projectile>();
		if(p != null){
			p.projectileDestroyDelegate -= projectileDestroy;
			projectleList.Remove(p);
		}
	}
}
