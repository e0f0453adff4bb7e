/*
 * Runs an attacking dino in PVP one frame at a time. Each frame, onGamePlayUpDate picks the first
 * target house, advances an outer state (idle, action, dying, dead, victory, fail) and, inside
 * action, a walk/attack/skill sub-state that drives animation and movement. Damage, skill release,
 * screen effects and sounds come from Spine animation events, not from the frame loop, so they
 * stay in step with the playing animation. Anger points gate the special attack, and get/use
 * counters plus stored reference values back the consistency checks at the end of the class. Three
 * small MonoBehaviours handle layer placement and temporary highlighting of skill targets;
 * TargetHighLight reports its own destruction back to DinoSkillActor.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

/// <summary>
/// Its Spine callbacks receive the animation state as a parameter called state, which hides the
/// AttackerState field, so the field must be written as this.state inside them.
/// </summary>
public class PVPDino : PVPActor, IHitTarget {

    public enum ActionState {
        walk,
        attack,
        skill
    }

    public enum AttackerState
    {
        action,
        idle,
        intoDying,
        dying,
        dead,
        victory,
        fail,
        pause
    }

    public PVPHouseCreateManger pvpHouseCreateManger;
    public ActionState actionState = ActionState.walk;
    /// <summary>
    /// Holds the action state saved by useAngerPointAtk, so onSpineEndEvent can restore it when the
    /// skill animation finishes.
    /// </summary>
    private ActionState lastActionState = ActionState.walk;
    public float atkSpeed;
    public int angerPointMax = 1;
    private float referenceATK;

    public int recordGetAngerPoint = 0;
    public int recordUseAngerPoint = 0;
    
    /// <summary>
    /// The anger value is not held as a plain number; only the angerPoint property reads and writes
    /// it through its formula.
    /// </summary>
    private decimal referenceAngerPoint;
    
    public bool roarOver;
    public bool dinoWinShot;

    private CameraControl cameraControl;

    /// <summary>
    /// Cleared when the dino reaches attack range, so that a later return to walking first waits
    /// for an idle or walk animation before it moves again.
    /// </summary>
    bool startToMove = true;

    public AttackerState state = AttackerState.idle;
    bool skillUseing = false;
    bool deaded = false;
    public DinoSpecialAttackType specialAttack; // 0 until PVPDinoCreateManager sets the dino's ability
    
    EffectMaker[] effectMakers;

    DatabaseManager dbManager;

    public string attackString;

    public Transform battleItemShowPosition;

    public SpecialAttackController_Dino specialAttackController;

    public BtBuff attackDamageBuff;

    public DinoSoulAnimeSystem dinoSoulAnimeSystem;
    public List<DinoStaticInfoObject> soulBuffDinos = new List<DinoStaticInfoObject>();
    public bool isAddDinoSoulBuff = false;

    public List<BuffStaticInfoObject.Order> attackOrderList = new List<BuffStaticInfoObject.Order>();

    /// <summary>
    /// dps gets the real value, while referenceATK keeps it offset by 1000; checkDinoInfoHaveCheat
    /// adds the 1000 back before comparing.
    /// </summary>
    public void setATK(float atkValue)
    {
        dps = atkValue;
        referenceATK = atkValue - 1000;
    }

    /// <summary>
    /// The decimal constructor arguments give -1.0, 1.0 and 200.0, so the setter stores -(v/200) -
    /// 1 and the getter returns -(stored + 1) * 200. Worked: setting 50 stores -1.25, and reading
    /// gives -(-0.25) * 200 = 50; setting 0 stores -1 and reads back as 0.
    /// </summary>
    public int angerPoint
    {
        get
        {
            return System.Convert.ToInt32(new decimal(10, 0, 0, true, 1) * (referenceAngerPoint + new decimal(10, 0, 0, false, 1)) * new decimal(2000, 0, 0, false, 1));
        }
        private set
        {
            decimal _tmpValue = System.Convert.ToDecimal(value);
            referenceAngerPoint = new decimal(10, 0, 0, true, 1) * (_tmpValue / new decimal(2000, 0, 0, false, 1)) - new decimal(10, 0, 0, false, 1);
        }
    }

    protected override string destroyArmourString
    {
        get
        {
            return "Ability_122_B_Effect_2";
        }
    }

    void Start()
    {
        angerPoint = 0;
        // The starting anger grant is counted as gained here, so checkAngerPointHaveCheat can
        // include it on both sides of its comparison.
        recordGetAngerPoint += PVPGameManager.getRuntime().angerPointStartNumber * PVPGameManager.getRuntime().oneAngryPointGetPoint;
        cameraControl = GameObject.Find("CameraPivot").GetComponent<CameraControl>();
        effectMakers = GetComponentsInChildren<EffectMaker>();
        dbManager = DatabaseManager.getRuntime();
    }

	public override void onGamePlayUpDate (int frame) 
    {
        // Buffs tick once per game frame, and only during the GamePlay step; they are frozen while
        // the skill action runs.
        if (PVPGameManager.getRuntime().gameStep == PVPGameManager.PVPGameStep.GamePlay && actionState != ActionState.skill) {
            buffKeeper.updateKeeper(1);
        }
        
        setAttackTarget();

        switch (state) {
        // With no target but a pending skill, the dino still switches to action so the skill
        // animation can play.
        case AttackerState.idle:

                if (attackTarget == null)
                {
                    if (actionState != ActionState.skill) 
                        idle();
                    else 
                    {
                        state = AttackerState.action;
                        actionStatrSwitch();
                    }
                }
                else
                {
                    state = AttackerState.action;
                    actionStatrSwitch();
                }
                break;

            // Losing the target drops back to idle, but actionStatrSwitch still runs this frame
            // with the current action state.
            case AttackerState.action:

                if (attackTarget == null)
                {
                    state = AttackerState.idle;
                    actionStatrSwitch();
                }
                else
                    actionStatrSwitch();
                break;

            case AttackerState.intoDying:
                intoDying();
                break;

            case AttackerState.dying:
                dying();
                break;

            case AttackerState.dead:
                dead();
                break;

            case AttackerState.victory:

                victory();
                break;

        // A failed match goes through the same one-time death handling as a dead dino.
        case AttackerState.fail:
            dead();
            break;
        }

        if (aminationC != null)
        {
            // Walking in action scales the animation by the move-speed rate so the steps match the
            // ground speed; every other state uses the attack-speed-style animation rate.
            if (state == AttackerState.action && actionState == ActionState.walk) {
                aminationC.setAnimationSpeed( getMoveSpeedRate( animationSpeed ) );
            }
            else
                aminationC.setAnimationSpeed( getAnimationSpeedRate( animationSpeed ) );

        }

        if (moveController != null)
        {
            // A stun sets the movement to zero without changing the stored moveSpeed.
            float moveSpeed = isStunned? 0: this.moveSpeed;
            moveController.setMoveSpeedPercentage( getMoveSpeedRate( moveSpeed ) );
        }

        base.onGamePlayUpDate(frame);
    }

    protected override void setHpElementIcon()
    {
        // The element relation against the first house is shown only once the dino has stopped
        // walking; while walking, or with no house, the icon shows the element with no relation.
        if (hpElementIcon != null && PVPGameManager.getRuntime().pvpHouseCreateManger.getFirstHouse() != null && actionState != ActionState.walk) {
            hpElementIcon.setElement(PVPActor.swithEnumElementAndBuffCountElement(buffKeeper.getElement()), BtConst.CheckElementRelation(getCurrentElement(), PVPGameManager.getRuntime().pvpHouseCreateManger.getFirstHouse().getCurrentElement()));
        }
        else 
        {
            if (hpElementIcon != null)
                hpElementIcon.setElement( PVPActor.swithEnumElementAndBuffCountElement(buffKeeper.getElement()), enumElementRelation.None );
        }
    }

    public override bool isBuffActivatable()
    {
        // Buffs are refused only in the end states; intoDying and dying still accept them.
        if (state == AttackerState.dead || state == AttackerState.victory || state == AttackerState.fail)
            return false;
        return true;
    }

    public override void onSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // A roar during victory marks the win shot as soon as the event fires; onSpineEndEvent
        // also sets it when the animation ends.
        if (e.ToString() == "roar")
        {
            SendMessage("playSFX",e.Int, SendMessageOptions.DontRequireReceiver);
            if (this.state == AttackerState.victory && state.ToString().Contains("victory"))
                dinoWinShot = true;
        }

        if (e.ToString().Contains("wave") && PVPGameManager.getRuntime().waterEffectManger != null)
        {
            // The number after the underscore scales the wave: "wave_3" splits into two parts and
            // gives makeWaterWave(60), while a bare "wave" uses 1 and gives 20.
            string[] _strs = e.ToString().Split(new string[]{"_"},System.StringSplitOptions.RemoveEmptyEntries);
            int _num = _strs.Length >= 2 ? System.Convert.ToInt32(_strs[1]) : 1;
            PVPGameManager.getRuntime().waterEffectManger.makeWaterWave( _num * 20 );
        }

        if (e.ToString().Contains("shake"))
        {
            string[] _strs = e.ToString().Split(new string[]{"_"},System.StringSplitOptions.RemoveEmptyEntries);
            // Here the suffix is read only when the split gives exactly two parts. With "shake_2"
            // and no live last house, the camera shake gets 0.1 * 2 = 0.2 and 0.1 * 2 * 2 = 0.4.
            int _num = _strs.Length == 2 ? System.Convert.ToInt32(_strs[1]) : 1;
            // While the last house stands, the shake goes to the target house, and only when the
            // dino is in range; otherwise the camera shakes.
            if (pvpHouseCreateManger.checkLastHouseLive())
            {
                if (checkInAttackPosition())
                    attackTarget.SendMessage("houseShake", _num);
            }
            else
            {
                float _shakeSpeed = 0.1f;
                cameraControl.gameObject.AddComponent<ShakeEffect>().begin(_shakeSpeed * _num, null, 0.01f, 0.01f, 0, _shakeSpeed * _num * _num);
            }
        }
        
        // A skill event during skill use fires the special attack and broadcasts ActiveSkill, then
        // returns early, so attack damage and effect makers do not run for that event.
        if (skillUseing && e.ToString().Contains("skill"))
        {
            specialAttackController.specilAttack(specialAttack);
            atkAnimationRate = 1;
            
            BtTrigger.Notification _notify = new BtTrigger.Notification(enumTriggerTiming.ActiveSkill);
            
            BtTrigger.BroadcastGlobal(_notify);
            return;
        }
        
        // The animation name must contain "attack", the event name must contain "attack", and the
        // dino must be in range before a hit is dealt.
        if (state.ToString().Contains("attack") && e.ToString().Contains("attack") && checkInAttackPosition()) 
        {
            
            // Appends one entry per attack event, with the frame number, to a running text log.
            attackString += "Attack Frame : " + PVPGameManager.getRuntime().gamePlayFrame.ToString() + " || ";
            
            if (attackTarget.GetComponent<PVPHouse>().state == PVPHouse.DefenserState.dead || attackTarget == null)
                return;
            
            //分為真實攻速與預設攻速下的比率
            Spine.Animation _anim = getAnimation(state.ToString());
            // The event's Float is rescaled from a whole-second duration to the real clip length.
            // Worked: duration 1.6 gives _defultRate 2, so an event Float of 1.2 gives 1.2 / 2 *
            // 1.6 = 0.96.
            int _defultRate = (int)Mathf.Ceil(_anim.duration);

            if (checkInAttackPosition())
            {
                atkAnimationRate = e.Float / _defultRate * _anim.duration;
                
                attackController.setPVPActor(attackerMark);

                if (attackDamageBuff != null)
                {
                    // A fresh list is built for each hit, so the controller carries at most this
                    // one damage buff; orders are copied so later edits to attackOrderList do not
                    // change a hit already sent.
                    attackController.buffList = new List<BtBuff>();
                    attackController.buffList.Add(attackDamageBuff);
                }

                if (attackOrderList.Count != 0)
                    attackController.passOrderList = new List<BuffStaticInfoObject.Order>(attackOrderList);
                attackController.onAttackerToAttack();
                
            }
        }

        //effect
        foreach (EffectMaker _em in effectMakers)
        {
            _em.effectMakeWithName(e.ToString());
        }
    }
    
    public override void onSpineEndEvent(Spine.AnimationState state, int trackIndex)
    {   
        
        // When the skill animation ends, skill use is cleared and the walk or attack state saved
        // before the skill comes back.
        if (skillUseing && state.ToString().Contains("skill"))
        {
            skillUseing = false;
            actionState = lastActionState;
        }
        
        if (this.state == AttackerState.victory && state.ToString().Contains("victory"))
        {
            roarOver = true;
            dinoWinShot = true;
        }
    }

    public override void onSpineStartEvent(Spine.AnimationState state, int trackIndex)
    {
        
    }

    /// <summary>
    /// Searches the skeleton's animations by exact name and returns null when none matches, so a
    /// caller must have a clip named after the current state.
    /// </summary>
    Spine.Animation getAnimation(string animationName)
    {
        ExposedList<Spine.Animation> _animations  = sAnim.skeleton.Data.Animations;
        
        foreach (Spine.Animation _anim in _animations)
        {
            if (_anim.Name == animationName)
                return _anim;
        }
        
        return null;
    }

    public void onHit(int _damge, CreatHitFloatTextController.FloatTextType type)
    {

    }

    /// <summary>
    /// Starts dying only from a live state, so repeated calls while already dying or dead do not
    /// restart the sequence.
    /// </summary>
    public override void onHPClearn()
    {
        base.onHPClearn();
        
        if (state != AttackerState.intoDying && state != AttackerState.dying && state != AttackerState.dead)
        {
            state = AttackerState.intoDying;
        }
    }

    void actionStatrSwitch()
    {
        switch (actionState) {
        case ActionState.walk:
            walk();
            break;
        case ActionState.attack:
            attack();
            break;
        case ActionState.skill:
            skill();
            break;
        }
    }

    void attack()
    {

        // Falling out of range switches back to walk, and that walk runs on the next frame.
        if (!checkInAttackPosition())
            actionState = ActionState.walk;
        else
            sendAnimationType(AttackerAnimationState.attack);
    }

    void walk()
    {
        if (attackTarget == null)
            return;

        if (!startToMove)
        {
            // After an attack, movement resumes only once the skeleton reports an idle or walk
            // animation.
            if (sAnim.state.ToString().Contains("idle") || sAnim.state.ToString().Contains("walk"))
                startToMove = true;

            return;
        }
        
        if (checkInAttackPosition())
        {
            actionState = ActionState.attack;
            startToMove = false;
            SendMessage("moveStop",SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            sendAnimationType(AttackerAnimationState.walk);
            Vector3 _targetPosition = attackTarget.transform.position;

            // The move order is sent only once the walk animation is actually playing, not on the
            // frame it was requested.
            if (sAnim.state.ToString().Contains("walk"))
                SendMessage("moveToPostion", _targetPosition, SendMessageOptions.DontRequireReceiver);
        }
    }

    void skill()
    {
        // Stays true until onSpineEndEvent sees the skill animation end; onSpineEvent needs it to
        // release the special attack.
        skillUseing = true;

        sendAnimationType(AttackerAnimationState.skill);
    }

    void idle()
    {
        sendAnimationType(AttackerAnimationState.idle);
    }
    
    /// <summary>
    /// The base handling runs once, and then the state moves to dying, so intoDying is not repeated
    /// on the next frame.
    /// </summary>
    protected override void intoDying()
    {
        base.intoDying();
        state = AttackerState.dying;
    }
    
    protected override void dying()
    {
        // The first call only sets isDying and returns, which delays the HP check by one frame.
        if (!isDying)
        {
            isDying = true;
            return;
        }
        
        if (state != AttackerState.dead)
        {
            // At zero HP the dino dies; any HP left revives it to action and clears both dying
            // flags so it can die again later.
            if (hpController.HP == 0)
                state = AttackerState.dead;
            else
            {
                state = AttackerState.action;
                intoDyingState = false;
                isDying = false;
            }
        }
                
    }

    protected override void dead()
    {
        // deaded makes this run once, although dead and fail call it every frame; anger is reset
        // and the soul animation is stopped.
        if (!deaded)
        {
            sendAnimationType(AttackerAnimationState.dead);
            onActorDead();
            deaded = true;
            angerPoint = 0;
            if (dinoSoulAnimeSystem != null)
                dinoSoulAnimeSystem.stopPlay(false);
            base.dead();
        }
    }

    void victory()
    {
        
        // Runs every frame in victory, so the animation request and buff removal repeat.
        sendAnimationType(AttackerAnimationState.victory);
        buffKeeper.removeAllBuffsImmediately();
        
    }   

    void setAttackTarget()
    {
        PVPActor _actor = pvpHouseCreateManger.getFirstAttackTargetHouse();
        attackTarget = _actor == null ? null : _actor;
    }

    bool checkInAttackPosition()
    {
        if (attackTarget == null)
            return false;

        Vector3 _targetPosition = attackTarget.transform.position;

        // The dino counts as in range once its x reaches or passes the target's x, so it advances
        // toward increasing x.
        if (transform.position.x >= _targetPosition.x)
            return true;

        return false;
    }
    

    
    public void addAngerPoint(int point)
    {
        // Only the part that fits under the cap is recorded as gained. Worked: with max 100,
        // current 90 and +20, the record grows by 10 and anger clamps to 100; at the cap nothing
        // is recorded.
        if (angerPoint < angerPointMax)
            recordGetAngerPoint += (angerPoint + point) < angerPointMax ? point : angerPointMax - angerPoint ;
        angerPoint = angerPoint + point;
        if (angerPoint > angerPointMax)
            angerPoint = angerPointMax;
    }
    
    public bool cheeckAngerPointToAtk()
    {
        // In replay mode the skill is always allowed, whatever the anger or state.
        if (dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.replay)
            return true;
        
        // Cleanup abilities return from their own branch but apply the same rule as the rest: a
        // live state, no skill already running, and full anger.
        if (specialAttack == DinoSpecialAttackType.Cleanup_101 ||
            specialAttack == DinoSpecialAttackType.Cleanup_102)
        {
            if (state == AttackerState.action || state == AttackerState.idle)
            {
                if (actionState != ActionState.skill && angerPoint == angerPointMax )
                    return true;
            }
            return false;
        }

        
        if (state == AttackerState.action || state == AttackerState.idle)
        {
            if (actionState != ActionState.skill && angerPoint == angerPointMax )
                return true;
        }
        return false;
    }
    /// <summary>
    /// Uses the anger point atk.
    /// </summary>
    /// <returns><c>true</c>, if anger point atk was used, <c>false</c> otherwise.</returns>
    public bool useAngerPointAtk()
    {
        // Saves the current action so it can be restored after the skill, empties anger, and
        // counts one use; the skill itself starts through actionStatrSwitch on a later frame.
        if (cheeckAngerPointToAtk()) {
            lastActionState = actionState;
            actionState = ActionState.skill;
            angerPoint = 0;
            
            recordUseAngerPoint++;
            return true;
        }

        return false;

    }

    public bool checkAngerPointHaveCheat()
    {
        PVPGameManager _gameManger = PVPGameManager.getRuntime();
        // The most anger a dino could gain: points from created houses and from the starting
        // count, each times the per-point value, plus anger from battle items.
        int _maxPoint = pvpHouseCreateManger.getTotalCreateAngerPoint() * _gameManger.oneAngryPointGetPoint 
                        + _gameManger.angerPointStartNumber * _gameManger.oneAngryPointGetPoint 
                + _gameManger.pvpBattleItemManager.createAngerPoint;

        // Each use empties a full bar, so every use counts as angerPointMax points.
        int _usePoint = recordUseAngerPoint * angerPointMax;
        
        // Returns true when more was recorded as gained than could be earned, or when more was
        // used than gained.
        if (recordGetAngerPoint > _maxPoint)
            return true;

        if (_usePoint > recordGetAngerPoint)
            return true;
        
        return false;
    }
    
    public bool checkDinoInfoHaveCheat()
    {
        DinoDynamicInfoObject _info = PVPGameManager.getRuntime().pvpDinoCreateManager.dinoInfo;
        
        DinoStaticInfoObject _dinoInfo = dbManager.dinoSettings[_info.staticDataID];
                
        // Rebuilds the attack from stored dino data, then compares attack per attack-speed with
        // the reference value after the 1000 offset is added back; any difference returns true.
        int _atk = Dino.getAtk(_info, _dinoInfo, dbManager,PVPGameManager.getRuntime().pvpOffensiveInfoTribalInfo,
                     PVPGameManager.getRuntime().pvpOffensiveGuildSummaryInfoObject);
        
        return !((_atk / _dinoInfo.atkSpeed) == Mathf.RoundToInt(referenceATK + 1000)) ;
    }

    public bool checkDinoHpHaveCheat()
    {
        return gameObject.GetComponent<HPController>().checkHPHaveCheat();
    }

    public override void onBuffCast(BtBuff rootBuff, enumCastType castType, BtBuff castBuff, BtBuffKeeper castKeeper, enumCastEffect castEffect, enumTarget castTarget, BtEvent.ISender[] currentTargets)
    {
        // After the base cast handling, the soul animation, when present, also gets the cast so it
        // can react.
        base.onBuffCast(rootBuff, castType, castBuff, castKeeper, castEffect, castTarget, currentTargets);
        if (dinoSoulAnimeSystem != null)
            dinoSoulAnimeSystem.buffCasting(rootBuff,castType);
    }

    /// <summary>
    /// The soul buffs are added once; the flag stops repeat calls from stacking them.
    /// </summary>
    public void addDinoSoulBuff()
    {
        if (isAddDinoSoulBuff == false)
        {
            for (int i = 0 ; i < dionSoulBuff.Count ; i++)
            {
                buffKeeper.addBuff(dionSoulBuff[i]);
            }
            isAddDinoSoulBuff = true;
        }
    }
}



public class PVPDinoLayerSet : MonoBehaviour {

    public bool setDinoAtFront = false;
    Transform dinoLayer_back;
    Transform dinoLayer_front;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Finds both layer objects by name on each call. The z is set before reparenting, and
    /// assigning transform.parent keeps the world position, so the chosen layer's depth is kept.
    /// </summary>
    public void setDinoLayer()
    {
        dinoLayer_back = GameObject.Find("DinoLayer_Back").transform;
        dinoLayer_front = GameObject.Find("DinoLayer_Front").transform;

        if (setDinoAtFront)
        {
            transform.position = new Vector3(transform.position.x,transform.position.y,dinoLayer_front.position.z);
            transform.parent = dinoLayer_front;
        }else
        {
            transform.position = new Vector3(transform.position.x,transform.position.y,dinoLayer_back.position.z);
            transform.parent = dinoLayer_back;
        }
    }
}


/// <summary>
/// Sends onPatternAttack once per highlight cycle, attaches TargetHighLight to the chosen targets,
/// and restores them all on reset.
/// </summary>
public class DinoSkillActor : MonoBehaviour
{
    bool inHightLight = false;
    List<TargetHighLight> targetList = new List<TargetHighLight>();
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void setHightLightTarget()
    {
        if (!inHightLight)
        {
            // The message goes out only on the first call; later calls do nothing until
            // hightLightReset clears the flag.
            SendMessage("onPatternAttack",SendMessageOptions.DontRequireReceiver);
            inHightLight = true;
        }
    }

    public void hightLightSet(Transform target)
    {
        if (target == null)
            return;

        // A target that already has a highlight is skipped, so it is not pushed forward twice or
        // listed twice.
        if (target.gameObject.GetComponent<TargetHighLight>() != null)
            return;
        
        TargetHighLight _HLight = target.gameObject.AddComponent<TargetHighLight>();
        targetList.Add(_HLight);
        _HLight.highLightDestroyDelegate += hightLightDestroyDelegate;
        _HLight.setHighLightTarget();
    }

    public void hightLightReset()
    {
        if (inHightLight)
        {
            // resetHighLightTarget destroys the component, but Unity runs the destroy after the
            // current update, so the delegate that removes it from targetList does not change the
            // list during this loop.
            for (int i = 0 ; i < targetList.Count ; i++)
            {
                TargetHighLight _tarGet = targetList[i];
                _tarGet.resetHighLightTarget();
            }
            inHightLight = false;
        }
    }

    public void hightLightDestroyDelegate(TargetHighLight _sender)
    {
        targetList.Remove(_sender);
    }
}


//use in dinoSkillActor
public class TargetHighLight : MonoBehaviour
{
    Vector3 startPosition;

    public DelegateList<TargetHighLightDelegate> highLightDestroyDelegate = new DelegateList<TargetHighLightDelegate>();

    // Use this for initialization
    void Start ()
    {
	
    }
	
    // Update is called once per frame
    void Update ()
    {
	
    }

    /// <summary>
    /// Calls every registered listener with this component, so DinoSkillActor drops it from its
    /// list whether it was removed by reset or destroyed another way.
    /// </summary>
    void OnDestroy()
    {
        if (highLightDestroyDelegate.Count != 0)
        {
            for (int i = 0 ; i < highLightDestroyDelegate.Count ; i++)
            {
                highLightDestroyDelegate[i](this);
            }
        }
    }

    public void setHighLightTarget()
    {
        Transform _layer = GameObject.Find("HightLightLayer").transform;
        startPosition = transform.position;
        // The new z is the layer's z plus (z + 2). Worked: z -1 on a layer at -10 becomes -9. The
        // full start position is saved first for the reset.
        transform.position = new Vector3(transform.position.x,transform.position.y,_layer.position.z + (transform.position.z - -2f));
    }

    public void resetHighLightTarget()
    {
        // Restores x, y and z to where they were at highlight time, then removes only this
        // component; the target object remains.
        transform.position = startPosition;
        Destroy(this);
    }
}
