/*
 * Per-soldier state machine: onGamePlayUpDate dispatches on AttackerState each tick, and while
 * acting the soldier walks to the target's position plus its own x offset, switching to attack
 * once its x matches exactly. Hits come from Spine animation events, which load the attack
 * controller with copies of the skill buffs and orders and fire it. Death runs intoDying, dying,
 * dead, then a fade-out once the dead animation ends; retreat spawns an effect whose callback
 * notifies listeners and removes the soldier. Damage, knockback and buff eligibility are filtered
 * by the current state.
 */
using UnityEngine;

public class Soldier : PVPActor , IHitTarget {

	public enum SoldierState{
		melee,
		launcher,
	};

	public enum AttackerState{
		action,		//動作中
		idle,			//idle 狀態
		intoDying,	//進入垂死狀態
		dying,		//垂死狀態
		dead,
		deadRetreat,		//撤退狀態
		victory,		//勝利狀態
		fail,
		retreat,		// 撤退
		boomerRetreat,	//回力鏢撤退
		pause			// 暫停
	}

	public enum ActionState{
		walk,		//行走
		attack		//攻撃
	}
	//----------------------------
	public enumTarget soldierTypeID;	// 確認回力標類型
	public int soldierID;
	public SoldierState _soldier = SoldierState.launcher;
	public AttackerState state = AttackerState.idle;

	public ActionState actionState;

	public DamageType _abnormalState;

	public GameObject creatPoint;

	public int offSetSeed;

	public SoldierHPIcon soldierHPIcon;

	/// <summary>
	/// Computed by setAttackTarget while its x is still 0, then added to the target position to
	/// give the spot the soldier must stand on.
	/// </summary>
	private Vector3 _offset;

	/// <summary>
	/// Victory wandering: up to three random target x positions, each pick re-enabled when an idle
	/// animation ends.
	/// </summary>
	private bool victoryPostionSet = false;
	private int victoryPostionSetTime = 0;
	private float victoryPostionX;

	public Transform summon;

	private Soldier _soulLinkMaster;
	
	public SoldierState soldier{
		get{
			return _soldier;
		}
	}

	public Soldier soulLinkMaster{
		get{ 
			try{
				return _soulLinkMaster;
			}catch{
				return null;
			}
		}
		set{
			_soulLinkMaster = value;
		}
	}

	protected override string curseAnimationString{
		get{
			// 猶大腳上的符號特效
			return "Ability_013_B_Effect";
		}
	}

	protected override string destroyArmourString{
		get{
			// 咒詛爆防禦特效
			return "Ability_122_B_Effect_2";
		}
	}

	/// <summary>
	/// Retreat listeners: start and active-remove lists run when a normal retreat begins, the
	/// summon-remove delegate when a boomerang retreat begins, and the over delegate when the
	/// retreat effect disappears.
	/// </summary>
	public VoidDelegate soldierRetreatOverDelegate;
	public DelegateList<VoidDelegate> soldierRetreatStartDelegate = new DelegateList<VoidDelegate>();
	public VoidDelegate removePlayerSummonSoldierDelegate;
	public DelegateList<VoidDelegate> activeSoldierRemoveDelegate = new DelegateList<VoidDelegate>();

	/// <summary>
	/// Set once a retreat effect is spawned; setRetreat then refuses to spawn another.
	/// </summary>
	private Transform retreatTransform;

	/// <summary>
	/// Cached x of the GhostFireMaker child; 0 means it has not been read yet.
	/// </summary>
	public float ghostFirePostion = 0f;

	public System.Collections.Generic.List<AttackPattern> attackPatternList = new System.Collections.Generic.List<AttackPattern>();

	/// <summary>
	/// Copied into the attack controller on every attack event, so the controller clearing its own
	/// lists leaves these intact.
	/// </summary>
	public System.Collections.Generic.List<BuffStaticInfoObject.Order> attackSkillOrder = new  System.Collections.Generic.List<BuffStaticInfoObject.Order>();
	public System.Collections.Generic.List<BtBuff> attackSkillBuff = new System.Collections.Generic.List<BtBuff>();
	EffectMaker[] effectMakers;

