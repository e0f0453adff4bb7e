/*
 * Runs a defensive building in PvP. Each game-play frame, onGamePlayUpDate ticks buffs and
 * dispatches on state: the attack state fires on a frame timer and can cycle special abilities,
 * showing a warning icon before each one. Losing all HP moves the house through intoDying and
 * dying, which returns it to attack if HP came back and otherwise settles in dead. dead runs every
 * frame and watches the houseFlow object, which follows the building bone, sink to trigger the
 * collapse effect, the coin and resource burst and the flag collapse. Robbery turns part of the
 * house profit into erupted coins, capped at the full profit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PVPHouse : PVPActor, IHitTarget
{
    /// <summary>
    /// Supplies profit, the robbery cap, and coin, which is added to the destruction burst; when
    /// null, robbery erupts nothing and the burst counts only shareTotemCoin.
    /// </summary>
    public PvPHouseCoinInfoObject houseCoinInfoObject;
    /// <summary>
    /// Added to the destruction coin burst; a negative value counts as zero.
    /// </summary>
    public int shareTotemCoin;

    /// <summary>
    /// Only attack, intoDying, dying and dead have per-frame behaviour in onGamePlayUpDate; idle
    /// and pause fall through to the default case and do nothing.
    /// </summary>
    public enum DefenserState { attack, idle, intoDying, dying, dead ,pause };
    public DefenserState state = DefenserState.idle;
    public float atkSpeed = 1;
    CameraControl cameraControl;
    /// <summary>
    /// Frames since the last arrow-tower shot; reset to zero when the interval is reached.
    /// </summary>
    int atkTimer;
    /// <summary>
    /// Frames counted toward the next special attack; reset by a stun and after each special attack
    /// fires.
    /// </summary>
    int specialAtkTimer;
    /// <summary>
    /// True between the warning icon appearing and the special attack firing, so each cycle raises
    /// the warning only once.
    /// </summary>
    bool specialAtkTrigger = false;
    public float specialAtkTriggerTime = 3f;
    public List<SpecialAttackType> specialAtksList = new List<SpecialAttackType>();
    /// <summary>
    /// Number of special attacks fired so far; taken modulo the list length, it walks
    /// specialAtksList round-robin.
    /// </summary>
    int skillOrder = 0;
    public PVPSoldierCreateManager pvpSoldierCreateManager;
    public PVPDinoCreateManager pvpDinoCreateManager;
    public PVPHouseCreateManger pvpHouseCreateManger;
    /// <summary>
    /// Supplies the numbers that getAttackerTarget uses in place of a live random source, indexed
    /// by frame and houseID.
    /// </summary>
    List<int> randomList = new List<int>();
    public Transform houseFlow;
    public int houseID;
    public bool openSpecialAttack = false;
    public Tower houseInfo;
    public PVPHouseAbilityWarning pvpHouseAbilityWarning;
    public CreatCharmPointController creatCharmPointController;
    bool collapseEffect = true;
    bool coinEffect = true;
    public SpecialAttackController specialAttackController;

    Transform flagTransform;
    int framNumber;
    public int robberCoin = 0;
    /// <summary>
    /// Guards the one-time death work in dead(), which keeps running every frame while the house is
    /// dead.
    /// </summary>
    bool deaded = false;
    public BtBuff attackDamageBuff = null;
    public VoidDelegate startUseSpecialAttack;
    /// <summary>
    /// Makes the voodoo tower's self-buff apply once, on the first frame spent in the attack state.
    /// </summary>
    bool isFirstAttack = false;

    public List<DinoStaticInfoObject> soulBuffDinos = new List<DinoStaticInfoObject>();
    public List<BuffStaticInfoObject.Order> attackOrderList = new List<BuffStaticInfoObject.Order>();
  
    /// <summary>
    /// Returns -1 when the id is not in the manager's people dictionary; otherwise the result
    /// depends on that person's profession.
    /// </summary>
    static public int getDefecneProfessionAbilityIDWithPeople(int peopleID, PeopleManager peopleManager, DatabaseManager dbm){
        int result = -1;
        People actor = peopleManager.people.ContainsKey(peopleID)?peopleManager.people[peopleID]:null;
        if (actor == null)return -1;
        result = getDefecneProfessionAbilityID((int)actor.profession, dbm);
        return result;
    }

    static public int getDefecneProfessionAbilityIDWithPeople(int peopleID, TribalInfoObject tribalInfo, DatabaseManager dbm)
    {
        int result = -1;
        // Find returns null when no entry has this id, which yields -1.
        People actor = tribalInfo.people.Find(x => x.id == peopleID);
        if (actor == null) return -1;
        result = getDefecneProfessionAbilityID((int)actor.profession, dbm);
        return result;
    }

    static public int getDefecneProfessionAbilityID(int profession, DatabaseManager dbm)
    {
        int result = -1;
        // Professions numbered 100 or lower have no defence ability.
        if (profession <= 100) return result;
        // A missing settings entry, or a null or empty activeSkills, throws here and is turned
        // into -1.
        try
        {
            result = dbm.soldierSettings[profession].activeSkills[0];
        }
        catch
        {
            result = -1;
        }
        return result;
    }

    CreatCoinController _creatCoinController;
    public CreatCoinController creatCoinController
    {
        get { return _creatCoinController; }
        set { _creatCoinController = value; }
    }

    PVPDestoryTowerReward _destoryTowerReward;
    public PVPDestoryTowerReward destoryTowerReward
    {
        set { _destoryTowerReward = value; }
        get { return _destoryTowerReward; }
    }

    // Use this for initialization
    void Start()
    {
        atkTimer = 0;
        // houseShake depends on cameraControl; if the scene has no object named CameraPivot, Find
        // returns null and this line throws.
        cameraControl = GameObject.Find("CameraPivot").GetComponent<CameraControl>();
    }

    /// <summary>
    /// Needs a SkeletonAnimation in the house's children, because the houseFlow copy is bound to
    /// that skeleton's building bone.
    /// </summary>
    public void init(Transform effectMaker, Transform houseFlow)
    {
        base.init(ActorType.House);
        Transform makerEffect = Instantiate(effectMaker, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
        makerEffect.parent = this.transform;
        // The marker effect is parented first so that this local offset is measured from the
        // house.
        makerEffect.localPosition = new Vector3(1f, 0f, -0.05f);
        Transform ins_HouseFlow = Instantiate(houseFlow, this.transform.position, Quaternion.identity) as Transform;
        ins_HouseFlow.name = "HouseFlow";
        ins_HouseFlow.parent = this.transform;
        // The follower makes houseFlow track the building bone's position and depth but not its
        // rotation; dead() reads houseFlow's height to time the collapse effects.
        BoneFollower bf = ins_HouseFlow.GetComponent<BoneFollower>();
        bf.skeletonRenderer = transform.GetComponentInChildren<SkeletonAnimation>();
        bf.boneName = "building";
        bf.followBoneRotation = false;
        bf.followZPosition = true;

     
        this.houseFlow = ins_HouseFlow;
        
        // A house without a Flag child skips the flag effect here, and dead() then takes its
        // totem-only path.
        flagTransform = transform.FindChild("Flag");
        if (flagTransform != null)
        {
            flagTransform.gameObject.AddComponent<FlagCollapseEffect>().setFlowTarget(this.houseFlow);
        }
    }

    public void setRandomList(List<int> list)
    {
        // Copies the list so that later changes to the caller's list do not shift this house's
        // target picks.
        randomList = new List<int>(list);
    }

    public override void onGamePlayUpDate(int frame)
    {
        
        // Buffs tick only during the GamePlay step, but the state logic below runs on every call.
        if(PVPGameManager.getRuntime().gameStep ==PVPGameManager.PVPGameStep.GamePlay)
        {
            buffKeeper.updateKeeper(1);
        }
        framNumber = frame;
        switch (state)
        {
            case DefenserState.attack:
                attack();
                if (openSpecialAttack)
                {
                    specialAttack();
                }
                break;
            case DefenserState.intoDying:
                intoDying();
                break;
            case DefenserState.dying:
                dying();
                break;
            case DefenserState.dead:
                dead();
                break;
            default:
                break;
        }
        // Animation speed is refreshed every frame so that speed buffs take effect right away.
        if (aminationC != null)
        {
            aminationC.setAnimationSpeed(getAnimationSpeedRate(animationSpeed));
        }
        base.onGamePlayUpDate(frame);
    }

    protected override void setHpElementIcon()
    {
        if (hpElementIcon != null)
        {
            // The icon shows this house's buff element and how it relates to the player dino's
            // current element.
            hpElementIcon.setElement(PVPActor.swithEnumElementAndBuffCountElement(buffKeeper.getElement()), BtConst.CheckElementRelation(getCurrentElement(), PVPGameManager.getRuntime().dino.getCurrentElement()));
        }
    }

    public override bool isBuffActivatable()
    {
        if (state == DefenserState.dead)
        {
            return false;
        }
        return true;
    }

    public override void onRobbered(BtEvent eventCache, float gold)
    {
        base.onRobbered(eventCache, gold);
        if (houseCoinInfoObject == null)
        {
            return;
        }
        // For example, a profit of 200 and a gold fraction of 0.1 give 20 coins; a result that
        // rounds to 0 or below is raised to 1.
        int robberGold = (int)Mathf.Round(System.Convert.ToSingle(houseCoinInfoObject.profit) * gold);
        robberGold = robberGold <= 0 ? 1 : robberGold;

        // Once robberCoin has reached the profit, further robbery erupts nothing.
        if (robberCoin <= houseCoinInfoObject.profit)
        {
            if (houseCoinInfoObject.profit > (robberCoin + robberGold))
            {
                gameObject.BroadcastMessage("targetEruptCoin", robberGold, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                gameObject.BroadcastMessage("targetEruptCoin", (houseCoinInfoObject.profit - robberCoin), SendMessageOptions.DontRequireReceiver);
            }
        }
        robberCoin += robberGold;
        // Keeps robberCoin capped at the profit, so in the example above it ends at 200, not 210.
        if (robberCoin > houseCoinInfoObject.profit)
        {
            robberCoin = houseCoinInfoObject.profit;
        }
    }

    public override void onSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Egg towers attack on Spine events whose text contains attack, not on the frame timer
        // used by arrow towers.
        if (houseInfo.type == (int)HouseType.eggTower)
        {
            if (e.ToString().Contains("attack") && this.state != DefenserState.dead)
            {
                attackController.setPVPActor(attackerMark);
                if (attackOrderList.Count != 0)
                {
                    // The orders are copied, so the controller can change its list without
                    // touching attackOrderList.
                    attackController.passOrderList = new List<BuffStaticInfoObject.Order>(attackOrderList);
                }
                if (attackDamageBuff != null)
                {
                    attackController.buffList = new List<BtBuff>();
                    attackController.buffList.Add(attackDamageBuff);
                }
                // The egg tower always aims at this fixed scene point rather than at a chosen
                // actor.
                attackController.distGameObject = pvpHouseCreateManger.sceneAttackPoint.FindChild("SoldierPoint_LauncherCenter");
                attackController.onAttackerToAttack();
            }
        }
    }

    public override void onSpineEndEvent(Spine.AnimationState state, int trackIndex)
    {
        // When the collapse animation ends, the house is destroyed, plays its last coin animation
        // and is then deactivated.
        if (state.ToString() == "collapse")
        {
            onActorDestroy();
            gameObject.BroadcastMessage("addLastCoinAnimation", SendMessageOptions.DontRequireReceiver);
            gameObject.SetActive(false);
        }
    }

    public override void onSpineStartEvent(Spine.AnimationState state, int trackIndex)
    {
    }

    public override void onHPClearn()
    {
        base.onHPClearn();
        // Only a living state starts the death sequence, so repeated HP-clear calls do not restart
        // it.
        if (state != DefenserState.intoDying && state != DefenserState.dying && state != DefenserState.dead)
            state = DefenserState.intoDying;
    }

    void attack()
    {
        sendAnimationType(AttackerAnimationState.attack);
        // Only arrow towers shoot from this timer; a stun pauses the count but the attack
        // animation keeps being sent.
        if (!isStunned && houseInfo.type == (int)HouseType.arrowTower)
        {
            atkTimer++;
            // If the scaled speed were 1.5 and gameFrame 30, a shot would fire every 45 frames; an
            // atkSpeed of 0 never fires.
            if ((atkTimer >= (int)((decimal)getAnimationSpeedRate(atkSpeed) * (decimal)PVPGameManager.gameFrame)) && atkSpeed != 0)
            {
                atkTimer = 0;
                attackTarget = PVPEnvironment.getAttackTargetToHouse(houseID, this);
                // The timer has already been reset, so a frame with no target waits a full
                // interval before trying again.
                if (attackTarget == null)
                {
                    return;
                }
                attackController.setPVPActor(attackerMark);
                attackController.buffList = new List<BtBuff>();
                attackController.buffList.Add(attackDamageBuff);
                // AddRange appends to whatever list the controller already holds, unlike the
                // egg-tower path, which replaces it with a copy.
                attackController.passOrderList.AddRange(attackOrderList);
                attackController.distGameObject = attackTarget.transform;
                attackController.onAttackerToAttack();
            }
        }

        if (!isFirstAttack)
        {
            isFirstAttack = true;
            // The voodoo tower puts its damage buff on itself instead of passing it through an
            // attack.
            if (houseInfo.type == (int)HouseType.voodooTower && attackDamageBuff != null)
            {
                buffKeeper.addBuff(attackDamageBuff);
            }
        }
    }

    protected override void intoDying()
    {
        base.intoDying();
        // intoDying lasts one frame before dying takes over.
        state = DefenserState.dying;
    }

    protected override void dying()
    {
        base.dying();
        if (!isDying)
        {
            isDying = true;
            return;
        }
        if (state == DefenserState.dying)
        {
            // Any HP left, for example from healing during the dying frames, sends the house back
            // to attack and clears the dying flags.
            if (hpController.HP == 0)
            {
                state = DefenserState.dead;
            }
            else
            {
                state = DefenserState.attack;
                intoDyingState = false;
                isDying = false;
            }
        }
    }

    protected override void dead()
    {
        if (!deaded)
        {
            base.dead();
            sendAnimationType(AttackerAnimationState.dead);
            onActorDead();
            deaded = true;
            BroadcastMessage ("hide");
        }

        // Runs every dead frame, so any warning shown at the time of death is hidden.
        if (pvpHouseAbilityWarning != null)
        {
            pvpHouseAbilityWarning.hideAbilityWarning();
        }
        // The first time houseFlow sinks below -0.1, the collapse effect plays once, as water in a
        // water world and as a house collapse otherwise.
        if (houseFlow.position.y < -0.1f && collapseEffect)
        {
            if (PVPGameManager.getRuntime().isInWaterWoald)
            {
                BroadcastMessage("effectMakeWithName", "water_hit_01", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                BroadcastMessage("effectMakeWithName", "house_collapse_01", SendMessageOptions.DontRequireReceiver);
            }
            collapseEffect = false;
        }
        // Below -0.8 the reward burst fires once: clamped shareTotemCoin plus the house coin, with
        // treasure for totems and wood or stone if set.
        if (houseFlow.position.y < -0.8f)
        {
            int coin = shareTotemCoin < 0 ? 0 : shareTotemCoin;
            coin += houseCoinInfoObject != null ? houseCoinInfoObject.coin : 0;
            if (coinEffect)
            {
                creatCoinController.targetEruptCoin(coin);
                if (houseInfo.type == (int)HouseType.totem)
                {
                    gameObject.BroadcastMessage("eruptTreasure", SendMessageOptions.DontRequireReceiver);
                }
                if (destoryTowerReward != null)
                {
                    if (destoryTowerReward.rewardType == DatabaseManager.ItemType.wood)
                    {
                        creatCoinController.targetEruptWood(destoryTowerReward.amount);
                    }
                    else if (destoryTowerReward.rewardType == DatabaseManager.ItemType.stone)
                    {
                        creatCoinController.targetEruptStone(destoryTowerReward.amount);
                    }
                }
                coinEffect = false;
            }
        }

        if (flagTransform != null)
        {
            // The flag switches to collapse type 2 once houseFlow's world height falls below the
            // flag's local height; until then it gets type 1.
            if (houseFlow.position.y < flagTransform.localPosition.y)
            {
                flagTransform.gameObject.SendMessage("flagCollapseEffectType", 2, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                flagTransform.gameObject.SendMessage("flagCollapseEffectType", 1, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            // A totem without a Flag child broadcasts the same types, comparing houseFlow against
            // zero instead.
            if (houseInfo.type == (int)HouseType.totem)
            {
                if (houseFlow.position.y < 0)
                {
                    BroadcastMessage("flagCollapseEffectType", 2, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    BroadcastMessage("flagCollapseEffectType", 1, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    public void paues()
    {
        // Freezes the Spine animation by setting its time scale to zero; the state machine keeps
        // running.
        sAnim.timeScale = 0f;
    }

    void specialAttack()
    {
        
        // The warning object is updated every frame whenever special attacks are enabled,
        // including while stunned.
        pvpHouseAbilityWarning.onGamePlayUpDate();
        if (isStunned)
        {
            // A stun resets the countdown and hides the icon, so the full trigger time starts
            // again afterwards.
            specialAtkTimer = 0;
            pvpHouseAbilityWarning.hideHouseAbilityIcon();
            return;
        }
        if (specialAtkTriggerTime > 0 && specialAtksList.Count != 0)
        {
            specialAtkTimer += 1;
        }
        // Both decimal(10,0,0,false,1) values equal 1, so the warning shows one second before
        // firing: with triggerTime 3 and gameFrame 30 it appears at frame 60.
        if (specialAtksList.Count != 0 && specialAtkTrigger == false && specialAtkTimer >= Convert.ToInt32(((decimal)specialAtkTriggerTime - (new decimal(10, 0, 0, false, 1))) / (new decimal(10, 0, 0, false, 1) / (decimal)PVPGameManager.gameFrame)))
        {
            int ability = (int)specialAtksList[skillOrder % specialAtksList.Count];
            pvpHouseAbilityWarning.abilityIconWarning(ability);
            specialAtkTrigger = true;
        }

        // Fires at triggerTime times gameFrame frames, 90 in the same example, then resets both
        // the timer and the trigger.
        if (specialAtksList.Count != 0 && specialAtkTrigger && specialAtkTimer >= Convert.ToInt32((decimal)specialAtkTriggerTime / (new decimal(10, 0, 0, false, 1) / (decimal)PVPGameManager.gameFrame)))
        {
            if (startUseSpecialAttack != null)
            {
                startUseSpecialAttack(this.gameObject);
            }
            skillOrder += 1;
            // skillOrder is increased before indexing, so subtracting 1 picks the same entry the
            // warning showed: with [A, B], A is warned and fired first, then B.
            int nowSkillOrder = (skillOrder - 1) % specialAtksList.Count;
            SpecialAttackType sType = specialAtksList[nowSkillOrder];
            specialAttackController.setPVPActor(attackerMark);
            specialAttackController.specilAttack(sType);
            pvpHouseAbilityWarning.hideHouseAbilityIcon();
            specialAtkTrigger = false;
            specialAtkTimer = 0;
        }
    }

    PVPActor getAttackerTarget()
    {
        // With no soldiers the dino is always the target; otherwise one pre-supplied number
        // decides between the dino and a soldier.
        List<PVPActor> soldierList = pvpSoldierCreateManager.getAllSoldier();
        int solderCount = soldierList.Count;
        PVPActor target = null;
        if (soldierList.Count == 0)
        {
            target = pvpDinoCreateManager.pvpDino;
        }
        else
        {
            // The pick becomes a number from 1 to 100; the dino's share is 50 minus (soldiers -
            // 1), floored at 35, so 6 soldiers give 45 and 20 soldiers give 35.
            int randomList_Number = (randomList[((framNumber + (houseID * 4)) % randomList.Count)] % 100) + 1;
            int random_dino = 50 - (solderCount - 1);
            random_dino = random_dino <= 35 ? 35 : random_dino;
            if (randomList_Number <= random_dino)
            {
                target = pvpDinoCreateManager.pvpDino;
            }
            else
            {
                target = pvpSoldierCreateManager.getOneSoldier();
            }
        }

        return target;
    }

    public void onHit(int _damge, CreatHitFloatTextController.FloatTextType type)
    {
        // Hits above 100 damage play the shake animation, except on egg towers or a dead house;
        // the damage is applied with no element.
        if (_damge > 100 && state != DefenserState.dead && houseInfo.type != (int)HouseType.eggTower)
        {
            sAnim.state.SetAnimation(0, "shake", false);
        }
        hpController.onHit(_damge, type, Element.none, enumElementRelation.None);
    }

    public void houseShake(int shakeLevel)
    {
        if (houseInfo.type == (int)HouseType.totem)
        {
            return;
        }
        // Totems never shake the camera; level 3 passes 0.3 and 0.1 × 2³ = 0.8 as the first and
        // last arguments.
        float shakeMagnitude = Mathf.Pow(2, shakeLevel);
        cameraControl.gameObject.AddComponent<ShakeEffect>().begin(0.1f * (shakeLevel), null, 0.01f, 0.01f, 0f, 0.1f * (shakeMagnitude));
    }

    public override float getOriginalATK()
    {
        if (houseInfo.type == (int)HouseType.eggTower)
        {
            // Egg towers scale dps by atkSpeed, since they fire from animation events rather than
            // from the frame timer.
            return dps * atkSpeed;
        }
        return dps;
    }

    public override float getATK()
    {
        // getBuffAttackRate runs before dpsIncreaseRate is read; its return value is not used
        // here.
        getBuffAttackRate();
        return getOriginalATK()*dpsIncreaseRate;
    }

    public bool isAddDinoSoulBuff = false;
    public override void onBuffCast(BtBuff rootBuff, enumCastType castType, BtBuff castBuff, BtBuffKeeper castKeeper, enumCastEffect castEffect, enumTarget castTarget, BtEvent.ISender[] currentTargets)
    {
        base.onBuffCast(rootBuff, castType, castBuff, castKeeper, castEffect, castTarget, currentTargets);
        pvpHouseAbilityWarning.buffCasting(rootBuff, castType);
    }
    public void addDinoSoulBuff()
    {
        // The flag makes the soul buffs apply once, however often this is called.
        if (isAddDinoSoulBuff == false)
        {
            for (int i = 0; i < dionSoulBuff.Count; i++)
            {
                buffKeeper.addBuff(dionSoulBuff[i]);
            }
             isAddDinoSoulBuff = true;
        }
    }

    public void hideHpBar()
    {
        // Only hides the bar when one exists; the HP logic is unaffected.
        if (hpController.healthBar != null)
        {
            hpController.healthBar.gameObject.SetActive(false);
        }
    }
}
