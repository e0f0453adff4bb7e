/*
 * Fires special attacks from an AttackController. Start finds the PVPGameManager, takes the
 * runtime database and loads fourteen ability prefabs; specilAttack later spawns one of them at a
 * named child point of this object. The spawned AbilityEffectController receives the actor stored
 * by setPVPActor and, depending on the database entry for the attack type, either a new level-1
 * BtBuff or a copy of the buff's orders, and is then started. Start must have run before
 * specilAttack, because the prefabs and dbManager are assigned there.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialAttackController : AttackController {
	Transform projectileRockPrefab;
	Transform fireAttackPrefab;
	Transform projectileConcussiveShotPrefab;
	Transform freezeAttackPrefab;
	Transform mucusAttackPrefab;
	Transform shockAttackPrefab;
	Transform replyHPAttackPrefab;
	Transform poisonShotAttackPrefab;
	Transform invincibleAttackPrefab;
	Transform meleeSoldierShotAttackPrefab;
	Transform launcherSoldierShotAttackPrefab;
	Transform tenArrowsShotAttackPrefab;
	Transform curseAttackPrefab;
	Transform poisonFogAttackPrefab;

    public PVPGameManager pvpGameManager;
	public PVPSoldierCreateManager pvpSoldierCreateManager;
	public PVPDinoCreateManager pvpDinoCreateManager;
	public PVPProjectileCreateManager pvpProjectileCreateManager;
    public PVPEffectCreateManager pvpEffectCreateManager;
    public DatabaseManager dbManager;
	public int houseHP;
	public AttackerMark pvpAttackStartActor;

	/// <summary>
	/// GameObject.Find needs an object named PVPManagers in the scene that carries a
	/// PVPGameManager.
	/// </summary>
	void Start() {
		pvpGameManager = GameObject.Find("PVPManagers").GetComponent<PVPGameManager>();
		dbManager = DatabaseManager.getRuntime();

		projectileRockPrefab = AssetBundleResources.getAbilityPrefab("Ability_001");
		fireAttackPrefab = AssetBundleResources.getAbilityPrefab("Ability_002");
		projectileConcussiveShotPrefab = AssetBundleResources.getAbilityPrefab("Ability_003");
		freezeAttackPrefab = AssetBundleResources.getAbilityPrefab("Ability_004");
		mucusAttackPrefab = AssetBundleResources.getAbilityPrefab("Ability_005");
		shockAttackPrefab = AssetBundleResources.getAbilityPrefab("Ability_006");
		replyHPAttackPrefab = AssetBundleResources.getAbilityPrefab("Ability_007");
		poisonShotAttackPrefab = AssetBundleResources.getAbilityPrefab("Ability_008");
		invincibleAttackPrefab = AssetBundleResources.getAbilityPrefab("Ability_009");
		meleeSoldierShotAttackPrefab = AssetBundleResources.getAbilityPrefab("Ability_010");
		launcherSoldierShotAttackPrefab = AssetBundleResources.getAbilityPrefab("Ability_011");
		tenArrowsShotAttackPrefab = AssetBundleResources.getAbilityPrefab("Ability_012");
		curseAttackPrefab = AssetBundleResources.getAbilityPrefab("Ability_013");
		poisonFogAttackPrefab = AssetBundleResources.getAbilityPrefab("Ability_014");
	}
	
	/// <summary>
	/// Each case pairs a prefab with the child point it spawns from. Several attacks share a point:
	/// TenArrowsShot and Curse both use the Ability_007 child, and PoisonFog uses Ability_002.
	/// </summary>
	public void specilAttack(SpecialAttackType _type) {
		Transform startPoint = null;
		Transform attacker = null;
		AbilityEffectController abilityEffectController = null;

		switch (_type) {
		case SpecialAttackType.Rock :
			startPoint = transform.FindChild("Ability_001");
			attacker = Instantiate(projectileRockPrefab, startPoint.position, Quaternion.identity) as Transform;
		break;
		case SpecialAttackType.Fire :
			startPoint = transform.FindChild("Ability_002");
			attacker = Instantiate(fireAttackPrefab, startPoint.position, Quaternion.identity) as Transform;
		break;
		case SpecialAttackType.ConcussiveShot :	// 기절 공격
			startPoint = transform.FindChild("Ability_003");
			attacker = Instantiate(projectileConcussiveShotPrefab, startPoint.position, Quaternion.identity) as Transform;
		break;
		case SpecialAttackType.Freeze :	// 빙결 공격
			startPoint = transform.FindChild("Ability_004");
			attacker = Instantiate(freezeAttackPrefab, startPoint.position, Quaternion.identity) as Transform;
		break;
		case SpecialAttackType.Mucus :	// 점착액 공격
			startPoint = transform.FindChild("Ability_005");
			attacker = Instantiate(mucusAttackPrefab, startPoint.position, Quaternion.identity) as Transform;
		break;
		case SpecialAttackType.Knock:	// 충격파 공격
			startPoint = transform.FindChild("Ability_006");
			attacker = Instantiate(shockAttackPrefab, startPoint.position, Quaternion.identity) as Transform;
		break;
		case SpecialAttackType.ReplyHP:	// 회복 공격
			startPoint = transform.FindChild("Ability_007");
			attacker = Instantiate(replyHPAttackPrefab, startPoint.position, Quaternion.identity) as Transform;
		break;
		case SpecialAttackType.PoisonShot: // 독 공격
			startPoint = transform.FindChild("Ability_008");
			attacker = Instantiate(poisonShotAttackPrefab, startPoint.position, Quaternion.identity) as Transform;
		break;		
		case SpecialAttackType.Invincible: // 무적화
			startPoint = transform.FindChild("Ability_009");
			attacker = Instantiate(invincibleAttackPrefab, startPoint.position, Quaternion.identity) as Transform;
		break;		
		case SpecialAttackType.Barrel: // 배럴 투척
			startPoint = transform.FindChild("Ability_010");
			attacker = Instantiate(meleeSoldierShotAttackPrefab, startPoint.position, Quaternion.identity) as Transform;
		break;		
		case SpecialAttackType.Gravel: // 자갈 투척
			startPoint = transform.FindChild("Ability_011");
			attacker = Instantiate(launcherSoldierShotAttackPrefab, startPoint.position, Quaternion.identity) as Transform;
		break;		
		case SpecialAttackType.TenArrowsShot: // 화살 연사
			startPoint = transform.FindChild("Ability_007");
			attacker = Instantiate(tenArrowsShotAttackPrefab, startPoint.position, Quaternion.identity) as Transform;
		break;		
		case SpecialAttackType.Curse: // 대지의 저주
			startPoint = transform.FindChild("Ability_007");
			attacker = Instantiate(curseAttackPrefab, startPoint.position, Quaternion.identity) as Transform;
		break;		
		case SpecialAttackType.PoisonFog: // 독 안개
			startPoint = transform.FindChild("Ability_002");
			attacker = Instantiate(poisonFogAttackPrefab, startPoint.position, Quaternion.identity) as Transform;
		break;
		}
		
		// 어빌리티 정보 가지고 오기.
		AbilityInfoObject abilitySetting = dbManager.abilitySettings[(int)_type] ;
		
		abilityEffectController = attacker.GetComponent<AbilityEffectController>();
		// The actor passed on is whichever one setPVPActor last stored, or null if it was never
		// called.
		abilityEffectController.setPVPActor(pvpAttackStartActor);
		
		// A buff setting gets one new level-1 BtBuff in a fresh list. Otherwise the buff's orders
		// are copied into a new list when the key exists; when it does not, nothing is attached
		// but the effect is still started.
		if(abilitySetting.isBuff)
		{
			BtBuff buffObj = new BtBuff(abilitySetting.buffId, 1) ;
			
			abilityEffectController.buffList = new List<BtBuff>();
			abilityEffectController.buffList.Add(buffObj) ;
		}
		else if( dbManager.buffDataTable.ContainsKey(abilitySetting.buffId) )
		{
			abilityEffectController.passOrderList = new List<BuffStaticInfoObject.Order>(dbManager.buffDataTable[abilitySetting.buffId].orders);
		}
		
		// Called last, once the actor and any buff or order data are set on the controller.
		abilityEffectController.abilityEffectSet();
	}

	/// <summary>
	/// Stores the actor that every effect spawned afterwards receives.
	/// </summary>
	public override void setPVPActor(AttackerMark actor) {
		this.pvpAttackStartActor = actor;
	}
	
	public void setRandomList( List<int> list ) {
	}
}
