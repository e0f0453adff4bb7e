/*
 * Runs a timed tribe event in which a newcomer walks in, collapses and asks the player for help,
 * then either gets healed or gives up, and leaves. startEvent spawns the villager off screen and
 * sets this AI. begin hooks taps and starts a chain of coroutines, and each coroutine sets stage
 * and starts the next: intro, eventHint, then hooray and thanksPlayer or aborted, and finally
 * leaving the screen. onTap and the eventHint loop share stage, clicked and duration. ending
 * unhooks the tap handler and queues AIfadeout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIfirstAid : AIbase {
	private enum FirstAidStages {
		uninitialized , intro , eventHint , hooray , thanksPlayer , leaveTribe , aborted
	};
	/// <summary>
	/// Interval between applyAIcare calls while waiting for help; applyAItimer counts down from it
	/// every frame.
	/// </summary>
	private const float applyAIperiod = 1f;	//seconds

	private Villager villager;
	private SLGtalker slgTalker;
	private SLGdrager slgDrager;
	private SLGwalker slgWalker;
	private SkeletonAnimation sAnim;
	private FriendInfoObject friend;
	private float endTime;
	private FirstAidStages stage = FirstAidStages.uninitialized;
	private float applyAItimer = applyAIperiod;
	/// <summary>
	/// Set by the first tap during eventHint; the second tap then moves stage to hooray.
	/// </summary>
	private bool clicked = false;	//tap event on/off
	/// <summary>
	/// Holds the radius last used by applyAIcare (2) or applyAIhesitate (20); the gizmo draws
	/// whichever was set last.
	/// </summary>
	private float effectRadius;
	
	public AIfirstAid() {}

	void OnDrawGizmosSelected() {	// Draws the effect radius of the AI.
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, effectRadius);
	}

	
	public override void begin(float duration, params object[] param) {
		base.begin(duration, param);
		
		this.villager = slgPeople.villager;
		this.slgDrager = this.slgPeople.slgDrager;
		this.slgTalker = this.slgPeople.slgTalker;
		slgWalker = slgPeople.slgWalker;
		this.sAnim = this.villager.sAnim;
		// param[0] must be a FriendInfoObject; its name becomes the gossip parameter and its
		// memberId is reported on completion.
		this.friend = param[0] as FriendInfoObject;
		aiCtrl.gossipParams = new string[1]{this.friend.name};
		
		// Time limit for eventHint; a tap sets duration to -1, which switches the limit off.
		endTime = Time.time + duration;
		UIEventListener l = GetComponent<UIEventListener>();
		// Placed at the front of the tap delegate list; ending removes it again.
		l.OnTapDelegateList.Insert(0,this.onTap);
		slgDrager.dragLock = true;
		slgTalker.clear();
		slgWalker.stop();
		
		StartCoroutine(this.introMovement());
	}

	public override string getGossipGroupName() {
		return "AIfirstAid(" + stage.ToString() + ")";
	}

	private IEnumerator introMovement() {
		this.stage = FirstAidStages.intro;
		// Walks 8 units right of the spawn x before collapsing.
		this.slgWalker.setTarget(this.villager.transform.position.x + 8f, 4);
		while(true) {
			if(this.slgWalker.isReachTarget) {
				break;
			}
			yield return null;
		}
		this.sAnim.state.SetAnimation(0, "put_player_low", false);
		yield return new WaitForSeconds(0.06f);
		this.sAnim.state.SetAnimation(0, "action_hurt", true);
		yield return new WaitForSeconds(0.5f);

		StartCoroutine(this.eventHintMovement());
	}
	
	private IEnumerator eventHintMovement() {
		this.stage = FirstAidStages.eventHint;
		while(true) {
			// Re-issues the request bubble whenever the previous one has gone.
			if(this.slgTalker.currentDialogBubble == null) {
				this.slgTalker.say("EventIssuer", -1);
			}
			// Timeout only while duration is positive: with 40 s, abort starts once Time.time
			// passes begin time plus 40, unless a tap came first.
			if(this.duration > 0 && Time.time > this.endTime) {
				StartCoroutine(this.abortedMovement());
				break;
			}
			// onTap only switches stage to hooray; this loop is what starts the hooray coroutine.
			if(this.stage == FirstAidStages.hooray) {
				StartCoroutine(this.hoorayMovement());
				break;
			}		
			this.applyAItimer -= Time.deltaTime;
			if(this.applyAItimer < 0) {
				this.applyAIcare();
				this.applyAItimer = applyAIperiod;
			}
			yield return null;
		}
	}

	
	private void applyAIcare() {
		// Gives nearby tribe members 40 s of AIcare toward this villager, followed by a 1.1 s
		// AIhesitate.
		this.effectRadius = 2f;
		List <SLGpeople> list = new List<SLGpeople>();
		// Candidates are gathered before any AI is changed; this villager and those fading,
		// backpacking or already caring are skipped.
		foreach(Villager v in slgPeopleManager.peopleInTribe) {
			SLGpeople p = v.slgPeople;
			string ai = p.aiCtrl.getCurrentAIname();
			if(p != this.slgPeople && ai != "AIfadein" && ai != "AIfadeout" && ai != "AIbackpacker" && ai!= "AIcare") {
				list.Add(p);
			}
		}
	
		foreach(SLGpeople p in list) {
			// Only horizontal distance counts: from x=4, a villager at 5.5 is in range (1.5 < 2)
			// and one at 6.5 is not.
			if(Mathf.Abs(p.transform.position.x - this.transform.position.x) < this.effectRadius) {
				p.aiCtrl.setAI("AIcare", 40f, new object[1]{this.slgPeople});
				p.aiCtrl.addAI("AIhesitate", 1.1f);
			}
		}
	}
	
	public void onTap(GameObject go) {
		// Any tap, in any stage, cancels the timeout; only taps during eventHint count toward the
		// two needed.
		this.duration = -1;
		if(this.stage == FirstAidStages.eventHint) {
			if(this.clicked) {
				this.stage = FirstAidStages.hooray;
			} else {
				this.clicked = true;
			}
		}
	}
	
	private IEnumerator hoorayMovement() {
		this.slgTalker.clear();
		Instantiate(Resources.Load("Tribe/Healing"),
		            this.villager.transform.position + Vector3.back * 0.1f, Quaternion.identity);
		yield return new WaitForSeconds(2.9f);
		this.sAnim.state.SetAnimation(0, "action_hurt_getup", false);
		// Delay 0 chains each animation after the previous one; -0.05 starts it slightly early.
		this.sAnim.state.AddAnimation(0, "action_happy_01", false, 0f);
		this.sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
		this.sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		this.sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		this.sAnim.state.AddAnimation(0, "idle_village", true, 0f);
		yield return new WaitForSeconds(4.5f);
		// Credits the friend's memberId before the villager thanks the player and leaves.
		slgTribalManager.completeEvent(this.friend.memberId, false, 1);
		StartCoroutine(this.thanksPlayerMovement());
	}
	
	private IEnumerator thanksPlayerMovement() {
		this.stage = FirstAidStages.thanksPlayer;
		this.slgPeople.startGossiping(base.gameObject);
		this.applyAIhesitate();
		yield return new WaitForSeconds(2.6f);
		StartCoroutine(this.leaveTribeMovement());
	}
	
	private IEnumerator leaveTribeMovement() {
		this.stage = FirstAidStages.leaveTribe;
		// Walks far left; ending runs once isInScreen with margin 7 reports the villager off
		// screen.
		this.slgWalker.setTarget(-500, 1);
		while(true) {
			if(!CameraControl.isInScreen(this.villager.transform.position, 7f)) {
				break;
			}
			yield return null;
		}
		this.ending();
	}
	
	private IEnumerator abortedMovement() {
		// Timeout path: gets up, gossips, sets carers to hesitate, gives up the event and walks
		// off left.
		this.stage = FirstAidStages.aborted;
		this.sAnim.state.SetAnimation(0, "action_hurt_getup", false);
		this.sAnim.state.AddAnimation(0, "idle_village", true, 0f);
		yield return new WaitForSeconds(1.65f);
		this.slgPeople.startGossiping(base.gameObject);
		yield return new WaitForSeconds(2.5f);
		this.applyAIhesitate();
		slgTribalManager.giveUpEvent();
		this.slgWalker.setTarget(-500, 4);
		while(true) {
			if(!CameraControl.isInScreen(this.villager.transform.position, 7f)) {
				break;
			}
			yield return null;
		}		
		this.ending();
	}

	private void applyAIhesitate() {
		// Radius 20, ten times applyAIcare's, so carers that wandered further are still included.
		this.effectRadius = 20f;
		List <SLGpeople> list = new List<SLGpeople>();
		foreach(Villager v in slgPeopleManager.peopleInTribe) {
			SLGpeople p = v.slgPeople;
			string ai = p.aiCtrl.getCurrentAIname();
			if(p != this.slgPeople && ai == "AIcare") {
				list.Add(p);
			}
		}
		
		foreach(SLGpeople p in list) {
			if(Mathf.Abs(p.transform.position.x - this.transform.position.x) < this.effectRadius) {
				p.aiCtrl.setAI("AIhesitate", Random.Range(0.2f, 0.8f));
			}
		}
	}

	public override void ending() {
		GetComponent<UIEventListener>().OnTapDelegateList -= this.onTap;
		aiCtrl.addAI("AIfadeout");
		base.ending();
	}

	public static bool isBootable(OneShotMerchant reward, SLGpeopleManager slgPeopleManager, SocialHub socialHub) {
		// Bootable only for a zero-cost friendlyPoint reward with at least one friend to credit.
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
		// Starts one unit left of the camera on the ground line, then moves to the nearest
		// off-screen spot.
		Vector3 pos = new Vector3(CameraControl.getRuntime().transform.position.x - 1, slgPeopleManager.ground, slgPeopleManager.layer);
		pos = CameraControl.nearestOffscreenPosition(pos, 7f);
		SLGpeople s = slgPeopleManager.instantiateSLGPeople(people, pos.x, fInfo.country).slgPeople;
		s.villager.attachRandomBackpack();
		// 40 s limit; begin reads only fInfo from the param array.
		s.aiCtrl.setAI("AIfirstAid", 40f, new object[2]{fInfo, 1f});
		return s;
	}


}
