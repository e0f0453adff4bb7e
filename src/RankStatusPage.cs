/*
 * Builds the ranking status panel. It fills labels with the player's tier, rank points, standing,
 * attack and defense win rates, tier bonuses and pending summon points from the runtime database,
 * and it drives a RankingChart with the recent point history. initialize must run first, because
 * it caches the database and the parent dialog, wires every touch handler and then hides the
 * panel. Each show re-reads the database through updateInfo and updateChart before the panel
 * becomes visible. The zoom buttons move curScope through the day options and redraw only the
 * chart, and the pop-up bubbles are opened by touch handlers and closed by Update or hide.
 */
using System.Collections.Generic;
using UnityEngine;

public class RankStatusPage : UIIcon {

    private DatabaseManager dbManager;
    private RankingDialog rankingDialog;

    [Header("---- Chart Components -----------------------------")]
    public UIButton zoomInBtn;
    public TextMeshEx timeScopeLbl;
    public UIButton zoomOutBtn;
    /// <summary>
    /// Five tier icons on the chart, where index 0 stands for tier 1; updateChart swaps the current
    /// tier's icon to its medium sprite.
    /// </summary>
    public SpriteRenderer[] tiermarks;
    public UIIcon[] tiermarkShadows;
    public UILabel[] tierScoreLbl;
    public RankingChart chart;
    public UIIcon tierInfo;

    [Header("---- Component Handlers ---------------------------")]
    public TextMeshEx curStandingLbl;
    public TextMeshEx winRateLbl;
    public UILabel curRankPtLbl;
    public UILabel curTierLbl;
    public SpriteRenderer tiermarkHolder;
    public UIIcon tierBubble;
    public SpriteRenderer atkBonusIcn;
    public SpriteRenderer defBonusIcn;
    public UIIcon atkBonusBubble;
    public UIIcon defBonusBubble;
    public UILabel spProductRateLbl;
    public UILabel spLeftLbl;
    public UIIcon spLeftIcn;
    public Transform spCenter;
    public UIButton harvestBtn;
    public UIButton goToMarketBtn;

    [Header("---- Resources ------------------------------------")]
    public Sprite[] tiermark_s;
    public Sprite[] tiermark_m;
    public Sprite[] tiermark_l;
    public Sprite atkBonusColor;
    public Sprite atkBonusBW;
    public Sprite defBonusColor;
    public Sprite defBonusBW;

    /// <summary>
    /// Index into dayScopeOption. It starts at 0 (seven days), and the zoom buttons keep it inside
    /// the array because updateChart hides whichever button would step past either end.
    /// </summary>
    private int curScope;
    private readonly int[] dayScopeOption = { 7, 14, 28 };

