/*
 * Runs the tutorial steps for production, speedups, tower repair, tribe expansion and building the
 * first wall, each as a coroutine on this partial MonoBehaviour. Each step highlights a target,
 * places the shared pointer and instruction panel, then polls game state every frame until the
 * player has acted. The state it polls includes produce records, whether a window is open, the
 * camera controller's last object and event, and the tower count. getProduceFinishTime is the
 * shared probe that lets the loops tell "not started" (-1) from "running" (finish time after now)
 * and "finished". produceLumberSequence chains the lumberjack sub-sequences only when they are
 * still needed. Most later steps spawn a drag-locked stone villager and destroy it on exit.
 */
using UnityEngine;
using System.Collections;

public partial class TutorialTutor : MonoBehaviour
{
	/// <summary>
	/// Returns startProduceTime plus the configured produceTime of the first produce record, in
	/// dictionary order, whose worker has the given profession. For example, a start of 1000 and a
	/// produceTime of 60 give 1060. Callers compare this against DatabaseManager.now.
	/// </summary>
	long getProduceFinishTime (People.Profession profession)
	{
		foreach (ProduceData p in dbManager.tribeInfo.produceDataList.Values) {
			ProduceData production = p;
			People people = dbManager.tribeInfo.people.Find(x => (x.id == production.peopleID) && (x.profession == profession));

			if (people != null) {
				return production.startProduceTime + dbManager.produceSetting[production.produceID].produceTime;
			}
		}
		// -1 means no worker of this profession has a produce record. Callers read it as "not yet
		// placed" before production starts, and as "collected" once it has run.
		return -1;
	}

