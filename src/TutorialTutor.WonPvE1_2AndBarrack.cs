/*
 * Runs three tutorial stages as coroutines on the shared TutorialTutor fields such as cameraCtrl,
 * blocker, clickPointer and windowManager. The PvE steps use a fixed pattern: highlight a target,
 * place the click pointer, poll cameraCtrl every frame until the last touched object is that
 * target with an "OnTap" or "OnPressEnd" event, then hide and unhighlight it. After the first PvE
 * exit, the game state is reset and the "SLG" scene is loaded. In the two barrack stages, the code
 * spawns helpers, freezes camera panning, lets villagers walk in, waits until the barrack holds
 * enough occupants, then restores the camera boundary and drag blocking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class TutorialTutor : MonoBehaviour
{
    /// <summary>
    /// Guides three taps in a row: stage button, the summary dialog's Attack button, then the dino
    /// select OK button. After the last tap it loops forever yielding null, so it never finishes by
    /// itself.
    /// </summary>
    private IEnumerator startWinningPvE1_2Sequence()
    {
        // One frame passes after the blocker is enabled before the cave scene and its buttons are
        // read.
        enableBlocker();
        yield return null;

        var caveScene = PvEcaveScene.getRuntime().GetComponent<PvEcaveScene>();
        // Takes the second button of the first map, so maps[0] and buttons[1] must exist when this
        // runs.
        Transform stageBtn = caveScene.maps[0].buttons[1].transform;
        highlight(stageBtn);

        instructionText.setText(dbManager.localeString("tutorial", "ins5-a-2"));
        // With the button at (2, 1, 0), the pointer lands at (2.15, 0.2, -0.1), slightly right of
        // and below the button. The panel then sits 1.6 further right, at (3.75, 0.2, -0.1).
        clickPointer.position = stageBtn.transform.position + new Vector3(0.15f, -0.8f, -0.1f);
        instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

        while (true)
        {
            // cameraCtrl reports the last touched object and event name, and either a tap or a
            // press end counts. Each failed check waits one frame, so the test runs once per
            // frame.
            if (cameraCtrl.getLastObject() == stageBtn &&
                (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
            {
                break;
            }
            yield return null;
        }

        hideItems(new Transform[] { clickPointer, instructionPanel });
        unHighlight(new Transform[] { stageBtn });
        // The summary dialog's Attack child is looked up only after this pause.
        yield return new WaitForSeconds(0.6f);

        var stageSumDlg = windowManager.pveDialogs.pveStageSummaryDialog;
        // The button is found by its child name under the dialog, so a rename of that child breaks
        // this step.
        Transform attackBtn = stageSumDlg.transform.Find("Attack");
        highlight(attackBtn);
        clickPointer.position = attackBtn.transform.position + new Vector3(0.15f, -0.6f, -0.1f);

        while (true)
        {
            if (cameraCtrl.getLastObject() == attackBtn &&
                (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
            {
                break;
            }
            yield return null;
        }

        hideItems(new Transform[] { clickPointer });
        unHighlight(new Transform[] { attackBtn });
        yield return new WaitForSeconds(0.4f);

        // Same wait-for-tap pattern as above, with the OK button of the dino select dialog; the
        // instruction panel was already hidden and is not shown again.
        var dinoSelectDlg = windowManager.pveDialogs.dinoSelectDialog;
        Transform okBtn = dinoSelectDlg.okButton.transform;
        highlight(okBtn);
        clickPointer.position = okBtn.transform.position + new Vector3(0.15f, -0.6f, -0.1f);

        while (true)
        {
            if (cameraCtrl.getLastObject() == okBtn &&
                (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
            {
                break;
            }
            yield return null;
        }

        hideItems(new Transform[] { clickPointer });
        unHighlight(new Transform[] { okBtn });
        yield return null;

        // Keeps the coroutine alive without doing anything further.
        while (true)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Skips any running cutscene, plays the follow-up cutscene, guides a tap on the PvE return
    /// button, then updates progress and switches to the "SLG" scene.
    /// </summary>
    private IEnumerator fromPve1_2ToTutorial5fSequence()
    {
        yield return null;
        // The current cutscene is skipped and awaited first, so the new one does not start over
        // it.
        yield return StartCoroutine(dbManager.skipCurrentCutscene());
        yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Cutscene1-2-2"], cameraCtrl.transform.position + new Vector3(0f, 0f, -4f)));
        var mayaActor = cutscenePlayer.actors["Maya"];
        // Maya is placed relative to the camera: a camera at (x, y, z) puts her at (x + 1.5, y -
        // 2.1, z - 4).
        mayaActor.transform.position = cameraCtrl.transform.position + new Vector3(1.5f, -2.1f, -4f);

        enableBlocker();

        windowManager.showNaviBars();
        var exitBtn = windowManager.pveNaviBars.returnBtn.transform;
        highlight(exitBtn);

        instructionText.setText(dbManager.localeString("tutorial", "ins3-b-4"));
        clickPointer.position = exitBtn.transform.position + new Vector3(0.15f, -0.8f, -0.1f);
        // Unlike the stage sequence, the panel goes 1.6 to the left of the pointer here.
        instructionPanel.position = clickPointer.position + Vector3.left * 1.6f;

        while (true)
        {
            if (cameraCtrl.getLastObject() == exitBtn &&
                (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
            {
                break;
            }
            yield return null;
        }

        hideItems(new Transform[] { clickPointer, instructionPanel });
        unHighlight(new Transform[] { exitBtn });
        yield return null;

        // Progress is written before the fade and scene load, so it is set before this scene is
        // left.
        dbManager.tribeInfo.pveProgress[2] = 0;
        missionCenter.upgradeTutorialProgress();

        yield return StartCoroutine(cameraCtrl.fadeOut());
        LoadingScreen.loadNextScene("SLG");
        // The coroutine keeps waiting while the loading screen takes over.
        yield return new WaitForSeconds(10.0f);
    }

    /// <summary>
    /// Spawns Stone, John and Keen, locks most of the village UI, and waits until the tutorial
    /// mission is accepted. It then freezes the camera, plays two cutscenes, and lets villagers
    /// move in until the barrack holds at least one person. Finally it restores the camera and drag
    /// blocking and destroys Stone.
    /// </summary>
    private IEnumerator moveShielderToBarrack()
    {
        // Stone is spawned at a fixed point, and its SLGpeople child is initialized with the
        // parent Villager. Its x scale is flipped to mirror it, and drag is locked so it cannot be
        // moved.
        SLGpeople stone = ((Transform)Instantiate(Resources.Load<Transform>("Tribe/Tutorial_stone"), new Vector3(1f, 0f, -5.2f), Quaternion.identity)).Find("SLGPeople").GetComponent<SLGpeople>();
        stone.initialize(stone.transform.parent.GetComponent<Villager>(), tribalManager);
        stone.villager.transform.localScale = new Vector3(-1f, 1f, 1f);
        stone.villager.sAnim.state.SetAnimation(0, "idle_village", true);
        stone.slgDrager.dragLock = true;

        // The navi bars are shown, but the event, chat and store bars are hidden again right away,
        // and only the separate event button is shown.
        windowManager.showNaviBars();
        windowManager.naviBars.eventNaviBar.hide();
        windowManager.naviBars.chatNaviBar.hide();
        windowManager.naviBars.storeNaviBar.hide();
        eventBtn.show();

        UIEventListener uie = tribalManager.houseManager.totem.transform.Find("SLGTotem(Clone)").GetComponent<UIEventListener>();
        // Clearing these delegate lists makes taps on the totem and the dino lab do nothing. They
        // are not refilled anywhere in this file.
        uie.OnTapDelegateList.Clear();
        uie.OnPressEndDelegateList.Clear();

        uie = tribalManager.zooManager.dinoLab.GetComponent<UIEventListener>();
        uie.OnTapDelegateList.Clear();
        uie.OnPressEndDelegateList.Clear();

        // These building sections are blocked in the house navi bar, and this file never unblocks
        // them.
        HouseNaviBar.NaviBuildingSectionID[] blockedSections = {
            HouseNaviBar.NaviBuildingSectionID.Totem,
            HouseNaviBar.NaviBuildingSectionID.EvoWorkshop,
            HouseNaviBar.NaviBuildingSectionID.Farmhouse,
            HouseNaviBar.NaviBuildingSectionID.Apiary,
            HouseNaviBar.NaviBuildingSectionID.HealingShrine,
            HouseNaviBar.NaviBuildingSectionID.DinoLab
        };
        windowManager.houseDialogs.houseNaviBar.setSectionsBlock(blockedSections);

        UIButton salvageDinoBtn = windowManager.houseDialogs.zooEditDlg.salvageBtn;
        // The salvage, dino list, shop, daily bonus and exchange buttons are disabled with grey
        // labels (0.5, 0.5, 0.5), and this file never enables them again.
        UIButton.disableLabeledButton(salvageDinoBtn, salvageDinoBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));

        UIButton dinoBtn = windowManager.menuDialogs.mainMenuDialog.transform.Find("DinoList").GetComponent<UIButton>();
        UIButton.disableLabeledButton(dinoBtn, dinoBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));

        UIButton shopBtn = windowManager.menuDialogs.mainMenuDialog.transform.Find("Shop").GetComponent<UIButton>();
        UIButton.disableLabeledButton(shopBtn, shopBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));

        UIButton dailyBonusBtn = windowManager.menuDialogs.mainMenuDialog.transform.Find("DailyBonus").GetComponent<UIButton>();
        UIButton.disableLabeledButton(dailyBonusBtn, dailyBonusBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));

        UIButton exchangeBtn = windowManager.menuDialogs.mainMenuDialog.transform.Find("Exchange").GetComponent<UIButton>();
        UIButton.disableLabeledButton(exchangeBtn, exchangeBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));

        CombatModeSelectDialog cmsDlg = windowManager.pvpDialogs.combatModeSelectDialog;
        // PvE mode selection stays locked until the mission is accepted further down.
        cmsDlg.pveLock = true;

        // Guide mission 1022 is inserted before the guide bar is shown.
        missionCenter.insertGuideMission(1022);

        MissionGuideBar bar = windowManager.naviBars.missionGuideBar;
        bar.show();
        PositionNaviBar posBar = windowManager.naviBars.positionNaviBar;
        // This 0.9 left shift is undone by a 0.9 right shift after the mission loop, so the two
        // must stay equal.
        posBar.transform.position += Vector3.left * 0.9f;
        posBar.show();

        // From (-23, 2, 0), John spawns at (-21.5, 0, -4) and Keen at (-21, 0, -4).
        Vector3 startingPos = new Vector3(-23, 2, 0);

        SLGpeople john = ((Transform)Instantiate(Resources.Load<Transform>("Tribe/Tutorial_john"),
            startingPos + new Vector3(1.5f, -2f, -4f), Quaternion.identity)).Find("SLGPeople").GetComponent<SLGpeople>();
        john.initialize(john.transform.parent.GetComponent<Villager>(), tribalManager);
        // John first runs the fade-in AI, then the tutorial NPC AI with this tutor passed in.
        john.aiCtrl.setAI("AIfadein");
        john.aiCtrl.addAI("AItutorialNPC", -1f, this);
        john.transform.parent.localScale = new Vector3(-1f, 1f, 1f);

        SLGpeople keen = ((Transform)Instantiate(Resources.Load<Transform>("Tribe/HOC_keen"),
            startingPos + new Vector3(2f, -2f, -4f), Quaternion.identity)).Find("SLGPeople").GetComponent<SLGpeople>();
        keen.initialize(keen.transform.parent.GetComponent<Villager>(), tribalManager);
        keen.villager.sAnim.state.SetAnimation(0, "idle_village", true);
        keen.transform.parent.localScale = new Vector3(-1f, 1f, 1f);

        DinoListDialog dinoListDlg = windowManager.dinoDialogs.dinoListDialog;

        // The flag is reset first so an earlier accept cannot end the loop. Each frame, while any
        // window is showing or the dino list is open, the event button and Stone are hidden.
        // Otherwise the bars and Stone are shown again, which undoes changes made by other UI.
        acceptTutorialMission.reset();
        while (true)
        {
            if (windowManager.isShowing() || !dinoListDlg.isHiding())
            {
                eventBtn.hide();
                stone.villager.gameObject.SetActive(false);
            }
            else
            {
                windowManager.naviBars.eventNaviBar.hide();
                windowManager.naviBars.chatNaviBar.hide();
                windowManager.naviBars.storeNaviBar.hide();
                if (bar.isHiding) bar.show();
                posBar.show();
                eventBtn.show();
                stone.villager.gameObject.SetActive(true);
            }
            if (acceptTutorialMission.isOn()) break;
            yield return null;
        }

        // Reverts the UI changes from before the loop and unlocks PvE.
        windowManager.hideNaviBars();
        bar.hide();
        posBar.transform.position += Vector3.right * 0.9f;
        posBar.hide();
        eventBtn.hide();
        cmsDlg.pveLock = false;

        StopSign stopSign = tribalManager.houseManager.stopSign;
        yield return StartCoroutine(moveCameraTo(startingPos));
        enableBlocker();
        // A copy of the boundary is kept, then a zero-size rect at the camera stops it from
        // panning.
        Rect originBoundary = new Rect(cameraCtrl.mouseBoundary);
        cameraCtrl.mouseBoundary = new Rect(cameraCtrl.transform.position.x, cameraCtrl.transform.position.y, 0f, 0f);
        blocker.position = new Vector3(0f, 0f, -2.05f);
        // Removing blockDragEvent from the blocker lets drags start, so villagers can be dragged.
        // It is added back after the barrack loop, and the two must stay paired.
        blocker.GetComponent<UIEventListener>().OnDragStartDelegateList -= UIEventListener.blockDragEvent;
        Barrack barrack = tribalManager.houseManager.barrack;
        // The spawned John and Keen are removed, and the cutscene actors of the same names take
        // over at matching offsets from the camera.
        Destroy(john.transform.parent.gameObject);
        Destroy(keen.transform.parent.gameObject);

        yield return cutscenePlayer.play(dbManager.cutscenes["Tutorial6-a-1"], new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));
        var keenActor = cutscenePlayer.actors["Keen"];
        keenActor.transform.position = cameraCtrl.transform.position + new Vector3(-1.5f, -2f, -4f);
        var johnActor = cutscenePlayer.actors["John"];
        johnActor.transform.position = cameraCtrl.transform.position + new Vector3(-2f, -2f, -4f);

        // Villagers start moving in with these parameters, and the 5.5 second wait lets them
        // arrive before the mouse is unlocked.
        slgPeopleManager.setMoveInPeopleParameters(5, 0, 0.1f);
        slgPeopleManager.resumeMoveInPeople();
        yield return new WaitForSeconds(5.5f);

        cameraCtrl.mouseLock = false;
        yield return new WaitForSeconds(0.6f);

        yield return cutscenePlayer.play(dbManager.cutscenes["Tutorial6-a-2"], new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));
        keenActor.transform.position = cameraCtrl.transform.position + new Vector3(-1.5f, -2f, -4f);
        johnActor.transform.position = cameraCtrl.transform.position + new Vector3(-2f, -2f, -4f);
        // The rect has zero height at the old yMax, so the camera can only pan sideways. For
        // example, xMin -30, yMax 5 and a barrack at x -10 allow x from -30 to -10 with y fixed at
        // 5.
        cameraCtrl.mouseBoundary = Rect.MinMaxRect(originBoundary.xMin, originBoundary.yMax, barrack.transform.position.x, originBoundary.yMax);
        yield return new WaitForSeconds(0.6f);

        // Each frame, the blocker is re-enabled and the drag pointer is shown next to the stop
        // sign only while the newest villager has a dialog bubble. The loop ends once the barrack
        // holds at least one person.
        Villager targetVillager = null;
        while (true)
        {
            enableBlocker();
            targetVillager = slgPeopleManager.newPeople;
            if (targetVillager == null || (targetVillager != null && targetVillager.slgPeople.slgTalker.currentDialogBubble == null))
            {
                hideItems(new Transform[] { dragPointerD });
            }
            else
            {
                dragPointerD.position = new Vector3(stopSign.transform.position.x - 0.4f, -0.2f, -9f);
            }
            if (barrack.peopleInHouse.Count > 0)
            {
                break;
            }
            yield return null;
        }

        blocker.GetComponent<UIEventListener>().OnDragStartDelegateList += UIEventListener.blockDragEvent;

        yield return new WaitForSeconds(0.5f);
        // Move-in settings are reset, the camera returns to the start, and move-in is paused
        // before the original boundary comes back.
        slgPeopleManager.resetMoveInPeopleParameters();
        yield return StartCoroutine(moveCameraTo(startingPos));
        yield return new WaitForSeconds(0.2f);
        slgPeopleManager.pauseMoveInPeople();
        cameraCtrl.mouseBoundary = originBoundary;

        Destroy(stone.transform.parent.gameObject);
    }

    /// <summary>
    /// Same barrack flow for a second villager. Keen and John are reused as cutscene actors instead
    /// of being spawned, there is no mission step, and the loop waits for more than one occupant.
    /// It ends with a closing cutscene.
    /// </summary>
    private IEnumerator moveGuardianToBarrack()
    {
        SLGpeople stone = ((Transform)Instantiate(Resources.Load<Transform>("Tribe/Tutorial_stone"), new Vector3(1f, 0f, -5.2f), Quaternion.identity)).Find("SLGPeople").GetComponent<SLGpeople>();
        stone.initialize(stone.transform.parent.GetComponent<Villager>(), tribalManager);
        stone.villager.transform.localScale = new Vector3(-1f, 1f, 1f);
        stone.villager.sAnim.state.SetAnimation(0, "idle_village", true);
        stone.slgDrager.dragLock = true;

        Vector3 startingPos = new Vector3(-23, 2, 0);

        // The actor is loaded only if absent, so this works whether or not an earlier cutscene
        // left Keen behind.
        if (!cutscenePlayer.actors.ContainsKey("Keen"))
        {
            cutscenePlayer.loadCutsceneActor("Keen");
            cutscenePlayer.actors["Keen"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
        }
        CutsceneActor keenActor = cutscenePlayer.actors["Keen"];
        // Keen is set to stay at a fixed offset from the start position.
        keenActor.transform.position = startingPos + new Vector3(-1.5f, -2f, -4f);
        ((CutsceneNPC)keenActor).stay();

        if (!cutscenePlayer.actors.ContainsKey("John"))
        {
            cutscenePlayer.loadCutsceneActor("John");
            cutscenePlayer.actors["John"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
        }
        CutsceneActor johnActor = cutscenePlayer.actors["John"];
        johnActor.transform.position = startingPos + new Vector3(-2f, -2f, -4f);
        ((CutsceneNPC)johnActor).stay();

        StopSign stopSign = tribalManager.houseManager.stopSign;
        windowManager.hideNaviBars();
        yield return StartCoroutine(moveCameraTo(startingPos));

        yield return cutscenePlayer.play(dbManager.cutscenes["Tutorial6-b-1"], new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));
        keenActor.transform.position = cameraCtrl.transform.position + new Vector3(-1.5f, -2f, -4f);
        johnActor.transform.position = cameraCtrl.transform.position + new Vector3(-2f, -2f, -4f);
        enableBlocker();
        Rect originBoundary = new Rect(cameraCtrl.mouseBoundary);
        cameraCtrl.mouseBoundary = new Rect(cameraCtrl.transform.position.x, cameraCtrl.transform.position.y, 0f, 0f);
        blocker.position = new Vector3(0f, 0f, -2.05f);
        blocker.GetComponent<UIEventListener>().OnDragStartDelegateList -= UIEventListener.blockDragEvent;
        Barrack barrack = tribalManager.houseManager.barrack;

        // The last move-in parameter is 1f here, compared with 0.1f in the shielder stage.
        slgPeopleManager.setMoveInPeopleParameters(5, 0, 1f);
        slgPeopleManager.resumeMoveInPeople();
        yield return new WaitForSeconds(5.5f);

        cameraCtrl.mouseLock = false;
        // Same sideways-only boundary as the shielder stage, ending at the barrack's x.
        cameraCtrl.mouseBoundary = Rect.MinMaxRect(originBoundary.xMin, originBoundary.yMax, barrack.transform.position.x, originBoundary.yMax);
        yield return new WaitForSeconds(0.6f);

        Villager targetVillager = null;
        while (true)
        {
            enableBlocker();
            targetVillager = slgPeopleManager.newPeople;
            if (targetVillager == null || (targetVillager != null && targetVillager.slgPeople.slgTalker.currentDialogBubble == null))
            {
                hideItems(new Transform[] { dragPointerD });
            }
            else
            {
                dragPointerD.position = new Vector3(stopSign.transform.position.x - 0.4f, -0.2f, -9f);
            }
            // With more than one person required, the loop needs a second occupant beyond any
            // single one already in the barrack.
            if (barrack.peopleInHouse.Count > 1)
            {
                break;
            }
            yield return null;
        }
        blocker.GetComponent<UIEventListener>().OnDragStartDelegateList += UIEventListener.blockDragEvent;

        yield return new WaitForSeconds(0.5f);
        slgPeopleManager.resetMoveInPeopleParameters();
        yield return StartCoroutine(moveCameraTo(startingPos));
        yield return new WaitForSeconds(0.2f);
        // Here the boundary is restored before move-in is paused, which is the reverse of the
        // shielder stage.
        cameraCtrl.mouseBoundary = originBoundary;
        slgPeopleManager.pauseMoveInPeople();

        yield return cutscenePlayer.play(dbManager.cutscenes["Tutorial6-b-2"], new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f));
        // Only John is repositioned after the closing cutscene.
        johnActor.transform.position = cameraCtrl.transform.position + new Vector3(-2f, -2f, -4f);

        Destroy(stone.transform.parent.gameObject);
    }
}
