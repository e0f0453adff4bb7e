/*
 * Runs the dialog where a player picks an amount of coins or soul gems to invest in one guild
 * skill and sees the experience it will grant. initialize loads settings and wires the buttons.
 * open then shows the dialog and checks the shared result field every frame, while the button
 * handlers write codes into it. resetAction and the increase/decrease handlers move curCostIndex
 * through the current currency's cost table, and updateInfo turns curCost into experience with the
 * rally and invest-effect bonuses. Confirming checks the balance and the daily coin limit, then
 * calls addBandSkillExp and lowers the local balance on success; status receives the code that
 * ended the loop.
 */
using UnityEngine;

public class GuildSkillListActions : UIDialog
{
    private DatabaseManager dbManager;
    public UIIcon investBar;
    public TextMeshEx uiInvestCost;
    public TextMeshEx investSkillPtsDescription;
    public TextMeshEx ralliedBounsPercentDescription;
    public TextMeshEx investEffectPercentDescription;
    public TextMeshEx totalPtsDescription;
    public UIButton btnExit;
    public UIButton btnConfirm;
    public UIButton btnIncrease;
    public UIButton btnDecrease;
    private ResourceType resourceType;
    private int skillExpByCoinRate;
    private int skillExpBySoulGemRate;
    /// <summary>
    /// Cost steps for each currency. A selection always starts at index 0, and the
    /// increase/decrease buttons wrap around both ends.
    /// </summary>
    private int[] coinCost = new int[] { 1000, 2000, 3000, 5000, 10000, 20000, 30000, 50000, 100000 };
    private int[] soulGemCost = new int[] { 1, 2, 3, 5, 10, 20, 30, 50, 100 };
    /// <summary>
    /// Fraction added to the experience bonus when the skill is marked as rallied, e.g. 0.1 is
    /// shown as "+ 10%".
    /// </summary>
    private float skillExpRecommendRate;
    private string unit = " exp";
    private SpriteSheet icons;

    private string path = "UI/GuildDialog/Textures/SkillIcons";
    private string coingPath = "GoldInvestBar";
    private string soulGemPath = "SoulGemInvestBar";

    private int skillId;
    /// <summary>
    /// Code shared between the button handlers and the open loop: onExit sets 0, confirm sets 1,
    /// the checks set 2 or fall back to -1 (waiting), and a soul gem shortage prompt can set 3.
    /// </summary>
    private int result;
    /// <summary>
    /// Experience before bonuses, curCost times curCurrencyRate; it is also the amount passed to
    /// mission progress.
    /// </summary>
    private int skillPts;
    private int curCost;
    private int curCostIndex;
    private int curCurrencyRate;
    private int totalPts;

    /// <summary>
    /// Must run before open, since it loads the sprite sheet and currency rates that resetAction
    /// and updateInfo read; the dialog ends hidden.
    /// </summary>
    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        if (children.Count == 0)
            getUICompontChild();

        icons = new SpriteSheet(path);
        skillExpByCoinRate = dbManager.guildSettings.skillExpByCoinRate;
        skillExpBySoulGemRate = dbManager.guildSettings.skillExpBySoulGemRate;
        skillExpRecommendRate = dbManager.guildSettings.skillExpRalliedRate;