	//----------------------------	
	//-----------------------
	public override void init (ActorType type)
	{
		// Knife and armour mask may be absent; both are null-checked before use.
		base.init (type);
		attackPatternList.AddRange(GetComponents<AttackPattern>());
		effectMakers = GetComponentsInChildren<EffectMaker>();
		knife = this.GetComponentInChildren<SharkSoldierKnife> ();
		armorMask = GetComponentInChildren<FireManMaskAnimation>();
		cameraControl = PVPGameManager.getRuntime ().cameraCtrl;
	}

	void Update(){
		// From the PaueseReady step onward, victory, fail and dead soldiers are ticked here every
		// frame.
		if (PVPGameManager.getRuntime ().gameStep >= PVPGameManager.PVPGameStep.PaueseReady) {
			if (state == AttackerState.victory || state == AttackerState.fail || state == AttackerState.dead) {
				onGamePlayUpDate ((int)(1f / PVPGameManager.gameFrame));
			}
		}
		// The fade after death advances the Spine animation by one game-frame step per Unity frame
		// alongside the alpha fade.
		if (state == AttackerState.deadRetreat) {
			if(sAnim != null){
				sAnim.Update(1f / PVPGameManager.gameFrame);
			}
			deadRetreat ();
		}

		// Mirrors current HP into the icon every frame.
		if (soldierHPIcon != null) {
			soldierHPIcon.soldierHp = hpController.HP;
		}
	}
	//-----------------------
	public override void onGamePlayUpDate (int frame)
	{
		// Buffs only age during GamePlay, by one tick per call.
		if(PVPGameManager.getRuntime().gameStep == PVPGameManager.PVPGameStep.GamePlay){
			buffKeeper.updateKeeper (1);
		}
		// deadRetreat and pause have no case here; deadRetreat is driven from Update instead.
		switch (state) {
			case AttackerState.idle:
				idle ();
				break;
			case AttackerState.action:
				actionStatrSwitch ();
				break;
			case AttackerState.intoDying:
				intoDying ();
				break;
			case AttackerState.dying:
				dying ();
				break;
			case AttackerState.dead:
				dead ();
				break;
			case AttackerState.victory:
				victory();
				break;
			case AttackerState.retreat:
				retreat();
				break;
			case AttackerState.boomerRetreat:
				boomerRetreat();
				break;
			case AttackerState.fail:
				setFail();
				break;
		}
		if(knife != null){
			knife.onGamePlayUpDate();
		}

		// A walking soldier's animation speed follows the move speed rate; every other case uses
		// the animation speed rate.
		if (aminationC != null) {
			if (state == AttackerState.action && actionState == ActionState.walk) {
				aminationC.setAnimationSpeed (getMoveSpeedRate (animationSpeed));
			}else{
				aminationC.setAnimationSpeed (getAnimationSpeedRate (animationSpeed));
			}
		}

		if (moveController != null) {
			// Movement speed is refreshed only in states that can move, and a stunned soldier gets
			// 0.
			if (state == AttackerState.idle || state == AttackerState.action || state == AttackerState.victory || state == AttackerState.intoDying) {
				float speed = isStunned ? 0 : moveSpeed;
				moveController.setMoveSpeedPercentage (getMoveSpeedRate (speed));
			}
		}
		// 動畫效果
		base.onGamePlayUpDate(frame);		
	}

	void OnDestroy(){
		onActorDestroy();
		if (soldierHPIcon != null || (bool)soldierHPIcon) {
			Destroy (soldierHPIcon.gameObject);
			soldierHPIcon = null;
		}

	}

	public override void onSlaveDestroy (GameObject go)
	{
		Destroy (this.gameObject);	
	}

	public void onHit (int _damge, CreatHitFloatTextController.FloatTextType type){
		
		onHitActor ();
	}

	// 確認角色是否可以施加Buff效果
	public override bool isBuffActivatable() {
		// Only these four states refuse buffs; dying, deadRetreat and boomerRetreat still accept
		// them.
		if (state == AttackerState.dead ||
			state == AttackerState.victory ||
			state == AttackerState.fail ||
			state == AttackerState.retreat) {
			return false;
		}
		return true;
	}

