using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using UnityEngine.SceneManagement;
#if UNITY_EDITOR
using UnityEditor;
#endif

public partial class TutorialTutor : MonoBehaviour
{
    IEnumerator addFriendSequence()
    {
        Vector3 startingPos = new Vector3(tribalManager.houseManager.postoffice.transform.position.x+1, 2, 0);
        cameraCtrl.moveTo(startingPos);
        windowManager.hideNaviBars();
        yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial5-b-1"], cameraCtrl.transform.position + new Vector3(0, 0.1f, -4.5f)));
        var mayaActor = cutscenePlayer.actors["Maya"];
        mayaActor.transform.position = cameraCtrl.transform.position + new Vector3(1.5f, -2, -4.5f);
        var johnActor = cutscenePlayer.actors["John"];
        johnActor.transform.position = cameraCtrl.transform.position + new Vector3(-1.5f, -2, -4.5f);
        var postOffice = tribalManager.houseManager.postoffice;
        cameraCtrl.showFilter(-5.0f);
        highlight(postOffice.transform, -8.0f);
        highlight(mayaActor.transform, -9.05f);
        highlight(johnActor.transform, -9.05f);
        instructionText.setText(dbManager.localeString("tutorial", "ins5-b-1"));
        clickPointer.position = new Vector3(startingPos.x, -0.4f, -9.1f);
        instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
        while (true)
        {
            if (windowManager.isShowing())
                break;
            yield return null;
        }
        unHighlight(postOffice.transform, mayaActor.transform, johnActor.transform);
        hideItems(instructionPanel, clickPointer);
        enableBlocker(-7.9f);
        yield return new WaitForSeconds(0.6f);
        var friendBtn = windowManager.houseDialogs.mailboxDlg.friendBtn;
        highlight(friendBtn.transform, -8.0f);
        instructionText.setText(dbManager.localeString("tutorial", "ins5-b-2"));
        clickPointer.position = friendBtn.transform.position + new Vector3(0.15f, -0.6f, -0.1f);
        instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
        while (true)
        {
            if (cameraCtrl.getLastObject() == friendBtn.transform && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
                break;
            yield return null;
        }
        unHighlight(friendBtn.transform);
        hideItems(instructionPanel, clickPointer);
        while (true)
        {
            if (!windowManager.menuDialogs.friendDialog.isHiding()) break;
            yield return null;
        }
        windowManager.menuDialogs.friendDialog.showRecommandPage(gameObject);
        yield return StartCoroutine(showTalkBubble(new CutsceneLine("John", dbManager.localeString("tutorial", "ins5-b-3"), "JohnHead")));

        var display = windowManager.menuDialogs.friendDialog.friendRecommandPage.transform.Find("ScrollField/Content/FriendListDisplay(Clone)");
        var addFriendBtn = display.Find("RecommandAction");
        cameraCtrl.showFilter(display.position.z + 0.01f);
        instructionText.setText(dbManager.localeString("tutorial", "ins5-b-4"));
        clickPointer.position = addFriendBtn.position + new Vector3(0.15f, -0.6f, -0.1f);
        instructionPanel.localPosition = clickPointer.position + Vector3.left * 1.6f;
        disableBlocker();
        while (true)
        {
            if (dbManager.socialHub.recommendList.Count <= 0) break;
            yield return null;
        }
        cameraCtrl.showFilter(-5.0f);
        enableBlocker(-7.9f);

        var friendListBtn = windowManager.menuDialogs.friendDialog.transform.Find("FriendListBtn");
        highlight(friendListBtn, -8.0f);
        instructionText.setText(dbManager.localeString("tutorial", "ins5-b-5"));
        clickPointer.position = friendListBtn.position + new Vector3(0.15f, -0.5f, -0.1f);
        instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
        while (true)
        {
            if (cameraCtrl.getLastObject() == friendListBtn && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
                break;
            yield return null;
        }
        unHighlight(friendListBtn);
        hideItems(instructionPanel, clickPointer);
        yield return StartCoroutine(showTalkBubble(new CutsceneLine("John", dbManager.localeString("tutorial", "ins5-b-6"), "JohnHead")));
        enableBlocker(-7.9f);

        var refreshBtn = windowManager.menuDialogs.friendDialog.transform.Find("RefreshButton");
        highlight(refreshBtn.transform, -8.0f);
        instructionText.setText(dbManager.localeString("tutorial", "ins5-b-7"));
        clickPointer.position = refreshBtn.transform.position + new Vector3(0.15f, -0.6f, -0.1f);
        instructionPanel.position = clickPointer.position + Vector3.right * -1.6f;
        windowManager.menuDialogs.friendDialog.forceResetRefreshButton();
        while (true)
        {
            if (cameraCtrl.getLastObject() == refreshBtn.transform && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
                break;
            yield return null;
        }
        unHighlight(refreshBtn.transform);
        hideItems(clickPointer, instructionPanel);
        while (true)
        {
            if (dbManager.socialHub.myFriendList.Count > 0) break;
            yield return null;
        }

        yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial5-b-2"], cameraCtrl.transform.position + new Vector3(0, 0.1f, -4.5f)));
        mayaActor.transform.position = cameraCtrl.transform.position + new Vector3(1.5f, -2, -4.5f);
        johnActor.transform.position = cameraCtrl.transform.position + new Vector3(-1.5f, -2, -4.5f);
        var cloverBtn = windowManager.menuDialogs.friendDialog.friendListPage.transform.Find("CloverButton");
        stillPointer.position = cloverBtn.position + new Vector3(0.15f, -0.6f, -1.1f);
        yield return StartCoroutine(showTalkBubble(new CutsceneLine("Maya", dbManager.localeString("tutorial", "ins5-b-8"), "MayaHead")));
        hideItems(stillPointer);
        var cancelBtn = windowManager.menuDialogs.friendDialog.transform.Find("ButtonCancel");
        highlight(cancelBtn.transform, -8.0f);
        instructionText.setText(dbManager.localeString("tutorial", "ins5-b-9"));
        clickPointer.position = cancelBtn.transform.position + new Vector3(0.15f, -0.6f, -0.1f);
        instructionPanel.position = clickPointer.position + Vector3.left * 1.6f;
        while (true)
        {
            if (!windowManager.isShowing()) break;
            yield return null;
        }
        unHighlight(cancelBtn.transform);
        hideItems(clickPointer, instructionPanel);
        windowManager.hideNaviBars();
        yield return null;
    }

    IEnumerator villageEventSequence()
    {
        var stoneObject = Instantiate(Resources.Load<Transform>("Tribe/Tutorial_stone"), new Vector3(1, 0, -5.2f), Quaternion.identity) as Transform;
        var stone = stoneObject.Find("SLGPeople").GetComponent<SLGpeople>();
        stone.initialize(stone.transform.parent.GetComponent<Villager>(), tribalManager);
        stone.villager.transform.localScale = new Vector3(-1, 1, 1);
        stone.villager.sAnim.state.SetAnimation(0, "idle_village", true);
        stone.slgDrager.dragLock = true;


        Vector3 startingPos = new Vector3(tribalManager.houseManager.postoffice.transform.position.x + 1, 2, 0);
        cameraCtrl.moveTo(startingPos);
        windowManager.hideNaviBars();
        enableBlocker(-6.0f);
        yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial5-c-1"], cameraCtrl.transform.position + new Vector3(0, 0.1f, -4.5f)));
        var mayaActor = cutscenePlayer.actors["Maya"];
        mayaActor.transform.position = cameraCtrl.transform.position + new Vector3(1.5f, -2, -2.1f);
        var johnActor = cutscenePlayer.actors["John"];
        johnActor.transform.position = cameraCtrl.transform.position + new Vector3(2.0f, -2, -2.1f);
        yield return StartCoroutine(slgTribalManager.issueTribalEvent(SLGtribalManager.TribalEventType.beeAttack));
        yield return StartCoroutine(moveCameraTo(new Vector3(-23, 2, 0)));
        yield return new WaitForSeconds(0.5f);
        var beeAttack = (AIbeeAttack)slgTribalManager.eventIssuer.aiCtrl.getCurrentAI();
        beeAttack.onTap(beeAttack.gameObject);
        instructionText.setText(dbManager.localeString("tutorial", "ins5-c-1"));

        while (true)
        {
            if (slgTribalManager.eventIssuer == null)
                break;
            clickPointer.position = slgTribalManager.eventIssuer.transform.position + new Vector3(0.15f, -0.3f, -0.1f);
            instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
            enableBlocker(-6.0f);
            highlight(slgTribalManager.eventIssuer.transform, -6.1f);
            if (slgTribalManager.eventIssuer.slgTalker != null && slgTribalManager.eventIssuer.slgTalker.currentDialogBubble != null)
                highlight(slgTribalManager.eventIssuer.slgTalker.currentDialogBubble.transform, -6.5f);
            cameraCtrl.moveTo(new Vector2(slgTribalManager.eventIssuer.villager.transform.position.x, 2));
            yield return null;
        }
        hideItems(clickPointer, instructionPanel);
        yield return StartCoroutine(moveCameraTo(startingPos));
        enableBlocker(-6.0f);
        yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial5-c-2"], cameraCtrl.transform.position + new Vector3(0, 0.1f, -4.5f)));
        mayaActor.transform.position = new Vector3(-2, 0, -4);
        johnActor.transform.position = cameraCtrl.transform.position + new Vector3(2, -2, -4.5f);
        yield return StartCoroutine(moveCameraTo(new Vector3(-0.5f, 2, 0), 3));
        Destroy(stone.transform.parent.gameObject);
    }
    IEnumerator friendPointGachaSequence()
    {
        {
            if (!cutscenePlayer.actors.ContainsKey("Stone"))
            {
                cutscenePlayer.loadCutsceneActor("Stone");
                cutscenePlayer.actors["Stone"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
            }
            var stone = cutscenePlayer.actors["Stone"];
            stone.transform.position = new Vector3(1, 0, -5.2f);
            stone.transform.localScale = new Vector3(-1, 1, 1);
            (stone as CutsceneNPC).stay();

            if (!cutscenePlayer.actors.ContainsKey("Maya"))
            {
                cutscenePlayer.loadCutsceneActor("Maya");
                cutscenePlayer.actors["Maya"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
            }
            var maya = cutscenePlayer.actors["Maya"];
            maya.transform.position = new Vector3(-2, 0, -4);
            (maya as CutsceneNPC).stay();
            Vector3 startingPos = new Vector3(-0.5f, 2, 0);
            cameraCtrl.moveTo(startingPos);
            windowManager.hideNaviBars();
            yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial5-d-1"], cameraCtrl.transform.position + new Vector3(0, 0.1f, -4f)));
            stone.transform.position = cameraCtrl.transform.position + new Vector3(1.5f, -2, -4);
            maya.transform.position = cameraCtrl.transform.position + new Vector3(-1.5f, -2, -4);
            yield return StartCoroutine(moveCameraTo(startingPos + Vector3.right * 0.5f, 0.5f));
            var totem = tribalManager.houseManager.totem.transform;
            cameraCtrl.showFilter(-5.0f);
            highlight(totem, -8.0f);
            highlight(stone.transform, -8.1f);
            highlight(maya.transform, -8.1f);
            instructionText.setText(dbManager.localeString("tutorial", "ins5-d-1"));
            clickPointer.position = new Vector3(1, -0.4f, -9.7f);
            instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
            while (true)
            {
                if (windowManager.isShowing())
                    break;
                yield return null;
            }
            hideItems(clickPointer, instructionPanel);
            unHighlight(totem);
            unHighlight(stone.transform);
            unHighlight(maya.transform);

            enableBlocker(-7.9f);
            var totemDlg = windowManager.houseDialogs.totemEditDlg;
            Transform buyBtn = null;
            var content = totemDlg.gachaPage.transform.Find("ScrollField/Content").GetComponent<UIContent>();
            var gachaList = content.transform.GetComponentsInChildren<GachaDisplay>();
            foreach (var g in gachaList)
            {
                if (g.data.id == 1)
                {
                    buyBtn = g.summon1Btn.transform;
                    content.transform.localPosition = new Vector3(content.transform.localPosition.x, -(g.transform.localPosition.y + 1f), content.transform.localPosition.z);
                    break;
                }
            }
            highlight(buyBtn, -8.0f);
            disableBlocker();
            yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial5-d-2"], cameraCtrl.transform.position + new Vector3(0, 0.1f, -4f)));
            enableBlocker(-7.9f);


            
            clickPointer.position = buyBtn.transform.position + new Vector3(0.4f, -0.56f, -1.0f);
            instructionText.setText(dbManager.localeString("tutorial", "ins5-d-2"));
            instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
            while (true)
            {
                if (cameraCtrl.getLastObject() == buyBtn && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
                    break;
                yield return null;
            }
            unHighlight(buyBtn);
            hideItems(clickPointer, instructionPanel);
            while (true)
            {
                if (totemDlg.isHiding())
                    break;
                yield return null;
            }
            while (true)
            {
                if (!totemDlg.isHiding())
                    break;
                yield return null;
            }
            yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial5-d-3"], cameraCtrl.transform.position + new Vector3(0, 0.1f, -4f)));

            var cancelBtn = totemDlg.transform.Find("ButtonCancel");
            highlight(cancelBtn, -8.0f);
            clickPointer.position = cancelBtn.transform.position + new Vector3(0.15f, -0.6f, -1.0f);
            instructionText.setText(dbManager.localeString("tutorial", "ins5-d-3"));
            instructionPanel.position = clickPointer.position + Vector3.left * 1.6f;
            while (true)
            {
                if (!windowManager.isShowing()) break;
                yield return null;
            }
            windowManager.hideNaviBars();
            unHighlight(cancelBtn);
            hideItems(clickPointer, instructionPanel);
            #region Leveling Dino Section
            tribalManager.zooManager.dinoLab.transform.Find("Watchtower/Maya").localPosition += Vector3.forward * 50;
            startingPos = new Vector3(ZooManager.getPositionX(1), 2, 0);
            maya.transform.position = startingPos + new Vector3(1.5f, -2, -4);
            yield return StartCoroutine(moveCameraTo(startingPos, 4f));
            #endregion
        }
    }
    IEnumerator levelingDinoSequence()
    {

        float x = ZooManager.getPositionX(1);
        cameraCtrl.moveTo(new Vector2(x, 2), true);
        windowManager.hideNaviBars();
        if (!cutscenePlayer.actors.ContainsKey("Maya"))
        {
            cutscenePlayer.loadCutsceneActor("Maya");
            cutscenePlayer.actors["Maya"].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
        }
        var maya = cutscenePlayer.actors["Maya"];
        maya.transform.position = new Vector3(x + 1.5f, 0, -4);
        maya.transform.localScale = new Vector3(-1, 1, 1);
        (maya as CutsceneNPC).stay();

        cameraCtrl.showFilter(-5.0f);
        Zoo targetZoo = tribalManager.zooManager.zoos.Find(y => y.positionID == 1);
        highlight(targetZoo.transform, -7.9f);
        highlight(targetZoo.dino.transform, -7.9f);
        highlight(maya.transform, -9.0f);

        instructionText.setText(dbManager.localeString("tutorial", "ins5-e-1"));
        clickPointer.position = new Vector3(x, -0.4f, -9.7f);
        instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;
        while (true)
        {
            if (windowManager.isShowing())
                break;
            yield return null;
        }
        hideItems(clickPointer, instructionPanel);
        unHighlight(targetZoo.transform, targetZoo.dino.transform, maya.transform);
        ZooEditDialog zooDlg = windowManager.houseDialogs.zooEditDlg;
        var levelingBtn = zooDlg.levelingBtn;

        enableBlocker(-7.9f);
        highlight(levelingBtn.transform, -8.0f);
        clickPointer.position = levelingBtn.transform.position + new Vector3(0.5f, -0.56f, -1.0f);
        instructionText.setText(dbManager.localeString("tutorial", "ins5-e-2"));
        instructionPanel.position = clickPointer.position + new Vector3(1.6f, 0, 0);
        while (true)
        {
            if (cameraCtrl.getLastObject() == levelingBtn.transform && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
                break;
            yield return null;
        }
        unHighlight(levelingBtn.transform);
        hideItems(instructionPanel, clickPointer);

        disableBlocker();
        DinoLevelingDialog levelingDlg = windowManager.dinoDialogs.dinoLevelingDialog;
        UIButton exitLevelingBtn = levelingDlg.transform.Find("ButtonCancel").GetComponent<UIButton>();
        exitLevelingBtn.enabled = false;
        UIButton backToZooBtn = levelingDlg.transform.Find("ButtonBack").GetComponent<UIButton>();
        backToZooBtn.enabled = false;
        BoxCollider2D confirmBtn = levelingDlg.transform.Find("ConfirmButton").GetComponent<BoxCollider2D>();
        DinoListDialog listDlg = windowManager.dinoDialogs.dinoListDialog;
        DinoListScrollAdder listDlgAdder = listDlg.transform.Find("ScrollField").GetComponent<DinoListScrollAdder>();
        UIButton exitListBtn = listDlg.transform.Find("ButtonCancel").GetComponent<UIButton>();
        exitListBtn.enabled = false;
        while (true)
        {
            if (!listDlg.isHiding())
                clickPointer.position = listDlgAdder.items[0].position + new Vector3(0, -0.64f, -1.0f);
            else if (levelingDlg.tributeDinoIDs.Count < 1)
            {
                clickPointer.position = levelingDlg.tributeDinoHint.transform.position + new Vector3(0.1f, -0.86f, -1f);
                confirmBtn.enabled = false;
            }
            else
            {
                clickPointer.position = confirmBtn.transform.position + new Vector3(0.5f, -0.56f, -1.0f);
                confirmBtn.enabled = true;
            }
            if (cameraCtrl.getLastObject() == confirmBtn.transform && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
                break;
            yield return null;
        }
        hideItems(clickPointer);
        exitListBtn.enabled = true;
        yield return new WaitForSeconds(2.0f);
        while (true)
        {
            if (!levelingDlg.isHiding()) break;
            yield return null;
        }
        enableBlocker(-7.9f);
        yield return new WaitForSeconds(0.6f);
        highlight(exitLevelingBtn.transform, -8.0f);
        exitLevelingBtn.enabled = true;
        clickPointer.position = exitLevelingBtn.transform.position + new Vector3(0.1f, -0.86f, -1.0f);
        instructionText.setText(dbManager.localeString("tutorial", "ins5-e-3"));
        instructionPanel.position = clickPointer.position + new Vector3(-1.6f, 0, 0);
        while (true)
        {
            if (!windowManager.isShowing()) break;
            yield return null;
        }
        unHighlight(exitLevelingBtn.transform);
        backToZooBtn.enabled = true;
        hideItems(clickPointer, instructionPanel);
        windowManager.hideNaviBars();
        yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial5-e-2"], new Vector3(x, 2.1f, -4f)));
        enableBlocker(-7.9f);
    }
    IEnumerator gotoPvE1_2AndWinSequence()
    {
        if (SceneManager.GetActiveScene().name != "PVE")
            yield return StartCoroutine(fromTutorial5fToPveSceneSequence());
        else if (dbManager.tribeInfo.pveProgress[1] == 0)
            yield return StartCoroutine(startWinningPvE1_2Sequence());
        else
            yield return StartCoroutine(fromPve1_2ToTutorial5fSequence());
    }
    IEnumerator fromTutorial5fToPveSceneSequence()
    {
        yield return null;
        Vector3 startingPos = new Vector3(ZooManager.getPositionX(1), 0, 0);
        cameraCtrl.moveTo(startingPos + Vector3.up * 2.1f, true);
        windowManager.hideNaviBars();
        enableBlocker(-7.9f);

        windowManager.naviBars.slgSliderPanel.show();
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

        var combatBtn = windowManager.naviBars.slgSliderPanel.combatNaviBar.combatBtn.transform;
        highlight(combatBtn, -8.0f);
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
        var pveBtn = windowManager.pvpDialogs.combatModeSelectDialog.pveBtn.transform;
        highlight(pveBtn, -8.0f);
        clickPointer.position = pveBtn.transform.position + new Vector3(0.15f, -0.8f, -0.1f);

        while (true)
        {
            if (cameraCtrl.getLastObject() == pveBtn && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
            {
                break;
            }
            yield return null;
        }
        hideItems(clickPointer);
        unHighlight(pveBtn);
        while (true)
        {
            yield return null;
        }
    }
}
