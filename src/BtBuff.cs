/*
 * Runtime instance of a buff definition looked up by key in the runtime DatabaseManager. It holds
 * the level, remaining frames, per-ability values and cooldowns, and a BtTrigger built from the
 * definition's triggers with this buff as its condition. A keeper first attaches it with
 * setBuffKeeper. The lifecycle then runs onBuffAdded, repeated onBuffUpdate while timeElapsed
 * counts remainFrames down, and onBuffRemoved; reset recomputes the duration and shield values.
 * Enchant abilities make the buff create child buffs on keepers found around the master's actor,
 * adding or stripping them as a condition in arg02 changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BtBuff : BtTrigger.ICondition {
	public class PickUpData {
		public enumTarget target;
		public float	weight;
	}

	/// <summary>
	/// Values of buffExecuteState: reset returns it to BUFF_STARTED, and isDestroyed treats
	/// BUFF_DESTROYED as gone.
	/// </summary>
	public const int BUFF_STARTED = 0;
	public const int BUFF_UPDATE = 1;
	public const int BUFF_REMOVED = 2;
	public const int BUFF_DESTROYED = 3;

	/// <summary>
	/// Starts at 0, and the constructor sets it to 1 once the key is found.
	/// </summary>
	public float effectRange = 0;
	/// <summary>
	/// Added into the value carried by events from onTriggered, and used as shield capacity by
	/// Shield abilities whose arg03 names Passing.
	/// </summary>
	public float passingValue = 0;
	/// <summary>
	/// Frames left before expiry, set by reset and decreased by timeElapsed; nothing here clamps
	/// it, so it can go below zero.
	/// </summary>
	public int remainFrames { get; private set; }

	/// <summary>
	/// origin is the keeper the buff reports to and originBuff the buff it reports as; enchant
	/// children copy both, and notifyOrigin needs both to be non-null.
	/// </summary>
	public BtBuffKeeper origin;
	public BtBuff originBuff;
	public int buffExecuteState = BUFF_STARTED;

	BtTrigger buffTrigger;
	/// <summary>
	/// Built on the first checkBuffEnchant call that finds an Enchant ability, and not rebuilt
	/// afterwards.
	/// </summary>
	private List<EnchantInfo> enchantList;
	/// <summary>
	/// Maps an ability entry to the frames left on its cooldown; created on the first
	/// addAbilityCooldown call that has a positive cooldown.
	/// </summary>
	private Dictionary<BuffStaticInfoObject.Ability, int> abilityCDTable;
	public BuffStaticInfoObject data { get; private set; }
	/// <summary>
	/// Optional second source of level bonuses, set by setIncreaseData; getIncrease returns 0 while
	/// it is null.
	/// </summary>
	BuffStaticInfoObject increaseBuffData;
	int increaseBuffLevel;

	//------------------------------------------------------------------------------------------------------------------------------
	// 기본
	//------------------------------------------------------------------------------------------------------------------------------
	public BtBuff ( string key, int level ) {
		// When the key is unknown only a log line is written, and data, the trigger and the
		// ability value table stay null; getElement checks for the null data.
		if ( DatabaseManager.getRuntime().buffDataTable.ContainsKey( key ) == false ) {
			Debug.Log( "DatabaseManager has not define buff [" + key + "]" );
		}
		else {
			// Levels below 1 are raised to 1, so a level of 0 or -3 becomes 1.
			this.level = Mathf.Max( level, 1 );
			this.data = DatabaseManager.getRuntime().buffDataTable [key];
			this.buffTrigger = new BtTrigger( this.data.triggers, this );
			this.effectRange = 1;

			// One value holder per ability entry, keyed by the entry object itself; Dictionary.Add
			// throws if the same entry object appears twice in abilities.
			this.abilityDatas = new Dictionary<BuffStaticInfoObject.Ability, Ability>();
			for ( int i = 0; i < this.data.abilities.Length; ++i ) {
				this.abilityDatas.Add( this.data.abilities[ i ], new Ability() );
			}
		}
	}

	// DatabaseManager에 정의된 key
	public string key {
		get{ return this.data.key; }
	}

	// 버프 레벨
	public int level { get; private set; }

	// 버프를 받은 공간
	public BtBuffKeeper master { get; private set; }

	/// <summary>
	/// Topmost buff of an enchant chain. It is null on a buff created directly; an enchant child
	/// takes its parent's root, or the parent when that has none, so grandchildren still point at
	/// the first buff.
	/// </summary>
	public BtBuff enchantRoot { get; private set; }

	// 어빌리티 소유 체크
	public bool hasAbility( enumAbility ability ) {
		if ( ability == enumAbility.None ) { // 예외처리
			return false;
		}
		
		for ( int i = 0; i < this.data.abilities.Length; ++i ) {
			if ( ability == this.data.abilities[i].ability ) 
				return true;
		}

		return false;
	}

	// 카테고리 소유 체크
	public bool hasCategory( string category ) {
		return this.data.hasCategory( category );
	}

	// SPELL, HILL SPELL 포지션 관련 함수
	public bool hasAdaptCategory( string category ) {
		// Element categories are compared with the resolved element instead of the raw category
		// list, so a buff tagged ElementOrigin whose origin resolves to ElementFire answers true
		// for "ElementFire".
		if ( category == "ElementNone" ||
			 category == "ElementFire" || 
			 category == "ElementWater" || 
			 category == "ElementWood"
		) {
			return category == this.getElement();
		}
		return this.data.hasCategory( category );
	}

	/// <summary>
	/// Takes the first element tag in the order None, Fire, Water, Wood. ElementOrigin, no element
	/// tag or missing data all defer to the origin keeper's element, and fall back to ElementNone
	/// when there is no origin.
	/// </summary>
	public string getElement() {
		string element = String.Empty;

		if ( this.data == null ) {
			element = "ElementOrigin";
		}
		else if ( this.data.hasCategory( "ElementNone" ) == true ) {
			element = "ElementNone";
		} 
		else if ( this.data.hasCategory( "ElementFire" ) == true ) {
			element = "ElementFire";
		}
		else if ( this.data.hasCategory( "ElementWater" ) == true ) {
			element = "ElementWater";
		}
		else if ( this.data.hasCategory( "ElementWood" ) == true ) {
			element = "ElementWood";
		}
		else if ( this.data.hasCategory( "ElementOrigin" ) == true ) {
			element = "ElementOrigin";
		}
		else {
			element = "ElementOrigin";
		}

		if ( element == "ElementOrigin" ) {
			if ( this.origin != null ) {
				element = this.origin.getElement();
			}
			else {
				element = "ElementNone";
			}
		}

		return element;
	}

	// 어빌리티 데이터 획득
	public BuffStaticInfoObject.Ability[] getAbilities( enumAbility ability ) {
		// Returns null for None and an empty array when no entry matches; several entries of the
		// same ability are all returned, in definition order.
		if ( ability == enumAbility.None ) {
			return null;
		}

		List<BuffStaticInfoObject.Ability> list = new List<BuffStaticInfoObject.Ability>();
		
		for ( int i = 0; i < this.data.abilities.Length; ++i ) {
			if ( ability == this.data.abilities[i].ability ) {
				list.Add( this.data.abilities[i] );
			}
		}

		return list.ToArray();
	}

	public void notifyTrigger(BtTrigger.Notification notification) {
		this.buffTrigger.notify(notification);
	}

	// 버프가 리셋되니 duration이 새로 갱신된다.
	public void reset() {
		// The duration in seconds plus its level bonus is converted to frames through decimal and
		// truncated: duration 2.5, bonus 0.5 and a gameFrame of 30 give remainFrames 90.
		float duration = this.data.duration ;
		duration += this.getAddition(enumBuffLevel.duration) ;
		this.remainFrames = (int)( (decimal)duration * (decimal)PVPGameManager.gameFrame );

		// 어빌리티 리셋
		for ( int i = 0; i < this.data.abilities.Length; ++i ) {
			enumAbility ability = this.data.abilities[ i ].ability;
			switch ( ability ) {
				// Shield capacity restarts from passingValue when arg03 reads as the Passing name;
				// otherwise arg03 is parsed as a float with 0 as fallback. The ability_arg_03
				// level bonus is then added.
				case enumAbility.Shield:
					if ( BtConst.ToString( this.data.abilities[i].arg03 ) == enumRefTarget.Passing.ToString() ) {
						this.abilityDatas[ this.data.abilities[i] ].value01 = this.passingValue;
					}
					else {
						this.abilityDatas[ this.data.abilities[i] ].value01 = BtConst.ToFloat( this.data.abilities[i].arg03, 0 );
					}
					
					this.abilityDatas[ this.data.abilities[i] ].value01 += this.getAddition(enumBuffLevel.ability_arg_03);
					break;
			}
		}

		this.buffExecuteState = BtBuff.BUFF_STARTED;
		this.buffTrigger.reset();
	}

	// 버프 어빌리티 데이터
	public Ability getAbilityData( BuffStaticInfoObject.Ability ability ) {
		// Null when the entry object was not among this buff's abilities at construction.
		if ( this.abilityDatas.ContainsKey( ability ) == false ) {
			return null;
		}
		return this.abilityDatas[ability];
	}

	/// <summary>
	/// Takes over another instance's execution state and trigger arguments, leaving this buff's own
	/// data, level and timers untouched.
	/// </summary>
	public void replaceExtend( BtBuff target ) {
		this.buffExecuteState = target.buffExecuteState;
		this.buffTrigger.copyArg( target.buffTrigger );
	}

	// 시간이 지남에 따라 버프 지속 시간이 줄어든다
	public void timeElapsed(int deltaFrame) {
		this.remainFrames -= deltaFrame;
	}

	public void setBuffKeeper(BtBuffKeeper master) {
		this.master = master;
	}
	

	// 어빌리티 쿨타임 설정
	public void addAbilityCooldown( BuffStaticInfoObject.Ability ability ) {
		// Abilities with no positive cooldown never enter the table, so isAbilityCooldown stays
		// false for them.
		if ( ability.cooldown <= 0 ) {
			return;
		}
		
		if ( this.abilityCDTable == null ) {
			this.abilityCDTable = new Dictionary<BuffStaticInfoObject.Ability, int>();
		}

		// Seconds plus the ability_cooldown bonus are converted to frames: cooldown 1.5, bonus 0.5
		// and gameFrame 30 give 60 frames. Dictionary.Add throws if the ability is already in the
		// table.
		float cooldownFrame = ability.cooldown;
		if ( cooldownFrame != -1 ) {
			cooldownFrame += this.getAddition(enumBuffLevel.ability_cooldown);
			cooldownFrame = (float)((decimal)cooldownFrame * (decimal)PVPGameManager.gameFrame);
		}

		this.abilityCDTable.Add( ability, (int)cooldownFrame );
	}
	
	// 어빌리티 쿨타임 체크
	public bool isAbilityCooldown( BuffStaticInfoObject.Ability ability ) {
		if ( this.abilityCDTable == null ) {
			return false;
		}
		
		return this.abilityCDTable.ContainsKey( ability );
	}

	// 버프레벨별 증감 수치 계산
	public float getAddition( enumBuffLevel levelTarget ) {
		// Sum of the definition's level table at this buff's level and the bonus from the increase
		// data; it is 0 when neither contributes.
		float addition = 0;
		addition += this.data.getLevelTotalAmount( levelTarget, this.level );
		addition += this.getIncrease( levelTarget );
		return addition;
	}

	public void setIncreaseData( BuffStaticInfoObject increaseData, int increaseLevel ) {
		this.increaseBuffData = increaseData;
		this.increaseBuffLevel = increaseLevel;
	}
	
	public float getIncrease( enumBuffLevel levelTarget ) {
		if ( this.increaseBuffData == null ) {
			return 0;
		}
		return this.increaseBuffData.getAddition( levelTarget, this.increaseBuffLevel );
	}



	// 오리진(버프가 달아준 스킬 등) 에게 버프 어빌리티 발동을 알려준다
	public void notifyOrigin( enumCastType castType, enumCastTiming castTiming, BtEvent eventCache ) {
		// Reports only when origin, originBuff and the origin's actor exist and the timing equals
		// the definition's soulCastTiming; targets come from the event when one is given.
		if ( this.origin != null && this.originBuff != null && this.origin.actor != null
		&& castTiming == this.data.soulCastTiming ) {
			this.origin.actor.onBuffCast( this.originBuff, castType, this, this.master, this.data.soulCastEffect, this.data.soulCastEffectTarget, ( eventCache == null ) ? null : eventCache.currentTargets );
		}
	}

	public BtTrigger getTrigger() {
		return this.buffTrigger;
	}

	//------------------------------------------------------------------------------------------------------------------------------
	// 버프가 추가/삭제 되었을 때 Dino, House에 알려준다. (Dino가 버프 이펙트를 출력하게 함)
	//------------------------------------------------------------------------------------------------------------------------------
	public void onBuffAdded() {
		// master must already be set through setBuffKeeper, since master.actor is read with no
		// check on master itself.
		if ( this.master.actor != null ) {
			this.master.actor.onBuffAdded( this );
		}

		// The actor hook runs first, then the origin report and the global BuffAdded broadcast. A
		// first enchant pass follows, so children are placed in the same call.
		notifyOrigin( enumCastType.DurationStart, enumCastTiming.Duration, null );

		BtTrigger.BroadcastGlobal( new BtTrigger.Notification() {
			timing = enumTriggerTiming.BuffAdded,
            buff = this,
            buffKeeper = this.master
		} );
		
		this.checkBuffEnchant();
	}

    public void onBuffUpdate( int deltaFrame ) {
        if( this.master.actor != null ) {
			this.master.actor.onBuffUpdate( this );
		}

		// 어빌리티 쿨타임 갱신
		if ( this.abilityCDTable != null && this.abilityCDTable.Count > 0 ) {
			 // Keys are copied first because entries are removed inside the loop, and removing
			 // while enumerating the live key collection would throw.
			 BuffStaticInfoObject.Ability[] keys = new BuffStaticInfoObject.Ability[ this.abilityCDTable.Count ];
			 this.abilityCDTable.Keys.CopyTo( keys, 0 );
			 for ( int i = 0; i < keys.Length; ++i ) {
				// An entry of -1 is held indefinitely and never counts down.
				if ( this.abilityCDTable[ keys[i] ] == -1 ) {
					continue;
				}
				 
				this.abilityCDTable[ keys[i] ] -= deltaFrame;
				
				// Entries leave only after going below zero: 3 frames left with deltaFrame 3
				// leaves 0, so the ability stays on cooldown for one more update.
				if ( this.abilityCDTable[ keys[i] ] < 0 ) {
					this.abilityCDTable.Remove(keys[i]);
				}
			 }
		}

		// The trigger advances by the same deltaFrame, and then the enchants are re-evaluated.
		this.buffTrigger.updateTrigger( deltaFrame );
		
		this.checkBuffEnchant();
    }

	public void onBuffRemoved() {
		if ( this.master.actor != null ) {
			this.master.actor.onBuffRemoved( this );
		}

		notifyOrigin( enumCastType.DurationEnd, enumCastTiming.Duration, null );

		BtTrigger.BroadcastGlobal( new BtTrigger.Notification() {
			timing = enumTriggerTiming.BuffRemoved,
            buff = this,
            buffKeeper = this.master
		} );
		
		// After the BuffRemoved broadcast, the trigger is taken off the global registry.
		BtTrigger.UnregisterGlobal( this.buffTrigger );
		
		// 마무리
		if ( this.enchantList != null ) {
			for ( int i = 0; i < this.enchantList.Count; ++i ) {
				for ( int j = 0; j < this.enchantList[i].keyValueList.Count; ++j ) {
					this.enchantList[i].keyValueList[j].first.removeBuff( this.enchantList[i].keyValueList[j].second );
				}
				if ( this.enchantList[i].conditionSwitch == true ) {
					this.notifyOrigin( enumCastType.DurationEnd, enumCastTiming.Ability, null );
				}
				this.enchantList[ i ].keyValueList.Clear();
			}
		}
	}

	//------------------------------------------------------------------------------------------------------------------------------
	// 인챈트
	//------------------------------------------------------------------------------------------------------------------------------
	class EnchantInfo {
		/// <summary>
		/// ability is the Enchant entry, and target and enchantBuffKey come from its arg01 text.
		/// keyValueList pairs each targeted keeper with its own child buff, and conditionSwitch
		/// remembers the last condition state reported to the origin.
		/// </summary>
		public BuffStaticInfoObject.Ability ability;
		public enumTarget target;
		public string enchantBuffKey;
		public List<Pair<BtBuffKeeper, BtBuff>> keyValueList;
		public bool conditionSwitch;

		public EnchantInfo() {
			this.keyValueList = new List<Pair<BtBuffKeeper, BtBuff>>();
			this.conditionSwitch = false;
		}
	}

	/// <summary>
	/// Called from onBuffAdded and from every onBuffUpdate; it does nothing for buffs without an
	/// Enchant ability.
	/// </summary>
	private void checkBuffEnchant() {
		if ( hasAbility( enumAbility.Enchant ) ) {
			if ( this.enchantList == null ) {
				this.enchantList = new List<EnchantInfo>();

				for ( int i = 0; i < this.data.abilities.Length; ++i ) {
					if ( this.data.abilities[i].ability == enumAbility.Enchant ) {
						EnchantInfo enchantInfo = new EnchantInfo();
						enchantInfo.ability = this.data.abilities[i];
  						// arg01 is split at '/', so "A/B" gives target text A and child key B.
  						// With fewer than two parts both become null, and StringToEnum is given
  						// enumTarget.None as its fallback.
  						string[] targetAndKey = BtConst.ToString( this.data.abilities[i].arg01 ).Split( new char[] { '/' } );
						if ( targetAndKey.Length < 2 ) {
							targetAndKey = new string[ 2 ];
						}

						enchantInfo.target = ( enumTarget ) (int) BtConst.StringToEnum( typeof( enumTarget ), enumTarget.None, targetAndKey[0] );
						enchantInfo.enchantBuffKey = targetAndKey[1];
						this.enchantList.Add( enchantInfo );
					}
				}
			}

			for ( int i = 0; i < this.enchantList.Count; ++i ) {
				// Targets are found again on every pass from the master's actor, so the set of
				// keepers follows actors as they come and go.
				List<BtBuffKeeper> targets = BtConst.FindKeeperTargets( null, this.enchantList[i].target, this.master.actor );

				// 새로운 타겟에 인챈트 부여
				for ( int j = 0; j < targets.Count; ++j ) {
					BtBuffKeeper keeper = targets[j];
					// A keeper gets at most one child per enchant, created only when its actor
					// exists and accepts buffs; children share this buff's level, origin and
					// originBuff.
					if ( this.enchantList[i].keyValueList.Find( ( Pair<BtBuffKeeper, BtBuff> x ) => { return x.first == keeper; } ) == null 
						&& keeper.actor != null
						&& keeper.actor.isBuffActivatable() == true ) {
						BtBuff enchantBuff = new BtBuff( this.enchantList[i].enchantBuffKey, this.level );
						enchantBuff.enchantRoot = ( this.enchantRoot == null ) ? this : this.enchantRoot;
						enchantBuff.origin = this.origin;
						enchantBuff.originBuff = this.originBuff;
						this.enchantList[i].keyValueList.Add( new Pair<BtBuffKeeper, BtBuff>( keeper, enchantBuff ) );
					}
				}
				
				bool enchantTriggered = this.isEnchantTriggered( this.enchantList[i].ability );
				// Origin notifications follow the condition only when arg02 holds three parts.
				// conditionSwitch makes each change report once: start on false to true, end on
				// true to false.
				bool notifyTarget = (
					BtConst.ToString( this.enchantList[i].ability.arg02 ).Split( new char[] { '/' } ).Length >= 3
				);
				
				if ( enchantTriggered == true && notifyTarget == true && this.enchantList[i].conditionSwitch == false ) {
					this.enchantList[i].conditionSwitch = true;
					this.notifyOrigin( enumCastType.DurationStart, enumCastTiming.Ability, null );
				}
				else if ( enchantTriggered == false && notifyTarget == true && this.enchantList[i].conditionSwitch == true ) {
					this.enchantList[i].conditionSwitch = false;
					this.notifyOrigin( enumCastType.DurationEnd, enumCastTiming.Ability, null);
				}
				
				
				
				// Pairs whose keeper is null or no longer a target are dropped together with their
				// buff, and j steps back so the pair shifted into slot j is still checked.
				for ( int j = 0; j < this.enchantList[i].keyValueList.Count; ++j ) {
					if ( targets.Contains( this.enchantList[i].keyValueList[j].first ) == false || this.enchantList[i].keyValueList[j].first == null ) {
						if (this.enchantList[i].keyValueList[j].first != null)
						{
							this.enchantList[i].keyValueList[j].first.removeBuff( this.enchantList[i].keyValueList[j].second );
						}
						this.enchantList[i].keyValueList.RemoveAt( j );
						--j;
					}
					else if ( enchantTriggered == true  ) {
						Pair<BtBuffKeeper, BtBuff> pair = this.enchantList[i].keyValueList[j];
						if ( pair.first.getBuffCount( pair.second.key ) < pair.second.data.maxCoexist && pair.first.hasBuffObj( pair.second ) == false ) {
							pair.first.addBuff( pair.second );
						}
					}
					else if ( this.enchantList[i].keyValueList[j].first.hasBuffObj( this.enchantList[i].keyValueList[j].second )  == true ) {
						this.enchantList[i].keyValueList[j].first.removeBuff( this.enchantList[i].keyValueList[j].second );
					}
				}
			}
		}
	}

	private bool isEnchantTriggered( BuffStaticInfoObject.Ability enchant ) {
		if ( enchant.ability != enumAbility.Enchant ) {
			return false;
		}
		
		// arg02 "a/b/c" becomes a CheckProperty test with a, b, arg03 as a float, c, and arg04
		// with its ability_arg_04 bonus; fewer than three parts means the enchant always applies.
		string[] conditionArray = BtConst.ToString( enchant.arg02 ).Split( new char[] { '/' } );
		if ( conditionArray.Length < 3 ) {
			return true;
		}

		return BtTrigger.CheckProperty(this, conditionArray[0], conditionArray[1], 
			BtConst.ToFloat(enchant.arg03, 0f), conditionArray[2], enchant.arg04, enumBuffLevel.ability_arg_04, this.passingValue);
	}

	public float getPassingValue() {
		return this.passingValue;
	}

	public bool isDestroyed() {
		// Also counts as destroyed when the master's actor is gone or refuses buffs, whatever the
		// state value.
		return this.buffExecuteState == BtBuff.BUFF_DESTROYED || this.master.actor == null || this.master.actor.isBuffActivatable() == false;
	}

	public BtBuffKeeper.IActor getDependActor() {
        return this.master.actor ;
	}

	public BtBuff getEnchantRoot() {
		return this.enchantRoot;
	}

	public float getTriggerAddition(enumBuffLevel levelTarget) {
		return this.getAddition(levelTarget) ;
	}

	public void onTriggered(string group, BtTrigger.Notification passingNotification, float passingValue) {
		// Each order in the fired group becomes a queued event. It is sent from the origin keeper
		// when sendEventTarget is BuffOrigin and an origin exists, otherwise from the master.
		for ( int i = 0; i < this.data.orders.Length; ++i ) {
			if ( this.data.orders[i].group == group ) {
				BtBuffKeeper target;
				if ( this.data.sendEventTarget == enumTarget.BuffOrigin && this.origin != null ) {
					target = this.origin;
				}
				else {
					target = this.master;
				}

				BtEvent eventCache = BtEventManager.getRuntime().createEvent( target.eventSender, this.data.orders[i] );
				eventCache.addBuffLevel = this.level;
                eventCache.fromBuff = this;
                // The values add up: 5 passed by the trigger plus this buff's passingValue of 2
                // gives 7.
                eventCache.passingValue = passingValue + this.passingValue;
				eventCache.passingNotification = passingNotification;
				BtEventManager.getRuntime().addEventCache( eventCache );
			}
		}
	}

	// 연관 어빌리티 가져오기
	public static enumAnimation[] FindDependencyAnimations(string[] buffs) {
		// Returns an empty array when no database is available; otherwise it collects the distinct
		// animations of the listed buffs and of the buffs they lead to.
		DatabaseManager db = DatabaseManager.getRuntime();
		if ( db == null ) {
			return new enumAnimation[0];
		}

		List<enumAnimation> list = new List<enumAnimation>();
		for ( int i = 0; i < buffs.Length; ++i ) {
			findAnimations( buffs[i], list );
		}
		return list.ToArray();
	}

	/// <summary>
	/// Recurses into buffs added by AddBuff orders (key in arg01) and into enchant child keys
	/// (second part of arg01); unknown keys are skipped, and each animation is listed once.
	/// </summary>
	private static void findAnimations( string buff, List<enumAnimation> animeList ) {
		DatabaseManager db = DatabaseManager.getRuntime();
		if ( db == null || db.buffDataTable.ContainsKey( buff ) == false ) {
			return;
		}
		
		BuffStaticInfoObject buffBo = db.buffDataTable[ buff ];
		if ( buffBo.animation != enumAnimation.None && animeList.Contains( buffBo.animation ) == false ) {
			animeList.Add( buffBo.animation );
		}

		for ( int i = 0; i < buffBo.orders.Length; ++i ) {
			if ( buffBo.orders[i].type == enumOrder.AddBuff ) {
				findAnimations( BtConst.ToString( buffBo.orders[i].arg01 ), animeList );
			}
		}

		for ( int i = 0; i < buffBo.abilities.Length; ++i ) {
			if ( buffBo.abilities[i].ability == enumAbility.Enchant ) {
				string[] args = BtConst.ToString( buffBo.abilities[i].arg01 ).Split( new char[] { '/' } );
				if ( args.Length >= 2 ) {
					findAnimations( args[ 1 ], animeList );
				}
			} 
		}
	}

	//------------------------------------------------------------------------------------------------------------------------------
	// 어빌리티에서 가져온 값 보관
	//------------------------------------------------------------------------------------------------------------------------------
	
	private Dictionary<BuffStaticInfoObject.Ability, Ability> abilityDatas;

	/// <summary>
	/// Mutable per-instance value for one ability entry; in this class only Shield entries set
	/// value01, in reset.
	/// </summary>
	public class Ability {
		public float value01;
	}
}
