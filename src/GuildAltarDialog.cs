/*
 * Drives the guild altar screen. initialize builds an AltarFSMSystem with four UIDisplayState
 * phases, whose enter, exit and loop callbacks set the doors, buttons and countdown labels. It
 * also wires every button to its handler. show() calls altarFSM.init() to enter the phase for the
 * current time, and Update calls altarFSM.update() each frame while the dialog is visible. Picking
 * a slot runs selectDino, which confirms a devotion, reports a full slot, or offers the close box.
 * The devote grid belongs to GuildAltarDevoteItemScrollAdder and is redrawn through updateInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildAltarDialog : UIDialog
{
	private DatabaseManager dbManager;
	private WindowManager windowManager;
	private GuildSceneManager guildSceneManager;
	private GuildDialogs guildDialogs;
	private CameraControl cameraCtrl;

	/// <summary>
	/// This is created in initialize. show() uses it, so initialize must run before the first show.
	/// </summary>
	public AltarFSMSystem altarFSM{private set; get;}
	public GuildAltarDevoteAction altarDevoteAction;
	public GuildAltarRankAction altarRankAction;
	public GuildAltarDoorControl leftDoor;
	public GuildAltarDoorControl rightDoor;
	public UIButton refreshBtn;
	public UIButton closeboxBtn;
	public UIButton rewardBtn;
	public UIButton rankBtn;
	public UIButton infoBtn;
	public TextMeshEx bottomTimeText;
	public TextMeshEx topTimeText;
	public TextMeshEx tapHintText;
	public UIIcon topTimeGroup;
	public UIIcon bottomTimeGroup;
	public UIIcon infoDlg;

	private GuildAltarDevoteItemScrollAdder altarDevoteItemScrollAdder;

	/// <summary>
	/// These are the static slot definitions that the scroll adder merges with the devote records.
	/// </summary>
	public List<GuildStaticAltarDevoteItemInfoObject> devoteItems;
	/// <summary>
	/// This holds the slot from the latest selectDino call. The devote request and the close box
	/// lookup read it.
	/// </summary>
	private GuildAltarDevoteItemDisplay curSelectedDevoItem;
	/// <summary>
	/// These are the seconds left before the refresh button is enabled again. onRefresh sets it to
	/// refreshDelay, which is 10 seconds.
	/// </summary>
	private float refreshTimer = 0;
	private const float refreshDelay = 10f;
	

	public override void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		windowManager = WindowManager.getRuntime();
		guildSceneManager = GuildSceneManager.getRuntime();
		cameraCtrl = CameraControl.getRuntime();
		// GuildDialogs on the parent provides the exit, close box, rewards and altar gift toggles
		// used below.
		guildDialogs = transform.parent.GetComponent<GuildDialogs>();

		devoteItems = dbManager.guildStaticAltarDevoteInfo.altarDevoteItems;
		altarDevoteItemScrollAdder = transform.Find("ScrollField").GetComponent<GuildAltarDevoteItemScrollAdder>();
		// The adder keeps this dialog and reads devoteItems from it, so devoteItems is assigned
		// first.
		altarDevoteItemScrollAdder.initializingAdder(this);

		altarDevoteAction.initialize();
		altarRankAction.initialize();
		
		// setting state
		altarFSM = new AltarFSMSystem();
		// upcoming state
		UIDisplayState upcoming = new UIDisplayState(FSMStateID.Upcoming, new Action(onEnterUpcoming), null, new Action(onLoopUpcoming));
		// Each state's transition is the matching check method on the FSM, which switches only to
		// the phases it tests.
		upcoming.setTransition(altarFSM.checkUpcomingTransition);
		altarFSM.addState(upcoming);
		// processing state
		UIDisplayState processing = new UIDisplayState(FSMStateID.Processing, new Action(onEnterProcessing), new Action(onExitProcessing), new Action(onLoopProcessing));
		processing.setTransition(altarFSM.checkProcessingTransition);
		altarFSM.addState(processing);
		// on accounting state
		UIDisplayState accounting = new UIDisplayState(FSMStateID.OnAccounting, new Action(onEnterAccounting), null, new Action(onLoopAccounting));
		accounting.setTransition(altarFSM.checkAccountingTransition);
		altarFSM.addState(accounting);
		// Finish state
		UIDisplayState finished = new UIDisplayState(FSMStateID.OnFinished, new Action(onEnterFinished), null, new Action(onLoopFinished));
		finished.setTransition(altarFSM.checkFinishedTransition);
		altarFSM.addState(finished);

		//設置訊息
		var infoText = transform.Find("altarInfoBubble/InfoBubbleLabel").GetComponent<TextMeshEx>();
		refreshBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "refresh"));
		rankBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "altarRank", "btn"));
		closeboxBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildAltarCloseBox", "title"));
		rewardBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "altarReward", "title"));
		transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "altar", "title"));
		tapHintText.setText(dbManager.localeString("dialogs", "altarDevoteTap", "hint"));
		infoText.setText(dbManager.localeString("dialogs", "guildAltar", "description"));

		//設置點擊器
		UIEventListener.setToFullScreen(GetComponent<BoxCollider2D>());
		// The info panel's collider covers the full screen, so a tap anywhere hides it through
		// onHideInfo.
		UIEventListener.setToFullScreen(infoDlg.GetComponent<BoxCollider2D>());
		UIEventListener listener;
		listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		// Every button below reacts to both tap and press-end events.
		listener.OnTapDelegateList += guildDialogs.exit.turnOn;
		listener.OnPressEndDelegateList += guildDialogs.exit.turnOn;
		listener = refreshBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onRefresh;
		listener.OnPressEndDelegateList += onRefresh;
		listener = closeboxBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onDrawCard;
		listener.OnPressEndDelegateList += onDrawCard;
		listener = rewardBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onShowReward;
		listener.OnPressEndDelegateList += onShowReward;
		listener = rankBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onShowRank;
		listener.OnPressEndDelegateList += onShowRank;
		listener = infoBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onShowInfo;
		listener.OnPressEndDelegateList += onShowInfo;
		listener = infoDlg.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onHideInfo;
		listener.OnPressEndDelegateList += onHideInfo;

		// The dialog starts hidden, and open() shows it later.
		hide();
	}

	/// <summary>
	/// 進入預定狀態
	/// </summary>
	void onEnterUpcoming()
	{
		leftDoor.close();
		rightDoor.close();
		onNonActivity();
		//獻祭品項初始化更新
		updateInfo();
	}

	/// <summary>
	/// 預定狀態循環
	/// </summary>
	void onLoopUpcoming()
	{
		//更新剩餘時間
		var time = new TimeSpan(altarFSM.getUpcomingLeftTime() * TimeSpan.TicksPerMillisecond);
		// Days counts whole days, so the day-only text is used from two full days on. Example: 50
		// hours gives Days 2 and shows "2". 36 hours gives Days 1 and falls through to the
		// detailed countdown.
		if (time.Days > 1) {
			bottomTimeText.setText(string.Format(dbManager.localeString("dialogs", "nationWar", "towerCountdown"), time.Days));
		}
		else {
			bottomTimeText.setText(string.Format(dbManager.localeString("dialogs", "altarDevote", "eventUpcoming"), UILabel.getTimeLeftString(altarFSM.getUpcomingLeftTime())));
		}
	}

	/// <summary>
	/// 進入處理狀態
	/// </summary>
	void onEnterProcessing()
	{
		updateInfo();
		StartCoroutine(onActivityBeginningAnim());
	}

	/// <summary>
	/// 處理狀態循環
	/// </summary>
	void onLoopProcessing()
	{
		//更新剩餘時間
		var time = new TimeSpan(altarFSM.getProcessingLeftTime() * TimeSpan.TicksPerMillisecond);
		if (time.Days > 1) {
			topTimeText.setText(string.Format(dbManager.localeString("dialogs", "nationWar", "towerCountdown"), time.Days));
		}
		else {
			topTimeText.setText(string.Empty + UILabel.getTimeLeftString(altarFSM.getProcessingLeftTime()));
		}
	}

	/// <summary>
	/// 離開處理狀態
	/// </summary>
	void onExitProcessing()
	{
		StopCoroutine(onActivityBeginningAnim());
	}

	/// <summary>
	/// 進入盤查狀態
	/// </summary>
	void onEnterAccounting()
	{
		updateInfo();
		onActivityEndingAnim();
		// Coming straight from Processing, the doors close over one second. From any other phase,
		// or on init, they snap shut.
		if (altarFSM.preStateID == FSMStateID.Processing) {
			leftDoor.close(1f);
			rightDoor.close(1f);
		} else {
			leftDoor.close();
			rightDoor.close();
		}
	}

	/// <summary>
	/// 盤查狀態循環
	/// </summary>
	void onLoopAccounting()
	{
		//更新剩餘時間
		bottomTimeText.setText(dbManager.localeString("dialogs", "altarDevote", "accounting") + UILabel.getTimeLeftString(altarFSM.getAccountingLeftTime()));
	}

	/// <summary>
	/// 進入結果狀態
	/// </summary>
	void onEnterFinished()
	{
		onNonActivity();
		leftDoor.close();
		rightDoor.close();
		updateInfo();
		// The altar gift dialog is opened each time Finished is entered.
		guildDialogs.readAltarGifts.turnOn();
	}

	/// <summary>
	/// 結果狀態循環
	/// </summary>
	void onLoopFinished()
	{
		bottomTimeText.setText(dbManager.localeString("dialogs", "altarDevote", "eventEnd"));
	}

	/// <summary>
	/// 開啟祭壇活動
	/// </summary>
	public void open(bool animated = false)
	{
		show();
		if (animated) {
			gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
		}
	}

	void Update()
	{
		// While the dialog is hidden, neither the cooldown nor the state machine advances.
		if (!isHiding()) {
			if (refreshTimer > 0) {
				refreshTimer -= Time.deltaTime;
			} else {
				// Once the timer reaches zero, this branch runs every frame, keeping the button
				// enabled and its label white.
				refreshBtn.enabled = true;
				refreshBtn.transform.Find("Label").GetComponent<UILabel>().color = new Color(1, 1, 1, 1);
			}
			altarFSM.update();
		}
	}

	/// <summary>
	/// 開始祭壇活動動畫
	/// </summary>
	/// <returns></returns>
	public IEnumerator onActivityBeginningAnim()
	{
		onActivity();
		float time = 1f;
		// Both doors open over one second, and the box and reward buttons appear only after that
		// wait.
		StartCoroutine(leftDoor.open(time));
		StartCoroutine(rightDoor.open(time));
		yield return new WaitForSeconds(time);
		closeboxBtn.show();
		rewardBtn.show();
	}

	/// <summary>
	/// 停止祭壇活動動畫
	/// </summary>
	public void onActivityEndingAnim()
	{
		onNonActivity();
	}

	/// <summary>
	/// 更新訊息
	/// </summary>
	public void updateInfo()
	{
		altarDevoteItemScrollAdder.updateInfo();
	}

	/// <summary>
	/// 關閉祭壇活動
	/// </summary>
	public void close()
	{
		infoDlg.hide();
		leftDoor.hide();
		rightDoor.hide();
		// The state machine is left before hiding, and the next show() enters it again through
		// init().
		altarFSM.leave();
		hide();
	}

	public override void show()
	{
		// init runs before base.show, so the phase visuals are already set when the dialog becomes
		// visible.
		altarFSM.init();
		base.show();
	}

	public override void hide()
	{
		refreshBtn.hide();
		closeboxBtn.hide();
		rewardBtn.hide();
		rankBtn.hide();
		altarDevoteAction.hide();
		topTimeGroup.hide();
		bottomTimeGroup.hide();
		infoDlg.hide();
		altarRankAction.hide();
		base.hide();
	}

	/// <summary>
	/// 非活動狀態
	/// </summary>
	public void onNonActivity()
	{
		refreshBtn.hide();
		closeboxBtn.hide();
		rewardBtn.hide();
		topTimeGroup.hide();
		bottomTimeGroup.show();
		rankBtn.hide();
	}

	/// <summary>
	/// 活動狀態
	/// </summary>
	public void onActivity()
	{
		// Refresh is offered only while guildSummary.id is positive.
		if (dbManager.guildSummary.id > 0) {
			refreshBtn.show();
		}
		rankBtn.show();
		topTimeGroup.show();
		bottomTimeGroup.hide();
	}

	/// <summary>
	/// 選取目標生物
	/// </summary>
	/// <param name="devoteItem">獻祭物項目</param>
	/// <returns></returns>
	public IEnumerator selectDino(GuildAltarDevoteItemDisplay devoteItem)
	{
		//判別目前資料
		if (curSelectedDevoItem == null) {
			// Both branches assign devoteItem, so from here on curSelectedDevoItem always equals
			// devoteItem.
			curSelectedDevoItem = devoteItem;
		} else if (curSelectedDevoItem != devoteItem) {
			curSelectedDevoItem = devoteItem;
		}

		int result = -1;
		// The camera filter is set for the whole interaction and changed again at the end,
		// whichever branch runs.
		cameraCtrl.showFilter(-6);

		//檢查項目是否可以選取
		if (devoteItem.isFull) {
			yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "altarDevoteMax", "description"), string.Empty));
		}
		else {
			//取得可以選取的生物
			List<DinoDynamicInfoObject> dinos = devoteItem.getAltarConformDinos();

			//清單內有目標生物時選擇
			if (dinos.Count > 0) {
				//依等級排序
				dinos.Sort(new System.Comparison<DinoDynamicInfoObject>(sortByLevel));
				DinoDynamicInfoObject curDino = dinos[0];
				// result stays -1 until the action reports. Any value other than Cancel or Confirm
				// passes through the switch with no effect.
				yield return StartCoroutine(altarDevoteAction.open(windowManager.animationTrigger.isOn(), curDino, (int s) => result = s));
				switch ((ResponseResult)result) {
				case ResponseResult.Cancel:
					break;
				case ResponseResult.Confirm:
					bool success = false;
					SystemDialog.showConnectingSplash(0.1f);
					// This sends the slot's sn and the dino's id, and the callback sets success.
					yield return StartCoroutine(dbManager.addAltarDevote(curSelectedDevoItem.devoteItem.sn, curDino.id, (bool s) => success = s));
					SystemDialog.hideConnectingSplash();
					if (success) {
						// After a successful devotion the dino is dropped from the local tribe
						// list and the grid is redrawn, so the new amount shows.
						curDino.releaseSoul();
						curDino.releaseVillager();
						dbManager.tribeInfo.dinos.Remove(curDino);
						altarDevoteItemScrollAdder.updateInfo();
					} else {
						Debug.Log("Devoting fail");
					}
					break;
				}
			} else {
				//獻祭生物未擁有時顯示
				List<GuildStaticAltarCloseBox> closeBox = dbManager.guildStaticAltarDevoteInfo.altarDevoteCloseBox;
				// This matches a close box entry whose dinoId equals the slot's itemId. Without a
				// match the player only sees the no-dino message.
				GuildStaticAltarCloseBox item = closeBox.Find(dino => dino.dinoId == curSelectedDevoItem.devoteItem.itemId);
				if (item == null) {
					yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "altarDevote", "noConformDino"), string.Empty));
				} else {
					//跳出對話方塊詢問玩家是否要前往寶箱頁面
					yield return StartCoroutine(SystemDialog.yesNoDialog(dbManager.localeString("dialogs", "altarDevote", "goToCloseBox"),
						(int s) => result = s, string.Empty, string.Empty));
					switch ((ResponseResult)result) {
					case ResponseResult.Cancel:
						//不開啟寶箱
						break;
					case ResponseResult.Confirm:
						//開啟寶箱
						guildDialogs.showCloseBox.turnOn();
						break;
					}
				}
			}
		}
		cameraCtrl.showFilter(-5);
	}

	/// <summary>
	/// 進入寶庫清單
	/// </summary>
	/// <param name="go"></param>
	public void onDrawCard(GameObject go)
	{
		guildDialogs.showCloseBox.turnOn();
	}

	/// <summary>
	/// 獎勵
	/// </summary>
	/// <param name="go"></param>
	public void onShowReward(GameObject go)
	{
		hideParticle();
		guildDialogs.showRewards.turnOn();
	}

	/// <summary>
	/// 隱藏儀式法陣與墜落物
	/// </summary>
	public void hideParticle()
	{
		altarDevoteItemScrollAdder.hideParticle();
	}

	/// <summary>
	/// 顯示儀式法陣與墜落物體
	/// </summary>
	public void showParticle()
	{
		altarDevoteItemScrollAdder.showParticle();
	}

	/// <summary>
	/// 排名
	/// </summary>
	/// <param name="go"></param>
	public void onShowRank(GameObject go)
	{
		altarRankAction.open(windowManager.animationTrigger.isOn());
	}

	/// <summary>
	/// 刷新
	/// </summary>
	/// <param name="go"></param>
	public void onRefresh(GameObject go)
	{
		// This starts the cooldown that Update counts down before re-enabling the button.
		refreshTimer = refreshDelay;
		refreshBtn.enabled = false;
		refreshBtn.transform.Find("Label").GetComponent<UILabel>().color = new Color(.5f, .5f, .5f, 1);

		// Stopping by name first keeps at most one refreshAnim running.
		StopCoroutine("refreshAnim");
		StartCoroutine("refreshAnim");
	}

	/// <summary>
	/// 顯示說明
	/// </summary>
	/// <param name="go"></param>
	public void onShowInfo(GameObject go)
	{
		infoDlg.show();
	}

	/// <summary>
	/// 隱藏說明
	/// </summary>
	/// <param name="go"></param>
	public void onHideInfo(GameObject go)
	{
		infoDlg.hide();
	}

	/// <summary>
	/// 刷新動畫
	/// </summary>
	/// <returns></returns>
	private IEnumerator refreshAnim()
	{
		SystemDialog.showConnectingSplash(0.1f);
		yield return StartCoroutine(guildSceneManager.fetchGuildStatus(true));
		SystemDialog.hideConnectingSplash();
		// The fetch may finish after the dialog has closed, so the grid is redrawn only while it
		// is still visible.
		if (!isHiding()) {
			updateInfo();
		}
	}

	/// <summary>
	/// 目標生物依等極由小到大排序條件
	/// </summary>
	/// <param name="x">生物一</param>
	/// <param name="y">生物二</param>
	/// <returns></returns>
	public int sortByLevel(DinoDynamicInfoObject x, DinoDynamicInfoObject y)
	{
		// Example: levels 3 and 5 compare as negative, so the level-3 dino sorts first.
		return x.level.CompareTo(y.level);
	}
}
