using LitJson;
using Spine;
using System;
using UnityEngine;

public interface IAminationController
{
	void pause();
	void playStunnedAnimation(bool isStunned);
	void playKnockedAnimation(bool isKnocked);

	void playAttackAnimation(enumAnimation _type);
	void playDeadAnimation(enumAnimation _type);
	void playRunAnimation(enumAnimation _type);
	void playIdleAnimation(enumAnimation _type);
	void playVictoryAnimation(enumAnimation _type);
	void playRestreatAfterDeadAnimation(enumAnimation _type);
	void playRetreatAnimation(enumAnimation _type);
	void playSkillAnimation(enumAnimation _type);
	void setAnimationSpeed(float speed);
}

public interface IArrackTarget{

	void setOnTargetHitDelegate(VoidDelegate target);
	void setOnTargetDeadDelegate(VoidDelegate target);
}

public interface IHitTarget{
	void onHit(int _damge, CreatHitFloatTextController.FloatTextType type);
}

public interface IMoveController
{
	void move();
	void moveToPostion(Vector3 target);
	void setMoveSpeed(float speed);
	void setMoveSpeedPercentage(float speed);

	void shockMoveBack(Vector3 targetPosition);
}

/// <summary>
/// The first argument is always the GameObject that raised the callback.
/// </summary>
public delegate void VoidDelegate(GameObject go);
public delegate void BoolDelegate(GameObject go, bool state);
public delegate void IntDelegate(GameObject go, int id);
public delegate void FloatDelegate(GameObject go, float delta);
public delegate void VectorDelegate(GameObject go, Vector2 delta);
public delegate void StringDelegate(GameObject go, string text);
public delegate void ObjectDelegate(GameObject go, GameObject draggedObject);
public delegate void KeyCodeDelegate(GameObject go, KeyCode key);
public delegate void DeepPressDelegate(GameObject go, float pressure);
public delegate void TargetHighLightDelegate(TargetHighLight highLight);

/// <summary>
/// Values are implicit from 0 (walk) to 8 (pause), so inserting one renumbers every later state.
/// </summary>
public enum AttackerAnimationState : int
{
	walk = 0,
	attack,
	idle,
	skill,
	dead,
	deadRetreat,
	retreat,
	victory,
	pause,
};

/// <summary>
/// Values are implicit, so an insertion shifts every later effect, e.g. Curse_BtIteam is 34 now.
/// </summary>
public enum enumAnimation : int
{
	None = 0,
	Freeze,
	Poison,
	Mucus,
	Dizzy,
	Dizzy_01,
	Dizzy_02,
	Dizzy_03,
	Curse,
	Curse_01,
	Curse_02,
	Curse_03,
	Fury_01,
	Fury_02,
	Fury_03,
	Fury_04,
	Speed_01,
	Speed_02,
	Invincible,
	Invincible_01,
	Invincible_02,
	Invincible_03,
	DinoShield,
	AbsorbDamage_01,
	AbsorbDamage_02,
	AbsorbDamage_03,
	SlitHouse_01,
	SlitHouse_02,
	SlitHouse_03,
	Speed_BtIteam,
	Fury_Soldier_BtIteam,
	Fury_Dino_BtIteam,
	WatergunHit,
	DestroyArmour,
	Curse_BtIteam,
};

public enum enumAbility
{
	None = 0,
	Stunned,			// 碰撞
	ChangeMoveSpeed,	// 改變速度乘數
	ChangeAtkSpeed,		// 改變速度乘數	
	ChangeAtkPower,		// 改變攻擊力乘數
	ChangeElementRate,	// 改變屬性比率
	ChangeElement,		// 改變屬性
	Invalid,			// 使特技失效
	Resist,				// 免疫特技
	Ignore,				// 無視減免特技
	Enchant,			// 產生附魔
	ShareDamage,		// 分擔傷害
	ShareHeal,			// 分擔治療
	Increase,			// 增幅特技
	Shield,				// 屏障
	PickUp,				// 尋物

};

public enum enumBuffAccording
{
	None = 0,
	Serial,			//依照序號
	Category,		//依照分類
	Ability,		//依照能力
};

