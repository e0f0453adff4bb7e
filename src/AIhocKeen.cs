/*
 * Drives a villager through a construction mission: waiting for the player to start it, an intro,
 * collecting materials while working around the site, and building. begin picks the starting stage
 * from param[1]. waitForMissionStart waves until the startMission trigger is on, and each stage
 * coroutine then waits for the nextStage trigger before starting the next. Both triggers are
 * public and are only reset and read here; building finishes with base.ending.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CoroutineUtility;

public class AIhocKeen : AIbase {
	public Trigger startMission = new Trigger();
	public Trigger nextStage = new Trigger();

	private enum Stage {
		startIntro, intro , startCollecting , collecting , startBuilding, building
	};
	private DatabaseManager dbManager;
	private Villager villager;
	private SLGtalker slgTalker;
	private SLGwalker slgWalker;
	private SkeletonAnimation sAnim;
	private HOCconstruction hocConstruction;
	private UIEventListener uie;
	
	private Stage curStage;
	private int movementCounter;
	private float movementTimer;

	public AIhocKeen() {}
	
	
	public override void begin(float duration, params object[] param) {
		base.begin(duration, param);
		
		this.dbManager = DatabaseManager.getRuntime();
		this.villager = slgPeople.villager;
		this.slgTalker = slgPeople.slgTalker;
		this.slgWalker = slgPeople.slgWalker;
		this.sAnim = villager.sAnim;
		this.hocConstruction = param[0] as HOCconstruction;
		this.uie = GetComponent<UIEventListener>();
		slgPeople.slgDrager.dragLock = true;
		// Values 1, 2 and 3 pick the three start stages; any other value leaves curStage at its
		// default, startIntro.
		int startStage = (int)param[1];
		switch(startStage) {
		case 1:
			this.curStage = Stage.startIntro;
			break;
		case 2:
			this.curStage = Stage.startCollecting;
			break;
		case 3:
			this.curStage = Stage.startBuilding;
			break;
		}
		StartCoroutine(this.waitForMissionStart());
}

	public override string getGossipGroupName() {
		switch(this.curStage) {
		case Stage.startCollecting:
		case Stage.collecting:
			// Only the collecting stages gossip, with the uncollected materials as the parameter;
			// other stages return an empty group name.
			this.aiCtrl.gossipParams = new string[1]{this.getMaterialNames()};
			return "AIhocKeen(" + this.curStage.ToString() + ")";
		default:
			return string.Empty;
		}
	}

	private string getMaterialNames() {
		string comma = DatabaseManager.getRuntime().localeString("dialogs", "hoc", "construction", "comma");
		string and = DatabaseManager.getRuntime().localeString("dialogs", "hoc", "construction", "and");

		string matNames = string.Empty;
		List<HOCmaterial.Type> uncollected = this.hocConstruction.materialPanel.uncollected;
		// For A, B, C this gives A, comma, B, and, C; one name gets no separator, and no names
		// give an empty string.
		for(int i=0;i<uncollected.Count;i++) {
			matNames += DatabaseManager.getRuntime().localeString("dialogs", "hoc", "construction", uncollected[i].ToString());
			if(i < uncollected.Count - 2) {
				matNames += comma;
			} else if(i == uncollected.Count - 2) {
				matNames += and;
			}
		}
		return matNames;
	}

	private IEnumerator waitForMissionStart() {
		this.slgTalker.say("EventIssuerEx", -1);
		// A tap turns on the construction's startMission, while the loop below waits on this AI's
		// own startMission.
		this.uie.OnTapDelegateList += this.hocConstruction.startMission.turnOn;
		// A timer of 0 makes the first wave play on the first frame; later waves follow every 3–6
		// s.
		this.movementTimer = 0;
		
		while(true) {
			this.waitForMissionMovement();
			if(this.startMission.isOn()) {
				break;
			}
			yield return null;
		}
		
		this.slgTalker.clear();
		this.uie.OnTapDelegateList -= this.hocConstruction.startMission.turnOn;
		switch(this.curStage) {
		case Stage.startIntro:
			StartCoroutine(this.intro());
			break;
		case Stage.startCollecting:
			StartCoroutine(this.collecting());
			break;
		case Stage.startBuilding:
			StartCoroutine(this.building());
			break;
		}
	}

	private void waitForMissionMovement() {
		this.movementTimer -= Time.deltaTime;
		if(this.movementTimer <= 0) {
			this.sAnim.state.SetAnimation(0, "action_hello", false);
			this.sAnim.state.AddAnimation(0, "idle_village", true, 0f);
			this.movementTimer = UnityEngine.Random.Range(3f, 6f);
		} 
	}

	private IEnumerator intro() {
		this.curStage = Stage.intro;
		this.nextStage.reset();
		
		while(true) {
			if(this.nextStage.isOn()) {
				break;
			}
			yield return null;
		}
		StartCoroutine(this.collecting());
	}

	private IEnumerator collecting() {
		this.curStage = Stage.collecting;
		this.nextStage.reset();
		// In C# -1 % 2 is -1, not 0, so the first step is a 3 s wait and a walk before any
		// building.
		this.movementCounter = -1;
		this.movementTimer = 3f;

		while(true) {
			this.collectingMovement();
			if(this.nextStage.isOn()) {
				break;
			}
			yield return null;
		}
		
		// Target is set to the parent's x here; building waits for the villager to reach it.
		this.slgWalker.setTarget(this.villager.transform.parent.position.x);
		StartCoroutine(this.building());
	}

	private void collectingMovement() {
		// Even counters walk to a spot and build on arrival; odd counters wait out movementTimer,
		// then pick a new spot.
		if(this.movementCounter % 2 == 0) {
			if(this.slgWalker.isReachTarget) {
				this.faceToTarget(this.hocConstruction.transform);
				// 1–4 extra repeats, so each bout plays 2–5 times; the index is 1 or 2.
				int repetition = UnityEngine.Random.Range(1, 5);
				int animationIndex = UnityEngine.Random.Range(1, 3);
				this.sAnim.state.SetAnimation(0, "build_front_0" + animationIndex.ToString(), false);
				for(int i=0;i<repetition;i++) {
					this.sAnim.state.AddAnimation(0, "build_front_0" + animationIndex.ToString(), false, 0f);
				}
				this.sAnim.state.AddAnimation(0, "idle_village", true, 0f);
				this.movementCounter++;
				this.movementTimer = UnityEngine.Random.Range(3f, 4f);
			}
		} else {
			this.movementTimer -= Time.deltaTime;
			if(this.movementTimer <= 0) {
				this.slgWalker.setTarget(this.randWalkPos(movementCounter));
				this.movementCounter++;
			}
		}
	}

	private float randWalkPos(int i) {
		float pos = this.hocConstruction.transform.position.x;
		// Side follows i/2: i = -1 and 1 give +, 3 gives -, 5 gives +, landing 1–2 units from the
		// site.
		pos += UnityEngine.Random.Range(1f, 2f) * (i / 2 % 2 == 1 ? -1f : 1f);
		return pos;
	}

	private IEnumerator building() {
		this.curStage = Stage.building;
		this.nextStage.reset();
		// Taps are disabled for the building stage.
		this.uie.enabled = false;
		
		while(true) {
			if(this.slgWalker.isReachTarget) {
				break;
			}
			yield return null;
		}
		
		// Signals the construction once arrived, then locks walking and faces the site until
		// nextStage.
		this.hocConstruction.readyToBuild.turnOn();
		this.faceToTarget(this.hocConstruction.transform);
		this.slgWalker.walkLock = true;
		while(true) {
			this.faceToTarget(this.hocConstruction.transform);
			if(this.nextStage.isOn()) {
				break;
			}
			yield return null;
		}
		
		base.ending();
	}
}
