/*
 * Puts the effect on the target's BattleIteamPoint child and registers it with that point's show
 * controller, which lines the effects up in a row.
 */
using UnityEngine;

public class BattleIteamEffectController : AbilityEffectController {

	void Start () {
		abilityEffectSet ();
	}

	protected override void layerSet ()
	{
		// Without a target the effect is neither moved nor registered.
		if (attackTarget == null) {
			return;
		}
		Transform effectLayer = attackTarget.FindChild ("BattleIteamPoint").transform;
		transform.position = effectLayer.position;
		transform.parent = effectLayer;
		effectLayer.GetComponent<BattleIteamEffectShowController> ().addBattleIteamEffect (this);
	}

	void Update () {
	
	}
}
