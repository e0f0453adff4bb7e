/*
 * Runs a bee-attack event on a visiting stranger. The villager walks in from off screen, yells
 * until the bee arrives, panics until the bee leaves, thanks the player, then walks off. The
 * update coroutine moves through the stages on the three triggers. Update drives the per-stage
 * movement on countdown timers, enforces the timeout, and ends the behaviour once the villager is
 * off screen. The stage field is shared by both of these and by the tap handler, and startEvent
 * spawns the villager and the bee and passes them in.
 */
using UnityEngine;
using System.Collections;

public class AIbeeAttack : AIbase
{
	private enum BeeAttackStages
	{
		waitForBee,
		panic,
		thanksPlayer,
		leaveTribe
	}

	/// <summary>
	/// Base seconds between panic or running actions, lengthened by 0.15 for each point of
	/// neuroticism.
	/// </summary>
	private const float panicTime = 3f;

	public CoroutineUtility.Trigger	beeArrive	= new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger	acceptMission = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger	beeLeave	= new CoroutineUtility.Trigger();

	private SLGtalker				slgTalker;
	private SLGdrager				slgDrager;
	private SLGwalker				slgWalker;
	private SkeletonAnimation		sAnim;
	private Transform				bee;

	private FriendInfoObject		friend;
	private float					targetPosX;

