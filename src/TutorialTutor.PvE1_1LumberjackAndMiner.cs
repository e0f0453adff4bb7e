/*
 * Runs a scripted tutorial that spans the PvE cave scene and the tribe scene. It covers stage 1-1,
 * the trip back to the tribe, a lumberjack and a miner moving in, and stone production. Each
 * sequence is a coroutine that plays cutscenes between interactive steps. In a step, targets are
 * highlighted, the shared clickPointer and instructionPanel are placed beside them, and a loop
 * polls each frame until the player acts. The loop checks either the camera controller's last
 * object and event, or a window, dialog, camp or production state. The move-in sequences pause the
 * people manager's move-in, set its parameters, resume it, then reset the parameters and pause it
 * again around the drag steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class TutorialTutor : MonoBehaviour {

	/// <summary>
	/// Guides the player through stage 1-1. The player taps the first stage button, watches a
	/// cutscene, taps Attack in the stage summary, then OK in the dino select dialog. After the OK
	/// tap the coroutine never returns on its own.
	/// </summary>
	private IEnumerator startPvE1_1Sequence(){
		yield return null;

		//trigger guide to 1-1
		PvEcaveScene pve = PvEcaveScene.getRuntime().GetComponent<PvEcaveScene>();
		// The tap target is the first button of the first map. The wait loop below matches it by
		// transform identity, so a tap on a child object does not count.
		Transform stageBtn = pve.maps[0].buttons[0].transform;
		highlight(stageBtn, -8f);
		instructionText.setText(dbManager.localeString("tutorial", "ins3-b-2"));
		// The pointer sits 0.15 right of and 0.8 below the button, and the panel 1.6 to the right
		// of the pointer. For example, a button at (2, 1, 0) puts the pointer at (2.15, 0.2, -0.1)
		// and the panel at (3.75, 0.2, -0.1).
		clickPointer.position = stageBtn.transform.position + new Vector3(0.15f, -0.8f, -0.1f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
		// Polls every frame. Either a tap or the end of a press counts as a click, but only when
		// the last object is exactly this button.
		while(true){
			if(cameraCtrl.getLastObject() == stageBtn 
			   && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")){
				break;
			}
			yield return null;
		}
		hideItems(new Transform[]{clickPointer, instructionPanel});
		unHighlight(new Transform[]{stageBtn});
		// Shifts the summary dialog 50 units along +z during the cutscene. It is shifted back by
		// the same amount before it is opened, so the two shifts must stay equal or the dialog
		// ends up displaced.
		windowManager.pveDialogs.pveStageSummaryDialog.transform.localPosition += Vector3.forward * 50;
		windowManager.pveDialogs.exit.turnOn();
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Cutscene1-1-1"],
		                                                cameraCtrl.transform.position + new Vector3(0f, 0f, -4f)));
		enableBlocker();
		windowManager.pveDialogs.pveStageSummaryDialog.transform.localPosition += Vector3.back * 50;
		windowManager.open("pveDialogs", PvEDialogs.PvEDialogEntry.stageSummary, "1-1-1");
		yield return new WaitForSeconds(0.6f);

		//trigger guide to attack, click ok
		Transform attackBtn = windowManager.pveDialogs.pveStageSummaryDialog.transform.Find("Attack");
		// attackBtn comes from Transform.Find on a child named Attack. If that child is missing or
		// renamed it is null, and the highlight and pointer placement here fail.
		highlight(attackBtn);
		instructionText.setText(dbManager.localeString("tutorial", "ins3-b-3"));
		clickPointer.position = attackBtn.transform.position + new Vector3(0.15f, -0.6f, -0.1f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
		while(true){
			if(cameraCtrl.getLastObject() == attackBtn 
			   && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")){
				break;
			}
			yield return null;
		}
		hideItems(new Transform[]{clickPointer, instructionPanel});
		unHighlight(new Transform[]{attackBtn});

		yield return new WaitForSeconds(0.4f);
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial3-b-2"],
		                                                cameraCtrl.transform.position + new Vector3(0f, 0f, -4f)));
		
		enableBlocker();
		// This step changes neither the instruction text nor the panel, so only the pointer is
		// moved and later hidden.
		Transform okBtn = windowManager.pveDialogs.dinoSelectDialog.okButton.transform;
		highlight(okBtn);
		clickPointer.position = okBtn.transform.position + new Vector3(0.15f, -0.6f, -0.1f);
		while(true){
			if(cameraCtrl.getLastObject() == okBtn 
			   && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")){
				break;
			}
			yield return null;
		}
		hideItems(new Transform[]{clickPointer});
		unHighlight(new Transform[]{okBtn});

		// After the OK tap the coroutine yields every frame forever. Anything waiting on it with
		// yield return never resumes.
		yield return null;
		while(true) yield return null;
	}

	/// <summary>
	/// Marks the house at position ID 1 as damaged from DatabaseManager.now. It then skips the
	/// current cutscene, plays the follow-up cutscene and guides the player to the navigation bar's
	/// return button. Finally it writes PvE progress, advances tutorial progress, fades out and
	/// loads the SLG scene.
	/// </summary>
	private IEnumerator fromPve1_1ToTutorial4aSequence(){
		// Needs a house with positionID 1: List.Find returns null otherwise and the next line
		// throws. moveInLumberjackSequence asks the player to tap the house at this position ID,
		// and uses the towerRepairDialog buttons there.
		HouseDynamicInfoObject hio = dbManager.tribeInfo.houses.Find(x=>x.positionID == 1);
		hio.damaged = true;
		hio.startDamagedTime = DatabaseManager.now;
	
		yield return null;
		yield return StartCoroutine(dbManager.skipCurrentCutscene());
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Cutscene1-1-2"],
		                                                cameraCtrl.transform.position + new Vector3(0f, 0f, -4f)));
		CutsceneActor mayaActor = cutscenePlayer.actors["Maya"];
		mayaActor.transform.position = cameraCtrl.transform.position + new Vector3(-1.5f, -2.1f, -4f);

		enableBlocker();
		windowManager.showNaviBars();
		Transform exitBtn = windowManager.pveNaviBars.returnBtn.transform;
		highlight(exitBtn);
		instructionText.setText(dbManager.localeString("tutorial", "ins3-b-4"));
		clickPointer.position = exitBtn.transform.position + new Vector3(0.15f, -0.8f, -0.1f);
		// Unlike the other steps, the panel is placed 1.6 units left of the pointer.
		instructionPanel.position = clickPointer.position + Vector3.left * 1.6f;
		while(true){
			if(cameraCtrl.getLastObject() == exitBtn 
			   && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")){
				break;
			}
			yield return null;
		}
		hideItems(new Transform[]{clickPointer, instructionPanel});
		unHighlight(new Transform[]{exitBtn});

		yield return null;
		// Progress is written before the fade and the scene load, so it is already set when the
		// SLG scene is requested.
		dbManager.tribeInfo.pveProgress[1] = 0;
		missionCenter.upgradeTutorialProgress();
		yield return StartCoroutine(cameraCtrl.fadeOut());
		LoadingScreen.loadNextScene("SLG");
		// The 10-second wait keeps the coroutine from returning right after the load request.
		// Unity stops it earlier if this object is destroyed.
		yield return new WaitForSeconds(10f);
	}

	/// <summary>
	/// Opens in the tribe scene with the camera at (-1, 2). It runs tribalLevelUp twice, pans out
	/// and back, then spawns Keen, Maya and Stone villagers. Next it has the player open the tower
	/// at position 1 and turn down the yes/no prompt. Finally it pans to x -19.6, lets new people
	/// move in, and waits until one is dragged into the gathering camp.
	/// </summary>
	private IEnumerator moveInLumberjackSequence(){
		DayNight dayNight = tribalManager.background.GetComponent<DayNight>();
		// startingPos is reassigned to x -4 and then x -19.6 as the camera target for later steps.
		Vector3 startingPos = new Vector3(-1f, 2f, 0f);
		cameraCtrl.moveTo(new Vector2(-1f, 2f), true);
		windowManager.hideNaviBars();
		// Resets the bloody sky animation here; it is started once the tower dialog opens.
		dayNight.resetBloodySkyAnim();

		yield return null;
		yield return StartCoroutine(tribalLevelUp());
		yield return StartCoroutine(tribalLevelUp());
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial4-a-1"], 
		                                                cameraCtrl.transform.position + new Vector3(0f, 0.1f, -4f)));
		CutsceneActor mayaActor = cutscenePlayer.actors["Maya"];
		// A localScale x of -1 mirrors the actor horizontally. Stone below is mirrored the same
		// way.
		mayaActor.transform.position = cameraCtrl.transform.position + new Vector3(1.5f, -2f, -4f);
		mayaActor.transform.localScale = new Vector3(-1f, 1f, 1f);

		CutsceneActor stoneActor = cutscenePlayer.actors["Stone"];
		stoneActor.transform.position = cameraCtrl.transform.position + new Vector3(2f, -2f, -4f);
		stoneActor.transform.localScale = new Vector3(-1f, 1f, 1f);

		yield return StartCoroutine(moveCameraTo(new Vector3(-12f, 2f, 0f), 3f));
		enableBlocker();

		yield return new WaitForSeconds(0.4f);
		yield return StartCoroutine(moveCameraTo(startingPos, 3f));
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial4-a-2"],
		                                                cameraCtrl.transform.position + new Vector3(0f, 0.1f, -4f)));

		//create keen, maya, stone
		SLGpeople keen = (Instantiate(Resources.Load<Transform>("Tribe/HOC_keen"), 
		                              new Vector3(-2.5f, 0f, -4f), Quaternion.identity) as Transform).Find("SLGPeople").GetComponent<SLGpeople>();
		// Each prefab root is instantiated, and its child named SLGPeople supplies the SLGpeople
		// component. That component is initialized with the Villager on the root. The root
		// (transform.parent) is what is later highlighted and destroyed.
		keen.initialize(keen.transform.parent.GetComponent<Villager>(), tribalManager);
		keen.slgWalker.setTarget(-5.5f, 1);
		keen.slgDrager.dragLock = true;
		
		SLGpeople maya = (Instantiate(Resources.Load<Transform>("Tribe/Tutorial_maya"),
		                              new Vector3(0.5f, 0f, -4f), Quaternion.identity) as Transform).Find("SLGPeople").GetComponent<SLGpeople>();
		maya.initialize(maya.transform.parent.GetComponent<Villager>(), tribalManager);
		maya.slgWalker.setTarget(-2.5f, 1);
		maya.slgDrager.dragLock = true;
		
		SLGpeople stone = (Instantiate(Resources.Load<Transform>("Tribe/Tutorial_stone"),
		                               new Vector3(1f, 0f, -5.2f), Quaternion.identity) as Transform).Find("SLGPeople").GetComponent<SLGpeople>();
		stone.initialize(stone.transform.parent.GetComponent<Villager>(), tribalManager);
		// Stone gets no walk target, so it stays at x 1, mirrored, looping idle_village.
		stone.villager.transform.localScale = new Vector3(-1f, 1f, 1f);
		stone.villager.sAnim.state.SetAnimation(0, "idle_village", true);
		stone.slgDrager.dragLock = true;

		//move camera to lumberjack
		startingPos = new Vector3(-4f, 2f, 0f);
		yield return StartCoroutine(moveCameraTo(startingPos, 2f));

		Tower target = tribalManager.houseManager.getHouseByPositionID(1);
		cameraCtrl.showFilter(-5f);
		highlight(target.transform, -8f);
		highlight(maya.transform.parent, -8.2f);
		highlight(keen.transform.parent, -8.2f);
		instructionText.setText(dbManager.localeString("tutorial", "ins4-a-1"));
		// The pointer is placed at the camera target's x, not derived from the tower's position.
		// For example, startingPos.x -4 gives (-4, -0.4, -9).
		clickPointer.position = new Vector3(startingPos.x, -0.4f, -9f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
		// Any window being shown ends this wait, not only the tower's dialog.
		while(true){
			if(windowManager.isShowing()) break;
			yield return null;
		}
		unHighlight(new Transform[]{target.transform, maya.transform.parent, keen.transform.parent});
		hideItems(new Transform[]{clickPointer, instructionPanel});

		enableBlocker();
		yield return new WaitForSeconds(0.4f);

		dayNight.startBloodySkyAnim();
		// Keen and Maya villagers are removed once the window is open. Stone stays until the end
		// of this sequence.
		Destroy(keen.transform.parent.gameObject);
		Destroy(maya.transform.parent.gameObject);

		//2nd click 
		UIButton cancelBtn = windowManager.houseDialogs.towerRepairDialog.cancelButton;
		Transform infoButton = windowManager.houseDialogs.towerRepairDialog.infoButton.transform;
		// Shifts cancel and info 50 units along +z for the cutscene; both are shifted back right
		// after it.
		cancelBtn.transform.localPosition += Vector3.forward * 50f;
		infoButton.localPosition += Vector3.forward * 50f;

		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial4-a-3"],
		                                                cameraCtrl.transform.position + new Vector3(0f, 0.1f, -4f)));

		CutsceneActor keenActor = cutscenePlayer.actors["Keen"];
		keenActor.transform.position = cameraCtrl.transform.position + new Vector3(-1.5f, -2f, -4f);
		mayaActor.transform.position = cameraCtrl.transform.position + new Vector3(1.5f, -2f, -4f);
		cancelBtn.transform.localPosition += Vector3.back * 50f;
		infoButton.localPosition += Vector3.back * 50f;

		highlight(target.transform, -8f);
		highlight(mayaActor.transform, -8.1f);
		highlight(keenActor.transform, -8.1f);
		instructionText.setText(dbManager.localeString("tutorial", "ins4-a-2"));
		clickPointer.position = new Vector3(startingPos.x, -0.4f, -9f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
		// The tap must land on the SLGTower(Clone) child; a tap on the tower root object does not
		// match.
		Transform slgTower = target.transform.Find("SLGTower(Clone)");
		while(true){
			if(cameraCtrl.getLastObject() == slgTower 
			   && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")){
				break;
			}
			yield return null;
		}
		unHighlight(new Transform[]{target.transform, keenActor.transform, mayaActor.transform});
		hideItems(new Transform[]{clickPointer, instructionPanel});

		//start to click yesno dialog
		YesNoDialog comfirmDlg = GameObject.Find("YesNoDialog(Clone)").GetComponent<YesNoDialog>();
		// GameObject.Find only returns active objects, so the yes/no dialog opened by the tower
		// tap must be active by now, or this line throws.
		Transform noButton = comfirmDlg.transform.Find("NoButton");
		enableBlocker(-9.2f);
		highlight(noButton, -9.3f);
		// The following loop waits for the dialog to report hiding rather than for a tap on No.
		// Any way of closing it ends the step.
		clickPointer.position = noButton.transform.position + new Vector3(0.5f, -0.6f, -0.1f);

		while(!comfirmDlg.isHiding()) yield return null;
		unHighlight(new Transform[]{noButton});
		hideItems(new Transform[]{clickPointer});

		enableBlocker();
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial4-a-4"],
		                                                cameraCtrl.transform.position + new Vector3(0f, 0.1f, -4f)));
		comfirmDlg.no(gameObject);


		//clicking back button
		highlight(cancelBtn.transform);
		clickPointer.position = cancelBtn.transform.position + new Vector3(-0.15f, 0.8f, -0.1f);
		// The pointer is flipped 180 degrees and placed 0.8 above the cancel button. Its rotation
		// is reset to identity after the step so later pointers are upright.
		clickPointer.localRotation = Quaternion.Euler(0f, 0f, 180f);
		while(true){
			// Ends once no window is showing, i.e. when the repair dialog has been closed.
			if(!windowManager.isShowing()) break;
			yield return null;
		}
		unHighlight(new Transform[]{cancelBtn.transform});
		hideItems(new Transform[]{clickPointer});
		clickPointer.localRotation = Quaternion.identity;

		//move camera to show 4 vegetarian
		windowManager.hideNaviBars();
		// Move-in stays paused during the pan and cutscene. It is resumed with parameters (5, 0,
		// 0.1) and reset after the drag step.
		slgPeopleManager.pauseMoveInPeople();
		startingPos = new Vector3(-19.6f, 2f, 0f);
		keenActor.transform.position = startingPos + new Vector3(-1.5f, -2f, -4f);
		mayaActor.transform.position = startingPos + new Vector3(1.5f, -2f, -4f);
		yield return StartCoroutine(moveCameraTo(startingPos, 2f));

		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial4-a-5"],
		                                                cameraCtrl.transform.position + new Vector3(0f, 0.1f, -4f)));

		keenActor.transform.position = cameraCtrl.transform.position + new Vector3(-1.5f, -2f, -4f);
		mayaActor.transform.position = cameraCtrl.transform.position + new Vector3(1.5f, -2f, -4f);

		//start generating new people
		cameraCtrl.mouseLock = true;
		enableBlocker();
		// The blocker moves to z -2.05 for the drag step.
		blocker.position = new Vector3(0f, 0f, -2.05f);
		slgPeopleManager.setMoveInPeopleParameters(5f, 0f, 0.1f);
		slgPeopleManager.resumeMoveInPeople();
		yield return new WaitForSeconds(5.5f);

		cameraCtrl.mouseLock = false;
		yield return new WaitForSeconds(0.6f);

		disableBlocker();
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial4-a-6"],
		                           cameraCtrl.transform.position + new Vector3(0f, 0.1f, -4f)));
		keenActor.transform.position = cameraCtrl.transform.position + new Vector3(-1.5f, -2f, -4f);
		mayaActor.transform.position = cameraCtrl.transform.position + new Vector3(-2f, -2f, -4f);

		((UIEventListener)blocker.GetComponent("UIEventListener")).OnDragStartDelegateList -= UIEventListener.blockDragEvent;

		// Until the camp holds someone, blockDragEvent is off the blocker's drag-start list
		// (removed above) and is added back after the loop. The remove and add must stay paired.
		GatheringCamp gatheringCamp = tribalManager.houseManager.gatheringCamp;

		//drag maya to hut
		Villager targetVillager = null;
		// Each frame re-enables the blocker. The drag pointer is placed at (-17.6, -0.2, -9) only
		// while a new villager exists and has a dialog bubble; otherwise it is hidden. The loop
		// ends when the camp holds at least one person.
		while(true){
			enableBlocker();
			targetVillager = slgPeopleManager.newPeople;
			if(targetVillager == null || (targetVillager != null && targetVillager.slgPeople.slgTalker.currentDialogBubble == null)){
				hideItems(new Transform[]{dragPointerD});
			}else{
				dragPointerD.position = new Vector3(-17.6f, -0.2f, -9f);
			}
			if(gatheringCamp.peopleInHouse.Count > 0) break;
			yield return null;
		}
		((UIEventListener)blocker.GetComponent("UIEventListener")).OnDragStartDelegateList += UIEventListener.blockDragEvent;
		yield return new WaitForSeconds(1f);

		//restore moveinperople settings, reset generating people timer
		slgPeopleManager.resetMoveInPeopleParameters();

		//remove stone
		Destroy(stone.transform.parent.gameObject);

		// After one more frame, move-in is paused again, leaving the reset parameters in place for
		// the next sequence.
		yield return null;
		slgPeopleManager.pauseMoveInPeople();
	}

	/// <summary>
	/// Spawns Stone, makes sure the Maya and Keen actors exist, and places them near x -19.6. It
	/// plays a cutscene and lets people move in with (5, 0, 1). It waits until the gathering camp
	/// holds two people, then resets move-in, plays another cutscene and moves the actors and
	/// camera to x 18.
	/// </summary>
	private IEnumerator moveInMinerSequence(){
		//create stone
		SLGpeople stone = (Instantiate(Resources.Load<Transform>("Tribe/Tutorial_stone"),
		                               new Vector3(1f, 0f, -5.2f), Quaternion.identity) as Transform).Find("SLGPeople").GetComponent<SLGpeople>();
		stone.initialize(stone.transform.parent.GetComponent<Villager>(), tribalManager);
		stone.villager.transform.localScale = new Vector3(-1f, 1f, 1f);
		stone.villager.sAnim.state.SetAnimation(0, "idle_village", true);
		stone.slgDrager.dragLock = true;

		//moving to maya's hut
		windowManager.hideNaviBars();
		Vector3 startingPos = new Vector3(-19.6f, 2f, 0f);
		// An actor is loaded and set to loop idle_village only if the player does not already hold
		// it, so this sequence runs whether or not earlier ones loaded it.
		if(!cutscenePlayer.actors.ContainsKey("Maya")){
			cutscenePlayer.loadCutsceneActor("Maya");
			cutscenePlayer.actors["Maya"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
		}
		// The actor must be a CutsceneNPC: the as-cast yields null otherwise, and calling stay()
		// throws.
		CutsceneActor mayaActor = cutscenePlayer.actors["Maya"];
		mayaActor.transform.position = startingPos + new Vector3(-2f, -2f, -4f);
		(mayaActor as CutsceneNPC).stay();

		if(!cutscenePlayer.actors.ContainsKey("Keen")){
			cutscenePlayer.loadCutsceneActor("Keen");
			cutscenePlayer.actors["Keen"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
		}
		CutsceneActor keenActor = cutscenePlayer.actors["Keen"];
		keenActor.transform.position = startingPos + new Vector3(-1.5f, -2f, -4f);
		(keenActor as CutsceneNPC).stay();

		yield return null;
		yield return StartCoroutine(moveCameraTo(startingPos));

		slgPeopleManager.pauseMoveInPeople();
		cameraCtrl.mouseLock = true;
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial4-b-1"],
		                                                startingPos + new Vector3(0f, 0.1f, -4f)));

		keenActor.transform.position = cameraCtrl.transform.position + new Vector3(-1.5f, -2f, -4f);
		mayaActor.transform.position = cameraCtrl.transform.position + new Vector3(-2f, -2f, -4f);

		//start generating new people
		enableBlocker();
		// Same move-in settings as the lumberjack step except the third parameter, 1 instead of
		// 0.1.
		slgPeopleManager.setMoveInPeopleParameters(5f, 0f, 1f);
		slgPeopleManager.resumeMoveInPeople();
		yield return new WaitForSeconds(5.5f);

		cameraCtrl.mouseLock = false;
		yield return new WaitForSeconds(0.6f);
		blocker.position = new Vector3(0f, 0f, -2.05f);

		//drag again
		((UIEventListener)blocker.GetComponent("UIEventListener")).OnDragStartDelegateList -= UIEventListener.blockDragEvent;

		GatheringCamp gatheringCamp = tribalManager.houseManager.gatheringCamp;

		//drag maya to hut
		Villager targetVillager = null;
		while(true){
			enableBlocker();
			targetVillager = slgPeopleManager.newPeople;
			if(targetVillager == null || (targetVillager != null && targetVillager.slgPeople.slgTalker.currentDialogBubble == null)){
				hideItems(new Transform[]{dragPointerD});
			}else{
				dragPointerD.position = new Vector3(-17.6f, -0.2f, -9f);
			}
			// Count > 1 ends at two occupants. If the villager dragged in by
			// moveInLumberjackSequence is still there, that is the first newly dragged person.
			if(gatheringCamp.peopleInHouse.Count > 1) break;
			yield return null;
		}

		//restor moveInPeople parameters
		slgPeopleManager.resetMoveInPeopleParameters();
		((UIEventListener)blocker.GetComponent("UIEventListener")).OnDragStartDelegateList += UIEventListener.blockDragEvent;
		// mouseLock was cleared earlier, so the camera may have moved. It is re-centred on
		// startingPos before the cutscene.
		yield return StartCoroutine(moveCameraTo(startingPos));
		yield return new WaitForSeconds(0.1f);

		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial4-b-2"],
		                                                startingPos + new Vector3(0f, 0.1f, -4f)));

		//move maya out of the way
		startingPos = new Vector3(18f, 2f, 0f);
		// Maya and Keen are moved to x 18 and Maya is mirrored. This matches where
		// produceStoneSequence places them.
		mayaActor.transform.position = startingPos + new Vector3(1.5f, -2f, -4f);
		mayaActor.transform.localScale = new Vector3(-1f, 1f, 1f);
		keenActor.transform.position = startingPos + new Vector3(-1.5f, -2f, -4f);
		yield return StartCoroutine(moveCameraTo(startingPos));

		//remove stone
		Destroy(stone.transform.parent.gameObject);

		slgPeopleManager.pauseMoveInPeople();
		yield return null;
	}

	/// <summary>
	/// Spawns Stone, ensures the Maya and Keen actors exist at x 18, and has the player open the
	/// gathering camp. After a Keen talk bubble it makes sure a miner is producing and that
	/// production has finished. The player then acts on the first slot until production is no
	/// longer reported, and finally taps that slot's confirm collider.
	/// </summary>
	private IEnumerator produceStoneSequence(){
		//create stone
		SLGpeople stone = (Instantiate(Resources.Load<Transform>("Tribe/Tutorial_stone"),
		                               new Vector3(1f, 0f, -5.2f), Quaternion.identity) as Transform).Find("SLGPeople").GetComponent<SLGpeople>();
		stone.initialize(stone.transform.parent.GetComponent<Villager>(), tribalManager);
		stone.villager.transform.localScale = new Vector3(-1f, 1f, 1f);
		stone.villager.sAnim.state.SetAnimation(0, "idle_village", true);
		stone.slgDrager.dragLock = true;

		windowManager.hideNaviBars();
		Vector3 startingPos = new Vector3(18f, 2f, 0f);
		if(!cutscenePlayer.actors.ContainsKey("Maya")){
			cutscenePlayer.loadCutsceneActor("Maya");
			cutscenePlayer.actors["Maya"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
		}
		CutsceneActor mayaActor = cutscenePlayer.actors["Maya"];
		mayaActor.transform.position = startingPos + new Vector3(1.5f, -2f, -4f);
		mayaActor.transform.localScale = new Vector3(-1f, 1f, 1f);
		(mayaActor as CutsceneNPC).stay();

		if(!cutscenePlayer.actors.ContainsKey("Keen")){
			cutscenePlayer.loadCutsceneActor("Keen");
			cutscenePlayer.actors["Keen"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
		}
		CutsceneActor keenActor = cutscenePlayer.actors["Keen"];
		keenActor.transform.position = startingPos + new Vector3(-1.5f, -2f, -4f);
		(keenActor as CutsceneNPC).stay();

		cameraCtrl.moveTo(new Vector2(18f, 2f), true);
		enableBlocker();

		yield return null;

		GatheringCamp target = tribalManager.houseManager.gatheringCamp;
		cameraCtrl.showFilter(-5f);
		highlight(target.transform, -8f);
		highlight(keenActor.transform, -8.2f);
		highlight(mayaActor.transform, -8.2f);
		instructionText.setText(dbManager.localeString("tutorial", "ins4-c-1"));
		clickPointer.position = new Vector3(startingPos.x, -0.4f, -9f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
		while(true){
			// Any window being shown ends the wait, not only the gathering camp's dialog.
			if(windowManager.isShowing()) break;
			yield return null;
		}
		unHighlight(new Transform[]{target.transform, keenActor.transform, mayaActor.transform});
		hideItems(new Transform[]{clickPointer, instructionPanel});

		enableBlocker();
		yield return new WaitForSeconds(0.8f);
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString("tutorial", "ins4-c-2"), "keenHead")));

		//assign miner if not 
		long eta = getProduceFinishTime(People.Profession.miner);
		// A result of -1 runs putMinerToProductionSequence. The time is then read again, and only
		// a finish time later than DatabaseManager.now runs the speed-up sequence. For example,
		// now+300 speeds up, now-5 skips it, and a repeated -1 skips it too.
		if(eta == -1) yield return StartCoroutine(putMinerToProductionSequence());

		//speed up production if eta 
		eta = getProduceFinishTime(People.Profession.miner);
		if(eta > DatabaseManager.now) yield return StartCoroutine(speedupStoneProductionSequence());

		//2nd click 
		enableBlocker();
		// The first slot display of the produce dialog's edit page is used in both remaining
		// steps.
		Transform panel = windowManager.houseDialogs.produceHouseDialog.editPage.slotDisplays[0].transform;
		highlight(panel, -8f);
		instructionText.setText(dbManager.localeString("tutorial", "ins4-c-9"));
		clickPointer.position = panel.transform.position + new Vector3(0.15f, -1.8f, -1f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
		// Polls until getProduceFinishTime returns -1 again, i.e. the miner slot no longer reports
		// a finish time.
		while(true){
			eta = getProduceFinishTime(People.Profession.miner);
			if(eta == -1) break;
			yield return null;
		}
		unHighlight(new Transform[]{panel});
		hideItems(new Transform[]{clickPointer, instructionPanel});

		yield return new WaitForSeconds(1.6f);
		enableBlocker();

		//3rd click, point at panel
		highlight(panel, -8f);
		instructionText.setText(dbManager.localeString("tutorial", "ins4-c-10"));
		clickPointer.position = panel.transform.position + new Vector3(0.15f, -1.8f, -1f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
		// The final tap must hit the slot's confirmCollider; taps elsewhere on the highlighted
		// panel are ignored.
		Transform panelCollider = windowManager.houseDialogs.produceHouseDialog.editPage.slotDisplays[0].confirmCollider.transform;
		while(true){
			if(cameraCtrl.getLastObject() == panelCollider 
			   && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")){
				break;
			}
			yield return null;
		}
		unHighlight(new Transform[]{panel});
		hideItems(new Transform[]{clickPointer, instructionPanel});

		// Stone is spawned at the start of each of the three villager sequences and destroyed
		// before each ends, so only one exists at a time.
		Destroy(stone.transform.parent.gameObject);
		yield return null;
	}
}
