/*
 * Drives one session of the village scene. Start caches the shared managers, sets the fader to
 * black and refreshes store state, then starts the update coroutine. That coroutine builds the
 * tribe and music, runs the first tutorial if needed, and fetches mail and rank. It then shows a
 * fixed chain of pop-ups, each waiting for the last to close, and loops every frame. The
 * isLeveling and isLeaving flags are shared by that loop and the level-up, quit and restart
 * coroutines to keep them from overlapping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class SLGgameManager : MonoBehaviour
{
#region variables
	#region Public
	/// <summary>
	/// Milliseconds; backToGame compares it with the time since DBCommandBase.lastTransmitTime.
	/// </summary>
	public const long playerTimeout = 150000;	// 2 minutes and 30s

	public const float idle = 600f;	// 10m
	#endregion

	#region Private


	#region SLGgameManager only
	private static SLGgameManager currentRuntime = null;

	private CameraControl cameraCtrl;
	private DatabaseManager dbManager;
	private TribalManager tribalManager;
	private WindowManager windowManager;
	private AnimationManager animManager;

// Tutorial
	private TutorialTutor tutorialTutor;
// New Mission Tutorials
	public MissionTutorialTutor missionTutorialTutor {get; private set;}
	#endregion

	/// <summary>
	/// True for the whole run of levelup; while set, the main loop skips level checks, mission
	/// tutorials, hints and idle restart.
	/// </summary>
	public bool isLeveling;

	/// <summary>
	/// Set while quitGameAnim or restart runs; blocks a second quit prompt and the idle restart.
	/// </summary>
	public bool isLeaving;
	/// <summary>
	/// Holds the focus state from the previous OnApplicationFocus call, which acts on it before
	/// storing the new value.
	/// </summary>
	public bool isFocus;
	
	// Recommand Package
	public bool isShowLevelPackage;

	#endregion
#endregion

#region Private Methods
	#region SLGgameManager only
	/// <summary>
	/// Searches by GameObject name only while the cache is empty, so a failed lookup returns null
	/// and is retried on the next call.
	/// </summary>
	public static SLGgameManager getRuntime()
	{
		if(currentRuntime == null)
		{
			GameObject runtimeInstance = GameObject.Find("SLGgameManager");
			if(runtimeInstance != null)
			{
				currentRuntime = runtimeInstance.GetComponent<SLGgameManager>();
			}
		}
		return currentRuntime;
	}

	private long dailyBonusAvailableTime = 0;
	#endregion

	/// <summary>
	/// The main coroutine is started by its string name, so it can also be addressed by that name.
	/// </summary>
	private void Start()
	{
		isLeveling = false;
		isLeaving = false;
		isFocus = true;

		cameraCtrl = CameraControl.getRuntime();
		dbManager = DatabaseManager.getRuntime();
		windowManager = WindowManager.getRuntime();
		animManager = GameObject.Find("AnimationLayer").GetComponent<AnimationManager>();

		// The scene stays black until update has built the tribe and finished its startup steps,
		// then fades in.
		cameraCtrl.initialize();
		cameraCtrl.resetFaderToBlack();

		dbManager.chatRoom.resetTimer(17);

		dbManager.inspectResetTime();
		dbManager.shop.refreshValidEventInfo();

		StartCoroutine("update");
	}

	/// <summary>
	/// 遊戲時,會不間斷執行以下事件...
	/// 因為尚未有方法得知是否有連線斷線,所以這個Controll無法執行其他依賴連線的功能
	/// 
	/// </summary>
	private IEnumerator update()
	{
		// Awaited so the callback has stored tribalManager before the next line reads its
		// boundary.
		yield return StartCoroutine(gameObject.AddComponent<TribeCreator>()
		                            .create(dbManager.tribeInfo, dbManager.guildSummary, TribeCreator.InstantiateOption.SLG, dbManager.tribeInfo.photoID_Background, m => {tribalManager = m;}));
		cameraCtrl.mouseBoundary = tribalManager.tribalBoundary;

		windowManager.initialize();
		animManager.initialize();

		BGMspeaker bgm = cameraCtrl.GetComponent<BGMspeaker>();
		bgm.initialize();
		yield return StartCoroutine(bgm.loadAudioClips());
		bgm.play(new string[]{ "bg_village_v1.0", "bg_pvedrama_v1.0", "bg_village_v1.1" }, BGMspeaker.BGMplayMode.shuffle);

		// Clear memory
		Resources.UnloadUnusedAssets();

	// Tutorial level 1
		if (!dbManager.missionCenter.isTutorialFinished())
		{
			tutorialTutor = ((Transform)Instantiate(Resources.Load<Transform>("PvE/Tutorial/TutorialTutor"), Vector3.zero, Quaternion.identity)).GetComponent<TutorialTutor>();
			tutorialTutor.transform.parent = transform;
			tutorialTutor.initialize();
			StartCoroutine(cameraCtrl.fadeIn());
			yield return StartCoroutine(tutorialTutor.start());
		}

		// 連線也有Fetch,有Fetch一定會更新任務進度,避免伺服器狀況導致不一致
		dbManager.missionCenter.updateMissionProgress();

		// Recorded before readRank so handleCombatResult can count the gain; 5 before and 8 after
		// adds 3 to pvpRankUp progress.
		int rankBeforeRead = dbManager.tribeInfo.rank;

		SystemDialog.showConnectingSplash(0.1f);

		yield return StartCoroutine(dbManager.mailbox.fetchMail());
		yield return StartCoroutine(dbManager.readRank());

		SystemDialog.hideConnectingSplash();

		// Defence reports are handled in two steps: the log list and ghost fire are prepared here,
		// and the notification dialog opens after the fade-in.
		if(dbManager.mailbox.defenceReports.Count > 0)
		{
			windowManager.hideNaviBars();
			yield return StartCoroutine(dbManager.readPvpLogList());
			tribalManager.GetComponent<SLGtribalManager>().createGhostFire();
		}

		if (dbManager.combatResult != null)
		{
			handleCombatResult(rankBeforeRead);
		}

		SLGtribalManager slgTribalManager = tribalManager.GetComponent<SLGtribalManager>();

		// Offers the daily bonus when the last claim is earlier than one day before dailyResetTime
		// and fewer bonuses were taken than dailyBonusList holds. Here the fade-in is not awaited,
		// so the dialog opens while it runs, and the harvest countdown is paused until the dialog
		// closes.
		if (dbManager.dailyResetTime - DatabaseManager.millisecondsPerDay > dbManager.tribeInfo.dailyBonusLastDate
			&& dbManager.tribeInfo.dailyBonusTimes < dbManager.dailyBonusList.Count)
		{
			slgTribalManager.pauseHarvestGhostfireCountdown();
			StartCoroutine(cameraCtrl.fadeIn());
			windowManager.open("menuDialogs", MenuDialogs.MenuDialogEntry.dailyBonus, true);
			// Polling isShowing each frame is what makes each pop-up in this chain wait for the
			// previous one.
			while (windowManager.isShowing())
			{
				yield return null;
			}
			slgTribalManager.resumeHarvestGhostfireCountdown();
		}
		else
		{
			yield return StartCoroutine(cameraCtrl.fadeIn());
		}

		if (LoadingScreen.prvScene == "PVPTest")
		{
			windowManager.open("pvpDialogs", PvPDialogs.PvPDialogEntry.selectMode);
			while (windowManager.isShowing())
			{
				yield return null;
			}
		}

		if(dbManager.mailbox.defenceReports.Count > 0)
		{
			windowManager.pvpDialogs.pvpNotificationDialog.initialize();
			windowManager.pvpDialogs.pvpNotificationDialog.getData();

			windowManager.open("pvpDialogs", PvPDialogs.PvPDialogEntry.notification);
			while (windowManager.isShowing())
			{
				yield return null;
			}
		}
		
		// A changed guild name shows the confirm dialog only if the new name is non-empty; the
		// name is stored and saved either way, so the check fires once per change.
		if (dbManager.guildSummary != null && dbManager.guildSummary.name != dbManager.prvGuildName)
		{
			if (!string.IsNullOrEmpty(dbManager.guildSummary.name))
			{
				yield return StartCoroutine(SystemDialog.confirmDialog(string.Format(dbManager.localeString("dialogs", "guildRecommand", "hadGuild"), dbManager.guildSummary.name), string.Empty));
			}
			dbManager.prvGuildName = dbManager.guildSummary.name;
			dbManager.updateMemberData();
		}

		// Storing the current time at once means a zero value, and so the advertisement, appears
		// only on the first entry.
		if (dbManager.nextAnnouncementTime == 0)
		{
			windowManager.open("menuDialogs", MenuDialogs.MenuDialogEntry.advertisement);
			dbManager.nextAnnouncementTime = DatabaseManager.now;
			dbManager.updateMemberData();
			while (windowManager.isShowing())
			{
				yield return null;
			}
		}

		// New NewbieMission
		if (dbManager.missionCenter.hasNewbieMission())
		{
			int currentDay = dbManager.missionCenter.getNewbieMissionCurrentDay();
			// Opens when never opened (-1), or before day 7 when the current day is later than the
			// stored one: stored 2 and current 3 opens, stored 3 and current 3 does not.
			if (dbManager.newbieMissionOpenedDay == -1 ||
				(currentDay < 7 && dbManager.newbieMissionOpenedDay < currentDay))
			{
				windowManager.open("menuDialogs", MenuDialogs.MenuDialogEntry.newbieMission);
				dbManager.newbieMissionOpenedDay = currentDay;
				dbManager.updateMemberData();
				while (windowManager.isShowing())
				{
					yield return null;
				}
			}
		}

		// New Mission Tutorials
		if (!dbManager.missionCenter.isAllMissionTutorialFinished())
		{
			missionTutorialTutor = ((Transform)Instantiate(Resources.Load<Transform>("PvE/Tutorial/MissionTutorialTutor"), Vector3.zero, Quaternion.identity)).GetComponent<MissionTutorialTutor>();
			missionTutorialTutor.transform.SetParent(transform);
			missionTutorialTutor.initialize();
		}

		windowManager.naviBars.toastNaviBar.show();
		windowManager.naviBars.missionGuideBar.show();

		bool onceCheckRankLevelAnimation = true;

		slgTribalManager.GetComponent<SLGpeopleManager>().resumeMoveInPeople();

		while(true)
		{
			if (!isLeveling)
			{
				// A limit of zero or less never triggers a level-up. levelup is not awaited, but
				// it sets isLeveling before its first yield, so the next frame starts no second
				// one.
				int curExpLimit = dbManager.expLimit[tribalManager.tribe.tribalLevel + 1];
				if (tribalManager.tribe.tribalExp >= curExpLimit && curExpLimit > 0)
				{
					StartCoroutine(levelup());
				}
			}

			if (missionTutorialTutor != null && !isLeveling)
			{
				// Executing
				yield return StartCoroutine(missionTutorialTutor.missionFSM.ExecuteTutorialMissions());
			}

			// Each required level's hint is shown at most once, tracked in levelPackageShowHints.
			// The entry is marked and saved even when the hint was already shown.
			if (isShowLevelPackage && !windowManager.isShowing())
			{
				StoreEventStaticInfoObject staticInfo = dbManager.shop.getLastLevelEvent();
				if (staticInfo != null) 
				{
					int level = staticInfo.requiredLevel;
					if(!dbManager.levelPackageShowHints.ContainsKey(level) || !dbManager.levelPackageShowHints[level])
					{
						int result = 0;
						yield return StartCoroutine(SystemDialog.storeLevelUpDialog(
							dbManager.localeString("dialogs", "store", "levelpackhint"),
							x => {result = x;},
							string.Format(dbManager.localeString("dialogs", "Advertisement", "buttonLabelWithAdvertisement"), string.Empty),
							dbManager.localeString("dialogs", "cancel")));
						// 1 opens the store on that event's id; any other result is logged as
						// Cancel.
						if (result == 1)
						{
							AnalyticsManager.depositEvent(string.Empty + "LvHint_" + level, "OK");
							windowManager.open("storeDialogs", staticInfo.id);
						}
						else
						{
							AnalyticsManager.depositEvent(string.Empty + "LvHint_" + level, "Cancel");
						}
					}
					
					dbManager.levelPackageShowHints[level] = true;
					dbManager.updateMemberData();
				}
				isShowLevelPackage = false;
			}

			if (!isLeveling && onceCheckRankLevelAnimation && !windowManager.isShowing())
			{
				onceCheckRankLevelAnimation = false;
				yield return StartCoroutine(SystemDialog.checkRankLevelDialog());
			}

			if (!isLeveling && !windowManager.isShowing() && dbManager.missionCenter.isHOCconstructionCompleted() && !dbManager.isHocMember() && !dbManager.hocExpiredNotified)
			{
				yield return StartCoroutine(SystemDialog.hocExpiredDialog());
			}

			// Not awaited; isLeaving keeps it from starting again while it runs.
			if(!isLeveling && !isLeaving && cameraCtrl.idleTimer > idle)
			{
				StartCoroutine(restart());
			}

			yield return null;
		}
	}

	/// <summary>
	/// Ignored while a quit or restart is running; otherwise the prompt coroutine is restarted by
	/// name.
	/// </summary>
	public void quitGame()
	{
		if(!isLeaving)
		{
			StopCoroutine("quitGameAnim");
			StartCoroutine("quitGameAnim");
		}
	}

	private IEnumerator quitGameAnim()
	{
		isLeaving = true;

		int result = -1;

		yield return null;

		yield return StartCoroutine(SystemDialog.yesNoDialog(dbManager.localeString("dialogs", "logoutSreen", "confirm"),
		                                          		     r => {result = r;}));

		if (result == SystemDialog.SystemDialogButtonID.YES)
		{
			// Logout is started but not awaited before Application.Quit.
			StartCoroutine(dbManager.logout());
			
			Application.Quit();
		}
		
		isLeaving = false;
	}

	/// <summary>
	/// Logout is not awaited; the Logout scene loads once the fade-out ends.
	/// </summary>
	private IEnumerator restart()
	{
		isLeaving = true;
		StartCoroutine(dbManager.logout());
		yield return StartCoroutine(cameraCtrl.fadeOut());
		LoadingScreen.loadNextScene("Logout", string.Empty);
		isLeaving = false;
	}

	public void softRestart()
	{
		// Stops the main loop and every other coroutine here before fading out and loading the
		// Connecting scene.
		StopAllCoroutines();
        StartCoroutine(softRestartAnim());
    }

    private IEnumerator softRestartAnim()
    {
        yield return StartCoroutine(cameraCtrl.fadeOut());
        UnityEngine.SceneManagement.SceneManager.LoadScene("Connecting");
    }

	/// <summary>
	/// Waits for the server call, then applies it locally: the next level's limit is subtracted, so
	/// 1200 exp against a limit of 1000 leaves 200, and both level counters rise by one.
	/// </summary>
	private IEnumerator levelup()
	{
		isLeveling = true;
		yield return StartCoroutine(dbManager.upTribalLv());
		// level up !

		tribalManager.tribe.tribalExp = tribalManager.tribe.tribalExp - dbManager.expLimit[tribalManager.tribe.tribalLevel + 1];
		tribalManager.tribe.tribalLevel ++;
		dbManager.userInfo.tribalLevel ++;
		dbManager.missionCenter.updateMissionProgress(); // For checking the level requirement of missions
		dbManager.shop.refreshValidEventInfo();
		GameObject.Find("StatusBar").GetComponent<StatusBar>().expBar.setHPimmed(0f);
		dbManager.tribeInfo.summonGem = 3;
		
		tribalManager.houseManager.totem.updateAvatar();
		// Analytics level-up events are sent only above level 6.
		if (dbManager.userInfo.tribalLevel > 6)
		{
			AnalyticsManager.levelUpEvent(dbManager.userInfo.tribalLevel.ToString());
		}

		yield return new WaitForSeconds(0.3f);

		yield return StartCoroutine(SystemDialog.tribalLevelUpDialog());

		// Has the main loop check for a level-package hint on its next free frame.
		isShowLevelPackage = true;

		isLeveling = false;
	}
	/// <summary>
	/// Chooses by the previous state, not focusStatus: after an unfocused call the next one logs in
	/// again via backToGame; from a focused state it builds notifications.
	/// </summary>
	private void OnApplicationFocus(bool focusStatus)
	{
		if(!isFocus)
		{
			StartCoroutine(backToGame());
		}
		else
		{
			switchToBack();
		}
		isFocus = focusStatus;
	}

	private IEnumerator backToGame()
	{
		yield return null;

		// force clear all the notifications when back to game
		dbManager.notifier.clearAllNotifications();
		
		// Zero means nothing was sent yet. A last send 200000 ms ago exceeds 150000 and forces a
		// hard restart; login is still started afterwards.
		if (DBCommandBase.lastTransmitTime > 0 && DatabaseManager.now - DBCommandBase.lastTransmitTime > playerTimeout)
		{
			DatabaseManager.hardRestart();
		}

		yield return StartCoroutine(dbManager.login());
	}

	private void switchToBack()
	{
		dbManager.notifier.generateNotifications();
	}

	/// <summary>
	/// Applies the stored combat result once: tutorial stage progress, gifts, healing start and
	/// mission counts for non-practice battles, then rank gain.
	/// </summary>
	private void handleCombatResult(int rankBeforeRead)
	{
		if (!dbManager.missionCenter.isTutorialFinished())
		{
			Stage.update(new Stage(dbManager.pvpSetInfoObject.memberName), dbManager.combatResult.pveStarLevel, dbManager.tribeInfo.pveProgress);
		}

		for (int i=0; i<dbManager.combatResult.passGifts.Count; i++)
		{
			// Gifts of type 91 are not added here.
			if (dbManager.combatResult.passGifts[i].type != 91)
			{
				dbManager.combatResult.passGifts[i].addToTribe(dbManager.tribeInfo);
			}
		}

		if (dbManager.pvpSetInfoObject.pvpMode != PvpModeSet.practice)
		{
			DinoDynamicInfoObject dinoInfo = dbManager.tribeInfo.dinos.Find(x => x.id == dbManager.combatResult.dinoID);
			dinoInfo.startHealingTime = DatabaseManager.now;
			dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.useBattleItem, dbManager.combatResult.useBattleItemTimes);
			dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieUseBattleItem, dbManager.combatResult.useBattleItemTimes);
			// A result value of 2 adds one to battleFailed progress.
			if (dbManager.combatResult.result == 2)
			{
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.battleFailed, 1);
			}
		}

		if (dbManager.tribeInfo.rank > rankBeforeRead)
		{
			dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.pvpRankUp, dbManager.tribeInfo.rank - rankBeforeRead);
		}

		// Clear the result
		dbManager.pvpSetInfoObject = null;
		// Cleared so the next entry to the village does not apply the same result again.
		dbManager.combatResult = null;
	}
#endregion
}
