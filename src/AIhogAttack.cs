/*
 * Runs a tribe event where a visitor is chased by a hog and the player must catch it. startEvent
 * spawns the visitor and hog off screen and sets this AI. Update dodges the hog, waves and wanders
 * toward targetPosX while asking for help, until hogArrested starts the thanks sequence or the
 * time limit gives up the event. In both cases the stage ends as leaveTribe or cancelEvent, Update
 * waits for the villager to leave the screen, and ending unhooks the tap handler and queues
 * AIfadeout.
 */
using UnityEngine;
using System.Collections;

public class AIhogAttack : AIbase {
	private enum HogAttackStages {
		eventHint , thanksPlayer , aborted , leaveTribe , cancelEvent
	};

	private Villager villager;
	private SLGtalker slgTalker;
	private SLGdrager slgDrager;
	private SLGwalker slgWalker;
	private SkeletonAnimation sAnim;
	private Hog hog;
	private FriendInfoObject friend;
	private float targetPosX;
	private float endTime;
	private float movementTimer;
	/// <summary>
	/// Starts at eventHint, the enum's first value, since begin never sets it.
	/// </summary>
	private HogAttackStages stage;
	private int currentMovement;
	
	public AIhogAttack() {}
	
	
	public override void begin(float duration, params object[] param) {
		base.begin(duration, param);
		
		this.villager = slgPeople.villager;
		this.slgWalker = slgPeople.slgWalker;
		this.slgDrager = slgPeople.slgDrager;
		this.slgTalker = slgPeople.slgTalker;
		this.sAnim = slgPeople.villager.sAnim;
		this.hog = param[0] as Hog;
		this.friend = param[1] as FriendInfoObject;
		// Must be a boxed float, as the cast is an unboxing; startEvent passes 1f.
		this.targetPosX = (float)param[2];
		this.aiCtrl.gossipParams = new string[1]{this.friend.name};
		
		this.endTime = Time.time + duration;
		UIEventListener l = GetComponent<UIEventListener>();
		l.OnTapDelegateList.Insert(0, this.onTap);
		this.slgDrager.dragLock = true;
	}

	public override string getGossipGroupName() {
		switch(this.stage) {
		case HogAttackStages.eventHint:
			return "AIhogAttack(Hint)";
		case HogAttackStages.thanksPlayer:
			return "AIthanks";
		case HogAttackStages.aborted:
			return "AIhogAttack(Abort)";
		case HogAttackStages.cancelEvent:
			return "AIhogAttack(Canceled)";
		case HogAttackStages.leaveTribe:
			return "AIhogAttack(Leave)";
		default:
			return string.Empty;
		}
	}

	private void Update() {
		if(this.aiCtrl == null)
			return;

		if(this.stage == HogAttackStages.leaveTribe || this.stage == HogAttackStages.cancelEvent) {
			// Keeps walking until isInScreen with margin 5 reports the villager off screen, then
			// ends.
			if(CameraControl.isInScreen(this.transform.position, 5f)) {
				return;
			}
			this.ending();
			return;
		}

		if(this.stage != HogAttackStages.eventHint) {
			return;
		}
		// Timeout only while duration is positive; a tap or an arrest sets it to -1.
		if((this.duration > 0) && (Time.time > endTime)) {
			this.stage = HogAttackStages.aborted;
			// Flees away from the hog; stage is still aborted when gossiping starts and only then
			// becomes cancelEvent.
			if(this.hog.transform.position.x > this.villager.transform.position.x) {
				this.slgWalker.setTarget(-100f);
			} else {
				this.slgWalker.setTarget(100f);
			}
			this.slgTribalManager.giveUpEvent();
			this.slgPeople.startGossiping(this.gameObject);
			this.stage = HogAttackStages.cancelEvent;
			this.hog.cancelEvent();
			return;	// 도둑이 이미 취소를 알림
		}

		float dir = this.hog.transform.position.x - this.villager.transform.position.x;
		// Within 3 units the villager runs 10 units away from the hog and restarts the wander
		// cycle, again each frame the hog stays that close.
		if(Mathf.Abs(dir) < 3f) {	// 오른쪽 손에 닿으면
			this.slgWalker.setTarget(this.villager.transform.position.x - Mathf.Sign(dir) * 10f, 3);
			this.movementTimer = Random.Range(1.5f, 3f);
			this.currentMovement = 0;
			return;
		}

		if(this.slgTalker.currentDialogBubble == null) {
			this.slgTalker.say("EventIssuer", -1);
		}

		this.movementTimer -= Time.deltaTime;

		// Movement 0 is walking and 1 is standing; because movementTimer starts at 0, the first
		// frame already stops and poses.
		if(this.currentMovement == 0) {
			if(this.slgWalker.isReachTarget || this.movementTimer < 0f) {
				this.slgWalker.stop();
				if(Random.Range(0, 2) == 0) {
					this.sAnim.state.SetAnimation(0, "action_hello", false);
					this.sAnim.state.AddAnimation(0, "idle_village", true, 0f);
				} else {
					this.sAnim.state.SetAnimation(0, "idle_village", true);
				}
				// Stands for 5.2–5.8 s before the next walk.
				this.movementTimer = 4f + Random.Range(1.2f, 1.8f);
				this.currentMovement = 1;
			}
		} else {
			if(this.movementTimer < 0) {
				this.slgWalker.setTarget(this.transform.position.x + AIcontroller.potentialWalk(this.transform.position.x, this.targetPosX, 1.8f, 6f));
				// With the timer at float.MaxValue, only arrival ends this walk.
				this.movementTimer = float.MaxValue;
				this.currentMovement = 0;
			}
		}
	}
	