	IEnumerator putMinerToProductionSequence ()
	{
		// The blocker sits at -7.9. Highlighted items throughout this file use -8 to -8.2, which
		// is further along -z than the blocker.
		enableBlocker(-7.9f);
		Transform panel = windowManager.houseDialogs.produceHouseDialog.editPage.slotDisplays[0].transform;
		// The pointer is only a marker for the first talk bubble and is hidden right after it.
		stillPointer.position = panel.position + new Vector3(0.15f, -0.1f, -2f);

		// StartCoroutine is yielded, so the next step waits until the bubble has been dismissed.
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString("tutorial", "ins4-c-3"), "keenHead")));

		hideItems(new Transform[] {stillPointer});

		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString("tutorial", "ins4-c-4"), "keenHead")));

		ProduceEditPage produceEditPage = windowManager.houseDialogs.produceHouseDialog.editPage;
		instructionText.setText(dbManager.localeString("tutorial", "ins4-c-5"));

		// The first child of the scroll content is taken as the miner's card. The lumberjack step
		// uses index 1 on the same path.
		Transform startDragArea = produceEditPage.transform.Find("ScrollField/Content").GetComponent<UIComponent>().children[0].transform.Find("PeopleInfoDisplay(Clone)").GetComponent<PeopleInfoDisplay>().simpleVillagerEventListener.transform;

		highlight(startDragArea, -8f);

		// Ends once a miner has a produce record, which means the drag into the slot succeeded.
		// While a drag is in progress, the pointer and panel are hidden so they don't cover it.
		// Otherwise they are re-placed every frame relative to the dialog's parent.
		while (true) {
			long eta = getProduceFinishTime(People.Profession.miner);

			if (eta != -1) {
				break;
			}

			if (produceEditPage.isDragging) {
				hideItems(new Transform[] {dragPointerA, instructionPanel});
			} else {
				dragPointerA.position = produceEditPage.transform.parent.position + new Vector3(-1.6f, 0, -4);
				instructionPanel.position = dragPointerA.position;
			}
			yield return null;
		}

		unHighlight(new Transform[] {startDragArea});

		hideItems(new Transform[] {dragPointerA, instructionPanel});

		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString("tutorial", "ins4-c-6"), "keenHead")));
	}

	/// <summary>
	/// Waits for the miner's production to finish, usually through the speed-up button. A record
	/// that vanishes gives -1, which also passes the check whenever now is non-negative.
	/// </summary>
	IEnumerator speedupStoneProductionSequence ()
	{
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString("tutorial", "ins4-c-7"), "keenHead")));

		enableBlocker(-7.9f);
		Transform speedupBtn = windowManager.houseDialogs.produceHouseDialog.editPage.slotDisplays[0].speedUpBtn.transform;
		highlight(speedupBtn, -8);
		instructionText.setText(dbManager.localeString("tutorial", "ins4-c-8"));

		// The pointer goes just below the button, and the panel goes 1.6 units to the pointer's
		// right. The same layout is reused in the other click prompts.
		clickPointer.position = speedupBtn.position + new Vector3(0.15f, -0.6f, -0.1f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		while (true) {
			long eta = getProduceFinishTime(People.Profession.miner);

			if (eta <= DatabaseManager.now) {
				break;
			}
			yield return null;
		}

		hideItems(new Transform[] {clickPointer, instructionPanel});
		unHighlight(new Transform[] {speedupBtn});

		yield return null;
	}

	IEnumerator produceLumberSequence ()
	{
		// Yields one frame before checking whether a window is open.
		yield return null;
		Vector3 startingPos = new Vector3(18, 2, 0);
		// The gathering camp dialog is opened only when no window is showing. The 0.8 s wait gives
		// it time to appear before its slot displays are read.
		if (!windowManager.isShowing()) {
			cameraCtrl.moveTo(startingPos, true);
			windowManager.open("houseDialogs", tribalManager.houseManager.gatheringCamp);
			yield return new WaitForSeconds(0.8f);
		}

		enableBlocker(-7.9f);

		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString("tutorial", "ins4-d-1"), "keenHead")));

		// Branches on the lumberjack record. With -1, the drag sub-sequence runs first. After
		// re-reading, a finish time still in the future runs the speed-up sub-sequence. If the
		// production already ended, for example eta 1060 with now 1100, both are skipped.
		long eta = getProduceFinishTime(People.Profession.lumberjack);

		if (eta == -1) {
			yield return StartCoroutine(putLumberjackToProductionSequence());
		}

		eta = getProduceFinishTime(People.Profession.lumberjack);

		if (eta > DatabaseManager.now) {
			yield return StartCoroutine(speedupLumberProductionSequence());
		}

		// Re-enabled here because both sub-sequences may have been skipped.
		enableBlocker(-7.9f);
		Transform panel = windowManager.houseDialogs.produceHouseDialog.editPage.slotDisplays[0].transform;
		highlight(panel, -8);
		instructionText.setText(dbManager.localeString("tutorial", "ins4-d-4"));

		clickPointer.position = panel.position + new Vector3(0.15f, -1.8f, -1f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		// Waits until no lumberjack record remains. That is how collecting the finished slot shows
		// up in this loop.
		while (true) {
			eta = getProduceFinishTime(People.Profession.lumberjack);
			if (eta == -1) {
				break;
			}
			yield return null;
		}

		unHighlight(new Transform[] {panel});

		hideItems(new Transform[] {clickPointer, instructionPanel});

		yield return new WaitForSeconds(1.6f);
		enableBlocker(-7.9f);

		highlight(panel, -8);
		instructionText.setText(dbManager.localeString("tutorial", "ins4-d-5"));

		clickPointer.position = panel.position + new Vector3(0.15f, -1.8f, -1f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		// The second prompt on the same slot only ends when the camera controller reports a tap or
		// press-end on the slot's confirm collider.
		Transform panelCollider = windowManager.houseDialogs.produceHouseDialog.editPage.slotDisplays[0].confirmCollider.transform;
		while (true) {
			if (cameraCtrl.getLastObject() == panelCollider && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}
			yield return null;
		}

		unHighlight(new Transform[] {panel});

		hideItems(new Transform[] {clickPointer, instructionPanel});

		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString("tutorial", "ins4-d-6"), "keenHead")));

		// The cancel button is found by child name. The wait ends once no window is showing, so
		// closing the dialog by any means also ends it.
		UIButton cancelBtn = windowManager.houseDialogs.produceHouseDialog.transform.Find("ButtonCancel").GetComponent<UIButton>();
		highlight(cancelBtn.transform, -8f);
		clickPointer.position = cancelBtn.transform.position + new Vector3(0.15f, -0.6f, -0.1f);

		while (true) {
			if (!windowManager.isShowing()) {
				break;
			}
			yield return null;
		}

		unHighlight(new Transform[] {cancelBtn.transform});
		hideItems(new Transform[] {clickPointer});

		windowManager.hideNaviBars();

		yield return null;

		// Spawns a stone villager from the prefab, faces it left with a negative x scale, loops
		// its idle animation, and locks dragging. It is destroyed through its parent at the end of
		// this sequence.
		SLGpeople stone = (Object.Instantiate(Resources.Load<Transform>("Tribe/Tutorial_stone"), new Vector3(1, 0, -5.2f), Quaternion.identity) as Transform).Find("SLGPeople").GetComponent<SLGpeople>();
		stone.initialize(stone.transform.parent.GetComponent<Villager>(), tribalManager);
		stone.villager.transform.localScale = new Vector3(-1, 1, 1);
		stone.villager.sAnim.state.SetAnimation(0, "idle_village", true);
		stone.slgDrager.dragLock = true;

		windowManager.hideNaviBars();

		// Actors are loaded only if the cutscene player doesn't already hold them, so repeated
		// runs reuse the existing ones.
		if (!cutscenePlayer.actors.ContainsKey("Maya")) {
			cutscenePlayer.loadCutsceneActor("Maya");
			cutscenePlayer.actors["Maya"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
		}

		CutsceneActor mayaActor = cutscenePlayer.actors["Maya"];
		// The two actors stand 1.5 units either side of startingPos and 2 units below it, at z -4.
		mayaActor.transform.position = startingPos + new Vector3(1.5f, -2f, -4f);
		mayaActor.transform.localScale = new Vector3(-1, 1, 1);
		(mayaActor as CutsceneNPC).stay();

		if (!cutscenePlayer.actors.ContainsKey("Keen")) {
			cutscenePlayer.loadCutsceneActor("Keen");
			cutscenePlayer.actors["Keen"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
		}

		CutsceneActor keenActor = cutscenePlayer.actors["Keen"];
		keenActor.transform.position = startingPos + new Vector3(-1.5f, -2f, -4f);
		(keenActor as CutsceneNPC).stay();

		// Ends with the camera at (-4, 2, 0), the spot the repair, expansion and wall steps start
		// from.
		yield return StartCoroutine(moveCameraTo(new Vector3(-4, 2, 0)));

		yield return new WaitForSeconds(0.1f);

		Destroy(stone.transform.parent.gameObject);
	}

	IEnumerator putLumberjackToProductionSequence ()
	{
		enableBlocker(-7.9f);
		ProduceEditPage produceEditPage = windowManager.houseDialogs.produceHouseDialog.editPage;
		instructionText.setText(dbManager.localeString("tutorial", "ins4-d-2"));

		// Uses the second child of the scroll content, the lumberjack's card, on the same path the
		// miner step uses with index 0.
		Transform startDragArea = produceEditPage.transform.Find("ScrollField/Content").GetComponent<UIComponent>().children[1].transform.Find("PeopleInfoDisplay(Clone)").GetComponent<PeopleInfoDisplay>().simpleVillagerEventListener.transform;

		highlight(startDragArea, -8f);

		while (true) {
			long eta = getProduceFinishTime(People.Profession.lumberjack);

			if (eta != -1) {
				break;
			}

			if (produceEditPage.isDragging) {
				hideItems(new Transform[] {dragPointerE, instructionPanel});
			} else {
				// Unlike the miner step, this pointer sits at the dialog parent's x, and the panel
				// is offset 1 unit to its left.
				dragPointerE.position = produceEditPage.transform.parent.position + new Vector3(0, 0, -4);
				instructionPanel.position = dragPointerE.position + new Vector3(-1, 0, 0);
			}
			yield return null;
		}

		unHighlight(new Transform[] {startDragArea});

		hideItems(new Transform[] {dragPointerE, instructionPanel});
	}

	/// <summary>
	/// The lumberjack counterpart of the stone speed-up. It ends when the finish time is at or
	/// before now.
	/// </summary>
	IEnumerator speedupLumberProductionSequence ()
	{
		enableBlocker(-7.9f);
		Transform speedupBtn = windowManager.houseDialogs.produceHouseDialog.editPage.slotDisplays[0].speedUpBtn.transform;
		highlight(speedupBtn, -8);
		instructionText.setText(dbManager.localeString("tutorial", "ins4-d-3"));

		clickPointer.position = speedupBtn.position + new Vector3(0.15f, -0.6f, -0.1f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		while (true) {
			long eta = getProduceFinishTime(People.Profession.lumberjack);
			if (eta <= DatabaseManager.now) {
				break;
			}
			yield return null;
		}

		hideItems(new Transform[] {clickPointer, instructionPanel});
		unHighlight(new Transform[] {speedupBtn});

		yield return null;
	}

	/// <summary>
	/// The stone is spawned, as in the other steps, and destroyed once the repair dialog closes.
	/// </summary>
	IEnumerator repairArrowTowerSequence ()
	{
		SLGpeople stone = (Object.Instantiate(Resources.Load<Transform>("Tribe/Tutorial_stone"), new Vector3(1, 0, -5.2f), Quaternion.identity) as Transform).Find("SLGPeople").GetComponent<SLGpeople>();
		stone.initialize(stone.transform.parent.GetComponent<Villager>(), tribalManager);
		stone.villager.transform.localScale = new Vector3(-1, 1, 1);
		stone.villager.sAnim.state.SetAnimation(0, "idle_village", true);
		stone.slgDrager.dragLock = true;

		windowManager.hideNaviBars();

		// At first, startingPos places the actors around x 20. It is then reset to (-4, 2, 0), and
		// only its x is used for the pointer.
		Vector3 startingPos = new Vector3(20, 2, 0);
		if (!cutscenePlayer.actors.ContainsKey("Maya")) {
			cutscenePlayer.loadCutsceneActor("Maya");
			cutscenePlayer.actors["Maya"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
		}

		CutsceneActor mayaActor = cutscenePlayer.actors["Maya"];
		mayaActor.transform.position = startingPos + new Vector3(1.5f, -2f, -4f);
		mayaActor.transform.localScale = new Vector3(-1, 1, 1);
		(mayaActor as CutsceneNPC).stay();


		if (!cutscenePlayer.actors.ContainsKey("Keen")) {
			cutscenePlayer.loadCutsceneActor("Keen");
			cutscenePlayer.actors["Keen"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
		}
		CutsceneActor keenActor = cutscenePlayer.actors["Keen"];
		keenActor.transform.position = startingPos + new Vector3(-1.5f, -2f, -4f);
		(keenActor as CutsceneNPC).stay();

		startingPos = new Vector3(-4, 2, 0);
		cameraCtrl.moveTo(new Vector2(-4, 2), true);

		yield return null;

		// The cutscene plays just in front of the camera. Afterwards, both actors are re-anchored
		// either side of the camera's current position.
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial4-e-1"], cameraCtrl.transform.position + new Vector3(0, 0.1f, -4)));

		keenActor.transform.position = cameraCtrl.transform.position + new Vector3(-1.5f, -2f, -4f);
		mayaActor.transform.position = cameraCtrl.transform.position + new Vector3(1.5f, -2f, -4f);
		// The tower at position ID 1 is the repair target.
		Tower target = tribalManager.houseManager.getHouseByPositionID(1);

		cameraCtrl.showFilter (-5);
		highlight(target.transform, -8);
		highlight(mayaActor.transform, -8.2f);
		highlight(keenActor.transform, -8.2f);

		instructionText.setText(dbManager.localeString("tutorial", "ins4-e-1"));

		clickPointer.position = new Vector3(startingPos.x, -0.4f, -9f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		// The first prompt ends as soon as any window opens.
		while (true) {
			if (windowManager.isShowing()) {
				break;
			}
			yield return null;
		}

		unHighlight(new Transform[] { target.transform, mayaActor.transform, keenActor.transform});
		hideItems(new Transform[] {clickPointer, instructionPanel});

		enableBlocker(-7.9f);

		yield return new WaitForSeconds(0.6f);

		highlight(target.transform, -8);
		highlight(mayaActor.transform, -8.1f);
		highlight(keenActor.transform, -8.1f);
		instructionText.setText(dbManager.localeString("tutorial", "ins4-e-2"));

		clickPointer.position = new Vector3(startingPos.x, -0.4f, -9f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		Transform slgTower = target.transform.Find("SLGTower(Clone)");

		// Clears the last event so that an event recorded before this point cannot end the wait
		// below. Only a later tap or press-end on the tower's SLGTower child counts.
		cameraCtrl.clearLastEvent();
		while (true) {

			if (cameraCtrl.getLastObject() == slgTower && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}

			yield return null;
		}

		unHighlight(new Transform[] { target.transform, keenActor.transform, mayaActor.transform});
		hideItems(new Transform[] {clickPointer, instructionPanel});

		yield return new WaitForSeconds(1.2f);

		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial4-e-2"], cameraCtrl.transform.position + new Vector3(0, 0.1f, -4)));
		keenActor.transform.position = cameraCtrl.transform.position + new Vector3(-1.5f, -2f, -4f);
		mayaActor.transform.position = cameraCtrl.transform.position + new Vector3(1.5f, -2f, -4f);

		UIButton cancelBtn = windowManager.houseDialogs.towerRepairDialog.cancelButton;
		highlight(cancelBtn.transform, -8f);
		// The pointer is placed above the cancel button and turned 180 degrees. Its rotation is
		// reset after the wait so later uses of the shared pointer start upright.
		clickPointer.position = cancelBtn.transform.position + new Vector3(-0.15f, 0.8f, -0.1f);
		clickPointer.localRotation = Quaternion.Euler(0, 0, 180);

		while (true) {
			if (!windowManager.isShowing()) {
				break;
			}
			yield return null;
		}

		unHighlight(new Transform[] {cancelBtn.transform});
		hideItems(new Transform[] {clickPointer});
		clickPointer.localRotation = Quaternion.identity;

		windowManager.hideNaviBars();

		Destroy(stone.transform.parent.gameObject);

		yield return null;
	}

	IEnumerator expandTribeSequence ()
	{
		SLGpeople stone = (Object.Instantiate(Resources.Load<Transform>("Tribe/Tutorial_stone"), new Vector3(1, 0, -5.2f), Quaternion.identity) as Transform).Find("SLGPeople").GetComponent<SLGpeople>();
		stone.initialize(stone.transform.parent.GetComponent<Villager>(), tribalManager);
		stone.villager.transform.localScale = new Vector3(-1, 1, 1);
		stone.villager.sAnim.state.SetAnimation(0, "idle_village", true);
		stone.slgDrager.dragLock = true;
		windowManager.hideNaviBars();

		Vector3 startingPos = new Vector3(-4, 2, 0);

		cameraCtrl.moveTo(startingPos, true);

		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial4-f-1"], cameraCtrl.transform.position + new Vector3(0, 0.1f, -4)));

		// These actors are read straight from the dictionary, without the load-if-missing check
		// the earlier steps use.
		CutsceneActor keenActor = cutscenePlayer.actors["Keen"];
		keenActor.transform.position = cameraCtrl.transform.position + new Vector3(-1.5f, -2f, -4f);
		keenActor.transform.localScale = new Vector3(-1, 1, 1);

		CutsceneActor mayaActor = cutscenePlayer.actors["Maya"];
		mayaActor.transform.position = cameraCtrl.transform.position + new Vector3(1.5f, -2f, -4f);

		// The camera centres on the expand sign's x, with y and z forced to 2 and 0.
		startingPos = tribalManager.houseManager.expandSign.transform.position;
		startingPos.y = 2;
		startingPos.z = 0;
		yield return StartCoroutine(moveCameraTo(startingPos, 2));
		cameraCtrl.showFilter(-5);

		ExpandSign sign = tribalManager.houseManager.expandSign;
		// Moves the sign 7 units toward -z, in front of the filter shown at -5. The matching +7
		// after the loop puts it back.
		sign.transform.position += Vector3.back * 7;

		highlight(mayaActor.transform, -8.1f);
		highlight(keenActor.transform, -8.1f);

		instructionText.setText(dbManager.localeString("tutorial", "ins4-f-1"));

		clickPointer.position = new Vector3(startingPos.x, -0.4f, -9f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		// Expansion is detected by a second tower appearing in the house manager's list.
		while (true) {
			if (tribalManager.houseManager.towers.Count > 1) {
				break;
			}
			yield return null;
		}

		sign.transform.position += Vector3.forward * 7;

		unHighlight(new Transform[] { keenActor.transform, mayaActor.transform});
		hideItems(new Transform[] {clickPointer, instructionPanel});

		Transform postofficeRuin = GameObject.Find("Ruin(PostOffice(Clone))").transform;
		// The post office ruin shifts 3.4 units left. The wall step below moves the camera by the
		// same 3.4 units.
		postofficeRuin.transform.position += Vector3.left * 3.4f;

		yield return new WaitForSeconds(1);

		cameraCtrl.hideFilter();
		yield return StartCoroutine(moveCameraTo(new Vector3(-4, 2, 0), 2));
		enableBlocker(-7.9f);
		keenActor.transform.localScale = Vector3.one;
		// Keen plays the happy action during the bubble. setToEnd and stay then settle the actor
		// afterwards.
		keenActor.perform(new System.Collections.Generic.List<string> { "happy" });
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString("tutorial", "ins4-f-2"), string.Empty)));
		keenActor.setToEnd();
		(keenActor as CutsceneNPC).stay();

		Destroy(stone.transform.parent.gameObject);
	}

	IEnumerator buildFirstWallSequence ()
	{
		SLGpeople stone = (Object.Instantiate(Resources.Load<Transform>("Tribe/Tutorial_stone"), new Vector3(1, 0, -5.2f), Quaternion.identity) as Transform).Find("SLGPeople").GetComponent<SLGpeople>();
		stone.initialize(stone.transform.parent.GetComponent<Villager>(), tribalManager);
		stone.villager.transform.localScale = new Vector3(-1, 1, 1);
		stone.villager.sAnim.state.SetAnimation(0, "idle_village", true);
		stone.slgDrager.dragLock = true;

		windowManager.hideNaviBars();

		Vector3 startingPos = new Vector3(-4, 2, 0);

		cameraCtrl.moveTo(startingPos, true);

		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial4-g-1"], cameraCtrl.transform.position + new Vector3(0, 0.1f, -4)));

		// Spawns walking villager copies of the two characters. They walk toward x -8.9 and -5.9
		// and are locked against dragging.
		SLGpeople keen = (Object.Instantiate(Resources.Load<Transform>("Tribe/HOC_keen"), new Vector3(-5.5f, 0, -4), Quaternion.identity) as Transform).Find("SLGPeople").GetComponent<SLGpeople>();
		keen.initialize(keen.transform.parent.GetComponent<Villager>(), tribalManager);
		keen.slgWalker.setTarget(-8.9f, 1);
		keen.slgDrager.dragLock = true;

		SLGpeople maya = (Object.Instantiate(Resources.Load<Transform>("Tribe/Tutorial_maya"), new Vector3(-2.5f, 0, -4), Quaternion.identity) as Transform).Find("SLGPeople").GetComponent<SLGpeople>();
		maya.initialize(maya.transform.parent.GetComponent<Villager>(), tribalManager);
		maya.slgWalker.setTarget(-5.9f, 1);
		maya.slgDrager.dragLock = true;

		// Shifts the view 3.4 units left, to (-7.4, 2, 0), where the tower at position ID 2 is the
		// wall site.
		startingPos += Vector3.left * 3.4f;
		yield return StartCoroutine(moveCameraTo(startingPos, 1.6f));

		Tower targetSpace = tribalManager.houseManager.getHouseByPositionID(2);

		cameraCtrl.showFilter (-5);
		highlight(targetSpace.transform, -8);
		highlight(keen.transform.parent, -8.1f);
		highlight(maya.transform.parent, -8.1f);

		instructionText.setText(dbManager.localeString("tutorial", "ins4-g-1"));

		clickPointer.position = new Vector3(startingPos.x, -0.3f, -9f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		while (true) {
			if (windowManager.isShowing()) {
				break;
			}
			yield return null;
		}

		unHighlight(new Transform[] { keen.transform.parent, maya.transform.parent, targetSpace.transform});
		hideItems(new Transform[] {clickPointer, instructionPanel});

		enableBlocker(-7.9f);

		yield return new WaitForSeconds(0.4f);
		// The wall option's button inside the building chooser is found by path. The wait below
		// ends only on a tap or press-end on it.
		UIButton houseConstructBtn = windowManager.houseDialogs.chooseBuildingDlg.transform.Find("ChooseWall/Button").GetComponent<UIButton>();

		highlight(houseConstructBtn.transform, -8);

		instructionText.setText(dbManager.localeString("tutorial", "ins4-g-2"));

		clickPointer.position = houseConstructBtn.transform.position + new Vector3(0.7f, -0.48f, -0.1f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		while (true) {

			if (cameraCtrl.getLastObject() == houseConstructBtn.transform && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) {
				break;
			}

			yield return null;
		}

		unHighlight(new Transform[] {houseConstructBtn.transform});
		hideItems(new Transform[] {clickPointer, instructionPanel});
		windowManager.naviBars.hide();

		yield return null;


		// For the cutscene, Keen's villager is pushed 50 units along +z and Maya's villager is
		// destroyed. Keen is moved back afterwards and handed the fade-out AI with -1.
		keen.transform.parent.position += Vector3.forward * 50;
		Destroy(maya.transform.parent.gameObject);

		// The blocker is turned off before the cutscene plays.
		disableBlocker();
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial4-g-2"], startingPos + new Vector3(0, 0.1f, -4)));

		keen.transform.parent.position += Vector3.back * 50;
		keen.aiCtrl.setAI("AIfadeout", -1);

		// The tribe level-up runs to completion before the stone is removed.
		yield return StartCoroutine(tribalLevelUp());
		Destroy(stone.transform.parent.gameObject);
	}

}
