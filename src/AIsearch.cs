/*
 * Drives a villager's search behaviour. begin caches the villager's components, reads a target X,
 * stops walking and locks dragging. Update then cycles between walking to a spot, where the
 * villager gossips and drinks, and a timed pause before walking on to a new spot picked around the
 * target. ending unlocks dragging.
 */
using UnityEngine;
using Spine.Unity;

public class AIsearch:AIbase {
	const float yellTime = 2.5f;
	protected TribalManager tribalManager;
	protected Villager villager;
	protected SLGwalker slgWalker;
	protected SLGdrager slgDrager;
	protected SLGtalker slgTalker;
	protected SkeletonAnimation sAnim;

	protected float targetPosX;

	protected bool eventIssueing;
	protected bool stopSearching;

	private float movementTimer;
	protected int currentMovement;

	//param[2] : targetPosX
	public override void begin(float duration, params object[] param) {
		base.begin (duration, param);
        tribalManager = houseManager.GetComponent<TribalManager> ();
		villager = slgPeople.villager;
		slgWalker = slgPeople.slgWalker;
		slgDrager = slgPeople.slgDrager;
		slgTalker = slgPeople.slgTalker;
		sAnim = villager.sAnim;
		// param[2] must hold a boxed float, because unboxing an int here throws an
		// InvalidCastException.
		targetPosX = (float)(param [2]);

		slgWalker.stop ();
		slgDrager.dragLock = true;
		slgTalker.clear ();

		currentMovement = 0;
	}

	protected virtual void Update() {
		if (aiCtrl == null) {
			return;
		}
		if (stopSearching) {
			return;
		}
		// Re-says the bubble whenever the previous one has gone, so it stays up while
		// eventIssueing is set.
		if (eventIssueing && slgTalker.currentDialogBubble == null) {
			slgTalker.say ("EventIssuer", -1f);
		}
		if (currentMovement == 0) { //Walked to the target place
			if (slgWalker.isReachTarget) {
				slgPeople.startGossiping (gameObject);
				movementTimer = yellTime;
				sAnim.state.SetAnimation (0, "action_drink", false);
				sAnim.state.AddAnimation (0, "idle_village", true, -0.033f);
				// The pause lasts 4.1 to 4.7 seconds, for example 2.9 + 1.5 = 4.4.
				movementTimer = 2.9f + Random.Range (1.2f, 1.8f);
				currentMovement = 1;
			}
		} else if (currentMovement == 1) { //Find others
			movementTimer -= Time.deltaTime;
			if (movementTimer < 0) {
				slgWalker.setTarget (transform.position.x + AIcontroller.potentialWalk (transform.position.x, targetPosX, 1.8f, 6f), -1);
				currentMovement = 0;
			}
		} else { //YELL!!!! + wander
			movementTimer -= Time.deltaTime;
			// The wave starts only if it is not already playing. The timer becomes 3.2 seconds,
			// and then state 1 picks a new walk target.
			if (sAnim.state.GetCurrent(0) == null || sAnim.state.GetCurrent(0).ToString() != "action_hello") {
				sAnim.state.SetAnimation (0, "action_hello", false);
				sAnim.state.AddAnimation (0, "idle_village", true, -0.033f);
				movementTimer = yellTime+0.7f;
				currentMovement = 1;
			}
		}
	}

	public override void ending() {
		slgDrager.dragLock = false;
		// Gossip params are cleared before base.ending runs.
		aiCtrl.gossipParams = null;
		base.ending ();
	}
}
