/*
 * Runs the guild scene's building dialogs as coroutine flows. open picks a flow from the entry in
 * param[0]. Each flow loads its data, pans the camera to the building Transform, calls
 * startControlFlow and opens its dialog, then polls the shared Trigger fields once per frame until
 * one of them ends the loop. Child dialogs and screen input turn those triggers on. The flow then
 * closes its dialog and calls endControlFlow, which reopens, pops or clears the WindowManager
 * stack depending on next and back. flowControlInAction blocks a second open while a flow runs,
 * and initialize must run before open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildDialogs : DialogEntries
{
    #region --- Enum Declaration ---
    //--------------------------------------------------
    //  Enum Declaration.
    //--------------------------------------------------
    public enum GuildDialogEntry
    {
        hall,
        recruit,
        altar,
        tribalSkill,
        guildSkill,
        tribalCombat,
        dinoCombat,
        ranking,
    }
    #endregion

    #region --- Field Declaration ---
    //--------------------------------------------------
    //  Field Declaration.
    //--------------------------------------------------
    [Header("---- Tier1 Dialogs --------------------------------")]
    public GuildHallDialog guildHallDialog;
    public GuildRecruitDialog guildRecruitDialog;
    public GuildAltarDialog guildAltarDialog;
    public GuildTribalSkillDialog guildTribalSkillDialog;
    /// <summary>
    /// These three fields and guildTribalSkillDialog share the GuildTribalSkillDialog type; open
    /// copies one of the four into curSkillDialog.
    /// </summary>
    public GuildTribalSkillDialog guildSKillDialog;
    public GuildTribalSkillDialog guildTribalCombatDialog;
    public GuildTribalSkillDialog guildDinoCombatDialog;
    public GuildRankDialog guildRankDialog;
    /// <summary>
    /// Holds the skill dialog chosen by open for the running skill flow;
    /// guildSkillDialogFlowControl opens, refreshes and closes whichever dialog it holds.
    /// </summary>
    private GuildTribalSkillDialog curSkillDialog;

    [Header("---- Tier2 Dialogs --------------------------------")]
    public GuildSkillListActions guildSkillListAction;
    public GuildAltarRewardDialog rewardAction;
    public GuildCloseBoxActionDialog closeBoxActionDialog;
    public GuildAltarReceiveRewardDialog receiveRewardDialog;

    private DatabaseManager dbManager;
    private WindowManager windowManager;
    private CameraControl cameraCtrl;
    private GuildSceneManager guildSceneManager;
    public GUildHouseNaviBar houseNaviBar;
    //--------------------------------------------------

    // Tier1 Dialog parameter
    private ResourceType resourceType;
    private int skillId;
    /// <summary>
    /// True from the first step of any flow coroutine until endControlFlow; while it is set, open
    /// returns at once.
    /// </summary>
    bool flowControlInAction = false;
    /// <summary>
    /// next, back and exit are read by endControlFlow after a loop ends: next reopens the last
    /// window-stack dialog, back pops it and opens the one below, and exit (raised by taps on the
    /// full-screen collider) leads to the stack being cleared.
    /// </summary>
    public CoroutineUtility.Trigger next = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger back = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger exit = new CoroutineUtility.Trigger();
    /// <summary>
    /// Read only by the hall flow, which resets it itself because startControlFlow does not.
    /// </summary>
    public CoroutineUtility.Trigger leaveGuild = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger contributing = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger goToShop = new CoroutineUtility.Trigger();

    // Tier2 Dialog parameter
    public CoroutineUtility.Trigger showRewards = new CoroutineUtility.Trigger();
    /// <summary>
    /// The altar flow turns this on itself when guildReceiveRewardList is non-empty;
    /// startControlFlow does not reset it, so it survives into the loop.
    /// </summary>
    public CoroutineUtility.Trigger receivingReward = new CoroutineUtility.Trigger();

    /// <summary>
    /// Turned on when the altar is opened with isFromStore true.
    /// </summary>
    public CoroutineUtility.Trigger showCloseBox = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger readAltarGifts = new CoroutineUtility.Trigger();

    /// <summary>
    /// Hides the inherited Component.collider2D. It is enabled only while a flow runs, so taps
    /// between flows do not raise exit.
    /// </summary>
    public new Collider2D collider2D { get; private set; }
    #endregion

    #region --- Method Declaration ---
    //--------------------------------------------------
    //  Method Declaration.
    //--------------------------------------------------
    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        windowManager = WindowManager.getRuntime();
        cameraCtrl = CameraControl.getRuntime();
        guildSceneManager = GuildSceneManager.getRuntime();

        // The collider is stretched to full screen and then disabled; once startControlFlow
        // enables it, any tap or press end raises exit.
        UIEventListener.setToFullScreen(GetComponent<BoxCollider2D>());
        collider2D = GetComponent<Collider2D>();
        collider2D.enabled = false;

        UIEventListener eventListener = GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += exit.turnOn;
        eventListener.OnPressEndDelegateList += exit.turnOn;

        guildHallDialog.initialize();
        guildRecruitDialog.initialize();
        guildAltarDialog.initialize();

        guildTribalSkillDialog.initialize();
        guildSKillDialog.initialize();
        guildTribalCombatDialog.initialize();
        guildDinoCombatDialog.initialize();
        guildSkillListAction.initialize();

        rewardAction.initialize();
        closeBoxActionDialog.initialize();
        receiveRewardDialog.initialize();

        guildRankDialog.initialize();

        houseNaviBar.initialize();

        // Gives closeBoxActionDialog a reference back to this object.
        closeBoxActionDialog.guildDialogs = this;
    }

	// Tier1 Dialog parameter
	public void skillActionSetting (ResourceType resourceType, int skillId)
	{
		// The values persist until the next call and are read when contributing is raised, so call
		// this before raising it.
		this.resourceType = resourceType;
		this.skillId = skillId;
	}

	//--------------------------------------------------
	//  Open Dialog.
	//--------------------------------------------------
	public override void open (params object[] param)
	{
		// StartCoroutine runs a flow synchronously up to its first yield, so the flow sets
		// flowControlInAction before open returns; a second open during loading or display is then
		// ignored.
		if (flowControlInAction == true) return;

		// param[0] must be a GuildDialogEntry. For every entry but ranking, param[1] must be the
		// Transform the camera pans to. A null or empty param does nothing.
		if (param != null && param.Length > 0) {
			switch ((GuildDialogEntry)param [0]) {
			// The four skill entries share guildSkillDialogFlowControl. curSkillDialog is set
			// before the coroutine starts, the GuildBuildingClassify value selects which skill
			// group is read, and each entry passes its own index to houseNaviBar.show.
			case GuildDialogEntry.dinoCombat: {
					curSkillDialog = guildDinoCombatDialog;
					StartCoroutine (guildSkillDialogFlowControl ((Transform)param [1], GuildBuildingClassify.DinoCombatSkill));
					houseNaviBar.show (0);
					break;
				}
			case GuildDialogEntry.tribalCombat: {
					curSkillDialog = guildTribalCombatDialog;
					StartCoroutine (guildSkillDialogFlowControl ((Transform)param [1], GuildBuildingClassify.TribalCombatSkill));
					houseNaviBar.show (1);
					break;
				}
			case GuildDialogEntry.tribalSkill: {
					curSkillDialog = guildTribalSkillDialog;
					StartCoroutine (guildSkillDialogFlowControl ((Transform)param [1], GuildBuildingClassify.TribalSkill));
					houseNaviBar.show (2);
					break;
				}
			case GuildDialogEntry.hall: {
					StartCoroutine (guildHallDialogFlowControl ((Transform)param [1]));
					houseNaviBar.show (3);
					break;
				}
			case GuildDialogEntry.recruit: {
					StartCoroutine (guildRecruitDialogFlowControl ((Transform)param [1]));
					houseNaviBar.show (4);
					break;
				}
			case GuildDialogEntry.guildSkill: {
					curSkillDialog = guildSKillDialog;
					StartCoroutine (guildSkillDialogFlowControl ((Transform)param [1], GuildBuildingClassify.GuildSkill));
					houseNaviBar.show (5);
					break;
				}	
			case GuildDialogEntry.altar: {
					// The optional bool in param[2] becomes isFromStore. For example, {altar, t}
					// uses the default false, while {altar, t, true} opens the close box once the
					// altar dialog shows.
					if (param.Length < 3) {
						StartCoroutine (guildAltarDialogFlowControl ((Transform)param [1]));
					} else {
						StartCoroutine (guildAltarDialogFlowControl ((Transform)param [1], (bool)param [2]));
					}
					houseNaviBar.show (6);
					break;
				}
			// Ranking needs no Transform and does not show houseNaviBar.
			case GuildDialogEntry.ranking: {
					StartCoroutine (guildRankDialogFlowControl ());
					break;
				}
			}
		}
	}

	//--------------------------------------------------
	//  Start Control Flow in Whole Guild Dialog Process.
	//--------------------------------------------------
	private void startControlFlow ()
	{
		// These resets run after loading and the camera pan, so any of these triggers raised
		// during that wait, including exit from an early tap, are cleared before the dialog opens.
		// leaveGuild, contributing, receivingReward, showCloseBox and readAltarGifts are not reset
		// here.
		next.reset ();
		back.reset ();
		exit.reset ();
		showRewards.reset ();
		goToShop.reset ();
		flowControlInAction = true;
		collider2D.enabled = true;
		windowManager.hideNaviBars();
        cameraCtrl.showFilter (-5.0f);
    }

    //--------------------------------------------------
    //  End Control Flow in Whole Guild Dialog Process.
    //--------------------------------------------------
    private void endControlFlow()
    {
        // The flag is cleared first so that open accepts the next call, including one reached
        // through openLastDialog.
        flowControlInAction = false;
        collider2D.enabled = false;
        cameraCtrl.hideFilter();
        windowManager.showNaviBars();

        houseNaviBar.hide();

        // next is checked before back, so if both are on the stack is only reopened, not popped.
        // For example, the goToShop branch pushes the store and sets next, so the store opens.
        if (next.isOn())
        {
            windowManager.openLastDialog();
        }
        else if (back.isOn())
        {
            // back pops the top entry and opens the new top. With neither trigger on, as after
            // exit or leaveGuild, the whole stack is cleared.
            windowManager.popLastDialog();
            windowManager.openLastDialog();
        }
        else
        {
            windowManager.clearStack();
        }
    }

    //--------------------------------------------------
    //  Control Flow in Scene Dialog / Hall Dialog.
    //--------------------------------------------------
    IEnumerator guildHallDialogFlowControl(Transform from)
    {
        // The flag is set here as well as in startControlFlow, so open is blocked during the fetch
        // and the camera pan.
        flowControlInAction = true;
        leaveGuild.reset();

        yield return StartCoroutine(guildSceneManager.fetchGuildStatus(false));

        // eta is the wait in seconds before the dialog opens; the wait is skipped when it is not
        // positive.
        float eta = cameraCtrl.moveTo(from.position);
        if (eta > 0.0f)
        {
            yield return new WaitForSeconds(eta);
        }

        // Current State.
        startControlFlow();
        guildHallDialog.open(windowManager.animationTrigger.isOn());

        // Action Flow.
        while (true)
        {
            // leaveGuild is checked before back and exit. It raises guildSceneManager.exit, and
            // since neither next nor back is on, endControlFlow clears the window stack.
            if (leaveGuild.isOn())
            {
                guildSceneManager.exit.turnOn();
                break;
            }
            else if (back.isOn())
            {
                back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                break;
            }
            // Polls once per frame until a trigger ends the loop.
            yield return null;
        }

        guildHallDialog.close();
        endControlFlow();
    }

    //--------------------------------------------------
    //  Control Flow in Scene Dialog / Recruit Dialog.
    //--------------------------------------------------
    IEnumerator guildRecruitDialogFlowControl(Transform from)
    {
        flowControlInAction = true;
        yield return StartCoroutine(guildSceneManager.fetchGuildStatus(false));
        
        float eta = cameraCtrl.moveTo(from.position);
        if (eta > 0.0f)
        {
            yield return new WaitForSeconds(eta);
        }

        // Current State.
        startControlFlow();
        guildRecruitDialog.open(windowManager.animationTrigger.isOn());

        // Action Flow.
        while (true)
        {
            if (back.isOn())
            {
                back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                break;
            }
            yield return null;
        }

        guildRecruitDialog.close();
        endControlFlow();
    }

    //--------------------------------------------------
    //  Control Flow in Scene Dialog / Combat-related Dialog.
    //--------------------------------------------------
    IEnumerator guildSkillDialogFlowControl(Transform from, GuildBuildingClassify buildingClassify)
    {
        flowControlInAction = true;
        yield return StartCoroutine(guildSceneManager.fetchGuildStatus(false));
        float eta = cameraCtrl.moveTo(from.position);
        if (eta > 0.0f)
        {
            yield return new WaitForSeconds(eta);
        }
        // The splash covers the skill group read, and the int value of buildingClassify selects
        // which group is read.
        SystemDialog.showConnectingSplash();
        yield return StartCoroutine(dbManager.readBandSkillGroup((int)buildingClassify));
        SystemDialog.hideConnectingSplash();

        // Current State.
        startControlFlow();
        curSkillDialog.open(windowManager.animationTrigger.isOn());
        int contributingResult;
        // Action Flow.
        while (true)
        {
            if (contributing.isOn())
            {
                // Reset to -1 on each contribution so a result left from an earlier one is not
                // reused if the callback does not set it.
                contributingResult = -1;

                // Coin contributions are blocked once today's coin count reaches the limit. For
                // example, with a limit of 3, a count of 3 shows the confirmation and skips the
                // list, while a count of 2 proceeds. Other resource types skip this check.
                if (resourceType == ResourceType.Coin && dbManager.tribeInfo.devoteBandSkillByCoin >= dbManager.devoteBandSkillByCoinLimitPerDay)
                {
                    yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "guildDailyDevote", "Max"), string.Empty));
                    contributingResult = -1;
                    // continue goes back to the top of the loop and re-tests contributing.
                    continue;
                }

                // The filter is switched while the list sub-dialog is open and restored to -5
                // after it.
                cameraCtrl.showFilter(-6.0f);

                // Waits until the list dialog coroutine finishes; its callback writes the int
                // result.
                yield return StartCoroutine(guildSkillListAction.open(windowManager.animationTrigger.isOn(),
                    delegate (int result)
                    {
                        contributingResult = result;
                    },
                    resourceType, skillId));

                cameraCtrl.showFilter(-5.0f);

                switch ((ResponseResult)contributingResult)
                {
                    case ResponseResult.Cancel:
                        break;
                    case ResponseResult.Confirm:
                        break;
                    case ResponseResult.Success:
                        // Only Success refreshes curSkillDialog. GotoShop hands off to the
                        // goToShop branch through the trigger. Cancel, Confirm and any other value
                        // leave the dialog as it is.
                        curSkillDialog.updateInfo();
                        break;
                    case ResponseResult.GotoShop:
                        goToShop.turnOn();
                        break;
                    default:
                        break;
                }
            }
            else if (goToShop.isOn())
            {
                // The store entry is pushed onto the window stack and next is set, so
                // endControlFlow opens the store after this dialog closes.
                windowManager.Add("storeDialogs",
                    StoreDialogs.StoreDialogEntry.cashStore);
                next.turnOn();
                break;
            }
            else if (back.isOn())
            {
                back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                break;
            }
            yield return null;
        }

        curSkillDialog.close();
        endControlFlow();
    }

    //--------------------------------------------------
    //  Control Flow in Scene Dialog / Ranking-related Dialog.
    //--------------------------------------------------
    IEnumerator guildRankDialogFlowControl()
    {
        flowControlInAction = true;
        //------------ querying data ------------
        SystemDialog.showConnectingSplash();
        // Ranking skips fetchGuildStatus and the camera move; only the leaderboard is read.
        yield return StartCoroutine(dbManager.readBandLeaderBoard());
        SystemDialog.hideConnectingSplash();
        //------------ querying data ------------
        
        // Current State.
        startControlFlow();
        guildRankDialog.open(windowManager.animationTrigger.isOn());

        // Action Flow.
        while (true)
        {
            if (back.isOn())
            {
                back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                break;
            }
            yield return null;
        }

        guildRankDialog.close();
        endControlFlow();
    }

    //--------------------------------------------------
    //  Control Flow in Scene Dialog / Altar-related Dialog.
    //--------------------------------------------------
    IEnumerator guildAltarDialogFlowControl(Transform from, bool isFromStore=false)
    {
        flowControlInAction = true;
        yield return StartCoroutine(guildSceneManager.fetchGuildStatus(false));
        float eta = cameraCtrl.moveTo(from.position);
        if (eta > 0.0f)
        {
            yield return new WaitForSeconds(eta);
        }

        //------------ querying data ------------
        SystemDialog.showConnectingSplash();
        // The devote record is read every time. Unclaimed gifts are queried here only outside the
        // accounting hour and only when the reward list is empty.
        yield return StartCoroutine(dbManager.readAltarDevoteRecord());
        bool isReceived = false;
        //非領取日
        if (guildAltarDialog.altarFSM.isAccountingHour() == false && dbManager.guildReceiveRewardList.Count == 0)
        {
            yield return StartCoroutine(dbManager.readNeverReceiveDevoteGifts());
        }
        SystemDialog.hideConnectingSplash();
        //------------ querying data ------------

        if (dbManager.guildReceiveRewardList.Count > 0)
        {
            // Marks the gifts as found and queues receivingReward. startControlFlow leaves that
            // trigger on, so the receive dialog opens from the loop.
            isReceived = true;
            receivingReward.turnOn();
        }

        // Current State.
        startControlFlow();
        if (isFromStore)
        {
            showCloseBox.turnOn();
        }
        // The altar always opens with false rather than with the animationTrigger state.
        guildAltarDialog.open(false);

        // Action Flow.
        while (true)
        {
            // Branch order sets the priority: readAltarGifts, showRewards, receivingReward,
            // showCloseBox, goToShop, back, exit. Only one branch is handled per pass.
            if (readAltarGifts.isOn())
            {
                //------------ querying data ------------
                if (isReceived == false)
                {
                    // isReceived stops this query from repeating once a non-empty list has been
                    // seen.
                    SystemDialog.showConnectingSplash();
                    yield return StartCoroutine(dbManager.readNeverReceiveDevoteGifts());
                    if (dbManager.guildReceiveRewardList.Count > 0)
                    {
                        isReceived = true;
                        receivingReward.turnOn();
                    }
                    SystemDialog.hideConnectingSplash();
                }
                //------------ querying data ------------
            }
            else if (showRewards.isOn())
            {
                // Each altar sub-dialog follows the same pattern: filter -6, house bar hidden,
                // wait for the sub-dialog, then particle on, show(6) and filter -5 restored.
                cameraCtrl.showFilter(-6.0f);
                houseNaviBar.hide();

                yield return StartCoroutine(rewardAction.open(false));
                guildAltarDialog.showParticle();
                houseNaviBar.show(6);
                cameraCtrl.showFilter(-5.0f);
            }
            else if (receivingReward.isOn())
            {
                //------------ querying data ------------
                StartCoroutine(dbManager.receiveNeverReceiveDevoteGifts());
                // The server claim runs as its own coroutine and is not awaited, while
                // receiveGifts applies the same list locally at once.
                receiveGifts(dbManager.guildReceiveRewardList);
                //------------ querying data ------------
                cameraCtrl.showFilter(-6.0f);
                houseNaviBar.hide();
                guildAltarDialog.hideParticle();

                yield return StartCoroutine(receiveRewardDialog.open(false));
                guildAltarDialog.showParticle();
                houseNaviBar.show(6);
                cameraCtrl.showFilter(-5.0f);
            }
            else if (showCloseBox.isOn())
            {
                guildAltarDialog.hideParticle();
                houseNaviBar.hide();

                yield return StartCoroutine(closeBoxActionDialog.open(false, guildAltarDialog));
                guildAltarDialog.showParticle();
                houseNaviBar.show(6);
            }
            else if (goToShop.isOn())
            {
                // Replaces the current stack top with an altar entry carrying from and true, then
                // pushes the store. next makes endControlFlow open the store. When the altar entry
                // is reopened, param[2] true becomes isFromStore and turns on showCloseBox.
                windowManager.popLastDialog();
                windowManager.Add("guildDialogs", 
                    GuildDialogEntry.altar, from, true);
                windowManager.Add("storeDialogs", 
                    StoreDialogs.StoreDialogEntry.cashStore);
                next.turnOn();
                break;
            }
            else if (back.isOn())
            {
                back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                break;
            }
            yield return null;
        }

        guildAltarDialog.close();
        endControlFlow();
    }

    /// <summary>
    /// 更新資料庫截獎勵
    /// </summary>
    /// <param name="_gifts"></param>
    private void receiveGifts(List<GuildReceiveRewardInfoObject> _gifts)
    {
        // Applies each reward by type range: 3510 to 3579 go into formulaList, 10000 and up go
        // into possessDinoSkinsList, and everything else goes through addToTribe on tribeInfo. For
        // example, 3579 lands in formulaList, while 3580 goes to addToTribe.
        foreach (GuildReceiveRewardInfoObject info in _gifts)
        {
            for (int i = 0; i < info.rewards.Count; i++)
            {
                int type = info.rewards[i].type;
                if (type >= 3510 && type < 3580)//圖面id
                {
                    // Types already in the list are skipped, so claiming the same type twice adds
                    // it once.
                    if (!dbManager.formulaList.Contains(type))
                    {
                        dbManager.formulaList.Add(type);
                    }
                }
                else if (type >= 10000)//恐龍皮膚
                {
                    if (!dbManager.possessDinoSkinsList.Contains(type))
                    {
                        dbManager.possessDinoSkinsList.Add(type);
                        // Mission progress is updated only when a skin is new.
                        dbManager.missionCenter.updateMissionProgress();
                    }
                }
                else
                {
                    info.rewards[i].addToTribe(dbManager.tribeInfo);
                }
            }
        }
    }
    #endregion
}
