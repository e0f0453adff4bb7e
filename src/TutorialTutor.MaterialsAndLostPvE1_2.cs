/*
 * Tutorial coroutines for the partial TutorialTutor: one walks the player through assigning a
 * miner in the gathering camp's produce dialog, and the others steer the PvE stage 1-2 tutorial
 * according to the active and previous scene. Every step follows one pattern: highlight a target,
 * place clickPointer and instructionPanel next to it, then yield one frame at a time until a
 * condition holds (window state, production time, or the last object and event recorded by
 * cameraCtrl). The sequences share the tutor's clickPointer, instructionPanel, blocker and
 * acceptTutorialMission. Setup that changes shared UI, such as shifting positionNaviBar 0.9 units
 * left, is undone by the matching teardown at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class TutorialTutor : MonoBehaviour
{
	/// <summary>
	/// Runs in three phases. First it waits until the tutorial mission is accepted or the produce
	/// dialog appears. Next it waits until a miner's production has a finish time. Last it waits
	/// for the dialog to close, then restores the UI and removes the stone villager.
	/// </summary>
	private IEnumerator startProducingMaterialSequence()
	{
		// The stone prop is spawned here and destroyed through the same root at the end of this
		// sequence.
		Transform stoneRoot = UnityEngine.Object.Instantiate(Resources.Load<Transform>("Tribe/Tutorial_stone"), new Vector3(1f, 0f, -5.2f), Quaternion.identity) as Transform;
		SLGpeople stone = stoneRoot.Find("SLGPeople").GetComponent<SLGpeople>();
		// The Villager component sits on the parent of the SLGPeople child, which is the spawned
		// root.
		stone.initialize(stone.transform.parent.GetComponent<Villager>(), this.tribalManager);
		// A negative x scale mirrors the villager horizontally.
		stone.villager.transform.localScale = new Vector3(-1f, 1f, 1f);
		stone.villager.sAnim.state.SetAnimation(0, "idle_village", true);
		// dragLock stops the player from dragging the stone villager while the tutorial runs.
		stone.slgDrager.dragLock = true;
		this.windowManager.showNaviBars();
		// showNaviBars also brings up these three bars, so they are hidden right after it. The
		// loop below hides them again on every frame in which no window is open.
		this.windowManager.naviBars.eventNaviBar.hide();
		this.windowManager.naviBars.chatNaviBar.hide();
		this.windowManager.naviBars.storeNaviBar.hide();
		this.eventBtn.show();
		this.slgPeopleManager.resumeMoveInPeople();
		UIEventListener listener = this.tribalManager.houseManager.totem.transform.Find("SLGTotem(Clone)").GetComponent<UIEventListener>();
		// Clearing the tap and press-end delegates on the totem and the dino lab makes tapping
		// them do nothing. This method does not put the delegates back.
		listener.OnTapDelegateList.Clear();
		listener.OnPressEndDelegateList.Clear();
		listener = this.tribalManager.zooManager.dinoLab.GetComponent<UIEventListener>();
		listener.OnTapDelegateList.Clear();
		listener.OnPressEndDelegateList.Clear();
		this.windowManager.houseDialogs.houseNaviBar.setSectionsBlock(new HouseNaviBar.NaviBuildingSectionID[] { HouseNaviBar.NaviBuildingSectionID.Postoffice, HouseNaviBar.NaviBuildingSectionID.Totem, HouseNaviBar.NaviBuildingSectionID.EvoWorkshop, HouseNaviBar.NaviBuildingSectionID.Farmhouse, HouseNaviBar.NaviBuildingSectionID.Apiary, HouseNaviBar.NaviBuildingSectionID.Barrack, HouseNaviBar.NaviBuildingSectionID.HealingShrine, HouseNaviBar.NaviBuildingSectionID.DinoLab });
		UIButton salvageBtn = this.windowManager.houseDialogs.zooEditDlg.salvageBtn;
		// Greys out the salvage button and five main-menu buttons, with a 0.5 grey label. They are
		// not re-enabled in this method.
		UIButton.disableLabeledButton(salvageBtn, salvageBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));
		UIButton friendBtn = this.windowManager.menuDialogs.mainMenuDialog.transform.Find("FriendList").GetComponent<UIButton>();
		UIButton.disableLabeledButton(friendBtn, friendBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));
		UIButton dinoBtn = this.windowManager.menuDialogs.mainMenuDialog.transform.Find("DinoList").GetComponent<UIButton>();
		UIButton.disableLabeledButton(dinoBtn, dinoBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));
		UIButton shopBtn = this.windowManager.menuDialogs.mainMenuDialog.transform.Find("Shop").GetComponent<UIButton>();
		UIButton.disableLabeledButton(shopBtn, shopBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));
		UIButton dailyBonusBtn = this.windowManager.menuDialogs.mainMenuDialog.transform.Find("DailyBonus").GetComponent<UIButton>();
		UIButton.disableLabeledButton(dailyBonusBtn, dailyBonusBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));
		UIButton exchangeBtn = this.windowManager.menuDialogs.mainMenuDialog.transform.Find("Exchange").GetComponent<UIButton>();
		UIButton.disableLabeledButton(exchangeBtn, exchangeBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));
		CombatModeSelectDialog combatModeSelectDialog = this.windowManager.pvpDialogs.combatModeSelectDialog;
		// Set back to false during teardown, once the cancel step is done.
		combatModeSelectDialog.pveLock = true;
		this.missionCenter.insertGuideMission(0x3f7);
		MissionGuideBar missionGuideBar = this.windowManager.naviBars.missionGuideBar;
		missionGuideBar.show();
		PositionNaviBar positionNaviBar = this.windowManager.naviBars.positionNaviBar;
		// Teardown shifts the bar 0.9 right again. The two shifts must stay equal, or the bar
		// drifts each time the sequence runs.
		positionNaviBar.transform.position = positionNaviBar.transform.position + (Vector3.left * 0.9f);
		positionNaviBar.show();
		this.instructionText.setText(this.dbManager.localeString("tutorial", "ins4-h-1"));
		// The panel and pointer are parented to eventBtn while the player waits to accept the
		// mission. They are given back to the tutor's transform after the loop.
		this.instructionPanel.parent = this.eventBtn.transform;
		this.clickPointer.localRotation = Quaternion.Euler(0f, 0f, 180f);
		this.clickPointer.parent = this.eventBtn.transform;
		// The camera target is 2 units above the gathering camp.
		Vector3 startingPos = this.tribalManager.houseManager.gatheringCamp.transform.position + new Vector3(0f, 2f, 0f);
		// Resetting first stops an "on" state left over from earlier from ending the loop on its
		// first frame.
		this.acceptTutorialMission.reset();
		while (true)
		{
			// While any window is open, eventBtn, the stone and the pointers are hidden. Otherwise
			// they are shown again and repositioned every frame, so they follow eventBtn.
			if (this.windowManager.isShowing())
			{
				this.eventBtn.hide();
				stone.villager.gameObject.SetActive(false);
				this.hideItems(new Transform[] { this.instructionPanel, this.clickPointer });
			}
			else
			{
				this.windowManager.naviBars.eventNaviBar.hide();
				this.windowManager.naviBars.chatNaviBar.hide();
				this.windowManager.naviBars.storeNaviBar.hide();
				if (missionGuideBar.isHiding)
				{
					missionGuideBar.show();
				}
				positionNaviBar.show();
				this.eventBtn.show();
				stone.villager.gameObject.SetActive(true);
				// The pointer sits at eventBtn + (-0.15, 0.9, -0.3), and the panel sits 1.6 units
				// to the left of the pointer.
				this.clickPointer.position = this.eventBtn.transform.position + new Vector3(-0.15f, 0.9f, -0.3f);
				this.instructionPanel.position = this.clickPointer.position + (Vector3.left * 1.6f);
			}
			// There are two exits. Accepting the mission pans the camera and then opens the
			// gathering camp dialog. If the produce dialog is already showing, the loop ends
			// without moving the camera.
			if (this.acceptTutorialMission.isOn())
			{
				yield return base.StartCoroutine(this.moveCameraTo(startingPos));
				this.windowManager.open("houseDialogs", new object[] { this.tribalManager.houseManager.gatheringCamp });
				break;
			}
			else if (!this.windowManager.houseDialogs.produceHouseDialog.isHiding())
			{
				break;
			}
			else
			{
				yield return null;
			}
		}
		this.clickPointer.parent = base.transform;
		this.clickPointer.localRotation = Quaternion.identity;
		this.instructionPanel.parent = base.transform;
		this.hideItems(new Transform[] { this.instructionPanel, this.clickPointer });
		// The blocker depth is -7.9 and every highlight in this file uses -8, the same pair at
		// each step.
		this.enableBlocker(-7.9f);
		ProduceEditPage editPage = this.windowManager.houseDialogs.produceHouseDialog.editPage;
		this.instructionText.setText(this.dbManager.localeString("tutorial", "ins4-h-2"));
		// Takes the PeopleInfoDisplay of the first entry under ScrollField/Content. This requires
		// the list to have at least one child.
		Transform startDragArea = editPage.transform.Find("ScrollField/Content").GetComponent<UIComponent>().children[0].transform.Find("PeopleInfoDisplay(Clone)").GetComponent<PeopleInfoDisplay>().simpleVillagerEventListener.transform;
		this.highlight(startDragArea, -8f);
		// A finish time of -1 means no miner production has been set. The pointer is shown only
		// while the player is not dragging.
		while (this.getProduceFinishTime(People.Profession.miner) == (long)-1)
		{
			if (!editPage.isDragging)
			{
				this.dragPointerA.position = editPage.transform.parent.position + new Vector3(-1.6f, 0f, -4f);
				this.instructionPanel.position = this.dragPointerA.position;
			}
			else
			{
				this.hideItems(new Transform[] { this.dragPointerA, this.instructionPanel });
			}
			yield return null;
		}
		this.unHighlight(new Transform[] { startDragArea });
		this.hideItems(new Transform[] { this.dragPointerA, this.instructionPanel });
		// After production is set, the cancel button is highlighted and the coroutine waits until
		// no window is showing.
		UIButton cancelBtn = this.windowManager.houseDialogs.produceHouseDialog.transform.Find("ButtonCancel").GetComponent<UIButton>();
		this.highlight(cancelBtn.transform, -8f);
		this.clickPointer.position = cancelBtn.transform.position + new Vector3(0.15f, -0.6f, -0.1f);
		while (this.windowManager.isShowing())
		{
			yield return null;
		}
		this.unHighlight(new Transform[] { cancelBtn.transform });
		this.hideItems(new Transform[] { this.clickPointer });
		// Teardown reverses the setup: the bars are hidden, positionNaviBar is shifted back and
		// hidden, and pveLock is cleared.
		this.windowManager.hideNaviBars();
		missionGuideBar.hide();
		positionNaviBar.transform.position = positionNaviBar.transform.position + (Vector3.right * 0.9f);
		positionNaviBar.hide();
		this.eventBtn.hide();
		combatModeSelectDialog.pveLock = false;
		UnityEngine.Object.Destroy(stone.transform.parent.gameObject);
		// Pairs with resumeMoveInPeople in the setup.
		this.slgPeopleManager.pauseMoveInPeople();
		this.disableBlocker();
	}

	/// <summary>
	/// Chooses a branch from scene state. Outside the PVE scene it runs the SLG part. In PVE
	/// reached from some scene other than SLG, it returns to SLG. In PVE reached from SLG, it runs
	/// the losing stage sequence.
	/// </summary>
	private IEnumerator gotoPvE1_2AndLoseSequence()
	{
		if (SceneManager.GetActiveScene().name != "PVE")
		{
			yield return base.StartCoroutine(this.fromTutorial5aToPveSceneSequence());
		}
		else if (LoadingScreen.prvScene != "SLG")
		{
			yield return base.StartCoroutine(this.fromPve1_2ToTutorial5aSequence());
		}
		else
		{
			yield return base.StartCoroutine(this.startLosingPvE1_2Sequence());
		}
	}

	/// <summary>
	/// Repeats the SLG setup, but does not resume people movement or set pveLock. It also spawns a
	/// tutorial NPC. After the mission is accepted, it pans the camera, plays a cutscene, and then
	/// guides taps on the combat button and the PvE button.
	/// </summary>
	private IEnumerator fromTutorial5aToPveSceneSequence()
	{
		Transform stoneRoot = UnityEngine.Object.Instantiate(Resources.Load<Transform>("Tribe/Tutorial_stone"), new Vector3(1f, 0f, -5.2f), Quaternion.identity) as Transform;
		SLGpeople stone = stoneRoot.Find("SLGPeople").GetComponent<SLGpeople>();
		stone.initialize(stone.transform.parent.GetComponent<Villager>(), this.tribalManager);
		stone.villager.transform.localScale = new Vector3(-1f, 1f, 1f);
		stone.villager.sAnim.state.SetAnimation(0, "idle_village", true);
		stone.slgDrager.dragLock = true;
		this.windowManager.showNaviBars();
		this.windowManager.naviBars.eventNaviBar.hide();
		this.windowManager.naviBars.chatNaviBar.hide();
		this.windowManager.naviBars.storeNaviBar.hide();
		this.eventBtn.show();
		UIEventListener listener = this.tribalManager.houseManager.totem.transform.Find("SLGTotem(Clone)").GetComponent<UIEventListener>();
		listener.OnTapDelegateList.Clear();
		listener.OnPressEndDelegateList.Clear();
		listener = this.tribalManager.zooManager.dinoLab.GetComponent<UIEventListener>();
		listener.OnTapDelegateList.Clear();
		listener.OnPressEndDelegateList.Clear();
		this.windowManager.houseDialogs.houseNaviBar.setSectionsBlock(new HouseNaviBar.NaviBuildingSectionID[] { HouseNaviBar.NaviBuildingSectionID.Postoffice, HouseNaviBar.NaviBuildingSectionID.Totem, HouseNaviBar.NaviBuildingSectionID.EvoWorkshop, HouseNaviBar.NaviBuildingSectionID.Farmhouse, HouseNaviBar.NaviBuildingSectionID.Apiary, HouseNaviBar.NaviBuildingSectionID.Barrack, HouseNaviBar.NaviBuildingSectionID.HealingShrine, HouseNaviBar.NaviBuildingSectionID.DinoLab });
		UIButton salvageBtn = this.windowManager.houseDialogs.zooEditDlg.salvageBtn;
		UIButton.disableLabeledButton(salvageBtn, salvageBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));
		UIButton friendBtn = this.windowManager.menuDialogs.mainMenuDialog.transform.Find("FriendList").GetComponent<UIButton>();
		UIButton.disableLabeledButton(friendBtn, friendBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));
		UIButton dinoBtn = this.windowManager.menuDialogs.mainMenuDialog.transform.Find("DinoList").GetComponent<UIButton>();
		UIButton.disableLabeledButton(dinoBtn, dinoBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));
		UIButton shopBtn = this.windowManager.menuDialogs.mainMenuDialog.transform.Find("Shop").GetComponent<UIButton>();
		UIButton.disableLabeledButton(shopBtn, shopBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));
		UIButton dailyBonusBtn = this.windowManager.menuDialogs.mainMenuDialog.transform.Find("DailyBonus").GetComponent<UIButton>();
		UIButton.disableLabeledButton(dailyBonusBtn, dailyBonusBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));
		UIButton exchangeBtn = this.windowManager.menuDialogs.mainMenuDialog.transform.Find("Exchange").GetComponent<UIButton>();
		UIButton.disableLabeledButton(exchangeBtn, exchangeBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));
		this.missionCenter.insertGuideMission(0x3f8);
		MissionGuideBar missionGuideBar = this.windowManager.naviBars.missionGuideBar;
		missionGuideBar.show();
		PositionNaviBar positionNaviBar = this.windowManager.naviBars.positionNaviBar;
		positionNaviBar.transform.position = positionNaviBar.transform.position + (Vector3.left * 0.9f);
		positionNaviBar.show();
		// The NPC spawns at startingPos + (-1.5, -2, -2), which is (-16.5, 0, -2).
		Vector3 startingPos = new Vector3(-15f, 2f, 0f);
		Transform npcRoot = UnityEngine.Object.Instantiate(Resources.Load<Transform>("Tribe/Tutorial_john"), startingPos + new Vector3(-1.5f, -2f, -2f), Quaternion.identity) as Transform;
		SLGpeople tutorialNpc = npcRoot.Find("SLGPeople").GetComponent<SLGpeople>();
		tutorialNpc.initialize(tutorialNpc.transform.parent.GetComponent<Villager>(), this.tribalManager);
		// setAI installs the fade-in behaviour first, and addAI then adds the tutorial NPC
		// behaviour with this tutor as its argument.
		tutorialNpc.aiCtrl.setAI("AIfadein", -1f, new object[0]);
		tutorialNpc.aiCtrl.addAI("AItutorialNPC", -1f, new object[] { this });
		this.clickPointer.localRotation = Quaternion.Euler(0f, 0f, 180f);
		this.clickPointer.parent = this.eventBtn.transform;
		DinoListDialog dinoListDialog = this.windowManager.dinoDialogs.dinoListDialog;
		this.acceptTutorialMission.reset();
		while (true)
		{
			// The prompt shows only when no window is open and the dino list is hidden. Unlike the
			// first sequence, this loop positions no instructionPanel.
			if (!this.windowManager.isShowing() && dinoListDialog.isHiding())
			{
				this.windowManager.naviBars.eventNaviBar.hide();
				this.windowManager.naviBars.chatNaviBar.hide();
				this.windowManager.naviBars.storeNaviBar.hide();
				if (missionGuideBar.isHiding)
				{
					missionGuideBar.show();
				}
				positionNaviBar.show();
				this.eventBtn.show();
				stone.villager.gameObject.SetActive(true);
				this.clickPointer.position = this.eventBtn.transform.position + new Vector3(-0.15f, 0.9f, -0.3f);
			}
			else
			{
				this.eventBtn.hide();
				stone.villager.gameObject.SetActive(false);
				this.hideItems(new Transform[] { this.clickPointer });
			}
			// Accepting the mission is the only way out of this loop.
			if (this.acceptTutorialMission.isOn())
			{
				break;
			}
			else
			{
				yield return null;
			}
		}
		this.clickPointer.parent = base.transform;
		this.clickPointer.localRotation = Quaternion.identity;
		this.hideItems(new Transform[] { this.clickPointer });
		this.windowManager.hideNaviBars();
		missionGuideBar.hide();
		positionNaviBar.transform.position = positionNaviBar.transform.position + (Vector3.right * 0.9f);
		positionNaviBar.hide();
		this.eventBtn.hide();
		// The NPC is destroyed only after the camera reaches startingPos and before the cutscene
		// starts.
		yield return base.StartCoroutine(this.moveCameraTo(startingPos));
		UnityEngine.Object.Destroy(tutorialNpc.transform.parent.gameObject);
		yield return base.StartCoroutine(this.cutscenePlayer.play(this.dbManager.cutscenes["Tutorial5-a-1"], this.cameraCtrl.transform.position + new Vector3(0f, 0.1f, -4f)));
		// After the cutscene, the Maya actor is placed at camera + (1.5, -2, -4).
		this.cutscenePlayer.actors["Maya"].transform.position = this.cameraCtrl.transform.position + new Vector3(1.5f, -2f, -4f);
		this.enableBlocker(-7.9f);
		this.windowManager.naviBars.slgSliderPanel.show();
		// If the slider menu is closed, it is opened with the tutor as sender. The coroutine waits
		// until the menu stops moving, so combatBtn's position is final before the pointer is
		// placed.
		if (!this.windowManager.naviBars.slgSliderPanel.sliderPanel.isMenuOpen)
		{
			this.windowManager.naviBars.slgSliderPanel.sliderPanel.clickShowBtn(base.gameObject);
			while (this.windowManager.naviBars.slgSliderPanel.sliderPanel.isMenuMoving)
			{
				yield return null;
			}
		}
		Transform combatBtn = this.windowManager.naviBars.slgSliderPanel.combatNaviBar.combatBtn.transform;
		this.highlight(combatBtn, -8f);
		this.instructionText.setText(this.dbManager.localeString("tutorial", "ins5-a-1"));
		this.clickPointer.position = combatBtn.transform.position + new Vector3(0.15f, -0.8f, -0.1f);
		this.instructionPanel.position = this.clickPointer.position + (Vector3.right * 1.6f);
		// Waits for any window to open, which is expected to follow the combat button tap.
		while (!this.windowManager.isShowing())
		{
			yield return null;
		}
		this.hideItems(new Transform[] { this.instructionPanel, this.clickPointer });
		this.unHighlight(new Transform[] { combatBtn });
		// Waits 0.6 seconds before reading the dialog's pveBtn position.
		yield return new WaitForSeconds(0.6f);
		Transform pveBtn = this.windowManager.pvpDialogs.combatModeSelectDialog.pveBtn.transform;
		this.highlight(pveBtn, -8f);
		this.clickPointer.position = pveBtn.transform.position + new Vector3(0.15f, -0.8f, -0.1f);
		while (true)
		{
			// A tap counts when cameraCtrl's last object is the button and its last event is OnTap
			// or OnPressEnd.
			if (this.cameraCtrl.getLastObject() == pveBtn && (this.cameraCtrl.getLastEvent() == "OnTap" || this.cameraCtrl.getLastEvent() == "OnPressEnd"))
			{
				break;
			}
			else
			{
				yield return null;
			}
		}
		this.hideItems(new Transform[] { this.clickPointer });
		this.unHighlight(new Transform[] { pveBtn });
		// Yields every frame with no end, so the coroutine ends only when it is stopped or its
		// object is destroyed.
		while (true)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Runs in PVE after arriving from SLG. It guides taps on stage button 1 of the first map, then
	/// on Attack in the stage summary, then on OK in the dino select dialog.
	/// </summary>
	private IEnumerator startLosingPvE1_2Sequence()
	{
		this.enableBlocker(-7.9f);
		// Waits one frame before reading the scene's map buttons.
		yield return null;
		Transform stageBtn = PvEcaveScene.getRuntime().GetComponent<PvEcaveScene>().maps[0].buttons[1].transform;
		this.highlight(stageBtn, -8f);
		this.instructionText.setText(this.dbManager.localeString("tutorial", "ins5-a-2"));
		this.clickPointer.position = stageBtn.transform.position + new Vector3(0.15f, -0.8f, -0.1f);
		this.instructionPanel.position = this.clickPointer.position + (Vector3.right * 1.6f);
		while (true)
		{
			if (this.cameraCtrl.getLastObject() == stageBtn && (this.cameraCtrl.getLastEvent() == "OnTap" || this.cameraCtrl.getLastEvent() == "OnPressEnd"))
			{
				break;
			}
			else
			{
				yield return null;
			}
		}
		this.hideItems(new Transform[] { this.clickPointer, this.instructionPanel });
		this.unHighlight(new Transform[] { stageBtn });
		// The summary dialog is pushed 50 units forward during the cutscene and pulled back 50
		// afterwards, then opened for "1-2-1".
		this.windowManager.pveDialogs.pveStageSummaryDialog.transform.localPosition = this.windowManager.pveDialogs.pveStageSummaryDialog.transform.localPosition + (Vector3.forward * 50f);
		this.windowManager.pveDialogs.exit.turnOn();
		yield return base.StartCoroutine(this.cutscenePlayer.play(this.dbManager.cutscenes["Cutscene1-2-1"], this.cameraCtrl.transform.position + new Vector3(0f, 0f, -4f)));
		this.windowManager.pveDialogs.pveStageSummaryDialog.transform.localPosition = this.windowManager.pveDialogs.pveStageSummaryDialog.transform.localPosition + (Vector3.back * 50f);
		this.windowManager.open("pveDialogs", new object[] { PvEDialogs.PvEDialogEntry.stageSummary, "1-2-1" });
		yield return new WaitForSeconds(0.6f);
		Transform attackBtn = this.windowManager.pveDialogs.pveStageSummaryDialog.transform.Find("Attack");
		this.highlight(attackBtn, -8f);
		this.clickPointer.position = attackBtn.transform.position + new Vector3(0.15f, -0.6f, -0.1f);
		while (true)
		{
			if (this.cameraCtrl.getLastObject() == attackBtn && (this.cameraCtrl.getLastEvent() == "OnTap" || this.cameraCtrl.getLastEvent() == "OnPressEnd"))
			{
				break;
			}
			else
			{
				yield return null;
			}
		}
		this.hideItems(new Transform[] { this.clickPointer });
		this.unHighlight(new Transform[] { attackBtn });
		// Waits 0.4 seconds before highlighting the dino select OK button.
		yield return new WaitForSeconds(0.4f);
		Transform okButton = this.windowManager.pveDialogs.dinoSelectDialog.okButton.transform;
		this.highlight(okButton, -8f);
		this.clickPointer.position = okButton.transform.position + new Vector3(0.15f, -0.6f, -0.1f);
		while (true)
		{
			if (this.cameraCtrl.getLastObject() == okButton && (this.cameraCtrl.getLastEvent() == "OnTap" || this.cameraCtrl.getLastEvent() == "OnPressEnd"))
			{
				break;
			}
			else
			{
				yield return null;
			}
		}
		this.hideItems(new Transform[] { this.clickPointer });
		this.unHighlight(new Transform[] { okButton });
		yield return null;
		// Same endless wait as the end of the previous sequence.
		while (true)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Plays a cutscene, guides a tap on the PvE return button, advances tutorial progress, fades
	/// out, and loads the SLG scene.
	/// </summary>
	private IEnumerator fromPve1_2ToTutorial5aSequence()
	{
		yield return null;
		yield return base.StartCoroutine(this.cutscenePlayer.play(this.dbManager.cutscenes["Tutorial5-a-2"], this.cameraCtrl.transform.position + new Vector3(0f, 0f, -4f)));
		// The cutscene player is hidden, but its Maya actor is still positioned through it on the
		// next line.
		this.cutscenePlayer.hide();
		this.cutscenePlayer.actors["Maya"].transform.position = this.cameraCtrl.transform.position + new Vector3(1.5f, -2.1f, -4f);
		this.enableBlocker(-7.9f);
		UIScreenButton exitBtn = this.windowManager.pveNaviBars.returnBtn;
		// returnBtn is shown explicitly before it is highlighted.
		exitBtn.show();
		this.highlight(exitBtn.transform, -8f);
		this.instructionText.setText(this.dbManager.localeString("tutorial", "ins3-b-4"));
		this.clickPointer.position = exitBtn.transform.position + new Vector3(0.15f, -0.8f, -0.1f);
		this.instructionPanel.position = this.clickPointer.position + (Vector3.left * 1.6f);
		while (true)
		{
			if (this.cameraCtrl.getLastObject() == exitBtn.transform && (this.cameraCtrl.getLastEvent() == "OnTap" || this.cameraCtrl.getLastEvent() == "OnPressEnd"))
			{
				break;
			}
			else
			{
				yield return null;
			}
		}
		this.hideItems(new Transform[] { this.clickPointer, this.instructionPanel });
		this.unHighlight(new Transform[] { exitBtn.transform });
		yield return null;
		// Progress is advanced before the fade and the scene load.
		this.missionCenter.upgradeTutorialProgress();
		yield return base.StartCoroutine(this.cameraCtrl.fadeOut());
		LoadingScreen.loadNextScene("SLG", string.Empty, null);
		// Holds the coroutine for 10 seconds after the load is requested; the method ends there.
		yield return new WaitForSeconds(10f);
	}
}
