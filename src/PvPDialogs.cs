/*
 * Runs the PvP menus as coroutines, one for each PvPDialogEntry value, which open selects from its
 * first parameter. Child dialogs receive this object and turn on its public Trigger fields, and
 * each flow polls those triggers once per frame until one ends it. Flows link to each other by
 * pushing an entry onto the window manager's stack, turning on next and letting endControlFlow
 * open that entry. Opponent selection builds the enemy tribe as a scouting scene and saves the
 * player's camera position, boundary and wind so that backToVillage can restore them. initialize
 * must run before open, because it fetches the managers and the collider that every flow uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PvPDialogs : DialogEntries {
	public enum PvPDialogEntry
	{
		selectMode,
		selectOpponent,
		selectDino,
		notification,
		record,
		selectFriend,
	};
	
	public CoroutineUtility.Trigger next = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger back = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger exit = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger gotoShop = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger selectOpponent = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger startPVE = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger warnNoDino = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger warnNoHealthyDino = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger refresh = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger abort = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger attack = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger freeRefresh = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger revenge = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger replay = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger tryAgain = new CoroutineUtility.Trigger();

	/// <summary>
	/// Time of the current opponent candidates, passed on to the dino selection dialog; -1 means
	/// none. It is set to DatabaseManager.now after a raid refresh, a revenge, a try-again or a
	/// friend pick, and reset to -1 by a rank refresh.
	/// </summary>
	public long lastOpponentCandidatesTime = -1;
	/// <summary>
	/// Evaluates to 121000.
	/// </summary>
	public const long candidatesTimeout = 121 * 1000;

	private CombatModeSelectDialog _combatModeSelectDialog = null;
	/// <summary>
	/// Created on first access from the prefab path as a child dialog of this object, offset by (0,
	/// -0.2, -0.1), and reused after that.
	/// </summary>
	public CombatModeSelectDialog combatModeSelectDialog {
		get {
			if (_combatModeSelectDialog == null)
				_combatModeSelectDialog = UIDialog.create("UI/PvPDialog/CombatModeSelectDialog", this, new Vector3(0, -0.2f, -0.1f)) as CombatModeSelectDialog;
			return _combatModeSelectDialog;
		}
	}

	private CombatRecordDialog _combatRecordDialog = null;
	public CombatRecordDialog combatRecordDialog {
		get {
			if (_combatRecordDialog == null)
				_combatRecordDialog = UIDialog.create("UI/PvPDialog/CombatRecordDialog", this, new Vector3(0, -0.2f, -0.1f)) as CombatRecordDialog;
			return _combatRecordDialog;
		}
	}

	public PvPOpponentSelectDialog pvpOpponentSelectDialog;
	public PvPNotificationDialog pvpNotificationDialog;
	public DinoSelectDialog dinoSelectDialog { get; set; }
	public PvPSelectFriendDialog pvpSelectFriendDialog;

	// REFERENCED COMPONENT
	DatabaseManager dbManager;
	Mailbox mailbox;
	WindowManager windowManager;
	CameraControl cameraCtrl;
	
	// FLOW CONTROL
	bool flowControlInAction = false;
	/// <summary>
	/// The log a revenge from the notification or record dialog started from; it is handed to the
	/// dino selection dialog.
	/// </summary>
	PvPlogSummaryInfoObject curActivatedLog = null;
	
	// INTERNAL DATA
	Rect playerTribeBoundary;
	/// <summary>
	/// The camera x, mouse boundary and wind below are saved when a scouting view is built, and
	/// backToVillage puts them back.
	/// </summary>
	float originCameraX;
	Wind playerTribeWind;
	TribalManager scoutingTribe;

	public Collider2D collider2D { get; private set; }

	/// <summary>
	/// The managers have to be fetched first, because pvpOpponentSelectDialog.initialize takes
	/// windowManager.
	/// </summary>
	public void initialize() {
		dbManager = DatabaseManager.getRuntime();
		mailbox = dbManager.GetComponent<Mailbox>();
		windowManager = WindowManager.getRuntime();
		cameraCtrl = CameraControl.getRuntime();

		// The full-screen collider stays disabled until a flow starts. While it is enabled, a tap
		// or press-end on it turns on exit, so touching outside the child dialog closes the
		// current flow.
		UIEventListener.setToFullScreen(GetComponent<BoxCollider2D>());
		collider2D = GetComponent<Collider2D>();
		collider2D.enabled = false;
		UIEventListener listener = GetComponent<UIEventListener>();
		listener.OnTapDelegateList += exit.turnOn;
		listener.OnPressEndDelegateList += exit.turnOn;

		combatModeSelectDialog.initialize();

		pvpOpponentSelectDialog.initialize(windowManager);
		pvpNotificationDialog.initialize ();
		combatRecordDialog.initialize();
		pvpSelectFriendDialog.initialize();

		// Unlike the two lazy dialogs, this one is created on every call to initialize.
		dinoSelectDialog = UIDialog.create("UI/PvPDialog/DinoSelectDialog", this, new Vector3(0, -0.2f, -0.1f)) as DinoSelectDialog;
	}

	/// <summary>
	/// Ignored while a flow is running, so a second open cannot start two flows at once. param[0]
	/// must be a PvPDialogEntry or the cast throws, and extra parameters such as timestamps or logs
	/// are not read here.
	/// </summary>
	public override void open (params object[] param) {
		if (flowControlInAction)
			return;
		if (param != null && param.Length > 0) {
			switch ((PvPDialogEntry)param[0]) {
			case PvPDialogEntry.selectMode:
				StartCoroutine(selectModeDialogFlowControl());
				break;
			case PvPDialogEntry.selectOpponent:
				StartCoroutine(selectOppoentDialogFlowControl());
				break;
			case PvPDialogEntry.selectDino:
				StartCoroutine(selectDinoFlowControl());
				break;
			case PvPDialogEntry.notification:
				StartCoroutine(notificationFlowControl());
				break;
			case PvPDialogEntry.record:
				StartCoroutine(combatRecordFlowControl());
				break;
			case PvPDialogEntry.selectFriend:
				StartCoroutine(pvpSelectFriendFlowControl());
				break;
			}
		}
	}

	/// <summary>
	/// Clears the next, back and exit triggers so a press left over from an earlier flow cannot end
	/// the new flow on its first frame.
	/// </summary>
	void startControlFlow() {
		next.reset();
		back.reset();
		exit.reset();
		
		flowControlInAction = true;
		collider2D.enabled = true;
		windowManager.hideNaviBars();
		cameraCtrl.showFilter(-5f);
	}

	/// <summary>
	/// Decides what the window manager shows after a flow ends. With next on, it opens the entry
	/// the flow just pushed; with back on, it pops this flow's own entry and opens the one below
	/// it; otherwise it clears the stack and reopens only if something is still showing.
	/// </summary>
	void endControlFlow() {
		flowControlInAction = false;
		collider2D.enabled = false;
		cameraCtrl.hideFilter();
		windowManager.showNaviBars();
		if (next.isOn()) {
			windowManager.openLastDialog();
		} else if (back.isOn()) {
			windowManager.popLastDialog();
			windowManager.openLastDialog();
		} else {
			windowManager.clearStack();
			if (windowManager.isShowing())
				windowManager.openLastDialog();
		}
		if (!windowManager.isShowing())
			windowManager.showNaviBars();
	}

	/// <summary>
	/// Checks the triggers in a fixed order each frame, so if two are on at once the earlier one
	/// wins.
	/// </summary>
	IEnumerator selectModeDialogFlowControl() {
		startControlFlow();
		
		combatModeSelectDialog.open(windowManager.animationTrigger.isOn(), this);

		while (true) {
			// Starting PvE stops the background music when it is enabled, fades out and loads the
			// PVE scene. The loop still breaks, so the dialog is closed and endControlFlow runs
			// afterwards.
			if (startPVE.isOn()) {
				if (dbManager.gameSettings.bgm)
					cameraCtrl.GetComponent<BGMspeaker>().stop();
				yield return StartCoroutine(cameraCtrl.fadeOut());
				LoadingScreen.loadNextScene("PVE");
				break;
			} else if (exit.isOn()) {
				break;
			} else if (warnNoDino.isOn()) {
				yield return StartCoroutine(SystemDialog.confirmDialog(
					dbManager.localeString("dialogs","pvp","noAvailableDino"),
					string.Empty
					));
				break;
			} else if (warnNoHealthyDino.isOn()) {
				yield return StartCoroutine(SystemDialog.confirmDialog(
					dbManager.localeString("dialogs","pvp","dinosAreLowHealth"),
					string.Empty
					));
				break;
			} else if (selectOpponent.isOn()) {
				windowManager.Add("pvpDialogs", new object[]{PvPDialogEntry.selectOpponent });
				next.turnOn();
				break;
			} else if (gotoShop.isOn()) {
				windowManager.Add("storeDialogs", new object[]{StoreDialogs.StoreDialogEntry.cashStore});
				next.turnOn();
				break;
			}
			yield return null;
		}
		combatModeSelectDialog.close();

		endControlFlow();
	}

	/// <summary>
	/// Records the candidate time before the request, then waits for the raid opponent read with
	/// the connecting splash shown.
	/// </summary>
	public IEnumerator refreshOpponent(int resourceType) {
		SystemDialog.showConnectingSplash(0.1f);

		lastOpponentCandidatesTime = DatabaseManager.now;
		yield return StartCoroutine(dbManager.readRaidPvp(resourceType));

		SystemDialog.hideConnectingSplash();
	}

	/// <summary>
	/// A rank refresh clears the candidate time to -1, unlike a raid refresh.
	/// </summary>
	public IEnumerator refreshRankOpponent() {
		SystemDialog.showConnectingSplash(0.1f);

		lastOpponentCandidatesTime = -1;
		yield return StartCoroutine(dbManager.readRankPvp());

		SystemDialog.hideConnectingSplash();
	}

	/// <summary>
	/// Sends the rank reset request without touching lastOpponentCandidatesTime.
	/// </summary>
	public IEnumerator resetRankOpponent() {
		SystemDialog.showConnectingSplash(0.1f);

		yield return StartCoroutine(dbManager.resetRankPvp());

		SystemDialog.hideConnectingSplash();
	}
	
	/// <summary>
	/// Unlike the other flows, this one does not call startControlFlow. It resets its own triggers,
	/// shows no filter and locks the window stack until the player aborts or goes back.
	/// </summary>
	IEnumerator selectOppoentDialogFlowControl() {

		windowManager.lockStack();
		refresh.reset();
		abort.reset();
		attack.reset();
		next.reset();
		back.reset();
		exit.reset();
		
		flowControlInAction = true;
		collider2D.enabled = true;

		// A camera already above y = 50 is treated as viewing the scouting tribe, for example on
		// return from dino selection, so the tribe is built only when the camera is lower. The
		// fade-out hides the camera jump and the construction.
		if (!isScouting()) {
			yield return StartCoroutine(cameraCtrl.fadeOut());
			windowManager.statusBar.hide();
			windowManager.hideNaviBars();
			originCameraX = cameraCtrl.transform.position.x;
			cameraCtrl.moveTo(new Vector2(0, cameraCtrl.transform.position.y), true);
			// The boundary is copied into a new Rect before the scouting tribe's boundary replaces
			// it, so it can be restored later.
			playerTribeBoundary = new Rect(cameraCtrl.mouseBoundary);
			playerTribeWind = cameraCtrl.wind;
			yield return StartCoroutine(this.gameObject.AddComponent<TribeCreator>().create(dbManager.enemyTribeInfo, dbManager.enemyGuildSummary, TribeCreator.InstantiateOption.Scouting, dbManager.tribeInfo.photoID_Background, delegate(TribalManager m) {scoutingTribe = m;}));

			cameraCtrl.mouseBoundary = scoutingTribe.tribalBoundary;
			pvpOpponentSelectDialog.setOpponentTribalManager(scoutingTribe);
			yield return null;
			// The camera waits one frame after the tribe is built, then moves to the last house's
			// x plus 4.4; a last house at x = 10 puts the camera at 14.4.
			cameraCtrl.moveTo(new Vector2(scoutingTribe.houseManager.getLastHousePosition().x + 3.4f + 1f, cameraCtrl.transform.position.y), true);
			yield return null;
		}
		
		pvpOpponentSelectDialog.open();

		// When a free refresh is pending, this fade-in is skipped, because the freeRefresh branch
		// below rebuilds the tribe and fades in at its own end.
		if (!freeRefresh.value)
			yield return StartCoroutine(cameraCtrl.fadeIn());

		int ok = -1;
		while (true) {
			// In raid mode a refresh costs coins, with a cheaper newbie price below
			// pvpRaidNewbieCheapLVLimit, or the soul-gem equivalent. In rank mode it always costs
			// pvpRankChangeCost soul gems. In any other mode no request is sent and coinCost stays
			// 0, so the Coin case subtracts 0 before the tribe is rebuilt.
			if (refresh.isOn()) {
				// calculate cost
				int resourceType = (int)ResourceType.Coin;
				int coinCost = 0;
				int soulgemCost = 0;
				if (dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.raid) {
					coinCost = dbManager.tribeInfo.tribalLevel < dbManager.pvpRaidNewbieCheapLVLimit ? dbManager.pvpRaidNewbieCheapCost : dbManager.getPvpRaidCostByTribalLv();
					soulgemCost = dbManager.getSoulgemCost(coinCost);
					// If the player can afford neither currency, answering yes leaves for the shop
					// and ends the flow. Any other answer continues the loop without refreshing.
					if (dbManager.tribeInfo.coin < coinCost && dbManager.tribeInfo.soulGem < soulgemCost) {
						yield return StartCoroutine(SystemDialog.yesNoDialog(
							string.Format(dbManager.localeString("dialogs","notEnoughCoinNorSoulgem"), soulgemCost, dbManager.tribeInfo.soulGem),
							delegate(int x) {ok = x;}
						));
						if (ok == (int)SystemDialog.ConfirmResult.yes) {
							windowManager.Add("storeDialogs", new object[]{StoreDialogs.StoreDialogEntry.shop});
							windowManager.animationTrigger.turnOn();
							next.turnOn();
							pvpOpponentSelectDialog.close();
							endControlFlow();
							break;
						}
						continue;
					} else if (dbManager.tribeInfo.coin < coinCost) {
						yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
							dbManager.localeString("dialogs","pvp","confirmSearchOpponentWithSoulgem"),
							soulgemCost,
							delegate(int x){ok = x;}
							));
						if (ok != (int)SystemDialog.ConfirmResult.yes)
							continue;
						resourceType = (int)ResourceType.SoulGem;
					}
					yield return StartCoroutine(refreshOpponent(resourceType));
				} else if (dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.rank) {
					soulgemCost = dbManager.pvpRankChangeCost;
					if (dbManager.tribeInfo.soulGem < soulgemCost) {
						yield return StartCoroutine(SystemDialog.yesNoDialog(
							string.Format(dbManager.localeString("dialogs","notEnoughSoulGem"), soulgemCost, dbManager.tribeInfo.soulGem),
							delegate(int x) {ok = x;}
							));
						if (ok == (int)SystemDialog.ConfirmResult.yes) {
							windowManager.Add("storeDialogs", new object[]{StoreDialogs.StoreDialogEntry.shop});
							windowManager.animationTrigger.turnOn();
							next.turnOn();
							pvpOpponentSelectDialog.close();
							endControlFlow();
							break;
						}
						continue;
					}
					// Rank mode always asks for confirmation, even when the player has enough soul
					// gems.
					yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
						dbManager.localeString("dialogs","confirmRefresh"),
						soulgemCost,
						delegate(int x){ok = x;}
						));
					if (ok == (int)SystemDialog.ConfirmResult.yes)
						resourceType = (int)ResourceType.SoulGem;
					else
						continue;
					yield return StartCoroutine(resetRankOpponent());
				}

				// pvpSetInfoObject is checked after the request; if it is null, the player is told
				// no opponent was found and the flow ends.
				if (dbManager.pvpSetInfoObject == null) {
					yield return StartCoroutine(SystemDialog.confirmDialog(
						dbManager.localeString("dialogs","pvp","opponentNotFound"),
						string.Empty
						));
					endControlFlow();
					yield break;
				}

				// The cost is deducted locally only after the request has returned. A soul-gem
				// spend is also passed to the shop's store-event update with the amount spent.
				switch((ResourceType)resourceType) {
				case ResourceType.Coin:
					dbManager.tribeInfo.coin -= coinCost;
					break;
				case ResourceType.SoulGem:
					dbManager.tribeInfo.soulGem -= soulgemCost;
					yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, soulgemCost));
					break;
				}

				yield return StartCoroutine(refreshTribeFlowControl());
			} else if (freeRefresh.isOn()) {
				// get new opponent
				yield return StartCoroutine(resetRankOpponent());
				yield return StartCoroutine(refreshTribeFlowControl());
			} else if (abort.isOn()) {
				// Aborting unlocks the stack, releases the opponent, shows a message and returns
				// to the village. The back branch below does the same without the message and
				// turns back on, so the endControlFlow inside backToVillage pops this entry.
				windowManager.unlockStack();

				//return opponent
				releasePvPopponent();

				yield return StartCoroutine(SystemDialog.confirmDialog(
					dbManager.localeString("dialogs","pvp","abortOpponent"),
					string.Empty));
				yield return StartCoroutine(backToVillage(pvpOpponentSelectDialog.close));
				break;
			} else if (attack.isOn()) {
				// Attacking pushes the dino selection entry and ends with next on, which makes
				// endControlFlow open that entry.
				windowManager.Add("pvpDialogs", new object[]{PvPDialogEntry.selectDino});
				windowManager.animationTrigger.turnOn();
				next.turnOn();
				pvpOpponentSelectDialog.close();
				endControlFlow();
				break;
			} else if (gotoShop.isOn()) {
				
				windowManager.Add("storeDialogs", new object[]{StoreDialogs.StoreDialogEntry.cashStore});
				windowManager.animationTrigger.turnOn();
				next.turnOn();
				pvpOpponentSelectDialog.close();
				endControlFlow();
				break;
			} else if(back.isOn()) {
				windowManager.unlockStack();

				//return opponent
				releasePvPopponent();

				back.turnOn();
				yield return StartCoroutine(backToVillage(pvpOpponentSelectDialog.close));
				break;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Replaces the current scouting tribe with one built from the latest enemyTribeInfo. It uses
	/// the same camera placement as the first build, then updates the dialog's info and fades back
	/// in.
	/// </summary>
	IEnumerator refreshTribeFlowControl()
	{
		yield return StartCoroutine(cameraCtrl.fadeOut());

		scoutingTribe.destroy();
		cameraCtrl.moveTo(new Vector2(0, cameraCtrl.transform.position.y), true);
		yield return StartCoroutine(this.gameObject.AddComponent<TribeCreator>().create(dbManager.enemyTribeInfo, dbManager.enemyGuildSummary, TribeCreator.InstantiateOption.Scouting, dbManager.tribeInfo.photoID_Background, delegate(TribalManager m) {scoutingTribe = m;}));

		cameraCtrl.mouseBoundary = scoutingTribe.tribalBoundary;
		pvpOpponentSelectDialog.setOpponentTribalManager(scoutingTribe);
		pvpOpponentSelectDialog.updateInfo();
		yield return null;
		cameraCtrl.moveTo(new Vector2(scoutingTribe.houseManager.getLastHousePosition().x + 3.4f + 1f, cameraCtrl.transform.position.y), true);
		yield return null;

		yield return StartCoroutine(cameraCtrl.fadeIn());
	}

	/// <summary>
	/// The fade-out comes first so the camera jump and the tribe teardown are not seen. The
	/// caller's delegate closes whatever dialog is open, and endControlFlow runs before the final
	/// fade-in.
	/// </summary>
	IEnumerator backToVillage(System.Action dialogClosingDelegate)
	{
		yield return StartCoroutine(cameraCtrl.fadeOut());
		windowManager.statusBar.show();
		dialogClosingDelegate();
		cameraCtrl.moveTo(new Vector2(originCameraX, cameraCtrl.transform.position.y), true);
		cameraCtrl.mouseBoundary = playerTribeBoundary;
		cameraCtrl.wind = playerTribeWind;
		scoutingTribe.destroy();
		endControlFlow();
		yield return StartCoroutine(cameraCtrl.fadeIn());
	}

	bool isScouting() { return cameraCtrl.transform.position.y > 50f; }

	/// <summary>
	/// Practice opponents come from the friend list and are released with quitFriendList; all other
	/// modes use quitPvpCandidate. The request is started but not waited for.
	/// </summary>
	void releasePvPopponent() {
		if (dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.practice)
			StartCoroutine(dbManager.quitFriendList());
		else
			StartCoroutine(dbManager.quitPvpCandidate());
	}

	/// <summary>
	/// next is turned on at the start, and only some results also turn on back. The method does not
	/// call endControlFlow; at its end it opens the last stack entry if either trigger is on.
	/// </summary>
	IEnumerator selectDinoFlowControl() {
		back.reset();
		next.turnOn();

		flowControlInAction = true;
		collider2D.enabled = true;
		windowManager.hideNaviBars();
		cameraCtrl.showFilter(-5f);
		
		int result = -1;
		yield return StartCoroutine(dinoSelectDialog.open(windowManager.animationTrigger.isOn(), lastOpponentCandidatesTime, DinoFilter.filterForBattle(), delegate(int x) { result = x; }, curActivatedLog));
		// Removes this dialog's own entry, so a plain back reopens the entry beneath it, the
		// opponent selection pushed it there.
		windowManager.popLastDialog();
		// A positive result is handed to swapDinoToFirst, and the battle then starts. Negative
		// results are codes: -2 goes back; -4 abandons the opponent and returns to the village; -5
		// opens the shop; -6, -7, -8 and -10 open an editor for dinos[0]; -9 asks for a free
		// refresh. Any other value also goes back.
		if (result > 0) {
			TribalInfoObject.swapDinoToFirst(dbManager.tribeInfo.dinos, result);

			// Clear last offline time to get more offline rewards when battle over.
			dbManager.tribeInfo.lastRaidDefTime = 0;

			SystemDialog.showConnectingSplash(0.1f);
			//Do pvp
			if(dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.raid){
				dbManager.tribeInfo.pvpRaidTimes--;

				// challenge pvp mission status update
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.executeRaidPVP, 1);
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieExecuteRaidPVP, 1);
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderExecutedPVP, 1);
			}
			else if(dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.raidTryAgain){
				dbManager.pvpAttackerRaidLogs.Find(x => x.pvpID == dbManager.pvpSetInfoObject.id).canTryAgain = false;

				// challenge pvp mission status update
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.executeRaidPVP, 1);
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieExecuteRaidPVP, 1);
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderExecutedPVP, 1);
			}
			else if(dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.raidRevenge){
				dbManager.pvpDefenderRaidLogs.Find(x => x.pvpID == dbManager.pvpSetInfoObject.id).revengeCost = -1;

				// challenge pvp mission status update
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.executeRaidPVP, 1);
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieExecuteRaidPVP, 1);
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderExecutedPVP, 1);
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.pvpRevange, 1);
			}
			else if(dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.rank){
				dbManager.tribeInfo.pvpRankTimes--;

				// challenge pvp mission status update
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.executeRankPVP, 1);
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieExecuteRankPVP, 1);
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderExecutedPVP, 1);
			}
			else if(dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.rankTryAgain){
				dbManager.pvpAttackerRankLogs.Find(x => x.pvpID == dbManager.pvpSetInfoObject.id).canTryAgain = false;

				// challenge pvp mission status update
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.executeRankPVP, 1);
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieExecuteRankPVP, 1);
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderExecutedPVP, 1);
			}
			else if(dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.rankRevenge){
				dbManager.pvpDefenderRankLogs.Find(x => x.pvpID == dbManager.pvpSetInfoObject.id).revengeCost = -1;

				// challenge pvp mission status update
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.executeRankPVP, 1);
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieExecuteRankPVP, 1);
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderExecutedPVP, 1);
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.pvpRevange, 1);
			}

			// Battles against a friend award and cost no standings points.
			if (dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.vsfriend) {
				dbManager.pvpSetInfoObject.winStandingsPoint = 0;
				dbManager.pvpSetInfoObject.loseStandingsPoint = 0;
			}

			// The stamina choices shown in the dialog are copied into the battle setup before the
			// battle scene loads.
			dbManager.pvpSetInfoObject.soldier1StaminaChoice = dinoSelectDialog.combatInfo.dinoAbilityDesc.soldier1Display.getCurStaminChoice();
			dbManager.pvpSetInfoObject.soldier2StaminaChoice = dinoSelectDialog.combatInfo.dinoAbilityDesc.soldier2Display.getCurStaminChoice();
			
			SystemDialog.hideConnectingSplash();
			if (dbManager.gameSettings.bgm)
				cameraCtrl.GetComponent<BGMspeaker>().stop();
			yield return StartCoroutine(cameraCtrl.fadeOut());
			LoadingScreen.loadNextScene("PVPTest");
		} else if (result == -2) {
			back.turnOn();
		} else if (result == -4) {

			// No dialog is open at this point, so backToVillage gets an empty delegate. The stack
			// is cleared first so nothing reopens afterwards.
			windowManager.unlockStack();

			//return opponent
			releasePvPopponent();
			
			windowManager.clearStack();
			yield return StartCoroutine(backToVillage(delegate() {}));
		} else if (result == -5) {
			// The dino selection entry is pushed below the store or editor entry, so leaving that
			// dialog returns to dino selection.
			windowManager.Add("pvpDialogs", new object[]{PvPDialogEntry.selectDino});
			windowManager.Add("storeDialogs", new object[]{StoreDialogs.StoreDialogEntry.shop});
			next.turnOn();
		} else if (result == -6) {
			// adjust rune equipment
			windowManager.Add("pvpDialogs", new object[]{PvPDialogEntry.selectDino});
			windowManager.Add("dinoDialogs", new object[]{DinoDialogs.DinoDialogEntry.runeEdit, dbManager.tribeInfo.dinos[0]});
			next.turnOn();
		} else if (result == -7) {
			// adjust item equipment
			windowManager.Add("pvpDialogs", new object[]{PvPDialogEntry.selectDino});
			windowManager.Add("dinoDialogs", new object[]{DinoDialogs.DinoDialogEntry.itemEdit, dbManager.tribeInfo.dinos[0]});
			next.turnOn();
		} else if (result == -8) {
			// adjust soul equipment
			windowManager.Add("pvpDialogs", new object[]{PvPDialogEntry.selectDino});
			windowManager.Add("dinoDialogs", new object[]{DinoDialogs.DinoDialogEntry.soulEquip, dbManager.tribeInfo.dinos[0]});
			next.turnOn();
		} else if (result == -10) {
			// adjust warrior equipment
			windowManager.Add("pvpDialogs", new object[]{PvPDialogEntry.selectDino});
			windowManager.Add("dinoDialogs", new object[]{DinoDialogs.DinoDialogEntry.warriorEdit, dbManager.tribeInfo.dinos[0]});
			next.turnOn();
		} else if (result == -9) {
			// free refresh
			freeRefresh.turnOn();
			back.turnOn();
		} else {
			back.turnOn();
		}			

		flowControlInAction = false;
		collider2D.enabled = false;
		cameraCtrl.hideFilter();

		if (back.isOn() || next.isOn())
			windowManager.openLastDialog();		
	}

	/// <summary>
	/// Does nothing when there are no defence reports, so no flow state is changed.
	/// </summary>
	IEnumerator notificationFlowControl() {

		if (mailbox.defenceReports.Count <= 0)
			yield break;

		revenge.reset();
		startControlFlow();
		pvpNotificationDialog.open(windowManager.animationTrigger.isOn());

		bool ok;
		while (true) {
			if (revenge.isOn()) {
				// A dino status of 0 shows the no-available-dino message and keeps the dialog
				// open. Otherwise the server revenge request runs, and on success the flow moves
				// on to opponent selection.
				int res = CombatModeSelectDialog.getDinoStatus(dbManager);
				if (res == 0) {
					yield return StartCoroutine(SystemDialog.confirmDialog(
						dbManager.localeString("dialogs","pvp","noAvailableDino"),
						string.Empty
						));
				} else {
					SystemDialog.showConnectingSplash(0.1f);
					ok = false;
					yield return StartCoroutine(dbManager.revenge(pvpNotificationDialog.activatedLog, delegate(bool x) {ok = x;}));
					SystemDialog.hideConnectingSplash();
					if (ok) {
						lastOpponentCandidatesTime = DatabaseManager.now;

						// The chosen log is stored so the dino selection dialog opened later
						// receives it.
						curActivatedLog = pvpNotificationDialog.activatedLog;
						windowManager.Add("pvpDialogs", new object[]{PvPDialogEntry.selectOpponent, lastOpponentCandidatesTime});
						next.turnOn();
						break;
					}
				}
			} else if (exit.isOn() && !pvpNotificationDialog.animating) {
				mailbox.clearDefenceReport();
				break;
			}
			yield return null;
		}
		pvpNotificationDialog.close();
		endControlFlow();
	}
	
	/// <summary>
	/// Handles revenge, try-again and replay from the combat record list. The revenge and try-again
	/// paths match the notification flow, but only revenge stores curActivatedLog.
	/// </summary>
	IEnumerator combatRecordFlowControl() {
		revenge.reset();
		replay.reset();
		tryAgain.reset();
		startControlFlow();

		combatRecordDialog.open(windowManager.animationTrigger.isOn());

		int res = 0;

		bool ok;
		while (true) {
			if (revenge.isOn()) {
				res = CombatModeSelectDialog.getDinoStatus(dbManager);
				if (res == 0) {
					yield return StartCoroutine(SystemDialog.confirmDialog(
						dbManager.localeString("dialogs","pvp","noAvailableDino"),
						string.Empty
						));
				} else {
					SystemDialog.showConnectingSplash(0.1f);
					ok = false;
					yield return StartCoroutine(dbManager.revenge(combatRecordDialog.activatedLog, delegate(bool x) { ok = x; }));
					SystemDialog.hideConnectingSplash();
					if (ok) {
						lastOpponentCandidatesTime = DatabaseManager.now;
						
						curActivatedLog = combatRecordDialog.activatedLog;
						windowManager.Add("pvpDialogs", new object[]{PvPDialogEntry.selectOpponent, lastOpponentCandidatesTime, combatRecordDialog.activatedLog});
						next.turnOn();
						break;
					}
				}
			} else if (tryAgain.isOn()) {
				res = CombatModeSelectDialog.getDinoStatus(dbManager);
				if (res == 0) {
					yield return StartCoroutine(SystemDialog.confirmDialog(
						dbManager.localeString("dialogs","pvp","noAvailableDino"),
						string.Empty
						));
				} else {
					SystemDialog.showConnectingSplash(0.1f);
					ok = false;
					yield return StartCoroutine(dbManager.tryAgain(combatRecordDialog.activatedLog, delegate(bool x) { ok = x;}));
					SystemDialog.hideConnectingSplash();
					if (ok) {
						lastOpponentCandidatesTime = DatabaseManager.now;
						windowManager.Add("pvpDialogs", new object[]{PvPDialogEntry.selectOpponent, lastOpponentCandidatesTime});
						next.turnOn();
						break;
					}
				}
			} else if (replay.isOn()) {
				// The replay is read from the server, then the recorded attacker is loaded into
				// the backup tribe slots and the defender into the enemy slots before the battle
				// scene loads.
				PvPlogSummaryInfoObject logInfo = combatRecordDialog.activatedLog;
				SystemDialog.showConnectingSplash(0.1f);
				yield return StartCoroutine(dbManager.readReplay(logInfo));
				SystemDialog.hideConnectingSplash();
				
				yield return StartCoroutine(cameraCtrl.fadeOut());
				
				dbManager.tribeInfoBackup = dbManager.replayInfo.offensiveInfo;
				dbManager.backupGuildSummary = dbManager.replayInfo.offensiveGuildSummary;
				dbManager.enemyTribeInfo = dbManager.replayInfo.defenseInfo;
				dbManager.enemyGuildSummary = dbManager.replayInfo.defenseGuildSummary;

				dbManager.backupDinoSkinsList = new List<int>(dbManager.replayInfo.offensDinoSkins);

				// The player's own profile goes on whichever side their member ID played, attacker
				// or defender, and the logged opponent's profile goes on the other side.
				if (dbManager.tribeInfo.memberID == logInfo.attackerID) {
					dbManager.replayInfo.setAttacker(dbManager.userInfo.name,dbManager.userInfo.countryName,dbManager.userInfo.fbImageURL,dbManager.userInfo.totemId);
					dbManager.replayInfo.setDefender(logInfo.opponentName,logInfo.opponentCountryName,logInfo.opponentImage,logInfo.opponentTotemId);
				} else {
					dbManager.replayInfo.setDefender(dbManager.userInfo.name,dbManager.userInfo.countryName,dbManager.userInfo.fbImageURL,dbManager.userInfo.totemId);
					dbManager.replayInfo.setAttacker(logInfo.opponentName,logInfo.opponentCountryName,logInfo.opponentImage,logInfo.opponentTotemId);
				}

				LoadingScreen.loadNextScene("PVPTest");
				break;
			} else if(back.isOn()) {
				// The record dialog's page is reset on both back and exit.
				combatRecordDialog.resetPage();
				back.turnOn();
				break;
			} else if(exit.isOn()) {
				combatRecordDialog.resetPage();
				break;
			}
			yield return null;
		}

		combatRecordDialog.close();
		endControlFlow();
	}

	/// <summary>
	/// The revenge trigger serves as the friend-chosen signal here. On success the chosen friend is
	/// assigned as the PvP opponent and the flow moves on to opponent selection; on failure it
	/// stays open.
	/// </summary>
	IEnumerator pvpSelectFriendFlowControl() {
		revenge.reset();
		startControlFlow();
		
		pvpSelectFriendDialog.open(windowManager.animationTrigger.isOn());
		
		bool ok;
		while (true) {
			if (revenge.isOn()) {
				SystemDialog.showConnectingSplash(0.1f);
				long friendID = pvpSelectFriendDialog.resultFriendID;
				ok = false;
				yield return StartCoroutine(dbManager.assignPvpList(friendID, delegate(bool x) {ok = x;}));
				SystemDialog.hideConnectingSplash();
				if (ok) {
					lastOpponentCandidatesTime = DatabaseManager.now;
					windowManager.Add("pvpDialogs", new object[]{PvPDialogEntry.selectOpponent, lastOpponentCandidatesTime});
					next.turnOn();
					break;
				}
			} else if (back.isOn()) {
				back.turnOn();
				break;
			} else if (exit.isOn()) {
				break;
			}
			yield return null;
		}
		pvpSelectFriendDialog.close();
		endControlFlow();
	}
}
