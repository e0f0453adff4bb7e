/*
 * Shows a guide bar for the current guide mission from the mission center, sized to fit its text
 * and rewards. A tap either moves the camera toward the mission's target or collects a finished
 * mission's rewards. Update runs a small state machine: standby waits for no open window and an
 * available mission, show watches for the mission turning finished, and moving waits for the
 * camera to stop before possibly opening the target tower's dialog. Text, rewards and the flash
 * sweep are animated with Cocos-style actions run on anchor, and the old actions are stopped
 * before new ones start. initialize must run first, and it leaves the bar hidden until show is
 * called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionGuideBar : MonoBehaviour
{
    /// <summary>
    /// Values for guideState. STATE_HIDE is set only by hide, and Update returns early while
    /// isHiding is true.
    /// </summary>
    private const int STATE_STANDBY = 0;
    private const int STATE_SHOW = 1;
    private const int STATE_HIDE = 2;
    private const int STATE_MOVING = 3;

    public GameObject anchor;
    public BoxCollider2D bgCollider;
    public GameObject bgLeft;
    public GameObject bgCenter;
    public GameObject bgRight;
    public TextMeshEx infoTitle;
    public TextMeshEx infoContent;
    public GameObject Reward;
    public ItemDisplay rewardItemDisplay01;
    public ItemDisplay rewardItemDisplay02;
    public GameObject FlashLight;
    public GameObject FlashLightRight;
    public GameObject FlashLightLeft;
    public ParticleSystem FireFlowerParticle;

    public UIScreenButton guideButton;

    /// <summary>
    /// currentMission is the mission on screen. latestMission and latestMissionFinished keep what
    /// was shown when the bar was last hidden, so enableGuide can play fireworks once if that
    /// mission was unfinished and the new one is finished.
    /// </summary>
    MissionDynamicInfoObject currentMission;
    MissionDynamicInfoObject latestMission;
    SpriteRenderer[] rewardRenders;
    SpriteRenderer[] flashLightRightRenders;
    SpriteRenderer[] flashLightLeftRenders;
    int guideState;
    float panelWidth;
    bool latestMissionFinished;
    /// <summary>
    /// currentMissionFinished holds the finished flag as last drawn by refeshInfos.
    /// completingMission blocks taps while missionComplete runs.
    /// </summary>
    bool currentMissionFinished;
    bool completingMission;

    DatabaseManager dbManager;
    TribalManager tribalManager;
    WindowManager windowManager;
    CameraControl cameraCtrl;
    /// <summary>
    /// Target of the last cameraMoveTo. A null tower means no dialog opens on arrival.
    /// </summary>
    Tower cameraMoveDestTower;
    Vector3 cameraMoveDest;

    /// <summary>
    /// Length in seconds of one flash sweep. Each of its three phases takes a third of it, and each
    /// fade takes half of it.
    /// </summary>
    const float FLASH_ANIME_TIME = 0.3f;

    public bool isHiding { get; private set; }

    /// <summary>
    /// Instantiates the prefab from Resources, parents it and places it at the given local offset.
    /// initialize still has to be called afterwards.
    /// </summary>
    public static MissionGuideBar Create(Transform parent, Vector3 offset)
    {
        MissionGuideBar guide = ((GameObject)Instantiate(Resources.Load("UI/SLG/MissionGuideBar"))).GetComponent<MissionGuideBar>();
        guide.transform.SetParent(parent);
        guide.transform.localPosition = offset;
        return guide;
    }
	
	/// <summary>
	/// Caches the runtime singletons and routes guide button taps to onGuideTouch by method name.
	/// It also collects the reward and flash sprite renderers that the fades and setGuidePanelWidth
	/// act on. The closing hide leaves the bar inactive until show is called.
	/// </summary>
	public void initialize(TribalManager manager)
    {
        dbManager = DatabaseManager.getRuntime();
        tribalManager = manager;
        windowManager = WindowManager.getRuntime();
        cameraCtrl = CameraControl.getRuntime();

        guideButton.target = transform;
        guideButton.methodName = "onGuideTouch";

        rewardRenders = Reward.GetComponentsInChildren<SpriteRenderer>();
        rewardItemDisplay01.initialize(false, false);
        rewardItemDisplay02.initialize(false, false);

        flashLightRightRenders = FlashLightRight.GetComponentsInChildren<SpriteRenderer>();
        flashLightLeftRenders = FlashLightLeft.GetComponentsInChildren<SpriteRenderer>();
        hide();
    }

    /// <summary>
    /// Does nothing unless the bar is showing a mission and no completion is running. A finished
    /// mission starts collection. Otherwise the mission group decides where to send the player, and
    /// groups not listed here only play the click.
    /// </summary>
    void onGuideTouch()
    {
        if (guideState == STATE_SHOW && currentMission != null && !completingMission)
        {
            if (currentMission.finished)
            { // mission finished, pick the award
                SFXspeaker.play(gameObject, "harvest_resource");
                completingMission = true;
                StartCoroutine(missionComplete());
            }
            else
            { // go to target
                SFXspeaker.play(gameObject, "click");
                switch (currentMission.groupID)
                {
                    case (int)MissionCenter.MissionGroup.upgradeWall:
                        findAndGoToHouse(HouseType.wall);
                        break;
                    case (int)MissionCenter.MissionGroup.upgradeArrowTower:
                        findAndGoToHouse(HouseType.arrowTower);
                        break;
                    case (int)MissionCenter.MissionGroup.upgradeEggTower:
                    case (int)MissionCenter.MissionGroup.newbieUpgradeEggTower:
                        findAndGoToHouse(HouseType.eggTower);
                        break;
                    case (int)MissionCenter.MissionGroup.purchaseSpace:
                        // Aims at the position one past the last house position id, shifted 1.36
                        // to the right. No tower is passed, so no dialog opens on arrival.
                        Vector3 position = tribalManager.houseManager.getPosition(tribalManager.houseManager.getLastHousePositionID() + 1)
                            + new Vector3(1.36f, 0, 0);
                        cameraMoveTo(position);
                        break;
                    case (int)MissionCenter.MissionGroup.tribeLevelup:
                    case (int)MissionCenter.MissionGroup.newbieTribeLevelup:
                        windowManager.open("pvpDialogs", new object[]{PvPDialogs.PvPDialogEntry.selectMode});
                        break;
                    case (int)MissionCenter.MissionGroup.upgradeVoodooTower:
                        findAndGoToHouse(HouseType.voodooTower);
                        break;
                    case (int)MissionCenter.MissionGroup.HOCconstruction:
                        HouseOfChiefs hoc = tribalManager.houseManager.houseOfChiefs;
                        cameraMoveTo(hoc.transform.position);
                        (hoc as HOCconstruction).startMission.turnOn();
                        break;
                    case (int)MissionCenter.MissionGroup.tutorial:
                        // Unity names an instantiated prefab with a (Clone) suffix. If no such
                        // object exists, the tap does nothing more.
                        GameObject tutorialTutor = GameObject.Find("TutorialTutor(Clone)");
                        if (tutorialTutor != null)
                            tutorialTutor.GetComponent<TutorialTutor>().acceptTutorialMission.turnOn();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Tries, in order, the highest-level tower of the requested type, then the highest-level space
    /// tower, then the next house position if the house manager reports it can expand. When all of
    /// these fail, the camera stays put and the state is unchanged.
    /// </summary>
    private void findAndGoToHouse(HouseType mainType)
    {
        HouseManager houseManager = tribalManager.houseManager;

        Tower targetTower = houseManager.getHighestLevelTower(mainType);
        if (targetTower == null)
        {
            targetTower = houseManager.getHighestLevelTower(HouseType.space);
        }

        if (targetTower == null)
        {
            if (houseManager.isExpandable())
            {
                Vector3 position = houseManager.getPosition(houseManager.getLastHousePositionID() + 1);
                cameraMoveTo(position);
            }
        }
        else
        {
            cameraMoveTo(targetTower);
        }
    }

    /// <summary>
    /// Aims one unit right of the tower and remembers the tower, so Update can open its dialog once
    /// the camera stops.
    /// </summary>
    private void cameraMoveTo(Tower tower)
    {
        if (tower != null)
        {
            cameraMoveTo(tower.transform.position + Vector3.right, tower);
        }
    }    

    /// <summary>
    /// Entering STATE_MOVING hands control to Update, which returns to STATE_SHOW when the camera
    /// stops.
    /// </summary>
    private void cameraMoveTo(Vector3 position, Tower tower = null)
    {
        cameraMoveDestTower = tower;
        cameraMoveDest = position;
        cameraCtrl.moveTo(cameraMoveDest, false);
        guideState = STATE_MOVING;
    }
	
    /// <summary>
    /// The guide does not pick a mission while any window is showing.
    /// </summary>
    private bool checkGuideCondition()
    {
        return !windowManager.isShowing();   
    }

    void Update()
    {
        if (isHiding)
            return;

        if (guideState == STATE_STANDBY)
        {
            if (checkGuideCondition())
            {
                MissionDynamicInfoObject mission = dbManager.missionCenter.getCurrentGuideMission();
                // A new mission is taken only when none is held. reset clears currentMission, so
                // after show this can pick again.
                if (mission != null && currentMission == null)
                {
                    currentMission = mission;
                    enableGuide(currentMission);
                    guideState = STATE_SHOW;
                }
            }
        }
        else if (guideState == STATE_SHOW)
        {
            // Redraws once when the shown mission becomes finished, so the title gains the
            // complete label and the rewards appear. currentMissionFinished stops this from
            // repeating every frame.
            if (!currentMissionFinished && currentMission != null && currentMission.finished)
            {
                refreshMission();
            }
        }
        else if (guideState == STATE_MOVING)
        {
            if (cameraCtrl.isStop())
            {
                guideState = STATE_SHOW;
                if (!windowManager.isShowing())
                {
                    float x = cameraCtrl.transform.position.x;
                    // The dialog opens only if the camera stopped within one unit of the target on
                    // x. With a target x of 10, a stop at 10.6 opens it and a stop at 11.2 does
                    // not. A move to a plain position opens nothing.
                    if (x <= cameraMoveDest.x + 1f && x >= cameraMoveDest.x - 1f && cameraMoveDestTower != null)
                    {
                        windowManager.open("houseDialogs", cameraMoveDestTower);    
                    }
                }
            }
        }
    }    

    /// <summary>
    /// Collects the finished mission. It asks for confirmation when a reward item is already at its
    /// maximum, then waits for the mission center's completeMission and removes the mission from
    /// the list. Finally it fades out with a leftward flash and calls refreshMission to show the
    /// next mission or hide.
    /// </summary>
    private IEnumerator missionComplete()
    {
        // check if any reward item is max
        bool isAnyItemReachMax = false;
        foreach (ItemInfoObject item in dbManager.missionCenter.settings[currentMission.taskID].rewards)
        {
            if (dbManager.isItemAmountReachMax(item))
            {
                isAnyItemReachMax = true;
                break;
            }
        }
        if (isAnyItemReachMax)
        {
            int ok = -1;
            // The callback stores the dialog's answer. An answer of 0 abandons collection and
            // clears completingMission, so the bar can be tapped again.
            yield return StartCoroutine(SystemDialog.yesNoDialog(
                dbManager.localeString("dialogs", "mission", "reachMaximun"),
                (int y) => { ok = y; },
                string.Empty, string.Empty));
            if (ok == 0)
            {
                completingMission = false;
                yield break;
            }
        }

        yield return StartCoroutine(dbManager.missionCenter.completeMission(currentMission));
        completingMission = false;
        // currentMission is cleared before the fade, so a tap during the animation finds no
        // mission and is ignored.
        dbManager.missionCenter.missions.Remove(currentMission);
        currentMission = null;

        // Stopping first removes the repeating flash loop started by enableGuide or
        // refreshMission.
        CocosAction.StopAllActions(anchor);
        CocosAction.RunAction(anchor,
            CCSequence.Create(
                CCSpawn.Create(
                    getInfosFadeOut(),
                    getFlashAction(false, -1)
                ),
                CCCallFunc.Create(refreshMission)
            )
        );
    }

    /// <summary>
    /// Runs both when a mission turns finished and after collection. With no mission left the bar
    /// hides. Otherwise it redraws, fades in with a rightward flash (with fireworks if the mission
    /// is finished) and restarts the flash every five seconds.
    /// </summary>
    private void refreshMission()
    {
        currentMission = dbManager.missionCenter.getCurrentGuideMission();
        if (currentMission == null)
        {
            hide();
        }
        else
        {
            refeshInfos(currentMission);

            // Stopping first keeps repeating loops from piling up across refreshes.
            CocosAction.StopAllActions(anchor);
            CocosAction.RunAction(anchor,
                CCSpawn.Create(
                    getInfosFadeIn(),
                    getFlashAction(currentMission.finished, 1)
                )
            );
            CocosAction.RunAction(anchor, CCRepeatForever.Create(
                CCSequence.Create(
                    CCDelayTime.Create(5),
                    getFlashAction(false, 1)))
            );
        }
    }

    private void enableGuide(MissionDynamicInfoObject mission)
    {
        refeshInfos(mission);

        // Texts and rewards start fully transparent, so the fade-in begins from nothing.
        fadeInfoTexts(0f);
        fadeRewards(0f);

        anchor.SetActive(true);

        bool withParticle = false;
        // Fireworks play once, when the mission shown before the last hide was unfinished and the
        // new one is finished. Clearing latestMission keeps later enables from repeating them.
        if (latestMission != null)
        {
            if (!latestMissionFinished && currentMission.finished)
                withParticle = true;
            latestMission = null;
        }

        CocosAction.StopAllActions(anchor);
        CocosAction.RunAction(anchor,
            CCSpawn.Create(
                getInfosFadeIn(),
                getFlashAction(withParticle, 1)
            )
        );
        // After the first sweep, a plain rightward flash repeats every five seconds until the
        // actions on anchor are stopped.
        CocosAction.RunAction(anchor, CCRepeatForever.Create(
            CCSequence.Create(
                CCDelayTime.Create(5),
                getFlashAction(false, 1)))
        );
    }

    /// <summary>
    /// Fades texts and rewards from 1 to 0 over 0.15 s, with an ease-in of rate 5.
    /// </summary>
    private CCActionInterval getInfosFadeOut()
    {
        return CCSpawn.Create(
            CCEaseIn.Create(CCActionTween.Create(FLASH_ANIME_TIME * 0.5f, fadeInfoTexts, 1f, 0f), 5f),
            CCEaseIn.Create(CCActionTween.Create(FLASH_ANIME_TIME * 0.5f, fadeRewards, 1f, 0f), 5f)
        );
    }

    /// <summary>
    /// The reverse of getInfosFadeOut: 0 to 1 over 0.15 s, easing out at rate 2.
    /// </summary>
    private CCActionInterval getInfosFadeIn()
    {
        return CCSpawn.Create(
            CCEaseOut.Create(CCActionTween.Create(FLASH_ANIME_TIME * 0.5f, fadeInfoTexts, 0f, 1f), 2f),
            CCEaseOut.Create(CCActionTween.Create(FLASH_ANIME_TIME * 0.5f, fadeRewards, 0f, 1f), 2f)
        );
    }

    /// <summary>
    /// Builds one sweep across the panel. Both light strips start at the sweep's start edge (0 for
    /// rightward, panelWidth for leftward) with zero x scale. The leading strip grows over 0.1 s,
    /// then shrinks while sliding to the far edge as the trailing strip grows and slides there too.
    /// Finally the trailing strip shrinks and the light is hidden, 0.3 s in all.
    /// </summary>
    private CCActionInterval getFlashAction(bool withParticle, int direction) // direction 1:right, -1:left
    {
        CCActionInterval action = CCSequence.Create(
            CCSetPosition.Create(FlashLight, new Vector3(0, 0, FlashLight.transform.localPosition.z), CCCoordinate.Local),
            CCSetPosition.Create(FlashLightRight, new Vector3(direction >= 0? 0 : panelWidth, 0, 0), CCCoordinate.Local),
            CCSetPosition.Create(FlashLightLeft, new Vector3(direction >= 0? 0 : panelWidth, 0, 0), CCCoordinate.Local),
            CCSetScale.Create(FlashLightRight, new Vector3(0, 1, 1)),
            CCSetScale.Create(FlashLightLeft, new Vector3(0, 1, 1)),
            CCSetActive.Create(FlashLight, true)
        );

        GameObject foreground = direction >= 0? FlashLightRight : FlashLightLeft;
        GameObject background = direction >= 0? FlashLightLeft : FlashLightRight;
        action = CCSequence.Create(
            action,
            CCScaleTo.Create(foreground, FLASH_ANIME_TIME / 3, new Vector3(1, 1, 1)),
            CCSpawn.Create(
                CCScaleTo.Create(foreground, FLASH_ANIME_TIME / 3, new Vector3(0, 1, 1)),
                CCMoveTo.Create(foreground, FLASH_ANIME_TIME / 3, new Vector3(direction >= 0 ? panelWidth : 0, 0, 0), CCCoordinate.Local),
                CCScaleTo.Create(background, FLASH_ANIME_TIME / 3, new Vector3(1, 1, 1)),
                CCMoveTo.Create(background, FLASH_ANIME_TIME / 3, new Vector3(direction >= 0 ?panelWidth : 0, 0, 0), CCCoordinate.Local)
            ),
            CCScaleTo.Create(background, FLASH_ANIME_TIME / 3, new Vector3(0, 1, 1)),
            CCSetActive.Create(FlashLight, false)
        );

        // The fireworks run in parallel, so the whole action lasts three seconds instead of 0.3.
        if (withParticle)
        {
            action = CCSpawn.Create(
                action,
                // make some firework
                CCSequence.Create(
                    CCSetActive.Create(FireFlowerParticle.gameObject, true),
                    CCCallFunc.Create(FireFlowerParticle.Play),
                    CCDelayTime.Create(3f),
                    CCSetActive.Create(FireFlowerParticle.gameObject, false)
                )
            );
        }

        return action;
    }

    /// <summary>
    /// Sets only the alpha of title and content, using the 0 to 1 value the fade tweens pass in,
    /// and keeps their colours.
    /// </summary>
    private void fadeInfoTexts(double value)
    {
        Color color = infoTitle.color;
        color.a = (float)value;
        infoTitle.color = color;
        color = infoContent.color;
        color.a = (float)value;
        infoContent.color = color;
    }

    private void fadeRewards(double value)
    {
        for (int i = 0; i < rewardRenders.Length; ++i)
        {
            Color color = rewardRenders[i].color;
            color.a = (float)value;
            rewardRenders[i].color = color;
        }
    }

    /// <summary>
    /// Fills the title and text from locale strings and sizes the panel to the wider text plus any
    /// rewards. Example: text 2.0 wide with two rewards puts the reward group at x 2.1 with items
    /// at 0.2 and 0.6 inside it. That gives a width of 2.8 and a panel of 2.92. Unfinished text 1.0
    /// wide gives max(1.12, 1.5) = 1.5.
    /// </summary>
    private void refeshInfos(MissionDynamicInfoObject mission)
    {
        string title = dbManager.localeString("Missions", mission.taskID, "title");
        if (mission.finished)
            title += "(" + dbManager.localeString("dialogs", "complete") + ")";
        infoTitle.setText(title);
        infoContent.setText(dbManager.localeString("Missions", mission.taskID, "text"));
        float width = Mathf.Max(infoTitle.getTextWidth(), infoContent.getTextWidth());

        // Recorded here so Update's finished check compares against what is on screen.
        currentMissionFinished = mission.finished;

        if (mission.finished)
        {
            Reward.SetActive(true);
            Reward.transform.localPosition = new Vector3(width + 0.1f, Reward.transform.localPosition.y, Reward.transform.localPosition.z);

            List<ItemInfoObject> rewards = dbManager.missionCenter.settings[mission.taskID].rewards;
            float margin = 0f;
            if (rewards.Count > 0)
            {
                rewardItemDisplay01.show();
                rewardItemDisplay01.setItem(rewards[0]);
                rewardItemDisplay01.hideAllAmount();
                rewardItemDisplay01.transform.localPosition = new Vector3(0.2f, rewardItemDisplay01.transform.localPosition.y, rewardItemDisplay01.transform.localPosition.z);

                margin += 0.4f;
            }
            else
            {
                rewardItemDisplay01.hide();
            }

            if (rewards.Count > 1)
            {
                rewardItemDisplay02.show();
                rewardItemDisplay02.setItem(rewards[1]);
                rewardItemDisplay02.hideAllAmount();
                rewardItemDisplay02.transform.localPosition = new Vector3(0.2f + margin, rewardItemDisplay02.transform.localPosition.y, rewardItemDisplay02.transform.localPosition.z);

                margin += 0.4f;
            }
            else
            {
                rewardItemDisplay02.hide();
            }

            width += margin;
        }
        else
        {
            rewardItemDisplay01.hide();
            rewardItemDisplay02.hide();
            Reward.SetActive(false);
        }

        setGuidePanelWidth(Mathf.Max(width + 0.12f, 1.5f));
    }

    /// <summary>
    /// Lays out the background from local x 0 to width: the collider is centred at half width, the
    /// end caps sit at their scaled widths, and the centre stretches over the rest. Example: width
    /// 2.92 with caps 0.2 wide leaves a centre 2.52 wide, placed at 1.46.
    /// </summary>
    private void setGuidePanelWidth(float width)
    {
        panelWidth = width;
        bgCollider.size = new Vector2(panelWidth, bgCollider.size.y);
        bgCollider.offset = new Vector2(panelWidth * 0.5f, bgCollider.offset.y);

        float left = bgLeft.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
        left *= bgLeft.transform.localScale.x;
        bgLeft.transform.localPosition = new Vector3(left * 0.5f, 0, bgLeft.transform.localPosition.z);
        float right = bgRight.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
        right *= bgRight.transform.localScale.x;
        bgRight.transform.localPosition = new Vector3(panelWidth - right * 0.5f, 0, bgRight.transform.localPosition.z);
        float center = panelWidth - left - right;
        bgCenter.transform.localPosition = new Vector3(left + center * 0.5f, 0, bgCenter.transform.localPosition.z);
        bgCenter.transform.localScale = new Vector3(
            center / bgCenter.GetComponent<SpriteRenderer>().sprite.bounds.size.x,
            bgCenter.transform.localScale.y,
            bgCenter.transform.localScale.z
            );

        // Right strips sit half a width right of their parent and left strips half a width left,
        // each stretched to the panel width. getFlashAction then moves and scales their parents.
        for (int i = 0; i < flashLightRightRenders.Length; ++i)
        {
            flashLightRightRenders[i].transform.localPosition = new Vector3(panelWidth * 0.5f, 0, flashLightRightRenders[i].transform.localPosition.z);
            flashLightRightRenders[i].transform.localScale = new Vector3(
                panelWidth / flashLightRightRenders[i].sprite.bounds.size.x,
                flashLightRightRenders[i].transform.localScale.y,
                flashLightRightRenders[i].transform.localScale.z
            );
        }

        for (int i = 0; i < flashLightLeftRenders.Length; ++i)
        {
            flashLightLeftRenders[i].transform.localPosition = new Vector3(-panelWidth * 0.5f, 0, flashLightLeftRenders[i].transform.localPosition.z);
            flashLightLeftRenders[i].transform.localScale = new Vector3(
                panelWidth / flashLightLeftRenders[i].sprite.bounds.size.x,
                flashLightLeftRenders[i].transform.localScale.y,
                flashLightLeftRenders[i].transform.localScale.z
            );
        }
    }

    /// <summary>
    /// Returns the bar to its empty look: anchor and effects off, particles cleared, text alpha
    /// restored and no mission held.
    /// </summary>
    private void reset()
    {
        anchor.SetActive(false);
        FlashLight.SetActive(false);
        FireFlowerParticle.Stop();
        FireFlowerParticle.Clear();
        FireFlowerParticle.gameObject.SetActive(false);

        fadeInfoTexts(1);

        currentMission = null;
    }

    /// <summary>
    /// Re-enters standby so that Update picks the current guide mission on a later frame.
    /// </summary>
    public void show()
    {
        reset();
        guideState = STATE_STANDBY;
        isHiding = false;
    }

    /// <summary>
    /// Remembers the shown mission and whether it was finished, for enableGuide's fireworks check,
    /// before reset clears it.
    /// </summary>
    public void hide()
    {
        latestMission = currentMission;
        if (latestMission != null)
            latestMissionFinished = latestMission.finished;
        CocosAction.StopAllActions(anchor);
        reset();
        guideState = STATE_HIDE;
        isHiding = true;
    }
}
