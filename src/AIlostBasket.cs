/*
 * Runs the lost-basket event as a chain of coroutines, each starting the next. The hint stage
 * paces and advertises until it is found or times out; the villager then walks to the basket and
 * celebrates with it in hand. After that, the event either aborts or opens a sale dialog that
 * leads to thanks or blame. stage records the current step and gates getGossipGroupName,
 * uiEventEnds and onTap. timeup stays true unless foundBasket runs during the hint stage, so a
 * timeout ends as aborted and a find leads to selling. giveUp stays true until the dialog opens,
 * and ending reports the event as given up while it is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class AIlostBasket : AIbase
{
	public AIlostBasket() {}
	
	private enum LostBasketStages : int
	{
		/// <summary>
		/// The default value until eventHintMovement sets eventHint.
		/// </summary>
		uninitialized = 0,
		eventHint,
		runToBasket,
		hooray,
		selling,
		thanksPlayer,
		blamesPlayer,
		aborted
	}
	
	private WindowManager windowManager;
	
	Villager villager;
	SLGdrager slgDrager;
	SLGtalker slgTalker;
	SLGwalker slgWalker;
	SkeletonAnimation sAnim;
	Basket basket;
	float endTime;
	/// <summary>
	/// Cleared only by foundBasket; still true after the hooray means the event ends as aborted
	/// with no sale.
	/// </summary>
	bool timeup = true;
	
	LostBasketStages stage;
	
	/// eventHint
	int currentMovement;
	float movementTimer;
	
	/// selling
	bool giveUp = true;
	/// <summary>
	/// Set by uiEventEnds during selling; it starts at -1 and any positive value counts as an
	/// accepted sale.
	/// </summary>
	int uiResult;
	OneShotMerchant reward;
	
	
	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);
		
		windowManager = WindowManager.getRuntime();
		
		villager = slgPeople.villager;
		slgDrager = slgPeople.slgDrager;
		slgTalker = slgPeople.slgTalker;
		slgWalker = slgPeople.slgWalker;
		sAnim = villager.sAnim;
		basket = param[0] as Basket;
		reward = param[1] as OneShotMerchant;
		// The reward's item name becomes the gossip parameter.
		aiCtrl.gossipParams = new string[] { DatabaseManager.getRuntime().getItemName(reward.itemID) };
		
		endTime = Time.time + duration;
		
		UIEventListener listener = GetComponent<UIEventListener>();
		listener.OnTapDelegateList.Insert(0, onTap);
		slgDrager.dragLock = true;
		slgTalker.clear();
		slgWalker.stop();
		
		basket.initialize(this);
		
		StartCoroutine(eventHintMovement());
	}
	
	public override string getGossipGroupName()
	{
		return "AIlostBasket(" + stage.ToString() + ")";
	}
	
	IEnumerator eventHintMovement()
	{
		stage = LostBasketStages.eventHint;
		
		sAnim.state.SetAnimation(0, "idle_village", true);
		currentMovement = 0;
		// Either 0 or 2 seconds before the first move.
		movementTimer = Random.Range(0, 2) * 2;
		while (true) {
			if (slgTalker.currentDialogBubble == null) {
				slgTalker.say("Merchandise", -1);
			}
			
			// A timeout jumps to runToBasket, but timeup stays true, so the hooray is followed by
			// the aborted path.
			if (duration > 0 && Time.time > endTime) {
				stage = LostBasketStages.runToBasket;
				break;
			} else if (stage == LostBasketStages.runToBasket) {
				break;
			}
			
			movementTimer -= Time.deltaTime;
			// Waits both for the pause timer and for the current walk to finish.
			if (movementTimer > 0 || !slgWalker.isReachTarget) {
				yield return null;
				continue;
			}
			
			// Four steps cycle: walk 1 to 4 units left, wave, walk 1 to 4 units right, wave.
			switch (currentMovement) {
				case 0:
					slgWalker.setTarget(slgPeopleManager.getNearestAvailablePosition(villager.transform.position.x - Random.Range(1, 5), villager.transform.position.x), -1);
					currentMovement = 1;
					break;
				case 1:
					sAnim.state.SetAnimation(0, "action_hello", false);
					sAnim.state.AddAnimation(0, "idle_village", true, -0.033f);
					// Pause after the wave; for example, a roll of 0 and neuroticism 2.5 give 5
					// seconds.
					movementTimer = AIcontroller.normalRoll(0, 0, 1f, -3f) + slgPeople.aiCtrl.neuroticism + 2.5f;
					currentMovement = 2;
					break;
				case 2:
					slgWalker.setTarget(slgPeopleManager.getNearestAvailablePosition(villager.transform.position.x + Random.Range(1, 5), villager.transform.position.x), -1);
					currentMovement = 3;
					break;
				case 3:
					sAnim.state.SetAnimation(0, "action_hello", false);
					sAnim.state.AddAnimation(0, "idle_village", true, -0.033f);
					movementTimer = AIcontroller.normalRoll(0, 0, 1f, -3f) + slgPeople.aiCtrl.neuroticism + 2.5f;
					currentMovement = 0;
					break;
			}
			yield return null;
		}
		
		StartCoroutine(runToBasketMovement());
	}
	
	public void foundBasket()
	{
		if (stage == LostBasketStages.eventHint) {
			// A negative duration disables the timeout check in eventHintMovement.
			duration = -1;
			timeup = false;
			stage = LostBasketStages.runToBasket;
		}
	}
	
	IEnumerator runToBasketMovement()
	{
		stage = LostBasketStages.runToBasket;
		slgTalker.say(string.Empty, -1);
		float targetX = basket.transform.position.x;
		// Stops 0.3 units short, on the villager's side of the basket.
		if (targetX > villager.transform.position.x) {
			targetX -= 0.3f;
		} else {
			targetX += 0.3f;
		}
		slgWalker.setTarget(targetX, 2);
		while (true) {
			
			if (slgWalker.isReachTarget) {
				break;
			}
			yield return null;
		}
		
		StartCoroutine(hoorayMovement());
	}
	
	IEnumerator hoorayMovement()
	{
		stage = LostBasketStages.hooray;
		slgPeople.startGossiping(gameObject);
		// The ground basket is destroyed and a copy follows the right arm bone during the
		// celebration.
		Destroy(basket.gameObject);
		
		Transform basketHand = Instantiate(Resources.Load<Transform>("Tribe/Basket_Hand"));
		basketHand.parent = transform;
		basketHand.localPosition = Vector3.zero;
		BoneFollower bf = basketHand.GetComponent<BoneFollower>();
		bf.skeletonRenderer = sAnim;
		bf.boneName = "arm_right";
		
		sAnim.state.SetAnimation(0, "action_happy_01", false);
		sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "idle_village", true, 0f);
		yield return new WaitForSeconds(2.8f);
		
		Destroy(basketHand.gameObject);
		
		if (timeup) {
			StartCoroutine(abortedMovement());
		} else {
			StartCoroutine(sellingMovement());
		}
	}
	
	IEnumerator sellingMovement()
	{
		stage = LostBasketStages.selling;
		
		giveUp = false;
		windowManager.open("menuDialogs", MenuDialogs.MenuDialogEntry.oneShotMerchant, slgPeople, aiCtrl.getCurrentGossip(), reward);
		uiResult = -1;
		while (true) {
			// Ends on a positive result or when the window closes without one; a result of 0 or -1
			// then counts as a refusal.
			if (uiResult > 0) {
				break;
			} else if (!windowManager.isShowing()) {
				break;
			}
			yield return null;
		}
		
		if (uiResult > 0) {
			StartCoroutine(thanksPlayerMovement());
		} else {
			StartCoroutine(blamesPlayerMovement());
		}
	}
	
	public override void uiEventEnds(int result)
	{
		// Results arriving outside the selling stage are ignored.
		if (stage == LostBasketStages.selling)
			uiResult = result;
	}
	
	IEnumerator thanksPlayerMovement()
	{
		stage = LostBasketStages.thanksPlayer;
		sAnim.state.SetAnimation(0, "action_happy_01", false);
		sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "idle_village", true, 0f);
		yield return new WaitForSeconds(0.85f);
		slgPeople.startGossiping(gameObject);
		yield return new WaitForSeconds(2.5f);
		// The dialog result is passed on to completeEvent.
		slgTribalManager.completeEvent(0, true, uiResult);
		ending();
	}
	
	IEnumerator blamesPlayerMovement()
	{
		stage = LostBasketStages.blamesPlayer;
		slgPeople.startGossiping(gameObject);
		yield return new WaitForSeconds(2.5f);
		// A refusal still completes the event, with the success flag false.
		slgTribalManager.completeEvent(0, false, 1);
		ending();
	}
	
	IEnumerator abortedMovement()
	{
		stage = LostBasketStages.aborted;
		slgPeople.startGossiping(gameObject);
		yield return new WaitForSeconds(2.5f);
		ending();
	}
	
	public override void ending()
	{
		if (giveUp)
			slgTribalManager.giveUpEvent();
		
		GetComponent<UIEventListener>().OnTapDelegateList -= new VoidDelegate(onTap);
		slgDrager.dragLock = false;
		slgTalker.say(string.Empty, -1);
		// Queues a 0.5-second hesitate behaviour to follow.
		aiCtrl.addAI("AIhesitate", 0.5f);
		base.ending();
	}
	
	public void onTap(GameObject go)
	{
		if (stage == LostBasketStages.eventHint) {
			// A tap during the hint only disables the timeout; pacing continues until foundBasket
			// changes the stage.
			duration = -1;
		}
	}
	
	public static bool isBootable(OneShotMerchant reward, SLGpeopleManager slgPeopleManager, SocialHub socialHub)
	{
		// Needs a non-null reward that is not friendly points, and at least one villager in a
		// house.
		if (reward != null && reward.itemID != (int)DatabaseManager.ItemType.friendlyPoint && slgPeopleManager.getPeopleInHouses().Count > 0) {
			return true;
		} else {
			return false;
		}
	}
	
	public static SLGpeople startEvent(DatabaseManager dbManager, SLGtribalManager slgTribalManager, SLGpeopleManager slgPeopleManager, OneShotMerchant reward)
	{
		List<int> keys = slgPeopleManager.getPeopleInHouses();
		if (keys.Count > 0) {
			// Example: 6 houses draw from 3.4 to 13.6, giving x between -18.6 and -8.4.
			float newPosX = -5f - Random.Range(3.4f, (dbManager.tribeInfo.houses.Count - 2) * 3.4f);
			Vector3 entryPos = new Vector3(newPosX, slgPeopleManager.ground, slgPeopleManager.layer);
			entryPos = CameraControl.nearestOffscreenPosition(entryPos, 5);
			
			int peopleKey = keys[Random.Range(0, keys.Count)];
			SLGpeople slgPeople = slgPeopleManager.instantiateTribePeople(peopleKey, newPosX).slgPeople;
			
			// The basket is placed 10 to 26 units right of the offscreen entry position, not
			// relative to the villager.
			Basket basket = (Instantiate(Resources.Load<Transform>("Tribe/Basket"), entryPos + Vector3.right * Random.Range(10f, 26f), Quaternion.identity) as Transform).GetComponent<Basket>();
			// 30 seconds is the hint timeout.
			slgPeople.aiCtrl.addAI("AIlostBasket", 30f, basket, reward);
			
			return slgPeople;
		} else {
			return null;
		}
	}
}
