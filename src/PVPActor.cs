/*
 * Base behaviour for a PVP combatant. It owns a BtBuffKeeper and implements both the buff-system
 * actor interface and the event-sender interface, so the buff engine can find targets, deliver
 * damage, heals, knockback and buffs, and read elements through it. init must run first because it
 * creates the buff keeper that nearly every other method reads. After that, onGamePlayUpDate is
 * driven once per fixed game frame: it steps the Spine skeleton by hand, then either slides the
 * actor during a knockback or refreshes the stun flag and the element icon. Buff callbacks create
 * and destroy one visual effect per buff key. Damage and heal callbacks pass whole-number amounts
 * to HPController, and the last damaging event is kept so the death and dying broadcasts can carry
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPActor : MonoBehaviour, BtBuffKeeper.IActor, BtEvent.ISender
{
    public HPController hpController;
    public SkeletonFixedAnimation sAnim;
    public ActorType actorType;
    public AttackerMark attackerMark;
    public BtBuffKeeper buffKeeper;
    public AttackController attackController;
    public CreatHitFloatTextController counteractShow;
    public GameObject counteractShowTraget;
    /// <summary>
    /// The string form of the starting element, using the same names that
    /// swithEnumElementAndBuffCountElement produces. setStartElement writes it and
    /// getPrimaryElement returns it.
    /// </summary>
    public string startElement = "ElementNone";
    public float dps;
    /// <summary>
    /// Buff multiplier on attack power. getBuffAttackRate overwrites it from the buff keeper each
    /// time getFinalDPS or getATK is called, so between those calls it holds the last value read.
    /// </summary>
    public float dpsIncreaseRate = 1f;
    protected float atkAnimationRate = 1f;
    public float animationSpeed = 1f;
    public float moveSpeed = 1f;
    public bool isStunned;
    public bool isKnocked;
    protected float knockedTime;
    protected float knockedDistance;
    /// <summary>
    /// Counts elapsed game frames of the current knockback. onKnocked resets it to zero and
    /// onGamePlayUpDate increments it by one per frame.
    /// </summary>
    protected float knockedTimer;
    /// <summary>
    /// The four callback lists are run by delegateListUse, with this actor's GameObject as the
    /// argument. Only the dead list is cleared after it fires, so dead callbacks run once while the
    /// others run on every event.
    /// </summary>
    public DelegateList<VoidDelegate> onHitDelegateList = new DelegateList<VoidDelegate>();
    public DelegateList<VoidDelegate> onDeadDelegateList = new DelegateList<VoidDelegate>();
    public DelegateList<VoidDelegate> onAttackDelegateList = new DelegateList<VoidDelegate>();
    public DelegateList<VoidDelegate> onDestroyDelegateList = new DelegateList<VoidDelegate>();
    public HPElementIcon hpElementIcon;
    public PVPActor attackTarget;
    /// <summary>
    /// The event stored by setPassingData and handed back unchanged by getPassingData.
    /// </summary>
    private BtEvent passingEvent;
    /// <summary>
    /// Root buffs whose casts should show a text on each affected actor. onBuffCast ignores every
    /// cast whose root buff is not in this list.
    /// </summary>
    public List<BtBuff> dionSoulBuff = new List<BtBuff>();
    protected IAminationController aminationC;
    public IMoveController moveController;

    /// <summary>
    /// Absolute HP, not a ratio. It delegates to the virtual getHP, so a subclass override changes
    /// this value too.
    /// </summary>
    public float hp
    {
        get
        {
            return getHP();
        }
    }

    public float maxHp
    {
        get
        {
            return getMaxHP();
        }
    }

    /// <summary>
    /// Only makes the GameObject names of spawned effects unique. It is never decremented when
    /// effects are removed.
    /// </summary>
    private int effectCount;
    /// <summary>
    /// A buff keeper is created for every actor type. Projectiles skip the skeleton and
    /// animation-controller lookup, so for them sAnim and aminationC stay as they were, usually
    /// null, and the per-frame skeleton step and sendAnimationType do nothing.
    /// </summary>
    public virtual void init(ActorType type)
    {
        actorType = type;
        buffKeeper = new BtBuffKeeper(this, this as BtEvent.ISender);
        if (type != ActorType.Projectile)
        {
            sAnim = transform.GetComponentInChildren<SkeletonFixedAnimation>();
            if (sAnim == null)
            {
                // Fallback when no SkeletonFixedAnimation is found under this transform. It
                // expects a child named "Soldier" and throws if that child is missing.
                sAnim = transform.FindChild("Soldier").GetComponent<SkeletonFixedAnimation>();
            }
            
            // Hooks the Spine animation-state events to the virtual onSpine* handlers, which are
            // empty here and are meant to be overridden.
            sAnim.state.Event += onSpineEvent;
            sAnim.state.End += onSpineEndEvent;
            sAnim.state.Start += onSpineStartEvent;
            aminationC = GetComponent<IAminationController>();
            if (aminationC == null)
            {
                aminationC = transform.FindChild("Soldier").GetComponent<IAminationController>();
            }
        }
        attackController = GetComponentInChildren<AttackController>();
        moveController = GetComponent<IMoveController>();
    }

    /// <summary>
    /// Called once per fixed game frame with the frame index, which this base version does not use.
    /// Knockback takes priority: while knocked, the stun flag and element icon are not refreshed.
    /// </summary>
    public virtual void onGamePlayUpDate(int frame)
    {
        if (sAnim != null)
        {
            // The skeleton is advanced manually by one frame's duration, 1/gameFrame seconds, so
            // animation follows game frames rather than real time.
            sAnim.Update(1f / PVPGameManager.gameFrame);
        }
        if (isKnocked && moveController != null)
        {
            // Distance per frame, computed in decimal arithmetic. Example: distance 3, time 0.5
            // and gameFrame 30 give 3 / 0.5 / 30 = 0.2 per frame.
            float knockedSpeed = (float)((decimal)knockedDistance / (decimal)knockedTime / (decimal)PVPGameManager.gameFrame);
            moveController.shockMoveBack(new Vector3(knockedSpeed, 0, 0));
            // Forward movement is held at zero for the whole knockback, so the slide is the only
            // motion.
            moveController.setMoveSpeedPercentage(0f);
            knockedTimer++;
            // The knockback lasts time × gameFrame frames, truncated to an integer. With time 0.5
            // at 30 frames that is 15 frames, and 15 × 0.2 covers the full distance of 3.
            if (knockedTimer >= (int)((decimal)knockedTime / ((decimal)1.0 / (decimal)PVPGameManager.gameFrame)))
            {
                isKnocked = false;
            }
        }
        else
        {
            getStunnedStatus();
            setHpElementIcon();
        }
    }

    protected virtual void setHpElementIcon()
    {
        if (hpElementIcon != null)
        {
            // Shows the element currently reported by the buff keeper, converted from its string
            // form back to the Element enum. Unknown strings become Element.none.
            hpElementIcon.setElement(swithEnumElementAndBuffCountElement(buffKeeper.getElement()), enumElementRelation.None);
        }
    }
    #region 血量Logic

    private BtEvent lastDamagedEventCache;
    private BtEvent deadDamagedEventCache;

    /// <summary>
    /// Freezes the most recent damaging event as the cause of death. dead and intoDying broadcast
    /// this cached event, so it must be called before them.
    /// </summary>
    public virtual void onHPClearn()
    {
        deadDamagedEventCache = lastDamagedEventCache;
    }

    #endregion


    // 捲方式將Delegate撥給畫面上的元件
    protected void onHitActor()
    {
        delegateListUse(onHitDelegateList);
    }

    protected void onActorAttack()
    {
        delegateListUse(onAttackDelegateList);
    }

    protected void onActorDead()
    {
        delegateListUse(onDeadDelegateList);
        onDeadDelegateList.Clear();
    }

    protected void onActorDestroy()
    {
        delegateListUse(onDestroyDelegateList);
    }

    /// <summary>
    /// Base dps without any buff multiplier, and without refreshing dpsIncreaseRate.
    /// </summary>
    public float getOriginalDPS()
    {
        return dps;
    }

    /// <summary>
    /// Refreshes dpsIncreaseRate from the buff keeper as a side effect, then scales dps by it.
    /// Example: dps 10 and a keeper value of 1.2 give 12.
    /// </summary>
    public float getFinalDPS()
    {
        //dps x buff
        getBuffAttackRate();
        return dps*dpsIncreaseRate;
    }

    /// <summary>
    /// Attack with the animation rate applied but no buff multiplier.
    /// </summary>
    public virtual float getOriginalATK()
    {
        return dps*atkAnimationRate;
    }

    /// <summary>
    /// Refreshes the buff multiplier first, then combines all three factors. Example: dps 10,
    /// atkAnimationRate 1.5 and a buff rate of 2 give 30.
    /// </summary>
    public virtual float getATK()
    {
        //atk x buff
        getBuffAttackRate();
        return dps * atkAnimationRate*dpsIncreaseRate;
    }

    public virtual float getHP()
    {
        // hpController.HP is a fraction of maximum, as getHPRatio shows, so absolute HP is that
        // fraction times MaxHP. Example: 0.25 × 400 = 100. Without a controller the result is 0.
        return hpController == null ? 0 : hpController.HP * hpController.MaxHP;
    }

    public virtual float getHPRatio()
    {
        return hpController == null ? 0 : hpController.HP;
    }

    public virtual float getMaxHP()
    {
        return hpController == null ? 0 : hpController.MaxHP;
    }

	public virtual float getProfitCoin()
	{
		return 0;
	}

    public virtual void onSlaveDestroy(GameObject go)
    {
    }

	/// <summary>
	/// Iterates over a copy so a callback can add to or remove from the original list without
	/// breaking the loop. Entries that are null, or whose target object reports equality with null
	/// (as a destroyed Unity object does), are skipped.
	/// </summary>
	private void delegateListUse(DelegateList<VoidDelegate> list)
	{
		if (list.Count != 0)
		{
			DelegateList<VoidDelegate> copyList = new DelegateList<VoidDelegate>(list);
			foreach (VoidDelegate d in copyList)
			{
				if (d!=null && !d.Target.Equals(null))
				{
					d(this.gameObject);
				}
			}
			copyList = null;
		}
	}

    public virtual void onSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {

    }

    public virtual void onSpineEndEvent(Spine.AnimationState state, int trackIndex)
    {

    }

    public virtual void onSpineStartEvent(Spine.AnimationState state, int trackIndex)
    {

    }
    /// <summary>
    /// The buff rate multiplies the speed and is capped above at the runtime pvpSpeedIncreaseMax.
    /// There is no lower bound. Example: speed 2, rate 1.5 and a cap of 1.3 give 2.6.
    /// </summary>
    protected float getMoveSpeedRate(float speed)
    {
        float rate = buffKeeper.getChangeAbilityValue(enumAbility.ChangeMoveSpeed);

        rate = rate <= DatabaseManager.getRuntime().pvpSpeedIncreaseMax ? rate : DatabaseManager.getRuntime().pvpSpeedIncreaseMax;

        return (float)((decimal)speed * (decimal)rate);
    }

    /// <summary>
    /// Same capping rule as getMoveSpeedRate, applied to the attack-speed ability.
    /// </summary>
    protected float getAnimationSpeedRate(float speed)
    {
        float rate = buffKeeper.getChangeAbilityValue(enumAbility.ChangeAtkSpeed);

        rate = rate <= DatabaseManager.getRuntime().pvpSpeedIncreaseMax ? rate : DatabaseManager.getRuntime().pvpSpeedIncreaseMax;

        return (float)((decimal)speed * (decimal)rate);
    }
    /// <summary>
    /// Leaves dpsIncreaseRate unchanged if no keeper exists yet, that is, before init.
    /// </summary>
    protected void getBuffAttackRate()
    {
        if (buffKeeper == null)
        {
            return;
        }

        dpsIncreaseRate = buffKeeper.getChangeAbilityValue(enumAbility.ChangeAtkPower);
    }
    //for animation
    #region getStunedState
    private void getStunnedStatus()
    {
        // The actor counts as stunned whenever at least one Stunned ability is active in the
        // keeper. The flag is recomputed each frame that the actor is not knocked.
        BuffStaticInfoObject.Ability[] all = buffKeeper.getAbilities(enumAbility.Stunned);
        if (all.Length > 0)
        {
            isStunned = true;
        }
        else
        {
            isStunned = false;
        }
    }
    #endregion
    #region Animation type
    /// <summary>
    /// Knocked and stunned flags are pushed to the animation controller before the requested state
    /// plays, on every call. Unlisted states only update those two flags.
    /// </summary>
    public void sendAnimationType(AttackerAnimationState _state)
    {
        if (aminationC == null)
        {
            return;
        }
        aminationC.playKnockedAnimation(isKnocked);
        aminationC.playStunnedAnimation(isStunned);
        switch (_state)
        {
            case AttackerAnimationState.attack:
                aminationC.playAttackAnimation(checkDamageType());
                break;
            case AttackerAnimationState.walk:
                aminationC.playRunAnimation(checkDamageType());
                break;
            case AttackerAnimationState.idle:
                aminationC.playIdleAnimation(checkDamageType());
                break;
            case AttackerAnimationState.dead:
                aminationC.playDeadAnimation(checkDamageType());
                break;
            case AttackerAnimationState.deadRetreat:
                aminationC.playRestreatAfterDeadAnimation(checkDamageType());
                break;
            case AttackerAnimationState.retreat:
                aminationC.playRetreatAnimation(checkDamageType());
                break;
            case AttackerAnimationState.victory:
                aminationC.playVictoryAnimation(checkDamageType());
                break;
            case AttackerAnimationState.skill:
                // Only the skill state resets the animation speed, to 1, before playing.
                aminationC.setAnimationSpeed(1f);
                aminationC.playSkillAnimation(checkDamageType());
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Picks the variant passed to every play call in sendAnimationType. Stun or knockback always
    /// yields Dizzy. Otherwise it scans all buffs, and the last one whose animation appears in
    /// enumAnimationArray wins, because the break only leaves the inner loop. Returns None when no
    /// buff matches.
    /// </summary>
    public enumAnimation checkDamageType()
    {
        if (isStunned)
        {
            return enumAnimation.Dizzy;
        }
        if (isKnocked)
        {
            return enumAnimation.Dizzy;
        }
        else
        {
            enumAnimation returnEnumAnimation = enumAnimation.None;
            BtBuff[] all = buffKeeper.getAllBuffs();
            for (int i = 0; i < all.Length;i++)
            {
                enumAnimation _enu = all[i].data.animation;
                for (int j = 0; j < enumAnimationArray.Length; j++)
                {
                    if (_enu == enumAnimationArray[j])
                    {
                        returnEnumAnimation = _enu;
                        break;
                    }
                }
            }
            return returnEnumAnimation;
        }
    }

    #endregion
    #region Effect
    //effect
    private enumAnimation[] enumAnimationArray = new enumAnimation[]{
        enumAnimation.Dizzy,
        enumAnimation.Freeze,
        enumAnimation.Poison,
        enumAnimation.Mucus,
        enumAnimation.Invincible,
        enumAnimation.Curse
    };
    /// <summary>
    /// Maps a buff key to the effect instance spawned for it. Entries are added by
    /// makeDamageHitEffect and removed by onBuffRemoved.
    /// </summary>
    private Dictionary<string, AbilityEffectController> effectDictionary = new Dictionary<string, AbilityEffectController>();
    /// <summary>
    /// At most one effect instance exists per buff key, and a repeated key is ignored. The instance
    /// is only destroyed through onBuffRemoved. effectCount only makes the names of instances unique.
    /// </summary>
    private void makeDamageHitEffect(string key, Transform damageEffect)
    {
        if (!effectDictionary.ContainsKey(key))
        {
            // Spawned at the world origin. setHitTarget then receives this actor's transform to
            // follow or attach to.
            Transform temp = Instantiate(damageEffect, Vector3.zero, Quaternion.identity) as Transform;
            temp.name = "Effect_" + effectCount;
            AbilityEffectController tempAC = temp.GetComponent<AbilityEffectController>();
            tempAC.setHitTarget(gameObject.transform);
            effectDictionary.Add(key, tempAC);
            effectCount++;
        }
    }

    /// <summary>
    /// Virtual so a subclass can use a different curse prefab. The base name's number matches the
    /// id 13 that getEffectId returns for Curse.
    /// </summary>
    protected virtual string curseAnimationString
    {
        get
        {
            return "Ability_013_Effect";
        }
    }

    protected virtual string destroyArmourString
    {
        get
        {
            return "Ability_122_B_Effect";
        }
    }
    /// <summary>
    /// Returns the effect prefab for a buff animation, or null for unlisted animations, in which
    /// case onBuffAdded spawns nothing. Ability prefabs come from AssetBundleResources. The
    /// battle-item and water-gun effects are loaded with Resources.Load from fixed paths.
    /// </summary>
    private Transform getEffect(enumAnimation animation)
    {
        Transform temp = null;
        switch (animation)
        {
            case enumAnimation.Dizzy:
                temp = AssetBundleResources.getAbilityPrefab("Ability_116_Effect");
                break;
            case enumAnimation.Dizzy_01:
                temp = AssetBundleResources.getAbilityPrefab("Ability_116_Effect");
                break;
            case enumAnimation.Dizzy_02:
                temp = AssetBundleResources.getAbilityPrefab("Ability_117_Effect");
                break;
            case enumAnimation.Dizzy_03:
                temp = AssetBundleResources.getAbilityPrefab("Ability_118_Effect");
                break;
            case enumAnimation.Invincible:
                temp = AssetBundleResources.getAbilityPrefab("Ability_009_Effect");
                break;
            case enumAnimation.Invincible_01:
                temp = AssetBundleResources.getAbilityPrefab("Ability_102_Effect");
                break;
            case enumAnimation.Invincible_02:
                temp = AssetBundleResources.getAbilityPrefab("Ability_101_A_Effect");
                break;
            case enumAnimation.Invincible_03:
                temp = AssetBundleResources.getAbilityPrefab("Ability_121_Effect");
                break;
            case enumAnimation.Fury_01:
                temp = AssetBundleResources.getAbilityPrefab("Ability_111_Effect");
                break;
            case enumAnimation.Fury_02:
                temp = AssetBundleResources.getAbilityPrefab("Ability_112_Effect");
                break;
            case enumAnimation.Fury_03:
                temp = AssetBundleResources.getAbilityPrefab("Ability_113_Effect");
                break;
            case enumAnimation.Fury_04:
                temp = AssetBundleResources.getAbilityPrefab("Ability_119_Effect");
                break;
            case enumAnimation.Speed_01:
                temp = AssetBundleResources.getAbilityPrefab("Ability_114_Effect");
                break;
            case enumAnimation.Speed_02:
                temp = AssetBundleResources.getAbilityPrefab("Ability_115_Effect");
                break;
            case enumAnimation.Curse:
                temp = AssetBundleResources.getAbilityPrefab(curseAnimationString);
                break;
            case enumAnimation.Curse_01:
                temp = AssetBundleResources.getAbilityPrefab("Ability_125_Effect");
                break;
            case enumAnimation.Curse_02:
                temp = AssetBundleResources.getAbilityPrefab("Ability_126_Effect");
                break;
            case enumAnimation.Curse_03:
                temp = AssetBundleResources.getAbilityPrefab("Ability_127_Effect");
                break;
            case enumAnimation.DinoShield:
                temp = AssetBundleResources.getAbilityPrefab("Ability_120_Effect");
                break;
            case enumAnimation.AbsorbDamage_01:
                temp = AssetBundleResources.getAbilityPrefab("Ability_128_Effect");
                break;
            case enumAnimation.AbsorbDamage_02:
                temp = AssetBundleResources.getAbilityPrefab("Ability_129_Effect");
                break;
            case enumAnimation.AbsorbDamage_03:
                temp = AssetBundleResources.getAbilityPrefab("Ability_130_Effect");
                break;
            case enumAnimation.SlitHouse_01:
                temp = AssetBundleResources.getAbilityPrefab("Ability_134_Effect");
                break;
            case enumAnimation.SlitHouse_02:
                temp = AssetBundleResources.getAbilityPrefab("Ability_135_Effect");
                break;
            case enumAnimation.SlitHouse_03:
                temp = AssetBundleResources.getAbilityPrefab("Ability_136_Effect");
                break;

            case enumAnimation.Speed_BtIteam:
                temp = Resources.Load<Transform>("Ability/BattleIteamAbility/BattleIteamAbility_1020_Effect");
                break;
            case enumAnimation.Fury_Dino_BtIteam:
                temp = Resources.Load<Transform>("Ability/BattleIteamAbility/BattleIteamAbility_1015_Effect");
                break;
            case enumAnimation.Fury_Soldier_BtIteam:
                temp = Resources.Load<Transform>("Ability/BattleIteamAbility/BattleIteamAbility_1025_Effect");
                break;
            case enumAnimation.Curse_BtIteam:
                temp = Resources.Load<Transform>("Ability/BattleIteamAbility/BattleIteamAbility_1030_Effect");
                break;
            case enumAnimation.WatergunHit:
                temp = Resources.Load<Transform>("Soldier/man_hit_23_C");
                break;
            case enumAnimation.DestroyArmour:
                temp = AssetBundleResources.getAbilityPrefab(destroyArmourString);
                break;
            default:
                break;
        }
        return temp;
    }

    /// <summary>
    /// Numeric id paired with each animation. It matches the number in the prefab name that
    /// getEffect loads, including the Curse and DestroyArmour defaults. Animations loaded through
    /// Resources and unlisted ones return -1.
    /// </summary>
    public static int getEffectId(enumAnimation animation)
    {
        switch (animation)
        {
            case enumAnimation.Dizzy:
                return 116;
            case enumAnimation.Dizzy_01:
                return 116;
            case enumAnimation.Dizzy_02:
                return 117;
            case enumAnimation.Dizzy_03:
                return 118;
            case enumAnimation.Invincible:
                return 9;
            case enumAnimation.Invincible_01:
                return 102;
            case enumAnimation.Invincible_02:
                return 101;
            case enumAnimation.Invincible_03:
                return 121;
            case enumAnimation.Fury_01:
                return 111;
            case enumAnimation.Fury_02:
                return 112;
            case enumAnimation.Fury_03:
                return 113;
            case enumAnimation.Fury_04:
                return 119;
            case enumAnimation.Speed_01:
                return 114;
            case enumAnimation.Speed_02:
                return 115;
            case enumAnimation.Curse:
                return 13;
            case enumAnimation.Curse_01:
                return 125;
            case enumAnimation.Curse_02:
                return 126;
            case enumAnimation.Curse_03:
                return 127;
            case enumAnimation.DinoShield:
                return 120;
            case enumAnimation.AbsorbDamage_01:
                return 128;
            case enumAnimation.AbsorbDamage_02:
                return 129;
            case enumAnimation.AbsorbDamage_03:
                return 130;
            case enumAnimation.SlitHouse_01:
                return 134;
            case enumAnimation.SlitHouse_02:
                return 135;
            case enumAnimation.SlitHouse_03:
                return 136;
            case enumAnimation.Speed_BtIteam:
                return -1;
            case enumAnimation.Fury_Dino_BtIteam:
                return -1;
            case enumAnimation.Fury_Soldier_BtIteam:
                return -1;
            case enumAnimation.Curse_BtIteam:
                return -1;
            case enumAnimation.WatergunHit:
                return -1;
            case enumAnimation.DestroyArmour:
                return 122;
            default:
                break;
        }

        return -1;
    }
    #endregion
    #region BTTRIGGER

    /// <summary>
    /// Broadcasts Death with the cause cached by onHPClearn while the buffs are still attached, and
    /// only afterwards strips every buff immediately.
    /// </summary>
    protected virtual void dead()
    {
        BtTrigger.BroadcastGlobal(new BtTrigger.Notification(enumTriggerTiming.Death)
        {
            actor = this,
            eventCache = deadDamagedEventCache
        });
        buffKeeper.removeAllBuffsImmediately();
    }

    protected bool intoDyingState;
    /// <summary>
    /// While true, onDamaged applies only ForceDamage and onHealed applies only ForceHeal. All
    /// other damage and heals are dropped.
    /// </summary>
    protected bool isDying;
    protected virtual void intoDying()
    {
        // intoDyingState guards the broadcast, so Dying is sent at most once until something
        // resets the flag.
        if (!intoDyingState)
        {
            BtTrigger.BroadcastGlobal(new BtTrigger.Notification(enumTriggerTiming.Dying)
            {
                actor = this,
                eventCache = deadDamagedEventCache
            });
            intoDyingState = true;
        }
    }

    protected virtual void dying()
    {
    }
    #endregion
    #region BTEvent_ISender

    public virtual void setPassingData(BtEvent passingData)
    {
        passingEvent = passingData;
    }

    public virtual BtEvent getPassingData()
    {
        return passingEvent;
    }
    /// <summary>
    /// Appends the actors matching a target kind to resultList. Group kinds add every actor the
    /// environment returns. Single kinds add the one actor only if it is not null. Unknown kinds
    /// add nothing. Unlike findSenderTargets, this version also handles the rider kinds.
    /// </summary>
    public virtual void findSenderTargetsAddToList(enumTarget target, List<BtEvent.ISender> resultList)
    {
        PVPActor actor = null;

        switch (target)
        {
            case enumTarget.Recruit:
            case enumTarget.Axe:
            case enumTarget.Shield:        
            case enumTarget.StrongShield:
            case enumTarget.Bomb:
            case enumTarget.Monk:
            case enumTarget.Priest:
            case enumTarget.Spear:
            case enumTarget.Barbarian:
            case enumTarget.Striker:
            case enumTarget.Rogue:
            case enumTarget.Armor:
            case enumTarget.Boulder:
            case enumTarget.Curse:
            case enumTarget.Inspire:
                resultList.AddRange(PVPEnvironment.getTheSpecifiedTypeSoldiers(target));
                break;
            case enumTarget.Shark:
            case enumTarget.Crab:
            case enumTarget.Blister:
            case enumTarget.Grunt:
            case enumTarget.Watergun:
            case enumTarget.Soullink:
            case enumTarget.Warrior:
            case enumTarget.RecruitRider:
            case enumTarget.AxeRider:
            case enumTarget.ShieldRider:            
            case enumTarget.BombRider:
            case enumTarget.MonkRider:
            case enumTarget.PriestRider:
            case enumTarget.SpearRider:
            case enumTarget.BarbarianRider:
            case enumTarget.StrikerRider:
            case enumTarget.RogueRider:
            case enumTarget.ArmorRider:
            case enumTarget.BoulderRider:
            case enumTarget.CurseRider:
            case enumTarget.InspireRider:
                resultList.AddRange(PVPEnvironment.getTheSpecifiedTypeSoldiers(target));
                break;
            case enumTarget.Dino:
                actor = PVPEnvironment.getDino();
                break;
            //Soldier Target
            case enumTarget.MeleeSoldier:
                // The lists from PVPEnvironment are copied to arrays before being appended.
                resultList.AddRange(PVPEnvironment.getMeleeSoldiers().ToArray());
                break;
            case enumTarget.RangeSoldier:
                resultList.AddRange(PVPEnvironment.getLauncherSoldiers().ToArray());
                break;
            case enumTarget.AllSoldier:
                resultList.AddRange(PVPEnvironment.getAllSoldier().ToArray());
                break;
            case enumTarget.AllActiveSoldier:
                resultList.AddRange(PVPEnvironment.getActiveSoldiers().ToArray());
                break;
            case enumTarget.LowestHpSoldier:
                actor = PVPEnvironment.getOneHpLowerSoldier();
                break;
            case enumTarget.SpecialStateSoldier:
                actor = PVPEnvironment.getHaveSpecialStateSoldier();
                break;
            case enumTarget.SoulLinkSoldier:
                actor = PVPEnvironment.getNotSoulLinkSoldier(this);
                break;
            //House Target
            case enumTarget.AllHouse:
                resultList.AddRange(PVPEnvironment.getAllHouseWithoutTotem().ToArray());
                break;
            case enumTarget.PreviousHouse:
                actor = PVPEnvironment.getPreviousHouse(this);
                break;
            case enumTarget.Defence:
                resultList.AddRange(PVPEnvironment.getDefenceTarget().ToArray());
                break;
            case enumTarget.Offence:
                resultList.AddRange(PVPEnvironment.getOffenceTarget().ToArray());
                break;
            case enumTarget.FightingHouse:
                resultList.AddRange(PVPEnvironment.getFightingHouse().ToArray());
                break;
            case enumTarget.FirstHouse:
                actor = PVPEnvironment.getFirstHouse();
                break;
            case enumTarget.SecondHouse:
                actor = PVPEnvironment.getSecondHouse();
                break;
            //Self Target
            case enumTarget.Self:
                actor = this;
                break;
            case enumTarget.Current:
                actor = attackTarget;
                break;
            default:
                break;
        }
        if (actor != null)
        {
            resultList.Add(actor);
        }
        return;

    }
    /// <summary>
    /// Same target mapping as findSenderTargetsAddToList, but it returns a new array and never
    /// returns null. Group results are returned as they are, a single actor becomes a one-element
    /// array, and a null single actor becomes an empty array. Rider kinds are not listed here, so
    /// they reach default and give an empty array.
    /// </summary>
    public virtual PVPActor[] findSenderTargets(enumTarget target)
    {
        PVPActor[] result = null;
        PVPActor actor = null;

        switch(target)
        {
            case enumTarget.Recruit:
            case enumTarget.Axe:
            case enumTarget.Shield:
            case enumTarget.StrongShield:
            case enumTarget.Bomb:
            case enumTarget.Monk:
            case enumTarget.Priest:
            case enumTarget.Spear:
            case enumTarget.Barbarian:
            case enumTarget.Striker:
            case enumTarget.Rogue:
            case enumTarget.Armor:
            case enumTarget.Boulder:
            case enumTarget.Curse:
            case enumTarget.Inspire:
            case enumTarget.Shark:
            case enumTarget.Crab:
            case enumTarget.Blister:
            case enumTarget.Grunt:
            case enumTarget.Watergun:
            case enumTarget.Soullink:
            case enumTarget.Warrior:
                result = PVPEnvironment.getTheSpecifiedTypeSoldiers(target);
                break;
            case enumTarget.Dino:
                actor = PVPEnvironment.getDino();
                break;
            //Soldier Target
            case enumTarget.MeleeSoldier:
                result = PVPEnvironment.getMeleeSoldiers().ToArray();
                break;
            case enumTarget.RangeSoldier:
                result = PVPEnvironment.getLauncherSoldiers().ToArray();
                break;
            case enumTarget.AllSoldier:
                result = PVPEnvironment.getAllSoldier().ToArray();
                break;
            case enumTarget.AllActiveSoldier:
                result = PVPEnvironment.getActiveSoldiers().ToArray();
                break;
            case enumTarget.LowestHpSoldier:
                actor = PVPEnvironment.getOneHpLowerSoldier();
                break;
            case enumTarget.SpecialStateSoldier:
                actor = PVPEnvironment.getHaveSpecialStateSoldier();
                break;
            case enumTarget.SoulLinkSoldier:
                actor = PVPEnvironment.getNotSoulLinkSoldier(this);
                break;
            //House Target
            case enumTarget.AllHouse:
                result = PVPEnvironment.getAllHouseWithoutTotem().ToArray();
                break;
            case enumTarget.PreviousHouse:
                actor = PVPEnvironment.getPreviousHouse(this);
                break;
            case enumTarget.Defence:
                result = PVPEnvironment.getDefenceTarget().ToArray();
                break;
            case enumTarget.Offence:
                result = PVPEnvironment.getOffenceTarget().ToArray();
                break;
            case enumTarget.FightingHouse:
                result = PVPEnvironment.getFightingHouse().ToArray();
                break;
            case enumTarget.FirstHouse:
                actor = PVPEnvironment.getFirstHouse();
                break;
            case enumTarget.SecondHouse:
                actor = PVPEnvironment.getSecondHouse();
                break;
            //Self Target
            case enumTarget.Self:
                actor = this;
                break;
            case enumTarget.Current:
                actor = attackTarget;
                break;
            default:
                result = new PVPActor[0];
                break;
        }
        // A group result takes precedence. When it is null, the code falls through to the
        // single-actor path, so a group query that yields null also ends as an empty array.
        if (result != null)
        {
            return result;
        }
        if (actor != null)
        {
            result = new PVPActor[1];
            result[0] = actor;
        }
        else
        {
            result = new PVPActor[0];
        }
        return result;
    }
    #endregion

    #region IActor

    public virtual BtBuffKeeper getBuffKeeper()
    {
        return buffKeeper;
    }

    /// <summary>
    /// Spawns the visual effect for a newly added buff when its animation has a prefab. A buff key
    /// that already has an effect is skipped, so re-adding the same key does not stack visuals.
    /// </summary>
    public virtual void onBuffAdded(BtBuff buff)
    {
        Transform temp = getEffect(buff.data.animation);
        if (temp != null)
        {
            if (!effectDictionary.ContainsKey(buff.key))
            {
                makeDamageHitEffect(buff.key, temp);
            }
        }
    }

    public virtual void onBuffUpdate(BtBuff buff)
    {

    }

    /// <summary>
    /// Tears down the effect tied to the buff key, if any. The dictionary entry is removed even
    /// when the stored controller is already null or destroyed.
    /// </summary>
    public virtual void onBuffRemoved(BtBuff buff)
    {
        if (effectDictionary.ContainsKey(buff.key))
        {
            if (effectDictionary[buff.key] != null)
            {
                effectDictionary[buff.key].removeAbilityEffect();
            }
            effectDictionary.Remove(buff.key);
        }
    }

    public virtual bool isBuffActivatable()
    {
        return true;
    }

    /// <summary>
    /// Shows the cast-effect text over each actor affected by a cast from a listed root buff. Self
    /// resolves to the caster behind castKeeper. Current uses the supplied targets, or else the
    /// caster's attack target. Any other kind is looked up through findSenderTargets only when both
    /// the target and the effect are set.
    /// </summary>
    public virtual void onBuffCast(BtBuff rootBuff, enumCastType castType, BtBuff castBuff, BtBuffKeeper castKeeper, enumCastEffect castEffect, enumTarget castTarget, BtEvent.ISender[] currentTargets)
    {
        if (dionSoulBuff.Contains(rootBuff))
        {
            List<PVPActor> actors = new List<PVPActor>();
            if (castTarget == enumTarget.Self)
            {
                // get caster
                if (castKeeper != null)
                {
                    PVPActor caster = castKeeper.actor as PVPActor;
                    actors.Add(caster);
                }
            }
            else if (castTarget == enumTarget.Current)
            {
                if (currentTargets != null)
                {
                    for (int i = 0; i < currentTargets.Length; i++)
                    {
                        PVPActor current = currentTargets[i] as PVPActor;
                        actors.Add(current);
                    }
                }
                else
                {
                    if (castKeeper != null)
                    {
                        PVPActor caster = castKeeper.actor as PVPActor;
                        if (caster.attackTarget != null)
                        {
                            actors.Add(caster.attackTarget);
                        }
                    }
                }
            }
            else
            {
                if (castTarget != enumTarget.None && castEffect != enumCastEffect.None)
                {
                    actors.AddRange(findSenderTargets(castTarget));
                }
            }
            // Casts fired at the end of a duration show no text. Actors without a text controller
            // or an anchor object are skipped.
            if (castType != enumCastType.DurationEnd)
            {
                for (int i = 0; i < actors.Count; i++)
                {
                    if (actors[i].counteractShow != null && actors[i].counteractShowTraget != null)
                    {
                        actors[i].counteractShow.showDinoSoulActiveText(castEffect, actors[i].counteractShowTraget.transform.position.x);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps the element to the same strings used by swithEnumElementAndBuffCountElement. A value
    /// not in the switch leaves startElement unchanged.
    /// </summary>
    public virtual void setStartElement(Element element)
    {
        switch (element)
        {
            case Element.none:
                startElement = "ElementNone";
                break;
            case Element.fire:
                startElement = "ElementFire";
                break;
            case Element.water:
                startElement = "ElementWater";
                break;
            case Element.wood:
                startElement = "ElementWood";
                break;
        }
    }
    public virtual string getPrimaryElement()
    {
        return startElement;
    }
    /// <summary>
    /// The current element can differ from the primary one, because the buff keeper decides it.
    /// </summary>
    public virtual string getCurrentElement()
    {
        return buffKeeper.getElement();
    }

    /// <summary>
    /// Records the event first, so that onHPClearn can later cache it as the cause of death. Damage
    /// from a projectile is credited to its launcher when choosing the float-text category. A
    /// sender of type Normal falls back to this actor's own type.
    /// </summary>
    public virtual void onDamaged(BtEvent eventCache, float damage)
    {
        lastDamagedEventCache = eventCache;

        PVPActor actor = eventCache.sender as PVPActor;
        if (actor.actorType == ActorType.Projectile)
        {
            actor = (actor as Projectile).projectileLauncher;
        }
        ActorType type = actor.actorType == ActorType.Normal ? actorType : actor.actorType;

        CreatHitFloatTextController.FloatTextType floatType = CreatHitFloatTextController.FloatTextType.DEFAULT;
        bool isHaveBuff = actor.isHaveActorHavePositivityBuff();

        BtEvent.AbilityEffectInfo ae = eventCache.getAbilityEffectInfo(enumAbility.Increase);
        if (ae != null)
        {
            isHaveBuff = isHavePostiveBuff(ae.buffs);
        }
        isHaveBuff = eventCache.order.hasCategory("ActiveSkills");
        switch (type)
        {
            case ActorType.Dino:
                if (isHaveBuff)
                {
                    floatType = CreatHitFloatTextController.FloatTextType.DINO_HIT_ABILITY;
                }
                else
                {
                    floatType = CreatHitFloatTextController.FloatTextType.DINO_HIT_NORMAL;
                }
                break;
            case ActorType.Soldier:
                if (isHaveBuff)
                {
                    floatType = CreatHitFloatTextController.FloatTextType.SOLDIER_HIT_ABILITY;
                }
                else
                {
                    floatType = CreatHitFloatTextController.FloatTextType.SOLDIER_HIT_NORMAL;
                }
                break;
            case ActorType.House:
                if (isHaveBuff)
                {
                    floatType = CreatHitFloatTextController.FloatTextType.HOUSE_HIT_ABILITY;
                }
                else
                {
                    floatType = CreatHitFloatTextController.FloatTextType.HOUSE_HIT_NORMAL;
                }
                break;
        }
        // Forced damage from this actor to itself that equals its full max HP shows no float text.
        if (actor == this && eventCache.order.type == enumOrder.ForceDamage && damage == getMaxHP())
        {
            floatType = CreatHitFloatTextController.FloatTextType.NONE;
        }
        if (isDying)
        {
            if (eventCache.order.type == enumOrder.ForceDamage)
            {
                if (hpController != null)
                {
                    // While dying, only forced damage lands, and it is shown without an element.
                    // Amounts are rounded up, so 12.1 becomes 13.
                    hpController.onHit(Mathf.CeilToInt(damage), floatType, Element.none, enumElementRelation.None);
                }
            }
        }
        else
        {
            if (hpController != null)
            {
                // The attacker's element string is converted to the enum for the hit display.
                // Unknown strings count as none.
                hpController.onHit(Mathf.CeilToInt(damage), floatType, swithEnumElementAndBuffCountElement(eventCache.damageAtkElement), eventCache.damageElementRelation);
            }
        }
        ae = eventCache.getAbilityEffectInfo(enumAbility.Ignore);
        // An Ignore result shows the Resist text and returns at once, so no reduction text appears
        // for the same hit.
        if (counteractShow != null && ae != null)
        {
            counteractShow.showDefenseText(CreatHitFloatTextController.DefenseTextType.Resist, counteractShowTraget.transform.position.x);
            return;
        }
        ae = eventCache.getAbilityEffectInfo(enumAbility.Resist);
        if (counteractShow != null && ae != null)
        {
            float changeXValue = ae.resistResultRate;
            // A resist rate r in [0, 1) is shown as a 100 − floor(r × 100) percent reduction.
            // Example: r = 0.25 gives 75, and r = 0.333 gives 67. Other rates show nothing.
            if (changeXValue < 1 && changeXValue >= 0)
            {
                counteractShow.showDefenseFloatText(CreatHitFloatTextController.DefenseTextType.Reduce, 100 - Mathf.FloorToInt(changeXValue * 100), counteractShowTraget.transform.position.x);
            }
        }
    }

    /// <summary>
    /// Heals reuse onHit with a negated, rounded-up amount. Example: 7.2 becomes -8. Heals from a
    /// Dino or a House always use the ability text type. While dying, only ForceHeal is applied.
    /// </summary>
    public virtual void onHealed(BtEvent eventCache, float heal)
    {
        PVPActor actor = eventCache.sender as PVPActor;
        ActorType type = actor.actorType == ActorType.Normal ? actorType : actor.actorType;
        bool isHaveBuff = actor.isHaveActorHavePositivityBuff();

        BtEvent.AbilityEffectInfo ae = eventCache.getAbilityEffectInfo(enumAbility.Increase);
        if (ae != null)
        {
            isHaveBuff = isHavePostiveBuff(ae.buffs);
        }

        CreatHitFloatTextController.FloatTextType floatType = CreatHitFloatTextController.FloatTextType.DEFAULT;
        isHaveBuff = eventCache.order.hasCategory("ActiveSkills");
        switch (type)
        {
            case ActorType.Dino:
                floatType = CreatHitFloatTextController.FloatTextType.DINO_HIT_ABILITY;
                break;
            case ActorType.Soldier:
                if (isHaveBuff)
                {
                    floatType = CreatHitFloatTextController.FloatTextType.SOLDIER_HIT_ABILITY;
                }
                else
                {
                    floatType = CreatHitFloatTextController.FloatTextType.SOLDIER_HIT_NORMAL;
                }
                break;
            case ActorType.House:
                floatType = CreatHitFloatTextController.FloatTextType.HOUSE_HIT_ABILITY;
                break;
        }
        if (isDying)
        {
            if (eventCache.order.type == enumOrder.ForceHeal)
            {
                if (hpController != null)
                {
                    hpController.onHit(Mathf.CeilToInt(heal) * -1, floatType, Element.none, enumElementRelation.None);
                }
            }
        }
        else
        {
            if (hpController != null)
            {
                hpController.onHit(Mathf.CeilToInt(heal) * -1, floatType, Element.none, enumElementRelation.None);
            }
        }

    }
    /// <summary>
    /// If the event carries a Resist result and a text controller exists, the knockback is not
    /// applied and only a text is shown: Dodge when the rate is exactly 1, Resist otherwise.
    /// Without a controller or a Resist result, the knockback starts and restarts the frame
    /// counter.
    /// </summary>
    public virtual void onKnocked(BtEvent eventCache, float distance, float time)
    {
        BtEvent.AbilityEffectInfo ae = eventCache.getAbilityEffectInfo(enumAbility.Resist);
        if (counteractShow != null && ae != null)
        {
            float changeXValue = ae.resistResultRate;
            if (changeXValue != 1)
            {
                counteractShow.showDefenseText(CreatHitFloatTextController.DefenseTextType.Resist, counteractShowTraget.transform.position.x);
            }
            else
            {
                counteractShow.showDefenseText(CreatHitFloatTextController.DefenseTextType.Dodge, counteractShowTraget.transform.position.x);
            }
        }
        else
        {
            isKnocked = true;
            knockedTime = time;
            knockedDistance = distance;
            knockedTimer = 0;
        }
    }

    /// <summary>
    /// Display only: it shows the Resist or Dodge text under the same rule as onKnocked and does
    /// not change any state.
    /// </summary>
    public virtual void onBuffAdded(BtEvent eventCache)
    {
        BtEvent.AbilityEffectInfo ae = eventCache.getAbilityEffectInfo(enumAbility.Resist);
        if (counteractShow != null && ae != null)
        {
            float changeXValue = ae.resistResultRate;
            if (changeXValue != 1)
            {
                counteractShow.showDefenseText(CreatHitFloatTextController.DefenseTextType.Resist, counteractShowTraget.transform.position.x);
            }
            else
            {
                counteractShow.showDefenseText(CreatHitFloatTextController.DefenseTextType.Dodge, counteractShowTraget.transform.position.x);
            }
        }
    }

    public virtual void onBuffRemoved(BtEvent eventCache)
    {
        
    }
    public virtual void onRobbered(BtEvent eventCache, float gold)
    {

    }
    /// <summary>
    /// Each creation request is forwarded to the runtime game manager's battle-item manager with
    /// its type and count.
    /// </summary>
    public virtual void createObjects(BtEvent eventCache, BtEvent.Creation[] creations)
    {
        PVPGameManager gameManager = PVPGameManager.getRuntime();
        for (int i = 0; i < creations.Length; i++)
        {
            BtEvent.Creation creation = creations[i];
            gameManager.pvpBattleItemManager.createBattleItem(creation.type, creation.count);
        }
    }
    /// <summary>
    /// True when any move-speed, attack-speed or attack-power ability on this actor has an arg01
    /// that converts to a value above zero. It checks the three groups in that order and stops at
    /// the first match.
    /// </summary>
    public bool isHaveActorHavePositivityBuff()
    {
        BuffStaticInfoObject.Ability[] all = buffKeeper.getAbilities(enumAbility.ChangeMoveSpeed);
        for (int i = 0; i < all.Length; i++)
        {
            float f = BtConst.ToFloat(all[i].arg01, 0);
            if (f > 0)
            {
                return true;
            }
        }
        all = buffKeeper.getAbilities(enumAbility.ChangeAtkSpeed);
        for (int i = 0;i < all.Length;i++)
        {
            float f = BtConst.ToFloat(all[i].arg01, 0);
            if (f > 0)
            {
                return true;
            }
        }
        all = buffKeeper.getAbilities(enumAbility.ChangeAtkPower);
        for (int i = 0; i < all.Length; i++)
        {
            float f = BtConst.ToFloat(all[i].arg01, 0);
            if (f > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True if any buff in the array carries the "Positive" category. An empty array gives false.
    /// </summary>
    private bool isHavePostiveBuff(BtBuff[] buffs)
    {
        for (int i=0;i<buffs.Length;i++)
        {
            if (buffs[i].hasCategory("Positive"))
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region ISender
    /// <summary>
    /// The actor serves as both the event sender and the owner of the buff keeper, so these
    /// conversions return this actor or its keeper.
    /// </summary>
    public virtual BtEvent.ISender actorToSender()
    {
        return this as BtEvent.ISender;
    }

    public virtual BtBuffKeeper actorToKeeper()
    {
        return buffKeeper;
    }
    #endregion


    #region IActor
    public virtual BtBuffKeeper.IActor senderToActor()
    {
        return this;
    }

    public virtual BtBuffKeeper senderToKeeper()
    {
        return buffKeeper;
    }
    #endregion

    #region Findtargets
    /// <summary>
    /// Maps each target actor to its buff keeper, keeping the same order and length as
    /// findSenderTargets. An actor that has not been initialised contributes a null keeper.
    /// </summary>
    public BtBuffKeeper[] findKeeperTargets(enumTarget target)
    {
        PVPActor[] actors = findSenderTargets(target);
        BtBuffKeeper[] keepers = new BtBuffKeeper[actors.Length];
        for (int i = 0; i < actors.Length; i++)
        {
            keepers[i] = actors[i].buffKeeper;
        }
        return keepers;
    }
    #endregion


    #region changeFunction
    /// <summary>
    /// Enum to string form. Element.none and any value outside the switch both give "ElementNone".
    /// </summary>
    public static string swithEnumElementAndBuffCountElement(Element element)
    {
        string returnelementString = "ElementNone";
        switch (element)
        {
            case Element.none:
                returnelementString = "ElementNone";
                break;
            case Element.fire:
                returnelementString = "ElementFire";
                break;
            case Element.water:
                returnelementString = "ElementWater";
                break;
            case Element.wood:
                returnelementString = "ElementWood";
                break;
        }
        return returnelementString;
    }

    /// <summary>
    /// Inverse of the enum-to-string overload. Any unrecognised string gives Element.none, so a
    /// round trip through the four listed names preserves the value.
    /// </summary>
    public static Element swithEnumElementAndBuffCountElement(string elementString)
    {
        Element returnElement = Element.none;
        switch (elementString)
        {
            case "ElementNone":
                returnElement = Element.none;
                break;
            case "ElementFire":
                returnElement = Element.fire;
                break;
            case "ElementWater":
                returnElement = Element.water;
                break;
            case "ElementWood":
                returnElement = Element.wood;
                break;
        }
        return returnElement;
    }
    #endregion
}
