/*
 * Runs a wolf-attack event on one villager. startEvent spawns a random stranger with a wolf 3 to 6
 * units to its left and installs this AI. Update then keeps the villager wandering near targetPosX
 * under an event bubble, and it flees whenever the wolf comes within 3 units. A timeout gives the
 * event up, while wolfArrested plays a thank-you coroutine and completes it. Both paths end in a
 * walk-away stage, which calls ending once the villager is off screen.
 */
using UnityEngine;
using System.Collections;


public class AIwolfAttack : AIbase {

	Villager				villager;
	SLGtalker				slgTalker;
	SLGdrager				slgDrager;
	SLGwalker				slgWalker;
	SkeletonAnimation		sAnim;

	Wolf					wolf;
	FriendInfoObject		friend;
	float					targetPosX;
	float					endTime;

	float					movementTimer;
	HogAttackStages			stage;
	/// <summary>
	/// Update uses 0 while a walk or escape plays out and 1 while an idle pause counts down on
	/// movementTimer.
	/// </summary>
	int						currentMovement;		// 0 idle, 1 walking

	/// <summary>
	/// param must hold the wolf, the friend and a boxed float target x in that order, as startEvent
	/// passes them; any other type in the third slot makes the unboxing cast throw.
	/// </summary>
	public override void begin(float duration, params object[] param){
		base.begin(duration, param);
		villager = slgPeople.villager;
		slgWalker = slgPeople.slgWalker;
		slgDrager = slgPeople.slgDrager;
		slgTalker = slgPeople.slgTalker;
		sAnim = villager.sAnim;
		wolf = param[0] as Wolf;
		friend = param[1] as FriendInfoObject;
		targetPosX = (float)param[2];
		// gossip
		aiCtrl.gossipParams = new string[]{friend.name};
		// tap
		endTime = Time.time + duration;
		UIEventListener listener = GetComponent<UIEventListener>();
		// Any tap sets duration to -1, which disables the timeout in Update.
		listener.OnTapDelegateList.Insert(0, onTap);
		// no drag
		slgDrager.dragLock = true;
	}

	public override string getGossipGroupName(){
		switch(stage){
		case HogAttackStages.eventHint:
			return "AIwolfAttack(Hint)";
		case HogAttackStages.thanksPlayer:
			return "AIthanks";
		case HogAttackStages.aborted:
			return "AIwolfAttack(Abort)";
		case HogAttackStages.cancelEvent:
			return "AIwolfAttack(Canceled)";
		case HogAttackStages.leaveTribe:
			return "AIwolfAttack(Leave)";
		}
		return string.Empty;
	}

	void Update(){
		if(aiCtrl==null) return;
		if(stage==HogAttackStages.leaveTribe || stage==HogAttackStages.cancelEvent){
			if(!CameraControl.isInScreen(transform.position, 5f)){
				ending();
			}
			return;
		}
		if(stage!=HogAttackStages.eventHint) return;
	
		// time out, give up
		if(duration>0f && Time.time>endTime){
			stage = HogAttackStages.aborted;
			if(wolf.transform.position.x>villager.transform.position.x) slgWalker.setTarget(-100f);
			else slgWalker.setTarget(100f);
			slgTribalManager.giveUpEvent();
			slgPeople.startGossiping(gameObject);
			stage = HogAttackStages.cancelEvent;
			wolf.cancelEvent();
			return;
		}
		// distance to wolf
		float distance = wolf.transform.position.x - villager.transform.position.x;
		if(Mathf.Abs(distance)<3f){
			// too close, escape
			slgWalker.setTarget(villager.transform.position.x-Mathf.Sign(distance)*10f, 3);	// escape
			movementTimer = Random.Range(1.5f, 3f);
			currentMovement = 0;
			return;
		}
		// show bubble
		if(slgTalker.currentDialogBubble==null){
			slgTalker.say("EventIssuer",-1f);
		}
		// start walk randomly
		movementTimer -= Time.deltaTime;
		if(currentMovement==0){
			// A walk ends on arrival or when movementTimer runs out. The villager then pauses for
			// 5.2 to 5.8 seconds and waves first half of the time.
			if(slgWalker.isReachTarget || movementTimer<0f){
				slgWalker.stop();
				if(Random.Range(0,2)==0){
					sAnim.state.SetAnimation(0, "action_hello", false);
					sAnim.state.AddAnimation(0, "idle_village", true, 0f);
				}else{
					sAnim.state.SetAnimation(0, "idle_village", true);
				}
				movementTimer = 4f + Random.Range(1.2f, 1.8f);
				currentMovement = 1;
			}
		}else if(movementTimer<0f){
			// The step comes from AIcontroller.potentialWalk around targetPosX. The timer is maxed
			// so that only arrival ends this walk.
			slgWalker.setTarget(transform.position.x+AIcontroller.potentialWalk(transform.position.x, targetPosX, 1.8f, 6f), -1);	// walk
			movementTimer = float.MaxValue;
			currentMovement = 0;
		}
	}