public enum enumBuffLevel : int
{
	None = 0,
	duration,
	ability_probability,
	ability_cooldown,
	ability_arg_01,
	ability_arg_02,
	ability_arg_03,
	ability_arg_04,
	trigger_cooldown,
	trigger_arg_01,
	trigger_arg_02,
	trigger_arg_03,
	trigger_arg_04,
	order_ref_rate,
	order_ref_const,
	order_arg_01,
	order_arg_02,
};

	
public enum enumCastEffect
{
	None = 0,
	AtkUp,	//攻擊力上升
	AtkDown,	//攻擊力下降
	SpeedUp,	//移動速度上升
	SlowDown,	//移動速度下降
	CriticalHit, //必擊
	Cleanse, //淨化
	Thorns, //反彈
	Reduce, //減免
	Cancel, //驅散
};

public enum enumCastTiming
{
	None = 0,
	Event,
	Ability,
	Duration,
};
public enum enumCastType
{
	Moment = 0,
	DurationStart,
	DurationEnd,
};
public enum enumComparison
{
	Greater = 0,
	Less,
	Equal,
	GreaterEqual,
	LessEqual,
	NotEqual
};

/// <summary>
/// Values 1 to 25 match enumTarget, but 26 to 30 do not: 26 is BlueBall here and Dino in
/// enumTarget, so a cast is only valid up to Warrior.
/// </summary>
public enum enumCreation
{
	None = 0,
	Recruit = 1,
	Axe = 2,
	Shield = 3,
	StrongShield = 4,
	Bomb = 5,
	Monk = 6,
	SeasonedMonk = 7,
	Priest = 8,
	SeasonedPriest = 9,
	Spear = 10,
	StrongSpear = 11,
	Barbarian = 12,
	Striker = 13,
	Rogue = 14,
	Armor = 15,
	Boulder = 16,
	Curse = 17,
	Inspire = 18,
	Shark = 19,
	Crab = 20,
	Blister = 21,
	Grunt = 22,
	Watergun = 23,
	Soullink = 24,
	Warrior = 25,
	BlueBall = 26,
	RedBall = 27,
	Time = 28,
	AngerPoint = 29,
	CharmPoint = 30,
};

/// <summary>
/// Replace is 0, so an unset value means Replace.
/// </summary>
public enum enumDuplicate
{
	Replace = 0,		// 替換 (新的蓋過舊的)
	NotReplace,			// 不替換 (舊的在時不得新增)
	Coexist,			// 共存 (兩個同時存在);
};

public enum enumElementAdvantage
{
	Increase = 0,	// 屬性是增加的
	Decrease,		// 屬性是減少的
};

public enum enumElementRelation
{
	None = 0,			//無屬性關係
	Strong,				//無屬性 對 有屬性
	Weak,				//無屬性 被 有屬性
	StrongNone,			//強屬性剋 無屬相
	WeakNone,			//弱屬性剋 無屬相
};

public enum enumElementTarget
{
	Attack = 0,	//攻擊者
	Hit,	//受擊者
};

public enum enumLogic
{
	And = 0,
	Or,
};

public enum enumOrder
{
	None = 0,
	Damage,			//造成傷害
	ForceDamage,	//強制傷害
	Heal,			//治療
	ForceHeal,		//強制治療
	Knock,			//擊飛
	AddBuff,		//施加特技
	RemoveBuff,		//驅散特技
	Robbers,		//劫財
	Create,			//召喚
};

public enum enumTriggerTiming
{
	None = 0,		//無觸發時機
	BuffAdded,		//特技被加上時(僅檢查一次)
	BuffRemoved,	//特技被移除時(僅檢查一次)
	Period,			//參考離上次觸發的的時間(週期一秒的)
	Dying,			//當瀕死時(僅檢查一次)
	Death,			//當死亡時(僅檢查一次)
	Event,			//當公告事件時
	OnDamaged,		//當被傷害時
	OnForceDamaged,	//當被強制傷害時
	OnHealed,		//當被治療時
	OnForceHealed,	//當被強制治療時
	OnRobbed,		//當被劫財時
	Summon,			//當發動議會時
	Retreat,		//當撤退時
	Property,		//當屬性改變時
	ActiveSkill,	//當主動技發動時
	HasBuff,		//有特技時
};

