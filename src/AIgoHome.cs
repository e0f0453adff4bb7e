/*
 * Walks a villager to its house door, or off the left of the tribe when it has none, then queues
 * AIfadeout and ends once the walker arrives.
 */
using UnityEngine;

public class AIgoHome : AIbase {

	private TribalManager tribalManager;
	private Villager villager;
	private SLGwalker slgWalker;
	private SLGtalker slgTalker;

	public AIgoHome() {}

	public override void begin(float duration, params object[] param) {
		base.begin(duration, param);

		this.tribalManager = houseManager.GetComponent<TribalManager>();
		this.villager = slgPeople.villager;
		this.slgWalker = slgPeople.slgWalker;
		this.slgTalker = slgPeople.slgTalker;

		setHouse();
		this.slgTalker.say("HomeBubble", 1.5f);

	}

	public override string getGossipGroupName() {
		return "AIstayAtHome";
	}

	void Update () {
		if(this.aiCtrl == null)
			return;
		if(slgPeople.isInAir()) {
			return;
		}

		// Fades out on arrival whether the target was a door or the off-screen spot.
		if(slgWalker.isReachTarget) {
			aiCtrl.addAI("AIfadeout");
			ending();
		}
	}

	/// <summary>
	/// Recomputes the walk target, e.g. after the villager's house changes.
	/// </summary>
	public void forceUpdateHouse() {
		setHouse();
	}

	private void setHouse() {
		House house = this.houseManager.getHouseByPeople(this.villager.data.id);
		float targetBaseX;
		if(house != null) {
			targetBaseX = house.getDoorPosition().x;
		} else {
			// One screen width plus 3.4 left of the tribe boundary.
			targetBaseX = tribalManager.tribalBoundary.xMin - CameraControl.screenBoundary.width - 3.4f;
		}
		slgWalker.setTarget(targetBaseX);
	}
}