	public void onTap(GameObject go) {	// hogEvent에서 arrest는 drag이므로 여기서 잡히지 않고, drop이 jail에 떨어졌을 때 drag 이벤트로 잡힌다.
		// A tap only cancels the timeout; catching the hog goes through hogArrested.
		this.duration = -1f;
	}
	
	/// <summary>
	/// Called when the hog is caught; stops the timeout and starts the thanks sequence.
	/// </summary>
	public void hogArrested() {
		this.stage = HogAttackStages.thanksPlayer;
		this.duration = -1f;
		slgTalker.clear();
		StartCoroutine("thanksToPlayer");
	}

	private IEnumerator thanksToPlayer() {
		this.slgWalker.stop();
		this.sAnim.state.SetAnimation(0, "idle_village", true);
		this.faceToTarget(this.hog.transform.position);
		yield return new WaitForSeconds(1.6f);
		this.sAnim.state.SetAnimation(0, "action_happy_01", false);
		this.sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
		this.sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		this.sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		this.sAnim.state.AddAnimation(0, "idle_village", true, 0f);
		yield return new WaitForSeconds(0.85f);
		aiCtrl.disgustLevel -= 6f;	// give an effect of -6
		this.slgPeople.startGossiping(this.gameObject);
		// After this and a second gossip, stage becomes leaveTribe, and Update ends the AI once
		// off screen.
		slgTribalManager.completeEvent(this.friend.memberId, false, 1);
		yield return new WaitForSeconds(2.5f);
		this.stage = HogAttackStages.leaveTribe;
		this.slgPeople.startGossiping(this.gameObject);
		yield return new WaitForSeconds(2.5f);
		this.slgWalker.setTarget(-100f);
	}

	public override void ending() {
		GetComponent<UIEventListener>().OnTapDelegateList -= this.onTap;
		aiCtrl.addAI("AIfadeout");
		base.ending();
	}

	/// <summary>
	/// Same rule as AIfirstAid: zero-cost friendlyPoint reward and a non-empty friend list.
	/// </summary>
	public static bool isBootable(OneShotMerchant reward, SLGpeopleManager slgPeopleManager, SocialHub socialHub) {
		if(reward.itemID == (int)DatabaseManager.ItemType.friendlyPoint && reward.cost == 0) {
			if(socialHub.myFriendList.Count <= 0) {
				return false;
			}
			return true;
		}
		return false;
	}

	public static SLGpeople startEvent(DatabaseManager dbManager, SLGtribalManager slgTribalManager, SLGpeopleManager slgPeopleManager, OneShotMerchant reward) {
		FriendInfoObject fInfo = dbManager.socialHub.myFriendList[Random.Range(0, dbManager.socialHub.myFriendList.Count)];
		People people = new People(null, null, null);
		people.rollAName();
		people.rollAvatar();
		SLGpeople issuer = slgPeopleManager.instantiateSLGPeople(people, -500f, fInfo.country).slgPeople;
		issuer.villager.attachRandomBackpack();
		Vector3 pos = issuer.villager.transform.position;
		
		// Camera at -10 and boundary minimum -40 give x in [-40, -12]; with the camera at 0 or
		// right of it, [-40, 0]. The spot then moves to the nearest off-screen position.
		if(Camera.main.transform.position.x < 0) {
			pos.x = Random.Range(slgTribalManager.GetComponent<TribalManager>().tribalBoundary.xMin, Camera.main.transform.position.x - 2f);
		} else {
			pos.x = Random.Range(slgTribalManager.GetComponent<TribalManager>().tribalBoundary.xMin, 0f);
		}
		pos = CameraControl.nearestOffscreenPosition(pos, 7f);
		issuer.villager.transform.position = pos;	// x는 카메라 구석
		// The hog starts 3–6 units left of the visitor.
		Hog hog = ((Instantiate(Resources.Load<Transform>("Tribe/Hog"),
		                        pos + Vector3.left * Random.Range(3f, 6), Quaternion.identity)) as Transform).GetComponent<Hog>();
		hog.initialize(issuer);
		// 45 s limit; param order is hog, friend, targetPosX.
		issuer.aiCtrl.setAI("AIhogAttack", 45f, new object[3]{hog, fInfo, 1f});
		return issuer;
	}

}