	public void onTap(GameObject go){
		duration = -1f;
	}

	public void wolfArrested(){
		stage = HogAttackStages.thanksPlayer;
		duration = -1f;
		slgTalker.clear();
		StartCoroutine("thanksToPlayer");
	}

	/// <summary>
	/// About 7.5 seconds in all: face the wolf, cheer after 1.6 s, then lower disgust by 6, gossip
	/// under AIthanks and complete the event. After 2.5 s it switches to the Leave gossip, and
	/// after another 2.5 s it walks off toward x=-100.
	/// </summary>
	IEnumerator thanksToPlayer(){
		// stop walking
		slgWalker.stop();
		sAnim.state.SetAnimation(0, "idle_village", true);
		// face to wolf, a little delay before turning main character
		faceToTarget(wolf.transform.position);
		yield return new WaitForSeconds(1.6f);		
		// happy
		sAnim.state.SetAnimation(0, "action_happy_01", false);
		sAnim.state.AddAnimation(0, "action_happy_05", false,-0.05f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "idle_village", true, 0f);
		// speak
		yield return new WaitForSeconds(0.85f);
		aiCtrl.disgustLevel -= 6f;
		slgPeople.startGossiping(gameObject);
		// event done
		slgTribalManager.completeEvent(friend.memberId, false, 1);
		// stand there, wait for player drag as normal
		yield return new WaitForSeconds(2.5f);
		stage = HogAttackStages.leaveTribe;
		slgPeople.startGossiping(gameObject);
		yield return new WaitForSeconds(2.5f);
		// leave
		slgWalker.setTarget(-100f);
	}


	/// <summary>
	/// Unhooks the tap handler and queues AIfadeout before the base teardown.
	/// </summary>
	public override void ending(){
		GetComponent<UIEventListener>().OnTapDelegateList -= onTap;
		aiCtrl.addAI("AIfadeout");
		base.ending();
	}



	/// <summary>
	/// Only a free friendly-point reward starts this event, and only with a non-empty friend list,
	/// which startEvent needs in order to pick a random friend.
	/// </summary>
	public static bool isBootable(OneShotMerchant reward, SLGpeopleManager slgPeopleManager, SocialHub socialHub){
		if(reward.itemID==(int)DatabaseManager.ItemType.friendlyPoint && reward.cost==0){
			if(socialHub.myFriendList.Count<=0) return false;
			return true;
		}
		return false;
	}

	public static SLGpeople startEvent(DatabaseManager dbManager, SLGtribalManager slgTribalManager, SLGpeopleManager slgPeopleManager, 
		OneShotMerchant reward){
		// select a friend
		FriendInfoObject friend = dbManager.socialHub.myFriendList[Random.Range(0, dbManager.socialHub.myFriendList.Count)];
		// generate villager
		People people = new People(null, null, null);
		people.rollAName();
		people.rollAvatar();
		SLGpeople villager = slgPeopleManager.instantiateSLGPeople(people, -500f, friend.country).slgPeople;
		villager.villager.attachRandomBackpack();
		// set villager position: located at left/right 
		Vector3 p = villager.villager.transform.position;
		// When the camera is left of 0, the spawn x falls between the tribe's left edge and 2
		// units left of the camera; otherwise it falls between the left edge and 0. The point is
		// then adjusted by CameraControl.nearestOffscreenPosition with 7.
		if(Camera.main.transform.position.x<0){
			p.x = Random.Range(slgTribalManager.GetComponent<TribalManager>().tribalBoundary.xMin, 
				Camera.main.transform.position.x-2f);
		}else{
			p.x = Random.Range(slgTribalManager.GetComponent<TribalManager>().tribalBoundary.xMin,
				0f);
		}
		p = CameraControl.nearestOffscreenPosition(p, 7f);
		villager.villager.transform.position = p;
		// create wolf
		Wolf wolf = (Object.Instantiate(Resources.Load<Transform>("Tribe/Wolf"), 
			p+Vector3.left*Random.Range(3f,6f), Quaternion.identity) as Transform).GetComponent<Wolf>();
		wolf.initialize(villager);
		// attack
		villager.aiCtrl.setAI("AIwolfAttack", 45f, wolf, friend, 1f);
		return villager;
	}


	enum HogAttackStages{
		eventHint,
		thanksPlayer,
		aborted,
		leaveTribe,
		cancelEvent,
	}
}
