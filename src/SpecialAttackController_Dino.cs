/*
 * Dino variant of the special attack: it spawns one ability prefab at this object's
 * StatusEffectPoint child, then gives its AbilityEffectController the stored actor and either a
 * level-1 BtBuff or the buff's copied orders. The prefab name is the setting's componentID padded
 * to three digits, so componentID 7 loads "Ability_007". It is loaded only while the cached field
 * is null, by setSpecialType or the first specilAttack, and is then reused whatever type is passed
 * later.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialAttackController_Dino : MonoBehaviour {
	public PVPSoldierCreateManager pvpSoldierCreateManager;
	public PVPHouseCreateManger pvpHouseCreatManager;
	public AttackerMark pvpActor;
	public PVPDino pvpDino;
	Transform therapyAbilityPrefab;

	void Awake() {
		pvpDino = gameObject.GetComponent<PVPDino>();
	}

	public void setPVPActor(AttackerMark actor) {
		pvpActor = actor;
	}

	public void setSpecialType(DinoSpecialAttackType _type) {
		if (therapyAbilityPrefab == null) {			 
			AbilityInfoObject abilitySetting = DatabaseManager.getRuntime().abilitySettings[ (int)_type];

			therapyAbilityPrefab = AssetBundleResources.getAbilityPrefab("Ability_" + abilitySetting.componentID.ToString("000"));
		}
	}

	public void specilAttack (DinoSpecialAttackType _type) {
		Transform startPoint = transform.FindChild ("StatusEffectPoint").transform;
		Transform attacker;

		// 어빌리티 정보 가지고 오기.
		AbilityInfoObject abilitySetting = DatabaseManager.getRuntime().abilitySettings[(int)_type];

		if (therapyAbilityPrefab == null) {			 
			therapyAbilityPrefab = AssetBundleResources.getAbilityPrefab("Ability_" + abilitySetting.componentID.ToString("000"));
		}

		attacker = Instantiate (therapyAbilityPrefab, startPoint.position, Quaternion.identity) as Transform;
		AbilityEffectController a_cc = attacker.GetComponent<AbilityEffectController> ();		
		a_cc.setPVPActor (pvpActor);

		if(abilitySetting.isBuff) {
			BtBuff buffObj = new BtBuff(abilitySetting.buffId, 1) ;
			a_cc.buffList = new List<BtBuff>();
			a_cc.buffList.Add(buffObj) ;
		}
		else if( DatabaseManager.getRuntime().buffDataTable.ContainsKey(abilitySetting.buffId) ) {
			a_cc.passOrderList = new List<BuffStaticInfoObject.Order>( DatabaseManager.getRuntime().buffDataTable[abilitySetting.buffId].orders );
		}
	}
}
