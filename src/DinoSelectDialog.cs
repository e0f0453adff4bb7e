/*
 * Runs the pre-battle dino picker: open resets the scroll of the tribe's dinos, shows the dialog,
 * then loops once per frame until the shared result field leaves Result.Undefined. Button
 * handlers, confirmCoroutine and opponentStatusConfirm only write result. open reads it, applies
 * any PvP soul gem cost, runs the feed panel's batchFeed and hands the final value to the caller's
 * callback before hiding. A positive result is a chosen dino id and a negative one is a Result
 * code. DinoSelectScrollAdder calls setCenteredDino on every snap and raises changeDino so open
 * refreshes the status bar.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DinoSelectDialog : UIDialog
{
	/// <summary>
	/// Outcome codes are all negative, so they never clash with the positive dino ids that open
	/// treats as a selection; Undefined keeps the open loop waiting.
	/// </summary>
	public class Result
	{
		public const int Undefined = -1;
		public const int Back = -2;
		public const int Exit = -3;
		public const int TimeOut = -4;
		public const int GoToShop = -5;
		public const int EditRune = -6;
		public const int EditItem = -7;
		public const int EditSoul = -8;
		public const int Refresh = -9;
		public const int EditSoldier = -10;
	}
	private DatabaseManager dbManager;
	private WindowManager windowManager;
	
	[Header("---- Component Handlers ---------------------------")]
	public DinoSelectScrollAdder dinoSelectScrollAdder;
	public DinoCombatInfoPannel combatInfo;
	public TextMeshEx timeoutLabel;
	public UIIcon timeoutLabelBG;
	
	public UIButton okButton;
	public UILabel okButtonLabel;
	
	public BoxCollider2D warriorEdit1;
	public BoxCollider2D warriorEdit2;
	public BoxCollider2D runeEdit;
	public BoxCollider2D itemEdit;
	public BoxCollider2D soulEdit;
	
	public DinoFilter filter = new DinoFilter();
	
	[Header("---- Data -----------------------------------------")]
	public	int					result					= Result.Undefined;
	/// <summary>
	/// The scroll adder turns this on at every snap; open checks it each frame and refreshes the
	/// status bar fields with the newly centered dino's food type.
	/// </summary>
	public CoroutineUtility.Trigger changeDino             = new CoroutineUtility.Trigger();

	/// <summary>
	/// Local position of the scroll adder captured at initialize; show restores it and hide shifts
	/// it 50 units along z.
	/// </summary>
	Vector3 originPos;
	public int rankWin, rankLose;
	public int expWin, expLose;
	/// <summary>
	/// Dino whose combat info is shown; it is set on open and on each center change, and its id
	/// becomes result on confirm.
	/// </summary>
	private DinoDynamicInfoObject curDino;

	//override methods
	public	override	void	initialize() {
		// initialize must run before open, since open relies on dbManager, windowManager and
		// originPos set here.
		dbManager = DatabaseManager.getRuntime();
		windowManager = WindowManager.getRuntime();
		
		dinoSelectScrollAdder.initializingAdder(this);
		originPos = dinoSelectScrollAdder.transform.localPosition;

		combatInfo.initialize();

		transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "select", "title"));
		
		UIEventListener ev = transform.Find("ButtonBack").GetComponent<UIEventListener>();
		// Back, cancel and OK listen to both tap and press-end; confirm ignores calls while its
		// coroutine is already running.
		ev.OnTapDelegateList += new VoidDelegate(back);
		ev.OnPressEndDelegateList += new VoidDelegate(back);
		
		ev = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		ev.OnTapDelegateList += new VoidDelegate(exit);
		ev.OnPressEndDelegateList += new VoidDelegate(exit);
		
		ev = okButton.GetComponent<UIEventListener>();
		ev.OnTapDelegateList += new VoidDelegate(confirm);
		ev.OnPressEndDelegateList += new VoidDelegate(confirm);
		
		// edit dinos
		ev = runeEdit.GetComponent<UIEventListener>();
		ev.OnTapDelegateList += new VoidDelegate(onRuneEdit);
		
		ev = itemEdit.GetComponent<UIEventListener>();
		ev.OnTapDelegateList += new VoidDelegate(onItemEdit);
		
		ev = soulEdit.GetComponent<UIEventListener>();
		ev.OnTapDelegateList += new VoidDelegate(onSoulEdit);
			
		ev = warriorEdit1.GetComponent<UIEventListener>();
		ev.OnTapDelegateList += new VoidDelegate(onWarriorEdit);

		ev = warriorEdit2.GetComponent<UIEventListener>();
		ev.OnTapDelegateList += new VoidDelegate(onWarriorEdit);
		
		// start hidden
		hide();
	}
	
	public	IEnumerator	open(bool animated, long countDownStartTime, DinoFilter filter, Action<int> res, PvPlogSummaryInfoObject activatedLog = null) {
		// A deadline is set only in raid, rank-retry and rank-revenge modes, 121000 ms after
		// countDownStartTime: a start of 1,000,000 gives an end of 1,121,000 on the
		// DatabaseManager.now clock.
		long endTime = 0;
		// Cleared here so a confirm left running by an earlier open cannot block the OK button.
		isDoubleConfirming = false;
		if (dbManager.pvpSetInfoObject != null) {
			if (dbManager.pvpSetInfoObject.isRaidMode() || dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.rankTryAgain || dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.rankRevenge) {
				endTime = countDownStartTime + 121000;
			}
		}
		this.filter = filter;
		dinoSelectScrollAdder.resetScroll();
		result = Result.Undefined;
		curDino = dinoSelectScrollAdder.centeredDino;
		// Waits for the combat panel to load the initially centered dino before filling the status
		// bar, which reads that panel's food type.
		yield return StartCoroutine(combatInfo.setDino(curDino));
		windowManager.statusBar.show();
		windowManager.statusBar.setField(DatabaseManager.ItemType.soulGem, DatabaseManager.ItemType.clover, combatInfo.dinoFeedPanel.getFoodType());
		
		// Sets the initial state from real stamina; Update then keeps the button's look in step
		// with the animated stamina.
		okButton.enabled = Dino.getStamina(curDino, dbManager) >= Dino.getRequiredStamina(curDino, dbManager) ? true : false;
		
		show();

		if( animated ) {
			gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play(gameObject, "SE_Fuse");
		}
		
		var	timeSpan = new TimeSpan();

		// Each frame this loop updates the countdown, refreshes the status bar after a dino
		// change, then acts on result.
		while(true) {
			if (countDownStartTime > 0) {
				// With 95 seconds left the label shows "1:35" followed by the localized give-up
				// text; at zero or below a notice is shown and the dialog ends with TimeOut.
				timeSpan = TimeSpan.FromMilliseconds(endTime - DatabaseManager.now);
				if (timeSpan.TotalSeconds <= 0) { 
					yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "pvp", "abortOpponent"), string.Empty));
					result = Result.TimeOut;
					break;
				} else {
					string timeStr;
					if( timeSpan.TotalSeconds <= 0 )		timeStr = "-:--";
					else									timeStr = timeSpan.Minutes.ToString("0") + ":" + timeSpan.Seconds.ToString("00");
					timeoutLabel.setText(timeStr + " " + dbManager.localeString("dialogs", "select", "giveup"));
					timeoutLabelBG.show();
				}
			} else {
					timeoutLabel.setText(string.Empty);
					timeoutLabelBG.hide();
			}
			
			if(changeDino.isOn())
			{
				windowManager.statusBar.setField(DatabaseManager.ItemType.soulGem, DatabaseManager.ItemType.clover, combatInfo.dinoFeedPanel.getFoodType());
			}
			
			// A positive result is a chosen dino. When the current mode has an entry in
			// tPvpModeCost, the player must approve the soul gem cost before the loop ends;
			// without an entry the choice ends the loop at once.
			if( result > 0 ) {
				if (dbManager.pvpSetInfoObject != null && dbManager.tPvpModeCost.ContainsKey(dbManager.pvpSetInfoObject.pvpMode)) {
					int ok = -1;
					int cost = dbManager.tPvpModeCost[dbManager.pvpSetInfoObject.pvpMode].cost;
					// Revenge modes take their price from the log being avenged rather than from
					// the mode table.
					if (dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.raidRevenge || dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.rankRevenge) {
						cost = activatedLog.revengeCost;
					}
					
					string tag = dbManager.tPvpModeCost[dbManager.pvpSetInfoObject.pvpMode].tag;
					yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(dbManager.localeString("dialogs", "PVP", tag), cost, delegate (int x) { ok = x; }));
					// Declining the spend resets result so the player can pick again. Accepting
					// with too few gems offers the shop; if that is declined too, result stays
					// positive and the next pass asks to spend again.
					if (ok == 1) {
						if (dbManager.tribeInfo.soulGem < cost) {
							yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "notEnoughSoulGem"), cost, dbManager.tribeInfo.soulGem), delegate (int s) { ok = s; }));
							if (ok == 1) {
								result = Result.GoToShop;
								break;
							}
						} else {
							// Deducts the gems locally, then passes the spent amount to the
							// store-event update.
							dbManager.tribeInfo.soulGem -= cost;
							yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, cost));
							break;
						}
					} else {
						result = Result.Undefined;
					}
				} else {
					break;
				}
			} else if (result != Result.Undefined) {
				break;
			}
			yield return null;
		}

		// Pending food goes through batchFeed before the caller's callback receives the result.
		yield return StartCoroutine(combatInfo.dinoFeedPanel.batchFeed());
		res(result);

		windowManager.statusBar.hide();
		windowManager.statusBar.setField(DatabaseManager.ItemType.friendlyPoint);
		
		close();
	}
	
	/// <summary>
	/// Each visible frame, greys out the OK button when isAttackable fails; nothing runs while the
	/// dialog is hidden or no dino is set.
	/// </summary>
	void Update() {
		if (isHiding() || curDino == null) {
		} else {
			if (!isAttackable()) {
				UIButton.disableLabeledButton(okButton, okButtonLabel, new Color(0.5f, 0.5f, 0.5f));
			} else {
				UIButton.enableLabeledButton(okButton, okButtonLabel, Color.white);
			}
		}
	}

	public	override	void	show() {
		dinoSelectScrollAdder.transform.localPosition = originPos;
		warriorEdit1.enabled = true;
		warriorEdit2.enabled = true;
		runeEdit.enabled = true;
		itemEdit.enabled = true;
		soulEdit.enabled = true;
		base.show();
	}

	public	override	void	hide() {
		// Pushes the scroll 50 units back along z and disables the edit colliders; show reverses
		// both.
		dinoSelectScrollAdder.transform.localPosition = originPos + Vector3.forward * 50;
		timeoutLabelBG.hide();
		warriorEdit1.enabled = false;
		warriorEdit2.enabled = false;
		runeEdit.enabled = false;
		itemEdit.enabled = false;
		soulEdit.enabled = false;
		base.hide();
	}

	private	void	close() {
		hide();
	}

	/// <summary>
	/// The scroll adder calls this after each snap. The OK label adds the required stamina in
	/// orange, except with no PvP set, in nation war or in practice, where only the attack text is
	/// shown.
	/// </summary>
	public IEnumerator setCenteredDino(DinoDynamicInfoObject target) {
		curDino = target;

		yield return StartCoroutine(combatInfo.setDino(curDino));
		if (dbManager.pvpSetInfoObject == null || dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.nationWar || dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.practice) {
			okButtonLabel.textEx = dbManager.localeString("dialogs", "select", "attack");
		} else {
			okButtonLabel.textEx = dbManager.localeString("dialogs", "select", "attack") + string.Format(dbManager.localeString("dialogs", "select", "stamina"), "<color=#F0AB07FF>" + Dino.getRequiredStamina(curDino, dbManager) + "</color>");
		}
	}
	
	/// <summary>
	/// True while confirmCoroutine runs; OK presses during that time are ignored.
	/// </summary>
	bool isDoubleConfirming = false;
	public void confirm(GameObject go) {
		if (!isDoubleConfirming) {
			StartCoroutine(confirmCoroutine());
		}
	}

	IEnumerator confirmCoroutine() {
		isDoubleConfirming = true;

		// Feeds first, so stamina from queued food counts in the isAttackable check that follows.
		yield return StartCoroutine(combatInfo.dinoFeedPanel.batchFeed());

		if (!isAttackable()) {
			isDoubleConfirming = false;
			yield break;
		}

		int ok = -1;
		// When any soldier has zero stamina the player must agree to go on; an answer of 0 aborts
		// and frees the OK button again.
		if (combatInfo.dinoAbilityDesc.isAnySoldierStaminaZero()) {
			yield return StartCoroutine(SystemDialog.yesNoDialog(dbManager.localeString("dialogs", "select", "confirmSoldierStamina"), delegate(int x) { ok = x; }));
			if (ok == 0) {
				isDoubleConfirming = false;
				yield break;
			}
		}
		
		// Only rank mode asks the server about the opponent first; every other mode accepts the
		// dino at once.
		if (dbManager.pvpSetInfoObject != null && dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.rank) {
			yield return StartCoroutine(opponentStatusConfirm());
		} else {
			result = curDino.id;
		}
		isDoubleConfirming = false;
	}

	private enum RankOpponentStatus : int {
		Attackable,
		UnderAttack,
		UnderRankProtection,
		UnderBlessingProtection,
		Reseting,
	}

	/// <summary>
	/// Casts the server's status code to RankOpponentStatus. For a non-zero status, result becomes
	/// Refresh only if the player picks refresh, otherwise it is left unchanged. A code outside the
	/// enum matches no case and leaves ok at -1, so nothing changes.
	/// </summary>
	IEnumerator opponentStatusConfirm() {
		int ok = -1;
		int status = 0;
		SystemDialog.showConnectingSplash();
		yield return StartCoroutine(dbManager.checkRankPvp(delegate(int x) { status = x; })) ;
		SystemDialog.hideConnectingSplash();

		switch ((RankOpponentStatus)status) {
		case RankOpponentStatus.Reseting:
			yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "pvp", "disallowed"), string.Empty));
			yield break;
		case RankOpponentStatus.UnderAttack:
			yield return StartCoroutine(SystemDialog.yesNoDialog(dbManager.localeString("dialogs", "pvp", "underAttack"), delegate(int x) { ok = x; }, dbManager.localeString("dialogs", "pvp", "refresh"), dbManager.localeString("dialogs", "pvp", "wait")));
			break;
		case RankOpponentStatus.UnderBlessingProtection:
			yield return StartCoroutine(SystemDialog.yesNoDialog(dbManager.localeString("dialogs", "pvp", "underProtection"), delegate(int x) { ok = x; }, dbManager.localeString("dialogs", "pvp", "refresh"), dbManager.localeString("dialogs", "pvp", "wait")));
			break;
		case RankOpponentStatus.UnderRankProtection:
			yield return StartCoroutine(SystemDialog.yesNoDialog(dbManager.localeString("dialogs", "pvp", "underProtection"), delegate(int x) { ok = x; }, dbManager.localeString("dialogs", "pvp", "refresh"), dbManager.localeString("dialogs", "pvp", "wait")));
			break;
		}
		if (status != 0) {
			if (ok == 1) {
				result = Result.Refresh;
			}
			yield break;
		}

		// With the opponent attackable, ok starts as approval. The player is asked only when the
		// tribe has no protection blessing and its own raid or rank protection is still running:
		// last defence at T, duration D and now before T + D.
		ok = 1;
		if (TribalInfoObject.getBlessingParameter(dbManager.tribeInfo, dbManager, DatabaseManager.BlessingEffect.protection, 0) == 0) {
			if (dbManager.pvpSetInfoObject.isRaidMode()) {
				if (dbManager.tribeInfo.lastRaidDefTime + dbManager.pvpRaidProtectionDuration > DatabaseManager.now) {
					yield return StartCoroutine(SystemDialog.yesNoDialog(dbManager.localeString("dialogs", "confirmBreakingRaidProtection"), delegate (int x) { ok = x; }));
				}
			} else if (dbManager.pvpSetInfoObject.isRankMode()) {
				if (dbManager.tribeInfo.lastRankDefTime + dbManager.pvpRankProtectionDuration > DatabaseManager.now) {
					yield return StartCoroutine(SystemDialog.yesNoDialog(dbManager.localeString("dialogs", "confirmBreakingRankProtection"), delegate (int x) { ok = x; }));
				}
			}
		}

		// A refusal leaves result untouched, so the dialog stays open.
		if (ok == 1) {
			result = curDino.id;
		}
	}
	
	//buttons
	public void back(GameObject go) {
		// These handlers only set result; the open loop acts on it in its next frame.
		result = Result.Back;
	}

	public void exit(GameObject go) {
		result = Result.Exit;
	}
	
	public void openShop() {
		result = Result.GoToShop;
	}
	
	/// <summary>
	/// Moves the centered dino to the front of the tribe's dino list before reporting the edit
	/// code.
	/// </summary>
	public void onRuneEdit(GameObject go) {
		TribalInfoObject.swapDinoToFirst(dbManager.tribeInfo.dinos, curDino.id);
		result = Result.EditRune;
	}
	
	public void onItemEdit(GameObject go) {
		TribalInfoObject.swapDinoToFirst(dbManager.tribeInfo.dinos, curDino.id);
		result = Result.EditItem;
	}
	
	public void onSoulEdit(GameObject go) {
		TribalInfoObject.swapDinoToFirst(dbManager.tribeInfo.dinos, curDino.id);
		result = Result.EditSoul;
	}
	
	public void onWarriorEdit(GameObject go) {
		TribalInfoObject.swapDinoToFirst(dbManager.tribeInfo.dinos, curDino.id);
		result = Result.EditSoldier;
	}
	
	/// <summary>
	/// Reads the feed panel's animated stamina, so food queued but not yet batch-fed already
	/// counts; practice mode is always attackable.
	/// </summary>
	public bool isAttackable() {
		var stamina = combatInfo.dinoFeedPanel.getAnimatedStamina();
		return stamina >= Dino.getRequiredStamina(curDino, dbManager) || (dbManager.pvpSetInfoObject != null && dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.practice);
	}
}
