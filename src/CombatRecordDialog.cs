/*
 * Shows the player's PvP combat logs in a dialog with two separate choices: the attacker or
 * defender tab, and raid or rank mode. Together these pick one of four lists held by
 * DatabaseManager, which is handed to recordPage. Opening the dialog fetches the logs through
 * getPvPLogList unless a refresh happened less than refreshTime seconds ago, in which case the
 * cached lists are shown. Each fetch starts a cooldown that disables the refresh button, and
 * Update re-enables it once the cooldown has passed. Rows call back into startRevenge, startReplay
 * or startTryAgain, which record the chosen log and fire the matching PvPDialogs trigger.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CombatRecordDialog : UIDialog
{
	private DatabaseManager dbManager;
	private PvPDialogs pvpDialogs;



	public UIButton refreshBtn;
	public UIButton attackerBtn;
	public UIButton defenderBtn;
	public UIButton raidBtn;
	public UIButton rankBtn;
	public UIButton exitBtn;

	public UIIcon raidOn;
	public UIIcon rankOn;

	/// <summary>
	/// Setting the property also swaps the raidOn and rankOn indicator icons. initialize writes the
	/// isRaid field directly, which leaves the icons untouched.
	/// </summary>
	public bool isRAID {
		get { return isRaid; }
		private set {
			isRaid = value;
			if (isRaid)
			{
				raidOn.show();
				rankOn.hide();
			}
			else
			{
				raidOn.hide();
				rankOn.show();
			}
		}
	}					

	public PvPRecordPage recordPage;

	enum RecordPages
	{
		attackerPage,
		defenderPage
	}

	/// <summary>
	/// Which tab is shown. It is kept across hide and show, so reopening restores the last tab
	/// unless resetPage ran in between.
	/// </summary>
	private RecordPages curPage;
	private bool isRaid;

	public PvPlogSummaryInfoObject activatedLog;
	/// <summary>
	/// Cooldown length in seconds between log fetches.
	/// </summary>
	private float refreshTime = 5;
	/// <summary>
	/// True while the cooldown runs. The refresh button is disabled for that period.
	/// </summary>
	private bool isRefresh;
	/// <summary>
	/// DatabaseManager.now when the last fetch started. The elapsed-time code multiplies
	/// differences by 10000 ticks, so it treats them as milliseconds.
	/// </summary>
	private long lastRefreshTime;
	private TimeSpan timeLeft;

	void Update()
	{
		if (isHiding())
			return;
		if (isRefresh)
		{
			// Example: a difference of 5000 becomes 50,000,000 ticks, which is 5 seconds. That
			// meets the 5 second refreshTime and ends the cooldown.
			timeLeft = new TimeSpan((DatabaseManager.now - lastRefreshTime) * 10000);
			if (timeLeft.TotalSeconds >= refreshTime)
			{
				restRefreshButton();
			}
		}

	}


	// initialize
	public override void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		pvpDialogs = transform.parent.GetComponent<PvPDialogs>();

		recordPage.initialize(this);

		// get button
		refreshBtn = transform.Find("RefreshButton").GetComponent<UIButton>();

		// locale string change
		transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "combatRecord", "title"));
		attackerBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "pvp", "attackerRecord"));
		defenderBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "pvp", "defenderRecord"));
		raidBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "combatModeSelect", "raid"));
		rankBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "combatModeSelect", "rank"));
		refreshBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "refresh"));

		UIEventListener listener;
		listener = exitBtn.GetComponent<UIEventListener>();
		// Tap and press-end are both wired for every button. Exit and back only turn on triggers
		// owned by the parent PvPDialogs; this dialog does not close itself here.
		listener.OnTapDelegateList += pvpDialogs.exit.turnOn;
		listener.OnPressEndDelegateList += pvpDialogs.exit.turnOn;

		listener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += pvpDialogs.back.turnOn;
		listener.OnPressEndDelegateList += pvpDialogs.back.turnOn;

		listener = attackerBtn.GetComponent<UIEventListener>();		
		listener.OnTapDelegateList += attackerBtnPressed;
		listener.OnPressEndDelegateList += attackerBtnPressed;

		listener = defenderBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += defenderBtnPressed;
		listener.OnPressEndDelegateList += defenderBtnPressed;

		listener = raidBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += raidBtnPressed;
		listener.OnPressEndDelegateList += raidBtnPressed;

		listener = rankBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += rankBtnPressed;
		listener.OnPressEndDelegateList += rankBtnPressed;

		listener = refreshBtn.transform.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += refresh;
		listener.OnPressEndDelegateList += refresh;

		// Start on the attacker rank list. hide then clears both mode indicators.
		curPage = RecordPages.attackerPage;
		isRaid = false;
		hide();
	}

	// updateInfo
	private void updateInfo()
	{
		// Re-assigning through the property brings the indicator icons back in line with isRaid.
		// The switch then re-runs the current tab's handler, which reloads the list matching both
		// choices.
		isRAID = isRaid;
		switch(curPage)
		{
			case CombatRecordDialog.RecordPages.attackerPage :
			{
				attackerBtnPressed(gameObject);
				break;
			}
			case CombatRecordDialog.RecordPages.defenderPage :
			{
				defenderBtnPressed(gameObject);
				break;
			}
		}
	}
	
	// open
	public void open(bool animated)
	{		
		StartCoroutine(openAnim(animated));	
	}

	IEnumerator openAnim(bool animated)
	{
		// get combat log
		if (!isRefresh)
		{
			yield return StartCoroutine(getPvPLogList());
		}
		else
		{
			timeLeft = new TimeSpan((DatabaseManager.now - lastRefreshTime) * 10000);
			if (timeLeft.TotalSeconds >= refreshTime)
			{
				yield return StartCoroutine(getPvPLogList());
			}
		}

		// show calls updateInfo, so the list reflects any fetch above.
		show();
			
		if (animated)
		{
			BouncyEffect be = gameObject.AddComponent<BouncyEffect>();
			be.begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
		}
		yield return null;
	}

	// close
	public void close()
	{		
		hide();
	}	
		
	// show
	public override void show()
	{		
		// Rebind the list and icons before the dialog becomes visible.
		updateInfo();
		base.show();		
	}

	// hide
	public override void hide()
	{
		// Both indicators are hidden while closed. updateInfo shows the right one again on the
		// next show.
		raidOn.hide();
		rankOn.hide();
		base.hide();
	}

	public void startRevenge(PvPlogSummaryInfoObject activatedLog)
	{
		// The chosen log goes into the public activatedLog field before the trigger fires.
		this.activatedLog = activatedLog;
		pvpDialogs.revenge.turnOn();
	}

	public void startReplay(PvPlogSummaryInfoObject activatedLog)
	{
		this.activatedLog = activatedLog;
		pvpDialogs.replay.turnOn();
	}

	public void startTryAgain(PvPlogSummaryInfoObject activatedLog)
	{
		this.activatedLog = activatedLog;
		pvpDialogs.tryAgain.turnOn();
	}

	void attackerBtnPressed(GameObject go)
	{
		// The selected tab's button is disabled and tinted green to mark it active, and the other
		// is re-enabled in white. Pressing the active tab again just reloads the same list.
		UIButton.disableLabeledButton(attackerBtn, attackerBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.56f, 1f, 0.71f));
		UIButton.enableLabeledButton(defenderBtn, defenderBtn.transform.Find("Label").GetComponent<UILabel>(), Color.white);

		if (isRAID)
		{
			recordPage.setPvPLog(dbManager.pvpAttackerRaidLogs);
		}
		else
		{
			recordPage.setPvPLog(dbManager.pvpAttackerRankLogs);
		}


		curPage = RecordPages.attackerPage;
	}

	void defenderBtnPressed(GameObject go)
	{
		UIButton.disableLabeledButton(defenderBtn, defenderBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.56f, 1f, 0.71f));
		UIButton.enableLabeledButton(attackerBtn, attackerBtn.transform.Find("Label").GetComponent<UILabel>(), Color.white);

		if (isRAID)
		{
			recordPage.setPvPLog(dbManager.pvpDefenderRaidLogs);
		}
		else
		{
			recordPage.setPvPLog(dbManager.pvpDefenderRankLogs);
		}

		curPage = RecordPages.defenderPage;
	}

	public void raidBtnPressed(GameObject go)
	{
		// The tab stays the same; only the list source and indicator icons change.
		isRAID = true;

		if (curPage == RecordPages.attackerPage)
		{
			recordPage.setPvPLog(dbManager.pvpAttackerRaidLogs);
		}
		else
		{
			recordPage.setPvPLog(dbManager.pvpDefenderRaidLogs);
		}
	}

	public void rankBtnPressed(GameObject go)
	{
		isRAID = false;

		if (curPage == RecordPages.attackerPage)
		{
			recordPage.setPvPLog(dbManager.pvpAttackerRankLogs);
		}
		else
		{
			recordPage.setPvPLog(dbManager.pvpDefenderRankLogs);
		}
	}

	public void resetPage()
	{
		// Only the scroll position and tab choice are reset. The list itself is reloaded by
		// updateInfo on the next show.
		recordPage.resetScrollAdder();
		curPage = RecordPages.attackerPage;
	}

	void refresh (GameObject go)
	{
		// Ignored while the cooldown runs, so taps cannot start overlapping fetches.
		if (isRefresh)
			return;
		StartCoroutine(getPvPLogList());
	}

	IEnumerator getPvPLogList()
	{	
		// The cooldown starts before the request, so its length is measured from the start of the
		// fetch, not from when the data arrives.
		SystemDialog.showConnectingSplash(0.1f);
		disableRefreshBtn();
		yield return StartCoroutine(dbManager.readPvpLogList());
		// Rebind the current tab and mode to the freshly read lists.
		updateInfo();
		SystemDialog.hideConnectingSplash();		
	}

	void restRefreshButton()
	{
		// Ends the cooldown. The timestamp is only compared while isRefresh is true, so updating
		// it here has no visible effect until the next fetch.
		lastRefreshTime = DatabaseManager.now;
		refreshBtn.enabled = true;
		isRefresh = false;
	}

	void disableRefreshBtn()
	{
		lastRefreshTime = DatabaseManager.now;
		refreshBtn.enabled = false;
		isRefresh = true;
	}
}
