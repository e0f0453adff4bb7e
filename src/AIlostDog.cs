/*
 * Runs the lost-dog event on top of the AIsearch base. A generated visitor stays in the searching
 * stage until tapDog fires, then faces the dog and waits for it to come close. The visitor then
 * thanks the player, completes the event and walks off with the dog. Update aborts the event once
 * a positive duration runs out, and calls ending when a canceled or leaving visitor is off screen.
 * giveUp tracks whether ending still has to free the dog and report a give-up. startEvent builds
 * the visitor, places it offscreen and assigns this behaviour with a 30-second limit.
 */
using UnityEngine;
using System.Collections;

public class AIlostDog : AIsearch
{
	public AIlostDog() {}
	
	private enum LostDogStages : int
	{
		eventHint,
		searching,
		aborted,
		canceled,
		waitForDog,
		thanksPlayer,
		leaveTribe
	}
	
	Dog dog;
	FriendInfoObject friend;
	float endTime;
	
	LostDogStages stage;
	/// <summary>
	/// Fired from outside; update polls it every frame while searching.
	/// </summary>
	public CoroutineUtility.Trigger tapDog = new CoroutineUtility.Trigger();
	
	/// <summary>
	/// Cleared when the event completes or Update gives it up, so ending never reports a second
	/// give-up.
	/// </summary>
	bool giveUp = true;
	
	
	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);
		
		dog = param[0] as Dog;
		friend = param[1] as FriendInfoObject;
		endTime = Time.time + duration;
		
		UIEventListener listener = GetComponent<UIEventListener>();
		listener.OnTapDelegateList.Insert(0, onTap);
		StartCoroutine("update");
	}
	
	public override string getGossipGroupName()
	{
		switch (stage) {
			case LostDogStages.eventHint:
				// Only this stage sets the friend's name as the gossip parameter.
				aiCtrl.gossipParams = new string[] { friend.name };
				return "AIlostDog";
			case LostDogStages.searching:
			case LostDogStages.canceled:
				return "AIsearch(Dog)";
			case LostDogStages.aborted:
				return "AIlostDog(Abort)";
			case LostDogStages.thanksPlayer:
				return "AIthanks";
			case LostDogStages.waitForDog:
			case LostDogStages.leaveTribe:
				return "AIlostDog(Leave)";
		}
		
		return string.Empty;
	}
	
	IEnumerator update()
	{
		tapDog.reset();
		slgDrager.dragLock = true;
		eventIssueing = true;
		while (true) {
			// Reassigned every frame, so the eventHint set by onTap lasts only until the next
			// frame.
			stage = LostDogStages.searching;
			if (tapDog.isOn()) {
				// Turns off the timeout in Update once the dog is tapped.
				duration = -1;
				break;
			}
			yield return null;
		}
		
		stopSearching = true;
		slgWalker.stop();
		eventIssueing = false;
		
		slgTalker.clear();
		
		// face to dog
		Vector3 newScale = villager.transform.localScale;
		// A negative x scale faces the villager left.
		if (dog.transform.position.x < transform.position.x) {
			newScale.x = -1 * Mathf.Abs(newScale.x);
		} else {
			newScale.x = Mathf.Abs(newScale.x);
		}
		villager.transform.localScale = newScale;
		if (sAnim.state.GetCurrent(0) == null || sAnim.state.GetCurrent(0).ToString() != "idle_village")
			sAnim.state.SetAnimation(0, "idle_village", true);
		
		stage = LostDogStages.waitForDog;
		while (true) {
			// Waits until the dog is within 0.61 units.
			if (Mathf.Abs(dog.transform.position.x - transform.position.x) < 0.61f) {
				break;
			}
			yield return null;
		}
		
		stage = LostDogStages.thanksPlayer;
		
		aiCtrl.disgustLevel -= 3;
		slgWalker.stop();
		
		sAnim.state.SetAnimation(0, "action_touch_animal_01", false);
		// The negative delay lets idle begin before the touch animation ends.
		sAnim.state.AddAnimation(0, "idle_village", true, -1.15f);
		yield return new WaitForSeconds(0.85f);
		slgPeople.startGossiping(gameObject);
		// giveUp is cleared right after completing, so ending will not also give up the event.
		slgTribalManager.completeEvent(friend.memberId, false, 1);
		giveUp = false;
		
		yield return new WaitForSeconds(2f);
		stage = LostDogStages.leaveTribe;
		// 20 units past the left boundary; Update calls ending once the villager is off screen.
		slgWalker.setTarget(tribalManager.tribalBoundary.xMin - 20f, -1);
		dog.leaveWithOwner();
	}
	
	protected override void Update()
	{
		base.Update();
		if (duration > 0 && Time.time > endTime) {
			// Timeout: the event is given up here and giveUp is cleared, so ending will not call
			// giveUpEvent again.
			StopCoroutine("update");
			stage = LostDogStages.aborted;
			slgTribalManager.giveUpEvent();
			giveUp = false;
			eventIssueing = false;
			dog.setEventIssuer(null);
			targetPosX = tribalManager.tribalBoundary.xMin - 20f;
			slgPeople.startGossiping(gameObject);
			// A negative duration keeps this block from running twice.
			duration = -1;
			stage = LostDogStages.canceled;
		}
		
		if (stage == LostDogStages.canceled || stage == LostDogStages.leaveTribe) {
			if (!CameraControl.isInScreen(villager.transform.position, 3f)) {
				ending();
			}
		}
	}
	
	public override void ending()
	{
		if (giveUp) {
			dog.setEventIssuer(null);
			slgTribalManager.giveUpEvent();
		}
		GetComponent<UIEventListener>().OnTapDelegateList -= new VoidDelegate(onTap);
		StopCoroutine("update");
		// Hands over to a fadeout behaviour.
		aiCtrl.addAI("AIfadeout", -1);
		base.ending();
	}
	
	public void onTap(GameObject go)
	{
		if (stage == LostDogStages.searching) {
			stage = LostDogStages.eventHint;
			currentMovement = 2;
			duration = -1;
		}
	}
	
	public static bool isBootable(OneShotMerchant reward, SLGpeopleManager slgPeopleManager, SocialHub socialHub)
	{
		// Requires a free friendly-point reward and at least one friend.
		if (reward.itemID == (int)DatabaseManager.ItemType.friendlyPoint && reward.cost == 0) {
			if (socialHub.myFriendList.Count <= 0) {
				return false;
			} else {
				return true;
			}
		} else {
			return false;
		}
	}
	
	public static SLGpeople startEvent(DatabaseManager dbManager, SLGtribalManager slgTribalManager, SLGpeopleManager slgPeopleManager, OneShotMerchant reward)
	{
		FriendInfoObject friend = dbManager.socialHub.myFriendList[Random.Range(0, dbManager.socialHub.myFriendList.Count)];
		People dummyPeople = new People(null, null, null);
		dummyPeople.rollAName();
		dummyPeople.rollAvatar();
		SLGpeople issuer = slgPeopleManager.instantiateSLGPeople(dummyPeople, -500f, friend.country).slgPeople;
		issuer.villager.attachRandomBackpack();
		
		Vector3 newPos = issuer.villager.transform.position;
		if (Camera.main.transform.position.x < 0) {
			// Left of 0, x lies between the left boundary and 2 units left of the camera;
			// otherwise between the boundary and 0.
			newPos.x = Random.Range(slgTribalManager.GetComponent<TribalManager>().tribalBoundary.xMin, Camera.main.transform.position.x - 2);
		} else {
			newPos.x = Random.Range(slgTribalManager.GetComponent<TribalManager>().tribalBoundary.xMin, 0);
		}
		// Then pushed to the nearest offscreen spot.
		newPos = CameraControl.nearestOffscreenPosition(newPos, 7);
		issuer.villager.transform.position = newPos;
		
		Dog dog = slgTribalManager.spawnDog();
		dog.setEventIssuer(issuer);
		issuer.aiCtrl.setAI("AIlostDog", 30f, dog, friend, 1f);
		return issuer;
	}
}
