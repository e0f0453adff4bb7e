/*
 * Runs several tutorial steps as coroutines: equipping two villagers into a dinosaur's warrior
 * slots through the barrack and zoo dialogs, choosing battle and playing PvE stage 1-3, returning
 * home, and moving a new villager into the farmhouse. Each step follows the same pattern:
 * highlight a target, place `clickPointer` or `stillPointer` and the instruction panel next to it,
 * then poll once per frame until a condition holds, and finally unhighlight and hide those items.
 * The steps share the pointer, instruction panel, blocker and camera-filter objects, so each step
 * has to undo its highlights before the next step reuses them. Taps are detected by comparing
 * `cameraCtrl.getLastObject()` with the target and checking for an "OnTap" or "OnPressEnd" event.
 * Layering uses fixed z values: the filter at -5 (-6.9 in the dino select step), the blocker at
 * -7.9, highlighted targets at -8 or -8.1, and the pointer at about -8.5.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public partial class TutorialTutor : MonoBehaviour {

    /// <summary>
    /// Guides the player through opening and closing the barrack, opening the zoo, and dragging the
    /// first listed villager into slot 1 and then slot 2. Maya's watchtower child is shifted 50
    /// units along +z first, and nothing in this method shifts it back.
    /// </summary>
    IEnumerator dinoEquipVillager() {
        tribalManager.zooManager.dinoLab.transform.Find("Watchtower/Maya").localPosition += Vector3.forward * 50;
        windowManager.hideNaviBars();
        
        //camera move to barrack
        Barrack barrack = tribalManager.houseManager.barrack;
        // The camera is kept at height 2 on the barrack's x. The cutscene origin is then the
        // camera's x with y 2.1 and z -4, and that origin is recomputed from the camera after each
        // move.
        yield return StartCoroutine(moveCameraTo(new Vector2(barrack.transform.position.x, 2f)));
        yield return cutscenePlayer.play(dbManager.cutscenes["Tutorial6-c-1"], 
                                               new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

        CutsceneActor maya = cutscenePlayer.actors["Maya"];
        // Actors are placed at the same origin the cutscene used, plus the local offset of anchor
        // 3 for Maya and anchor 0 for Keen. They are highlighted at -8.1 so they layer apart from
        // the barrack at -8.
        maya.transform.position = new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f) + cutscenePlayer.positionAnchors[3].localPosition;
        highlight(maya.transform, -8.1f);

        CutsceneActor keen = cutscenePlayer.actors["Keen"];
        keen.transform.position = new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f) + cutscenePlayer.positionAnchors[0].localPosition;
        highlight(keen.transform, -8.1f);

        cameraCtrl.showFilter(-5);
        highlight(barrack.transform, -8f);
        clickPointer.position = new Vector3(barrack.transform.position.x, -0.3f, -8.5f);
        instructionText.setText(dbManager.localeString("tutorial", "ins6-c-1"));
        instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
        // Waits for any window to show, not for the barrack dialog in particular, so any window
        // that opens ends this prompt.
        while (!windowManager.isShowing())
            yield return null;
        
        // Targets are unhighlighted before they are hidden. Maya and Keen are not shown again in
        // this method.
        unHighlight(new Transform[] { barrack.transform, maya.transform, keen.transform });
        hideItems(new Transform[] { clickPointer, instructionPanel, maya.transform, keen.transform });
        yield return cutscenePlayer.play(dbManager.cutscenes["Tutorial6-c-2"], new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

        BarrackDialog barrackDlg = windowManager.houseDialogs.barrackDialog;
        Transform exitBtn = barrackDlg.transform.Find("ButtonCancel");
        enableBlocker(-7.9f);
        highlight(exitBtn, -8f);
        clickPointer.position = exitBtn.position + new Vector3(0.2f, -0.56f, -0.1f);
        // The blocker is on while the barrack dialog stays open. The loop ends when no window is
        // showing, which means the dialog was closed through the highlighted cancel button or some
        // other way.
        while (windowManager.isShowing())
            yield return null;
        unHighlight(new Transform[] { exitBtn });
        hideItems(new Transform[] { clickPointer });

        //camera move to zoo1
        windowManager.hideNaviBars();
        // Precondition: at least one zoo must have a dino assigned. `Find` takes the first such
        // zoo in list order.
        Zoo zoo = tribalManager.zooManager.zoos.Find(x => x.dino != null);
        yield return StartCoroutine(moveCameraTo(new Vector2(zoo.transform.position.x, 2f)));

        cameraCtrl.showFilter(-5f);
        highlight(zoo.transform, -8f);
        highlight(zoo.dino.transform, -8f);
        // The pointer sits 1 unit lower in z than the zoo, at y -0.3 just like the barrack prompt.
        clickPointer.position = new Vector3(zoo.transform.position.x, -0.3f, zoo.transform.position.z - 1f);
        instructionText.setText(dbManager.localeString("tutorial", "ins6-d-1"));
        instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
        while (!windowManager.isShowing())
            yield return null;
        unHighlight(new Transform[] { zoo.transform, zoo.dino.transform });
        hideItems(new Transform[] { clickPointer, instructionPanel });
        yield return cutscenePlayer.play(dbManager.cutscenes["Tutorial6-d-1"], new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

        enableBlocker(-7.9f);
        ZooEditDialog zooDlg = windowManager.houseDialogs.zooEditDlg;
        highlight(zooDlg.warriorEdit.transform, -8f);
        clickPointer.position = zooDlg.warriorEdit.transform.position + new Vector3(0f, -0.56f, -1f);
        WarriorSelectionDialog warriorDlg = windowManager.dinoDialogs.warriorSelectionDialog;
        // The loop exits once the warrior selection dialog stops reporting that it is hiding, that
        // is, after the player opens it from `warriorEdit`.
        while (warriorDlg.isHiding())
            yield return null;
        unHighlight(new Transform[] { zooDlg.warriorEdit.transform });
        hideItems(new Transform[] { clickPointer });

        yield return cutscenePlayer.play(dbManager.cutscenes["Tutorial6-d-2"],
                                               new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

        enableBlocker(-7.9f);
        // Precondition: the scroll list under "Content" must hold at least one display. The first
        // display's villager listener becomes the drag source.
        WarriorSelectionDisplay[] displays = warriorDlg.scrollAdder.transform.Find("Content").GetComponentsInChildren<WarriorSelectionDisplay>();
        Transform villagerItem = displays[0].peopleInfo.simpleVillagerEventListener.transform;
        Vector3 villagerLocal = villagerItem.localPosition;
        highlight(villagerItem, -8f);
        highlight(warriorDlg.slot1.transform, -8f);

        warriorDlg.slot2.enabled = false;

        // Both ends of the demonstration path drop 0.5 below their anchors and share z -8.1. For
        // example, start (2,1) and dest (5,1) give control points (2,2) and (4,1), so the path
        // arcs up from the item and comes into the slot from the left.
        Vector3 start = villagerItem.position + (Vector3)(new Vector2(0f, -0.5f));
        Vector3 dest = warriorDlg.slot1.transform.position + (Vector3)(new Vector2(0, -0.5f));
        start.z = dest.z = -8.1f;
        ccBezierConfig config = new ccBezierConfig();
        config.controlPoint_1 = start + new Vector3(0, 1f);
        config.controlPoint_2 = dest + new Vector3(-1, 0f);
        config.endPoint = dest;
        // The Animator is disabled while the tween moves the pointer, and it is enabled again once
        // the drop is done.
        clickPointer.GetComponent<Animator>().enabled = false;
        // One loop cycle snaps the pointer to the start, eases it along the Bezier for 1.5 s with
        // an ease-out rate of 2, then pauses 0.5 s. That is 2 s per repeat, and the cycle repeats
        // until it is stopped by tag.
        CCActionInterval action = CCRepeatForever.Create(
                                                CCSequence.Create(
                                                    CCSetPosition.Create(clickPointer.gameObject, start, CCCoordinate.World),
                                                    CCEaseOut.Create(CCBezierTo.Create(clickPointer.gameObject, 1.5f, config, CCCoordinate.World), 2.0f),
                                                    CCDelayTime.Create(0.5f)
                                                    ));
        // The action runs on this component's game object but moves `clickPointer`. Tag 100 is the
        // handle `StopActionByTag` uses later, so both values must stay the same.
        action.tag = 100; 
        CocosAction.RunAction(this.gameObject, action);

        // Polls until `dropArea1` holds a person. While no item is being dragged, the villager
        // item is highlighted again every frame and the pointer is shown. During a drag the
        // pointer is hidden so it does not cover the item.
        while (warriorDlg.dropArea1.people == null) {
            if (!warriorDlg.isDraggingItem()) {
                unHighlight(new Transform[] { villagerItem });
                highlight(villagerItem, -8f);
                clickPointer.gameObject.SetActive(true);
            }
            else {
                if (clickPointer.gameObject.activeSelf)
                    clickPointer.gameObject.SetActive(false);
            }
            yield return null;
        }
        // The order matters: stop the repeating tween, make the pointer active again, and restore
        // its Animator. Only then is it hidden like the other prompts, so later steps find it in
        // its usual state.
        CocosAction.StopActionByTag(this.gameObject, 100);
        clickPointer.gameObject.SetActive(true);
        clickPointer.GetComponent<Animator>().enabled = true;
        hideItems(new Transform[] { clickPointer });
        unHighlight(new Transform[] { villagerItem, warriorDlg.slot1.transform });

        villagerItem.localPosition = villagerLocal;
        warriorDlg.slot2.enabled = true;

        yield return cutscenePlayer.play(dbManager.cutscenes["Tutorial6-d-3"],
                                               new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

        enableBlocker(-7.9f);
        // The list is read again after the first assignment, so `displays[0]` is whatever entry is
        // first now, not the one dragged before.
        displays = warriorDlg.scrollAdder.transform.Find("Content").GetComponentsInChildren<WarriorSelectionDisplay>();
        villagerItem = displays[0].peopleInfo.simpleVillagerEventListener.transform;
        villagerLocal = villagerItem.localPosition;
        highlight(villagerItem, -8f);
        highlight(warriorDlg.slot2.transform, -8f);

        // This mirrors the slot-1 step: slot 1 is locked so the drop can only go to slot 2, and
        // tag 100 is reused because the previous action has already been stopped.
        warriorDlg.slot1.enabled = false;
        start = villagerItem.position + (Vector3)(new Vector2(0f, -0.5f));
        dest = warriorDlg.slot2.transform.position + (Vector3)(new Vector2(0, -0.5f));
        start.z = dest.z = -8.1f;
        config = new ccBezierConfig();
        config.controlPoint_1 = start + new Vector3(0, 1f);
        config.controlPoint_2 = dest + new Vector3(-1, 0f);
        config.endPoint = dest;
        clickPointer.GetComponent<Animator>().enabled = false;
        action = CCRepeatForever.Create(
                                                CCSequence.Create(
                                                    CCSetPosition.Create(clickPointer.gameObject, start, CCCoordinate.World),
                                                    CCEaseOut.Create(CCBezierTo.Create(clickPointer.gameObject, 1.5f, config, CCCoordinate.World), 2.0f),
                                                    CCDelayTime.Create(0.5f)
                                                    ));
        action.tag = 100;
        CocosAction.RunAction(this.gameObject, action);

        while (warriorDlg.dropArea2.people == null) {
            if (!warriorDlg.isDraggingItem()) {
                unHighlight(new Transform[] { villagerItem });
                highlight(villagerItem, -8f);
                clickPointer.gameObject.SetActive(true);
            }
            else {
                if (clickPointer.gameObject.activeSelf)
                    clickPointer.gameObject.SetActive(false);
            }
            yield return null;
        }
        CocosAction.StopActionByTag(this.gameObject, 100);
        clickPointer.gameObject.SetActive(true);
        clickPointer.GetComponent<Animator>().enabled = true;
        hideItems(new Transform[] { clickPointer });
        unHighlight(new Transform[] { villagerItem, warriorDlg.slot2.transform });

        villagerItem.localPosition = villagerLocal;
        warriorDlg.slot1.enabled = true;

        yield return cutscenePlayer.play(dbManager.cutscenes["Tutorial6-d-4"],
                                               new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));

        // The cancel button now comes from the warrior dialog. The step ends when no window is
        // showing, and only then is the blocker removed.
        exitBtn = warriorDlg.transform.Find("ButtonCancel");
        enableBlocker(-7.9f);
        highlight(exitBtn, -8f);
        clickPointer.position = exitBtn.position + new Vector3(0.2f, -0.56f, -0.1f);
        while (windowManager.isShowing())
            yield return null;
        unHighlight(new Transform[] { exitBtn });
        hideItems(new Transform[] { clickPointer });
        disableBlocker();
    }

    /// <summary>
    /// Leads from the main scene into PvE stage 1-3. It highlights the stage button, the Attack
    /// button, the two stamina switches and OK, with explanation bubbles in between.
    /// </summary>
    IEnumerator gotoPvE1_3() {
        // Outside the "PVE" scene this only runs `selectBattle`, fades out, starts loading "PVE",
        // waits 10 s and ends. The stage 1-3 part runs only when the coroutine is entered while
        // "PVE" is already active.
        if (SceneManager.GetActiveScene().name != "PVE") {
            yield return StartCoroutine(selectBattle());
            yield return StartCoroutine(cameraCtrl.fadeOut());
            LoadingScreen.loadNextScene("PVE", string.Empty, null);
            yield return new WaitForSeconds(10f);
            yield break;
        }
        PvEcaveScene pveCaveScene = GameObject.Find("PvEcaveScene").GetComponent<PvEcaveScene>();
        // The camera's mouse boundary is set to a zero rect and the camera moves to the origin
        // before any button position is read, so the pointer offsets are measured from that view.
        cameraCtrl.mouseBoundary = new Rect(0, 0, 0, 0);
        cameraCtrl.moveTo(Vector2.zero, true);
        showStatusBar();
        pveCaveScene.pveNaviBar.hide();
        enableBlocker(-7.9f);
        // The stage button is `buttons[2]` of the first map, read through `getRuntime()` and not
        // through `pveCaveScene`.
        Transform stageBtn = PvEcaveScene.getRuntime().GetComponent<PvEcaveScene>().maps[0].buttons[2].transform;
        highlight(stageBtn, -8f);
        instructionText.setText(dbManager.localeString("tutorial", "ins6-e-2"));
        clickPointer.position = stageBtn.transform.position + new Vector3(0.15f, -0.8f, -0.1f);
        instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
        while (true) {
            // 已經點到區域按鈕
            if (cameraCtrl.getLastObject() == stageBtn && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
                break;
            yield return null;
        }
        hideItems(new Transform[] { clickPointer, instructionPanel });
        unHighlight(new Transform[] { stageBtn });
        windowManager.pveDialogs.pveStageSummaryDialog.transform.localPosition += Vector3.forward * 50;
        windowManager.pveDialogs.exit.turnOn();
        yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Cutscene1-3-1"],
                                                        (cameraCtrl.transform.position + new Vector3(0, 0, -4))));
        enableBlocker(-7.9f);
        windowManager.pveDialogs.pveStageSummaryDialog.transform.localPosition += Vector3.back * 50;
        // Opens the stage summary for stage "1-3-1". The 0.6 s wait comes before the Attack button
        // is looked up and the pointer is placed from its position.
        windowManager.open("pveDialogs", new object[] { PvEDialogs.PvEDialogEntry.stageSummary, "1-3-1" });
        yield return new WaitForSeconds(0.6f);
        var atkBtn = windowManager.pveDialogs.pveStageSummaryDialog.transform.Find("Attack");
        highlight(atkBtn, -8f);
        clickPointer.position = atkBtn.transform.position + new Vector3(0.4f, -0.44f, -1f);
        while (true) {
            if (cameraCtrl.getLastObject() == atkBtn && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
                break;
            yield return null;
        }
        hideItems(new Transform[] { clickPointer });
        unHighlight(new Transform[] { atkBtn });

        disableBlocker();
        // The blocker is off during this cutscene. It is played at a fixed world point, not
        // relative to the camera.
        yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["TutorCutscene1-3-1a"],
                                                        new Vector3(0, 0, -2)));

        // The filter goes to -6.9 here, not -5, while the first soldier display is explained.
        cameraCtrl.showFilter(-6.9f);
        var dinoSelectDlg = windowManager.pveDialogs.dinoSelectDialog;
        var display1 = dinoSelectDlg.combatInfo.dinoAbilityDesc.soldier1Display.transform;
        highlight(display1, -8);
        enableBlocker(-7.9f);
        // `stillPointer` is rotated 180 degrees about z and offset from `display1` for each
        // bubble. Each `showTalkBubbleSmall` call finishes before the pointer moves to the next
        // spot.
        stillPointer.eulerAngles = new Vector3(0, 0, 180);
        stillPointer.position = display1.position + new Vector3(0.83f, 0.97f, -0.1f);
        Vector3 bubblePosition = cameraCtrl.transform.position + new Vector3(-1.55f, 0f, -9.5f);
        yield return StartCoroutine(showTalkBubbleSmall(bubblePosition,
                                                        new CutsceneLine("Stone",
                                                                        dbManager.localeString("tutorial", "ins6-e-3"),
                                                                        "stoneHead")));

        stillPointer.eulerAngles = new Vector3(0, 0, 180);
        stillPointer.position = display1.position + new Vector3(-0.02f, 1.09f, -0.1f);
        yield return StartCoroutine(showTalkBubbleSmall(bubblePosition,
                                                        new CutsceneLine("Stone",
                                                                        dbManager.localeString("tutorial", "ins6-e-4"),
                                                                        "stoneHead")));

        // The rotation changes to 90 degrees for the last point. The same pointer placement is
        // kept for both the ins6-e-5 and ins6-e-6 bubbles.
        stillPointer.eulerAngles = new Vector3(0, 0, 90);
        stillPointer.position = display1.position + new Vector3(1.91f, -0.09f, -0.1f);
        yield return StartCoroutine(showTalkBubbleSmall(bubblePosition,
                                                        new CutsceneLine("Stone",
                                                                        dbManager.localeString("tutorial", "ins6-e-5"),
                                                                        "stoneHead")));
        yield return StartCoroutine(showTalkBubbleSmall(bubblePosition,
                                                        new CutsceneLine("Stone",
                                                                        dbManager.localeString("tutorial", "ins6-e-6"),
                                                                        "stoneHead")));
      
        // The rotation is reset to zero before hiding, so later uses of `stillPointer` do not
        // start turned.
        stillPointer.eulerAngles = Vector3.zero;
        hideItems(new Transform[] { stillPointer });
        cameraCtrl.showFilter(-5f);
        unHighlight(new Transform[] { display1});
        enableBlocker(-7.9f);
        var switchBtn1 = dinoSelectDlg.combatInfo.dinoAbilityDesc.soldier1Display.switchBtn.transform;
        highlight(switchBtn1, -8f);
        clickPointer.position = switchBtn1.position + new Vector3(0.4f, -0.44f, -1f);
        // No tap check here: the step ends as soon as soldier 1's current stamina choice is
        // exactly min 2 and max 4, however that choice was reached.
        while (true) {
            var choice = dinoSelectDlg.combatInfo.dinoAbilityDesc.soldier1Display.getCurStaminChoice();
            if (choice.minStamina == 2 && choice.maxStamina == 4)
                break;
            yield return null;
        }
        unHighlight(new Transform[] { switchBtn1 });

        var switchBtn2 = dinoSelectDlg.combatInfo.dinoAbilityDesc.soldier2Display.switchBtn.transform;
        highlight(switchBtn2, -8f);
        clickPointer.position = switchBtn2.position + new Vector3(0.4f, -0.44f, -1f);
        // Same condition for soldier 2. The pointer stays visible and simply moves from switch 1
        // to switch 2.
        while (true) {
            var choice = dinoSelectDlg.combatInfo.dinoAbilityDesc.soldier2Display.getCurStaminChoice();
            if (choice.minStamina == 2 && choice.maxStamina == 4)
                break;
            yield return null;
        }
        unHighlight(new Transform[] { switchBtn2 });
        
        var confirmBtn = windowManager.pveDialogs.dinoSelectDialog.transform.Find("OKButton");
        highlight(confirmBtn, -8f);
        clickPointer.position = confirmBtn.transform.position + new Vector3(-0.415f, -0.405f, -1f);
        while (true) {
            if (cameraCtrl.getLastObject() == confirmBtn && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
                break;
            yield return null;
        }
        hideItems(new Transform[] { clickPointer });
        unHighlight(new Transform[] { confirmBtn });
        // Waits out the fade after OK is tapped. The coroutine has no further steps.
        yield return new WaitForSeconds(10f); // wait fade
    }

    /// <summary>
    /// Runs after the stage battle. It plays the return cutscene, shows the PvE navigation bar
    /// again, guides a tap on the home icon, records tutorial progress and loads "SLG".
    /// </summary>
    IEnumerator backFromPvE1_3() {
        PvEcaveScene pveCaveScene = GameObject.Find("PvEcaveScene").GetComponent<PvEcaveScene>();
        // The camera is reset the same way as on entry, so the home icon offset is measured from
        // the same view.
        cameraCtrl.mouseBoundary = new Rect(0, 0, 0, 0);
        cameraCtrl.moveTo(Vector2.zero, true);
        showStatusBar();
        pveCaveScene.pveNaviBar.hide();
        // 劇情
        yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Cutscene1-3-2"],
                                                        new Vector3(0, 0, -2)));

        pveCaveScene.pveNaviBar.show();

        enableBlocker(-7.9f);
        Transform exitBtn = windowManager.topRight.Find("icon_GoHome");
        highlight(exitBtn, -8f);
        clickPointer.position = exitBtn.transform.position + new Vector3(0.1f, -0.6f, -1f);
        while (true) {
            if (cameraCtrl.getLastObject() == exitBtn && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
                break;
            yield return null;
        }
        hideItems(new Transform[] { clickPointer });
        unHighlight(new Transform[] { exitBtn });

        // Progress is advanced before the fade and scene load, so it is recorded before "SLG"
        // starts loading.
        missionCenter.upgradeTutorialProgress();

        yield return StartCoroutine(cameraCtrl.fadeOut());
        LoadingScreen.loadNextScene("SLG", string.Empty, null);
        yield return new WaitForSeconds(10f);
    }

    /// <summary>
    /// Guides the player through the combat button and then the PvE button of the combat mode
    /// dialog. It is used by `gotoPvE1_3` before the scene change.
    /// </summary>
    IEnumerator selectBattle() {
        windowManager.hideNaviBars();
        showStatusBar();
        windowManager.naviBars.slgSliderPanel.show();
        // 指示打開戰鬥面板
        enableBlocker(-7.9f);
        // The slider panel is shown first, so the combat button position read here belongs to a
        // visible panel.
        Transform combatBtn = windowManager.naviBars.slgSliderPanel.combatNaviBar.combatBtn.transform;
        highlight(combatBtn, -8f);
        instructionText.setText(dbManager.localeString("tutorial", "ins6-e-1"));
        clickPointer.position = combatBtn.position + new Vector3(0.15f, -0.5f, -0.1f);
        instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
        while (true) {
            // 已經點到戰鬥按鈕
            if (cameraCtrl.getLastObject() == combatBtn && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
                break;
            yield return null;
        }
        unHighlight(new Transform[] { combatBtn });
        hideItems(new Transform[] { clickPointer, instructionPanel });

        // 指示進入PvE戰鬥面板
        Transform PvEBtn = windowManager.pvpDialogs.combatModeSelectDialog.transform.Find("PvEBtn");
        // The PvE button is highlighted before its dialog opens. The pointer is only placed once
        // some window is showing and a further 0.5 s has passed.
        highlight(PvEBtn, -8f);
        enableBlocker(-7.9f);
        while (true) {
            if (windowManager.isShowing())
                break;
        
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        
        clickPointer.position = PvEBtn.transform.position + new Vector3(0.15f, -0.8f, -0.1f);
        while (true) {
            // 已經點到PVE按鈕
            if (cameraCtrl.getLastObject() == PvEBtn && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
                break;
            yield return null;
        }

        unHighlight(new Transform[] { PvEBtn });
        hideItems(new Transform[] { clickPointer });
        disableBlocker();
    }

    /// <summary>
    /// Moves the camera to a zoo whose dino lacks stamina, plays the intro, lets new villagers walk
    /// in, and waits until the player drags one into the farmhouse.
    /// </summary>
    IEnumerator moveInFarmer() {
        tribalManager.zooManager.dinoLab.transform.Find("Watchtower/Maya").localPosition += Vector3.forward * 50;
        // 工廠首次生產村民，找到栓有恐龍的獸欄，移到此處
        Zoo targetZoo = tribalManager.zooManager.zoos.Find(x => x.dino != null && x.dino.stamina < x.dino.maxStamina);
        // When no zoo matches, the step logs and ends without any camera or cutscene changes.
        if (targetZoo == null) {
            Debug.Log("Tutorial 7-a Fail");
            yield break;
        }
        Vector3 startingPos = new Vector3(targetZoo.transform.position.x, 0, 0);
        cameraCtrl.moveTo(new Vector2(startingPos.x, 2f), true);
        windowManager.hideNaviBars();

        // Maya is loaded on demand and set to loop "idle_village" only when the cutscene player
        // does not already hold her.
        if (!cutscenePlayer.actors.ContainsKey("Maya")) {
            cutscenePlayer.loadCutsceneActor("Maya");
            cutscenePlayer.actors["Maya"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
        }
        CutsceneActor maya = cutscenePlayer.actors["Maya"];
        yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial7-a"],
                                                        startingPos + new Vector3(0, 2.1f, -4)));

        // 工廠首次生產村民，鏡頭重新移動到最左建築處
        maya.transform.position = cutscenePlayer.positionAnchors[5].position;
        slgPeopleManager.setMoveInPeopleParameters(5f, 0f, 0.1f);
        slgPeopleManager.resumeMoveInPeople();
        // The mouse is locked while the camera moves to the fixed point (-23, 2). The blocker then
        // holds input for 5 s before the next cutscene.
        cameraCtrl.mouseLock = true;
        Vector3 frontDoorPos = new Vector3(-23f, 2f, 0);
        yield return StartCoroutine(moveCameraTo(frontDoorPos)); // -23f,  2

        enableBlocker(-7.9f);
        yield return new WaitForSeconds(5f);
        yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial7-a-1"],
                                                        frontDoorPos + new Vector3(0, 0.1f, -4)));

        blocker.GetComponent<UIEventListener>().OnDragStartDelegateList -= UIEventListener.blockDragEvent;
        cameraCtrl.mouseLock = false;

        Farmhouse farmhouse = tribalManager.houseManager.farmhouse;
        //鏡頭移回，等待拖出村民進入農田
        Vector3 mayaFarmhousePos = new Vector3(farmhouse.transform.position.x + 2f, 0f, -4);
        maya.transform.position = mayaFarmhousePos;
        maya.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "action_hello", true);
        Villager targetVillager = null;
        // The blocker is enabled again every frame. The drag hint at (-21, -0.2, -9) is shown only
        // while a new villager exists and has a dialog bubble open, and it is hidden otherwise.
        // The loop ends once the farmhouse holds at least one person.
        while (true) {
            enableBlocker(-7.9f);
            targetVillager = slgPeopleManager.newPeople;
            if (targetVillager == null || (targetVillager != null && targetVillager.slgPeople.slgTalker.currentDialogBubble == null))
            {
                hideItems(new Transform[] { dragPointerD });
            }
            else
            {
                dragPointerD.position = new Vector3(-21f, -0.2f, -9f);
            }

            if (farmhouse.peopleInHouse.Count > 0)
                break;
            yield return null;
        }
        blocker.GetComponent<UIEventListener>().OnDragStartDelegateList += UIEventListener.blockDragEvent;
        yield return new WaitForSeconds(1f);
        slgPeopleManager.resetMoveInPeopleParameters();

        maya.transform.position = mayaFarmhousePos;
        cameraCtrl.mouseLock = true;
        yield return StartCoroutine(moveCameraTo(new Vector2(farmhouse.transform.position.x, 2f)));

        // Move-in is paused before the last cutscene, which is placed at the camera's x with y 2.1
        // and z -4.
        slgPeopleManager.pauseMoveInPeople();
        Vector3 cameraPos = new Vector3(cameraCtrl.transform.position.x, 0f, 0f);
        yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial7-a-2"],
                                                        cameraPos + new Vector3(0, 2.1f, -4)));

        yield break;
    }
}