	public override void onDamaged (BtEvent eventCache, float damage)
	{
		base.onDamaged (eventCache, damage);
		BtEvent.AbilityEffectInfo info = null;
		// An Armor soldier hit by a Resist effect whose buffs include the key shown below plays
		// the fire-hit effect and returns, so the shield mask is not shown as well.
		if (soldierTypeID == enumTarget.Armor) {
			info = eventCache.getAbilityEffectInfo (enumAbility.Resist);
			if (info != null) {
				System.Collections.Generic.List<BtBuff> buffList = new System.Collections.Generic.List<BtBuff> (info.buffs);
				BtBuff buff = buffList.Find(x => x.key.Contains("重甲兵"));
				if (buff!=null&&armorMask != null) {
					armorMask.effectMakeWithName ("fire_hitten");
					return;
				}
			}
		}
		// Any Shield effect in the event shows the protecting mask.
		info = eventCache.getAbilityEffectInfo (enumAbility.Shield);
		if (info != null) {
			if (protectingMask != null) {
				protectingMask.protectingMaskShow ();
			}
		}
	}

	public override void onKnocked(BtEvent eventCache, float distance, float time) {
		// Knockback is ignored during a normal retreat, and during a boomerang retreat while the
		// action state is attack.
		if (state == AttackerState.boomerRetreat) {
			if (actionState != ActionState.attack || state == AttackerState.idle) {
				base.onKnocked (eventCache, distance, time);	
			}
		} else if (state != AttackerState.retreat) {
			base.onKnocked (eventCache, distance, time);	
		}
	}

	private void actionStatrSwitch(){
		switch (actionState) {
			case ActionState.walk:
				walk ();
				break;
			case ActionState.attack:
				attack ();
				break;
		}
	}
	//-----------------------
	public void setRetreat(){
		// A boomerang retreat or an already spawned retreat effect makes this a no-op.
		if(state == AttackerState.boomerRetreat || retreatTransform != null){
			return;
		}
		state = AttackerState.retreat;
		isKnocked = false;
		Transform retreat = Resources.Load<Transform>("Soldier/retreat");
		retreatTransform = Instantiate(retreat,this.transform.position,Quaternion.identity) as Transform;
		// The effect calls retreatDelegate on its disappear event, which notifies the over
		// listener and destroys the soldier.
		retreatTransform.GetComponent<RetreatEffectController>().init (this.transform,retreatDelegate);
	}

	public void setVictory(){
		state = AttackerState.victory;
		victory ();
	}

	public void setFail(){
		state = AttackerState.fail;
		// Fail reuses the dead sequence, whose one-time death work is guarded by deaded.
		dead ();
	}
	//-----------------------
	private bool isBoomerAttack = false;

