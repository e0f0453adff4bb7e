/*
 * Scripted tutorial steps for the village. They cover assigning a tower ability, harvesting a
 * tower's coins, placing a first dino in a zoo, and leading the player toward the PVE scene. Each
 * coroutine stages the "Stone" cutscene actor and plays cutscenes from dbManager.cutscenes. It
 * then repeats one pattern: set instructionText, place clickPointer and instructionPanel,
 * highlight a target, and poll a condition once per frame. That condition is a window opening or
 * closing, the camera controller's last tapped object and event, or a trigger. The coroutine then
 * unhighlights and hides the pointer and panel. gotoPvE1_1Sequence picks which PVE-related
 * sequence runs from the active scene name and dbManager.tribeInfo.pveProgress[0].
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public partial class TutorialTutor : MonoBehaviour
{
	/// <summary>
	/// Leads the player through opening the tower at position 1 and switching its edit page to the
	/// ability view. The player then drags a villager until a slot shows an ability icon, and
	/// finally closes the dialog. No wait loop has a timeout, so an unmet condition leaves the
	/// coroutine suspended on that step.
	/// </summary>
	IEnumerator setTowerAbilitySequence()
	{
		yield return null;
		
		windowManager.hideNaviBars();

		// Step 1Focus camera to the first uninstall tower.
		float cameraPosX = HouseManager.getPositionX(1) + 1f;
		// startingPos keeps y at 0 and serves as the base for later offsets, such as (0, 2.1, -4)
		// for the cutscene origin. The camera itself is sent to y 2.
		Vector3 startingPos = new Vector3(cameraPosX, 0, 0);
		cameraCtrl.moveTo(new Vector2(startingPos.x, 2), true);

		// find first tower
		Tower target = tribalManager.houseManager.getHouseByPositionID(1);

		// The actor is loaded and given its looping "idle_village" animation only when it is not
		// already registered. Later sequences reuse the same entry in cutscenePlayer.actors.
		if (!cutscenePlayer.actors.ContainsKey ("Stone")) {
			cutscenePlayer.loadCutsceneActor ("Stone");
			cutscenePlayer.actors ["Stone"].GetComponent<Spine.Unity.SkeletonAnimation> ().state.SetAnimation (0, "idle_village", true);
		}
		CutsceneActor stone = cutscenePlayer.actors["Stone"];
		// The x scale of -1 mirrors the actor horizontally. The same position and scale are
		// written in every sequence here.
		stone.transform.position = new Vector3 (1f, 0f, -5.2f);
		stone.transform.localScale = new Vector3 (-1f, 1f, 1f);
		(stone as CutsceneNPC).stay ();
		// tower tap bubble hints
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes ["Tutorial2-c-1"], startingPos + new Vector3 (0f, 2.1f, -4f)));
		// Reapplied after the cutscene so the actor ends at the same spot and facing as before it,
		// whatever the cutscene did with it.
		stone.transform.position = new Vector3 (1f, 0f, -5.2f);
		stone.transform.localScale = new Vector3 (-1f, 1f, 1f);

		cameraCtrl.showFilter(-5);
		// The highlighted tower uses z -8, the filter uses -5, and the pointer uses -9, so each
		// layer sits at its own depth.
		highlight(target.transform, -8);
		
		instructionText.setText(dbManager.localeString("tutorial", "ins2-c-1"));
		clickPointer.position = new Vector3(startingPos.x, -0.4f, -9);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		// Any window showing ends this wait and is taken as the tower edit dialog having opened.
		// Which window opened is not checked.
		while (true)
		{
			if (windowManager.isShowing())
				break;
			yield return null;
		}
		enableBlocker(-7.9f);
		unHighlight(target.transform);
		hideItems(clickPointer, instructionPanel);

		// Keen tutorial dialogs:
		stone.gameObject.SetActive (false);
		yield return new WaitForSeconds(0.8f);
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString ("tutorial", "ins2-c-2"), "keenHead")));

		// find and show "item toggle button"
		Transform toggleBtn = windowManager.houseDialogs.towerEditDlg.towerEditPage.changeTypeBtn.transform;
		instructionText.setText(dbManager.localeString("tutorial", "ins2-c-3"));
		clickPointer.position = toggleBtn.position + new Vector3(0.15f, -0.6f, -3);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
		highlight(toggleBtn, -8);

		// wait for player change to object
		while (true)
		{
			// The camera controller records the last touched object and event name. A tap or a
			// press-end on the toggle button both count.
			if (cameraCtrl.getLastObject() == toggleBtn && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
				break;
			yield return null;
		}

		// show ability panel
		unHighlight(toggleBtn);
		hideItems(clickPointer, instructionPanel);

		yield return new WaitForSeconds(0.6f);
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString ("tutorial", "ins2-c-4"), "keenHead")));

		// Keen tutorial dialogs:
		stillPointer.position = new Vector3 (-7.2f, 2.05f, -9.5f);
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString ("tutorial", "ins2-c-5"), "keenHead")));
		stillPointer.position = new Vector3 (-7.1f, 1.56f, -9.5f);
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString ("tutorial", "ins2-c-6"), "keenHead")));
		stillPointer.position = new Vector3 (-7.88f, 1.62f, -9.5f);
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString ("tutorial", "ins2-c-7"), "keenHead")));
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString ("tutorial", "ins2-c-8"), "keenHead")));
		stillPointer.position = new Vector3 (-7.47f, 1.17f, -9.5f);
		// Flipped 180 degrees for the next two lines. The rotation is reset to identity before the
		// pointer is hidden, so later uses start upright.
		stillPointer.localRotation = Quaternion.Euler(0,0,180);
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString ("tutorial", "ins2-c-9"), "keenHead")));
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString ("tutorial", "ins2-c-10"), "keenHead")));
		stillPointer.localRotation = Quaternion.identity;
		hideItems (stillPointer);

		// find and show "item toggle button"
		instructionText.setText(dbManager.localeString("tutorial", "ins2-c-11"));
		// Same placement as the first toggle prompt: the pointer is offset (0.15, -0.6, -3) from
		// the button, and the panel sits 1.6 units to its right.
		clickPointer.position = toggleBtn.position + new Vector3(0.15f, -0.6f, -3);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
		highlight(toggleBtn, -8);

		// wait for player change to object
		while (true)
		{
			if (cameraCtrl.getLastObject() == toggleBtn && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
				break;
			yield return null;
		}
		// show drag item panel
		unHighlight(toggleBtn);
		hideItems(clickPointer, instructionPanel);
		
		// Tell user how inventory works.
		yield return new WaitForSeconds(0.6f);
		TowerEditPage towerEditPage = windowManager.houseDialogs.towerEditDlg.towerEditPage;
		instructionText.setText(dbManager.localeString("tutorial", "ins2-c-12"));
		// Reaches the first entry under "Content" in the people-in-tower list. children[0]
		// requires at least one entry, otherwise this throws.
		Transform startDragArea =towerEditPage.peopleInTowerScrollAdder.transform.Find ("Content").GetComponent<UIComponent> ().children[0].GetComponent<PeopleInTowerDisplay>().infoDisplay.simpleVillagerEventListener.transform;
		highlight(startDragArea, -8);
		// Runs every frame until some slot shows an ability icon. While a drag is in progress, the
		// pointer and panel are hidden. Otherwise they are re-placed relative to the dialog's
		// parent, so they follow it if it moves.
		while (true)
		{
			if (isTowerAbilityChanged())
				break;
			if (towerEditPage.isDragging)
				hideItems(dragPointerA, instructionPanel);
			else
			{
				dragPointerA.position = towerEditPage.transform.parent.position + new Vector3(-1.6f,-0.8f,-4);
				instructionPanel.position = dragPointerA.position;
			}
			yield return null;
		}
		unHighlight(startDragArea);
		hideItems(dragPointerA, instructionPanel);

		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString ("tutorial", "ins2-c-13"), "keenHead")));
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Keen", dbManager.localeString ("tutorial", "ins2-c-14"), "keenHead")));
	
		// close dlg
		UIButton cancelBtn = windowManager.houseDialogs.towerEditDlg.transform.Find("ButtonCancel").GetComponent<UIButton>();
		highlight(cancelBtn.transform, -8);
		instructionText.setText(dbManager.localeString("tutorial", "ins2-c-15"));
		clickPointer.position = cancelBtn.transform.position + new Vector3(0.15f, -0.6f, -0.1f);
		// The panel goes to the left of the pointer here, unlike the other prompts, which place it
		// to the right.
		instructionPanel.position = clickPointer.position + Vector3.left * 1.6f;
		
		// Closing the dialog is detected as no window showing at all.
		while (true)
		{
			if (!windowManager.isShowing())
				break;
			yield return null;
		}
		unHighlight(cancelBtn.transform);
		hideItems(clickPointer, instructionPanel);
		
		windowManager.hideNaviBars();
		stone.gameObject.SetActive (true);

		yield return new WaitForSeconds(0.1f);
	}

	/// <summary>
	/// Returns true as soon as any slot display's ability icon has a sprite, and false for an empty
	/// slot list. It tests for a sprite being present, not for a change, so an icon already set
	/// when the dialog opens also satisfies it.
	/// </summary>
	bool isTowerAbilityChanged()
	{
		foreach (TowerSlotDisplay slotDisplay in windowManager.houseDialogs.towerEditDlg.towerEditPage.slotDisplays)
		{
			if (slotDisplay.abilityIcon.sprite != null)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Teaches coin harvesting. The player must tap the coin bubble above the tower at position 1.
	/// A trigger ends the wait, then the tutorial listeners are removed and a follow-up cutscene
	/// plays.
	/// </summary>
	IEnumerator collectCoinsSequence()
	{
		yield return null;
		
		windowManager.hideNaviBars();
		
		// Step 1Focus camera to the first tower.
		float cameraPosX = HouseManager.getPositionX(1) + 1f;
		Vector3 startingPos = new Vector3(cameraPosX, 0, 0);
		cameraCtrl.moveTo(new Vector2(startingPos.x, 2), true);
		
		// Move Keen to screen
		if (!cutscenePlayer.actors.ContainsKey ("Stone")) {
			cutscenePlayer.loadCutsceneActor ("Stone");
			cutscenePlayer.actors ["Stone"].GetComponent<Spine.Unity.SkeletonAnimation> ().state.SetAnimation (0, "idle_village", true);
		}
		CutsceneActor stone = cutscenePlayer.actors["Stone"];
		stone.transform.position = new Vector3 (1f, 0f, -5.2f);
		stone.transform.localScale = new Vector3 (-1f, 1f, 1f);
		(stone as CutsceneNPC).stay ();
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes ["Tutorial2-d-1"], startingPos + new Vector3 (0f, 2.1f, -4f)));
		stone.transform.position = new Vector3 (1f, 0f, -5.2f);
		stone.transform.localScale = new Vector3 (-1f, 1f, 1f);

		// Relies on the "Tutorial2-d-1" cutscene having registered a "Keen" actor, since the
		// indexer does not load it.
		CutsceneActor keen = cutscenePlayer.actors["Keen"];
		keen.transform.position = startingPos + new Vector3 (-2f, 0f, -4f);
		
		// find first tower and it's coin bubble.
		Tower target = tribalManager.houseManager.getHouseByPositionID(1);
		// The path names the instantiated tower child and its bubble. A missing bubble makes Find
		// return null and the GetComponent call below throw.
		Transform bubble = target.transform.Find("SLGTower(Clone)/HarvestCoinBubble");
		
		// setup triggers notifies player did some of interest event.
		CoroutineUtility.Trigger tapped = new CoroutineUtility.Trigger();
		UIEventListener uie = bubble.GetComponent<UIEventListener>();
		// The trigger and harvestBubbleTapped are attached to both tap and press-end. The same
		// four delegates must be removed after the wait, or later taps on the bubble keep calling
		// them.
		uie.OnTapDelegateList += tapped.turnOn;
		uie.OnTapDelegateList += harvestBubbleTapped;
		uie.OnPressEndDelegateList += tapped.turnOn;
		uie.OnPressEndDelegateList += harvestBubbleTapped;
		
		// tower tap bubble hints
		cameraCtrl.showFilter(-5);
		highlight(bubble, -8);
		// Keen is highlighted at -8.1, just in front of the bubble's -8.
		highlight(keen.transform, -8.1f);
	
		instructionText.setText(dbManager.localeString("tutorial", "ins2-d-1"));
		clickPointer.position = bubble.position + new Vector3(0, -1.2f, -0.1f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
		
		// wait for for player tap/pressend object.
		yield return StartCoroutine(tapped.wait());

		// after got the coin by player, do the Keen talks:
		unHighlight(bubble);
		unHighlight(keen.transform);
		hideItems(clickPointer, instructionPanel);
		cameraCtrl.hideFilter();
		disableBlocker();
		
		// release trigger and remove user operate when listen events
		uie.OnTapDelegateList -= tapped.turnOn;
		uie.OnTapDelegateList -= harvestBubbleTapped;
		uie.OnPressEndDelegateList -= tapped.turnOn;
		uie.OnPressEndDelegateList -= harvestBubbleTapped;
		
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes ["Tutorial2-d-2"], startingPos + new Vector3 (0f, 2.1f, -4f)));
		stone.transform.position = new Vector3 (1f, 0f, -5.2f);
		stone.transform.localScale = new Vector3 (-1f, 1f, 1f);
		
		yield return new WaitForSeconds(0.1f);
	}
	
	/// <summary>
	/// go is the bubble, whose parent carries the SLGTower. When current profit is below 1 (for
	/// example 0.4), it starts dbManager.harvestCoin for the tower id with 0 and an empty callback.
	/// At 1 or more (for example 3), it does nothing here.
	/// </summary>
	public void harvestBubbleTapped(GameObject go)
	{
		SLGTower tower = go.transform.parent.GetComponent<SLGTower>();
		float profit = tower.getCurrentProfit();
		if (profit < 1)
			StartCoroutine(dbManager.harvestCoin(tower.tower.id, 0, x => { }));
	}

	/// <summary>
	/// Guides the player to accept a guide mission by tapping the zoo at position 1. A temporary
	/// Maya villager is dropped nearby and a delayed pointer hint is shown on the mission guide
	/// bar. The player is then led to pick a dino in the zoo dialog and close it.
	/// </summary>
	IEnumerator putFirstDinoIntoZooSequence()
	{
		yield return null;

		// Navigation bars are shown as a whole, then four sub-bars are hidden again, leaving only
		// the rest plus eventBtn visible.
		windowManager.showNaviBars();
		windowManager.naviBars.slgSliderPanel.hide ();
		windowManager.naviBars.eventNaviBar.hide();
		windowManager.naviBars.chatNaviBar.hide();
		windowManager.naviBars.storeNaviBar.hide();
		eventBtn.show ();
		
		// Add Keen
		if (!cutscenePlayer.actors.ContainsKey ("Stone")) {
			cutscenePlayer.loadCutsceneActor ("Stone");
			cutscenePlayer.actors ["Stone"].GetComponent<Spine.Unity.SkeletonAnimation> ().state.SetAnimation (0, "idle_village", true);
		}
		CutsceneActor stone = cutscenePlayer.actors["Stone"];
		stone.transform.position = new Vector3 (1f, 0f, -5.2f);
		stone.transform.localScale = new Vector3 (-1f, 1f, 1f);
		(stone as CutsceneNPC).stay ();

		// prepare to collect snake exp
		UIEventListener uie = tribalManager.houseManager.totem.transform.Find("SLGTotem(Clone)").GetComponent<UIEventListener>();
		// Clear removes every handler on the totem, dino lab and all zoos, not only tutorial ones.
		// Nothing in this sequence restores the totem or lab handlers.
		uie.OnTapDelegateList.Clear();
		uie.OnPressEndDelegateList.Clear();
		
		// cancel all lab tap, or it'll be confused with zoo
		uie = tribalManager.zooManager.dinoLab.GetComponent<UIEventListener>();
		uie.OnTapDelegateList.Clear();
		uie.OnPressEndDelegateList.Clear();
		// Moves the lab's "Maya" child 50 units along z.
		tribalManager.zooManager.dinoLab.transform.Find("Watchtower/Maya").localPosition += Vector3.forward * 50;
		
		foreach (Zoo zoo in tribalManager.zooManager.zoos)
		{
			uie = zoo.GetComponent<UIEventListener>();
			uie.OnTapDelegateList.Clear();
			uie.OnPressEndDelegateList.Clear();
		}
		// List.Find returns null when no zoo has positionID 1, which would make the next line
		// throw.
		Zoo targetZoo = tribalManager.zooManager.zoos.Find(x => x.positionID == 1);
		uie = targetZoo.GetComponent<UIEventListener>();
		// The target zoo's only handlers are now the mission trigger. They are swapped for
		// openZooDlg after the trigger fires.
		uie.OnTapDelegateList += acceptTutorialMission.turnOn;
		uie.OnPressEndDelegateList += acceptTutorialMission.turnOn;

		windowManager.houseDialogs.houseNaviBar.setSectionsBlock(
			HouseNaviBar.NaviBuildingSectionID.Postoffice,
			HouseNaviBar.NaviBuildingSectionID.Totem,
			HouseNaviBar.NaviBuildingSectionID.EvoWorkshop,
			HouseNaviBar.NaviBuildingSectionID.GatheringCamp,
			HouseNaviBar.NaviBuildingSectionID.Farmhouse,
			HouseNaviBar.NaviBuildingSectionID.Apiary,
			HouseNaviBar.NaviBuildingSectionID.Barrack,
			HouseNaviBar.NaviBuildingSectionID.HealingShrine,
			HouseNaviBar.NaviBuildingSectionID.Zoo,
			HouseNaviBar.NaviBuildingSectionID.DinoLab);

		// add a swap Dino net mission
		missionCenter.insertGuideMission(1006);

		// show user mission guide bar and hint to finish it.
		MissionGuideBar bar = windowManager.naviBars.missionGuideBar;
		// The guide bar and position bar are shifted left by 0.68 and 0.9. The same amounts are
		// added back after the wait, so the pairs must stay matched or the bars drift on each run.
		bar.transform.position += Vector3.left * 0.68f;
		bar.show();
		PositionNaviBar posBar = windowManager.naviBars.positionNaviBar;
		posBar.transform.position += Vector3.left * 0.9f;
		posBar.show();
		
		// Step 1Focus camera to the zoo.
		float cameraPosX = ZooManager.getPositionX(1);
		Vector3 startingPos = new Vector3(cameraPosX, 2, 0);
		// drop maya
		SLGpeople maya;
		// Instantiates the tutorial Maya prefab at startingPos + (2, -2, -2) and takes its
		// "SLGPeople" child. The whole instance is destroyed once the mission is accepted.
		Transform mayaObj = (Instantiate(Resources.Load<Transform>("Tribe/Tutorial_maya"), startingPos + new Vector3(2,-2, -2), Quaternion.identity) as Transform).Find("SLGPeople");
		maya = mayaObj.GetComponent<SLGpeople>();
		maya.initialize(maya.transform.parent.GetComponent<Villager>(), tribalManager);
		maya.villager.transform.localScale =new Vector3 (-1f, 1f, 1f);
		maya.aiCtrl.setAI ("AIfadein", -1f);
		maya.aiCtrl.addAI ("AItutorialNPC", -1f, this);
		// Reset before the wait so an earlier turnOn cannot end the loop at once.
		acceptTutorialMission.reset();
		// Started by name because StopCoroutine with a string only stops coroutines started with
		// that same string.
		StartCoroutine("delayHintForGuideBarToMaya");
		
		// While any window is open, eventBtn and Stone are hidden. Otherwise the bar layout is
		// reapplied every frame, so it is restored after a window closes. The loop exits once the
		// mission trigger is on.
		while (true)
		{
			// deal with blocking
			if (windowManager.isShowing ()) {
				eventBtn.hide ();
				stone.gameObject.SetActive (false);
			} else {
				windowManager.naviBars.slgSliderPanel.hide ();
				windowManager.naviBars.eventNaviBar.hide ();
				windowManager.naviBars.chatNaviBar.hide ();
				windowManager.naviBars.storeNaviBar.hide ();
				if (bar.isHiding)
					bar.show ();
				posBar.show();
				eventBtn.show ();
				stone.gameObject.SetActive (true);
			}

			if (acceptTutorialMission.isOn())
				break;
			yield return null;
		}

		// move mission bar back
		windowManager.hideNaviBars();
		bar.transform.position += Vector3.right * 0.68f;
		bar.hide();
		posBar.transform.position += Vector3.right * 0.9f;
		posBar.hide();
		eventBtn.hide ();
		StopCoroutine("delayHintForGuideBarToMaya");
		
		// delayHintForGuideBarToMaya may have parented the pointer to the guide bar, so it is
		// moved back under the tutor before reuse.
		clickPointer.parent = transform;
		hideItems(clickPointer);
		
		yield return StartCoroutine(moveCameraTo(startingPos));

		// Player press maya, she is going out.
		yield return null;
		Destroy(maya.villager.gameObject);

		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes ["Tutorial3-a-1"], startingPos + new Vector3 (0f, 0.1f, -4f)));

		// From here on, tapping the zoo opens its dialog instead of firing the mission trigger.
		uie = targetZoo.GetComponent<UIEventListener>();
		uie.OnTapDelegateList.Clear();
		uie.OnTapDelegateList += targetZoo.openZooDlg;
		uie.OnPressEndDelegateList.Clear();
		uie.OnPressEndDelegateList += targetZoo.openZooDlg;
		
		cameraCtrl.showFilter(-5);
		highlight(targetZoo.transform, -8);

		CutsceneActor mayaActor = cutscenePlayer.actors["Maya"];
		mayaActor.transform.position = startingPos + new Vector3 (2f, -2f, 0f);
		stone.transform.position = new Vector3 (1f, 0f, -5.2f);
		stone.transform.localScale = new Vector3 (-1f, 1f, 1f);
		// Maya is highlighted at -9.2 so it sits in front of the zoo highlight at -8.
		highlight(mayaActor.transform, -9.2f);
		instructionText.setText(dbManager.localeString("tutorial", "ins3-a-1"));
		clickPointer.position = new Vector3(startingPos.x, -0.3f, -9.3f);
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
		
		while (true)
		{
			if (windowManager.isShowing())
				break;
			yield return null;
		}
		
		unHighlight(mayaActor.transform);
		unHighlight(targetZoo.transform);
		hideItems(clickPointer, instructionPanel);
		
		DinoListDialog dinoDlg = windowManager.dinoDialogs.dinoListDialog;
		// Takes the first dino entry in the list dialog and pushes its info button 50 units back
		// along z.
		Transform dinoIcon = dinoDlg.transform.Find("ScrollField").GetComponent<DinoListScrollAdder>().items[0];
		dinoIcon.Find("DinoInfoButton").localPosition += Vector3.back * 50;
		
		yield return new WaitForSeconds(0.4f);

		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes ["Tutorial3-a-2"], startingPos + new Vector3 (0f, 0.1f, -4f)));
		enableBlocker(-7.9f);
		
		Transform confirmBtn = dinoDlg.transform.Find("OKButton");
		highlight(dinoIcon, -8);
		highlight(confirmBtn, -8);
		
		// Each frame, the prompt switches between choosing a dino and pressing OK, based on
		// whether any dino is selected. The loop ends once the target zoo has a dino assigned.
		while (true)
		{
			if (dinoDlg.selectedDino.Count > 0)
			{
				instructionText.setText(dbManager.localeString("tutorial", "ins3-a-3"));
				clickPointer.position = confirmBtn.position + new Vector3(0.15f, -0.6f, -0.1f);
				instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
			}
			else
			{
				instructionText.setText(dbManager.localeString("tutorial", "ins3-a-2"));
				clickPointer.position = dinoIcon.position + new Vector3(0.15f, -1.1f, -0.1f);
				instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
			}
			
			if (targetZoo.dino != null)
				break;
			
			yield return null;
		}
		unHighlight(dinoIcon);
		unHighlight(confirmBtn);
		hideItems(clickPointer, instructionPanel);
		
		// close dlg
		UIButton cancelBtn = windowManager.houseDialogs.zooEditDlg.transform.Find("ButtonCancel").GetComponent<UIButton>();
		highlight(cancelBtn.transform, -8);
		instructionText.setText(dbManager.localeString("tutorial", "ins3-a-4"));
		clickPointer.position = cancelBtn.transform.position + new Vector3(0.15f, -0.6f, -0.1f);
		instructionPanel.position = clickPointer.position + Vector3.left * 1.6f;
		
		while (true)
		{
			if (!windowManager.isShowing())
				break;
			yield return null;
		}
		unHighlight(cancelBtn.transform);
		hideItems(clickPointer, instructionPanel);
		
		windowManager.hideNaviBars();
		yield return new WaitForSeconds(0.1f);
	}
	
	/// <summary>
	/// After 3 seconds, parents clickPointer to the mission guide bar. It then keeps the pointer at
	/// (1.4, -0.7, -0.1) from the bar while the bar is visible, and hides it otherwise. The loop
	/// never ends by itself and only stops through StopCoroutine with its name.
	/// </summary>
	IEnumerator delayHintForGuideBarToMaya()
	{
		yield return new WaitForSeconds(3f);
		
		MissionGuideBar mgb = windowManager.naviBars.missionGuideBar;
		clickPointer.parent = mgb.transform;
		
		while (true) {
			if (!mgb.isHiding)
				clickPointer.position = mgb.transform.position + new Vector3 (1.4f, -0.7f, -0.1f);
			else
				hideItems (clickPointer);

			yield return null;
		}
	}

	/// <summary>
	/// Outside the "PVE" scene, it leads the player there. Inside it with pveProgress[0] equal to
	/// 0, it starts stage 1-1. Any other progress value continues to the next tutorial part.
	/// </summary>
	IEnumerator gotoPvE1_1Sequence()
	{
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "PVE")
			yield return StartCoroutine(fromTutorial3bToPveSceneSequence());
		else if (dbManager.tribeInfo.pveProgress[0] == 0)
			yield return StartCoroutine(startPvE1_1Sequence());
		else
			yield return StartCoroutine(fromPve1_1ToTutorial4aSequence());
	}

	/// <summary>
	/// Focuses the zoo and plays a cutscene. It then opens the slider menu if needed and guides
	/// taps on the combat button and then the PVE button.
	/// </summary>
	IEnumerator fromTutorial3bToPveSceneSequence()
	{
		yield return null;
		
		// Step 1 Focus camera to the zoo
		float cameraPosX = ZooManager.getPositionX(1);
		Vector3 startingPos = new Vector3(cameraPosX, 0, 0);
		cameraCtrl.moveTo(startingPos + Vector3.up * 2.1f, true);
		
		windowManager.hideNaviBars();

		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes ["Tutorial3-b-1"], startingPos + new Vector3 (0f, 2.1f, -4f)));
		CutsceneActor Maya = cutscenePlayer.actors["Maya"];
		Maya.transform.position = startingPos + new Vector3 (2f, 0f, -4f);
		Maya.transform.localScale = new Vector3 (-1f, 1f, 1f);

		enableBlocker(-7.9f);
		windowManager.naviBars.slgSliderPanel.show();
		// Opens the slider menu only if it is closed, then waits until it stops moving so the
		// combat button's position is final before the pointer is placed.
		if (!windowManager.naviBars.slgSliderPanel.sliderPanel.isMenuOpen)
		{
			windowManager.naviBars.slgSliderPanel.sliderPanel.clickShowBtn(gameObject);
			while (true)
			{
				if (!windowManager.naviBars.slgSliderPanel.sliderPanel.isMenuMoving)
					break;
				
				yield return null;
			}
		}

		Transform combatBtn = windowManager.naviBars.slgSliderPanel.combatNaviBar.combatBtn.transform;
		highlight(combatBtn, -8);
		instructionText.setText(dbManager.localeString("tutorial", "ins3-b-1"));
		clickPointer.position = combatBtn.transform.position + new Vector3(0.15f, -0.8f, -0.1f); 
		instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

		while (true)
		{
			if (windowManager.isShowing())
				break;
			yield return null;
		}
		hideItems(instructionPanel, clickPointer);
		unHighlight(combatBtn);
		
		yield return new WaitForSeconds(0.6f);
		
		// highlight PVE button
		Transform pveBtn = windowManager.pvpDialogs.combatModeSelectDialog.pveBtn.transform;
		highlight(pveBtn, -8);
		clickPointer.position = pveBtn.transform.position + new Vector3(0.15f, -0.8f, -0.1f); 
		while (true)
		{
			// Same last-object check as the toggle button: either a tap or a press-end on the PVE
			// button counts.
			if (cameraCtrl.getLastObject() == pveBtn && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
				break;
			yield return null;
		}
		hideItems(clickPointer);
		unHighlight(pveBtn);

		// After the PVE tap, this coroutine never finishes. A caller yielding on it, such as
		// gotoPvE1_1Sequence, does not resume and only ends when its host is stopped or destroyed.
		while (true)
		{
			yield return null;
		}
	}	
}