    public void initialize() {

        dbManager = DatabaseManager.getRuntime();
        rankingDialog = transform.parent.GetComponent<RankingDialog>();
        chart.initialize();
        
        transform.Find("RankBG/Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "ranking", "curRanking"));
        transform.Find("SpPanel/Title1").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "ranking", "SPproductRate"));
        transform.Find("SpPanel/Title2").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "ranking", "SPuncollected"));
        transform.Find("StandingBG/Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "ranking", "standingLabel"));
        transform.Find("WinRateBG/Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "ranking", "winRateLabel"));
        harvestBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "ranking", "SPcollected"));
        goToMarketBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "market"));

        // Each button is bound to both tap and press-end events with the same handler.
        var zoomInTouch = zoomInBtn.GetComponent<UIEventListener>();
        zoomInTouch.OnTapDelegateList += zoomInBtnPressed;
        zoomInTouch.OnPressEndDelegateList += zoomInBtnPressed;
        var zoomOutTouch = zoomOutBtn.GetComponent<UIEventListener>();
        zoomOutTouch.OnTapDelegateList += zoomOutBtnPressed;
        zoomOutTouch.OnPressEndDelegateList += zoomOutBtnPressed;

        for (int i = 0; i < tiermarks.Length; ++i) {
            var tapTouch = tiermarks[i].GetComponent<UIEventListener>();
            tapTouch.OnTapDelegateList += tierIcnPressed;
            tapTouch.OnPressEndDelegateList += tierIcnPressed;
        }

        var infoCloseBtnTap = tierInfo.transform.Find("InfoCloseBtn").GetComponent<UIEventListener>();
        infoCloseBtnTap.OnTapDelegateList += tierInfoClose;
        infoCloseBtnTap.OnPressEndDelegateList += tierInfoClose;

        // These bubbles open on touch start and are closed by Update once the button is released.
        var tiermarkTap = tiermarkHolder.GetComponent<UIEventListener>();
        tiermarkTap.OnTouchStartDelegateList += tiermarkTouched;

        var atkBonusTap = atkBonusIcn.GetComponent<UIEventListener>();
        atkBonusTap.OnTouchStartDelegateList += atkBonusIcnTouched;

        var defBonusTap = defBonusIcn.GetComponent<UIEventListener>();
        defBonusTap.OnTouchStartDelegateList += defbonusIcnTouched;

        var harvestTap = harvestBtn.GetComponent<UIEventListener>();
        harvestTap.OnTapDelegateList += harvestSpBtnPressed;
        harvestTap.OnPressEndDelegateList += harvestSpBtnPressed;

        var goToMarketBtnTap = goToMarketBtn.GetComponent<UIEventListener>();
        goToMarketBtnTap.OnTapDelegateList += rankingDialog.goToMarketBtnPressed;
        goToMarketBtnTap.OnPressEndDelegateList += rankingDialog.goToMarketBtnPressed;

        // Starts hidden; calling show fills and displays the panel.
        hide();
    }

    void Update() {

        if (isHiding())
            return;

        // While the panel is visible, releasing the primary button closes every bubble, so a
        // bubble stays up only while the touch that opened it is held.
        if (!Input.GetMouseButton(0)) {

            tierBubble.hide();
            atkBonusBubble.hide();
            defBonusBubble.hide();
        }
    }

    private void updateInfo() {

        // The tier comes from rank points and directly indexes both rankTierData and tiermark_l.
        int tier = dbManager.getTier(dbManager.tribeInfo.rank);
        RankingHistoryInfoObject rankingHistory = dbManager.rankingHistory;
        RankingTierData tierData = dbManager.rankTierData[tier];

        // Win rate is floored to a whole percent, so 7 wins in 9 attacks gives 77.7 and shows 77%.
        // With no games it shows N/A instead of dividing by zero.
        string atkWinRate = rankingHistory.atkTotal == 0
            ? "N/A"
            : Mathf.FloorToInt((float)rankingHistory.atkWinCnt / rankingHistory.atkTotal * 100f).ToString() + "%";
        string defWinRate = rankingHistory.defTotal == 0
            ? "N/A"
            : Mathf.FloorToInt((float)rankingHistory.defWinCnt / rankingHistory.defTotal * 100f).ToString() + "%";

        // Standing is read from the first entry of allPlayerRankingList, and any value above 1000
        // is shown as "--".
        curStandingLbl.setText(dbManager.allPlayerRankingList[0].standingsPoint > 1000 ? "--" : dbManager.allPlayerRankingList[0].standingsPoint.ToString());
        winRateLbl.setText(string.Format(dbManager.localeString("dialogs", "ranking", "winRate"), atkWinRate, defWinRate));
        curRankPtLbl.text = dbManager.tribeInfo.rank.ToString();
        curTierLbl.text = "Tier " + tier.ToString();

        tiermarkHolder.sprite = tiermark_l[tier];
        tierBubble.transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "ranking", "tier", tier.ToString()));
        tierBubble.transform.Find("Label").GetComponent<TextMeshEx>().setText(getTierDesc(tier));

        string bonusDesc;

        // A negative bonus marks one the tier does not grant, so the icon turns grey-scale and the
        // bubble says it is not achieved. Zero still shows as granted here, although getTierDesc
        // lists only positive bonuses.
        if (tierData.atkBonus < 0f) {
            atkBonusIcn.sprite = atkBonusBW;
            bonusDesc = dbManager.localeString("dialogs", "ranking", "bonusNotAchieve");
        } else {
            atkBonusIcn.sprite = atkBonusColor;
            bonusDesc = string.Format(dbManager.localeString("dialogs", "ranking", "atkBonus"), tierData.atkBonus);
        }
        atkBonusBubble.transform.Find("Label").GetComponent<TextMeshEx>().setText(bonusDesc);

        if (tierData.defBonus < 0f) {
            defBonusIcn.sprite = defBonusBW;
            bonusDesc = dbManager.localeString("dialogs", "ranking", "bonusNotAchieve");
        } else {
            defBonusIcn.sprite = defBonusColor;
            bonusDesc = string.Format(dbManager.localeString("dialogs", "ranking", "defBonus"), tierData.defBonus);
        }
        defBonusBubble.transform.Find("Label").GetComponent<TextMeshEx>().setText(bonusDesc);

        // Tier 0 always shows zero production, whatever its table entry holds.
        spProductRateLbl.text = tier == 0 ? "0" : tierData.profitSP.ToString();
        spLeftLbl.text = dbManager.rankingHistory.profitSP.ToString();
        // Re-centres the icon and the amount because the text width has changed.
        UILabel.centerWithIcon(spLeftIcn, spLeftLbl, spCenter.position, 0.04f);

        // Harvest is disabled with a grey label while nothing is pending.
        if (dbManager.rankingHistory.profitSP == 0) {
            UIButton.disableLabeledButton(harvestBtn, harvestBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));
        } else {
            UIButton.enableLabeledButton(harvestBtn, harvestBtn.transform.Find("Label").GetComponent<UILabel>(), Color.white);
        }
    }

    private void updateChart() {

        // curScope picks the day count; for example, index 1 gives 14.
        int scope = dayScopeOption[curScope];

        // Zoom in shortens the range and zoom out lengthens it. At the shortest range only zoom
        // out is offered, and at the longest only zoom in.
        if (curScope == 0) {
            zoomOutBtn.show();
            zoomInBtn.hide();
        } else if (curScope == dayScopeOption.Length - 1) {
            zoomOutBtn.hide();
            zoomInBtn.show();
        } else {
            zoomOutBtn.show();
            zoomInBtn.show();
        }

        timeScopeLbl.setText(string.Format(dbManager.localeString("dialogs", "ranking", "history"), scope));

        int tierId = dbManager.getTier(dbManager.tribeInfo.rank);

        // Resets all five chart tier icons to small sprites with shadows, with threshold labels
        // taken from rankTierData entries 1 to 5. It then highlights the current tier, and tier 0
        // highlights none.
        for (int i = 0; i < 5; ++i) {
            tiermarks[i].sprite = tiermark_s[i];
            tiermarkShadows[i].show();
            tierScoreLbl[i].text = dbManager.rankTierData[i + 1].point.ToString();
        }
        if (tierId > 0) {
            tiermarks[tierId - 1].sprite = tiermark_m[tierId - 1];
            tiermarkShadows[tierId - 1].hide();
        }

        // Takes the last scope + 1 entries, so with 30 entries and scope 7 it reads entries 22 to
        // 29. The history must hold at least scope + 1 entries, otherwise GetRange throws.
        int cnt = dbManager.rankingHistory.history.Count;
        List<RankingHistoryInfoObject.HistoryData> data = dbManager.rankingHistory.history.GetRange(cnt - scope - 1, scope + 1);
        chart.update(data.ToArray());
    }

    public void zoomInBtnPressed(GameObject go) {
        --curScope;
        updateChart();
    }

    public void zoomOutBtnPressed(GameObject go) {
        ++curScope;
        updateChart();
    }

    public void tierIcnPressed(GameObject go) {

        // The tapped icon's UIComponent id is used as the tier number for the title and
        // description.
        int idx = go.GetComponent<UIComponent>().id;
        tierInfo.transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "ranking", "tier", idx.ToString()));
        tierInfo.transform.Find("Label").GetComponent<TextMeshEx>().setText(getTierDesc(idx));

        tierInfo.show();
    }

    public void tierInfoClose(GameObject go) {
        tierInfo.hide();
    }

    private string getTierDesc(int tier) {

        // Any tier past the end of rankTierData gives an empty description.
        if (tier >= dbManager.rankTierData.Count) {
            return string.Empty;
        }

        // Tier 0 and below describe the points needed to reach tier 1.
        if (tier <= 0) {
            return string.Format(dbManager.localeString("dialogs", "ranking", "tierDescLine0"), dbManager.rankTierData[1].point);
        }

        RankingTierData d = dbManager.rankTierData[tier];

        // Lines are joined with "<p>" separators. Bonus lines appear only for positive values,
        // while the SP line is always added.
        string tierDesc = string.Format(dbManager.localeString("dialogs", "ranking", "tierDescLine1"), d.point);

        if (d.atkBonus > 0f) {
            tierDesc += "<p>" + string.Format(dbManager.localeString("dialogs", "ranking", "tierDescLine2"), d.atkBonus);
        }
        if (d.defBonus > 0f) {
            tierDesc += "<p>" + string.Format(dbManager.localeString("dialogs", "ranking", "tierDescLine3"), d.defBonus);
        }

        tierDesc += "<p>" + string.Format(dbManager.localeString("dialogs", "ranking", "tierDescLine4"), d.profitSP);

        return tierDesc;
    }

    public void tiermarkTouched(GameObject go) {
        tierBubble.show();
    }

    public void atkBonusIcnTouched(GameObject go) {
        atkBonusBubble.show();
    }

    public void defbonusIcnTouched(GameObject go) {
        defBonusBubble.show();
    }

    public void harvestSpBtnPressed(GameObject go) {

        // The guild summon point skill effect is applied as a multiplier, so 120 pending SP with
        // an effect of 0.25 gives floor(120 × 1.25) = 150.
        float buff = GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.SummonPoint, dbManager, dbManager.guildSummary).effect + 1f;

        int sp = Mathf.FloorToInt(dbManager.rankingHistory.profitSP * buff);

        // The server call runs as a coroutine, but the local totals change at once without waiting
        // for it, so updateInfo shows the new balance and disables the harvest button.
        StartCoroutine(DBCharvestSpExt.harvestSummonPoint(dbManager, sp));

        dbManager.tribeInfo.summonPoint += sp;
        dbManager.rankingHistory.profitSP = 0;

        updateInfo();
    }

    /// <summary>
    /// Refreshes the data first so the panel appears with current values.
    /// </summary>
    public override void show() {

        updateInfo();
        updateChart();

        base.show();
    }

    /// <summary>
    /// The zoom buttons and shadows are hidden here, and updateChart shows the right ones again on
    /// the next show.
    /// </summary>
    public override void hide() {

        tierInfo.hide();
        zoomOutBtn.hide();
        zoomInBtn.hide();
        for (int i = 0; i < tiermarkShadows.Length; ++i) {
            tiermarkShadows[i].hide();
        }
        tierBubble.hide();
        atkBonusBubble.hide();
        defBonusBubble.hide();

        base.hide();
    }
}