	//SpineEvent事件
	public override void onSpineEvent(Spine.AnimationState state , int trackIndex, Spine.Event e){
		// A hit needs both the animation state text and the event text to contain attack; every
		// event still reaches the effect makers below.
		if (state.ToString().Contains("attack")&&e.ToString().Contains("attack")) {
			//----------------------------
			// attackTarget為空
			if (attackTarget == null) {
				return;
			}
			// 建築物是否被毀滅
			PVPHouse house = attackTarget as PVPHouse;
			if (house.state == PVPHouse.DefenserState.dead) {
				return;
			}
			// 是否在施加區域內
			if (!checkInTargetPosition ()) {
				return;
			}
			Spine.Animation animation = getAnimation(state.ToString());
			// Non-bomb soldiers take their attack rate from the event float scaled by duration
			// over its ceiling; for example float 1 and duration 0.8 give ceiling 1 and rate
			// 1/1*0.8 = 0.8, while bombs keep their current rate.
			int animationDuration = (int)System.Math.Ceiling((double)animation.duration);

			atkAnimationRate = (soldierTypeID == enumTarget.Bomb) ? atkAnimationRate : e.Float / animationDuration * animation.duration ;
			//----------------------------
			attackController.setPVPActor (attackerMark);
			attackController.buffList = new System.Collections.Generic.List<BtBuff>(attackSkillBuff);
			attackController.passOrderList = new System.Collections.Generic.List<BuffStaticInfoObject.Order>(attackSkillOrder);
			attackController.distGameObject = attackTarget.transform;
			attackController.onAttackerToAttack();

			// A bomb switches to boomerang retreat right after firing; isBoomerAttack lets the end
			// handler spawn its retreat effect.
			if(soldierTypeID == enumTarget.Bomb){
				this.state = AttackerState.boomerRetreat;
				isBoomerAttack = true;
			}else if(soldierTypeID == enumTarget.Shark){
				// The knife's fade strength is the number of buffs under this key, capped at 20 by
				// the knife.
				BtBuff[] buffs = buffKeeper.getBuffs("鯊魚兵2");
				if(knife != null){
					knife.hitLevel = buffs.Length;
					knife.onHit();
				}
			}
		}
		if(effectMakers != null){
			for (int i = 0; i < effectMakers.Length; i++) {
				effectMakers[i].effectMakeWithName(e.ToString());
			}
		}
	}

	//SpineEndEvent事件
	public override void onSpineEndEvent(Spine.AnimationState state , int trackIndex){
		// When a bomb's attack animation ends it spawns a retreat effect whose callback only
		// deactivates the soldier; a normal retreat already under way blocks this.
		if(soldierTypeID == enumTarget.Bomb &&  state.ToString ().Contains ("attack") && isBoomerAttack && this.state != Soldier.AttackerState.retreat) {
			this.state = AttackerState.boomerRetreat;
			Transform retreat = Resources.Load<Transform>("Soldier/retreat");
			retreatTransform = Instantiate(retreat,this.transform.position,Quaternion.identity) as Transform;
			retreatTransform.GetComponent<RetreatEffectController>().init (this.transform,boomerReteatDelegate);
		}
		
		// The end of a retreat animation hides the soldier.
		if (state.ToString().Contains("retreat")) {
			gameObject.SetActive(false);
		}
		// The end of the dead animation starts the fade-out and asks this object and its children
		// to make the ghost-fire effect; receivers are optional.
		if (state.ToString().Contains("dead")) {
			this.state = Soldier.AttackerState.deadRetreat;
			BroadcastMessage("ghostFireEffectMake", gameObject, SendMessageOptions.DontRequireReceiver);
		}
		
		// An idle animation ending during victory lets victory pick a new position, within its
		// three-pick limit.
		if (this.state == AttackerState.victory&&state.ToString().Contains ("idle")) {
			victoryPostionSet = false;
		}
	}
	// 取得animationClip
	private Spine.Animation getAnimation(string animationName){
		// Linear search by exact name; returns null when the skeleton data has no animation of
		// that name.
		Spine.ExposedList<Spine.Animation> animationList = sAnim.skeleton.Data.Animations;
		foreach(Spine.Animation animation in animationList){
			if(animation.Name == animationName){
				return animation;
			}
		}
		
		return null;
	}
	
	//SpineStartEvent事件
	public override void onSpineStartEvent(Spine.AnimationState state , int trackIndex){}
	
	public override void onHPClearn(){
		base.onHPClearn();
		// Once fading out, HP loss changes nothing; otherwise the soldier enters intoDying unless
		// already in the death chain.
		if(state == AttackerState.deadRetreat){
			return;
		}
		if (state != AttackerState.intoDying && state != AttackerState.dead && state != AttackerState.dying) {	
			state = AttackerState.intoDying;
		}
	}
	//-----------------------
	private SharkSoldierKnife knife;
	private FireManMaskAnimation armorMask;
	public ProtectingMaskAnimation protectingMask;

	private void attack(){
		if (!checkInTargetPosition()) {	//沒有在正確的攻撃距離時兵卒會走到正確Position繼續攻撃
			actionState = ActionState.walk;
			return ;
		}
		if (state == AttackerState.boomerRetreat) {
			aminationC.playAttackAnimation (enumAnimation.None);	
			return;
		}
		sendAnimationType(AttackerAnimationState.attack);
	}

