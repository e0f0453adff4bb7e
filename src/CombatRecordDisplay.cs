/*
 * Fills one row of the combat-record list from a PvPlogSummaryInfoObject. The layout depends on
 * whether the local player (matched by tribeInfo.memberID) was the attacker and on the result
 * code. The log's mode picks raid coin or rank values, and the result picks the win or lose
 * visuals through showWinResult or showLoseResult. The remaining fields load dino, opponent and
 * country sprites from Resources. Revenge, try-again and replay hand the row's data to the owning
 * CombatRecordDialog; revenge and try-again first wait for a reset-time check that can cancel
 * them. initialize must run before setItem or show.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CombatRecordDisplay : UIIcon
{
    private DatabaseManager dbManager;
    private SocialHub socialHub;

    private CombatRecordDialog combatRecordDialog;

    [Header("---- Component Handlers ----------------------------")]
		
	private SpriteRenderer resultIcon;
    private SpriteRenderer dinoIcon;
    public UIIcon element;
    private UILabel dinoLv;
    public TextMeshEx attackerNameLabel;
	public TextMeshEx attackerGuildName;
	private SpriteRenderer countryMark;
    private UILabel levelLabel;
    private UILabel attackTimeLabel;
	public UILabel trophyAmount;
    public UIButton revengeBtn;
	public UIButton replayBtn;
    public UIButton tryAgainBtn;
		
	private UIIcon attackerFBIcon;
	private UIIcon attackerIcon;
	public UIIcon coinIcon;
	public UIIcon rankIcon;
	private SpriteRenderer attackerFBIconSpriteRender;
	private SpriteRenderer attackerIconSpriteRender;
	private SpriteRenderer realCountryMark;
	public SpriteRenderer displayBg;
	public UIIcon trophyFrame;
	public TextMeshEx refightGroup;
	public UILabel refightCost;
	public UIIcon attackerNameGroup;
	public UILabel unendedTag;

    [Header("---- Resource Link --------------------------------")]
    public Sprite winSprite;
	public Sprite loseSprite;
	public Sprite winBgSprite;
	public Sprite loseBgSprite;
	public Sprite winTrophyFrameSprite;
	public Sprite loseTrophyFrameSprite;
    public Sprite[] elementSprites;

	/// <summary>
	/// upColor colours gains and zero in the trophy label; downColor colours losses.
	/// </summary>
	private Color upColor = new Color(187f/255, 255f/255, 1f/255, 1);
	private Color downColor = new Color(255f/255, 1f/255, 43f/255, 1);

	/// <summary>
	/// The name label's y is -0.46 when there is no guild name and -0.38 when a guild name is
	/// shown.
	/// </summary>
	Vector3 noGuildNamePos = new Vector3(-1.45f, -0.46f, -0.01f);
	Vector3 guildNamePos = new Vector3(-1.45f, -0.38f, -0.01f);

	/// <summary>
	/// Each of these pairs has a lower slot, used for losses when the refight group is visible, and
	/// a middle slot used for wins.
	/// </summary>
	private Vector3 btnMiddlePos;
	private Vector3 btnLowwerPos;
	private Vector3 trophyFrameMiddlePos;
	private Vector3 trophyFrameLowwerPos;

	/// <summary>
	/// Set from the log's mode in updateInfo and used to choose coin or rank trophy values.
	/// </summary>
	private bool isRaid;
    // data
    private PvPlogSummaryInfoObject data;


    public void initialize(CombatRecordDialog combatRecordDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        socialHub = DatabaseManager.getRuntime().socialHub;

        this.combatRecordDialog = combatRecordDialog;
        resultIcon = transform.Find("ResultIcon").GetComponent<SpriteRenderer>();
        dinoIcon = transform.Find("DinoIcon").GetComponent<SpriteRenderer>();
        dinoLv = transform.Find("DinoLevel").GetComponent<UILabel>();
        countryMark = transform.Find("CountryMark").GetComponent<SpriteRenderer>();
        levelLabel = transform.Find("AttackerLevel").GetComponent<UILabel>();
        attackTimeLabel = transform.Find("Time").GetComponent<UILabel>();

        attackerFBIcon = transform.Find("AttackerFBIcon").GetComponent<UIIcon>();
        attackerFBIconSpriteRender = attackerFBIcon.transform.GetComponent<SpriteRenderer>();
        attackerIcon = transform.Find("FriendIcon").GetComponent<UIIcon>();
        attackerIconSpriteRender = attackerIcon.transform.GetComponent<SpriteRenderer>();
		realCountryMark = transform.Find("RealCountryMark").GetComponent<SpriteRenderer>();

		revengeBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "revenge"));
        replayBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "replay"));
		tryAgainBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "PVP", "tryAgain"));

		// The replay button's prefab position is the lower slot; the middle slot keeps its x and z
		// with y set to 0. The trophy frame works the other way round: its prefab position is the
		// middle slot, and the lower slot uses y -0.2.
		btnLowwerPos = replayBtn.transform.localPosition;
		btnMiddlePos = new Vector3(btnLowwerPos.x, 0, btnLowwerPos.z);

		trophyFrameMiddlePos = trophyFrame.transform.localPosition;
		trophyFrameLowwerPos = new Vector3(trophyFrameMiddlePos.x, -0.2f, trophyFrameMiddlePos.z);

		UIEventListener listener;
        listener = revengeBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += onRevenge;
        listener.OnPressEndDelegateList += onRevenge;

        listener = replayBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += onReplay;
        listener.OnPressEndDelegateList += onReplay;

        listener = tryAgainBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onTryAgain;
		listener.OnPressEndDelegateList += onTryAgain;

		hide();
    }

    public void setItem(PvPlogSummaryInfoObject data)
    {
        this.data = data;
        updateInfo();
    }

    void updateInfo()
    {
        // Nothing is drawn before setItem supplies data; show also calls this method.
        if(data == null)
        {
            return;
        }

        // combat Mode setting
        if (data.isRaidMode())
        {
            coinIcon.show();
            rankIcon.hide();
            isRaid = true;
        }
        else if (data.isRankMode())
        {
            rankIcon.show();
            coinIcon.hide();
            isRaid = false;
        }
        else
        {
            rankIcon.hide();
            coinIcon.hide();
        }
			
		unendedTag.hide();

        int trophy;
		// The viewer is the attacker when their member ID matches the log's attackerID.
		if (dbManager.tribeInfo.memberID == data.attackerID)
		{						
            // attacker
            if (data.result == 1) // attacker win
			{
				showWinResult();
			}
			else if (data.result == 2) // attacker lose
			{
				showLoseResult();
                // showLoseResult runs first and makes the refight label visible; its text is set
                // afterwards.
                refightGroup.setText(dbManager.localeString("dialogs", "PVP", "recordTryAgainLabel"));
			}else if (data.result == 3)
			{
				showLoseResult();
				refightGroup.setText(dbManager.localeString("dialogs", "PVP", "recordTryAgainLabel"));
				unendedTag.show();
				unendedTag.color = new Color(203f/255, 82/255f, 210f/255);
			}

            if (isRaid)
            {
                trophy = data.atkAddCoin;
                // For the attacker, the refight cost is a global per-mode value from
                // DatabaseManager. The defender's cost comes from each log's revengeCost.
                refightCost.text = dbManager.pvpRaidRefightCost.ToString();
            }
            else
            {
                trophy = data.atkAddRank;
                refightCost.text = dbManager.pvpRankRefightCost.ToString();
            }
		}
		else
		{
            // defenders
            if (data.result == 1) // attacker win
			{
				showLoseResult();
                refightCost.text = data.revengeCost.ToString();
                refightGroup.setText(dbManager.localeString("dialogs", "PVP", "recordRevengeLabel"));
            }
			else if (data.result == 2) // attacker lose
			{
				showWinResult();
			}else if (data.result == 3)
			{
				showWinResult();
				unendedTag.show();
				unendedTag.color = new Color(223/255f, 131f/255, 31f/255);
			}
				
			if(isRaid)
				trophy = data.defAddCoin;
			else
				trophy = data.defAddRank;
        }
		// Examples: a trophy of 12 shows "+12" in upColor, 0 shows "+0", and -8 shows "-8" in
		// downColor.
		if (trophy >= 0)
		{
			trophyAmount.color = upColor;
			trophyAmount.text = "+" + trophy;
		}
		else
		{
			trophyAmount.color = downColor;
			trophyAmount.text = "" + trophy;
		}
			

		// dino icon
		dinoIcon.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + data.dinoSkinID.ToString("00000"));
		element.spriteRenderer.sprite = elementSprites[data.element];

		dinoLv.text = "LV:" + data.dinoLv;
		// tribe name & emblem
		attackerNameLabel.setText(data.opponentName);
		// Without a guild name, the name label moves to noGuildNamePos and the guild label is
		// blanked, so text from a previous item does not remain.
		if (data.opponentGuildName == string.Empty)
		{
			attackerNameLabel.transform.localPosition = noGuildNamePos;
			attackerGuildName.setText(string.Empty);
		}
		else
		{
			attackerNameLabel.transform.localPosition = guildNamePos;
			attackerGuildName.setText(data.opponentGuildName);
		}
		
		// The "0" format adds no padding, so country 7 loads CountryMark_7.
		countryMark.sprite = Resources.Load<Sprite>("Totem/Textures/CountryMark_" + data.opponentCountry.ToString("0"));
		// Level
		levelLabel.text = data.opponentLv.ToString();

		// Without a replay, the button is disabled and its label greyed at half alpha.
		if (data.haveReplay)
		{	
			replayBtn.enabled = true;
			replayBtn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1,1,1,1);
		}
		else
		{
			replayBtn.enabled = false;
			replayBtn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.5f,0.5f,0.5f,0.5f);
		}

		if (data.opponentImage.Contains("https://"))
		{
			attackerFBIconSpriteRender.sprite = null;
			attackerIcon.hide();
			attackerFBIcon.show();
			attackerFBIcon.transform.localScale = new Vector3(0.36f, 0.36f, 1);
			socialHub.getFBimage(data.opponentImage, (Sprite x)=>
				{
					attackerFBIconSpriteRender.sprite = x;
			});
		}
		else
		{
			attackerIconSpriteRender.sprite = null;
			attackerIcon.show();
			attackerFBIcon.hide();
			attackerIcon.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
			attackerIconSpriteRender.sprite = Resources.Load<Sprite>("Totem/Textures/TotemTop_" + data.opponentTotemId.ToString("000"));
		}
		// If Resources.Load returns null for the country name, the Secret flag is shown instead.
		Sprite flag = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/" + data.opponentCountryName);
		if (flag == null)
		{
			realCountryMark.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/Secret");
		}
		else
		{
			realCountryMark.sprite = flag;
		}
		// Time elapsed since the battle started, measured against the same DatabaseManager.now
		// clock.
		attackTimeLabel.text = UILabel.getTimePastString(DatabaseManager.now - data.startTime);
    }
	/// <summary>
	/// Win layout: replay button and trophy frame in the middle slots, with the refight label and
	/// both refight buttons hidden.
	/// </summary>
	void showWinResult()
	{
		resultIcon.sprite = winSprite;
		displayBg.sprite = winBgSprite;
		replayBtn.transform.localPosition = btnMiddlePos;
		trophyFrame.transform.localPosition = trophyFrameMiddlePos;
		refightGroup.GetComponent<UILabel>().hide();
		tryAgainBtn.hide();
		revengeBtn.hide();
	}

	/// <summary>
	/// Lose layout: lower slots and the refight label shown. The attacker gets try-again, enabled
	/// according to canTryAgain, and the defender gets revenge.
	/// </summary>
	void showLoseResult()
	{
		resultIcon.sprite = loseSprite;
		displayBg.sprite = loseBgSprite;
		replayBtn.transform.localPosition = btnLowwerPos;
		refightGroup.GetComponent<UILabel>().show();
		trophyFrame.transform.localPosition = trophyFrameLowwerPos;
		if (dbManager.tribeInfo.memberID == data.attackerID)
		{
			tryAgainBtn.show();
			revengeBtn.hide();
			tryAgainBtn.enabled = data.canTryAgain;
		}
		else
		{
			revengeBtn.show();
			tryAgainBtn.hide();
			// A negative revengeCost disables revenge and hides the cost label that was just
			// shown.
			if (data.revengeCost < 0)
			{
				revengeBtn.enabled = false;
				refightGroup.GetComponent<UILabel>().hide();
			}
			else
			{
				revengeBtn.enabled = true;
			}
		}
	}

	public override void show ()
	{
		// updateInfo runs after base.show, so its per-result show and hide choices are the last
		// ones applied.
		base.show();
		updateInfo();
	}
    public void onRevenge(GameObject go)
    {
		StartCoroutine(checkWeeklyResetTime("Revenge"));
    }

	public void onTryAgain(GameObject go)
	{
		StartCoroutine(checkWeeklyResetTime("TryAgain"));
	}

	/// <summary>
	/// checkResetTime reports through its callback; when it yields true, the action is dropped.
	/// Only the "Revenge" and "TryAgain" strings lead to an action.
	/// </summary>
	IEnumerator checkWeeklyResetTime(string type)
	{
		bool isBillingTime = false;
		yield return StartCoroutine(dbManager.checkResetTime((bool r)=>{isBillingTime = r;}));
		if (isBillingTime)
			yield break;

		switch(type)
		{
			case "Revenge" : 
			{
				AnalyticsManager.clickEvent("Revenge");
				combatRecordDialog.startRevenge(this.data);
				break;
			}
			case "TryAgain" :
			{
				AnalyticsManager.clickEvent("TryAgain");
				combatRecordDialog.startTryAgain(this.data);
				break;
			}
		}
	}

	public void onReplay(GameObject go)
	{
		// The analytics label is "Win" only for result 1, the attacker's win, whichever side the
		// viewer was on.
		AnalyticsManager.clickEvent("Replay", (data.result == 1) ? "Win" : "Lose");
		combatRecordDialog.startReplay(this.data);
	}

	public override void hide()
	{
		// Child parts that updateInfo shows or hides individually are hidden explicitly here along
		// with the row.
		unendedTag.hide();
		attackerFBIcon.hide();
		attackerIcon.hide();
		revengeBtn.hide();
		tryAgainBtn.hide();
		coinIcon.hide();
		rankIcon.hide();
		refightGroup.GetComponent<UILabel>().hide();
		base.hide();
	}

	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
	{
		// The same child parts receive the clipping area, so they are cut off together with the
		// rest of the row.
		unendedTag.setCutoff(_cutoff, _cutoffArea);
		attackerFBIcon.setCutoff(_cutoff, _cutoffArea);
		attackerIcon.setCutoff(_cutoff, _cutoffArea);
		revengeBtn.setCutoff(_cutoff, _cutoffArea);
		tryAgainBtn.setCutoff(_cutoff, _cutoffArea);
		coinIcon.setCutoff(_cutoff, _cutoffArea);
		rankIcon.setCutoff(_cutoff, _cutoffArea);
		refightGroup.GetComponent<UILabel>().setCutoff(_cutoff, _cutoffArea);

		base.setCutoff(_cutoff, _cutoffArea);
	}
}
