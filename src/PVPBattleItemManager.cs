/*
 * Holds the player's battle item slots and turns their use into ability objects aimed at the PVP
 * dino. initialize stores the slot item IDs and gives each filled slot its icon and hit target.
 * useBattleIteam consumes a slot and spawns the item's ability prefab. createBattleItem spawns a
 * creation effect and adds anger or charm points. initialize must run first, since both spawning
 * methods use the dino and managers it caches.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPBattleItemManager : MonoBehaviour {
	
	private PVPDino dino;
	private DatabaseManager dbManager;
	private PVPGameManager pvpGameManager;

	public List<BattleItemEffectStartMaker> battleItemEffectStartMakerList = new List<BattleItemEffectStartMaker>();

	public List<int> battleIteamList = new List<int>();
	public List<int> createSoldierID = new List<int>();

	public int createCharmPoint;
	public int createAngerPoint;
	public int useBattleItemTimes;

	private string createBallAbility = "Ability/BattleIteamAbility/BattleIteamAbility_CreateDinoPoint";
	private string createSoldierAbility = "Ability/BattleIteamAbility/BattleIteamAbility_CreateSoldier";
	private string createTimeAbility = "Ability/BattleIteamAbility/BattleIteamAbility_CreateTime";
	private string createAngerPointAbility = "Ability/BattleIteamAbility/BattleIteamAbility_CreateAngerPoint";
	private string createCharmPointAbility = "Ability/BattleIteamAbility/BattleIteamAbility_CreateCharmPoint";

	public void initialize(List<int> iteamList)
	{
		dbManager = DatabaseManager.getRuntime ();
		pvpGameManager = PVPGameManager.getRuntime();
		dino = PVPGameManager.getRuntime().pvpDinoCreateManager.pvpDino;

		// Appends rather than replaces, so index i matches battleItemEffectStartMakerList index i
		// only when the list starts empty; the maker list needs at least as many entries.
		battleIteamList.AddRange(iteamList);

		// 动态更换battle iteam的图片
		SpriteSheet _spriteSheet = new SpriteSheet("UI/MenuDialog/Textures/BattleItem");

		for( int i=0; i<battleIteamList.Count; i++ ) 
		{
			int _iteamID = battleIteamList[i];
			if( _iteamID > 0 )
			{
				Sprite _sp = _spriteSheet.get( _iteamID.ToString() );
				battleItemEffectStartMakerList[i].setIcon( _sp );
				battleItemEffectStartMakerList[i].hitTarget = dino.battleItemShowPosition;
			}
		}
	}

	public void useBattleIteam(int iteamID) // 已经用完的endItemState传-1进来
	{

		// iteamID is a 1-based slot number; only slots 1 to 3 are accepted.
		if(iteamID < 1 || iteamID > 3) return;

		int _iteamID = battleIteamList[iteamID-1];

		if(_iteamID < 0) return;
		
		// Marking the slot -1 makes any later call for it return at the check above, so each item
		// is used once.
		battleIteamList[iteamID-1] = -1;

		battleItemEffectStartMakerList[iteamID-1].makeEvent();

		AbilityInfoObject _abilityInfoObject = useIteamIDGetAbilityInfoObject(_iteamID);

		// The prefab path is built from the ability's componentID; the ability is found from the
		// item's parameter rounded to the nearest integer.
		Transform _battleIteamCarrier = Resources.Load<Transform>("Ability/BattleIteamAbility/BattleIteamAbility_"+_abilityInfoObject.componentID);
		Transform _battleIteamCarrierClone = (Transform)Instantiate (_battleIteamCarrier);
		AbilityEffectController _abilityEffectController = _battleIteamCarrierClone.GetComponent<AbilityEffectController>();
        _abilityEffectController.setPVPActor(new AttackerMark( ActorType.Dino, dino));

		// Buff abilities get a single new BtBuff for buffId; other abilities copy the order list
		// of the buff table entry with that ID, if one exists.
		if(_abilityInfoObject.isBuff == true) 
		{           
			BtBuff buff = new BtBuff( _abilityInfoObject.buffId, 1 );
			_abilityEffectController.buffList = new List<BtBuff> ();
			_abilityEffectController.buffList.Add (buff);
		} 
		else if(DatabaseManager.getRuntime().buffDataTable.ContainsKey( _abilityInfoObject.buffId )) 
		{
			_abilityEffectController.passOrderList = new List<BuffStaticInfoObject.Order>( DatabaseManager.getRuntime().buffDataTable[_abilityInfoObject.buffId].orders );
		}

		useBattleItemTimes++;
	}

    /// <summary>
    /// Returns the item ID stored in the 1-based slot, or -1 once it has been used.
    /// </summary>
    public int getBattleIteamStep(int id)
    {
        return battleIteamList[id-1];
    }

	private AbilityInfoObject useIteamIDGetAbilityInfoObject(int iteamID)
	{
		
		ItemStaticInfoObject _itemStaticInfoObject = dbManager.itemSettings[iteamID];
		AbilityInfoObject _abilityInfoObject = dbManager.abilitySettings[(Mathf.RoundToInt(_itemStaticInfoObject.parameter))];
		
		return _abilityInfoObject;
	}

	// 创造战斗道具的方法
	#region 创造战斗道具的方法
	public void createBattleItem(enumCreation type, int count)
	{
		Transform _battleIteamCarrier = null;

		// 根据类型将得到的战斗道具的种类传入
		switch (type) 	
		{
		case enumCreation.RedBall:
			_battleIteamCarrier = Resources.Load<Transform>(createBallAbility);
			// Balls convert count into points at a per-ball rate: a rate of 5 and a count of 3 add
			// 15 anger points. Time adds no points, and the totals go to the manager held by
			// pvpGameManager.
			pvpGameManager.pvpBattleItemManager.createAngerPoint += pvpGameManager.oneAngryPointGetPoint * count;
			break;
		case enumCreation.BlueBall:
			_battleIteamCarrier = Resources.Load<Transform>(createBallAbility);
			pvpGameManager.pvpBattleItemManager.createCharmPoint += pvpGameManager.oneCharmPointGetPoint * count;
			break;
		case enumCreation.Time:
			_battleIteamCarrier = Resources.Load<Transform>(createTimeAbility);
			break;
		case enumCreation.AngerPoint:
			_battleIteamCarrier = Resources.Load<Transform>(createAngerPointAbility);
			pvpGameManager.pvpBattleItemManager.createAngerPoint += count;
			break;
		case enumCreation.CharmPoint:
			_battleIteamCarrier = Resources.Load<Transform>(createCharmPointAbility);
			pvpGameManager.pvpBattleItemManager.createCharmPoint += count;
			break;
		case enumCreation.Recruit:
		case enumCreation.Axe:
		case enumCreation.Shield:
		case enumCreation.StrongShield:
		case enumCreation.Bomb:
		case enumCreation.Monk:
		case enumCreation.Priest:
		case enumCreation.Spear:
		case enumCreation.Barbarian:
		case enumCreation.Striker:
		case enumCreation.Rogue:
		case enumCreation.Armor:
		case enumCreation.Boulder:
		case enumCreation.Curse:
		case enumCreation.Inspire:
		case enumCreation.Shark:
		case enumCreation.Crab:
		case enumCreation.Blister:
		case enumCreation.Grunt:
		case enumCreation.Watergun:
		case enumCreation.Soullink:
		case enumCreation.Warrior:
			// Every soldier type shares one creation prefab; the type itself reaches it through
			// setCreateItemType below.
			_battleIteamCarrier = Resources.Load<Transform>(createSoldierAbility);
			break;
		}

		// 获取战斗道具的击中点Transform
		Transform _dino_battleItemShowPoint = dino.transform.FindChild("BattleIteamPoint").transform;

		// 获取战斗道具的载体
		Transform _battleIteamCarrierClone = (Transform)Instantiate (_battleIteamCarrier);
		// DontRequireReceiver lets the message pass without error when no component on the clone
		// handles setHitTarget.
		_battleIteamCarrierClone.SendMessage ("setHitTarget", _dino_battleItemShowPoint, SendMessageOptions.DontRequireReceiver);
		_battleIteamCarrierClone.GetComponent<BattleItemCreater>().setCreateItemCount(count);
		_battleIteamCarrierClone.GetComponent<BattleItemCreater>().setCreateItemType(type);
	}
	#endregion
}