	private void walk(){
		if (attackTarget == null) {
			return ;
		}
		// Reaching the exact target x switches to attack and stops movement; otherwise a move
		// request toward target plus offset is sent every tick to any receiver.
		if (checkInTargetPosition()) {
			actionState = ActionState.attack;	
			SendMessage("moveStop", SendMessageOptions.DontRequireReceiver);
		}else {
			Vector3 targetPostion = attackTarget.transform.position + _offset;
			SendMessage("moveToPostion", targetPostion, SendMessageOptions.DontRequireReceiver);

			sendAnimationType(AttackerAnimationState.walk);
		}
	}

	private void idle(){
		sendAnimationType(AttackerAnimationState.idle);
	}

	protected override void intoDying(){
		base.intoDying();
		state = AttackerState.dying;
	}

	protected override void dying(){
		base.dying ();
		// dying takes two ticks: the first only sets isDying, the second goes to dead at exactly 0
		// HP or back to action with the dying flags reset.
		if (!isDying) {
			isDying = true;
			return;
		}
		if(state != AttackerState.dead)
		if (hpController.HP == 0f) {
			if(soldierHPIcon != null || (bool)soldierHPIcon){
				Destroy(soldierHPIcon.gameObject);
				soldierHPIcon = null;
			}
			state = AttackerState.dead;
		} else {
			state = AttackerState.action;	
			intoDyingState = false;
			isDying = false;
		}
	}
	protected override void dead(){
		// deaded keeps the death animation, the actor-dead hook and the score update to one run,
		// while dead keeps being ticked from Update.
		if (!deaded) {
			base.dead ();
			sendAnimationType(AttackerAnimationState.dead);
			onActorDead();
			PVPGameManager.getRuntime().upDaterScoreTarget(PVEScorerController.ChallengeType.SoldierChallenge,1f);
			deaded = true;
		}
		// Reads the ghost-fire x once, using 0 as the not-yet-read marker.
		if (ghostFirePostion == 0f) {
			ghostFirePostion = this.transform.FindChild("GhostFireMaker").position.x;
		}
	}

	private CameraControl cameraControl;
	private void victory(){
		// The first pick is an x in [creatPoint-2, creatPoint+3], later picks lie within 4 of the
		// camera; after the third pick the soldier keeps its last target.
		if (!victoryPostionSet && victoryPostionSetTime < 3) {
			if(victoryPostionSetTime == 0){
				victoryPostionX = Random.Range (creatPoint.transform.position.x - 2f, creatPoint.transform.position.x + 3f);
			}else{
				victoryPostionX = Random.Range (cameraControl.transform.position.x - 4f, cameraControl.transform.position.x + 4f);
			}
			victoryPostionSet = true;
			victoryPostionSetTime++;
		}else if (this.transform.position.x == victoryPostionX) {
			sendAnimationType(AttackerAnimationState.victory);
			this.transform.localScale = new Vector3(1,1,1);
		} else {
			if(this.transform.position.x <= victoryPostionX){
				this.transform.localScale = new Vector3(1,1,1);
			}else{
				this.transform.localScale = new Vector3(-1,1,1);
			}
			sendAnimationType(AttackerAnimationState.walk);
			moveController.moveToPostion(new Vector3(victoryPostionX,this.transform.position.y,this.transform.position.z));
		}
		// Buffs are stripped on every victory tick.
		buffKeeper.removeAllBuffsImmediately ();
	}

	private void deadRetreat(){
		// Alpha drops by 0.01 per call, so from full alpha it reaches 0 after roughly 100 calls
		// and the next call destroys the soldier.
		if(sAnim.skeleton.A != 0){
			sAnim.skeleton.A -= 0.01f;
			if(sAnim.skeleton.A <= 0){
				sAnim.skeleton.A = 0;
			}
		} else {
			Destroy(this.gameObject);
		}

	}

