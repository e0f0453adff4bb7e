/*
 * Moves a mail courier between outside and inside the village and plays the matching post-office,
 * mailbox and walker animations. Each frame, Update runs the spawning logic for the current state
 * and turns mailbox flags into triggers. It fires fetch or send Animator triggers only when the
 * animator is resting and the player can see it. It then copies the animator-driven float fields
 * into the mailbox animator, the `karl` animator and the Spine animation. startStayInsideVillage,
 * startCallingJohn and reportOnDuty move the three-state machine; `john` holds the spawned
 * courier, and an empty reference causes a respawn.
 */
using UnityEngine;
using System;
using CoroutineUtility;

public class PostOffice : MonoBehaviour {
	/// -------- Reference
	CameraControl cameraCtrl;
	Mailbox mails;
	TribalManager tribalManager;
	WindowManager windowManager;

	/// -------- States
	public enum States {outsideVillage, insideVillage, callForDuty}
	/// <summary>
	/// Readable from outside but written only here. Start sets it to outsideVillage.
	/// </summary>
	public States state {get; private set;}

	/// -------- animation -----------------------------
	[Header ("---- Components -----------------------------------")]
	public UIGeneralHouse avatar;
	public Animator anim;
	public Animator mailbox;
	public Animator karl;
	public SkeletonAnimation johnAnim;
	public SLGpeople john;

	[Header ("---- Anchors --------------------------------------")]
	public Transform door;
	public Transform ridingPoint;
	public Transform mailboxPoint;

	[Header ("---- Animator Controlled Parameters ---------------")]
	public float isMailboxOpened;
	public float karlSpeed;
	public float johnAnimOverride;

	/// <summary>
	/// Entries are addressed by the floored johnAnimOverride, so their order must match the values
	/// the clips write. Index 0, "none", leaves the current Spine animation as it is.
	/// </summary>
	string[] animNames = new string[] {"none", "walk_village_slow", "run_village", "idle_village", "delivery"};
	int fetchHash,
		sendHash,
		johnReadyHash,
		mailboxOpenHash,
		mailboxContentHash,
		karlSpeedHash;

	/// -------- State Machine -----------------------------
	[Header ("---- State Machine --------------------------------")]
	public float johnSpawnTime; // in sec
	/// <summary>
	/// Counts down only in insideVillage while no courier exists. resetSpawnTimer refills it.
	/// </summary>
	float johnSpawnTimer;

	/// <summary>
	/// Set by updateTriggers and tested in Update. If both are on, fetching takes precedence over
	/// sending.
	/// </summary>
	CoroutineUtility.Trigger newMailArrives = new CoroutineUtility.Trigger();
	CoroutineUtility.Trigger justSentSomething = new CoroutineUtility.Trigger();
	/// <summary>
	/// Last seen value of mails.newMailArrives. It is used so that only a false-to-true change
	/// fires the trigger.
	/// </summary>
	bool prvNewMailFlag;

	[Header ("---- Resources ------------------------------------")]
	public Transform johnPrefab;

	/// ----------------------------- MonoBehaviour -------------------------------------- ///
	void Awake () {
		// Hashes are cached once so Update avoids string lookups. The strings must match the
		// parameter names in the Animator controllers.
		fetchHash = Animator.StringToHash ("fetch");
		sendHash = Animator.StringToHash ("send");
		johnReadyHash = Animator.StringToHash ("johnIsReady");
		mailboxOpenHash = Animator.StringToHash ("open");
		mailboxContentHash = Animator.StringToHash ("content");
		karlSpeedHash = Animator.StringToHash ("walkingSpeed");
	}

	// Use this for initialization
	void Start () { 
		cameraCtrl = CameraControl.getRuntime ();
		mails = DatabaseManager.getRuntime ().mailbox;
		tribalManager = GameObject.Find ("Managers").GetComponent<TribalManager>();
		windowManager = WindowManager.getRuntime ();

		// Tapping the house avatar opens the houseDialogs window with this post office as its
		// context.
		this.avatar.initialize (delegate() {
			WindowManager.getRuntime().open ("houseDialogs", this);
		});

		// Seeded with the current flag so that mail already flagged at startup does not count as a
		// new arrival.
		prvNewMailFlag = mails.newMailArrives;
		state = States.outsideVillage;
	}
	 
	// Update is called once per frame
	void Update () {
		switch (state) {
		case States.insideVillage:
			insideVillageMovements ();
			break;

		case States.callForDuty:
			onCallMovements ();
			break;
		}

		// Runs before the trigger check, so flags raised this frame can act in the same frame.
		updateTriggers ();

		// ----- Animation & Timing Control
		if (isReadyToSwitchState() && isWatchingByCamera()) {
			if (newMailArrives.isOn()) {
				fetchMail ();
			} else if (justSentSomething.isOn()) {
				sendMail ();
			}
		}

		// ----- Mailbox Animator update -^
		int mailboxContent = getMailboxContent ();
		mailbox.SetBool (mailboxOpenHash, isMailboxOpened > 0.5f);
		mailbox.SetInteger (mailboxContentHash, mailboxContent);

		// ----- Karl Animator / SpineAnimation update -^
		if (karl.gameObject.activeSelf) {
			karl.SetFloat (karlSpeedHash, karlSpeed);
		}

		if (johnAnim.gameObject.activeSelf) {
			// Clamping keeps any override value inside the array. For example, -1 becomes 0
			// ("none") and 9 becomes 4 ("delivery").
			string newState = animNames[Mathf.Clamp(Mathf.FloorToInt(johnAnimOverride), 0, animNames.Length - 1)];
			if (newState != "none") {
				// The current track entry's name is compared so the looping animation is not
				// restarted every frame.
				if (johnAnim.state.GetCurrent(0) == null || johnAnim.state.GetCurrent(0).ToString() != newState) {
					johnAnim.state.SetAnimation (0, newState, true);
				}
			}
		}
	}