public enum enumRefArg
{
	None = 0,
	ATK,	//目標的攻擊力
	HP,		//目標的生命值
	MaxHP,	//目標的最大生命值
	Gold,	//資源持有數
	HPRatio,	//搶奪者與被搶奪者的生命比
	APRatio,	//搶奪者與被搶奪者的防禦比
	SP,			//特殊能力值
	Count,		//敵人數(FightingHouse 身上算, 其他看發動者)
	MaxHouseNumber,
	Time,
	BuffLevel,		//特技的等級(找到buff時)
	BuffCoexist,	//特技的共存數(找到buff時)
};

public enum enumRefTarget
{
	None = 0,
	Sender,	//參考(議會發動議會的(GetTarget)
	Receiver,	//參考(GetTarget 時的this)
	Passing,  //參考(OnTriggerEnter/Exit 時的object)
};
	
public enum enumTarget
{
	None = 0,
	Recruit = 1,
	Axe = 2,
	Shield = 3,
	StrongShield = 4,
	Bomb = 5,
	Monk = 6,
	SeasonedMonk = 7,
	Priest = 8,
	SeasonedPriest = 9,
	Spear = 10,
	StrongSpear = 11,
	Barbarian = 12,
	Striker = 13,
	Rogue = 14,
	Armor = 15,
	Boulder = 16,
	Curse = 17,
	Inspire = 18,
	Shark = 19,
	Crab = 20,
	Blister = 21,
	Grunt = 22,
	Watergun = 23,
	Soullink = 24,
	Warrior = 25,
	/// <summary>
	/// Dino is 26, numbered on from Warrior, so adding a soldier above it renumbers every group
	/// target below.
	/// </summary>
	Dino,
	MeleeSoldier,
	RangeSoldier,
	AllSoldier,
	AllActiveSoldier,
	AllHouse,
	LowestHpSoldier,
	SpecialStateSoldier,
	SoulLinkSoldier,
	Self,
	Current,
	Offence,
	Defence,
	FightingHouse,
	FirstHouse,
	SecondHouse,
	PreviousHouse,
	EnchantRoot,
	EventSender,
	EventCurrent,
	BuffMaster,
	BuffOrigin,

	/// <summary>
	/// Each rider value is 1000 plus its soldier's value: RecruitRider 1001, ShieldRider 1003,
	/// BombRider 1005, and InspireRider 1018.
	/// </summary>
	RecruitRider = 1001,
	AxeRider,
	ShieldRider,
	BombRider = 1005,
	MonkRider,
	PriestRider = 1008,
	SpearRider = 1010,
	BarbarianRider = 1012,
	StrikerRider,
	RogueRider,
	ArmorRider,
	BoulderRider,
	CurseRider,
	InspireRider,
};


/// <summary>
/// 狀態機狀態
/// </summary>
public enum FSMStateID :int
{
	NullStateID = 0,
	Idle = 1,
	Preview,
	Processing,
	Collecting,
	Confirm,
	Restrict,
	Locked,
	Upcoming,
	OnAccounting,
	OnFinished,
};


/// <summary>
/// UI轉換
/// </summary>
public enum UITransition : int
{
	NullTransition = 0,
	DragVillager = 1,
	DropVillagerDone,
	DropVillagerFail,
	WorkDone,
	CollectingDone,
	ClearWorkArea,
	Unlock,
};

/// <summary>
/// 送否轉換
/// </summary>
public enum ResponseResult :int
{
	/// <summary>
	/// None is -1, so default(ResponseResult), which is 0, reads as Cancel and not None.
	/// </summary>
	None = -1,
	Cancel = 0,
	Confirm = 1,
	Success = 2,
	GotoShop = 3,
};

/// <summary>
/// SpecialAttack 送否浮條發動技能
/// </summary>
public enum SpecialAttackType : int
{
	/// <summary>
	/// Starts at 1, so 0 is not a member. EndEnum is 15, one past PoisonFog.
	/// </summary>
	Rock = 1,
	Fire,
	ConcussiveShot,
	Freeze,
	Mucus,
	Knock,
	ReplyHP,
	PoisonShot,
	Invincible,//9
	Barrel,//10
	Gravel,
	TenArrowsShot,//12
	Curse,
	PoisonFog,//14
	EndEnum,
};