	private void retreat(){
		sendAnimationType(AttackerAnimationState.retreat);
		// retreated makes the start and active-remove notifications and the icon removal happen
		// once; handlers whose target equals null are skipped.
		if (!retreated) {
			retreated = true;
			DelegateList<VoidDelegate> retreatDelegate;
			if(soldierRetreatStartDelegate.Count != 0){
				retreatDelegate = new DelegateList<VoidDelegate>(soldierRetreatStartDelegate);
				foreach(VoidDelegate action in retreatDelegate){
					if(action != null && !action.Target.Equals(null)){
						action(this.gameObject);
					}
				}
				retreatDelegate = null;
			}
			if(activeSoldierRemoveDelegate.Count != 0){
				retreatDelegate = new DelegateList<VoidDelegate>(activeSoldierRemoveDelegate);
				foreach(VoidDelegate action in retreatDelegate){
					if(action != null && !action.Target.Equals(null)){
						action(this.gameObject);
					}
				}
				retreatDelegate = null;
			}
			if(soldierHPIcon != null || (bool)soldierHPIcon){
				Destroy(soldierHPIcon.gameObject);
				soldierHPIcon = null;
			}
		}
	}
	/// <summary>
	/// Disappear callback of a normal retreat: notifies the over listener, then destroys the
	/// soldier.
	/// </summary>
	public void retreatDelegate(GameObject go){
		if(soldierRetreatOverDelegate != null && !soldierRetreatOverDelegate.Target.Equals(null)){
			soldierRetreatOverDelegate(this.gameObject);
		}
		Destroy (this.gameObject);
	}
	private bool retreated = false;
	private bool deaded = false;
	private void boomerRetreat(){
		sendAnimationType(AttackerAnimationState.retreat);
		// Like retreat, but notifies the summon-remove delegate instead of the active-soldier
		// list, and its retreat effect later only deactivates the soldier.
		if (!retreated) {
			retreated = true;
			if(soldierRetreatStartDelegate.Count != 0){
				DelegateList<VoidDelegate> retreatDelegate = new DelegateList<VoidDelegate>(soldierRetreatStartDelegate);
				foreach(VoidDelegate action in retreatDelegate){
					if(action != null && !action.Target.Equals(null)){
						action(this.gameObject);
					}
				}
				retreatDelegate = null;
			}
			
			// 回力標結束後，移除SoldierList裡面的該兵
			if(removePlayerSummonSoldierDelegate != null && !removePlayerSummonSoldierDelegate.Target.Equals(null)){
				removePlayerSummonSoldierDelegate(this.gameObject);
			}
			if(soldierHPIcon != null || (bool)soldierHPIcon){
				Destroy(soldierHPIcon.gameObject);
				soldierHPIcon = null;
			}
		}
	}

	public void boomerReteatDelegate(GameObject go){
		this.gameObject.SetActive (false);
	}

	private void paues(){
		
	}
	//-----------------------	
	public void setAttackTarget(PVPActor _target){
		// The offset is computed on the first call; a melee soldier with seed 0 gets x 0, so it is
		// recomputed on every call.
		if (_offset.x == 0f) {
			_offset = walkOffset();
		}
		if (_target == null) {
			attackTarget = null;
		}else if (attackTarget != _target) {	
			attackTarget = _target;
		}
	}

	/// <summary>
	/// Soldiers stand left of the target: melee at -0.7*seed/100, launcher at -(1.5 +
	/// 1.5*seed/100); seed 50 gives -0.35 and -2.25.
	/// </summary>
	private Vector3 walkOffset(){
		float x;
		if (_soldier == SoldierState.melee) {
			x = -(0.7f * (offSetSeed/100f));
		}else {
			x = -(1.5f + 1.5f * (offSetSeed/100f));
		}
		return new Vector3 (x ,0 ,0 );
	}

	private bool checkInTargetPosition(){
		if (attackTarget == null) {
			return false;
		}
		Vector3 tPos = attackTarget.transform.position + _offset;
		// Only x is compared, by exact equality, so y and z differences never stop an attack.
		if (this.transform.position.x == tPos.x) {
			return true;
		}
		return false;
	}
}