	void updateTriggers () {
		// A true-to-false change only updates the stored value. It never turns the trigger off.
		if (prvNewMailFlag != mails.newMailArrives) {
			if (mails.newMailArrives) {
				newMailArrives.turnOn ();
			}
			prvNewMailFlag = mails.newMailArrives;
		}
		// The flag on the mailbox is consumed by setting it back to false, so each send turns the
		// trigger on once.
		if (mails.justSentSomething) {
			justSentSomething.turnOn ();
			mails.justSentSomething = false;
		}
	}

	/// <summary>
	/// Returns a bit set: 1 if any mail, 2 if any gift, 3 for both. It returns 0 when there is
	/// nothing or no mailbox animator.
	/// </summary>
	int getMailboxContent () {
		if (mailbox == null) {
			return 0;
		}

		int mailCount = 0;
		mailCount += mails.getMailCount () > 0 ? 1 : 0;
		mailCount += mails.getGiftCount () > 0 ? 2 : 0;
		return mailCount;
	}

	/// ----------------------------- Outside Village -------------------------------------- ///
	public void startStayInsideVillage () {
		// Acts only from outsideVillage. The courier appears at the mailbox, runs its village
		// behaviour, then has a fade-out queued.
		if (state == States.outsideVillage) {
			spawnJohn (mailboxPoint.transform.position);
			john.aiCtrl.setAI ("AInpcJohn", -1f, this);
			john.aiCtrl.addAI ("AIfadeout", -1f);
			
			state = States.insideVillage;
			resetSpawnTimer ();
		}
	}

	/// ---------------------------- Inside Village ---------------------------------------- ///
	void insideVillageMovements () {
		// Spawn new John if i can't find any
		if (john == null) {
			// The countdown only advances while the previous courier is gone.
			johnSpawnTimer -= Time.deltaTime;
			if (johnSpawnTimer < 0) {
				// A respawned courier enters from the door with a fade-in, then wanders, then
				// fades out.
				spawnJohn (door.transform.position);
				john.aiCtrl.setAI ("AIfadein", -1f);
				john.aiCtrl.addAI ("AInpcJohn", -1f, this);
				john.aiCtrl.addAI ("AIfadeout", -1f);
				resetSpawnTimer ();
			}
		} 
	}

	/// ---------------------------- Call For Duty ------------------------------------------ ///
	void spawnJohn (Vector3 startPos) {
		// The prefab root is instantiated. The SLGpeople component sits on its "SLGPeople" child,
		// and the child's parent carries the Villager that is passed to initialize.
		john = (Instantiate (johnPrefab, startPos, Quaternion.identity) as Transform).Find ("SLGPeople").GetComponent<SLGpeople> ();
		john.initialize (john.transform.parent.GetComponent<Villager> (), tribalManager);
	}

	void resetSpawnTimer () {
		// randomize +/- 20%
		johnSpawnTimer = johnSpawnTime * UnityEngine.Random.Range (0.8f, 1.2f);
	}

	public void startCallingJohn () {
		// Switches without any check. The next Update calls onCallMovements.
		state = States.callForDuty;
	}

	void onCallMovements () {
		// Spawn new John if i can't find any
		if (john == null) {
			spawnJohn (door.transform.position);
			john.aiCtrl.setAI ("AIfadein", -1f);
			john.aiCtrl.addAI ("AIjohnOnDuty", -1f, this);
		} else if (john.aiCtrl.getCurrentAIname () == "AInpcJohn") {
			john.aiCtrl.setAI ("AIjohnOnDuty", -1f, this);
		}
	}

	public void reportOnDuty () {
		// Outside callForDuty the call is ignored. Otherwise it fires johnIsReady and returns the
		// state machine to outsideVillage.
		if (state == States.callForDuty) {
			anim.SetTrigger (johnReadyHash);
			state = States.outsideVillage;
		}
	}

	/// ----------------------- Driver -------------------------- ///
	void fetchMail () {
		// From outside, only fetch fires. From inside, send and fetch are both set in the same
		// frame, so the animator runs out and back in. In callForDuty nothing happens.
		if (state == States.outsideVillage) {
			print ("Post office: John movement = out -> in");
			anim.SetTrigger (fetchHash);
		} else if (state == States.insideVillage) {
			print ("Post office: John movement = in -> out -> in");
			// send off first, then fetch
			anim.SetTrigger (sendHash);
			anim.SetTrigger (fetchHash);
		}
	}

	void sendMail () {
		// Mirror of fetchMail. From outside, fetch and then send are set, so the animator runs in
		// and back out.
		if (state == States.insideVillage) {
			print ("Post office: John movement = in -> out");
			anim.SetTrigger (sendHash);
		} else if (state == States.outsideVillage) {
			print ("Post office: John movement = out -> in -> out");
			// fetch in first, then send out
			anim.SetTrigger (fetchHash);
			anim.SetTrigger (sendHash);
		}
	}

	bool isReadyToSwitchState () {
		// only switch the direction at the time when the animator is at the state of pauseing the anim
		// in order to prevent start playing from the begining of the anim clip
		AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo (0);
		// The state names must match the resting states in the post-office Animator controller.
		return stateInfo.IsName ("StayOutsideVillage") || stateInfo.IsName ("StayInsideVillage");
	}

	bool isWatchingByCamera () {
		// check if player can see the anim (if not, the effect triggered will be triggered, too
		float cameraDist = Mathf.Abs (cameraCtrl.transform.position.x - transform.position.x);
		return (cameraDist < 5 && !windowManager.isShowing ());
	}
}