        btnConfirm.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "confirm"));

        // Each button gets the same handler on both its tap and press-end events; the handlers
        // only set result or step the cost.
        var btnExitEvent = btnExit.GetComponent<UIEventListener>();
        btnExitEvent.OnTapDelegateList += onExit;
        btnExitEvent.OnPressEndDelegateList += onExit;

        var btnAdd = btnIncrease.GetComponent<UIEventListener>();
        btnAdd.OnTapDelegateList += increase;
        btnAdd.OnPressEndDelegateList += increase;

        var btnMinus = btnDecrease.GetComponent<UIEventListener>();
        btnMinus.OnTapDelegateList += decrease;
        btnMinus.OnPressEndDelegateList += decrease;

        var btnConfirmEvent = btnConfirm.GetComponent<UIEventListener>();
        btnConfirmEvent.OnTapDelegateList += confirm;
        btnConfirmEvent.OnPressEndDelegateList += confirm;
        hide();
    }

    /// <summary>
    /// Coroutine that lasts for the whole interaction; the caller reads the final code through
    /// status. show runs first so the bonus labels are reset before updateInfo decides which to
    /// reveal.
    /// </summary>
    public System.Collections.IEnumerator open(bool animated, System.Action<int> status, ResourceType resourceType, int skillId)
    {
        show();

        // The currency and skill are stored before resetAction, which reads resourceType to pick
        // the cost table, bar sprite and rate.
        this.resourceType = resourceType;
        this.skillId = skillId;
        resetAction();

        updateInfo();

        if (animated)
        {
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }

        // Cleared after setup so a code left from an earlier opening cannot end the loop at once.
        result = -1;
        // Each pass handles the current code: 0, 3 and 2 end the loop, 1 runs the checks and moves
        // to 2 or back to -1, and -1 just waits a frame.
        while (true)
        {
            if (result == 0)
            {
                break;
            }
            else if (result == 3)
            {
                break;
            }
            else if (result == 1)
            {
                int ok = -1;
                switch (this.resourceType)
                {
                    case ResourceType.Coin:
                        // Not enough coins: accepting the prompt switches the dialog to soul gems,
                        // starting again at the smallest soul gem cost; either way the loop goes
                        // back to waiting.
                        if (dbManager.tribeInfo.coin < curCost)
                        {
                            yield return StartCoroutine(SystemDialog.yesNoDialog(
                                                            string.Format(dbManager.localeString("dialogs", "investSkill", "confirmNoCoinWithSoulgem")),
                                                            delegate(int y) { ok = y; },
                                                            string.Empty, string.Empty));
                            if (ok == 1)
                            {
                                this.resourceType = ResourceType.SoulGem;
                                resetAction();
                                updateInfo();
                                result = -1;
                            }
                            else
                            {
                                result = -1;
                            }
                        }
                        else if (dbManager.tribeInfo.devoteBandSkillByCoin >= dbManager.devoteBandSkillByCoinLimitPerDay)
                        {
                            yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "guildDailyDevote", "Max"), string.Empty));
                            result = -1;
                        }
                        else if (dbManager.tribeInfo.devoteBandSkillByCoin + curCost > dbManager.devoteBandSkillByCoinLimitPerDay)
                        {
                            int left = dbManager.devoteBandSkillByCoinLimitPerDay - dbManager.tribeInfo.devoteBandSkillByCoin;
                            yield return StartCoroutine(SystemDialog.confirmDialog(string.Format(dbManager.localeString("dialogs", "guildDailyDevote", "Left"), left, left), string.Empty));
                            result = -1;
                        }
                        else
                        {
                            // The daily counter is raised here, at the checks, before the server
                            // request made in state 2.
                            result = 2;
                            dbManager.tribeInfo.devoteBandSkillByCoin += curCost;
                        }
                        break;
                    case ResourceType.SoulGem:
                        // Short of soul gems: accepting the prompt ends the dialog with code 3 for
                        // the caller to handle; declining goes back to waiting.
                        if (dbManager.tribeInfo.soulGem < curCost)
                        {
                            yield return StartCoroutine(SystemDialog.yesNoDialog(
                                            string.Format(dbManager.localeString("dialogs", "notEnoughSoulGem"), curCost, dbManager.tribeInfo.soulGem),
                                            delegate(int s) { ok = s; },
                                            string.Empty, string.Empty));
                            if (ok == 1)
                            {
                               result = 3;
                            }
                            else
                            {
                                result = -1;
                            }
                        }
                        else
                        {
                            // Enough soul gems: the spend is confirmed in a separate dialog before
                            // moving to state 2.
                            yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog( 
                                                            dbManager.localeString("dialogs", "investSkill", "confirmWithSoulgem"),
                                                            curCost,
                                                            delegate(int s) { ok = s; },
                                                            string.Empty));
                            if (ok == 1)
                            {
                                result = 2;
                            }
                            else
                            {
                                result = -1;
                            }
                        }
                        break;
                }
            }
            else if (result == 2)
            {
                // Waits for the server call. On success the mission counters receive skillPts
                // (base, without bonuses) and the local balance drops by curCost. The loop ends
                // after this attempt whether it succeeded or not, so status gets 2 in both cases.
                bool success = false;
                yield return StartCoroutine(dbManager.addBandSkillExp(skillId, this.resourceType, curCost, delegate(bool s) { success = s; }));
                if (success)
                {
                    dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.bandExpContribution, skillPts);
                    dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieBandExpContribution, skillPts);
                    switch (this.resourceType)
                    {
                        case ResourceType.Coin:
                            dbManager.tribeInfo.coin -= curCost;
                            break;
                        case ResourceType.SoulGem:
                            dbManager.tribeInfo.soulGem -= curCost;
                            // Soul gem spending is also passed to the shop's store event update.
                            yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, curCost));
                            break;
                    }
                }
                
                break;
            }
            yield return null;
        }

        // Reports the code that ended the loop (0, 2 or 3), then hides the dialog.
        status(result);
        close();
    }

    /// <summary>
    /// Returns to the first cost step of the current currency and loads its bar sprite and
    /// experience rate. It does not refresh the labels, so callers follow it with updateInfo.
    /// </summary>
    private void resetAction()
    {
        curCostIndex = 0;

        switch (resourceType)
        {
            case ResourceType.Coin:
               investBar.GetComponent<SpriteRenderer>().sprite = icons.get(coingPath);
               curCost = coinCost[curCostIndex];
               curCurrencyRate = skillExpByCoinRate;
               break;
            case ResourceType.SoulGem:
               investBar.GetComponent<SpriteRenderer>().sprite = icons.get(soulGemPath);
               curCost = soulGemCost[curCostIndex];
               curCurrencyRate = skillExpBySoulGemRate;
               break;
        }
    }

    private void confirm(GameObject go)
    {
        result = 1;
    }

    /// <summary>
    /// Steps to the next cost and wraps past the end, e.g. from 100000 coins (index 8) the next
    /// step is 1000 (index 0).
    /// </summary>
    private void increase(GameObject go)
    {
        curCostIndex++;

        switch (resourceType)
        {
            case ResourceType.Coin:
                if (curCostIndex > coinCost.Length - 1)
                    curCostIndex = 0;

                curCost = coinCost[curCostIndex];
                break;

            case ResourceType.SoulGem:
                if (curCostIndex > soulGemCost.Length - 1)
                    curCostIndex = 0;

                curCost = soulGemCost[curCostIndex];
                break;
        }
        updateInfo();
    }

    /// <summary>
    /// Steps to the previous cost and wraps below zero, e.g. from 1 soul gem (index 0) to 100
    /// (index 8).
    /// </summary>
    private void decrease(GameObject go)
    {
        curCostIndex--;
    
        switch (resourceType)
        {
            case ResourceType.Coin:
                if (curCostIndex < 0)
                    curCostIndex = coinCost.Length - 1;
                curCost = coinCost[curCostIndex];
                break;
            case ResourceType.SoulGem:
                if (curCostIndex < 0)
                    curCostIndex = soulGemCost.Length - 1;
                curCost = soulGemCost[curCostIndex];
                break;
        }
        updateInfo();
    }

    /// <summary>
    /// Recomputes the cost, base experience and bonus labels for the current selection. Bonus
    /// labels are only switched on here; show is what switches them off.
    /// </summary>
    private void updateInfo()
    {
        uiInvestCost.setText(curCost.ToString());

        skillPts = curCost * curCurrencyRate;
        investSkillPtsDescription.setText("+ " + skillPts + unit);

        float ralliedRate = 0f;
        bool updateTotal = false;
        // The rally bonus applies only when the guild has marked this skill as recommended.
        if (dbManager.guildDetail.skillInfo[skillId].recommend)
        {
            ralliedBounsPercentDescription.renderer.enabled = true;
            ralliedBounsPercentDescription.setText(dbManager.localeString("dialogs", "investSkill", "ralliedBouns") + " + " + skillExpRecommendRate * 100f + "%");
            updateTotal = true;
            ralliedRate = skillExpRecommendRate;
        }

        // The invest-effect bonus is read from the settings table at the guild's current level of
        // that skill. A level whose effect is 0 adds nothing and keeps its label hidden.
        int skillLv = dbManager.guildSummary.skillInfo[(int)GuildSkillList.InvestEffect];
        float effectRate = dbManager.guildSettings.skillInfo[(int)GuildSkillList.InvestEffect][skillLv].effect;
        if (effectRate > 0f)
        {
            investEffectPercentDescription.renderer.enabled = true;
            investEffectPercentDescription.setText(string.Format(dbManager.localeString("dialogs", "investSkill", "effectBouns"), skillLv) + " + " + effectRate * 100f + "%");
            updateTotal = true;
        }

        // Both rates are added as decimals before going back to float; e.g. skillPts 2000 with
        // rates 0.5 and 0.25 gives floor(2000 * 1.75) = 3500.
        totalPts = Mathf.FloorToInt(skillPts * (1f + (float)((decimal)ralliedRate + ((decimal)effectRate))));
        // The total line appears only when at least one bonus applies; otherwise it would equal
        // the base amount.
        if (updateTotal)
        {   
            totalPtsDescription.renderer.enabled = true;
            totalPtsDescription.setText(dbManager.localeString("dialogs", "investSkill", "total") + " " + totalPts + unit);
        }
    }

    private void onExit(GameObject go)
    {
        result = 0;
    }

    /// <summary>
    /// Hides the optional bonus and total labels each time the dialog appears, so labels from a
    /// previous skill do not stay on screen.
    /// </summary>
    public override void show()
    {
        base.show();
        investEffectPercentDescription.renderer.enabled = false;
        ralliedBounsPercentDescription.renderer.enabled = false;
        totalPtsDescription.renderer.enabled = false;
    }

    public void close()
    {
        hide();
    }

    public override void hide()
    {
        base.hide();
    }
}
