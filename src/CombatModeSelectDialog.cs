/*
 * Drives the mode picker that sends the player into PvE, PvP raid or PvP rank combat, reading and
 * writing the shared tribe state held by the runtime DatabaseManager. open stores the PvPDialogs
 * hub, fixes the raid coin cost and runs openAnim, which waits for the rank to be read from the
 * server before show fills the labels through updateInfo. While visible, Update refreshes the
 * protection timers and regenerates attempt counts over time. The raid and rank buttons run
 * coroutines that pass reset-time, protection and dino checks, then pay with attempts, coins or
 * soul gems before turning on a dialog held by PvPDialogs. initialize must run first, since every
 * other method uses dbManager and the cached labels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CombatModeSelectDialog : UIDialog
{
	private DatabaseManager dbManager;
    private PvPDialogs pvpDialogs;
	public UIScreenButton pveBtn;
	public UIScreenButton raidBtn;
	public UIScreenButton rankBtn;
	public TextMesh raidNumOfTimes;
	public TextMeshEx raidCountDownTime;
	public TextMesh rankNumOfTimes;
	public TextMeshEx rankCountDownTime;
	public TextMesh raidCost;
	public TextMeshEx rankLockDes;
	public TextMeshEx raidLockDes;
	public UIIcon goldSmall;
	public UIIcon soulSmall;
	public UIIcon raidCountDown;
	public UIIcon rankCountDown;
	public TextMesh rank;
	/// <summary>
	/// Coin price of one raid search, set in open from the tribal level, shown by updateInfo and
	/// charged in checkRaidStatus.
	/// </summary>
	private int coinCost;
	private UILabel timesHint;
	/// <summary>
	/// Rank stored by openAnim after the server read; updateInfo falls back to tribeInfo.rank while
	/// this is still 0.
	/// </summary>
	private int latestRank;

	public GameObject[] sparkles;
	public Animator[] fires;
	public UIIcon raidBtnBg;
	public UIButton raidBgLock;
	public UIIcon rankBtnBg;
	public UIButton rankBgLock;	
	public TextMeshEx raidProtectionTime;
	public TextMeshEx rankProtectionTime;
	
    /// <summary>
    /// Result codes of getDinoStatus, which returns only None or Confirm; the button handlers act
    /// on just those two.
    /// </summary>
    public enum dinoStatus : int
    {
        None = 0,
        Confirm = 1,
        Unhealthy = 2
    };
	
	/// <summary>
	/// When true, the PvE button shows a tutorial blocker message instead of opening the PvE start
	/// dialog.
	/// </summary>
	public bool pveLock = false;
	
    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();

        // Buttons find their handler by method name on this transform, so these strings must
        // change whenever pveBtnPressed, pvpRaidBtnPressed or pvpRankBtnPressed is renamed.
        pveBtn.target = this.transform;
        pveBtn.methodName = "pveBtnPressed";
        raidBtn.target = this.transform;
        raidBtn.methodName = "pvpRaidBtnPressed";
        rankBtn.target = this.transform;
        rankBtn.methodName = "pvpRankBtnPressed";
		transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString(new string[]{"dialogs", "combatModeSelect", "title"}));
		pveBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString(new string[]{"dialogs", "combatModeSelect", "pve"}));
		raidBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString(new string[]{"dialogs", "combatModeSelect", "raid"}));
		rankBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString(new string[]{"dialogs", "combatModeSelect", "rank"}));
        timesHint = transform.Find("TimesHint").GetComponent<UILabel>();
		timesHint.GetComponent<TextMeshEx>().setText(dbManager.localeString(new string[]{"dialogs", "pvpTimesDes"}));
		// The unlock hint is a format string whose placeholder takes maxCount from mission
		// settings entry 501 for raid and 503 for rank.
		raidLockDes.setText(string.Format(dbManager.localeString(new string[]{"dialogs", "watchTower", "unlockHint"}), dbManager.missionCenter.settings[501].maxCount));
		rankLockDes.setText(string.Format(dbManager.localeString(new string[]{"dialogs", "watchTower", "unlockHint"}), dbManager.missionCenter.settings[503].maxCount));

		// Cancel and Back both lead to cancelBtnPressed, on either a tap or the end of a press.
		UIEventListener listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += cancelBtnPressed;
		listener.OnPressEndDelegateList += cancelBtnPressed;
		listener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += cancelBtnPressed;
		listener.OnPressEndDelegateList += cancelBtnPressed;
		
		// The dialog starts hidden; open is the way in.
		hide();
    }
	
	void Update ()
	{
		// Timers and attempt regeneration tick only while the dialog is on screen.
		if(isHiding())
			return;

		checkProtectionTime();
		
		checkCountDownTime();
	}
	
	/// <summary>
	/// For each PvP mode unlocked by tribal level, protection ends at the last defence time plus
	/// the protection duration. While that is in the future the label counts down and the button's
	/// fire effects are off; on the first frame after it expires the label is hidden and the
	/// effects restart. Locked modes are skipped, so their labels stay as hide left them.
	/// </summary>
	private void checkProtectionTime()
	{
		long protectionTimeLeft;
		if(dbManager.tribeInfo.tribalLevel >= dbManager.pvpRaidNewbieProtectionLVLimit)
		{
			protectionTimeLeft = dbManager.tribeInfo.lastRaidDefTime + dbManager.pvpRaidProtectionDuration;
			if(protectionTimeLeft > DatabaseManager.now)
			{
				// The isHiding checks make the show and fire toggles happen once per transition
				// instead of every frame.
				if(raidProtectionTime.GetComponent<UILabel>().isHiding())
				{
					raidProtectionTime.GetComponent<UILabel>().show();
					showRaidBtnfire(false);
				}
				raidProtectionTime.setText(dbManager.localeString(new string[]{"dialogs", "tribalInProtection"}) + " " + UILabel.getTimeLeftString(protectionTimeLeft-DatabaseManager.now));
			}
			else if(!raidProtectionTime.GetComponent<UILabel>().isHiding())
			{
				raidProtectionTime.GetComponent<UILabel>().hide();
				raidProtectionTime.setText(string.Empty);
				showRaidBtnfire(true);
			}
		}
		
		if(dbManager.tribeInfo.tribalLevel >= dbManager.pvpRankNewbieProtectionLVLimit)
		{
			protectionTimeLeft = dbManager.tribeInfo.lastRankDefTime + dbManager.pvpRankProtectionDuration;
			if(protectionTimeLeft > DatabaseManager.now)
			{
				if(rankProtectionTime.GetComponent<UILabel>().isHiding())
				{
					rankProtectionTime.GetComponent<UILabel>().show();
					showRankBtnfire(false);
				}
				rankProtectionTime.setText(dbManager.localeString(new string[]{"dialogs", "tribalInProtection"}) + " " + UILabel.getTimeLeftString(protectionTimeLeft-DatabaseManager.now));
			}
			else if(!rankProtectionTime.GetComponent<UILabel>().isHiding())
			{
				rankProtectionTime.GetComponent<UILabel>().hide();
				rankProtectionTime.setText(string.Empty);
				showRankBtnfire(true);
			}
		}
	}
	
	/// <summary>
	/// Regenerates raid and rank attempts: each full pvpNumAddCycle elapsed since the last add time
	/// grants one attempt up to the limit, and the time to the next one is displayed. Example in
	/// ms: last add 1000, cycle 3,600,000, now 3,700,000 gives countDown -99,000, so one attempt is
	/// added and last add becomes 3,601,000; the next pass gives 3,501,000 and stops, shown as
	/// 00:58:21.
	/// </summary>
	private void checkCountDownTime()
	{
		// Runs only while the countdown icon is visible; show hides it when attempts are full, and
		// then this block is skipped until show runs again.
		if(!raidCountDown.isHiding())
		{
			long countDown = 0;
			while(dbManager.tribeInfo.pvpRaidTimes < dbManager.pvpRaidLimit)
			{
				countDown = dbManager.tribeInfo.pvpRaidLastAddTime + dbManager.pvpNumAddCycle - DatabaseManager.now;
				if(countDown < 0)
				{
					dbManager.tribeInfo.pvpRaidTimes++;
					// Advancing by whole cycles instead of jumping to now keeps the leftover part
					// of an elapsed cycle, so several missed cycles are all credited across loop
					// passes.
					dbManager.tribeInfo.pvpRaidLastAddTime += dbManager.pvpNumAddCycle;
					raidNumOfTimes.text = dbManager.tribeInfo.pvpRaidTimes + "/" + dbManager.pvpRaidLimit;
					countDown = 0;
				}else{
					break;
				}
			}
			if(dbManager.tribeInfo.pvpRaidTimes < dbManager.pvpRaidLimit)
			{
            	raidCountDown.show();
				// The countdown is treated as milliseconds (10,000 ticks each); only Hours,
				// Minutes and Seconds are printed, so whole days do not appear.
				TimeSpan remainTime = new TimeSpan(countDown*10000);
				raidCountDownTime.setText(string.Format("{0:00}:{1:00}:{2:00}", remainTime.Hours, remainTime.Minutes, remainTime.Seconds));
			}
			else
			{
				raidCountDown.hide();
			}
		}
		if(!rankCountDown.isHiding())
		{
			long countDown = 0;
			// Same regeneration as the raid block, using the rank counters and limit but the
			// shared cycle length.
			while(dbManager.tribeInfo.pvpRankTimes < dbManager.pvpRankLimit)
			{
				countDown = dbManager.tribeInfo.pvpRankLastAddTime + dbManager.pvpNumAddCycle - DatabaseManager.now;
				if(countDown < 0)
				{
					dbManager.tribeInfo.pvpRankTimes++;
					dbManager.tribeInfo.pvpRankLastAddTime += dbManager.pvpNumAddCycle;
					rankNumOfTimes.text = dbManager.tribeInfo.pvpRankTimes + "/" + dbManager.pvpRankLimit;
					countDown = 0;
				}else{
					break;
				}
			}
			if(dbManager.tribeInfo.pvpRankTimes < dbManager.pvpRankLimit)
			{
            	rankCountDown.show();
				TimeSpan remainTime = new TimeSpan(countDown*10000);
				rankCountDownTime.setText(string.Format("{0:00}:{1:00}:{2:00}", remainTime.Hours, remainTime.Minutes, remainTime.Seconds));
			}
			else
			{
				rankCountDown.hide();
			}
		}
		
	}

    /// <summary>
    /// Fills counts, cost and rank text, and switches each mode between its unlocked background and
    /// its lock panel with unlock hint by tribal level; a locked mode also loses its sparkle.
    /// </summary>
    private void updateInfo()
    {
        raidNumOfTimes.text = dbManager.tribeInfo.pvpRaidTimes + "/" + dbManager.pvpRaidLimit;
        rankNumOfTimes.text = dbManager.tribeInfo.pvpRankTimes + "/" + dbManager.pvpRankLimit;
        raidCost.text = coinCost.ToString();
        if(latestRank == 0)
        {
            rank.text = dbManager.tribeInfo.rank.ToString();
        }
        else
        {
            rank.text = latestRank.ToString();
        }

        // The hint appears when either mode is out of attempts; nothing here hides it again, which
        // is left to hide.
        if(dbManager.tribeInfo.pvpRaidTimes <= 0 || dbManager.tribeInfo.pvpRankTimes <= 0)
        {
            timesHint.show();
        }
		
		if(dbManager.tribeInfo.tribalLevel >= dbManager.pvpRaidNewbieProtectionLVLimit)
		{
			raidBtnBg.show();
			raidBgLock.hide();
			raidLockDes.GetComponent<UILabel>().hide();
		}
		else
		{
			raidBtnBg.hide();
			raidBgLock.show();
			sparkles[0].SetActive(false);
			raidLockDes.GetComponent<UILabel>().show();
		}
		if(dbManager.tribeInfo.tribalLevel >= dbManager.pvpRankNewbieProtectionLVLimit)
		{
			rankBtnBg.show();
			rankBgLock.hide();
			rankLockDes.GetComponent<UILabel>().hide();
		}
		else
		{
			rankBtnBg.hide();
			rankBgLock.show();
			sparkles[1].SetActive(false);
			rankLockDes.GetComponent<UILabel>().show();
		}
    }
	
	/// <summary>
	/// Sparkle 0 and fires 0 and 1 belong to raid, while rank uses sparkle 1 and fires 2 and 3, so
	/// the arrays need at least 2 and 4 entries. Starting each flame at a random normalized time
	/// keeps them out of step.
	/// </summary>
	private void showRaidBtnfire(bool isShow)
	{
		sparkles[0].SetActive(isShow);
		if(isShow)
		{
			fires[0].Play("Firing", 0, UnityEngine.Random.Range(0f, 1f));
			fires[1].Play("Firing", 0, UnityEngine.Random.Range(0f, 1f));
		}
		else
		{
			// Turning the fire off also shows the protection label, matching checkProtectionTime,
			// which calls this with false when protection starts.
			raidProtectionTime.GetComponent<UILabel>().show();
			fires[0].GetComponent<UIIcon>().hide();
			fires[1].GetComponent<UIIcon>().hide();
		}
	}
	
	private void showRankBtnfire(bool isShow)
	{
		sparkles[1].SetActive(isShow);
		if(isShow)
		{
			fires[2].Play("Firing", 0, UnityEngine.Random.Range(0f, 1f));
			fires[3].Play("Firing", 0, UnityEngine.Random.Range(0f, 1f));
		}
		else
		{
			rankProtectionTime.GetComponent<UILabel>().show();
			fires[2].GetComponent<UIIcon>().hide();
			fires[3].GetComponent<UIIcon>().hide();
		}
	}

	/// <summary>
	/// Must run before any button handler, since it stores the PvPDialogs they all use. Tribes
	/// below the cheap level limit pay the fixed newbie price; others pay the level-based price.
	/// </summary>
	public void open(bool animated, PvPDialogs pvpDialogs) 
	{
        this.pvpDialogs = pvpDialogs;
        coinCost = dbManager.tribeInfo.tribalLevel < dbManager.pvpRaidNewbieCheapLVLimit ? dbManager.pvpRaidNewbieCheapCost : dbManager.getPvpRaidCostByTribalLv();
		dbManager.inspectResetTime();
		StartCoroutine(openAnim(animated));
    }

    /// <summary>
    /// The connecting splash covers the wait for readRank, so show only runs once the fresh rank is
    /// in tribeInfo.
    /// </summary>
    private IEnumerator openAnim(bool animated)
    {
		SystemDialog.showConnectingSplash();
		yield return StartCoroutine(dbManager.readRank());
		SystemDialog.hideConnectingSplash();
		latestRank = dbManager.tribeInfo.rank;
        show();
        if(animated){
			gameObject.AddComponent<BouncyEffect>().begin();
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
	}
	
	/// <summary>
	/// updateInfo runs before base.show so lock panels are set before display. Colliders of locked
	/// modes are switched off so they ignore presses, and each countdown icon is shown only when
	/// attempts are below the limit, which decides whether checkCountDownTime works on it.
	/// </summary>
	public override void show()
	{
		updateInfo();
		base.show();
		if(dbManager.tribeInfo.tribalLevel < dbManager.pvpRankNewbieProtectionLVLimit)
		{
			rankBtn.collider2D.enabled = false;
		}
		if(dbManager.tribeInfo.tribalLevel < dbManager.pvpRaidNewbieProtectionLVLimit)
		{
			raidBtn.collider2D.enabled = false;
		}
		if(dbManager.tribeInfo.pvpRaidTimes < dbManager.pvpRaidLimit)
		{
			raidCountDown.show();
		}
		else
		{
			raidCountDown.hide();
		}
		if(dbManager.tribeInfo.pvpRankTimes < dbManager.pvpRankLimit)
		{
			rankCountDown.show();
		}
		else
		{
			rankCountDown.hide();
		}
	}
	
    public void close()
    {
        hide();
    }

    public void pveBtnPressed()
    {
		if(pveLock)
		{
			StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString(new string[]{"tutorial", "pveBlocker"}), string.Empty));
		}
		else
		{
        	pvpDialogs.startPVE.turnOn();
		}
    }

    /// <summary>
    /// Raid flow: a reset-time check that reports true aborts everything; an active raid protection
    /// asks the player to confirm giving it up; then a battle-ready dino is required before
    /// checkRaidStatus runs in its own coroutine, while a tribe with none gets the no-dino warning.
    /// </summary>
    public System.Collections.IEnumerator pvpRaidBtnPressed()
    {
		bool isBillingTime = false;
		yield return StartCoroutine(dbManager.checkResetTime((bool r)=>{ isBillingTime = r; }));
		
		if(isBillingTime){
			yield break;
		}

        long protectionTimeLeft = dbManager.tribeInfo.lastRaidDefTime + dbManager.pvpRaidProtectionDuration;
        if (protectionTimeLeft > DatabaseManager.now)
        {
            int ok = -1;
            yield return StartCoroutine(SystemDialog.yesNoDialog(dbManager.localeString(new string[]{"dialogs", "confirmBreakingRaidProtection"}), (x)=>ok=x));
            // Only an explicit NO aborts; any other result proceeds.
            if(ok == SystemDialog.SystemDialogButtonID.NO)
            {
                yield break;
            }
        }

        int result = getDinoStatus(dbManager);
        switch ((dinoStatus)result)
        {
            case dinoStatus.Confirm:
                StartCoroutine(checkRaidStatus());
                break;
            case dinoStatus.None:
                pvpDialogs.warnNoDino.turnOn();
                break;
        }
        yield return null;
    }
	
    /// <summary>
    /// Mirrors pvpRaidBtnPressed, using the rank protection timer and checkRankStatus.
    /// </summary>
    public System.Collections.IEnumerator pvpRankBtnPressed()
    {
		bool isResetTime = false;
		yield return StartCoroutine(dbManager.checkResetTime((bool r)=>{ isResetTime = r; }));
		
		if(isResetTime){
			yield break;
		}

        long protectionTimeLeft = dbManager.tribeInfo.lastRankDefTime + dbManager.pvpRankProtectionDuration;
        if (protectionTimeLeft > DatabaseManager.now)
        {
            int ok = -1;
            yield return StartCoroutine(SystemDialog.yesNoDialog(dbManager.localeString(new string[]{"dialogs", "confirmBreakingRankProtection"}), (x)=>ok=x));
            if(ok == SystemDialog.SystemDialogButtonID.NO)
            {
                yield break;
            }
        }

        int result = getDinoStatus(dbManager);
        switch ((dinoStatus)result)
        {
            case dinoStatus.Confirm:
                StartCoroutine(checkRankStatus());
                break;
            case dinoStatus.None:
                pvpDialogs.warnNoDino.turnOn();
                break;
        }
        yield return null;
    }

	/// <summary>
	/// Chooses how to pay for a raid search. With no attempts left, soul gems buy one more, or the
	/// shop opens if there are too few; with attempts but too few coins, the coin cost is converted
	/// to soul gems; otherwise coins are used. In both search branches the local balance drops only
	/// after refreshOpponent has produced an opponent, and a missing opponent ends with a message.
	/// </summary>
	private IEnumerator checkRaidStatus()
	{
		int ok = -1;

        if (dbManager.tribeInfo.pvpRaidTimes <= 0)
        {
			if(dbManager.tribeInfo.soulGem < dbManager.pvpRaidPurchasingCost)
			{
				pvpDialogs.gotoShop.turnOn();
			}
			else
			{
				yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(dbManager.localeString(new string[]{"dialogs", "confirmPurchasePVPTimes"}), 
					dbManager.pvpRaidPurchasingCost, (x)=>ok=x));
				// ok is 1 only when the player confirmed the spend.
				if(ok == 1)
				{
					// The purchase request is started without waiting for it; local soul gems and
					// attempts change at once and updateInfo redraws the counts.
					StartCoroutine(dbManager.buyPvpRaidNumber());
					dbManager.tribeInfo.soulGem -= dbManager.pvpRaidPurchasingCost;
					dbManager.tribeInfo.pvpRaidTimes += 1;
					updateInfo();
					yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, dbManager.pvpRaidPurchasingCost));
				}
			}
		}
		else if(dbManager.tribeInfo.coin < coinCost) // go for soulgem
		{
			int soulgemCost = dbManager.getSoulgemCost(coinCost);
			if(dbManager.tribeInfo.soulGem < soulgemCost)
			{
				yield return StartCoroutine(SystemDialog.yesNoDialog(
					string.Format(dbManager.localeString(new string[]{"dialogs", "notEnoughCoinNorSoulgem"}), soulgemCost, dbManager.tribeInfo.soulGem),
					(x)=>ok=x));
				// In this branch the yes/no dialog asks whether to go to the shop.
				if(ok == SystemDialog.SystemDialogButtonID.YES)
				{
					pvpDialogs.gotoShop.turnOn();
				}
			}
			else{
				yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(dbManager.localeString(new string[]{"dialogs", "pvp", "confirmSearchOpponentWithSoulgem"}), 
					soulgemCost, (x)=>ok=x));
				if(ok==1){
					yield return StartCoroutine(pvpDialogs.refreshOpponent((int)ResourceType.SoulGem));
					if (dbManager.pvpSetInfoObject == null)
					{
						yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString(new string[]{"dialogs", "pvp", "opponentNotFound"}), string.Empty));
						yield break;
					}
					dbManager.tribeInfo.soulGem -= soulgemCost;
					yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, soulgemCost));
					pvpDialogs.selectOpponent.turnOn();
				}
			}
		}
		else
        {
            // The ResourceType passed tells refreshOpponent which currency pays; a null
            // pvpSetInfoObject afterwards means no opponent was found.
            yield return StartCoroutine(pvpDialogs.refreshOpponent((int)ResourceType.Coin));
            if(dbManager.pvpSetInfoObject == null)
            {
                yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString(new string[]{"dialogs", "pvp", "opponentNotFound"}), string.Empty));
                yield break;
            }
			dbManager.tribeInfo.coin -= coinCost;
            pvpDialogs.selectOpponent.turnOn();
        }

        yield return null;
    }
    /// <summary>
    /// Same purchase branch as checkRaidStatus with the rank price; with attempts left it refreshes
    /// a rank opponent and opens selection, charging no coins.
    /// </summary>
    private IEnumerator checkRankStatus()
    {
        int ok = -1;

        if (dbManager.tribeInfo.pvpRankTimes <= 0)
		{
			int purchasingCost = dbManager.pvpRankPurchasingCost;
			if(dbManager.tribeInfo.soulGem < purchasingCost)
			{
				pvpDialogs.gotoShop.turnOn();
			}
			else
			{
				yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(dbManager.localeString(new string[]{"dialogs", "confirmPurchasePVPTimes"}), 
					purchasingCost, (x)=>ok=x));
				if(ok == 1)
				{
					StartCoroutine(dbManager.buyPvpRankNumber());
					dbManager.tribeInfo.soulGem -= purchasingCost;
					dbManager.tribeInfo.pvpRankTimes += 1;
					updateInfo();
					yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, purchasingCost));
				}
			}
        }
        else
        {
            yield return StartCoroutine(pvpDialogs.refreshRankOpponent());
            pvpDialogs.selectOpponent.turnOn();
        }

        yield return null;
    }
	
    /// <summary>
    /// Static, needing only the passed DatabaseManager: collects the tribe's dinos that pass the
    /// battle filter and returns None when none do, including an empty dino list, and Confirm
    /// otherwise.
    /// </summary>
    public static int getDinoStatus(DatabaseManager dbManager)
    {
        List<DinoDynamicInfoObject> avaliableDinos = new List<DinoDynamicInfoObject>();
        DinoFilter filter = DinoFilter.filterForBattle();
        foreach (DinoDynamicInfoObject dino in dbManager.tribeInfo.dinos)
        {
            if (filter.test(dino))
            {
                avaliableDinos.Add(dino);
            }
        }

        if (avaliableDinos.Count == 0)
        {
            return (int)dinoStatus.None;
        }
        else
        {
            return (int)dinoStatus.Confirm;
        }
    }

    /// <summary>
    /// Cancel and Back leave through the PvPDialogs exit dialog rather than hiding this one
    /// directly.
    /// </summary>
    public void cancelBtnPressed(GameObject go)
    {
	    pvpDialogs.exit.turnOn();
    }
	
	/// <summary>
	/// Turns off every sparkle, lock panel, hint and protection label, so the next show starts with
	/// all of them hidden and checkProtectionTime re-shows protection labels on its first frame.
	/// </summary>
	public override void hide()
	{
		for(int i = 0; i < sparkles.Length; i++)
		{
			sparkles[i].SetActive(false);
		}
		rankBtnBg.hide();
		rankBgLock.hide();
		rankLockDes.GetComponent<UILabel>().hide();
		raidBtnBg.hide();
		raidBgLock.hide();
		raidLockDes.GetComponent<UILabel>().hide();
		raidProtectionTime.GetComponent<UILabel>().hide();
		rankProtectionTime.GetComponent<UILabel>().hide();
		timesHint.hide();
		base.hide();
	}
}