	private float					endTime;
	private BeeAttackStages			stage;
	private float					panicTimer;
	private bool					backToVillage;
	/// <summary>
	/// Stays true until completeEvent runs, so a timeout or early ending reports the event as given
	/// up.
	/// </summary>
	private bool					giveUp = true;
	private int 					panicType = 1;

	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);
		this.slgTalker = slgPeople.slgTalker;
		this.slgDrager = slgPeople.slgDrager;
		this.slgWalker = slgPeople.slgWalker;
		this.sAnim = slgPeople.villager.sAnim;

		// The argument order must match startEvent: the bee transform, the friend, then a boxed
		// float for the x position to walk to.
		bee = param[0] as Transform;
		friend = param[1] as FriendInfoObject;
		targetPosX = (float)param[2];

		aiCtrl.gossipParams = new string[] { friend.name };

		endTime = Time.time + duration;

		UIEventListener listener = GetComponent<UIEventListener>();
		listener.OnTapDelegateList.Insert(0, onTap);

		// Started by name so that ending and the timeout in Update can stop it with StopCoroutine
		// and the same string.
		StartCoroutine("update");
	}

	protected override void applyMood()
	{
		aiCtrl.disgustLevel += 7f;
		// Tension grows by 2 plus a tenth of neuroticism; a neuroticism of 5 adds 2.5.
		aiCtrl.tensionLevel += 2f + 1f * aiCtrl.neuroticism * 0.1f;
		aiCtrl.updateMoods();
	}

	public override string getGossipGroupName()
	{
		switch (stage)
		{
		case BeeAttackStages.waitForBee:			
			return "AIbeeAttack(Yell)";
		case BeeAttackStages.panic:
			return "AIbeeAttack(Hint)";
		case BeeAttackStages.leaveTribe:
			return "AIbeeAttack(Leave)";
		case BeeAttackStages.thanksPlayer:
			// backToVillage flips just before the second gossip, which switches from the generic
			// thanks group to the bee-specific one.
			if (backToVillage) {
				return "AIbeeAttack(Thank)";
			} else {
				return "AIthanks";
			}
		default:
			return string.Empty;
		}
	}

	IEnumerator update()
	{
		beeArrive.reset();
		acceptMission.reset();
		beeLeave.reset();
		slgDrager.dragLock = true;

		slgWalker.setTarget(targetPosX, 3);
		stage = BeeAttackStages.waitForBee;

		while (true)
		{
			if (slgTalker.currentDialogBubble == null) {
				slgTalker.say("EventIssuer");
			}

			if (beeArrive.isOn()) {
				break;
			}

			// Accepting the mission also ends the yelling stage, even if the bee has not arrived.
			if (acceptMission.isOn()) {
				break;
			}

			yield return null;
		}

		stage = BeeAttackStages.panic;
		panicTimer = 0f;

		while (true)
		{
			if (slgTalker.currentDialogBubble == null) {
				slgTalker.say("EventIssuer");
			}

			// Once the mission is accepted the timeout is disabled, but the loop still waits for
			// the bee to leave.
			if (acceptMission.isOn()) {
				duration = -1f;
			} else if (beeLeave.isOn()) {
				break;
			}

			yield return null;
		}
		slgTalker.clear();
		yield return new WaitForSeconds(1f);

		stage = BeeAttackStages.thanksPlayer;
		slgWalker.stop();
		sAnim.state.SetAnimation(0, "action_happy_01", false);
		sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "idle_village", true, 0f);
		yield return new WaitForSeconds(0.85f);
		slgPeople.startGossiping(gameObject);

		// Completing the event clears giveUp, so ending will not also report a give-up.
		slgTribalManager.completeEvent(friend.memberId, false, 1);
		giveUp = false;

		yield return new WaitForSeconds(2.5f);
		backToVillage = true;
		slgPeople.startGossiping(gameObject);

		yield return new WaitForSeconds(5f);
		stage = BeeAttackStages.leaveTribe;
		// Heads toward x -500; Update ends the behaviour once the villager is off screen.
		slgWalker.setTarget(-500f, -1);
	}

	void Update()
	{
		// This timeout path runs once, because setting duration to -1 at the end makes the check
		// fail afterwards.
		if (duration > 0f && Time.time > endTime) {
			StopCoroutine("update");
			stage = BeeAttackStages.leaveTribe;
			slgTalker.clear();
			if (giveUp) {
				slgTribalManager.giveUpEvent();
				giveUp = false;
			}
			slgWalker.setTarget(-500f, -1);
			bee.GetComponent<Bee>().die();
			duration = -1f;
		}
		// panicTimer starts at 0, so the first frame of each stage acts at once.
		if (stage == BeeAttackStages.waitForBee) {
			panicTimer -= Time.deltaTime;
			if (panicTimer < 0) {
				runningMovement();
			}
		} else if (stage == BeeAttackStages.panic) {
			panicTimer -= Time.deltaTime;
			if (panicTimer < 0) {
				panicMovement();
			}
		} else if (stage == BeeAttackStages.leaveTribe) {
			if (!CameraControl.isInScreen(slgPeople.villager.transform.position, 3f)) {
				ending();
			}
		}
	}

	void runningMovement()
	{
		slgPeople.startGossiping(gameObject);
		panicTimer = panicTime + 1f * aiCtrl.neuroticism * 0.15f;
	}

	void panicMovement()
	{
		switch (panicType)
		{
		case 1:
			slgWalker.stop();
			sAnim.state.SetAnimation(0, "action_hitten", true);
			panicTimer = panicTime + 1f * aiCtrl.neuroticism * 0.15f;
			// Integer Random.Range excludes its maximum, so the next type is 2 or 3; case 3
			// likewise picks 1 or 2.
			panicType = UnityEngine.Random.Range(2, 4);
			break;
		case 2:
			// potentialWalk returns a distance, computed against targetPosX, which is added to the
			// current x.
			slgWalker.setTarget(transform.position.x + AIcontroller.potentialWalk(transform.position.x, targetPosX, 1.8f, 6f), 3);
			panicTimer = 2.5f + 1f * aiCtrl.neuroticism * 0.15f;
			panicType = UnityEngine.Random.Range(0, 2) == 1 ? 1 : 3;
			break;
		case 3:
			slgWalker.stop();
			sAnim.state.SetAnimation(0, "action_hello", true);
			panicTimer = 1.8f;
			panicType = UnityEngine.Random.Range(1, 3);
			break;
		}
	}

	public override void ending()
	{
		if (bee != null) {
			bee.GetComponent<Bee>().die();
		}
		if (giveUp) {
			slgTribalManager.giveUpEvent();
		}
		GetComponent<UIEventListener>().OnTapDelegateList -= onTap;
		StopCoroutine("update");
		// Queues a fade-out behaviour before base.ending moves the controller on.
		aiCtrl.addAI("AIfadeout");
		base.ending();
	}

	public void onTap(GameObject go)
	{
		// A tap while yelling switches Update to panic movement and disables the timeout. The
		// coroutine still waits for a trigger before it enters its own panic loop.
		if (stage == BeeAttackStages.waitForBee) {
			stage = BeeAttackStages.panic;
			duration = -1f;
		}
	}

	public static bool isBootable(OneShotMerchant reward, SLGpeopleManager slgPeopleManager, SocialHub socialHub)
	{
		// Only a free friendly-point reward qualifies, and only when there is at least one friend
		// to name in the event.
		if (reward.itemID == (int)DatabaseManager.ItemType.friendlyPoint && reward.cost == 0) {
			if (socialHub.myFriendList.Count <= 0) {
				return false;
			}
			return true;
		}
		return false;
	}

	public static SLGpeople startEvent(DatabaseManager dbManager, SLGtribalManager slgTribalManager, SLGpeopleManager slgPeopleManager, OneShotMerchant reward)
	{
		FriendInfoObject friend = dbManager.socialHub.myFriendList[UnityEngine.Random.Range(0, dbManager.socialHub.myFriendList.Count)];

		People p = new People(null, null, null);
		p.rollAName();
		p.rollAvatar();

		SLGpeople slgPeople = slgPeopleManager.instantiateSLGPeople(p, -500f, friend.country).slgPeople;
		slgPeople.villager.attachRandomBackpack();

		Vector3 startPos = slgPeople.villager.transform.position;
		// Starts half a screen width left of the tribe's left boundary; the bee spawns 4 to 8
		// units further left.
		startPos.x = slgTribalManager.GetComponent<TribalManager>().tribalBoundary.xMin - CameraControl.screenBoundary.width / 2f;
		slgPeople.villager.transform.position = startPos;

		Transform bee = (UnityEngine.Object.Instantiate(Resources.Load<Transform>("Tribe/Bee"),
					startPos + Vector3.left * UnityEngine.Random.Range(4f, 8f),
					Quaternion.identity)) as Transform;
		bee.GetComponent<Bee>().initialize(slgPeople);
		// Passes a 45-second timeout and a walk target of x = 1.
		slgPeople.aiCtrl.setAI("AIbeeAttack", 45f, bee, friend, 1f);

		return slgPeople;
	}
}
