/*
 * Runs the master side of a two-villager cleanup event, paired with AIcleanUpB on a second
 * resident. Once that partner's controller reports AIcleanUpB as current, the master links to it,
 * faces it, and gestures until cleaned marks the hooray. It then sells the reward through the
 * one-shot merchant dialog and thanks or blames the player. Each stage is a coroutine that starts
 * the next, and the stage field is shared with the tap, cleanup and UI callbacks. On timeout the
 * partner is told to abort and the master walks away, giving the event up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIcleanUpA : AIbase
{
	private enum CleanUpMasterStages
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
	private SLGwalker				slgWalker;
	private SkeletonAnimation		sAnim;

	/// <summary>
	/// The partner villager, passed as the first argument; its AI is fetched once that AI is
	/// running.
	/// </summary>
	private SLGpeople				slave;
	private AIcleanUpB				slaveAI;

	private float					endTime;
	private CleanUpMasterStages		stage;
	private float					movementTimer;
	private int						uiResult;
	private OneShotMerchant			reward;
	/// <summary>
	/// Cleared when selling starts, so only the timeout path reports a give-up.
	/// </summary>
	private bool					giveUp = true;

	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);
		this.windowManager = WindowManager.getRuntime();
		this.slgDrager = slgPeople.slgDrager;
		this.slgTalker = slgPeople.slgTalker;
		this.slgWalker = slgPeople.slgWalker;
		this.sAnim = slgPeople.villager.sAnim;

		slave = param[0] as SLGpeople;
		reward = param[1] as OneShotMerchant;

		aiCtrl.gossipParams = new string[] { slave.villager.name, DatabaseManager.getRuntime().getItemName(reward.itemID) };
		endTime = Time.time + duration;

		UIEventListener listener = GetComponent<UIEventListener>();
		listener.OnTapDelegateList.Insert(0, onTap);

		slgDrager.dragLock = true;
		slgTalker.clear();

		StartCoroutine(waitForInit());
	}

	public override string getGossipGroupName()
	{
		return "AIcleanUpA(" + stage.ToString() + ")";
	}

	IEnumerator waitForInit()
	{
		while (true)
		{
			// Polls each frame until the partner's controller reports AIcleanUpB as current; the
			// timeout is not checked during this wait.
			if (slave.aiCtrl.getCurrentAIname() == "AIcleanUpB") {
				break;
			}
			yield return null;
		}

		slaveAI = slave.aiCtrl.getCurrentAI() as AIcleanUpB;
		slaveAI.initByMaster(this);

		faceToTarget(slave.transform);

		StartCoroutine(eventHintMovement());
	}

	IEnumerator eventHintMovement()
	{
		stage = CleanUpMasterStages.eventHint;
		movementTimer = 0f;

		while (true)
		{
			if (slgTalker.currentDialogBubble == null) {
				slgTalker.say("Merchandise");
			}

			// cleaned sets this stage from outside. Because it is checked before the timeout, a
			// cleanup in the same frame as the timeout wins.
			if (stage == CleanUpMasterStages.hooray) {
				StartCoroutine(hoorayMovement());
				break;
			}

			if (duration > 0f && Time.time > endTime) {
				StartCoroutine(abortedMovement());
				break;
			}

			movementTimer -= Time.deltaTime;
			if (movementTimer > 0) {
				yield return null;
				continue;
			}

			// Integer Range(0, 2) gives 0 or 1, an even choice between waving then the hit loop,
			// and the hit loop alone.
			int rand = UnityEngine.Random.Range(0, 2);
			if (rand == 1) {
				sAnim.state.SetAnimation(0, "action_hello", false);
				sAnim.state.AddAnimation(0, "action_hitten", true, 0f);
				movementTimer = 1.83f;
			} else {	// hit
				sAnim.state.SetAnimation(0, "action_hitten", true);
				movementTimer = 0.86f;
			}
			// The random roll plus neuroticism plus 0.5 lengthens each pause.
			movementTimer += AIcontroller.normalRoll(0, 0f, 1f, -3f) + slgPeople.aiCtrl.neuroticism + 0.5f;

			yield return null;
		}
	}

	public void cleaned()
	{
		// Only honoured during the hint stage, so a call after the timeout or during selling has
		// no effect.
		if (stage == CleanUpMasterStages.eventHint) {
			stage = CleanUpMasterStages.hooray;
		}
	}

	public void onTap(GameObject go)
	{
		if (stage == CleanUpMasterStages.eventHint) {
			// A tap disables the timeout, leaving the master waiting for the cleanup.
			duration = -1f;
		}
	}

	IEnumerator hoorayMovement()
	{
		// Waits one frame before clearing speech, because the hint loop may have just issued a
		// say.
		yield return null;
		slgTalker.clear();

		sAnim.state.SetAnimation(0, "idle_village", true);
		yield return new WaitForSeconds(2.6f);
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
		stage = CleanUpMasterStages.selling;
		// From here on, closing the dialog leads to the blame path and a completed event, not a
		// give-up.
		giveUp = false;

		windowManager.open("menuDialogs", MenuDialogs.MenuDialogEntry.oneShotMerchant, slgPeople, aiCtrl.getCurrentGossip(), reward);
		uiResult = -1;

		while(true)
		{
			if (uiResult > 0) {
				break;
			}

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
		if (stage == CleanUpMasterStages.selling) {
			uiResult = result;
		}
	}

	IEnumerator thanksPlayerMovement()
	{
		stage = CleanUpMasterStages.thanksPlayer;

		sAnim.state.SetAnimation(0, "action_happy_01", false);
		sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "idle_village", true, 0f);
		yield return new WaitForSeconds(0.85f);
		slgPeople.startGossiping(gameObject);

		yield return new WaitForSeconds(2.5f);
		// Reports success with the dialog result after a 2.5-second gossip.
		slgTribalManager.completeEvent(0, true, uiResult);
		ending();
	}

	IEnumerator blamesPlayerMovement()
	{
		stage = CleanUpMasterStages.blamesPlayer;
		slgPeople.startGossiping(gameObject);

		yield return new WaitForSeconds(2.5f);
		slgTribalManager.completeEvent(0, false, 1);
		ending();
	}

	IEnumerator abortedMovement()
	{
		stage = CleanUpMasterStages.aborted;

		// Tells the partner first, then gossips and walks 6 units right, ending only once the
		// walker reaches that point.
		slaveAI.aborted();
		slgPeople.startGossiping(gameObject);

		yield return null;
		slgWalker.setTarget(slgPeople.villager.transform.position.x + 6f, 3);
		while (true) {
			if (slgWalker.isReachTarget) {
				break;
			}
			yield return null;
		}

		ending();
	}

	public override void ending()
	{
		if (giveUp) {
			slgTribalManager.giveUpEvent();
		}
		GetComponent<UIEventListener>().OnTapDelegateList -= onTap;
		slgDrager.dragLock = false;
		slgTalker.clear();
		aiCtrl.addAI("AIhesitate", 0.5f);
		base.ending();
	}

	public static bool isBootable(OneShotMerchant reward, SLGpeopleManager slgPeopleManager, SocialHub socialHub)
	{
		// Needs at least two residents in houses, because the event uses two of them.
		if (reward != null && reward.itemID != (int)DatabaseManager.ItemType.friendlyPoint && slgPeopleManager.getPeopleInHouses().Count >= 2) {
			return true;
		}
		return false;
	}

	public static SLGpeople startEvent(DatabaseManager dbManager, SLGtribalManager slgTribalManager, SLGpeopleManager slgPeopleManager, OneShotMerchant reward)
	{
		List<int> peopleInHouses = slgPeopleManager.getPeopleInHouses();
		if (peopleInHouses.Count < 2) {
			return null;
		}

		// Picks a random x left of -5. With 4 houses, Range(3.4, 6.8) puts it between -8.4 and
		// -11.8 before the off-screen shift.
		float offset = -5f - (UnityEngine.Random.Range(3.4f, (dbManager.tribeInfo.houses.Count - 2) * 3.4f));
		Vector3 intruderPos = new Vector3(offset, slgPeopleManager.ground, slgPeopleManager.layer);
		intruderPos = CameraControl.nearestOffscreenPosition(intruderPos, 5f);

		int randomerIndex = UnityEngine.Random.Range(0, peopleInHouses.Count);
		int randomerId = peopleInHouses[randomerIndex];
		// The partner is the next list entry, wrapping to the first, so the two picks are
		// different entries.
		int slaveId = peopleInHouses[(randomerIndex + 1) % peopleInHouses.Count];

		SLGpeople slgRockTenant = slgPeopleManager.instantiateTribePeople(randomerId, intruderPos.x + 0.3f).slgPeople;
		// Both spawn 0.3 units either side of the off-screen x.
		SLGpeople slgSlaveTenant = slgPeopleManager.instantiateTribePeople(slaveId, intruderPos.x - 0.3f).slgPeople;
		slgRockTenant.aiCtrl.addAI("AIcleanUpA", 30f, slgSlaveTenant, reward);
		// The partner gets AIcleanUpB; the master's waitForInit waits for it to become current.
		slgSlaveTenant.aiCtrl.addAI("AIcleanUpB");
		return slgRockTenant;
	}
}
