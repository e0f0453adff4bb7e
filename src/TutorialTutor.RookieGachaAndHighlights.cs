/*
 * Runs two scripted tutorial steps as coroutines, together with the helpers they share.
 * completeRookieSequence plays a cutscene and marks mission 1032 finished. It then leads the
 * player to open the mission menu, press the mission's action button and close the dialog.
 * purchaseGachaSequence leads the player into the totem dialog and through two taps of NPC speech
 * to one summon button. It then waits out the gacha, has the player close the dialog and plays a
 * final cutscene. Each step poses clickPointer and instructionPanel, then polls state once per
 * frame. highlight records positions in highlightNotes that only unHighlight puts back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public partial class TutorialTutor : MonoBehaviour
{
    IEnumerator completeRookieSequence()
    {
        Totem totem = tribalManager.houseManager.totem;
        float x = totem.transform.position.x;
        // Centres the camera on the totem's x at height 2 and hides the nav bars before the
        // cutscene.
        cameraCtrl.moveTo(new Vector2(x, 2f), true);
        showStatusBar();
        windowManager.hideNaviBars();

        // The cutscene uses origin (0, 2.1, -4); afterwards Stone and Maya are moved to fixed
        // spots.
        yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial8-a"], new Vector3(0f, 2.1f, -4f)));

        // Put back Stone
        var stone = cutscenePlayer.actors["Stone"];
        stone.transform.position = new Vector3(-1.5f, 0, -4f);
        var maya = cutscenePlayer.actors["Maya"];
        maya.transform.position = new Vector3(0f, 2.1f, -4f) + cutscenePlayer.positionAnchors[3].localPosition;

        // Complete mission 1032.
        dbManager.missionCenter.missions.Find(mission => mission.taskID == 1032).finished = true;

        // Show status bar and finger to mission
        showStatusBar();
        windowManager.showNaviBars();
        windowManager.naviBars.storeNaviBar.hide();
        // With the filter at -7.9, the default highlight z of -8 places the mission button 0.1
        // lower in z than the filter.
        cameraCtrl.showFilter(-7.9f);
        Transform missionBtn = windowManager.naviBars.slgSliderPanel.menuNaviBar.missionBtn.transform;
        highlight(missionBtn);
        clickPointer.position = missionBtn.position + new Vector3(0.15f, -0.7f, -1f);
        instructionText.setText(dbManager.localeString("tutorial", "ins21-1"));
        instructionPanel.position = clickPointer.position + new Vector3(1.6f, 0, 0);

        // Waits until any window shows, which is taken as the mission dialog opening.
        while (true)
        {
            if (windowManager.isShowing()) break;
            yield return null;
        }
        hideItems(clickPointer, instructionPanel);
        unHighlight(missionBtn);

        // Highlight mission dialog's 'complete mission action' button.
        cameraCtrl.showFilter(-6f);
        highlight(windowManager.menuDialogs.missionDialog.transform, -6.1f);
        // Back, Cancel, daily and achievement buttons are disabled, so only the mission's action
        // button can move the step on.
        UIButton btnBack = windowManager.menuDialogs.missionDialog.transform.Find("ButtonBack").GetComponent<UIButton>();
        btnBack.enabled = false;
        UIButton btnCancel = windowManager.menuDialogs.missionDialog.transform.Find("ButtonCancel").GetComponent<UIButton>();
        btnCancel.enabled = false;
        UIButton btnDialy = windowManager.menuDialogs.missionDialog.transform.Find("DialyMissionBtn").GetComponent<UIButton>();
        btnDialy.enabled = false;
        UIButton btnAchievement = windowManager.menuDialogs.missionDialog.transform.Find("AchievementMissionBtn").GetComponent<UIButton>();
        btnAchievement.enabled = false;

        // Takes the first child named "MissionDisplay(Clone)" under the scroll content, so one
        // must exist at this point.
        MissionDisplay display = windowManager.menuDialogs.missionDialog.transform.Find("ScrollField/Content/MissionDisplay(Clone)").GetComponent<MissionDisplay>();
        clickPointer.position = display.actionBtn.transform.position + new Vector3(0.15f, -0.7f, -1f);
        instructionText.setText(dbManager.localeString("tutorial", "ins21-2"));
        instructionPanel.position = clickPointer.position + new Vector3(0, -1.2f, 0);

        while (true)
        {
            // OnTap() of cameraCtrl doesn't handle the situation of 'dest == null', so OnPressEnd() is needed.
            if (cameraCtrl.getLastObject() == display.actionBtn.transform && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
                break;
            yield return null;
        }
        hideItems(clickPointer, instructionPanel);
        // This timing is only for the sake of that complete mission action generates new dialog.
        btnBack.enabled = false;
        // Only Cancel is re-enabled here; Back is re-enabled after the dialog closes.
        btnCancel.enabled = true;
        btnDialy.enabled = false;
        btnAchievement.enabled = false;

        // Hints to click close button.
        clickPointer.position = btnCancel.transform.position + new Vector3(0.15f, -0.7f, -1f);
        instructionText.setText(dbManager.localeString("tutorial", "ins9-9"));
        instructionPanel.position = clickPointer.position + Vector3.left * 1.6f;

        // Waits until no window shows, meaning the player closed the mission dialog.
        while (true)
        {
            if (!windowManager.isShowing()) break;
            yield return null;
        }
        hideItems(clickPointer, instructionPanel);
        cameraCtrl.hideFilter();
        unHighlight(windowManager.menuDialogs.missionDialog.transform);
        btnBack.enabled = true;
    }

    IEnumerator purchaseGachaSequence()
    {
        Totem totem = tribalManager.houseManager.totem;
        float x = totem.transform.position.x;
        cameraCtrl.moveTo(new Vector2(x, 2f), true);
        showStatusBar();
        windowManager.hideNaviBars();

        yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial8-b"], new Vector3(0f, 2.1f, -4f)));

        // Put back Stone
        CutsceneActor stone = cutscenePlayer.actors["Stone"];
        // Unlike the rookie step, Stone goes to cutscene anchor 0 rather than a fixed point.
        stone.transform.position = new Vector3(0, 2.1f, -4f) + cutscenePlayer.positionAnchors[0].localPosition;
        CutsceneActor maya = cutscenePlayer.actors["Maya"];
        maya.transform.position = new Vector3(0f, 2.1f, -4f) + cutscenePlayer.positionAnchors[3].localPosition;

        // Instruct how to purchase the best dragon egg in town.
        cameraCtrl.showFilter(-5f);
        highlight(totem.transform);
        highlight(stone.transform);
        highlight(maya.transform);
        instructionText.setText(dbManager.localeString("tutorial", "ins11-1"));
        // The pointer uses a fixed world position, not one taken from a transform.
        clickPointer.position = new Vector3(1, -0.3f, -9.7f);
        instructionPanel.position = clickPointer.position + Vector3.right * 1.6f;

        while (true) {
            if (windowManager.isShowing()) break;
            yield return null;
        }
        // Once the dialog opens, Stone and Maya are parked out of view and only the totem is
        // unhighlighted.
        hideItems(clickPointer, instructionPanel, stone.transform, maya.transform);
        unHighlight(totem.transform);

        // Buy the egg
        TotemEditDialog totemDlg = windowManager.houseDialogs.totemEditDlg;
        UIButton cancelBtn = totemDlg.transform.Find("ButtonCancel").GetComponent<UIButton>();
        // The blocker is placed 7.9 below the camera's z, here and again after the buy button is
        // highlighted.
        enableBlocker(-7.9f);
        // Maya instructs
        Transform buyBtn = null;
        UIContent content = totemDlg.gachaPage.transform.Find("ScrollField/Content").GetComponent<UIContent>();
        GachaDisplay[] gachaList = content.transform.GetComponentsInChildren<GachaDisplay>();
        // Requires a gacha entry whose data.id is 2. The content is scrolled to y = -(entry y +
        // 1); for example, an entry at local y -3 puts the content at y 2.
        foreach (var g in gachaList)
        {
            if (g.data.id == 2)
            {
                buyBtn = g.summon1Btn.transform;
                content.transform.localPosition = new Vector3(content.transform.localPosition.x, -(g.transform.localPosition.y + 1), content.transform.localPosition.z);
                break;
            }
        }
        highlight(buyBtn);
        enableBlocker(-7.9f);

        // Waits 0.6 seconds before Maya's first line. Each line then needs one full click, with
        // 0.1 seconds between the lines.
        yield return new WaitForSeconds(0.6f);
        totemDlg.npcSpeaks(dbManager.localeString("tutorial", "ins11-2"));
        yield return StartCoroutine(waitForClick());
        totemDlg.npcSpeaks(dbManager.localeString("tutorial", "ins11-3"));
        yield return new WaitForSeconds(0.1f);
        yield return StartCoroutine(waitForClick());
        clickPointer.position = buyBtn.position + new Vector3(0.4f, -0.56f, -1f);
        instructionText.setText(dbManager.localeString("tutorial", "ins11-5"));
        instructionPanel.position = clickPointer.position + new Vector3(1.6f, 0, 0);

        while (true)
        {
            // OnTap() of cameraCtrl doesn't handle the situation of 'dest == null', so OnPressEnd() is needed.
            if (cameraCtrl.getLastObject() == buyBtn && (cameraCtrl.getLastEvent() == "OnTap" || cameraCtrl.getLastEvent() == "OnPressEnd"))
                break;
            yield return null;
        }
        unHighlight(buyBtn);
        hideItems(clickPointer, instructionPanel);

        // Wait until confirm_spend_soulgem_dialog disappears.
        UIButton noBtn = GameObject.Find("ConfirmSpendSoulgemDialog(Clone)").transform.Find("NoButton").GetComponent<UIButton>();
        // Tutor can't click away spend soulgem confirmation dialog.
        UIButton.disableLabeledButton(noBtn, noBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));
        // The confirmation dialog is looked up by name right after the tap, so it must exist by
        // then. With its No button greyed out, the totem dialog hiding and then showing again
        // marks the gacha starting and returning.
        while (true)
        {
            if (totemDlg.isHiding()) break;
            yield return null;
        }
        
        // Wait until gacha player returns.
        while (true)
        {
            if (!totemDlg.isHiding()) break;
            yield return null;
        }

        // Instructs to click cancel btn of totemDlg.
        highlight(cancelBtn.transform);
        // Re-enables the No button that was greyed out on the confirmation dialog.
        noBtn.enabled = true;
        clickPointer.position = cancelBtn.transform.position + new Vector3(0.1f, -0.86f, -1f);
        instructionText.setText(dbManager.localeString("tutorial", "ins11-6"));
        instructionPanel.position = clickPointer.position + new Vector3(-1.6f, 0, 0);

        while (true)
        {
            if (!windowManager.isShowing()) break;
            yield return null;
        }
        // Restores the status bar and hides the nav bars before the closing cutscene, which is
        // centred on the camera's current x.
        showStatusBar();
        windowManager.hideNaviBars();
        unHighlight(cancelBtn.transform);
        hideItems(clickPointer, instructionPanel);

        // Tasks completed!
        yield return StartCoroutine(cutscenePlayer.play(dbManager.cutscenes["Tutorial8-c"], new Vector3(cameraCtrl.transform.position.x, 2.1f, -4f)));
    }

    /// <summary>
    /// The original position is recorded only on the first call; later calls on the same target,
    /// even with a different z, change nothing. Only z is moved.
    /// </summary>
    void highlight(Transform target, float zOverride = -8f)
    {
        if (!highlightNotes.ContainsKey(target))
        {
            highlightNotes.Add(target, target.position);
            Vector3 newPos = target.position;
            newPos.z = zOverride;
            target.position = newPos;
        }
    }

    void unHighlight(params Transform[] target)
    {
        foreach (var transform in target)
        {
            if (highlightNotes.ContainsKey(transform))
            {
                // Restores the whole recorded position, x and y included, so any move made while
                // highlighted is undone. Targets that were never highlighted are ignored.
                transform.position = highlightNotes[transform];
                highlightNotes.Remove(transform);
            }
        }
    }

    void enableBlocker(float zOverride = -7.9f)
    {
        // Vector3.forward is +z, so for example a camera at z -10 with the default places the
        // blocker at z -17.9.
        blocker.transform.position = cameraCtrl.transform.position + Vector3.forward * zOverride;
    }

    void disableBlocker()
    {
        // Parks the blocker at z 40.
        blocker.transform.position = new Vector3(0, 0, 40);
    }

    void hideItems(params Transform[] target)
    {
        foreach (var transform in target)
        {
            // Replaces the whole position with (0, 0, 100), so the steps set clickPointer and
            // instructionPanel positions again before showing them.
            transform.position = new Vector3(0, 0, 100);
        }
    }

    IEnumerator waitForClick()
    {
        // First, wait for click down.
        while (true)
        {
            // GetMouseButtonDown is true only in the frame a press starts, so a press already held
            // does not count; a fresh press and its release are both needed.
            if (Input.GetMouseButtonDown(0))
            {
                break;
            }
            yield return null;
        }
        // Then, wait for click release.
        while (true)
        {
            if (Input.GetMouseButtonUp(0))
            {
                break;
            }
            yield return null;
        }
        // Waits until the end of the release frame before returning to the caller.
        yield return new WaitForEndOfFrame();
    }

    static void bay(ResponseType x)
    {
    }
}
