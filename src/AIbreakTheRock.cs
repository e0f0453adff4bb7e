/*
 * Runs a rock event. A resident stands by a pile of rocks, hinting and gesturing until hitRocks
 * reports the count reaching 0. It then offers the reward through the one-shot merchant dialog,
 * and thanks or blames the player depending on the result. Each stage is a coroutine that starts
 * the next one and exits, and the shared stage field gates the tap, hit and UI callbacks. If the
 * timeout passes first, the villager breaks the rocks and the event is given up. startEvent spawns
 * the resident and the rocks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIbreakTheRock : AIbase
{
	private enum BreakTheRockStages
	{
		uninitialized,
		eventHint,
		hooray,
		selling,
		thanksPlayer,
		blamesPlayer,
		aborted
	}

	private WindowManager			windowManager;
	private SLGdrager				slgDrager;
	private SLGtalker				slgTalker;
	private SkeletonAnimation		sAnim;
	private Rocks					rocks;

	private float					endTime;
	private BreakTheRockStages		stage;
	private int						currentMovement;
	private float					movementTimer;
	private int						hitCounter;
	private int						uiResult;
	private OneShotMerchant			reward;
	/// <summary>
	/// Cleared when the selling stage starts, so only the timeout path reports a give-up.
	/// </summary>
	private bool					giveUp = true;

	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);
		this.windowManager = WindowManager.getRuntime();
		this.slgDrager = slgPeople.slgDrager;
		this.slgTalker = slgPeople.slgTalker;
		this.sAnim = slgPeople.villager.sAnim;

		rocks = param[0] as Rocks;
		reward = param[1] as OneShotMerchant;

		aiCtrl.gossipParams = new string[] { DatabaseManager.getRuntime().getItemName(reward.itemID) };
		endTime = Time.time + duration;

		UIEventListener listener = GetComponent<UIEventListener>();
		listener.OnTapDelegateList.Insert(0, onTap);

		slgDrager.dragLock = true;
		slgTalker.clear();
		faceToTarget(rocks.transform);
		// Hands this behaviour to the rocks, and faces them first so the hint gestures point at
		// them.
		rocks.initialize(this);

		StartCoroutine(eventHintMovement());
	}

	public override string getGossipGroupName()
	{
		return "AIrock(" + stage.ToString() + ")";
	}

	IEnumerator eventHintMovement()
	{
		stage = BreakTheRockStages.eventHint;
		currentMovement = 0;
		movementTimer = 0f;
		// Hits still needed; the hint stage ends when hitRocks sets this to 0.
		hitCounter = 3;

		while (true)
		{
			if (slgTalker.currentDialogBubble == null) {
				slgTalker.say("Merchandise");
			}

			// duration is -1 once the player has tapped or hit, so the timeout no longer applies.
			if (duration > 0f && Time.time > endTime) {
				StartCoroutine(abortedMovement());
				break;
			}

			if (hitCounter == 0) {
				StartCoroutine(hooryMovement());
				break;
			}

			movementTimer -= Time.deltaTime;
			if (movementTimer > 0) {
				yield return null;
				continue;
			}

			// Advances by 1 or 2 modulo 3, so the same movement never repeats twice in a row: from
			// 2 it goes to 0 or 1.
			currentMovement = (currentMovement + (UnityEngine.Random.Range(0f, 1f) > 0.5f ? 1 : 2)) % 3;
			switch (currentMovement) {
			case 0:
				// Restarts the idle loop only when it is not already playing, so the 0.1 s pause
				// does not reset the animation.
				if (sAnim.state.GetCurrent(0) == null || sAnim.state.GetCurrent(0).ToString() != "idle_village") {
					sAnim.state.SetAnimation(0, "idle_village", true);
				}
				movementTimer = 0.1f;
				break;
			case 1:
				sAnim.state.SetAnimation(0, "action_hello", false);
				sAnim.state.AddAnimation(0, "idle_village", true, -0.033f);
				movementTimer = 2f;
				break;
			case 2:
				sAnim.state.SetAnimation(0, "action_fight_01", false);
				sAnim.state.AddAnimation(0, "idle_village", true, -0.033f);
				movementTimer = 1f;
				break;
			}
			// Adds a random roll plus neuroticism plus 0.5 to the base pause, so more neurotic
			// villagers gesture less often.
			movementTimer += AIcontroller.normalRoll(0, 0f, 1f, -3f) + slgPeople.aiCtrl.neuroticism + 0.5f;

			yield return null;
		}
	}

	public void hitRocks(int times)
	{
		if (stage == BreakTheRockStages.eventHint) {
			// Any hit report disables the timeout; the hooray starts only when the count passed in
			// is 0.
			duration = -1f;
			hitCounter = times;
		}
	}

	IEnumerator hooryMovement()
	{
		stage = BreakTheRockStages.hooray;
		slgPeople.startGossiping(gameObject);

		sAnim.state.SetAnimation(0, "action_happy_01", false);
		sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "idle_village", true, 0f);

		yield return new WaitForSeconds(2.1f);
		StartCoroutine(sellingMovement());
	}

	IEnumerator sellingMovement()
	{
		stage = BreakTheRockStages.selling;
		giveUp = false;

		// giveUp was cleared just above, so closing the dialog without buying still completes the
		// event, through the blame path.
		windowManager.open("menuDialogs", MenuDialogs.MenuDialogEntry.oneShotMerchant, slgPeople, aiCtrl.getCurrentGossip(), reward);
		// Set after opening the dialog; a positive value written by uiEventEnds means a result
		// came back.
		uiResult = -1;

		while (true)
		{
			if (uiResult > 0) {
				break;
			}

			// A closed window with no positive result falls through to the blame path.
			if (!windowManager.isShowing()) {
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
		if (stage == BreakTheRockStages.selling) {
			uiResult = result;
		}
	}

	IEnumerator thanksPlayerMovement()
	{
		stage = BreakTheRockStages.thanksPlayer;

		sAnim.state.SetAnimation(0, "action_happy_01", false);
		sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "idle_village", true, 0f);
		yield return new WaitForSeconds(0.85f);
		slgPeople.startGossiping(gameObject);

		yield return new WaitForSeconds(5f);
		// Reports success with the dialog's result after the 5-second gossip.
		slgTribalManager.completeEvent(0, true, uiResult);
		ending();
	}

	IEnumerator blamesPlayerMovement()
	{
		stage = BreakTheRockStages.blamesPlayer;
		slgPeople.startGossiping(gameObject);

		yield return new WaitForSeconds(5f);
		slgTribalManager.completeEvent(0, false, 1);
		ending();
	}

	IEnumerator abortedMovement()
	{
		stage = BreakTheRockStages.aborted;

		// The fight animations run for about 2.45 s before the rocks break down.
		sAnim.state.SetAnimation(0, "action_fight_02", false);
		sAnim.state.AddAnimation(0, "action_fight_03", false, 0f);
		sAnim.state.AddAnimation(0, "action_fight_03", false, 0f);
		sAnim.state.AddAnimation(0, "idle_village", true, 0f);

		yield return new WaitForSeconds(2.45f);
		rocks.breakdown();

		yield return new WaitForSeconds(1.6f);
		slgPeople.startGossiping(gameObject);

		yield return new WaitForSeconds(5f);
		ending();
	}

	public override void ending()
	{
		if (giveUp) {
			slgTribalManager.giveUpEvent();
		}
		GetComponent<UIEventListener>().OnTapDelegateList -= onTap;
		slgDrager.dragLock = false;
		slgTalker.say(string.Empty);
		// Queues a short hesitation before base.ending moves the controller to the next behaviour.
		aiCtrl.addAI("AIhesitate", 0.5f);
		base.ending();
	}

	public void onTap(GameObject go)
	{
		if (stage == BreakTheRockStages.eventHint) {
			// A tap disables the timeout, so the villager keeps hinting until the rocks are hit.
			duration = -1f;
		}
	}

	public static bool isBootable(OneShotMerchant reward, SLGpeopleManager slgPeopleManager, SocialHub socialHub)
	{
		// Needs a non-null reward that is not friendly points, and at least one resident in a
		// house.
		if (reward != null && reward.itemID != (int)DatabaseManager.ItemType.friendlyPoint && slgPeopleManager.getPeopleInHouses().Count > 0) {
			return true;
		}
		return false;
	}

	public static SLGpeople startEvent(DatabaseManager dbManager, SLGtribalManager slgTribalManager, SLGpeopleManager slgPeopleManager, OneShotMerchant reward)
	{
		List<int> peopleInHouses = slgPeopleManager.getPeopleInHouses();
		if (peopleInHouses.Count <= 0) {
			return null;;
		}

		// Picks a random x past 51 across the dino zoos. With 3 zoos the range is 5.9 to 29.5,
		// which gives 56.9 to 80.5.
		float offset = 51f + (UnityEngine.Random.Range(5.9f, dbManager.tribeInfo.dinoZoos.Count * 11.8f - 5.9f));
		Vector3 intruderPos = new Vector3(offset, slgPeopleManager.ground, slgPeopleManager.layer);
		// Shifted to the nearest off-screen spot, so the rocks appear out of view.
		intruderPos = CameraControl.nearestOffscreenPosition(intruderPos, 5f);

		int rockTenantPeopleId = peopleInHouses[UnityEngine.Random.Range(0, peopleInHouses.Count)];
		// The resident spawns half a unit right of the unshifted offset, while the rocks go half a
		// unit left of the shifted position.
		SLGpeople slgRockTenant = slgPeopleManager.instantiateTribePeople(rockTenantPeopleId, offset + 0.5f).slgPeople;
		Rocks rocks = (UnityEngine.Object.Instantiate(Resources.Load<Transform>("Tribe/Rocks"), intruderPos + Vector3.left * 0.5f, Quaternion.identity) as Transform).GetComponent<Rocks>();
		// Sets a 30-second timeout; begin reads the arguments as the rocks, then the reward.
		slgRockTenant.aiCtrl.addAI("AIbreakTheRock", 30f, rocks, reward);
		return slgRockTenant;
	}
}
