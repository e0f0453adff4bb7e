/*
 * Runs one PVP ability effect object from spawn to destruction. On Start it registers with the
 * effect manager, or destroys itself if effect creation is stopped, then hooks Spine events and
 * parents itself under the hit target or the ability layer. Each game frame onGamePlayUpDate
 * advances Spine skeletons at a fixed step, and the attack fires in one of three ways: on Spine
 * "attack" events, once for Animator effects, or every frame until targets and item creators are
 * used up. Ending paths switch a skeleton to animation index 0, set the Animator's LoopOver flag
 * or destroy the object, and OnDestroy notifies every registered delegate.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Animation = Spine.Animation;
using AnimationState = Spine.AnimationState;
using Event = Spine.Event;

public class AbilityEffectController : MonoBehaviour
{
	private PVPGameManager pvpGameManager;
	
	public Animator animator;
	public SkeletonFixedAnimation sAnim;
	/// <summary>
	/// Animation list of sAnim's skeleton data; abilityEffectLoopOver uses index 0 and
	/// abilityEffectIntoLoop uses index 1.
	/// </summary>
	ExposedList<Animation> skeletonAnimations;
	public List<SkeletonFixedAnimation> skeletonAnimsList = new List<SkeletonFixedAnimation>();
	string sAnimName;
	
	public bool loopAbility = false;
	public bool isDinoAbility = false;
	
	protected Transform attackTarget;
	
	/// <summary>
	/// Set on the first abilityEffectSet call so that later calls, including the one from Start,
	/// return at once.
	/// </summary>
	protected bool isSetAbilityEffect = false;
	protected bool isAttack = false;
	public AttackerMark attackerMark;
	public AttackController attackController;
	/// <summary>
	/// Each live entry is called with this gameObject from OnDestroy.
	/// </summary>
	public DelegateList<VoidDelegate> abilityEffectyDelegate = new DelegateList<VoidDelegate>();
	public List<BuffStaticInfoObject.Order> passOrderList = new List<BuffStaticInfoObject.Order>();
	public List<BtBuff> buffList = new List<BtBuff>();
	
	/// <summary>
	/// Seconds passed to Destroy when the frame-driven attack path in onGamePlayUpDate finishes.
	/// </summary>
	public float delaytDestroyTime = 0;
	
	private List<AttackPattern> attackPatternList = new List<AttackPattern>();
	private List<AttackController> attackControllerList = new List<AttackController>();
	/// <summary>
	/// Launcher destinations, filled once by getDistGameObject and consumed from the front, one per
	/// launcher per attack call.
	/// </summary>
	private List<Transform> distGameObjectList = new List<Transform>();
	private List<BattleItemCreater> battleItemCreaterList = new List<BattleItemCreater>();
	
	void Start()
	{
		abilityEffectSet();
		layerSet();
		
		SendMessage("playSFX", 0, SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void setHitTarget(Transform target) 
	{ 
		attackTarget = target; 
		
		// Start also calls layerSet, so a target given later moves the effect under that target.
		layerSet();
	}
	
	protected virtual void layerSet()
	{
		Transform parentTransform;
		// Only a target carrying a PVPActor becomes the parent; any other target, or none, sends
		// the effect to the object named "AbilityLayer".
		PVPActor actor = attackTarget != null ? attackTarget.GetComponent<PVPActor>() : null;

		// 피격체가 있으면, 피격체 하위에 생성.
		parentTransform = actor != null ? attackTarget : GameObject.Find ("AbilityLayer").transform;

		// 없으면 어빌리티 레이어에 생성
		transform.parent = parentTransform;
		
		// zbuffer 계산.
		Vector3 localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -0.01f);
		transform.localPosition = localPosition;
	}
	
	public virtual void abilityEffectSet()
	{
		if (isSetAbilityEffect == true)
			return;
		
		isSetAbilityEffect = true;
		
		pvpGameManager = PVPGameManager.getRuntime();
		
		attackPatternList.AddRange(GetComponents<AttackPattern>());
		attackControllerList.AddRange(GetComponents<AttackController>());
		battleItemCreaterList.AddRange(GetComponents<BattleItemCreater>());
		
		// When the manager is blocking new effects the object is destroyed without registering or
		// hooking any animation events.
		if (pvpGameManager.pvpEffectCreateManager.stopEffectCtreat == true)
		{
			Destroy(gameObject);
		}
		else
		{
			pvpGameManager.pvpEffectCreateManager.creatEffect(this);
			if (animator == null)
				animator = GetComponent<Animator>();
			if (sAnim == null)
				sAnim = GetComponent<SkeletonFixedAnimation>();
			if (sAnim != null)
			{
				skeletonAnimations = sAnim.skeleton.Data.Animations;
				sAnim.state.Event += onSpineEvent;
				sAnim.state.Complete += onSpineEndEvent;
				sAnim.state.Start += onSpineStartEvent;
				
				// Keeps the text form of the state object, which the complete handler also
				// inspects through ToString.
				sAnimName = sAnim.state.ToString();
			}
			if (skeletonAnimsList.Count != 0)
			{
				foreach (SkeletonFixedAnimation state in skeletonAnimsList)
				{
					ExposedList<Animation> skeletonAnimsNames = state.skeleton.Data.Animations;
					// Each listed skeleton starts its last animation, looped, on a track equal to
					// its list index; abilityEffectIntoLoop later uses that track number as the
					// list index.
					string sAnimsName = skeletonAnimsNames.Items[skeletonAnimsNames.Count - 1].Name;
					int trackIndex = skeletonAnimsList.IndexOf(state);
					state.state.SetAnimation(trackIndex, sAnimsName, true);
					state.state.Event += onSpineEvent;
					state.state.Complete += onSpineEndEvent;
					state.state.Start += onSpineStartEvent;
				}
			}
		}
	}
	
	protected void OnDestroy()
	{
		for( int i = 0; i < abilityEffectyDelegate.Count; i++ )
		{
			// Entries that are null, or whose target compares equal to null, are skipped; for
			// Unity objects the equality check is also true once the object has been destroyed.
			if(abilityEffectyDelegate[i] != null && abilityEffectyDelegate[i].Target.Equals(null) == false)
			{
				abilityEffectyDelegate[i]( gameObject );
			}
		}
	}
	
	private void getDistGameObject()
	{
		// The list is built only while empty, so repeated attack calls keep draining one queue
		// instead of refilling it.
		if (distGameObjectList.Count != 0)
			return;
		
		if (attackTarget != null)
			distGameObjectList.Add(attackTarget.transform);
		
		for (int i = 0 ; i < attackPatternList.Count ; i++)
			distGameObjectList.AddRange(attackPatternList[i].getAttackActorTransform());
	}
	
	private void attackPatternListAttack()
	{
		for (int i = 0 ; i < attackControllerList.Count ; i++)
		{
			attackControllerList[i].setPVPActor(attackerMark);
			// Each controller gets its own list copies, so later changes to this effect's lists do
			// not reach controllers that have already fired.
			attackControllerList[i].passOrderList = new List<BuffStaticInfoObject.Order>(passOrderList);
			attackControllerList[i].buffList = new List<BtBuff>(buffList);

			// Launchers are detected by type name and consume one destination each; every other
			// controller and every item creator runs again on each call.
			if (attackControllerList[i].GetType().ToString().Contains("Launcher"))
			{
				if (distGameObjectList.Count == 0)
				{
					getDistGameObject();
				}
				if (distGameObjectList.Count != 0)
				{
					attackControllerList[i].distGameObject = distGameObjectList[0];
					attackControllerList[i].onAttackerToAttack();
					distGameObjectList.RemoveAt(0);
				}
				else if (attackPatternList.Exists(p => p.GetType().ToString().Contains("AttackPattern_HitLauncherSoliders")))
				{
					// With no destinations left and a HitLauncherSoliders pattern present, the
					// launcher fires five empty projectiles at the scene's
					// SoldierPoint_LauncherCenter point.
					for (int j = 0 ; j < 5 ; ++j)
					{
						attackControllerList[i].distGameObject = PVPGameManager.getRuntime().pvpHouseCreateManger.sceneAttackPoint.FindChild("SoldierPoint_LauncherCenter");
						((AttackController_Launcher)attackControllerList[i]).createEmptyProjectile();
					}
				}
			}
			else
				attackControllerList[i].onAttackerToAttack();
		}
		for (int i = 0 ; i < battleItemCreaterList.Count ; i++)
			battleItemCreaterList[i].createItem();
	}
	
	private bool checkAttackOver()
	{
		bool isCreateItemOver = true;
		// Without item creators the attack is over once the destination queue is empty. Example:
		// targets A, B and C with one launcher fire one target per frame, and the check returns
		// true on the third frame.
		if (battleItemCreaterList.Count == 0)
		{
			isCreateItemOver = distGameObjectList.Count == 0;
			return isCreateItemOver;
		}
		
		for (int i = 0 ; i < battleItemCreaterList.Count ; i++)
		{
			isCreateItemOver = battleItemCreaterList[i].isCreateItemOver();
			if (isCreateItemOver == false)
				return isCreateItemOver;
		}
		return isCreateItemOver;
	}
	
	public virtual void onGamePlayUpDate(int frame)
	{
		if (sAnim != null)
		{
			// A fixed step keeps the animation tied to game frames rather than real time; with a
			// gameFrame of 30, each call advances 1/30 s.
			sAnim.Update(1f / PVPGameManager.gameFrame);
		}
		else if (skeletonAnimsList.Count != 0)
		{
			foreach (SkeletonFixedAnimation sa in skeletonAnimsList)
			{
				sa.Update(1f / PVPGameManager.gameFrame);
			}
		}
		else if (animator != null)
		{
			// Animator effects attack once here; their ending is driven by the Animator event
			// methods below.
			if (isAttack == false)
			{
				attackPatternListAttack();
				isAttack = true;
			}
		}
		else if (isAttack == false)
		{
			attackPatternListAttack();
			if (checkAttackOver())
			{
				isAttack = true;
				Destroy(gameObject, delaytDestroyTime);
			}
		}
	}
	
	public virtual void onSpineEvent(AnimationState state, int trackIndex, Event e)
	{
		if (e.ToString().Contains("attack"))
		{
			attackPatternListAttack();
		}
	}
	
	public void onSpineEndEvent(AnimationState state, int trackIndex, int loopCount)
	{
		// Both conditions read the state's ToString text, so they depend on the current animation
		// names; a completed animation whose name contains "start" moves into the loop.
		if (state.ToString().Contains("end"))
		{
			Destroy(gameObject);
		}
		
		if (loopAbility == false)
		{
			abilityEffectLoopOver();
		}
		
		if (state.ToString().Contains("start"))
			abilityEffectIntoLoop(trackIndex);
	}
	
	public void onSpineStartEvent(AnimationState state, int trackIndex)
	{
	}
	
	#region 어빌리티 붙어 있는 애니메이터 에니메이션 이벤트 함수
	
	public void setLoopTime(float time)
	{
		
	}
	
	/// <summary>
	/// 어빌리티 공격시(발사)
	/// </summary>
	public void onAttack()
	{
		
	}
	
	/// <summary>
	/// end스텝에서 호출될 경우엔 어빌리티 애니메이션 스테이트의 EndStepEnd와 연결시키기
	/// end스텝이 아닐 경우엔 어빌리티 애니메이션 스테이트의 EndStepEnd와 연결시키기
	/// </summary>
	public void endStepEnd()
	{
		Destroy(gameObject);
	}
	
	public void loopSetpEnd()
	{
		if (loopAbility == false)
			animator.SetBool("LoopOver",true);
	}
	
	/// <summary>
	/// 대상 타격
	/// </summary>
	public void hitTarget()
	{
		if (animator != null)
			animator.SetBool("LoopOver", true);
	}
	
	public void stopLoop()
	{
		if (animator != null)
			animator.SetBool("LoopOver", true);
	}
	
	#endregion
	
	/// <summary>
	/// 공격자가 죽었을 경우.
	/// </summary>
	public void onTargetActorDeadDelegate(GameObject go)
	{
		// Registered as a death callback; it ends the loop the same way as removeAbilityEffect.
		abilityEffectLoopOver();
	}

	public void removeAbilityEffect()
	{
		abilityEffectLoopOver();
	}

	void abilityEffectLoopOver()
	{
		if (gameObject == null)
			return;
		
		if (sAnim != null && skeletonAnimations != null)
		{
			//루프 함수
			if (skeletonAnimations.Count > 2)
			{
				sAnimName = skeletonAnimations.Items[0].Name;
				sAnim.state.SetAnimation(0, sAnimName, false);
			}
			else
			{
				Destroy(gameObject);
			}
		}
		else if (skeletonAnimsList.Count != 0)
		{
			for (int i = 0; i < skeletonAnimsList.Count; i++)
			{
				SkeletonFixedAnimation state = skeletonAnimsList[i];
				ExposedList<Animation> skeletonAnimsNames = state.skeleton.Data.Animations;
				// The first listed skeleton with more than two animations plays its index 0 looped
				// on its own track, and the loop returns; listed skeletons before it call Destroy.
				if (skeletonAnimsNames.Count > 2)
				{
					string sAnimsName = skeletonAnimsNames.Items[0].Name;
					state.state.SetAnimation(i, sAnimsName, true);
					return;
				}
				else
				{
					Destroy(gameObject);
				}
			}
		}
		else if (animator != null)
		{
			animator.SetBool("LoopOver", true);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	void abilityEffectIntoLoop(int trackIndex)
	{
		if (sAnim != null)
		{
			// Unlike the list branch, the single skeleton always switches to its loop animation on
			// track 0.
			if (skeletonAnimations.Count > 2)
			{
				sAnimName = skeletonAnimations.Items[1].Name;
				sAnim.state.SetAnimation(0, sAnimName, true);
			}
			else
			{
				Destroy(gameObject);
			}
		}
		else if (skeletonAnimsList.Count != 0)
		{
			SkeletonFixedAnimation state = skeletonAnimsList[trackIndex];
			ExposedList<Animation> skeletonAnimsNames = state.skeleton.Data.Animations;
			if (skeletonAnimsNames.Count > 2)
			{
				string sAnimsName = skeletonAnimsNames.Items[1].Name;
				state.state.SetAnimation(trackIndex, sAnimsName, true);
						
			}
			else
			{
				Destroy(gameObject);
			}
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	// 파괴
	public void destroyAbliltyEffect()
	{
		Destroy(gameObject);
	}

	public virtual void setPVPActor(AttackerMark actor)
	{
		attackerMark = actor;
	}
}