/// <summary>
/// Shares names with SpecialAttackType, but the values only line up to TenArrowsShot (12). Curse is
/// 21 here and 13 there.
/// </summary>
public enum DamageType : int
{
	Normal = 0,
	Rock,
	Fire,
	Dizzy,
	Freeze,
	Mucus,
	Shock,
	Violent,
	PoisonShot,
	Invincible,
	Barrel,
	Gravel,
	TenArrowsShot,
	CleanUp,
	DefenceAttack,
	AddAttackSpeed,
	AddAttack,
	DivertDamageToDino,
	DamageIncrease,
	RobberyBuff,
	Robbery,
	Curse,
	Encourage,
};
/// <summary>
/// element attribute
/// </summary>
public enum Element : int
{
	none = 0,
	fire = 1,
	wood = 2,
	water = 3,
};

/// <summary>
/// HouseType
/// </summary>
public enum HouseType : int
{
	/// <summary>
	/// Starts at 1, so 0 is not a house. The blank lines only group the list, and HealingShrine is
	/// 14.
	/// </summary>
	voodooTower = 1,
	arrowTower,
	eggTower,
	wall,
	evoWorkshop,

	space,
	dinoZoo,
	totem,
	watchtower,
	barrack,

	farmhouse,
	gatheringCamp,
	apiary,
	HealingShrine,

	// No house the server sends has these numbers; older checks still name them.
	well, thatch, cage, incarceration, arrowTowerPersp,
};
/// <summary>
/// ActorType
/// </summary>
public enum ActorType : int
{
	Normal = 0,
	Dino,
	Soldier,
	House,
	EnemyPeople,
	BattleItem,
	Projectile
};
/// <summary>
/// SpecialAttack 送送浮條發動技能
/// </summary>
public enum DinoSpecialAttackType : int
{
	//消除作用
	Cleanup_101 = 101,
	Cleanup_102 = 102,
	//恢復作用
	//恢復目前恐龍的HP
	TherapyDino_103 = 103,
	TherapyDino_104 = 104,
	TherapyDino_105 = 105,
	//恢復所有恐龍的HP
	TherapyAll_106 = 106,
	TherapyAll_107 = 107,
	//恢復士兵那的HP
	TherapySoldier_108 = 108,
	TherapySoldier_109 = 109,
	TherapySoldier_110 = 110,
	//狂怒作用
	Violent_111 = 111,
	Violent_112 = 112,
	Violent_113 = 113,
	//攻速提昇
	AtkSpeedUp_114 = 114,
	AtkSpeedUp_115 = 115,
	//攻擊力下降
	AtkShutDown_116 = 116,
	AtkShutDown_117 = 117,
	AtkShutDown_118 = 118,
	Violent_119 = 119,
	//無敵
	DinoShield_120 = 120,
	Invincible_121 = 121,
	//拆屋
	OneThumpHit_122 = 122,
	OneThumpHit_123 = 123,
	OneThumpHit_124 = 124,
	//詛咒
	HouseCurse_125 = 125,
	HouseCurse_126 = 126,
	HouseCurse_127 = 127,

}
/// <summary>
/// 發動熱開技能狀態id
/// </summary>
public enum PvpModeSet : int
{
	/// <summary>
	/// 0單機
	/// </summary>
	PvE = 0,
	/// <summary>
	/// 1進攻
	/// </summary>
	raid,
	/// <summary>
	/// 2排名戰
	/// </summary>
	rank,
	/// <summary>
	/// 進攻戰 復仇
	/// </summary>
	raidRevenge,
	/// <summary>
	/// 排名戰 復仇
	/// </summary>
	rankRevenge,
	/// <summary>
	/// 進攻戰 再試一次
	/// </summary>
	raidTryAgain,
	/// <summary>
	/// 排名戰 再試一次
	/// </summary>
	rankTryAgain,
	/// <summary>
	/// 7練習模式(測試)
	/// </summary>
	practice,
	/// <summary>
	/// 8Vs好友
	/// </summary>
	vsfriend,
	/// <summary>
	/// 觀看影片
	/// </summary>
	replay,
	/// <summary>
	/// 公會戰
	/// </summary>
	nationWar,
	/// <summary>
	/// dummyPVP is 11 and EndEnum is 12. New modes go before EndEnum to keep it the upper bound.
	/// </summary>
	dummyPVP,

