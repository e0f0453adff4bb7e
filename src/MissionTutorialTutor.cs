/*
 * Runs scripted, step-by-step tutorials as Unity coroutines. Each tutor routine dims the scene
 * with the camera filter and lifts the UI elements it wants noticed by rewriting their z, while
 * highlightNotes remembers each lifted object's original position so unHighlight can put it back.
 * It places a pointer and an instruction panel next to the target, then polls each frame for a
 * click anywhere, a tap on one specific object, or a change in dialog or camera state before
 * moving on. Most tutors start dbManager.closeTeachingTask once their key step is done and do not
 * wait for it. initialize must run before any tutor, because it caches the managers, builds the
 * MissionFSM and wires the blocker, which swallows touches while enableBlocker has it placed in
 * front of the camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionTutorialTutor : MonoBehaviour
{
	/// <summary>
	/// Cached by initialize; every tutor routine dereferences these, so none may run before
	/// initialize has been called.
	/// </summary>
	private CameraControl cameraCtrl;
	private WindowManager windowManager;
	private DatabaseManager dbManager;
	private MissionCenter missionCenter;
	/// <summary>
	/// The scene object named Managers; when it is found, its TribalManager replaces whatever
	/// tribalManager was assigned in the inspector.
	/// </summary>
	private GameObject managers;

	/// <summary>
	/// Supplies the house buildings and zoos used by the guild, evolution, house of chiefs, rune,
	/// totem and healing shrine steps; those tutors throw if it is null.
	/// </summary>
	public TribalManager tribalManager;

	/// <summary>
	/// Rich-text color tags passed as format arguments to some locale strings, so the localized
	/// text decides which words fall between them.
	/// </summary>
	private string colorHead = "<color=#ff0000ff>";
	private string colorEnd = "</color>";

	/// <summary>
	/// Full-screen input catcher: initialize adds the UIEventListener block handlers to it,
	/// enableBlocker moves it relative to the camera so touches on it are consumed, and
	/// disableBlocker parks it at z 40.
	/// </summary>
	public Transform blocker;
	/// <summary>
	/// Pointers and panels are shown by giving them a position and hidden by hideItems, which parks
	/// them at z 100; only the drag loops in soulEquipTutor and equipItemTutor02 also toggle them
	/// with SetActive.
	/// </summary>
	public Transform clickPointer;
	public Transform stillPointer;
	public Transform dragPointerStill;
	public Transform dragPointerB;
	public Transform dragPointerC;
	/// <summary>
	/// setInstructionText leaves exactly one of the two instruction panels placed, choosing the big
	/// one when the text is too tall for the small one.
	/// </summary>
	public Transform instructionPanel;
	public TextMeshEx instructionText;
	public Transform instructionPanelBig;
	public TextMeshEx instructionTextBig;
	/// <summary>
	/// Used by showTalkBubble for the dialogue lines at the end of hocTour.
	/// </summary>
	public CutsceneTalkBubble talkBubble;
	/// <summary>
	/// Built in initialize with this component, then filled through AddAllMissions.
	/// </summary>
	public MissionFSM missionFSM;

	/// <summary>
	/// Lazily found or created by getCutscenePlayer; other code goes through that method rather
	/// than this field.
	/// </summary>
	private CutscenePlayer _cutscenePlayer;

	/// <summary>
	/// Seconds a target's collider stays disabled after the pointer and text appear, so only a
	/// touch made after the delay can reach it; exploreTutor waits twice this long before its last
	/// disableBlocker.
	/// </summary>
	private float secondsForClick = 0.5f;

	/// <summary>
	/// Maps each currently lifted transform to the world position it had before highlight changed
	/// its z; an entry exists only between highlight and unHighlight.
	/// </summary>
	private Dictionary<Transform, Vector3> highlightNotes = new Dictionary<Transform, Vector3>();

	/// <summary>
	/// When turned on, lets waitForWindowHiding finish even while a window is still showing.
	/// </summary>
	public CoroutineUtility.Trigger breakWindowWaiting = new CoroutineUtility.Trigger();

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public void initialize()
	{
		// Order matters: missionCenter is read from dbManager, so dbManager must be fetched first.
		cameraCtrl = CameraControl.getRuntime();
		windowManager = WindowManager.getRuntime();
		dbManager = DatabaseManager.getRuntime();
		missionCenter = dbManager.missionCenter;
		managers = GameObject.Find("Managers");
		if (managers != null) {
			tribalManager = managers.GetComponent<TribalManager>();
		}

		// The bubble is initialized before the FSM is built and hidden at the end, so no tutor
		// starts with it visible.
		talkBubble.initialize(null);

		missionFSM = new MissionFSM(this);
		missionFSM.AddAllMissions();

		// Each block handler is added to the blocker's delegate lists, so touch, press, drag, tap,
		// press-end and deep-press events on the blocker are consumed; runeTutor02 temporarily
		// removes only the drag handler.
		UIEventListener eventListener = (UIEventListener)blocker.GetComponent<UIEventListener>();
		eventListener.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
		eventListener.OnPressStartDelegateList += UIEventListener.blockPressStartEvent;
		eventListener.OnDragStartDelegateList += UIEventListener.blockDragEvent;
		eventListener.OnTapDelegateList += UIEventListener.blockTapEvent;
		eventListener.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
		eventListener.OnDeepPressDelegateList += UIEventListener.blockDeepPressEvent;
		// The blocker starts parked, so input flows normally until a tutor calls enableBlocker.
		disableBlocker();

		talkBubble.hide();
	}

	/// <summary>
	/// Raids the tutor.
	/// </summary>
	/// <returns>The tutor.</returns>
	public IEnumerator raidTutor()
	{
		// Typical tutor opening: the filter goes to -6 and a centered instruction sits at camera z
		// minus 7 until any click.
		cameraCtrl.showFilter(-6f);
		setInstructionText(dbManager.localeString("tutorial", "ins501-0"),
		                   cameraCtrl.transform.position + new Vector3(0,0,-7f));

		yield return StartCoroutine(waitForClick());
		hideItems(instructionPanel, instructionPanelBig);
		SLGsliderPanel sliderPanel = windowManager.naviBars.slgSliderPanel;
		// The combat buttons live in the slider menu, so it is opened first when closed;
		// waitForSliderOpen returns once the menu stops moving.
		if(!sliderPanel.sliderPanel.isMenuOpen) {
			yield return StartCoroutine(waitForSliderOpen());
		}

		Transform combat = sliderPanel.combatNaviBar.combatBtn.transform;
		// The collider is off while the pointer and text appear and back on after secondsForClick,
		// so only a later tap reaches the button.
		combat.GetComponent<BoxCollider2D>().enabled = false;
		// highlight moves the button to z -8 while the filter sits at -6, and records its old
		// position for unHighlight.
		highlight(combat.transform, -8);
		// The offset (0.2, -0.44, -1) puts the pointer just below and to the right of the button
		// and one unit lower in z; the same offset recurs for most button pointers below.
		clickPointer.position = combat.transform.position + new Vector3(0.2f,-0.44f,-1);
		setInstructionText(dbManager.localeString("tutorial", "ins501-1"),
		                   clickPointer.position + new Vector3(1.6f,0.17f,0));
		yield return new WaitForSeconds(secondsForClick);
		combat.GetComponent<BoxCollider2D>().enabled = true;

		// Polls the camera controller's last touched object and event each frame; only an OnTap on
		// the combat button ends this wait, while later waits also accept OnPressEnd.
		while(true) {
			if(cameraCtrl.getLastObject() == combat &&
			   cameraCtrl.getLastEvent() == "OnTap") {
				break;
			}
			yield return null;
		}

		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		unHighlight(combat);

		// Waits until the mode dialog is shown and its BouncyEffect is gone; the blocker is held
		// during the wait and parked on return.
		yield return StartCoroutine(isDialogAnimFinished(windowManager.pvpDialogs.combatModeSelectDialog));

		cameraCtrl.showFilter(-6f);
		Transform raidBtn = windowManager.pvpDialogs.combatModeSelectDialog.raidBtn.transform;
		highlight(raidBtn, -8);
		// The raid button is only being explained here, so its collider stays off until the
		// tutor's last step.
		raidBtn.GetComponent<UIScreenButton>().collider2D.enabled = false;
		setInstructionText(dbManager.localeString("tutorial", "ins501-2"),
		                   raidBtn.position + new Vector3(0,-2,-1));

		// waitForClick accepts a press and release anywhere on screen, so these explanation steps
		// advance on any click.
		yield return StartCoroutine(waitForClick());
		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		unHighlight(raidBtn);

		Transform raidNumberOfTimes = windowManager.pvpDialogs.combatModeSelectDialog.raidNumOfTimes.transform;
		highlight(raidNumberOfTimes, -8);
		setInstructionText(dbManager.localeString("tutorial", "ins501-3"),
		                   raidBtn.position + new Vector3(-1,-2,-1));

		yield return StartCoroutine(waitForClick());
		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		unHighlight(raidNumberOfTimes);

		// The cost text and the gold icon are lifted together and restored together after the next
		// click.
		Transform raidCost = windowManager.pvpDialogs.combatModeSelectDialog.raidCost.transform;
		Transform goldIcon = windowManager.pvpDialogs.combatModeSelectDialog.goldSmall.transform;
		highlight(raidCost, -8);
		highlight(goldIcon, -8);
		setInstructionText(dbManager.localeString("tutorial", "ins501-4"),
		                   raidBtn.position + new Vector3(1f,-2,-1));

		yield return StartCoroutine(waitForClick());
		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		unHighlight(goldIcon, raidCost);

		// This text goes straight onto the small panel without the height check in
		// setInstructionText; the big panel was already parked by the preceding hideItems.
		instructionText.setText(dbManager.localeString("tutorial", "ins501-5"));
		instructionPanel.position = cameraCtrl.transform.position + new Vector3(0,0,-7f);
		raidBtn.GetComponent<UIScreenButton>().collider2D.enabled = false;

		yield return StartCoroutine(waitForClick());
		unHighlight(raidCost, goldIcon);
		cameraCtrl.showFilter(-5f);
		hideItems(clickPointer, instructionPanel, instructionPanelBig);

		// Closing the task runs as its own coroutine and is not awaited; the raid button is
		// re-enabled in the same frame.
		StartCoroutine(dbManager.closeTeachingTask(501));
		raidBtn.GetComponent<UIScreenButton>().collider2D.enabled = true;
	}

	/// <summary>
	/// Reports the tutor.
	/// </summary>
	/// <returns>The tutor.</returns>
	public IEnumerator reportTutor()
	{
		cameraCtrl.showFilter(-6f);
		// This intro is placed at the fixed world point (0, 2, -7) instead of relative to the
		// camera like the other tutors.
		setInstructionText(dbManager.localeString("tutorial", "ins502-0"),
		                   new Vector3(0,2, -7));

		yield return StartCoroutine(waitForClick());
		hideItems(instructionPanel, instructionPanelBig);
		if(!windowManager.naviBars.slgSliderPanel.sliderPanel.isMenuOpen) {
			yield return StartCoroutine(waitForSliderOpen());
		}

		Transform record = windowManager.naviBars.slgSliderPanel.combatNaviBar.recordBtn.transform;
		record.GetComponent<UIScreenButton>().collider2D.enabled = false;
		highlight(record.transform, -8);
		clickPointer.position = record.transform.position + new Vector3(0.2f,-0.44f,-1);
		setInstructionText(dbManager.localeString("tutorial", "ins502-1"),
		                   clickPointer.position + new Vector3(1.6f,0.17f,0));

		yield return new WaitForSeconds(secondsForClick);
		record.GetComponent<UIScreenButton>().collider2D.enabled = true;

		while(true) {
			// Here, and in the later waits, an OnPressEnd on the target counts as well as an
			// OnTap.
			if(cameraCtrl.getLastObject() == record &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}

		hideItems(clickPointer, instructionPanel);
		unHighlight(record);

		CombatRecordDialog recordDialog = windowManager.pvpDialogs.combatRecordDialog;
		yield return StartCoroutine(isDialogAnimFinished(recordDialog));

		cameraCtrl.showFilter(-6f);
		setInstructionText(dbManager.localeString("tutorial", "ins502-2"),
		                   recordDialog.transform.position + new Vector3(0,0,-1));

		yield return StartCoroutine(waitForClick());

		// No collider is turned off for this button, so the tap that ends the wait below is a
		// press that reaches the button itself.
		highlight(recordDialog.raidBtn.transform, -8);
		clickPointer.position = recordDialog.raidBtn.transform.position + new Vector3(0.2f,-0.44f,-1);
		setInstructionText(dbManager.localeString("tutorial", "ins502-21"),
		                   recordDialog.raidBtn.transform.position + new Vector3(0,0.8f,-1));

		while(true) {
			if(cameraCtrl.getLastObject() == recordDialog.raidBtn.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}

		hideItems(clickPointer, instructionPanel);
		unHighlight(recordDialog.raidBtn.transform);

		// From here the blocker sits at camera z minus 8.1 while the entries of the record dialog
		// are explained.
		enableBlocker(-8.1f);
		CombatRecordDisplay recordDisplay = recordDialog.recordPage.combatRecordScrollAdder.getFirstItem();
		// With no record to show, the task is still closed so the tutorial does not stop on an
		// empty list. The filter set above is reset on this path.
		if(recordDisplay == null) {
			cameraCtrl.showFilter(-5f);
			StartCoroutine(dbManager.closeTeachingTask(502));
			yield break;
		}

		// The attacker button and the first record entry are explained together, then the defender
		// button alone, each restored before the next is lifted.
		highlight(recordDialog.attackerBtn.transform, -8);
		highlight(recordDisplay.transform, -8);
		setInstructionText(dbManager.localeString("tutorial", "ins502-3"),
		                   recordDialog.attackerBtn.transform.position + new Vector3(0,1,-1));
		yield return StartCoroutine(waitForClick());
		unHighlight(recordDialog.attackerBtn.transform);
		unHighlight(recordDisplay.transform);

		highlight(recordDialog.defenderBtn.transform, -8);
		setInstructionText(dbManager.localeString("tutorial", "ins502-4"),
		                   recordDialog.defenderBtn.transform.position + new Vector3(0,1,-1));
		yield return StartCoroutine(waitForClick());
		unHighlight(recordDialog.defenderBtn.transform);

		highlight(recordDialog.raidBtn.transform, -8);
		highlight(recordDialog.rankBtn.transform, -8);
		setInstructionText(dbManager.localeString("tutorial", "ins502-5"),
		                   recordDialog.raidBtn.transform.position + new Vector3(1,0.8f,-1));
		yield return StartCoroutine(waitForClick());
		unHighlight(recordDialog.raidBtn.transform, recordDialog.rankBtn.transform);

		// The first entry's three buttons stay lifted across two consecutive instructions shown at
		// the same spot.
		highlight(recordDisplay.replayBtn.transform, -8);
		highlight(recordDisplay.revengeBtn.transform, -8);
		highlight(recordDisplay.tryAgainBtn.transform, -8);
		setInstructionText(dbManager.localeString("tutorial", "ins502-6"),
		                   recordDisplay.replayBtn.transform.position + new Vector3(-2,0.5f,-1));
		yield return StartCoroutine(waitForClick());
		setInstructionText(dbManager.localeString("tutorial", "ins502-7"),
		                   recordDisplay.replayBtn.transform.position + new Vector3(-2,0.5f,-1));
		yield return StartCoroutine(waitForClick());

		unHighlight(recordDisplay.replayBtn.transform,
		            recordDisplay.revengeBtn.transform,
		            recordDisplay.tryAgainBtn.transform);
		// Cleanup returns the filter to -5, parks the blocker and all instruction items, and then
		// starts closing task 502.
		cameraCtrl.showFilter(-5f);
		disableBlocker();
		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		StartCoroutine(dbManager.closeTeachingTask(502));
	}

	/// <summary>
	/// Rank tutor.
	/// </summary>
	/// <returns>The tutor.</returns>
	public IEnumerator rankTutor()
	{
		cameraCtrl.showFilter(-6f);
		setInstructionText(dbManager.localeString("tutorial", "ins503-0"),
		                   cameraCtrl.transform.position + new Vector3(0,0,-7f));

		yield return StartCoroutine(waitForClick());
		hideItems(instructionPanel, instructionPanelBig);
		if(!windowManager.naviBars.slgSliderPanel.sliderPanel.isMenuOpen) {
			yield return StartCoroutine(waitForSliderOpen());
		}

		// Mirrors raidTutor's opening, including reuse of the ins501-1 locale key, but toggles the
		// button through its UIScreenButton collider.
		Transform combat = windowManager.naviBars.slgSliderPanel.combatNaviBar.combatBtn.transform;
		combat.GetComponent<UIScreenButton>().collider2D.enabled = false;
		highlight(combat.transform, -8);
		clickPointer.position = combat.transform.position + new Vector3(0.2f,-0.44f,-1);
		setInstructionText(dbManager.localeString("tutorial", "ins501-1"),
		                   clickPointer.position + new Vector3(1.6f,0.17f,0));
		yield return new WaitForSeconds(secondsForClick);
		combat.GetComponent<UIScreenButton>().collider2D.enabled = true;

		while(true) {
			if(cameraCtrl.getLastObject() == combat &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}

		hideItems(clickPointer, instructionPanel);
		unHighlight(combat);

		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		yield return StartCoroutine(isDialogAnimFinished(windowManager.pvpDialogs.combatModeSelectDialog));

		cameraCtrl.showFilter(-6f);
		// The rank button is lifted and its collider kept off until the final step.
		Transform rankBtn = windowManager.pvpDialogs.combatModeSelectDialog.rankBtn.transform;
		highlight(rankBtn, -8);
		rankBtn.GetComponent<UIScreenButton>().collider2D.enabled = false;
		setInstructionText(dbManager.localeString("tutorial", "ins503-1"),
		                   rankBtn.position + new Vector3(0,-2,-1));

		yield return StartCoroutine(waitForClick());
		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		unHighlight(rankBtn);

		Transform rankNumOfTimes = windowManager.pvpDialogs.combatModeSelectDialog.rankNumOfTimes.transform;
		highlight(rankNumOfTimes, -8);
		setInstructionText(dbManager.localeString("tutorial", "ins503-2"),
		                   rankBtn.position + new Vector3(-1,-2,-1));

		yield return StartCoroutine(waitForClick());
		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		unHighlight(rankNumOfTimes);

		// The rank value and its icon are highlighted as a pair and restored together.
		Transform rank = windowManager.pvpDialogs.combatModeSelectDialog.rank.transform;
		Transform rankIcon = windowManager.pvpDialogs.combatModeSelectDialog.soulSmall.transform;
		highlight(rank, -8);
		highlight(rankIcon, -8);
		setInstructionText(dbManager.localeString("tutorial", "ins503-3"),
		                   rankBtn.position + new Vector3(1f,-2,-1));

		yield return StartCoroutine(waitForClick());
		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		unHighlight(rankIcon, rank);

		instructionText.setText(dbManager.localeString("tutorial", "ins503-4"));
		instructionPanel.position = cameraCtrl.transform.position + new Vector3(0,0,-7f);

		yield return StartCoroutine(waitForClick());
		cameraCtrl.showFilter(-5f);
		hideItems(clickPointer, instructionPanel, instructionPanelBig);

		// Task 503 is closed before the rank button's collider is switched back on.
		StartCoroutine(dbManager.closeTeachingTask(503));
		rankBtn.GetComponent<UIScreenButton>().collider2D.enabled = true;
	}

	/// <summary>
	/// Rankings the tutor.
	/// </summary>
	/// <returns>The tutor.</returns>
	public IEnumerator rankingTutor()
	{
		cameraCtrl.showFilter(-6f);
		setInstructionText(dbManager.localeString("tutorial", "ins504-0"),
		                   cameraCtrl.transform.position + new Vector3(0,0,-7f));

		yield return StartCoroutine(waitForClick());
		hideItems(instructionPanel, instructionPanelBig);
		if(!windowManager.naviBars.slgSliderPanel.sliderPanel.isMenuOpen) {
			yield return StartCoroutine(waitForSliderOpen());
		}

		Transform ranking = windowManager.naviBars.slgSliderPanel.combatNaviBar.rankingBtn.transform;
		ranking.GetComponent<UIScreenButton>().collider2D.enabled = false;
		highlight(ranking.transform, -8);
		clickPointer.position = ranking.transform.position + new Vector3(0.2f,-0.44f,-1);
		setInstructionText(dbManager.localeString("tutorial", "ins504-1"),
		                   clickPointer.position + new Vector3(1.6f,0.17f,-1));
		yield return new WaitForSeconds(secondsForClick);
		ranking.GetComponent<UIScreenButton>().collider2D.enabled = true;

		while(true) {
			if(cameraCtrl.getLastObject() == ranking &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}

		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		unHighlight(ranking.transform);

		RankingDialog rankingDialog = windowManager.menuDialogs.rankingDialog;
		yield return StartCoroutine(isDialogAnimFinished(rankingDialog));

		cameraCtrl.showFilter(-6f);
		// Called without a z, so highlight uses its default of -8.
		highlight(rankingDialog.statusTabBtn.transform);

		// These children are looked up by name under the status page; if one is missing, Find
		// returns null and the GetComponent calls on it throw.
		Transform graph = rankingDialog.rankStatusPage.transform.Find("GraphBG");
		UIButton chartZoomOutBtn = rankingDialog.rankStatusPage.transform.Find("ChartZoomOutBtn").GetComponent<UIButton>();
		// The zoom-out button is lifted but cannot be tapped until the graph explanation ends.
		chartZoomOutBtn.collider2D.enabled = false;
		Transform timeScale = rankingDialog.rankStatusPage.transform.Find("TimeScale");

		Transform spPanel = rankingDialog.rankStatusPage.transform.Find("SpPanel");
		UIButton harvestBtn = rankingDialog.rankStatusPage.transform.Find("HarvestSpBtn").GetComponent<UIButton>();
		UIButton gotoMarketBtn = rankingDialog.rankStatusPage.transform.Find("GotoMarketBtn").GetComponent<UIButton>();
		
		highlight(graph);
		highlight(chartZoomOutBtn.transform);
		highlight(timeScale);
		setInstructionText(dbManager.localeString("tutorial", "ins504-2"),
		                   graph.position + new Vector3(-0.5f, 0.5f, -1));

		yield return StartCoroutine(waitForClick());
		unHighlight(graph, chartZoomOutBtn.transform, timeScale, rankingDialog.statusTabBtn.transform);
		chartZoomOutBtn.collider2D.enabled = true;


		highlight(spPanel);
		setInstructionText(dbManager.localeString("tutorial", "ins504-3"),
		                   spPanel.position + new Vector3(-3, 0, -1));

		yield return StartCoroutine(waitForClick());
		unHighlight(spPanel);

		highlight(harvestBtn.transform);
		highlight(gotoMarketBtn.transform);
		// Both buttons are lifted and explained but stay untappable until the click that moves on.
		harvestBtn.collider2D.enabled = false;
		gotoMarketBtn.collider2D.enabled = false;
		setInstructionText(dbManager.localeString("tutorial", "ins504-4"),
		                   spPanel.position + new Vector3(-3, -0.5f, -1));

		yield return StartCoroutine(waitForClick());
		unHighlight(harvestBtn.transform, gotoMarketBtn.transform);
		harvestBtn.collider2D.enabled = true;
		gotoMarketBtn.collider2D.enabled = true;

		// Index 3 of the status bar's resource buttons is the one pointed at in the last step.
		highlight(windowManager.statusBar.resButtons[3].transform);

		setInstructionText(dbManager.localeString("tutorial", "ins504-5"),
		                   windowManager.statusBar.resButtons[3].transform.position + new Vector3(0.5f, -0.6f, -1));


		yield return StartCoroutine(waitForClick());
		unHighlight(windowManager.statusBar.resButtons[3].transform, rankingDialog.friendTabBtn.transform);
		cameraCtrl.showFilter(-5f);

		hideItems(clickPointer, instructionPanel, instructionPanelBig);

		StartCoroutine(dbManager.closeTeachingTask(504));
	}

	public IEnumerator guildTutor()
	{
		// A player whose guild summary has a positive id skips the whole tour; the task is still
		// closed.
		if(dbManager.guildSummary.id > 0) {
			StartCoroutine(dbManager.closeTeachingTask(505));
			yield break;
		}

		cameraCtrl.showFilter(-6f);
		setInstructionText(dbManager.localeString("tutorial", "ins505-0"),
		                   cameraCtrl.transform.position + new Vector3(0,0,-7f));

		yield return StartCoroutine(waitForClick());
		hideItems(instructionPanel, instructionPanelBig);
		Transform locationBtn = windowManager.naviBars.positionNaviBar.locationBtn.transform;
		highlight(locationBtn, -8);
		clickPointer.position = locationBtn.position + new Vector3(0.2f,-0.44f,-1);
		// The instruction sits 1.5 units above the pointer here, rather than to its right.
		setInstructionText(dbManager.localeString("tutorial", "ins505-01"),
		                   clickPointer.position + new Vector3(0,1.5f,-0.1f));

		while(true) {
			if(cameraCtrl.getLastObject() == locationBtn &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}

		cameraCtrl.showFilter(-6f);
		unHighlight(locationBtn);
		hideItems(clickPointer, instructionPanel, instructionPanelBig);

		// A short pause follows the tap before the next button is read and lifted.
		yield return new WaitForSeconds(0.1f);
		Transform frontDoorBtn = windowManager.naviBars.positionNaviBar.goToFrontDoorBtn.transform;
		// The button's local position is captured before highlight and written back when the tap
		// arrives.
		Vector3 pos = frontDoorBtn.localPosition;
		highlight(frontDoorBtn, -8);
		clickPointer.position = frontDoorBtn.position + new Vector3(0.2f,-0.44f,-1);
		setInstructionText(dbManager.localeString("tutorial", "ins505-1"),
		                   clickPointer.position + new Vector3(0,1.5f,-0.1f));

		while(true) {
			if(cameraCtrl.getLastObject() == frontDoorBtn) {
				if(cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd") {
					frontDoorBtn.localPosition = pos;
					break;
				}
			}
			yield return null;
		}

		cameraCtrl.showFilter(-6f);
		hideItems(clickPointer, instructionPanel, instructionPanelBig);

		// Waits for the camera to come to rest before the guild sign is pointed at.
		while(true) {
			if(cameraCtrl.isStop()) {
				break;
			}
			yield return null;
		}

		// The sign belongs to tribalManager's house manager, so that field must be set for this
		// step.
		Transform guildSign = tribalManager.houseManager.guildSign.transform;
		highlight(guildSign, -8);
		clickPointer.position = guildSign.position + new Vector3(0.2f,0.5f,-1);
		setInstructionText(dbManager.localeString("tutorial", "ins505-2"),
		                   clickPointer.position + new Vector3(0,1.3f,-0.1f));

		while(true) {
			if(cameraCtrl.getLastObject() == guildSign &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		unHighlight(guildSign);
		hideItems(clickPointer, instructionPanel, instructionPanelBig);

		GuildJoinDialog joinDialog = windowManager.menuDialogs.guildJoinDialog;
		yield return StartCoroutine(isDialogAnimFinished(joinDialog));

		cameraCtrl.showFilter(-6f);
		// The blocker at camera z minus 8.1 stays up while the join dialog's buttons are
		// explained.
		enableBlocker(-8.1f);

		highlight(joinDialog.createBtn.transform, -8);
		setInstructionText(dbManager.localeString("tutorial", "ins505-3"),
		                   joinDialog.transform.position + new Vector3(-2.5f,1.5f,-2));

		yield return StartCoroutine(waitForClick());
		unHighlight(joinDialog.createBtn.transform);

		highlight(joinDialog.visitBandBtnInApply.transform, -8);
		setInstructionText(dbManager.localeString("tutorial", "ins505-4"),
		                   joinDialog.visitBandBtnInApply.transform.position + new Vector3(0,-1,-0.1f));
		// The visit button is disabled only for its explanation and re-enabled after the task
		// close has started.
		joinDialog.visitBandBtnInApply.collider2D.enabled = false;
		yield return StartCoroutine(waitForClick());
		unHighlight(joinDialog.visitBandBtnInApply.transform);

		cameraCtrl.showFilter(-5f);
		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		StartCoroutine(dbManager.closeTeachingTask(505));
		joinDialog.visitBandBtnInApply.collider2D.enabled = true;
		disableBlocker();
	}

	/// <summary>
	/// Explores the tutor.
	/// </summary>
	/// <returns>The tutor.</returns>
	public IEnumerator exploreTutor(ExploreTutor tutor)
	{
		// A tutor without a target zoo logs and stops without closing task 506.
		Zoo targetZoo = tutor.targetZoo;
		if(targetZoo == null) {
			Debug.Log("Explore Tutor Fail");
			yield break;
		}

		cameraCtrl.showFilter(-6f);
		setInstructionText(dbManager.localeString("tutorial", "ins506-0"),
		                   cameraCtrl.transform.position + new Vector3(0,0,-7f));

		yield return StartCoroutine(waitForClick());
		hideItems(instructionPanel, instructionPanelBig);

		// If the dino leveling dialog is open, the player is walked out through its back button
		// and the zoo step is skipped; otherwise the camera travels to the zoo and a tap on it is
		// awaited.
		if(isDinoLevelingDialogShowing()) {
			yield return StartCoroutine(waitForDialogGoBack(windowManager.dinoDialogs.dinoLevelingDialog));
			while(true) {
				if(cameraCtrl.isStop()) {
					break;
				}
				yield return null;
			}
		}
		else {
			// moveTo is started here and its completion is detected by polling isStop each frame.
			cameraCtrl.moveTo(targetZoo.transform.position);
			while(true) {
				if(cameraCtrl.isStop()) {
					break;
				}
				yield return null;
			}
			highlight(targetZoo.transform, -8f);
			highlight(targetZoo.dino.transform, -8f);

			clickPointer.position = targetZoo.transform.position + new Vector3(0.2f, 0, -1f);
			setInstructionText(dbManager.localeString("tutorial", "ins506-1"),
			                   targetZoo.transform.position + new Vector3(0,2,-1.1f));
			while(true) {
				if(cameraCtrl.getLastObject() == targetZoo.transform &&
				   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
					break;
				}
				yield return null;
			}
			unHighlight(targetZoo.transform, targetZoo.dino.transform);
		}

		ZooEditDialog zooEditDialog = windowManager.houseDialogs.zooEditDlg;
		cameraCtrl.showFilter(-6f);
		hideItems(instructionPanel, clickPointer, instructionPanelBig);
		// The house navigation bar is hidden while the zoo edit dialog is explained.
		windowManager.houseDialogs.houseNaviBar.hide();
		yield return StartCoroutine(isDialogAnimFinished(zooEditDialog));

		cameraCtrl.showFilter(-6f);
		highlight(zooEditDialog.exploreBtn.transform, -8f);
		clickPointer.position = zooEditDialog.exploreBtn.transform.position + new Vector3(0.2f, -0.44f, -1f);
		setInstructionText(dbManager.localeString("tutorial", "ins506-2"),
		                   clickPointer.position + new Vector3(1.6f,0.17f,-0.1f));
		while(true) {
			if(cameraCtrl.getLastObject() == zooEditDialog.exploreBtn.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		// Once the explore button is tapped, the blocker is raised at camera z minus 7.9.
		enableBlocker(-7.9f);
		unHighlight(zooEditDialog.exploreBtn.transform);
		Debug.Log(zooEditDialog.exploreBtn.transform.position);

		WatchtowerDialog exploreDialog = windowManager.houseDialogs.watchtowerDialog;
		windowManager.houseDialogs.houseNaviBar.hide();

		// The watchtower dialog's cancel and back buttons are found by name and disabled; both
		// come back after the example display's explore tap.
		Transform exitBtn = exploreDialog.transform.Find("ButtonCancel");
		exitBtn.GetComponent<UIButton>().enabled = false;
		Transform backBtn = null;
		backBtn = exploreDialog.transform.Find("ButtonBack");
		backBtn.GetComponent<UIButton>().enabled = false;
		// Only the first explore display is used as the example.
		ExploreDisplay exploreDisplay = exploreDialog.exploreDisplays[0];

		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		// isHiding turning false means the watchtower dialog is now shown.
		while(true) {
			if(!exploreDialog.isHiding()) {
				break;
			}
			yield return null;
		}

		// Every idle display's explore collider is switched off; those still idle at the later
		// loop are switched back on.
		foreach(ExploreDisplay display in exploreDialog.exploreDisplays) {
			if(display.isIdling()) {
				display.exploreBtn.collider2D.enabled = false;
			}
		}

		setInstructionText(dbManager.localeString("tutorial", "ins506-3"),
		                   exploreDisplay.transform.position + new Vector3(0,2.5f,-0.1f));
		yield return StartCoroutine(waitForClick());

		cameraCtrl.showFilter(-7f);
		highlight(exploreDisplay.transform, -8f);		
		// The example display's map block renderer is forced on for the explanation.
		exploreDisplay.mapBlock.renderer.enabled = true;
		clickPointer.position = exploreDisplay.exploreBtn.transform.position + new Vector3(0.2f, -0.44f, -1f);
		setInstructionText(dbManager.localeString("tutorial", "ins506-4"),
		                   exploreDisplay.transform.position + new Vector3(1.6f,0.17f,-0.01f));
		yield return new WaitForSeconds(secondsForClick);
		
		exploreDisplay.exploreBtn.collider2D.enabled = true;

		while(true) {
			if(cameraCtrl.getLastObject() == exploreDisplay.exploreBtn.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}

		foreach(ExploreDisplay display in exploreDialog.exploreDisplays) {
			if(display.isIdling()) {
				display.exploreBtn.collider2D.enabled = true;
			}
		}

		backBtn.GetComponent<UIButton>().enabled = true;
		exitBtn.GetComponent<UIButton>().enabled = true;
		unHighlight(exploreDisplay.transform);
		hideItems(instructionPanel, clickPointer, instructionPanelBig);

		SelectExploreModeDialog exploreModeDialog = windowManager.houseDialogs.selectExploreModeDialog;

		cameraCtrl.showFilter(-7);

		yield return StartCoroutine(isDialogAnimFinished(exploreModeDialog));

		// The mode dialog's explore button stays disabled through all explanation steps and is
		// re-enabled right after the task close starts.
		exploreModeDialog.exploreBtn.enabled = false;

		highlight(exploreModeDialog.expPanel.transform, -8);
		setInstructionText(dbManager.localeString("tutorial", "ins506-5"),
		                   exploreModeDialog.transform.position + new Vector3(0,1,-1));

		yield return StartCoroutine(waitForClick());
		unHighlight(exploreModeDialog.expPanel.transform);

		highlight(exploreModeDialog.lvUpPanel.transform, -8);
		setInstructionText(dbManager.localeString("tutorial", "ins506-6"),
		                   exploreModeDialog.lvUpBtn.transform.position + new Vector3(0,-1,-1));

		yield return StartCoroutine(waitForClick());
		unHighlight(exploreModeDialog.lvUpPanel.transform);

		highlight(exploreModeDialog.fixRewardPanel.transform, -8);
		setInstructionText(dbManager.localeString("tutorial", "ins506-7"),
		                   exploreModeDialog.fixRewardTitle.transform.position + new Vector3(0,0.8f,-1));

		yield return StartCoroutine(waitForClick());
		unHighlight(exploreModeDialog.fixRewardPanel.transform);

		highlight(exploreModeDialog.randomPanel.transform, -8);
		setInstructionText(dbManager.localeString("tutorial", "ins506-8"),
		                   exploreModeDialog.randomRewardTitle.transform.position + new Vector3(0,0.8f,-1));

		yield return StartCoroutine(waitForClick());
		unHighlight(exploreModeDialog.randomPanel.transform);

		// The blocker moves to camera z minus 8.5 only while the cost panel is explained.
		enableBlocker(-8.5f);
		highlight(exploreModeDialog.costPanel.transform, -8);
		setInstructionText(dbManager.localeString("tutorial", "ins506-9"),
		                   exploreModeDialog.costPanel.transform.position + new Vector3(0,1.8f,-1));

		yield return StartCoroutine(waitForClick());
		disableBlocker();
		unHighlight(exploreModeDialog.costPanel.transform);
		setInstructionText(dbManager.localeString("tutorial", "ins506-10"),
		                   exploreModeDialog.transform.position + new Vector3(0,0,-1));

		yield return StartCoroutine(waitForClick());

		cameraCtrl.showFilter(-6f);
		hideItems(clickPointer, instructionPanel, instructionPanelBig);

		StartCoroutine(dbManager.closeTeachingTask(506));
		exploreModeDialog.exploreBtn.enabled = true;

		// With the default secondsForClick of 0.5 this waits one second before the blocker is
		// released.
		yield return new WaitForSeconds(secondsForClick * 2);
		disableBlocker();
	}

	/// <summary>
	/// Growings the tutor.
	/// </summary>
	/// <returns>The tutor.</returns>
	public IEnumerator growingTutor(GrowingTutor tutor)
	{
		// Same null-zoo guard as exploreTutor; task 507 stays open in that case.
		Zoo zoo = tutor.targetZoo;
		if(zoo == null) {
			Debug.Log("Growing Tutor Fail");
			yield break;
		}

		cameraCtrl.showFilter(-6f);
		setInstructionText(dbManager.localeString("tutorial", "ins507-0"),
		                   cameraCtrl.transform.position + new Vector3(0,0,-7f));

		yield return StartCoroutine(waitForClick());
		hideItems(instructionPanel, instructionPanelBig);

		// Here an open leveling dialog is closed through its cancel button, and the camera then
		// always travels to the zoo.
		if(isDinoLevelingDialogShowing()) {
			yield return StartCoroutine(waitForDialogClose(windowManager.dinoDialogs.dinoLevelingDialog));
		}

		cameraCtrl.showFilter(-6f);
		cameraCtrl.moveTo(zoo.transform.position);
		while(true) {
			if(cameraCtrl.isStop()) {
				break;
			}
			yield return null;
		}
		highlight(zoo.transform, -8f);
		highlight(zoo.dino.transform, -8f);

		clickPointer.position = zoo.transform.position + new Vector3(0.2f, 0, -1f);
		// The zoo tap step reuses exploreTutor's ins506-1 text.
		setInstructionText(dbManager.localeString("tutorial", "ins506-1"),
		                               zoo.transform.position + new Vector3(0,2,-1.1f));
		while(true) {
			if(cameraCtrl.getLastObject() == zoo.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}

		ZooEditDialog zooEditDialog = windowManager.houseDialogs.zooEditDlg;
		cameraCtrl.showFilter(-6f);
		unHighlight(zoo.transform, zoo.dino.transform);
		hideItems(instructionPanel, clickPointer, instructionPanelBig);
		windowManager.houseDialogs.houseNaviBar.hide();
		yield return StartCoroutine(isDialogAnimFinished(zooEditDialog));

		highlight(zooEditDialog.growingBtn.transform, -8f);
		clickPointer.position = zooEditDialog.growingBtn.transform.position + new Vector3(0.2f, -0.44f, -1f);
		setInstructionText(dbManager.localeString("tutorial", "ins507-1"),
		                   clickPointer.position + new Vector3(1.6f,0.17f,-0.1f));
		while(true) {
			if(cameraCtrl.getLastObject() == zooEditDialog.growingBtn.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		// The blocker covers the growing dialog while its icons are explained across three clicks.
		enableBlocker(-8.1f);
		hideItems(instructionPanel, clickPointer, instructionPanelBig);
		unHighlight(zooEditDialog.growingBtn.transform);
		DinoGrowingDialog growingDialog = windowManager.dinoDialogs.dinoGrowingDialog;

		highlight(growingDialog.dinoIcon.transform);
		highlight(growingDialog.itemIcon.transform);
		// ins507-2 and ins507-3 are format strings; colorHead fills {0} and colorEnd fills {1}.
		setInstructionText(string.Format(dbManager.localeString("tutorial", "ins507-2"), colorHead, colorEnd),
		                   growingDialog.dinoIcon.transform.position + new Vector3(0,1.4f, -1));
		yield return StartCoroutine(waitForClick());
		cameraCtrl.showFilter(-6f);
		setInstructionText(string.Format(dbManager.localeString("tutorial", "ins507-3"), colorHead, colorEnd),
		                   growingDialog.dinoIcon.transform.position + new Vector3(0,1.4f, -1));
		yield return StartCoroutine(waitForClick());
		setInstructionText(dbManager.localeString("tutorial", "ins507-4"),
		                   growingDialog.dinoIcon.transform.position + new Vector3(0,1.4f, -1));
		yield return StartCoroutine(waitForClick());
		cameraCtrl.showFilter(-5f);

		unHighlight(growingDialog.dinoIcon.transform, growingDialog.itemIcon.transform);
		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		StartCoroutine(dbManager.closeTeachingTask(507));
		disableBlocker();
	}

	public IEnumerator dinoFGTutor()
	{
		cameraCtrl.showFilter(-6f);
		// The first reward of mission 509 supplies the item whose name is shown; mission 509 must
		// be in settings with at least one reward.
		ItemInfoObject reward = missionCenter.settings[509].rewards[0];
		string itemName = dbManager.getItemName(reward.type);
		// The shown name is the text between the first '>' and the last '<' of the localized name:
		// for "<b>Fang</b>" startIndex is 2, endIndex is 7 and Substring(3, 4) gives "Fang". A
		// name without such a tag pair yields a negative length, and Substring throws.
		int startIndex = itemName.IndexOf(">");
		int endIndex = itemName.LastIndexOf("<");
		setInstructionText(string.Format(dbManager.localeString("tutorial", "ins509-0"),
		                                 colorHead, itemName.Substring(startIndex + 1, endIndex - startIndex - 1), colorEnd),
		                   cameraCtrl.transform.position + new Vector3(0,0,-7f));

		yield return StartCoroutine(waitForClick());
		hideItems(instructionPanel, instructionPanelBig);

		// This tutor ends with the filter hidden instead of reset to -5.
		cameraCtrl.hideFilter();
		// The reward is added to the local tribe info right after the click, before the task close
		// is started.
		reward.addToTribe(dbManager.tribeInfo);

		StartCoroutine(dbManager.closeTeachingTask(509));
	}

	public IEnumerator dinoFGTradeTutor(SoulEquipTutor tutor)
	{
		cameraCtrl.showFilter(-6f);
		setInstructionText(dbManager.localeString("tutorial", "ins510-0"),
		                   cameraCtrl.transform.position + new Vector3(0,0,-7f));

		yield return StartCoroutine(waitForClick());
		hideItems(instructionPanel, instructionPanelBig);

		// An open leveling dialog is first closed through its cancel button.
		if(isDinoLevelingDialogShowing()) {
			yield return StartCoroutine(waitForDialogClose(windowManager.dinoDialogs.dinoLevelingDialog));
		}

		cameraCtrl.showFilter(-6f);

		Transform menuBtn = windowManager.naviBars.slgSliderPanel.menuNaviBar.menuBtn.transform;
		highlight(menuBtn, -8f);
		clickPointer.position = menuBtn.position + new Vector3(0.2f, -0.44f, -1f);
		setInstructionText(dbManager.localeString("tutorial", "ins510-1"),
		                   clickPointer.position + new Vector3(1.6f,0.17f,0));

		while(true) {
			if(cameraCtrl.getLastObject() == menuBtn.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		unHighlight(menuBtn);
		hideItems(clickPointer, instructionPanel, instructionPanelBig);

		MainMenuDialog mainMenuDialog = windowManager.menuDialogs.mainMenuDialog;
		yield return StartCoroutine(isDialogAnimFinished(mainMenuDialog));

		cameraCtrl.showFilter(-6f);

		// The market entry is lifted through its parent, but the tap wait checks the market
		// transform itself.
		Transform market = mainMenuDialog.market;
		highlight(market.parent, -8f);
		clickPointer.position = market.position + new Vector3(0.2f, -0.44f, -1f);
		setInstructionText(dbManager.localeString("tutorial", "ins510-2"),
		                   clickPointer.position + new Vector3(-1.6f,0.17f,0));

		while(true) {
			if(cameraCtrl.getLastObject() == market.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		unHighlight(market.parent);
		hideItems(clickPointer, instructionPanel, instructionPanelBig);

		MarketDialog marketDialog = windowManager.menuDialogs.marketDialog;
		yield return StartCoroutine(isDialogAnimFinished(marketDialog));

		cameraCtrl.showFilter(-6f);
		highlight(marketDialog.dinoExchangePageBtn.transform);
		clickPointer.position = marketDialog.dinoExchangePageBtn.transform.position + new Vector3(0.2f, -0.44f, -1f);
		setInstructionText(dbManager.localeString("tutorial", "ins510-3"),
		                   clickPointer.position + new Vector3(-1.6f,0.17f,0));

		while(true) {
			if(cameraCtrl.getLastObject() == marketDialog.dinoExchangePageBtn.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}

		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		// The exchange entry is found by the item type of mission 509's first reward, the same
		// item dinoFGTutor adds.
		ItemInfoObject reward = missionCenter.settings[509].rewards[0];
		MarketDinoExchangeDisplay dinoExchangedisplay = marketDialog.dinoExchangePage.dinoExchangeScrollAdder.getSpecificElement(reward.type);

		UIButton exchangeBtn = dinoExchangedisplay.transform.Find("Center/ExchangeBtn").GetComponent<UIButton>();
		// The filter moves to -7 here while the exchange button is lifted to -8.
		cameraCtrl.showFilter(-7f);
		highlight(exchangeBtn.transform, -8f);
		clickPointer.position = exchangeBtn.transform.position + new Vector3(0.2f, -0.44f, -1f);
		setInstructionText(dbManager.localeString("tutorial", "ins510-4"),
		                   clickPointer.position + new Vector3(-1.6f,-0.5f,0));

		while(true) {
			if(cameraCtrl.getLastObject() == exchangeBtn.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}

		// Task 510 is closed as soon as the exchange tap lands, before the remaining steps.
		StartCoroutine(dbManager.closeTeachingTask(510));

		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		// The last instruction waits one second and then until the market stops reporting
		// isBlocking.
		yield return new WaitForSeconds(1f);
		unHighlight(exchangeBtn.transform, marketDialog.dinoExchangePageBtn.transform);

		while(true) {
			if(!marketDialog.isBlocking) {
				break;
			}
			yield return null;
		}

		setInstructionText(dbManager.localeString("tutorial", "ins510-5"),
		                   marketDialog.transform.position + new Vector3(0,0,-2));

		yield return StartCoroutine(waitForClick());
		// The player is then led to close the market through waitForDialogClose.
		yield return StartCoroutine(waitForDialogClose(marketDialog));
	}

	public IEnumerator soulEquipTutor(SoulEquipTutor tutor)
	{
		Zoo zoo = tutor.targetZoo;
		if(zoo == null) {
			Debug.Log("Soul Equip Tutor Fail -> no targetZoo");
			yield break;
		}

		cameraCtrl.showFilter(-6f);
		setInstructionText(dbManager.localeString("tutorial", "ins511-0"),
		                   cameraCtrl.transform.position + new Vector3(0,0,-7f));

		yield return StartCoroutine(waitForClick());
		hideItems(instructionPanel, instructionPanelBig);
		
		cameraCtrl.moveTo(zoo.transform.position);
		while(true) {
			if(cameraCtrl.isStop()) {
				break;
			}
			yield return null;
		}
		highlight(zoo.transform, -8f);
		highlight(zoo.dino.transform, -8f);
		
		clickPointer.position = zoo.transform.position + new Vector3(0.2f, 0, -1f);
		setInstructionText(dbManager.localeString("tutorial", "ins506-1"),
		                               zoo.transform.position + new Vector3(0,2,-1.6f));
		while(true) {
			if(cameraCtrl.getLastObject() == zoo.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}

		ZooEditDialog zooEditDialog = windowManager.houseDialogs.zooEditDlg;
		cameraCtrl.showFilter(-6f);
		unHighlight(zoo.transform, zoo.dino.transform);
		hideItems(instructionPanel, clickPointer);
		windowManager.houseDialogs.houseNaviBar.hide();
		yield return StartCoroutine(isDialogAnimFinished(zooEditDialog));

		// The soul display and the edit button are both lifted and the pointer sits on the
		// display, but only a tap on soulEdit ends the wait.
		highlight(zooEditDialog.dinoSoulDisplay.transform, -8f);
		highlight(zooEditDialog.soulEdit.transform, -8f);
		clickPointer.position = zooEditDialog.dinoSoulDisplay.transform.position + new Vector3(0.2f, -0.44f, -1f);
		setInstructionText(dbManager.localeString("tutorial", "ins511-1"),
		                   clickPointer.position + new Vector3(1.6f,0.17f,-0.1f));
		while(true) {
			if(cameraCtrl.getLastObject() == zooEditDialog.soulEdit.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		enableBlocker(-7.9f);

		// The soul to equip is again the item type of mission 509's first reward.
		ItemInfoObject reward = missionCenter.settings[509].rewards[0];
		SoulEquipDialog dialog = windowManager.dinoDialogs.soulEquipDialog;
		unHighlight(zooEditDialog.dinoSoulDisplay.transform, zooEditDialog.soulEdit.transform);
		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		setInstructionText(dbManager.localeString("tutorial", "ins511-2"),
		                   dialog.transform.position + new Vector3(0,0,-1));

		yield return StartCoroutine(waitForClick());
		setInstructionText(dbManager.localeString("tutorial", "ins511-3"),
		                   dialog.transform.position + new Vector3(0,0,-1));

		yield return StartCoroutine(waitForClick());
		hideItems(instructionPanel, instructionPanelBig);
		// Task 511 is closed before the drag exercise, so the early exit below still leaves it
		// closed.
		StartCoroutine(dbManager.closeTeachingTask(511));

		SoulEquipDisplay display = dialog.scrollAdder.getSpecificElement(reward.type);
		// The exercise is skipped when the reward soul has no entry in the list, or when slot 0
		// already holds a soul (a value above 0).
		if(display == null || dialog.targetSoulList[0] > 0) {
			Debug.Log("Soul Equip Tutor Fail -> no targetDisplay or already equipped");
			cameraCtrl.showFilter(-5f);
			yield break;
		}

		// Scrolls the list so the reward entry is in view before it is lifted.
		dialog.scrollAdder.scrollToTarget(display.transform.localPosition.y);

		cameraCtrl.showFilter(-6f);
		highlight(dialog.targetAreaBG.transform, -8f);
		highlight(dialog.showFilterBtn.transform, -8.1f);
		dialog.showFilterBtn.enabled = false;
		// Slots from index 1 upward are disabled, leaving only slot 0 enabled for the drop.
		for(int i=1; i<dialog.slots.Length; ++i) {
			dialog.slots[i].enabled = false;
		}

		// A slot-0 value below -1 adds an unlock step: the pointer starts at the first lock icon,
		// moves to a fixed spot below the dialog after the clickForMission trigger and a tap,
		// returns to the lock icon on cancel, and the loop ends when unlockFroMission fires.
		if(dialog.targetSoulList[0] < -1) {
			clickPointer.position = dialog.lockIcons[0].transform.position + new Vector3(0.2f, -0.44f, -1f);
			while(true) {
				if(dialog.clickForMission.isOn()) {
					if(cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd") {
						hideItems(clickPointer);
						yield return new WaitForSeconds(0.5f);
						clickPointer.position = dialog.transform.position + new Vector3(-0.8f, -1.8f, -4f);
					}
				}

				if(dialog.unlockFroMission.isOn()) {
					break;
				}
				else if(dialog.cancelUnlockFroMission.isOn()) {
					clickPointer.position = dialog.lockIcons[0].transform.position + new Vector3(0.2f, -0.44f, -1f);
				}
				yield return null;
			}
		}

		// One end-of-frame wait comes before the entry is lifted.
		yield return new WaitForEndOfFrame();
		highlight(display.transform, -8f);
		hideItems(clickPointer);

		// Pointer travel time is half a second per unit of distance: an icon 4 units from slot 0
		// gives a 2 second move.
		float time = 0.5f * Vector2.Distance(display.icon.transform.position, dialog.slots[0].transform.position);
		// The repeating sequence snaps the pointer just below the icon, then moves it in world
		// space to just below slot 0, until StopAllActions ends it.
		CocosAction.RunAction(dragPointerStill.gameObject,
			CCRepeatForever.Create(
				CCSequence.Create(
					CCCallFunc.Create(delegate() {
						Vector3 start = display.icon.transform.position;
						dragPointerStill.transform.position = start + new Vector3(0,-0.5f,-0.5f);
					}),
					CCMoveTo.Create(dragPointerStill.gameObject, time, dialog.slots[0].transform.position + new Vector3(0,-0.5f,-0.5f), 
									CCCoordinate.World)
					)
				)
			);
		setInstructionText(dbManager.localeString("tutorial", "ins511-4"),
		                   display.transform.position + new Vector3(1.5f,-2f,-1f));

		// Loops until slot 0 holds a soul. Outside a drag, an inactive pointer means a drag has
		// just ended, so the entry is lifted again and the pointer reactivated; during a drag the
		// pointer is deactivated.
		while(true) {
			if(dialog.targetSoulList[0] > 0) {
				break;
			}
			else if(!dialog.isDragging) {
				if(!dragPointerStill.gameObject.activeSelf) {
					// unHighlight followed by highlight snaps the entry back to its recorded
					// position and records it again, because highlight ignores targets it already
					// holds.
					unHighlight(display.transform);
					highlight(display.transform, -8);
					dragPointerStill.gameObject.SetActive(true);
					// The filter button is disabled again each time the drag hint restarts.
					dialog.showFilterBtn.enabled = false;
				}
			}
			else {
				if(dragPointerStill.gameObject.activeSelf) {
					dragPointerStill.gameObject.SetActive(false);
				}
			}
			yield return null;
		}

		// The action is stopped and the pointer reactivated before hideItems parks it, so it stays
		// active for later tutors.
		CocosAction.StopAllActions(dragPointerStill.gameObject);
		dragPointerStill.gameObject.SetActive(true);
		hideItems(dragPointerStill, instructionPanel, instructionPanelBig);
		highlight(dialog.descLabel.transform);
		setInstructionText(dbManager.localeString("tutorial", "ins511-5"),
		                   cameraCtrl.transform.position + new Vector3(0,0,-8.1f));

		yield return StartCoroutine(waitForClick());
		unHighlight(dialog.targetAreaBG.transform, dialog.showFilterBtn.transform, dialog.descLabel.transform);
		setInstructionText(dbManager.localeString("tutorial", "ins511-6"),
		                   cameraCtrl.transform.position + new Vector3(0,0,-7f));

		yield return StartCoroutine(waitForClick());
		dialog.showFilterBtn.enabled = true;
		for(int i=1; i<dialog.slots.Length; ++i) {
			dialog.slots[i].enabled = true;
		}
		cameraCtrl.showFilter(-5f);
		hideItems(clickPointer, instructionPanel, instructionPanelBig);
		disableBlocker();
	}

	/// <summary>
	/// Evos the item making tutor.
	/// </summary>
	/// <returns>The item making tutor.</returns>
	public IEnumerator evoItemMakeingTutor(EvoItemMakeingTutor tutor)
	{
		Zoo zoo = tutor.targetZoo;
		if(zoo == null) {
			Debug.Log("EvoItemMakeing Tutor Fail -> no targetZoo");
			yield break;
		}

		cameraCtrl.showFilter(-6f);
		setInstructionText(dbManager.localeString("tutorial", "ins512-0"),
		                   cameraCtrl.transform.position + new Vector3(0,0,-7f));

		yield return StartCoroutine(waitForClick());
		hideItems(clickPointer, instructionPanel, instructionPanelBig);

		// Leaving the leveling dialog through its back button replaces the camera-and-tap step;
		// the zoo highlights are undone either way, and unHighlight ignores targets it never
		// lifted.
		if(isDinoLevelingDialogShowing()) {
			yield return StartCoroutine(waitForDialogGoBack(windowManager.dinoDialogs.dinoLevelingDialog));
		}
		else {
			cameraCtrl.moveTo(zoo.transform.position);
			while(true) {
				if(cameraCtrl.isStop()) {
					break;
				}
				yield return null;
			}
			highlight(zoo.transform, -8f);
			highlight(zoo.dino.transform, -8f);

			clickPointer.position = zoo.transform.position + new Vector3(0.2f, 0, -1f);
			setInstructionText(dbManager.localeString("tutorial", "ins506-1"),
			                   zoo.transform.position + new Vector3(0,2,-1.1f));
			while(true) {
				if(cameraCtrl.getLastObject() == zoo.transform &&
				   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
					break;
				}
				yield return null;
			}
		}
		unHighlight(zoo.transform, zoo.dino.transform);
		hideItems(clickPointer, instructionPanel, instructionPanelBig);

		ZooEditDialog editDialog = windowManager.houseDialogs.zooEditDlg;
		cameraCtrl.showFilter(-6f);
		windowManager.houseDialogs.houseNaviBar.hide();
		yield return StartCoroutine(isDialogAnimFinished(editDialog));

		cameraCtrl.showFilter(-6f);
		highlight(editDialog.evoluteBtn.transform, -8f);
		clickPointer.position = editDialog.evoluteBtn.transform.position + new Vector3(0.2f, -0.44f, -1f);
		setInstructionText(dbManager.localeString("tutorial", "ins512-1"),
		                   clickPointer.position + new Vector3(1.6f,0.17f,-0.1f));

		while(true) {
			if(cameraCtrl.getLastObject() == editDialog.evoluteBtn.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		unHighlight(editDialog.evoluteBtn.transform);
		hideItems(clickPointer, instructionPanel, instructionPanelBig);

		DinoEvoluteDialog evoluteDialog = windowManager.dinoDialogs.dinoEvoluteDialog;
		// The dialog-ready wait runs twice, with the filter set in between.
		yield return StartCoroutine(isDialogAnimFinished(evoluteDialog));
		cameraCtrl.showFilter(-6f);
		yield return StartCoroutine(isDialogAnimFinished(evoluteDialog));

		// The requirement panel is found by its full child path under the first cloned evolution
		// display.
		Transform panel = evoluteDialog.transform.Find("ScrollField/Content/DinoEvoluteDisplay(Clone)/DinoEvoReq_BG");
		highlight(panel, -8f);
		setInstructionText(string.Format(dbManager.localeString("tutorial", "ins512-2"),
		                                 colorHead, colorEnd),
		                   evoluteDialog.transform.position + new Vector3(0,2,-1));

		yield return StartCoroutine(waitForClick());
		setInstructionText(string.Format(dbManager.localeString("tutorial", "ins512-3"),
		                                 colorHead, colorEnd),
		                   evoluteDialog.transform.position + new Vector3(0,2,-1));

		yield return StartCoroutine(waitForClick());
		unHighlight(panel);

		// The evolution dialog is closed through its cancel button before the camera moves to the
		// workshop.
		yield return StartCoroutine(waitForDialogClose(evoluteDialog));

		cameraCtrl.showFilter(-6f);
		Transform evoWorkShop = tribalManager.houseManager.evoWorkshop.transform;
		// The camera aims 1.5 units right of the workshop; the pointer then goes 0.2 further
		// right, with z 0.2 below the workshop's.
		Vector3 referencePos = evoWorkShop.position + new Vector3(1.5f, 0, -0.1f);
		cameraCtrl.moveTo(referencePos);
		while(true) {
			if(cameraCtrl.isStop()) {
				break;
			}
			yield return null;
		}
		highlight(evoWorkShop.transform, -8f);

		referencePos = evoWorkShop.position + new Vector3(1.5f, 0, -0.2f);
		clickPointer.position = referencePos + new Vector3(0.2f, 0, 0);
		setInstructionText(dbManager.localeString("tutorial", "ins512-4"),
		                   referencePos + new Vector3(0,3,0));

		while(true) {
			if(cameraCtrl.getLastObject() == evoWorkShop &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		windowManager.houseDialogs.houseNaviBar.hide();
		unHighlight(evoWorkShop.transform);
		hideItems(clickPointer, instructionPanel, instructionPanelBig);

		EvoWorkshopDialog dialog = windowManager.houseDialogs.evoWorkshopDlg;
		// Waits for the workshop dialog to be shown, then for its bounce to finish.
		while(true) {
			if(!dialog.isHiding()) {
				break;
			}
			yield return null;
		}
		yield return StartCoroutine(isDialogAnimFinished(dialog));
		cameraCtrl.showFilter(-6f);

		Transform productpage = dialog.evoItemProductPage.transform;
		Transform evoItemBtn = productpage.transform.Find("EvoItemProductBtn");
		Transform Content = productpage.transform.Find("ScrollField/Content");
		// Every product entry under the content node is lifted and its confirm collider disabled;
		// all are restored after the next click.
		foreach(Transform evoItemDisplay in Content) {
			highlight(evoItemDisplay, -8f);
			evoItemDisplay.GetComponent<EvoItemDisplay>().confirmBtn.collider2D.enabled = false;
		}

		highlight(evoItemBtn, -8f);		
		setInstructionText(dbManager.localeString("tutorial", "ins512-5"),
		                   evoItemBtn.position + new Vector3(-2,0.5f,-0.1f));
		
		yield return StartCoroutine(waitForClick());
		unHighlight(evoItemBtn);
		foreach(Transform evoItemDisplay in Content) {
			unHighlight(evoItemDisplay);
			evoItemDisplay.GetComponent<EvoItemDisplay>().confirmBtn.collider2D.enabled = true;
		}

		setInstructionText(dbManager.localeString("tutorial", "ins512-8"),
		                   dialog.transform.position + new Vector3(0,0,-3f));
		
		yield return StartCoroutine(waitForClick());
		cameraCtrl.showFilter(-5f);
		// The house navigation bar is set to the evolution workshop section before task 512 is
		// closed.
		windowManager.houseDialogs.houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.EvoWorkshop,
		                                                          tribalManager.houseManager.evoWorkshop);
		hideItems(instructionPanel, clickPointer, instructionPanelBig);
		StartCoroutine(dbManager.closeTeachingTask(512));
	}

	/// <summary>
	/// Tours the house of chiefs.
	/// </summary>
	/// <returns>The tour.</returns>
	public IEnumerator hocTour(HOCtourTutor tutor)
	{
		HouseOfChiefs hoc = tribalManager.houseManager.houseOfChiefs;
		SLGtribalManager slgTribalManager = tribalManager.GetComponent<SLGtribalManager>();
		// NPCs are hidden for the whole tour and shown again only at its very end.
		slgTribalManager.hideNPCs();

		// When the house of chiefs was not just completed, the tour first runs
		// startHOCtourFromScratch, which moves the camera and plays HOCtour0.
		if(!HOCconstruction.wasJustCompleted()) {
			yield return StartCoroutine(startHOCtourFromScratch());
		}

		cameraCtrl.showFilter(-6f);
		// The pointer's x follows the house of chiefs, with fixed y -0.3 and z -8.5; the panel
		// sits 1.6 units to its right.
		clickPointer.position = new Vector3(hoc.transform.position.x, -0.3f, -8.5f);
		instructionText.setText(dbManager.localeString("tutorial", "ins516-1"));
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		CutscenePlayer cutscenePlayer = getCutscenePlayer();
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["HOCtourLoader"],
		                                                new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f)));
		// After the loader cutscene the three actors are set to fixed world positions and lifted
		// together with the building.
		cutscenePlayer.actors["Keen"].transform.position = new Vector3(9.3f, 0, -4.6f);
		cutscenePlayer.actors["Maya"].transform.position = new Vector3(6.3f, 0, -4.5f);
		cutscenePlayer.actors["Stone"].transform.position = new Vector3(5.3f, 0, -4.9f);
		highlight(cutscenePlayer.actors["Keen"].transform, -8.1f);
		highlight(cutscenePlayer.actors["Maya"].transform, -8.1f);
		highlight(cutscenePlayer.actors["Stone"].transform, -8.1f);
		highlight(hoc.transform, -8f);

		// This step ends when the window manager reports a showing window, not on a tap check.
		while(true) {
			if(windowManager.isShowing()) {
				break;
			}
			yield return null;
		}

		unHighlight(cutscenePlayer.actors["Keen"].transform);
		unHighlight(cutscenePlayer.actors["Maya"].transform);
		unHighlight(cutscenePlayer.actors["Stone"].transform);
		unHighlight(hoc.transform);
		hideItems(clickPointer, instructionPanel);

		yield return new WaitForSeconds(0.9f);
		// Yielding the enumerator directly makes Unity run the cutscene as a nested coroutine.
		yield return cutscenePlayer.play(dbManager.cutscenes["HOCtour1"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

		UIButton selectBtn = HocDinoInfoDialog.getRunTime().btnRight;
		highlight(selectBtn.transform, -8f);
		clickPointer.position = selectBtn.transform.position + new Vector3(0.45f, -0.56f, -1f);
		instructionText.setText(dbManager.localeString("tutorial", "ins516-2"));
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		while(true) {
			if(cameraCtrl.getLastObject() == selectBtn.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		unHighlight(selectBtn.transform);
		hideItems(clickPointer, instructionPanel);

		DinoListDialog dinoListDlg = windowManager.dinoDialogs.dinoListDialog;
		dinoListDlg.sortingOptionBtnPressed(3);
		// The tribe's dinos are sorted by id, highest first, so the first list item is the dino
		// with the highest id: ids 5, 12 and 9 become 12, 9, 5.
		dbManager.tribeInfo.dinos.Sort((DinoDynamicInfoObject x, DinoDynamicInfoObject y) => y.id.CompareTo(x.id));
		dinoListDlg.updateInfo();

		// A short pause comes after updateInfo and before items[0] is read.
		yield return new WaitForSeconds(0.2f);
		Transform targetDinoIcon = dinoListDlg.transform.Find("ScrollField").GetComponent<DinoListScrollAdder>().items[0];
		UIButton infoBtn = targetDinoIcon.Find("DinoInfoButton").GetComponent<UIButton>();
		highlight(targetDinoIcon, -8f);
		// That entry's info button stays disabled until selectedDino holds at least one dino.
		infoBtn.enabled = false;
		clickPointer.position = targetDinoIcon.position + new Vector3(0, -1f, -1f);
		instructionText.setText(dbManager.localeString("tutorial", "ins516-3"));
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		while(true) {
			if(dinoListDlg.selectedDino.Count > 0) {
				break;
			}
			yield return null;
		}
		unHighlight(targetDinoIcon);
		infoBtn.enabled = true;

		UIButton confirmBtn = dinoListDlg.transform.Find("OKButton").GetComponent<UIButton>();
		highlight(confirmBtn.transform, -8f);
		clickPointer.position = confirmBtn.transform.position + new Vector3(0, -0.56f, -1f);
		instructionText.setText(dbManager.localeString("tutorial", "ins516-4"));
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		while(true) {
			if(cameraCtrl.getLastObject() == confirmBtn.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		hideItems(clickPointer, instructionPanel);
		unHighlight(confirmBtn.transform);
		StartCoroutine(dbManager.closeTeachingTask(516));

		HouseOfChiefsDialog hocDlg = windowManager.menuDialogs.houseOfChiefsDialog;
		// The bubble sits low in front of the camera, and between lines the still pointer moves to
		// the market tab, the log tab and the buy-time button before being parked.
		talkBubble.transform.position = cameraCtrl.transform.position + new Vector3(0, -2.65f, -8.1f);
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins516-5"), "MayaHead")));
		stillPointer.position = cameraCtrl.transform.position + new Vector3(3.26f, -0.6f, -8.1f);
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString("tutorial", "ins516-6"), "KeenHead")));
		stillPointer.position = hocDlg.btnMarketTag.transform.position + new Vector3(0, -0.65f, -1f);
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString("tutorial", "ins516-7"), "KeenHead")));
		stillPointer.position = hocDlg.btnLogTag.transform.position + new Vector3(0, -0.4f, -1f);
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Stone", dbManager.localeString("tutorial", "ins516-8"), "StoneHead")));
		stillPointer.position = hocDlg.btnBuyTime.transform.position + new Vector3(0.15f, -0.56f, -1f);
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins516-9"), "MayaHead")));
		hideItems(stillPointer);
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Stone", dbManager.localeString("tutorial", "ins516-10"), "StoneHead")));
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString("tutorial", "ins516-11"), "KeenHead")));

		// The NPCs hidden at the start come back only after the last talk line.
		slgTribalManager.showNPCs();
	}

	/// <summary>
	/// Starts the house of chiefs tour from scratch.
	/// </summary>
	private IEnumerator startHOCtourFromScratch()
	{
		// Navigation bars are hidden and status bar colliders disabled while the camera travels;
		// moveTo returns its travel time, and 0.2 seconds are added before the cutscene.
		windowManager.hideNaviBars();
		windowManager.statusBar.enableColliders = false;
		float eta = cameraCtrl.moveTo(tribalManager.houseManager.houseOfChiefs.transform.position, false) + 0.2f;
		yield return new WaitForSeconds(eta);

		CutscenePlayer cutscenePlayer = getCutscenePlayer();
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["HOCtour0"],
		                                                new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f)));
		cutscenePlayer.actors["Keen"].transform.position = new Vector3(9.3f, 0, -4.6f);
		cutscenePlayer.actors["Maya"].transform.position = new Vector3(6.3f, 0, -4.5f);
		cutscenePlayer.actors["Stone"].transform.position = new Vector3(5.3f, 0, -4.9f);
		// Status bar input comes back after the actors are placed; the navigation bars stay
		// hidden.
		windowManager.statusBar.enableColliders = true;
	}

	public IEnumerator exchangeTutor01(ExchangeTutor tutor)
	{
		// The blocker covers the opening cutscene, and the navigation bars return once it ends.
		enableBlocker(-7.9f);
		windowManager.hideNaviBars();
		CutscenePlayer cutscenePlayer = getCutscenePlayer();
		yield return cutscenePlayer.play(dbManager.cutscenes["ExchangeTutor1"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));
		windowManager.showNaviBars();

		cameraCtrl.showFilter(-6f);
		Transform menuBtn = windowManager.naviBars.slgSliderPanel.menuNaviBar.menuBtn.transform;
		highlight(menuBtn, -8f);
		clickPointer.position = menuBtn.position + new Vector3(0.2f, -0.44f, -1f);
		setInstructionText(dbManager.localeString("tutorial", "ins510-1"),
		                   clickPointer.position + new Vector3(1.6f,0.17f,0));

		while(true) {
			if(cameraCtrl.getLastObject() == menuBtn.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		unHighlight(menuBtn);
		hideItems(clickPointer, instructionPanel, instructionPanelBig);

		MainMenuDialog mainMenuDialog = windowManager.menuDialogs.mainMenuDialog;
		yield return StartCoroutine(isDialogAnimFinished(mainMenuDialog));

		// isDialogAnimFinished parks the blocker on return, so it is raised again here, at camera
		// z minus 6, for each later dialog step.
		enableBlocker(-6f);
		Transform market = mainMenuDialog.market;
		highlight(market.parent, -8f);
		clickPointer.position = market.position + new Vector3(0.2f, -0.44f, -1f);

		while(true) {
			if(cameraCtrl.getLastObject() == market.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		unHighlight(market.parent);
		hideItems(clickPointer);

		MarketDialog marketDialog = windowManager.menuDialogs.marketDialog;
		yield return StartCoroutine(isDialogAnimFinished(marketDialog));

		enableBlocker(-6f);
		highlight(marketDialog.dinoExchangePageBtn.transform, -8f);
		clickPointer.position = marketDialog.dinoExchangePageBtn.transform.position + new Vector3(0.2f, -0.44f, -1f);

		while(true) {
			if(cameraCtrl.getLastObject() == marketDialog.dinoExchangePageBtn.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		hideItems(clickPointer);

		yield return cutscenePlayer.play(dbManager.cutscenes["ExchangeTutor2"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

		// The exchange entry is looked up by the fixed id 1996.
		MarketDinoExchangeDisplay dinoExchangedisplay = marketDialog.dinoExchangePage.dinoExchangeScrollAdder.getSpecificElement(1996);
		UIButton exchangeBtn = dinoExchangedisplay.transform.Find("Center/ExchangeBtn").GetComponent<UIButton>();
		enableBlocker(-7f);
		highlight(exchangeBtn.transform, -8f);
		clickPointer.position = exchangeBtn.transform.position + new Vector3(0.2f, -0.44f, -1f);

		while(true) {
			if(cameraCtrl.getLastObject() == exchangeBtn.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}

		// The task id comes from the tutor object rather than from a constant.
		StartCoroutine(dbManager.closeTeachingTask(tutor.taskId));
		hideItems(clickPointer);
		yield return new WaitForSeconds(1f);
		unHighlight(exchangeBtn.transform, marketDialog.dinoExchangePageBtn.transform);

		while(true) {
			if(!marketDialog.isBlocking) {
				break;
			}
			yield return null;
		}

		yield return StartCoroutine(waitForDialogClose(marketDialog));
	}

	public IEnumerator exchangeTutor02(ExchangeTutor tutor)
	{
		enableBlocker(-7.9f);
		windowManager.hideNaviBars();
		CutscenePlayer cutscenePlayer = getCutscenePlayer();
		yield return cutscenePlayer.play(dbManager.cutscenes["ExchangeTutor3"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

		// The camera's target x comes from the zoo's position id; moveTo returns the travel time,
		// and 0.5 seconds are added.
		float px = ZooManager.getPositionX(tutor.targetZoo.positionID);
		float eta = cameraCtrl.moveTo(new Vector2(px, 2f), false) + 0.5f;
		float timeCount = 0f;
		// enableBlocker is called every frame during the move because it places the blocker
		// relative to the camera's current position; with an eta of 1.7 the loop runs for about
		// 1.7 seconds of frame time.
		while(true) {
			enableBlocker(-8f);
			timeCount += Time.deltaTime;
			if(timeCount > eta) {
				break;
			}
			yield return null;
		}

		enableBlocker(-8f);
		highlight(tutor.targetZoo.transform, -8.1f);
		Dino dinoInZoo = tutor.targetZoo.dino;
		if(dinoInZoo != null) {
			highlight(dinoInZoo.transform, -8.1f);
		}
		// The pointer goes 0.8 right of the zoo at z -9.2, with the zoo and any dino lifted to
		// -8.1.
		clickPointer.position = new Vector3(px + 0.8f, 0, -9.2f);
		instructionText.setText(dbManager.localeString("tutorial", "ins522-1"));
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		while(true) {
			if(windowManager.isShowing()) {
				break;
			}
			yield return null;
		}

		unHighlight(tutor.targetZoo.transform);
		if(dinoInZoo != null) {
			unHighlight(dinoInZoo.transform);
		}
		hideItems(clickPointer, instructionPanel);

		// If the zoo already holds a dino, the task is closed and the routine ends here.
		if(dinoInZoo != null) {
			StartCoroutine(dbManager.closeTeachingTask(tutor.taskId));
			yield break;
		}

		enableBlocker(-6f);
		DinoListDialog dinoListDlg = windowManager.dinoDialogs.dinoListDialog;
		Transform dinoScroll = dinoListDlg.transform.Find("ScrollField");
		DinoListScrollAdder dinoScrollAdder = dinoScroll.GetComponent<DinoListScrollAdder>();
		UIScrollField dinoScrollField = dinoScroll.GetComponent<UIScrollField>();
		Transform dinoBtn = null;
		// The list entry for tutor.targetDino is found by id; if it is not listed, dinoBtn stays
		// null and the position check below throws.
		for(int i = 0; i < dinoScrollAdder.items.Count; ++i) {
			if(dinoScrollAdder.items[i].GetComponent<DinoListDisplay>().getDino().id == tutor.targetDino.id) {
				dinoBtn = dinoScrollAdder.items[i];
				break;
			}
		}

		// If the entry's lower edge, taken as 0.3 below its center, is at or under the scroll
		// field's bottom (center y minus half the height), the content is raised by |y| + 0.3. For
		// a field centered at 0 with height 4 and an entry at y -2.5, -2.8 <= -2, so the content
		// moves up 2.8.
		float dinoBtnHalfHeight = 0.3f;
		if(dinoBtn.position.y - dinoBtnHalfHeight <= dinoScrollField.transform.position.y - dinoScrollField.height * 0.5f) {
			dinoScrollField.transform.Find("Content").localPosition += new Vector3(0, Mathf.Abs(dinoBtn.position.y) + dinoBtnHalfHeight, 0);
		}
		highlight(dinoBtn, -6.1f);

		UIButton confirmBtn = dinoListDlg.transform.Find("OKButton").GetComponent<UIButton>();
		highlight(confirmBtn.transform, -7f);

		yield return new WaitForSeconds(0.45f);
		DinoInfoDialog infoDlg = windowManager.dinoDialogs.dinoInfoDialog;
		// Each frame the blocker is refreshed at camera z minus 6 and the pointer goes to the OK
		// button once a dino is selected, or to the entry otherwise. While the info dialog is
		// shown, the OK button is disabled and the pointer parked. The loop ends when the zoo has
		// a dino.
		while(true) {
			enableBlocker(-6f);
			if(dinoListDlg.selectedDino.Count > 0) {
				clickPointer.position = confirmBtn.transform.position + new Vector3(0.1f, -0.64f, -1f);
			}
			else {
				clickPointer.position = dinoBtn.position + new Vector3(0.1f, -0.64f, -1f);
			}

			if(!infoDlg.isHiding()) {
				confirmBtn.enabled = false;
				hideItems(clickPointer);
			}

			if(tutor.targetZoo.dino != null) {
				break;
			}
			yield return null;
		}

		unHighlight(dinoBtn, confirmBtn.transform);
		hideItems(clickPointer);
		StartCoroutine(dbManager.closeTeachingTask(tutor.taskId));
	}

	public IEnumerator exchangeTutor03(ExchangeTutor tutor)
	{
		// When no window is open, moveTo is called toward the zoo with its flag set to true, and
		// the house dialogs are opened for that zoo.
		if(!windowManager.isShowing()) {
			float px = ZooManager.getPositionX(tutor.targetZoo.positionID);
			cameraCtrl.moveTo(new Vector2(px, 2f), true);
			windowManager.open("houseDialogs", new object[] { tutor.targetZoo });
		}

		enableBlocker(-7.9f);
		while(!windowManager.isShowing()) {
			yield return null;
		}

		enableBlocker(-7.9f);
		ZooEditDialog zooDlg = windowManager.houseDialogs.zooEditDlg;
		highlight(zooDlg.levelingBtn.transform, -8f);
		clickPointer.position = zooDlg.levelingBtn.transform.position + new Vector3(0.5f, -0.6f, -1f);

		while(true) {
			if(cameraCtrl.getLastObject() == zooDlg.levelingBtn.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		unHighlight(zooDlg.levelingBtn.transform);
		hideItems(clickPointer);

		DinoLevelingDialog levelingDlg = windowManager.dinoDialogs.dinoLevelingDialog;
		Transform tributeDinoArea = levelingDlg.transform.Find("TributeDinoArea");
		DinoListDialog dinoListDlg = windowManager.dinoDialogs.dinoListDialog;
		// Waits for the leveling dialog to be shown.
		while(levelingDlg.isHiding()) {
			yield return null;
		}

		// The blocker sits at camera z minus 8.5 while the tribute area is lifted to -8.6 and
		// pointed at; the step ends when the dino list dialog appears.
		enableBlocker(-8.5f);
		clickPointer.position = levelingDlg.tributeDinoHint.transform.position + new Vector3(0.1f, -0.86f, -4f);
		highlight(tributeDinoArea, -8.6f);
		while(dinoListDlg.isHiding()) {
			yield return null;
		}
		unHighlight(tributeDinoArea);
		hideItems(clickPointer);

		enableBlocker(-6f);
		DinoListScrollAdder dinoScrollAdder = dinoListDlg.transform.Find("ScrollField").GetComponent<DinoListScrollAdder>();
		UIScrollField dinoScrollField = dinoScrollAdder.GetComponent<UIScrollField>();
		Transform dinoBtn = null;
		for(int i = 0; i < dinoScrollAdder.items.Count; ++i) {
			// The chosen entry is the first whose dino has static data id 996; without one,
			// dinoBtn stays null and the position check throws.
			if(dinoScrollAdder.items[i].GetComponent<DinoListDisplay>().getDino().staticDataID == 996) {
				dinoBtn = dinoScrollAdder.items[i];
				break;
			}
		}

		// Same bottom-edge check and content shift as in exchangeTutor02.
		float dinoBtnHalfHeight = 0.3f;
		if(dinoBtn.position.y - dinoBtnHalfHeight <= dinoScrollField.transform.position.y - dinoScrollField.height * 0.5f) {
			dinoScrollField.transform.Find("Content").localPosition += new Vector3(0, Mathf.Abs(dinoBtn.position.y) + dinoBtnHalfHeight, 0);
		}
		highlight(dinoBtn, -6.1f);

		Transform okButton = dinoListDlg.transform.Find("OKButton");
		highlight(okButton, -7f);
		clickPointer.position = dinoBtn.position + new Vector3(0.1f, -0.86f, -1f);

		DinoInfoDialog infoDlg = windowManager.dinoDialogs.dinoInfoDialog;
		// Until the dino list closes, the OK button is enabled only while a dino is selected and
		// the info dialog is hidden; the blocker is refreshed every frame.
		while(!dinoListDlg.isHiding()) {
			enableBlocker(-6f);
			okButton.GetComponent<UILabeledButton>().enabled = dinoListDlg.selectedDino.Count > 0;
			if(!infoDlg.isHiding()) {
				okButton.GetComponent<UILabeledButton>().enabled = false;
			}
			yield return null;
		}
		unHighlight(dinoBtn, okButton);
		hideItems(clickPointer);

		enableBlocker(-6f);
		Transform confirmBtn = levelingDlg.transform.Find("ConfirmButton");
		highlight(confirmBtn, -6.1f);
		clickPointer.position = confirmBtn.position + new Vector3(0.6f, -0.5f, -1f);

		while(true) {
			if(cameraCtrl.getLastObject() == confirmBtn.transform &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		unHighlight(confirmBtn);
		hideItems(clickPointer);
		StartCoroutine(dbManager.closeTeachingTask(tutor.taskId));

		// After the confirm, two seconds pass and then the leveling dialog must be shown again
		// before the closing cutscene.
		yield return new WaitForSeconds(2f);
		while(true) {
			if(!levelingDlg.isHiding()) {
				break;
			}
			yield return null;
		}

		enableBlocker(-6f);
		CutscenePlayer cutscenePlayer = getCutscenePlayer();
		yield return cutscenePlayer.play(dbManager.cutscenes["ExchangeTutor4"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));
		disableBlocker();
	}

	public IEnumerator healingShrineTutor(HealingShrineTutor tutor)
	{
		enableBlocker(-7.9f);
		windowManager.hideNaviBars();
		CutscenePlayer cutscenePlayer = getCutscenePlayer();
		yield return cutscenePlayer.play(dbManager.cutscenes["HealingShrineTutor1"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

		HealingShrine healingShrine = tribalManager.houseManager.healingShrine;
		float eta = cameraCtrl.moveTo(new Vector2(healingShrine.transform.position.x, 2f), false) + 0.5f;
		float timeCount = 0f;
		// The blocker follows the moving camera for the move's travel time plus 0.5 seconds.
		while(true) {
			enableBlocker(-7.9f);
			timeCount += Time.deltaTime;
			if(timeCount > eta) {
				break;
			}
			yield return null;
		}

		yield return cutscenePlayer.play(dbManager.cutscenes["HealingShrineTutor2"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

		cameraCtrl.showFilter(-6f);
		highlight(healingShrine.transform, -8f);
		clickPointer.position = new Vector3(healingShrine.transform.position.x, -0.3f, -8.5f);
		instructionText.setText(dbManager.localeString("tutorial", "ins520-1"));
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		// A tap on the shrine is not checked directly; the step ends when any window is showing.
		while(!windowManager.isShowing()) {
			yield return null;
		}
		unHighlight(healingShrine.transform);
		hideItems(clickPointer, instructionPanel);

		yield return cutscenePlayer.play(dbManager.cutscenes["HealingShrineTutor3"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));
		// Task closing is the last step, after the third cutscene.
		StartCoroutine(dbManager.closeTeachingTask(tutor.taskId));
	}

	public IEnumerator runeTutor01(RuneTutor tutor)
	{
		enableBlocker(-7.9f);
		windowManager.hideNaviBars();
		CutscenePlayer cutscenePlayer = getCutscenePlayer();
		yield return cutscenePlayer.play(dbManager.cutscenes["RuneTutor1"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

		EvoWorkshop evoWorkshop = tribalManager.houseManager.evoWorkshop;
		// The camera aims 1.1 units right of the workshop; the pointer below goes 1.4 units right
		// of it.
		float eta = cameraCtrl.moveTo(new Vector2(evoWorkshop.transform.position.x + 1.1f, 2f), false) + 0.2f;
		float timeCount = 0f;
		while(true) {
			enableBlocker(-7.9f);
			timeCount += Time.deltaTime;
			if(timeCount > eta) {
				break;
			}
			yield return null;
		}

		cameraCtrl.showFilter(-6f);
		highlight(evoWorkshop.transform, -8f);
		clickPointer.position = new Vector3(evoWorkshop.transform.position.x + 1.4f, -0.3f, -8.5f);
		instructionText.setText(dbManager.localeString("tutorial", "ins521-1"));
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		while(!windowManager.isShowing()) {
			yield return null;
		}
		unHighlight(evoWorkshop.transform);
		hideItems(clickPointer, instructionPanel);

		enableBlocker(-8f);
		yield return cutscenePlayer.play(dbManager.cutscenes["RuneTutor2"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

		EvoWorkshopDialog evoWorkshopDlg = windowManager.houseDialogs.evoWorkshopDlg;
		enableBlocker(-8f);
		highlight(evoWorkshopDlg.craftRuneBtn.transform, -8.1f);
		clickPointer.position = new Vector3(evoWorkshopDlg.craftRuneBtn.transform.position.x + 0.2f, -0.3f, -8.5f);

		// Waits until the craft rune page is shown.
		while(evoWorkshopDlg.craftRunePage.isHiding()) {
			yield return null;
		}
		unHighlight(evoWorkshopDlg.craftRuneBtn.transform);
		hideItems(clickPointer);

		enableBlocker(-8f);
		yield return cutscenePlayer.play(dbManager.cutscenes["RuneTutor3"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

		CraftRunePage craftPage = evoWorkshopDlg.craftRunePage;
		Transform confirmCraftBtn = craftPage.transform.Find("RuneMergeArea/Confirm");
		enableBlocker(-7.9f);
		highlight(craftPage.transform, -8f);
		dragPointerB.position = craftPage.transform.position + new Vector3(0, 0.2f, -1f);

		RuneRecipeScrollAdder runeRecipeScrollAdder = craftPage.transform.Find("RuneBG/ScrollField").GetComponent<RuneRecipeScrollAdder>();
		// Among visible recipe entries that have a target item, every one except type 100 at level
		// 2 has its collider disabled, so only that recipe can be picked.
		for(int i = 0; i < runeRecipeScrollAdder.items.Count; ++i) {
			RuneRecipeDisplay display = runeRecipeScrollAdder.items[i].GetComponent<RuneRecipeDisplay>();
			ItemStaticInfoObject itemInfo = display.getTargetItem();
			if(!display.isHiding() && itemInfo != null) {
				if(itemInfo.type != 100 || itemInfo.level != 2) {
					display.GetComponent<BoxCollider2D>().enabled = false;
				}
			}
		}

		// Waits for the craft page to report isReady before restoring the recipes.
		while(!craftPage.isReady) {
			yield return null;
		}
		hideItems(dragPointerB);
		unHighlight(craftPage.transform);

		// Colliders of all visible recipe entries with a target item are switched back on.
		for(int i = 0; i < runeRecipeScrollAdder.items.Count; ++i) {
			RuneRecipeDisplay display = runeRecipeScrollAdder.items[i].GetComponent<RuneRecipeDisplay>();
			ItemStaticInfoObject itemInfo = display.getTargetItem();
			if(!display.isHiding() && itemInfo != null) {
				display.GetComponent<BoxCollider2D>().enabled = true;
			}
		}

		enableBlocker(-8f);
		yield return cutscenePlayer.play(dbManager.cutscenes["RuneTutor4"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

		enableBlocker(-8f);
		highlight(confirmCraftBtn, -8.1f);
		clickPointer.position = confirmCraftBtn.position + new Vector3(0.4f, -0.56f, -0.1f);

		while(true) {
			if(cameraCtrl.getLastObject() == confirmCraftBtn &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		hideItems(clickPointer);
		unHighlight(confirmCraftBtn);
		StartCoroutine(dbManager.closeTeachingTask(tutor.taskId));

		// 0.8 seconds pass before the page's isAnimating flag is polled, and the fifth cutscene
		// plays once it clears.
		yield return new WaitForSeconds(0.8f);
		while(true) {
			if(!craftPage.isAnimating) {
				break;
			}
			yield return null;
		}

		yield return cutscenePlayer.play(dbManager.cutscenes["RuneTutor5"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

		Transform exitBtn = evoWorkshopDlg.transform.Find("ButtonCancel");
		enableBlocker(-8f);
		highlight(exitBtn, -8.1f);
		clickPointer.position = exitBtn.position + new Vector3(0.2f, -0.8f, -1f);

		// The exit step ends when no window is showing.
		while(windowManager.isShowing()) {
			yield return null;
		}
		unHighlight(exitBtn);
		hideItems(clickPointer);
	}

	public IEnumerator runeTutor02(RuneTutor tutor)
	{
		enableBlocker(-7.9f);
		windowManager.hideNaviBars();
		CutscenePlayer cutscenePlayer = getCutscenePlayer();

		// The target zoo is the one whose id matches the target dino's zoo id; List.Find returns
		// null when none does, and the position lookup would then throw.
		Zoo targetZoo = tribalManager.zooManager.zoos.Find((Zoo z) => z.id == tutor.targetDino.dinoZooID);
		float x = ZooManager.getPositionX(targetZoo.positionID);
		float eta = cameraCtrl.moveTo(new Vector2(x, 2f), false) + 0.5f;
		float timeCount = 0f;
		while(true) {
			enableBlocker(-7.9f);
			timeCount += Time.deltaTime;
			if(timeCount > eta) {
				break;
			}
			yield return null;
		}

		yield return cutscenePlayer.play(dbManager.cutscenes["RuneTutor6"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

		cameraCtrl.showFilter(-6f);
		highlight(targetZoo.transform, -8f);
		highlight(targetZoo.dino.transform, -8f);
		clickPointer.position = new Vector3(targetZoo.transform.position.x + 1.4f, -0.3f, -9f);
		instructionText.setText(dbManager.localeString("tutorial", "ins522-1"));
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		while(!windowManager.isShowing()) {
			yield return null;
		}
		unHighlight(targetZoo.transform, targetZoo.dino.transform);
		hideItems(clickPointer, instructionPanel);

		enableBlocker(-8f);
		ZooEditDialog zooDlg = windowManager.houseDialogs.zooEditDlg;
		Transform runeEditBtn = zooDlg.transform.Find("DinoInfoArea/RuneEdit");
		highlight(runeEditBtn, -8.1f);
		clickPointer.position = runeEditBtn.transform.position + new Vector3(0.45f, -0.56f, -1f);

		RuneEditDialog runeDlg = windowManager.dinoDialogs.runeEditDialog;
		while(runeDlg.isHiding()) {
			yield return null;
		}
		unHighlight(runeEditBtn);
		hideItems(clickPointer);

		// The blocker's drag handler is removed so drags are not consumed during the rune drag,
		// and it is added back once a rune is placed.
		blocker.GetComponent<UIEventListener>().OnDragStartDelegateList -= UIEventListener.blockDragEvent;
		dragPointerC.position = runeDlg.transform.position + new Vector3(0, 0.2f, -1f);

		// Records the slots that are empty now (no sprite); a rune landing in any of them ends the
		// wait.
		List<int> equippableRunePositions = new List<int>();
		for(int i = 0; i < windowManager.dinoDialogs.runeEditDialog.runeSlotDisplays.Length; ++i) {
			if(windowManager.dinoDialogs.runeEditDialog.runeSlotDisplays[i].sprite == null) {
				equippableRunePositions.Add(i);
			}
		}

		// Each frame the drag pointer is parked during a drag and returned above the dialog
		// otherwise.
		while(true) {
			if(runeDlg.isDragging) {
				hideItems(dragPointerC);
			}
			else {
				dragPointerC.position = runeDlg.transform.position + new Vector3(0, 0.2f, -1f);
			}

			if(checkRuneEquipped(equippableRunePositions)) {
				break;
			}
			yield return null;
		}

		blocker.GetComponent<UIEventListener>().OnDragStartDelegateList += UIEventListener.blockDragEvent;
		hideItems(dragPointerC);
		StartCoroutine(dbManager.closeTeachingTask(tutor.taskId));

		enableBlocker(-8f);
		yield return cutscenePlayer.play(dbManager.cutscenes["RuneTutor7"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));
		disableBlocker();
	}

	public IEnumerator equipItemTutor01(EquipItemTutor tutor)
	{
		enableBlocker(-7.9f);
		windowManager.hideNaviBars();
		CutscenePlayer cutscenePlayer = getCutscenePlayer();
		yield return cutscenePlayer.play(dbManager.cutscenes["EquipItemTutor1"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

		Totem totem = tribalManager.houseManager.totem;
		float eta = cameraCtrl.moveTo(new Vector2(totem.transform.position.x + 0.2f, 2f), false) + 0.2f;
		float timeCount = 0f;
		while(true) {
			enableBlocker(-7.9f);
			timeCount += Time.deltaTime;
			if(timeCount > eta) {
				break;
			}
			yield return null;
		}

		cameraCtrl.showFilter(-6f);
		highlight(totem.transform, -8f);
		clickPointer.position = new Vector3(totem.transform.position.x + 1f, -0.3f, -9f);
		instructionText.setText(dbManager.localeString("tutorial", "ins523-1"));
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		while(!windowManager.isShowing()) {
			yield return null;
		}
		unHighlight(totem.transform);
		hideItems(clickPointer, instructionPanel);

		TotemEditDialog totemDlg = windowManager.houseDialogs.totemEditDlg;
		// The gacha list content is shifted up by 4 local units before the second cutscene.
		Transform content = totemDlg.gachaPage.gachaScrollAdder.transform.Find("Content");
		content.localPosition = content.localPosition + new Vector3(0, 4f, 0);

		enableBlocker(-8f);
		yield return cutscenePlayer.play(dbManager.cutscenes["EquipItemTutor2"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

		Transform coinBtn = null;
		// The target is the summon button of the gacha whose data id is 3; if none matches,
		// coinBtn stays null.
		GachaDisplay[] gachaList = totemDlg.gachaPage.transform.Find("ScrollField/Content").GetComponentsInChildren<GachaDisplay>();
		foreach(GachaDisplay gacha in gachaList) {
			if(gacha.data.id == 3) {
				coinBtn = gacha.summon1Btn.transform;
				break;
			}
		}

		enableBlocker(-8f);
		highlight(coinBtn, -8.1f);
		clickPointer.position = coinBtn.position + new Vector3(0.4f, -0.56f, -0.1f);
		// gachaForceItem is turned on before the summon tap is awaited.
		windowManager.houseDialogs.gachaForceItem.turnOn();

		while(true) {
			if(cameraCtrl.getLastObject() == coinBtn &&
			   (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}
		unHighlight(coinBtn);
		hideItems(clickPointer);
		StartCoroutine(dbManager.closeTeachingTask(tutor.taskId));

		// Two polls: first until the totem dialog starts hiding, then until it is shown again.
		while(true) {
			if(totemDlg.isHiding()) {
				break;
			}
			yield return null;
		}
		while(true) {
			if(!totemDlg.isHiding()) {
				break;
			}
			yield return null;
		}

		yield return cutscenePlayer.play(dbManager.cutscenes["EquipItemTutor3"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

		Transform exitBtn = totemDlg.transform.Find("ButtonCancel");
		enableBlocker(-8f);
		highlight(exitBtn, -8.1f);
		clickPointer.position = exitBtn.position + new Vector3(0.2f, -0.66f, -0.1f);

		// The exit step ends when no window is showing.
		while(windowManager.isShowing()) {
			yield return null;
		}
		unHighlight(exitBtn);
		hideItems(clickPointer);
	}

	public IEnumerator equipItemTutor02(EquipItemTutor tutor)
	{
		enableBlocker(-7.9f);
		windowManager.hideNaviBars();
		CutscenePlayer cutscenePlayer = getCutscenePlayer();

		Zoo targetZoo = tribalManager.zooManager.zoos.Find((Zoo z) => z.id == tutor.targetDino.dinoZooID);
		float x = ZooManager.getPositionX(targetZoo.positionID);
		float eta = cameraCtrl.moveTo(new Vector2(x, 2f), false) + 0.5f;
		float timeCount = 0f;
		while(true) {
			enableBlocker(-7.9f);
			timeCount += Time.deltaTime;
			if(timeCount > eta) {
				break;
			}
			yield return null;
		}

		cameraCtrl.showFilter(-6f);
		highlight(targetZoo.transform, -8f);
		highlight(targetZoo.dino.transform, -8f);
		clickPointer.position = new Vector3(targetZoo.transform.position.x + 1.4f, -0.3f, -9f);
		instructionText.setText(dbManager.localeString("tutorial", "ins522-1"));
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		while(!windowManager.isShowing()) {
			yield return null;
		}
		unHighlight(targetZoo.transform, targetZoo.dino.transform);
		hideItems(clickPointer, instructionPanel);

		enableBlocker(-8f);
		yield return cutscenePlayer.play(dbManager.cutscenes["EquipItemTutor4"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

		enableBlocker(-8f);
		ZooEditDialog zooDlg = windowManager.houseDialogs.zooEditDlg;
		highlight(zooDlg.battleItemDisplay.transform, -8.1f);
		highlight(zooDlg.itemEdit.transform, -8.1f);
		clickPointer.position = zooDlg.battleItemDisplay.transform.position + new Vector3(0, -0.56f, -1f);

		BattleItemSelectDialog itemDlg = windowManager.dinoDialogs.itemEditDialog;
		while(itemDlg.isHiding()) {
			yield return null;
		}
		unHighlight(zooDlg.battleItemDisplay.transform, zooDlg.itemEdit.transform);
		hideItems(clickPointer);

		// The blocker sits at camera z minus 6, with the equip area, battle item display and first
		// item lifted to -6.1 and -6.2.
		enableBlocker(-6f);
		Transform equipArea = itemDlg.transform.Find("ItemEquipArea");
		Transform itemDisplay = itemDlg.transform.Find("BattleItemDisplay");
		highlight(equipArea, -6.1f);
		highlight(itemDisplay, -6.2f);

		// The first ItemDisplay found under the list content is the item to drag.
		Transform firstItem = itemDlg.scrollAdder.transform.Find("Content").GetComponentsInChildren<ItemDisplay>()[0].transform;
		highlight(firstItem, -6.2f);

		// Start and end points sit 0.5 below the item and the free slot, both at z -6.3; the
		// Bezier curve leaves to the right of the start and arrives from above the destination.
		Vector3 start = firstItem.position + new Vector3(0.2f, -0.5f, 0);
		Vector3 dest = itemDlg.slotColliders[tutor.freeSlot].transform.position + new Vector3(0, -0.5f, 0);
		start.z = dest.z = -6.3f;
		ccBezierConfig config = new ccBezierConfig();
		config.controlPoint_1 = start + new Vector3(1f,0,0);
		config.controlPoint_2 = dest + new Vector3(0,1f,0);
		config.endPoint = dest;
		// The pointer's Animator is switched off for the drag demo and on again afterwards.
		clickPointer.GetComponent<Animator>().enabled = false;
		CCActionInterval action = CCRepeatForever.Create(CCSequence.Create(
			CCSetPosition.Create(clickPointer.gameObject, start, CCCoordinate.World),
			CCEaseOut.Create(CCBezierTo.Create(clickPointer.gameObject, 2f, config, CCCoordinate.World), 2f))
			);
		// Tag 100 lets StopActionByTag end this action later; it is run on this component's
		// GameObject while it moves clickPointer.
		action.tag = 100;
		CocosAction.RunAction(gameObject, action);

		// Loops while getSlotItem reports -1 for the free slot. Outside a drag the item is lifted
		// again and the pointer shown; during a drag the pointer is deactivated.
		while(itemDlg.getSlotItem(tutor.freeSlot) == -1) {
			if(!itemDlg.isDraggingItem()) {
				unHighlight(firstItem);
				highlight(firstItem, -6.2f);
				clickPointer.gameObject.SetActive(true);
			}
			else if(clickPointer.gameObject.activeSelf) {
				clickPointer.gameObject.SetActive(false);
			}
			yield return null;
		}

		CocosAction.StopActionByTag(gameObject, 100);
		clickPointer.gameObject.SetActive(true);
		clickPointer.GetComponent<Animator>().enabled = true;
		hideItems(clickPointer);

		// The item's local z is saved before unHighlight and written back afterwards, keeping the
		// x and y that unHighlight restored.
		float itemZ = firstItem.localPosition.z;
		unHighlight(equipArea, itemDisplay, firstItem);
		firstItem.localPosition = new Vector3(firstItem.localPosition.x, firstItem.localPosition.y, itemZ);

		yield return cutscenePlayer.play(dbManager.cutscenes["EquipItemTutor5"],
		                                 new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));
		StartCoroutine(dbManager.closeTeachingTask(tutor.taskId));
	}

	/// <summary>
	/// Shows the talk bubble.
	/// </summary>
	/// <returns>The talk bubble.</returns>
	private IEnumerator showTalkBubble(CutsceneLine line)
	{
		// Shows the line, waits half a second before the next button appears, then any click hides
		// the bubble; clicks during that first half second are not counted.
		talkBubble.setLine(line);
		talkBubble.show();
		yield return new WaitForSeconds(0.5f);
		talkBubble.nxtBtn.show();
		yield return StartCoroutine(waitForClick());
		talkBubble.hide();
	}

	/// <summary>
	/// Gets the cutscene player.
	/// </summary>
	/// <returns>The cutscene player.</returns>
	private CutscenePlayer getCutscenePlayer()
	{
		// Cached after first use. A child named CutscenePlayer(Clone), the name Unity gives an
		// instantiated copy, is reused if present; otherwise the PvE/CutscenePlayer resource is
		// instantiated at this object's position, parented here and initialized with the window
		// manager.
		if(_cutscenePlayer == null) {
			Transform tmpTrans = transform.Find("CutscenePlayer(Clone)");
			if(tmpTrans != null) {
				_cutscenePlayer = tmpTrans.GetComponent<CutscenePlayer>();
			}
			else {
				_cutscenePlayer = (GameObject.Instantiate(Resources.Load<Transform>("PvE/CutscenePlayer"),
			                                       transform.position,
			                                       Quaternion.identity) as Transform).GetComponent<CutscenePlayer>();
				_cutscenePlayer.transform.parent = transform;
				_cutscenePlayer.initialize(windowManager);
			}
		}

		return _cutscenePlayer;
	}

	/// <summary>
	/// Checks the rune equipped.
	/// </summary>
	/// <returns><c>true</c>, if rune equipped was checked, <c>false</c> otherwise.</returns>
	/// <param name="equippableRunePositions">Equippable rune positions.</param>
	private bool checkRuneEquipped(List<int> equippableRunePositions)
	{
		// Returns true as soon as a slot recorded as empty now has a sprite, and adds slots that
		// have become empty to the caller's list. With slots [rune, empty, empty] the list is {1,
		// 2}; a rune appearing in slot 2 returns true, and emptying slot 0 adds 0.
		for(int i = 0; i < windowManager.dinoDialogs.runeEditDialog.runeSlotDisplays.Length; ++i) {
			if(windowManager.dinoDialogs.runeEditDialog.runeSlotDisplays[i].sprite != null &&
			   equippableRunePositions.Contains(i)) {
				return true;
			}
			else if(windowManager.dinoDialogs.runeEditDialog.runeSlotDisplays[i].sprite == null &&
			        !equippableRunePositions.Contains(i)) {
				equippableRunePositions.Add(i);
			}
		}

		return false;
	}

	/// <summary>
	/// Highlight the specified target.
	/// </summary>
	/// <param name="target">Target.</param>
	private void highlight(Transform target, float zOverride = -8f)
	{
		// A target already recorded is left unchanged, even if a different z is asked for; x and y
		// are kept and z becomes zOverride. A target at (2, 1, 0) with the default -8 moves to (2,
		// 1, -8), and (2, 1, 0) is recorded.
		if(!highlightNotes.ContainsKey(target)) {
			highlightNotes.Add(target, target.position);
			Vector3 idx = target.position;
			idx.z = zOverride;
			target.position = idx;
		}
	}

	/// <summary>
	/// Uns the highlight.
	/// </summary>
	/// <param name="target">Target.</param>
	private void unHighlight(params Transform[] target)
	{
		// Restores the full recorded world position, so any movement since highlight is undone;
		// targets never lifted, or already restored, are ignored.
		foreach(Transform t in target) {
			if(highlightNotes.ContainsKey(t)) {
				t.position = highlightNotes[t];
				highlightNotes.Remove(t);
			}
		}
	}

	/// <summary>
	/// Enables the blocker.
	/// </summary>
	public void enableBlocker(float zOverride = -7.9f)
	{
		// The blocker takes the camera's x and y, with z equal to camera z plus zOverride: with
		// the camera at (3, 2, 0) and the default -7.9 it sits at (3, 2, -7.9). Calling it again
		// only moves it.
		blocker.transform.position = cameraCtrl.transform.position + Vector3.forward * zOverride;
	}

	/// <summary>
	/// Disables the blocker.
	/// </summary>
	public void disableBlocker()
	{
		// Parks the blocker at (0, 0, 40), the spot the tutors use for a released blocker.
		blocker.transform.position = new Vector3(0, 0, 40);
	}

	/// <summary>
	/// Hides the items.
	/// </summary>
	/// <param name="target">Target.</param>
	private void hideItems(params Transform[] target)
	{
		foreach(Transform t in target) {
			// Hiding is only a move to (0, 0, 100); the objects stay active and keep any running
			// actions.
			t.position = new Vector3(0, 0, 100);
		}
	}

	/// <summary>
	/// Waits for click.
	/// </summary>
	/// <returns>The for click.</returns>
	private IEnumerator waitForClick()
	{
		while(true) {
			// Ends on a full press and release of the primary mouse button anywhere, whatever was
			// hit, and then waits for the end of that frame.
			if(Input.GetMouseButtonDown(0)) {
				break;
			}
			yield return null;
		}
		while(true) {
			if(Input.GetMouseButtonUp(0)) {
				break;
			}
			yield return null;
		}
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Waits for window hiding.
	/// </summary>
	/// <returns>The for window hiding.</returns>
	public IEnumerator waitForWindowHiding()
	{
		while(true) {
			// Ends when no window is showing, or earlier if breakWindowWaiting is on.
			if(!windowManager.isShowing()) {
				break;
			}

			if(breakWindowWaiting.isOn()) {
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Waits for slider open.
	/// </summary>
	/// <returns>The for slider open.</returns>
	public IEnumerator waitForSliderOpen()
	{
		// Presses the slider's show button on behalf of this object, then returns once
		// isMenuMoving is false; if the menu is not moving at the first check, this ends at once.
		windowManager.naviBars.slgSliderPanel.sliderPanel.clickShowBtn(gameObject);
		while(true) {
			if(!windowManager.naviBars.slgSliderPanel.sliderPanel.isMenuMoving) {
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Determines whether this instance is dino leveling dialog showing.
	/// </summary>
	/// <returns><c>true</c> if this instance is dino leveling dialog showing; otherwise, <c>false</c>.</returns>
	private bool isDinoLevelingDialogShowing()
	{
		// The leveling dialog counts as showing whenever it is not hiding.
		return !windowManager.dinoDialogs.dinoLevelingDialog.isHiding();
	}

	/// <summary>
	/// Determines whether this instance is window showing.
	/// </summary>
	/// <returns><c>true</c> if this instance is window showing; otherwise, <c>false</c>.</returns>
	private bool isWindowShowing()
	{
		// Thin wrapper over the window manager's isShowing.
		return windowManager.isShowing();
	}

	private IEnumerator isDialogAnimFinished(UIDialog curDialog)
	{
		// Holds the blocker at camera z minus 7.9 until the dialog is shown and has no
		// BouncyEffect component left, then parks the blocker, even if a caller had raised it
		// before.
		enableBlocker(-7.9f);
		while(true) {
			if(!curDialog.isHiding()) {
				break;
			}
			yield return null;
		}

		while(true) {
			if(curDialog.GetComponent<BouncyEffect>() == null) {
				break;
			}
			yield return null;
		}
		disableBlocker();
	}

	/// <summary>
	/// Waits for dialog close.
	/// </summary>
	/// <returns>The for dialog close.</returns>
	/// <param name="dialog">Dialog.</param>
	private IEnumerator waitForDialogClose(UIDialog dialog)
	{
		// Lifts the dialog's child named ButtonCancel, points at it with the ins11-6 text to the
		// pointer's left, and ends on a tap or press end on that button; the button is restored
		// inside the loop just before the break.
		Transform exitBtn = dialog.transform.Find("ButtonCancel");
		highlight(exitBtn, -8f);
		clickPointer.position = exitBtn.transform.position + new Vector3(0.2f, -0.44f, -1f);
		instructionText.setText(dbManager.localeString("tutorial", "ins11-6"));
		instructionPanel.position = clickPointer.position + new Vector3(-1.6f,0.17f,0);

		hideItems(instructionPanelBig);
		while(true) {
			if(cameraCtrl.getLastObject() == exitBtn.transform) {
				if(cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd") {
					unHighlight(exitBtn);
					break;
				}
			}
			yield return null;
		}

		hideItems(instructionPanel, clickPointer, instructionPanelBig);
	}

	/// <summary>
	/// Waits for dialog go back.
	/// </summary>
	/// <returns>The for dialog go back.</returns>
	/// <param name="dialog">Dialog.</param>
	private IEnumerator waitForDialogGoBack(UIDialog dialog)
	{
		// Same pattern as waitForDialogClose, but for the child named ButtonBack, with the ins0-0
		// text to the pointer's right.
		Transform backBtn = dialog.transform.Find("ButtonBack");
		highlight(backBtn, -8f);
		clickPointer.position = backBtn.transform.position + new Vector3(0.2f, -0.44f, -1f);
		instructionText.setText(dbManager.localeString("tutorial", "ins0-0"));
		instructionPanel.position = clickPointer.position + new Vector3(1.6f,0.17f,0);

		hideItems(instructionPanelBig);
		while(true) {
			if(cameraCtrl.getLastObject() == backBtn.transform) {
				if(cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd") {
					unHighlight(backBtn);
					break;
				}
			}
			yield return null;
		}

		hideItems(instructionPanel, clickPointer, instructionPanelBig);
	}

	public void setInstructionText(string text, Vector3 position)
	{
		// The text always goes on the small label first so its height can be measured. Above
		// 0.7175 the big panel takes the text and position and the small panel is parked;
		// otherwise the small panel is placed and the big one parked, so a text measuring 0.9 ends
		// up on the big panel.
		instructionText.setText(text);
		if(instructionText.getTextHeight() > 0.7175f) {
			instructionTextBig.setText(text);
			instructionPanelBig.position = position;
			hideItems(instructionPanel);
		}
		else {
			instructionPanel.position = position;
			hideItems(instructionPanelBig);
		}
	}
}
