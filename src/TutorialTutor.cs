/*
 * Runs the first-run tutorial as a chain of coroutines. initialize caches the managers and
 * cutscene player, and wires the touch blockers. start reads the saved tutorial stage once and
 * runs every remaining step sequence in order, advancing the stored progress after most of them.
 * Each step limits input by clearing listeners, toggling blockers and highlighting targets, then
 * polls the camera's last touch, the window manager or the acceptTutorialMission trigger until the
 * player acts. The pointers, instruction panel, talk bubbles and blockers are shared by all steps,
 * so each step repositions or hides them; initialize must run before start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class TutorialTutor : MonoBehaviour
{
	private CameraControl cameraCtrl;
	private DatabaseManager dbManager;
	private MissionCenter missionCenter;
	private WindowManager windowManager;

	private TribalManager tribalManager;
	private SLGtribalManager slgTribalManager;
	private SLGpeopleManager slgPeopleManager;

	private CutscenePlayer cutscenePlayer;

	public Transform blocker;
	public Transform statusBlocker;
	public Transform clickPointer;
	public Transform stillPointer;
	public Transform dragPointerA;
	public Transform dragPointerB;
	public Transform dragPointerC;
	public Transform dragPointerD;
	public Transform dragPointerE;
	public Transform instructionPanel;
	public TextMeshEx instructionText;
	public CutsceneTalkBubble talkBubble;
	public CutsceneTalkBubble talkBubble_small;
	public UIScreenButton eventBtn;
	/// <summary>
	/// Turned on by turnOnAcceptFlag and, during the arrow tower step, by taps on that tower. It is
	/// reset just before it is awaited.
	/// </summary>
	public CoroutineUtility.Trigger acceptTutorialMission = new CoroutineUtility.Trigger();

	private Dictionary<Transform,Vector3> highlightNotes = new Dictionary<Transform, Vector3>();

	public void initialize()
	{
		cameraCtrl = CameraControl.getRuntime();
		dbManager = DatabaseManager.getRuntime();
		missionCenter = dbManager.missionCenter;
		windowManager = WindowManager.getRuntime();
		// The three tribal managers are only looked up when a Managers object exists and otherwise
		// stay null; start checks the two SLG managers for null before pausing them.
		GameObject maangerObj = GameObject.Find("Managers");
		if(maangerObj != null)
		{
			tribalManager = maangerObj.GetComponent<TribalManager>();
			slgTribalManager = maangerObj.GetComponent<SLGtribalManager>();
			slgPeopleManager = maangerObj.GetComponent<SLGpeopleManager>();
		}

		// Outside the PvE cave scene a new CutscenePlayer is loaded from Resources, parented here
		// and initialized; inside it, the clone already under PvEcaveScene is reused and is not
		// initialized here.
		if(GameObject.Find("PvEcaveScene") == null)
		{
			cutscenePlayer = ((Transform)Instantiate(Resources.Load<Transform>("PvE/CutscenePlayer"),transform.position,Quaternion.identity)).GetComponent<CutscenePlayer>();
			cutscenePlayer.transform.parent = transform;
			cutscenePlayer.initialize(windowManager);
		}
		else
			cutscenePlayer = GameObject.Find("PvEcaveScene/CutscenePlayer(Clone)").GetComponent<CutscenePlayer>();
		
		talkBubble.initialize(null);
		talkBubble.hide();
		talkBubble_small.initialize(null);
		talkBubble_small.hide();
		// The event button sits in the camera's bottom-right anchor, 0.45 inward on each axis.
		// methodName is a string, so it must stay identical to turnOnAcceptFlag's name.
		eventBtn.transform.parent = cameraCtrl.bottomRight;
		eventBtn.transform.localPosition = new Vector3(-0.45f,0.45f,0);
		eventBtn.target = transform;
		eventBtn.methodName = "turnOnAcceptFlag";
		eventBtn.hide();

		statusBlocker.parent = cameraCtrl.top;
		statusBlocker.localPosition = new Vector3(0,-0.3f,-1);

		// Both blockers swallow all six touch kinds (touch start, press start, drag start, tap,
		// press end, deep press), so while active they stop input reaching what lies behind them.
		// The main blocker starts disabled.
		UIEventListener uie = blocker.GetComponent<UIEventListener>();
		uie.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
		uie.OnPressStartDelegateList += UIEventListener.blockPressStartEvent;
		uie.OnDragStartDelegateList += UIEventListener.blockDragEvent;
		uie.OnTapDelegateList += UIEventListener.blockTapEvent;
		uie.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
		uie.OnDeepPressDelegateList += UIEventListener.blockDeepPressEvent;

		uie = statusBlocker.GetComponent<UIEventListener>();
		uie.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
		uie.OnPressStartDelegateList += UIEventListener.blockPressStartEvent;
		uie.OnDragStartDelegateList += UIEventListener.blockDragEvent;
		uie.OnTapDelegateList += UIEventListener.blockTapEvent;
		uie.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
		uie.OnDeepPressDelegateList += UIEventListener.blockDeepPressEvent;

		disableBlocker();
	}

	/// <summary>
	/// The status bar and its blocker are toggled together so the bar is visible but cannot be
	/// touched.
	/// </summary>
	private void showStatusBar()
	{
		windowManager.statusBar.show();
		statusBlocker.gameObject.SetActive(true);
	}

	private void hideStatusBar()
	{
		windowManager.statusBar.hide();
		statusBlocker.gameObject.SetActive(false);
	}

	public void turnOnAcceptFlag()
	{
		acceptTutorialMission.turnOn();
	}
	
	/// <summary>
	/// tutorialStage is read once and each block tests &lt;=. A saved stage of 1005 therefore skips
	/// the first four sequences and runs everything from collectCoinsSequence onward. After a block
	/// finishes, upgradeTutorialProgress lets a later restart resume at the next step. Villager
	/// spawning and tribal events are paused first, when those managers exist.
	/// </summary>
	public IEnumerator start()
	{
		if(slgPeopleManager != null)
		{
		slgPeopleManager.pauseMoveInPeople();
		slgPeopleManager.pauseSpawnPeople();
		}
		if(slgTribalManager != null)
		{
			slgTribalManager.pauseTribalEvent();
			slgTribalManager.hideNPCs();
		}
		statusBlocker.gameObject.SetActive(true);

		int tutorialStage = missionCenter.getTutorialStage();
		if(tutorialStage <= 1001)
		{
			yield return StartCoroutine(namingSequence());

			GFManager.Instance.trackCreateGameChar(dbManager.id.ToString());
			
			missionCenter.upgradeTutorialProgress();
		}
		if(tutorialStage <= 1002)
		{
			yield return StartCoroutine(buildArrowTowerSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1003)
		{
			yield return StartCoroutine(moveInFirstDefenderSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1004)
		{
			yield return StartCoroutine(setTowerAbilitySequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1005)
		{
			yield return StartCoroutine(collectCoinsSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1006)
		{
			yield return StartCoroutine(putFirstDinoIntoZooSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1007)
		{
			yield return StartCoroutine(gotoPvE1_1Sequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1008)
		{
			yield return StartCoroutine(moveInLumberjackSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1009)
		{
			yield return StartCoroutine(moveInMinerSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1010)
		{
			yield return StartCoroutine(produceStoneSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1011)
		{
			yield return StartCoroutine(produceLumberSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1012)
		{
			yield return StartCoroutine(repairArrowTowerSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1013)
		{
			yield return StartCoroutine(expandTribeSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1014)
		{
			yield return StartCoroutine(buildFirstWallSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1015)
		{
			yield return StartCoroutine(startProducingMaterialSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1016)
		{
			yield return StartCoroutine(gotoPvE1_2AndLoseSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1017)
		{
			yield return StartCoroutine(addFriendSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1018)
		{
			yield return StartCoroutine(villageEventSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1019)
		{
			yield return StartCoroutine(friendPointGachaSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1020)
		{
			yield return StartCoroutine(levelingDinoSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1021)
		{
			yield return StartCoroutine(gotoPvE1_2AndWinSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1022)
		{
			yield return StartCoroutine(moveShielderToBarrack());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1023)
		{
			yield return StartCoroutine(moveGuardianToBarrack());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1024)
		{
			yield return StartCoroutine(dinoEquipVillager());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1025)
		{
			// Stage 1025 picks its sequence by the previously loaded scene, PVPTest meaning a
			// return from it. Unlike its neighbours, this block does not call
			// upgradeTutorialProgress here.
			if(LoadingScreen.prvScene == "PVPTest")
				yield return StartCoroutine(backFromPvE1_3());
			else
				yield return StartCoroutine(gotoPvE1_3());
		}
		if(tutorialStage <= 1026)
		{
			yield return StartCoroutine(moveInFarmer());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1027)
		{
			yield return StartCoroutine(moveInBeekeeper());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1028)
		{
			yield return StartCoroutine(speedUpHarvest());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1029)
		{
			yield return StartCoroutine(feedDino());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1030)
		{
			yield return StartCoroutine(speedUpHarvestHoney());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1031)
		{
			yield return StartCoroutine(fillStamina());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}
		if(tutorialStage <= 1032)
		{
			yield return StartCoroutine(completeRookieSequence());
			missionCenter.upgradeTutorialProgress();//		upgradeTutorialProgress
		}

		// The last stage runs purchaseGachaSequence without advancing progress, and start then
		// ends with a hard restart.
		if(tutorialStage <= 1033)
		{
			yield return StartCoroutine(purchaseGachaSequence());
		}

		//============		hard restart		============
		DatabaseManager.hardRestart();
	}

	/// <summary>
	/// The name dialog's default text is a random nickname rolled on a throwaway People built from
	/// null arguments. At the end, the Stone actor is moved to (1, 0, -5.2), the same spot where
	/// the next sequences spawn Tutorial_stone.
	/// </summary>
	private IEnumerator namingSequence()
	{
			//		naming
			cameraCtrl.moveTo(new Vector2(-2f,2f),true);
			hideStatusBar();
			windowManager.hideNaviBars();
			yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial1-b-1"],new Vector3(-2f,2.1f,-4f)));
			People tempPeople = new People(null,null,null);
			tempPeople.rollAName();
			string defaultText = tempPeople.nickname;
			yield return StartCoroutine(windowManager.menuDialogs.accountResetDialogFlowControl(defaultText,"Secret"));	//		naming part
			cameraCtrl.hideFilter();
			yield return null;
			yield return null;

			showStatusBar();
			yield return	StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial1-b-2"],new Vector3(-2f,2.1f,-4f)));
			cutscenePlayer.actors["Stone"].transform.position = new Vector3(1f,0f,-5.2f);
	}
	
	private IEnumerator buildArrowTowerSequence()
	{
			// A drag-locked Tutorial_stone villager, mirrored by x scale -1 and idling, stands
			// where the Stone actor was, and is destroyed at the end of this step.
			SLGpeople stone = ((Transform)Instantiate(Resources.Load<Transform>("Tribe/Tutorial_stone"),new Vector3(1f,0f,-5.2f),Quaternion.identity)).Find("SLGPeople").GetComponent<SLGpeople>();
			stone.initialize(stone.transform.parent.GetComponent<Villager>(),tribalManager);
			stone.villager.transform.localScale = new Vector3(-1,1,1);
			stone.villager.sAnim.state.SetAnimation(0, "idle_village", true);
			stone.slgDrager.dragLock = true;
			yield return null;

			windowManager.hideNaviBars();
			eventBtn.show();

			// Tap and press-end listeners on the totem, dino lab and every zoo are cleared, so
			// those buildings ignore touches. Only the tower at position 1 is wired, and it just
			// turns on acceptTutorialMission.
			UIEventListener uie;
			uie = tribalManager.houseManager.totem.transform.Find("SLGTotem(Clone)").GetComponent<UIEventListener>();
			uie.OnTapDelegateList.Clear();
			uie.OnPressEndDelegateList.Clear();
			uie = tribalManager.zooManager.dinoLab.GetComponent<UIEventListener>();
			uie.OnTapDelegateList.Clear();
			uie.OnPressEndDelegateList.Clear();
			foreach(Zoo z in tribalManager.zooManager.zoos)
			{
				uie = z.GetComponent<UIEventListener>();
				uie.OnTapDelegateList.Clear();
				uie.OnPressEndDelegateList.Clear();
			}

			Tower targetSpace = tribalManager.houseManager.getHouseByPositionID(1);
			uie = targetSpace.transform.Find("SLGTower(Clone)").GetComponent<UIEventListener>();
			uie.OnTapDelegateList.Clear();
			uie.OnTapDelegateList += acceptTutorialMission.turnOn;
			uie.OnPressEndDelegateList.Clear();
			uie.OnPressEndDelegateList += acceptTutorialMission.turnOn;

			missionCenter.insertGuideMission(1002);

			MissionGuideBar bar = windowManager.naviBars.missionGuideBar;
			// The guide bar and position bar are shifted left by 0.68 and 0.9. The same amounts
			// are added back after the wait, so each pair of offsets must change together.
			bar.transform.position += Vector3.left * 0.68f;

			bar.show();
			
			PositionNaviBar posBar = windowManager.naviBars.positionNaviBar;
			posBar.transform.position += Vector3.left * 0.9f;
			posBar.show();
			
			Vector3 startingPos = new Vector3(HouseManager.getPositionX(1f) + 1,2,0);

			// Keen spawns 2 left, 2 down and 1 nearer in z than startingPos. It gets a fade-in AI
			// plus the tutorial NPC AI, which receives this component.
			SLGpeople keen = ((Transform)Instantiate(Resources.Load<Transform>("Tribe/HOC_keen"),startingPos + new Vector3(-2f,-2f,-1f),Quaternion.identity)).Find("SLGPeople").GetComponent<SLGpeople>();
			keen.initialize(keen.transform.parent.GetComponent<Villager>(),tribalManager);
			keen.aiCtrl.setAI("AIfadein",-1f);
			keen.aiCtrl.addAI("AItutorialNPC",-1f,this);
			acceptTutorialMission.reset();

			// Started by name so StopCoroutine with the same string can cancel it below. If the
			// player accepts within its 2 s delay, the hint never appears.
			StartCoroutine("delayHintForGuideBarToKeen");

			yield return	StartCoroutine(acceptTutorialMission.wait());

			windowManager.hideNaviBars();
			bar.transform.position += Vector3.right * 0.68f;
			bar.hide();
			posBar.transform.position += Vector3.right * 0.9f;
			posBar.hide();
			eventBtn.hide();
			StopCoroutine("delayHintForGuideBarToKeen");

			// The hint coroutine may have parented the pointer and panel to the guide bar, which
			// is now hidden, so they are taken back here before being hidden.
			clickPointer.parent = transform;
			instructionPanel.parent = transform;
			hideItems(new Transform[]{clickPointer,instructionPanel});
		
			yield return	StartCoroutine(moveCameraTo(startingPos));

			yield return	null;
			// The spawned Keen villager is removed once the camera arrives; the cutscene's Keen
			// actor is used from here on.
			Destroy(keen.villager.gameObject);
			yield return	StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial2-a-1"],startingPos + new Vector3(0,0.1f,-4)));
			
			// Now that the mission is accepted, tap and press end on the tower open its edit
			// dialog instead of turning on the trigger.
			uie = targetSpace.transform.Find("SLGTower(Clone)").GetComponent<UIEventListener>();
			uie.OnTapDelegateList.Clear();
			uie.OnTapDelegateList += uie.GetComponent<SLGTower>().openTowerEditDlg;
			uie.OnPressEndDelegateList.Clear();
			uie.OnPressEndDelegateList += uie.GetComponent<SLGTower>().openTowerEditDlg;

			cameraCtrl.showFilter(-5);
			highlight(targetSpace.transform,-8);

			CutsceneActor keenActor = cutscenePlayer.actors["Keen"];
			keenActor.transform.position = startingPos + new Vector3(-2f,-2f,0f);
			highlight(keenActor.transform,-8);
			instructionText.setText(dbManager.localeString(new object[]{"tutorial","ins2-a-2"}));
			clickPointer.position = new Vector3(startingPos.x,-0.3f,-9);
			instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
			// Polls each frame until the window manager reports a window showing, which the
			// rewired tower tap causes by opening the edit dialog.
			while(true)
			{
				if(windowManager.isShowing() == true)
					break;
				yield return null;
			}


			unHighlight(new Transform[]{keenActor.transform,targetSpace.transform});
			hideItems(new Transform[]{clickPointer,instructionPanel});
			
			// The blocker is placed at z -7.9, a tenth off the -8 used for highlights.
			enableBlocker(-7.9f);
			yield return new WaitForSeconds(0.4f);
			yield return	StartCoroutine(showTalkBubble(new CutsceneLine("Keen",dbManager.localeString(new object[]{"tutorial","ins2-a-3"}),"keenHead")));

			UIButton houseConstructBtn;

			//		arrowtower
			houseConstructBtn = windowManager.houseDialogs.chooseBuildingDlg.transform.Find("ChooseArrowTower/Button").GetComponent<UIButton>();
			highlight(houseConstructBtn.transform,-8);
			instructionText.setText(dbManager.localeString(new object[]{"tutorial","ins2-a-4"}));
			clickPointer.position = houseConstructBtn.transform.position + new Vector3(0.7f,-0.48f,-0.1f);
			instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
			// Waits until the last touched object is exactly the arrow tower button and the last
			// event was OnTap or OnPressEnd; any other touch keeps the loop running.
			while(true)
			{
				if((cameraCtrl.getLastObject() == houseConstructBtn.transform)
					&& (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")
					)
					break;
				yield return null;
			}
			unHighlight(new Transform[]{houseConstructBtn.transform});
			hideItems(new Transform[]{clickPointer,instructionPanel});

			windowManager.naviBars.hide();
			yield return null;
			// Level-ups earned so far are applied before the blocker is dropped and the next
			// cutscene plays.
			yield return	StartCoroutine(tribalLevelUp());
			disableBlocker();
			yield return	StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial2-a-2"],startingPos + new Vector3(0,0.1f,-4)));
			// Keen is moved to x -21.1 before the camera pans to x -19.6 over 3 s, which is also
			// where moveInFirstDefenderSequence starts.
			keenActor.transform.position = new Vector3(-21.1f,0,-4f);
			
			yield return	StartCoroutine(moveCameraTo(new Vector3(-19.6f,2,0),3f));

			yield return null;
			Destroy(stone.transform.parent.gameObject);
			
	}
	
		/// <summary>
		/// Asks the camera to move, then waits until its x is within 0.05 of the target. The
		/// blocker is re-enabled every frame, so input stays blocked throughout. Afterwards it
		/// repeats moveTo with true, stops the camera and drops the blocker. Only x is compared, so
		/// a move that changes only y ends on the first check.
		/// </summary>
		private IEnumerator moveCameraTo(Vector3 dest)
		{
			cameraCtrl.moveTo(new Vector2(dest.x,dest.y),false);
			Debug.Log("TutorialTutor: moveCameraTo" + dest);
			while(Mathf.Abs(cameraCtrl.transform.position.x - dest.x)> 0.05f)
			{
				enableBlocker(-7.9f);
				yield return null;
			}
			cameraCtrl.moveTo(new Vector2(dest.x,dest.y),true);
			cameraCtrl.stop();
			disableBlocker();
		}

		/// <summary>
		/// This overload pans with AnimationManager.smoothMove over eta seconds instead of the
		/// camera's own move, and uses a tighter 0.01 tolerance. Like the other overload, it checks
		/// only x and blocks input each frame until then.
		/// </summary>
		private IEnumerator moveCameraTo(Vector3 dest, float eta)
		{
			StartCoroutine(AnimationManager.smoothMove(cameraCtrl.transform,dest,Vector3.one,eta,0.5f));
			while(Mathf.Abs(cameraCtrl.transform.position.x - dest.x)> 0.01f)
			{
				enableBlocker(-7.9f);
				yield return null;
			}
			disableBlocker();
		}

		/// <summary>
		/// Places the large bubble 2.55 below and 9.5 in front of the camera centre. It shows the
		/// next button only after 0.5 s, and hides once waitForClick completes.
		/// </summary>
		private IEnumerator showTalkBubble(CutsceneLine line)
		{
			talkBubble.transform.position = cameraCtrl.transform.position + new Vector3(0,-2.55f,-9.5f);
			talkBubble.setLine(line);
			talkBubble.show();
			yield return new WaitForSeconds(0.5f);
			talkBubble.nxtBtn.show();
			yield return	StartCoroutine(waitForClick());

			talkBubble.hide();
		}

		/// <summary>
		/// Same flow as showTalkBubble, but the caller chooses the world position.
		/// </summary>
		private IEnumerator showTalkBubbleSmall(Vector3 position,CutsceneLine line)
		{
			talkBubble_small.transform.position = position;
			talkBubble_small.setLine(line);
			talkBubble_small.show();
			yield return new WaitForSeconds(0.5f);
			talkBubble_small.nxtBtn.show();
			yield return	StartCoroutine(waitForClick());

			talkBubble_small.hide();
		}
	
		/// <summary>
		/// Spends exp on levels while it covers the threshold indexed by the next level. For
		/// example, with level 3, exp 250 and expLimit[4] = 200, exp becomes 50 and level 4, and
		/// the loop then checks expLimit[5]. Each pass raises both the tribe and userInfo levels
		/// and zeroes the status bar's exp bar. It then starts upTribalLv without waiting on it and
		/// waits for the level-up dialog. expLimit needs an entry at level + 1.
		/// </summary>
		private IEnumerator tribalLevelUp()
		{
			while(tribalManager.tribe.tribalExp >= dbManager.expLimit[tribalManager.tribe.tribalLevel + 1])
			{
				tribalManager.tribe.tribalExp -= dbManager.expLimit[tribalManager.tribe.tribalLevel + 1];
				tribalManager.tribe.tribalLevel++;
				dbManager.userInfo.tribalLevel++;
				GameObject statusBar = GameObject.Find("StatusBar");
				if(statusBar != null)
					statusBar.GetComponent<StatusBar>().expBar.setHPimmed(0);
				StartCoroutine(dbManager.upTribalLv());
				yield return	StartCoroutine(SystemDialog.tribalLevelUpDialog());
			}
		}


		/// <summary>
		/// After 2 s, places the hint beside the guide bar and parents it there so it moves with
		/// the bar.
		/// </summary>
		private IEnumerator delayHintForGuideBarToKeen()
		{
			yield return new WaitForSeconds(2f);
			MissionGuideBar mgb = windowManager.naviBars.missionGuideBar;
			instructionText.setText(dbManager.localeString(new object[]{"tutorial","ins2-a-1"}));
			clickPointer.position = mgb.transform.position + new Vector3(1.4f,-0.7f,-0.1f);
			instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
			
			clickPointer.parent = mgb.transform;
			instructionPanel.parent = mgb.transform;
		}

		/// <summary>
		/// Can run first after a resume, so Keen is loaded into the cutscene player when no earlier
		/// cutscene loaded it. The stone villager is spawned again as in the previous step.
		/// </summary>
		private IEnumerator moveInFirstDefenderSequence()
		{
			SLGpeople stone = ((Transform)Instantiate(Resources.Load<Transform>("Tribe/Tutorial_stone"),new Vector3(1f,0f,-5.2f),Quaternion.identity)).Find("SLGPeople").GetComponent<SLGpeople>();
			stone.initialize(stone.transform.parent.GetComponent<Villager>(),tribalManager);
			stone.villager.transform.localScale = new Vector3(-1,1,1);
			stone.villager.sAnim.state.SetAnimation(0, "idle_village", true);
			stone.slgDrager.dragLock = true;

			yield return null;

			Vector3 startingPos = new Vector3(-19.6f,0,0);
			cameraCtrl.moveTo(new Vector2(startingPos.x,2f),true);

			windowManager.hideNaviBars();

			if(cutscenePlayer.actors.ContainsKey("Keen") == false)
			{
				cutscenePlayer.loadCutsceneActor("Keen");
				cutscenePlayer.actors["Keen"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
			}
			CutsceneActor keen = cutscenePlayer.actors["Keen"];
			keen.transform.position = startingPos + new Vector3(-1.5f,0f,-4f);

			// Camera input is locked and the blocker's drag blocking removed, so the player can
			// drag a villager. Move-in parameters (5, 0, 0.1) are set, and the camera unlocks
			// after 5.5 s. The drag handler and parameters are restored once someone is in the
			// tower.
			cameraCtrl.mouseLock = true;
			blocker.position = new Vector3(0f,0f,-2.05f);
			blocker.GetComponent<UIEventListener>().OnDragStartDelegateList -= UIEventListener.blockDragEvent;
			slgPeopleManager.setMoveInPeopleParameters(5f,0f,0.1f);
			slgPeopleManager.resumeMoveInPeople();
			yield return new WaitForSeconds(5.5f);
			cameraCtrl.mouseLock = false;

			yield return new WaitForSeconds(0.6f);
			yield return	StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial2-b-1"],startingPos + new Vector3(0,2.1f,-4)));
			keen.transform.position = startingPos + new Vector3(-1.5f,0f,-4f);
			Tower targetTower = tribalManager.houseManager.getHouseByPositionID(1);
			Villager targetVillager = null;
			// Loops until the tower at position 1 holds anyone. dragPointerD appears at (-17.6,
			// -0.2) only while the newest villager has a dialog bubble open, and the blocker is
			// re-enabled every frame.
			while(true)
			{
				enableBlocker(-7.9f);
				targetVillager = slgPeopleManager.newPeople;
				if(targetVillager == null || (targetVillager != null && targetVillager.slgPeople.slgTalker.currentDialogBubble == null))
					hideItems(new Transform[]{dragPointerD});
				else
					dragPointerD.position = new Vector3(-17.6f,-0.2f,-9);
				if(targetTower.peopleInHouse.Count > 0)
					break;
				yield return null;
			}
			slgPeopleManager.resetMoveInPeopleParameters();
			blocker.GetComponent<UIEventListener>().OnDragStartDelegateList += UIEventListener.blockDragEvent;
			yield return	new WaitForSeconds(1f);

			yield return	StartCoroutine(moveCameraTo(new Vector3(HouseManager.getPositionX(1f) + 1,2,0),3f));
			Destroy(stone.transform.parent.gameObject);
			// Move-in is paused again, matching the pause at the beginning of start.
			slgPeopleManager.pauseMoveInPeople();
		}
}
