/*
 * Five tutorial coroutines cover these steps: moving a villager into the apiary, speeding up and
 * collecting a production slot in the farmhouse and the apiary, feeding a tired dino, and
 * refilling a laborer's stamina. Each step centres the camera and hides the nav bars. It then dims
 * the screen with showFilter, highlights the targets at a z depth, and places a pointer and
 * instruction panel. It polls game or UI state once per frame with yield return null until the
 * player has acted, then unhighlights and hides what it showed. All five share the class's
 * pointers, blocker, camera controller and cutscene player, so each prompt is cleared before the
 * next step reuses the same objects. The camera position each coroutine ends at is where another
 * one begins: the farmhouse, the tired dino's zoo, the apiary, the farmhouse again, and finally
 * the totem.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class TutorialTutor : MonoBehaviour
{
	/// <summary>
	/// Puts Maya at the farmhouse and plays cutscenes while villagers move in. It then waits for
	/// the newcomer to be dragged into the apiary, plays the explanation there and returns the
	/// camera to the farmhouse.
	/// </summary>
	private IEnumerator moveInBeekeeper()
	{
		yield return null;//刷新Tags

		Transform currentMaya = tribalManager.zooManager.dinoLab.transform.Find("Watchtower/Maya");
		
		// Pushes the watchtower's Maya child 50 units along its local forward axis; the harvest,
		// honey and feed coroutines do the same first. Transform.Find returns null if that path is
		// absent, so this line would then throw.
		currentMaya.localPosition += Vector3.forward * 50f;
		
		Vector3 frontDoorPos = new Vector3(-23f, 2f, 0f);
		Vector3 farmhousePos = tribalManager.houseManager.farmhouse.transform.position;
		// Maya stands 2 units right of the farmhouse at z = -4; for example, a farmhouse at x = 10
		// gives (12, 0, -4).
		Vector3 mayaFarmhousePos = new Vector3(farmhousePos.x + 2f, 0f, -4f);

		// 鏡頭移至農舍
		cameraCtrl.moveTo(new Vector2(farmhousePos.x, 2f), true);
		
		// 先關閉導航列
		windowManager.hideNaviBars();
		
		//instantiate Maya
		if (!cutscenePlayer.actors.ContainsKey("Maya")) 
		{
			// The actor is loaded once and then reused; the idle animation is set only on that
			// first load, so an existing actor keeps whatever animation it has.
			cutscenePlayer.loadCutsceneActor("Maya");
			cutscenePlayer.actors["Maya"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
		}
		CutsceneActor maya = cutscenePlayer.actors["Maya"];
		maya.transform.position = mayaFarmhousePos;
		// A negative x scale mirrors the sprite horizontally.
		maya.transform.localScale = new Vector3(-1,1,1);		
		
		enableBlocker(-7.9f);//開啟防誤觸blocker
		cameraCtrl.mouseLock = true;
		yield return new WaitForSeconds(0.5f);
		// Move-ins are started here with custom parameters. They stay in effect until
		// resetMoveInPeopleParameters runs after the apiary gets an occupant.
		slgPeopleManager.setMoveInPeopleParameters(5f, 0f, 1f);
		slgPeopleManager.resumeMoveInPeople();
		// The narration is anchored at the farmhouse x, offset by (0, 2.1, -4), the same offset
		// the later explanation cutscenes use.
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial7-b"], new Vector3(farmhousePos.x, 0f, 0f) + new Vector3(0,2.1f,-4f)));
		// Maya is put back at the farmhouse spot after the cutscene has played with the actor.
		maya.transform.position = mayaFarmhousePos;
		yield return StartCoroutine(moveCameraTo(frontDoorPos));
		
		//對話
		Villager targetVillager = null;
		// Polls each frame until slgPeopleManager.newPeople exists and is showing a dialog bubble,
		// then plays the front-door cutscene once. If no newcomer ever shows a bubble, the
		// coroutine waits here indefinitely.
		while (true) 
		{
			targetVillager = slgPeopleManager.newPeople;
			if (targetVillager != null && targetVillager.slgPeople.slgTalker.currentDialogBubble != null) 
			{
				yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial7-b-1"], frontDoorPos + new Vector3(0, 0.1f, -4f)));
				break;
			}
			yield return null;
		}
		cameraCtrl.mouseLock = false;

		//等待拖曳
		blocker.position = new Vector3(0f, 0f, -2.05f);
		// The blocker moves back to z -2.05 and stops swallowing drag starts, so the villager can
		// be dragged. The handler is added back once the apiary is occupied.
		blocker.GetComponent<UIEventListener>().OnDragStartDelegateList -= new VectorDelegate(UIEventListener.blockDragEvent);

		Apiary targetHouse = tribalManager.houseManager.apiary;
		Vector3 mayaApiaryPos = new Vector3(targetHouse.transform.position.x + 2f, 0f, -4f);
		// Maya moves 2 units right of the apiary and loops the hello animation while the player
		// drags.
		maya.transform.position = mayaApiaryPos;
		maya.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "action_hello", true);


		// Each frame re-raises the blocker. The drag hint is shown only while the newcomer still
		// has a dialog bubble and is hidden otherwise. The loop ends as soon as the apiary's
		// peopleInHouse is non-empty, whoever entered.
		while (true) 
		{
			enableBlocker(-7.9f);
			targetVillager = slgPeopleManager.newPeople;
			if (targetVillager == null || (targetVillager != null && targetVillager.slgPeople.slgTalker.currentDialogBubble == null))
			{
				hideItems(new Transform[]{dragPointerD});
			}
			else
			{
				dragPointerD.position = new Vector3(-21f, -0.2f, -9f);
			}
			if (targetHouse.peopleInHouse.Count > 0)
			{
				break;
			}
			yield return null;
		}
		// Restores the move-in parameters and the drag block relaxed earlier, then locks the
		// camera for the explanation.
		slgPeopleManager.resetMoveInPeopleParameters();
		blocker.GetComponent<UIEventListener>().OnDragStartDelegateList += new VectorDelegate(UIEventListener.blockDragEvent);
		cameraCtrl.mouseLock = true;
		//等待引導說明
		yield return StartCoroutine(moveCameraTo(new Vector2(targetHouse.transform.position.x, 2f)));
		// Move-ins are paused only after the camera reaches the apiary, so no further villager
		// arrives during the explanation cutscene.
		slgPeopleManager.pauseMoveInPeople();
		// The cutscene is anchored at the camera's actual x, wherever moveCameraTo left it, rather
		// than at the apiary's.
		Vector3 cameraPos = new Vector3 (cameraCtrl.transform.position.x, 0f, 0f);
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial7-b-2"], cameraPos + new Vector3(0,2.1f,-4f)));
		yield return StartCoroutine(moveCameraTo(new Vector2(tribalManager.houseManager.farmhouse.transform.position.x, 2f)));//鏡頭回到農舍
	}
	
	
	
	
	
	/// <summary>
	/// Teaches opening the farmhouse and running a production slot. The four state blocks run in
	/// order, and each one runs only if the slot is in that state when it is reached. Each block
	/// waits for the next state, so a slot found idle passes through all four, while a slot already
	/// processing or collecting skips the earlier blocks.
	/// </summary>
	private IEnumerator speedUpHarvest()
	{
		// 鏡頭歸位
		Transform currentMaya = tribalManager.zooManager.dinoLab.transform.Find("Watchtower/Maya");
		
		currentMaya.localPosition += Vector3.forward * 50f;
		
		Farmhouse target = tribalManager.houseManager.farmhouse;
		Vector3 startingPos = new Vector3(target.transform.position.x, 0f, 0f);
		cameraCtrl.moveTo(new Vector2(startingPos.x, 2f), true);
		
		// 先關閉導航列
		windowManager.hideNaviBars();

		// 旁白介紹
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial7-c"], startingPos + new Vector3(0,2.1f,-4f)));
		
		// 點擊提示
		cameraCtrl.showFilter(-5f);
		highlight(target.transform, -8f);
		instructionText.setText(dbManager.localeString("tutorial", "ins7-c-1"));
		clickPointer.position = new Vector3(startingPos.x, -0.4f, -9f);
		instructionPanel.position = clickPointer.position + (Vector3.right * 1.6f);
		
		// Passes once any window is showing; the tap on the farmhouse itself is not checked.
		while(true)
		{
			if (windowManager.isShowing()) break;
			yield return null;
		}
		enableBlocker(-7.9f);
		unHighlight(new Transform[]{target.transform});
		hideItems(new Transform[]{clickPointer, instructionPanel});
		
		// 內容需求確認
		yield return new WaitForSeconds(0.8f);
		// The slot, labor entry and ability info are read from the open dialog after the 0.8 s
		// wait; only slot 0 and labor item 0 are taught.
		ProduceSlotDisplay slotDisplay = windowManager.houseDialogs.produceHouseDialog.editPage.slotDisplays[0];
		LaborInfoDisplay laborDisplay = windowManager.houseDialogs.produceHouseDialog.editPage.scrollAdder.getLaborItem(0);
		AbilityInfo abilityInfo = windowManager.houseDialogs.produceHouseDialog.editPage.abilityInfo;
		// The ability info is highlighted at z -9, one unit off the -8 used for the other
		// highlights.
		const float offsetZ = -9f;
		// Idle case: two Maya lines, then the highlights and the drag pointer stay up until the
		// slot starts processing.
		if (slotDisplay.isIdling()) 
		{
			yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins7-c-2"), "MayaHead")));
			yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins7-c-3"), "MayaHead")));
			cameraCtrl.showFilter(-7.5f);
			highlight(slotDisplay.transform, -8f);
			highlight(laborDisplay.transform, -8f);
			highlight(abilityInfo.transform, offsetZ);
			dragPointerA.position = windowManager.houseDialogs.produceHouseDialog.editPage.transform.position + new Vector3(-2f, -1f, -4f);
			while (true)	// 教學拖拉至工作格
			{
				if (slotDisplay.isProcessing())
				{
					hideItems(new Transform[]{dragPointerA});
					break;
				}
				yield return null;
			}
		}

		// 鍊金中狀態
		if (slotDisplay.isProcessing()) 
		{
			cameraCtrl.showFilter(-7.5f);
			highlight(slotDisplay.transform, -8f);
			highlight(laborDisplay.transform, -8f);
			highlight(abilityInfo.transform, offsetZ);
			
			yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins7-c-4"), "MayaHead")));
			
			// 教學魂晶加速按鈕
			Vector3 clickPos = new Vector3(slotDisplay.speedUpBtn.transform.position.x,
			                               slotDisplay.speedUpBtn.transform.position.y - 0.6f, //不能用localy會錯位,要用world座標
			                               -9f);
			clickPointer.position = clickPos;
			
			// Waits until the slot is collecting. While cancelSpendSoulgem is on, the pointer is
			// set back to the speed-up button each frame. Once the last input is a tap or
			// press-end on that button, the prompts are hidden.
			while (true) 
			{
				if (slotDisplay.isCollecting()) 
					break;

				if (slotDisplay.cancelSpendSoulgem.isOn())
				{
					clickPointer.position = clickPos;
				}

				if (cameraCtrl.getLastObject() == slotDisplay.speedUpBtn.transform)
				{
					if (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")
					{
					//避免跳轉鍊金度盤收取動作
						hideItems(new Transform[]{clickPointer, instructionPanel});
					}
				}
				yield return null;
			}

			hideItems(new Transform[]{clickPointer, instructionPanel});
		}
		
		// 教學收成步驟 2
		if (slotDisplay.isCollecting()) 
		{
			cameraCtrl.showFilter(-7.5f);
			highlight(slotDisplay.transform, -8f);
			highlight(laborDisplay.transform, -8f);
			highlight(abilityInfo.transform, offsetZ);
			
			// The pointer sits 1.6 units below the slot and 1 unit back along z.
			clickPointer.position = slotDisplay.transform.position + Vector3.down * 1.6f + Vector3.back * 1f;
			instructionText.setText(dbManager.localeString("tutorial", "ins7-c-5"));
			instructionPanel.position = clickPointer.position + (Vector3.right * 1.6f);

			// Collect-prompt loop: it has no timeout and only ends when the slot reports
			// confirming.
			while (true) 
			{
				// 確認是否已進入領取確認畫面
				if (slotDisplay.isConfirming()) 
					break;
				yield return null;
			}
			hideItems(new Transform[]{clickPointer, instructionPanel});
		}
		
		// 教學點取獎勵
		if (slotDisplay.isConfirming()) 
		{
			cameraCtrl.showFilter(-7.5f);
			highlight(slotDisplay.transform, -8f);
			
			// Maya 口白
			yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins7-c-6"), "MayaHead")));
			yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins7-c-7"), "MayaHead")));
			
			unHighlight(new Transform[]{slotDisplay.transform});
			unHighlight(new Transform[]{laborDisplay.transform});
			unHighlight(new Transform[]{abilityInfo.transform});
			
			Transform exitBtn = windowManager.houseDialogs.produceHouseDialog.transform.Find("ButtonCancel");
			highlight(exitBtn, -8f);
			clickPointer.position = exitBtn.position + new Vector3(0.1f, -0.6f, -1f);
			instructionText.setText(dbManager.localeString("tutorial", "ins8-5"));
			instructionPanel.position = clickPointer.position + new Vector3(-1.6f, 0f, 0f);
			
			while (true)
			{
				// Only a tap or press-end whose last object is the cancel button itself ends this
				// wait.
				if (cameraCtrl.getLastObject() == exitBtn && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
					break;
				yield return null;
			}
			unHighlight(new Transform[]{exitBtn});
			hideItems(new Transform[]{clickPointer, instructionPanel});
			// After leaving the dialog, the nav bars are hidden again and the blocker is raised
			// before the camera moves.
			windowManager.hideNaviBars();
			enableBlocker(-7.9f);
			
			// Picks the first zoo whose dino has stamina below max, the same rule feedDino uses.
			// If none exists, the camera stays put.
			Zoo targetZoo = tribalManager.zooManager.zoos.Find(x => x.dino != null && x.dino.stamina < x.dino.maxStamina );
			if (targetZoo != null)
				yield return StartCoroutine(moveCameraTo(new Vector2(targetZoo.transform.position.x, 2f)));
		}
	}
	
	/// <summary>
	/// Walks through tapping a tired dino's zoo, pressing feed, the explanation lines, and closing
	/// the dialog, then moves the camera to the apiary.
	/// </summary>
	private IEnumerator feedDino()
	{
		// 鏡頭歸位
		Transform currentMaya = tribalManager.zooManager.dinoLab.transform.Find("Watchtower/Maya");
		currentMaya.localPosition += Vector3.forward * 50f;
		
		yield return null;//刷新tag
		//找到體力未滿的恐龍
		Zoo target = tribalManager.zooManager.zoos.Find(x => x.dino != null && x.dino.stamina < x.dino.maxStamina );
		// The loop never exits and logs every frame, so without such a dino the tutorial cannot
		// continue past this point.
		if (target == null)//找不到目標時停在此處
		{
			while(true)
			{
				Debug.Log("Feed Dino Tutor Failed");
				yield return null;
			}
		}
		Vector3 startingPos = new Vector3(target.transform.position.x, 0f, 0f);
		cameraCtrl.moveTo(new Vector2(startingPos.x, 2f), true);
		
		// 先關閉導航列
		windowManager.hideNaviBars();
		
		cameraCtrl.showFilter(-5f);
		highlight(target.transform, -8f);
		highlight(target.dino.transform, -8f);
		clickPointer.position = target.transform.position + new Vector3(0.2f, 0f, -1f);
		instructionText.setText(dbManager.localeString("tutorial", "ins506-1"));
		instructionPanel.position = target.transform.position + new Vector3(0, 2, -1.1f);
		
		// Only input on the zoo's own transform counts; a tap whose last object is the highlighted
		// dino does not end the wait.
		while(true)
		{
			if (cameraCtrl.getLastObject() == target.transform && 
				(cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")) break;
			yield return null;
		}
		unHighlight(new Transform[]{target.transform});
		unHighlight(new Transform[]{target.dino.transform});
		hideItems(new Transform[]{clickPointer, instructionPanel});
		
		cameraCtrl.showFilter(-6f);
		// The house nav bar is hidden separately because the zoo dialog is now open.
		windowManager.houseDialogs.houseNaviBar.hide();
		ZooEditDialog zooEditDlg = windowManager.houseDialogs.zooEditDlg;
		DinoFeedPanel feedPanel = zooEditDlg.feedPanel;
		highlight(feedPanel.feedBtn.transform, -8f);//餵食按鈕
		highlight(zooEditDlg.staminaBar.transform, -8f);
		// The stamina value is highlighted 0.1 below the bar's own z, so its depth follows the
		// bar.
		highlight(zooEditDlg.stamina.transform, zooEditDlg.staminaBar.transform.position.z - 0.1f);
		Vector3 clickPos = feedPanel.feedBtn.transform.position + new Vector3(0.2f, -0.5f, -0.1f);//餵食按鈕
		clickPointer.position = clickPos;
		instructionText.setText(dbManager.localeString("tutorial", "ins7-d-1"));
		instructionPanel.position = clickPointer.position + new Vector3(-0.2f,2,-0.1f);
		// Besides the exit checks, any left-button release while the feed button is visible snaps
		// the pointer back to clickPos.
		while(true)
		{
			if (feedPanel.feedBtn.isHiding() || !feedPanel.feedBtn.enabled) //已餵食隱藏時或餵食無行動力時消失
				break;

			if (!feedPanel.feedBtn.isHiding() && Input.GetMouseButtonUp(0))
			{
				clickPointer.position = clickPos;
			}
			
			yield return null;
		}
		
		unHighlight(new Transform[]{feedPanel.feedBtn.transform});//餵食按鈕
		unHighlight(new Transform[]{zooEditDlg.staminaBar.transform});
		unHighlight(new Transform[]{zooEditDlg.stamina.transform});
		
		hideItems(new Transform[]{clickPointer, instructionPanel});
			
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins7-d-2"), "MayaHead")));
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins7-d-3"), "MayaHead")));
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins7-d-4"), "MayaHead")));
		
		Transform exitBtn = windowManager.houseDialogs.zooEditDlg.transform.Find("ButtonCancel");
		highlight(exitBtn, -8f);
		clickPointer.position = exitBtn.position + new Vector3(0.1f, -0.6f, -1f);
		instructionText.setText(dbManager.localeString("tutorial", "ins8-5"));
		instructionPanel.position = clickPointer.position + new Vector3(-1.6f, 0f, 0f);
		
		// Unlike the produce dialogs, this step ends when no window is showing at all, however the
		// dialog was closed.
		while(true)
		{
			if (!windowManager.isShowing()) break;
			yield return null;
		}
		unHighlight(new Transform[]{exitBtn});
		hideItems(new Transform[]{clickPointer, instructionPanel});
		windowManager.hideNaviBars();
		
		// 鏡頭移至蜂巢
		yield return StartCoroutine(moveCameraTo(new Vector3(tribalManager.houseManager.apiary.transform.position.x, 2f, 0f)));
		
	}
	
	/// <summary>
	/// Mirrors speedUpHarvest for the apiary, with its own dialogue lines and a final move to the
	/// farmhouse. Here the blocker goes up before the apiary tap, and the processing block also
	/// shows the instruction panel.
	/// </summary>
	private IEnumerator speedUpHarvestHoney()
	{
		// 鏡頭歸位
		Transform currentMaya = tribalManager.zooManager.dinoLab.transform.Find("Watchtower/Maya");
		
		currentMaya.localPosition += Vector3.forward * 50f;
		
		Apiary target = tribalManager.houseManager.apiary;
		Vector3 startingPos = new Vector3(target.transform.position.x, 0f, 0f);
		cameraCtrl.moveTo(new Vector2(startingPos.x, 2f), true);
		// The blocker is raised before the prompt; the farmhouse version raises it only after the
		// window opens.
		enableBlocker(-7.9f);
		// 先關閉導航列
		windowManager.hideNaviBars();
		
		cameraCtrl.showFilter (-5f);
		highlight(target.transform, -8f);
		clickPointer.position = target.transform.position + new Vector3(0.2f, 0f, -1f);
		instructionText.setText(dbManager.localeString("tutorial", "ins7-e-1"));
		instructionPanel.position = target.transform.position + new Vector3(0, 2, -1.1f);
		
		while(true)
		{
			if (windowManager.isShowing()) break;
			yield return null;
		}
		unHighlight(new Transform[]{target.transform});
		hideItems(new Transform[]{clickPointer, instructionPanel});
		
		// 內容需求確認
		yield return new WaitForSeconds(0.8f);
		ProduceSlotDisplay slotDisplay = windowManager.houseDialogs.produceHouseDialog.editPage.slotDisplays[0];
		LaborInfoDisplay laborDisplay = windowManager.houseDialogs.produceHouseDialog.editPage.scrollAdder.getLaborItem(0);
		AbilityInfo abilityInfo = windowManager.houseDialogs.produceHouseDialog.editPage.abilityInfo;
		const float offsetZ = -9f;
		// Idle case: one Maya line, then the drag pointer stays until the slot is processing.
		if (slotDisplay.isIdling()) 
		{
			yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins7-e-2"), "MayaHead")));
			cameraCtrl.showFilter(-7.5f);
			highlight(slotDisplay.transform, -8f);
			highlight(laborDisplay.transform, -8f);
			highlight(abilityInfo.transform, offsetZ);
			dragPointerA.position = windowManager.houseDialogs.produceHouseDialog.editPage.transform.position + new Vector3(-2f, -1f, -4f);
			while (true)	// 教學拖拉至工作格
			{
				if (slotDisplay.isProcessing())
				{
					hideItems(new Transform[]{dragPointerA});
					break;
				}
				yield return null;
			}
		}
		
		// 鍊金中狀態
		if (slotDisplay.isProcessing()) 
		{
			cameraCtrl.showFilter(-7.5f);
			highlight(slotDisplay.transform, -8f);
			highlight(laborDisplay.transform, -8f);
			highlight(abilityInfo.transform, offsetZ);
			
			// 教學魂晶加速按鈕
			Vector3 clickPos = new Vector3(slotDisplay.speedUpBtn.transform.position.x,
			                               slotDisplay.speedUpBtn.transform.position.y - 0.6f, //不能用localy會錯位,要用world座標
			                               -9f);
			clickPointer.position = clickPos;
			instructionText.setText(dbManager.localeString("tutorial", "ins3-1"));
			instructionPanel.position = clickPos + Vector3.right * 1.6f;
			
			while (true) 
			{
				if (slotDisplay.isCollecting()) 
					break;

				// Unlike the farmhouse version, the instruction panel is also repositioned
				// whenever the pointer is reset.
				if (slotDisplay.cancelSpendSoulgem.isOn())
				{
					clickPointer.position = clickPos;
					instructionPanel.position = clickPos + Vector3.right * 1.6f;
				}

				if (cameraCtrl.getLastObject() == slotDisplay.speedUpBtn.transform)
				{
					if (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")
					{
						//避免跳轉鍊金度盤收取動作
						hideItems(new Transform[]{clickPointer, instructionPanel});
					}
				}
				yield return null;
			}
			hideItems(new Transform[]{clickPointer, instructionPanel});
		}

		// 教學收成步驟 2
		if (slotDisplay.isCollecting()) 
		{
			cameraCtrl.showFilter(-7.5f);
			highlight(slotDisplay.transform, -8f);
			highlight(laborDisplay.transform, -8f);
			highlight(abilityInfo.transform, offsetZ);
			
			clickPointer.position = slotDisplay.transform.position + Vector3.down * 1.6f + Vector3.back * 1f;
			instructionText.setText(dbManager.localeString("tutorial", "ins7-c-5"));
			instructionPanel.position = clickPointer.position + (Vector3.right * 1.6f);
			
			while (true) 
			{
				// 確認是否已進入領取確認畫面
				if (slotDisplay.isConfirming()) 
					break;
				yield return null;
			}
			hideItems(new Transform[]{clickPointer, instructionPanel});
		}
		
		// 教學點取獎勵
		if (slotDisplay.isConfirming()) 
		{
			cameraCtrl.showFilter(-7.5f);
			highlight(slotDisplay.transform, -8f);
			
			// Maya 口白
			yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins7-e-3"), "MayaHead")));
			yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins7-e-4"), "MayaHead")));
			yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins7-e-5"), "MayaHead")));

			unHighlight(new Transform[]{slotDisplay.transform});
			unHighlight(new Transform[]{laborDisplay.transform});
			unHighlight(new Transform[]{abilityInfo.transform});
			
			Transform exitBtn = windowManager.houseDialogs.produceHouseDialog.transform.Find("ButtonCancel");
			highlight(exitBtn, -8f);
			clickPointer.position = exitBtn.position + new Vector3(0.1f, -0.6f, -1f);
			instructionText.setText(dbManager.localeString("tutorial", "ins8-5"));
			instructionPanel.position = clickPointer.position + new Vector3(-1.6f, 0f, 0f);
			
			while (true)
			{
				if (cameraCtrl.getLastObject() == exitBtn && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
					break;
				yield return null;
			}
			unHighlight(new Transform[]{exitBtn});
			hideItems(new Transform[]{clickPointer, instructionPanel});
			windowManager.hideNaviBars();

			// 鏡頭移至農舍
			yield return StartCoroutine(moveCameraTo(new Vector3(tribalManager.houseManager.farmhouse.transform.position.x, 2f, 0f)));
		}
	}
	
	/// <summary>
	/// Opens the farmhouse and teaches refilling the first laborer's stamina. After the explanation
	/// and the dialog close, it places Stone and plays the totem cutscene.
	/// </summary>
	private IEnumerator fillStamina()
	{
		// 鏡頭歸位
		Farmhouse target = tribalManager.houseManager.farmhouse;
		Vector3 startingPos = new Vector3(target.transform.position.x, 0f, 0f);
		cameraCtrl.moveTo(new Vector2(startingPos.x, 2f), true);
		// 先關閉導航列
		windowManager.hideNaviBars();
		
		cameraCtrl.showFilter(-5f);
		highlight(target.transform, -8f);
		instructionText.setText(dbManager.localeString("tutorial", "ins7-c-1"));
		clickPointer.position = new Vector3(startingPos.x, -0.4f, -9f);
		instructionPanel.position = clickPointer.position + (Vector3.right * 1.6f);
		
		while(true)
		{
			if (windowManager.isShowing()) break;
			yield return null;
		}
		enableBlocker(-7.9f);
		unHighlight(new Transform[]{target.transform});
		hideItems(new Transform[]{clickPointer, instructionPanel});
		
		// 內容需求確認
		LaborInfoDisplay laborDisplay = windowManager.houseDialogs.produceHouseDialog.editPage.scrollAdder.getLaborItem(0);
		// removeEvent is paired with recoverEvent, which runs only after the stamina wait and the
		// four talk lines.
		laborDisplay.removeEvent();
		highlight(laborDisplay.transform, -8f);
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins7-f-1"), "MayaHead")));
		// 教學事件
		Vector3 clickPos = laborDisplay.transform.position;
		
		//item aligner
		clickPointer.position = clickPos + new Vector3(0.34f, -0.68f, -1f);
		
		// Waits until stamina equals maxStamina exactly; getPeople is called twice per frame.
		while (true) 
		{
			if (laborDisplay.getPeople().stamina == laborDisplay.getPeople().maxStamina) 
				break;
			yield return null;
		}
		hideItems(new Transform[]{clickPointer});
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins7-f-2"), "MayaHead")));
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins7-f-3"), "MayaHead")));
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Stone", dbManager.localeString("tutorial", "ins7-f-4"), "StoneHead")));
		yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins7-f-5"), "MayaHead")));
		unHighlight(new Transform[]{laborDisplay.transform});
		laborDisplay.recoverEvent();
		Transform exitBtn = windowManager.houseDialogs.produceHouseDialog.transform.Find("ButtonCancel");
		highlight(exitBtn, -8f);
		clickPointer.position = exitBtn.position + new Vector3(0.1f, -0.6f, -1f);
		instructionText.setText(dbManager.localeString("tutorial", "ins8-5"));
		instructionPanel.position = clickPointer.position + new Vector3(-1.6f, 0f, 0f);
		// The nav bars are hidden both when the exit tap is seen and again after the loop.
		while (true)
		{
			if (cameraCtrl.getLastObject() == exitBtn)
			{
				if (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd")
				{
					windowManager.hideNaviBars();
					break;
				}
			}
			yield return null;
		}
		unHighlight(new Transform[]{exitBtn});
		hideItems(new Transform[]{clickPointer, instructionPanel});
		windowManager.hideNaviBars();
		
		//引導說明
		if (!cutscenePlayer.actors.ContainsKey("Stone")) 
		{
			cutscenePlayer.loadCutsceneActor("Stone");
			cutscenePlayer.actors["Stone"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
		}
		CutsceneActor stone = cutscenePlayer.actors["Stone"];
		Totem totem = tribalManager.houseManager.totem;
		float x = totem.transform.position.x;
		// Stone is placed at a fixed (-1.5, 0, -4), not relative to the totem. The final cutscene
		// is also anchored at x 0, while the camera moves to the totem's x.
		stone.transform.position = new Vector3(-1.5f, 0f, -4f);
		// 鏡頭移至圖騰
		yield return StartCoroutine(moveCameraTo(new Vector3(x, 2f, 0f)));

		// 旁白
		yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial7-d"], new Vector3(0,2.1f,-4f)));
	}
}