	EndEnum,
};
/// <summary>
/// 發動熱開技能狀態id
/// </summary>
public enum ProtectionStateID : int
{
	/// <summary>
	/// 空
	/// </summary>
	NullProtection = 0,
	/// <summary>
	/// 進攻保護
	/// </summary>
	RaidProtection,
	/// <summary>
	/// 排名戰保護
	/// </summary>
	RankProtection,
	/// <summary>
	/// 兩者保護
	/// </summary>
	DoubleProtection,
	/// <summary>
	/// 跨年活動保護
	/// </summary>
	AnkyProtection,
};

/// <summary>
/// 村子失落資源類別
/// </summary>
public enum ResourceType : int
{
	/// <summary>
	/// None is 0, so an unset field reads as no resource.
	/// </summary>
	None = 0,
	Coin,
	SoulGem,
};

/// <summary>
/// 恐龍的分類
/// </summary>
public enum DinoFilterType : int
{
	inZoo = 0,//在動物園裡
	notInZoo,//不在動物園裡
	notLocked,//有解鎖的
	undiscoverying,//沒解鎖的
	unequipped,//未裝備的
	notInHOC,//沒在hoc
	notSoulLevelLocked,//解鎖的
	soulExpCouldObtain,//可填充魂系統經驗的Dino
	notExpAndSoulDino,//不是魂系統裡的經驗球和空棺材Dino
};
/// <summary>
/// 恐龍技能類型
/// </summary>
public enum DinoSkinSkillType : int
{
	/// <summary>
	/// Starts at 1, so 0 is not a skill type.
	/// </summary>
	HP =1,
	ATK,
}
/// <summary>
/// Discover 技能類型
/// </summary>
public enum DiscoverBuffSet : int
{
	None = 0,
	ExpUp,
	RuneOfAttackUp,
	RuneOfClawUp,
	RuneOfScaleUp,
	RuneOfShieldUp,
	SoulDinoDouble,
	SoulgemUp,
	TimeDown,
};
/// <summary>
/// 公會有投身聯盟才能開啟此技能
/// </summary>
public enum GuildSkillList : int
{
	/// <summary>
	/// Starts at 1, so Blueball is 18 and NumberOfSkills is 19, one past the last skill rather than
	/// a count.
	/// </summary>
	Population = 1,
	InvestEffect,
	CoinCollection,
	SummonPoint,
	Exploring,
	EvoItemDiscount,
	RuneCraftingDiscount,
	UpgradeHouseDiscount,
	VoodooTowerStrengthen,
	ArrowTowerStrengthen,
	EggTowerStrengthen,
	WallStrengthen,
	DinoAtk,
	DinoHp,
	SoilderAtk,
	SoilderDef,
	Redball,
	Blueball,
	NumberOfSkills,
};
/// <summary>
/// 公會建築技能分類
/// </summary>
public enum GuildBuildingClassify : int
{
	GuildSkill = 1,
	TribalSkill,
	TribalCombatSkill,
	DinoCombatSkill,
};
/// <summary>
/// 公會成員身分
/// </summary>
public enum GuildIdentity:int{
	/// <summary>
	/// Leader is 1, so 0 is neither identity.
	/// </summary>
	Leader = 1,
	Member,
}

public interface ISkeletonAnimation {

	event UpdateBonesDelegate UpdateLocal;
	event UpdateBonesDelegate UpdateWorld;
	event UpdateBonesDelegate UpdateComplete;

	void LateUpdate();
	Skeleton Skeleton { get; }
}
/// <summary>
/// Updates the bones delegate.
/// </summary>
public delegate void UpdateBonesDelegate (SkeletonRenderer skeletonRenderer);

internal interface IStorePage
{
	void initialize(StoreDialog storeDialog);
	void setEvent(StoreEventDynamicInfoObejct dynamicInfo);
	void updateInfo();
}

/// <summary>
/// Holds only the end point and two control points. The start point comes from outside this struct.
/// </summary>
public struct ccBezierConfig {
	public Vector3 endPoint;
	public Vector3 controlPoint_1;
	public Vector3 controlPoint_2;
};
/// <summary>
/// Cocos2dx中的坐标类型
/// </summary>
public enum CCCoordinate{
	Local,
	World,
	Transform
};

public interface IAdWrapper
{
	event System.Action onStartEvent;
	event System.Action onEndedEvent;

	void init();
	bool isReady();
	void playAd();
	void destroy();
}
