/*
 * Shows the guild skill list for one building group, together with today's coin contribution
 * against the daily limit. initialize wires the list adder, buildings, title and buttons. open
 * resets the daily counter and shows the list, and Update then moves that counter toward the
 * stored value every frame while the dialog is visible. The refresh button fetches guild status
 * again and stays disabled for refreshDelay seconds after each press. Rally taps from skill
 * entries arrive through updateGuildRecommendSkill, which updates the local flags and redraws the
 * buildings and the list.
 */
using UnityEngine;

public class GuildTribalSkillDialog : UIDialog
{
    /// <summary>
    /// Seconds the refresh button stays disabled after a press.
    /// </summary>
    private const float refreshDelay = 10f;

    [HideInInspector]
    public GuildDialogs guildDialogs;
    private DatabaseManager dbManager;
    private GuildSceneManager guildSceneManager;
    private GuildTribalSkillScrollAdder guildSkillScrollAdder;
    public UIButton refreshBtn;
    public TextMeshEx rallyHintText;
    public GuildRallyBuilding buildings;
    public TextMeshEx dailyDevoteLimitDes;
    public NumberAddAnimation curDailyDevote;
    public UILabel dailyDevoteLimit;
    public GuildBuildingClassify groupId;

    /// <summary>
    /// Counts down in Update; at 0 or below, the refresh button is turned back on.
    /// </summary>
    private float refreshTimer;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        guildSceneManager = GuildSceneManager.getRuntime();
        guildDialogs = transform.parent.GetComponent<GuildDialogs>();
        guildSkillScrollAdder = transform.Find("ScrollField").GetComponent<GuildTribalSkillScrollAdder>();
        guildSkillScrollAdder.initializingAdder(this);

        buildings.initialize();

        dailyDevoteLimitDes.setText(dbManager.localeString("dialogs", "guildDailyDevote", "description"));
        curDailyDevote.init(dbManager.tribeInfo.devoteBandSkillByCoin);
        dailyDevoteLimit.text = "/" + dbManager.devoteBandSkillByCoinLimitPerDay;

        refreshBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "refresh"));
        rallyHintText.setText(dbManager.localeString("dialogs", "guildRally", "description"));
        // The title follows the building group set on the component; a group not listed here
        // leaves the title unchanged.
        switch (groupId)
        {
            case GuildBuildingClassify.GuildSkill:
                transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildSkill", "title"));
                break;
            case GuildBuildingClassify.TribalSkill:
                transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildTribal", "title"));
                break;
            case GuildBuildingClassify.TribalCombatSkill:
                transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildTribalCombat", "title"));
                break;
            case GuildBuildingClassify.DinoCombatSkill:
                transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildDinoCombat", "title"));
                break;
        }

        var btnExit = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        btnExit.OnTapDelegateList += guildDialogs.exit.turnOn;
        btnExit.OnPressEndDelegateList += guildDialogs.exit.turnOn;

        var btnBack = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        btnBack.OnTapDelegateList += guildDialogs.back.turnOn;
        btnBack.OnPressEndDelegateList += guildDialogs.back.turnOn;

        var btnRefresh = refreshBtn.GetComponent<UIEventListener>();
        btnRefresh.OnTapDelegateList += onRefresh;
        btnRefresh.OnPressEndDelegateList += onRefresh;
        hide();
    }

    public void open(bool animated)
    {
        // The reset-time check runs before the counter is read, so the counter starts from the
        // value it leaves.
        dbManager.inspectResetTime();
        curDailyDevote.init(dbManager.tribeInfo.devoteBandSkillByCoin);
        show();

        if (animated)
        {
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
    }

    private void Update()
    {
        // Skipped while hidden, so the refresh cooldown also pauses until the dialog shows again.
        if (isHiding())
        {
            return;
        }

        if (refreshTimer > 0f)
            refreshTimer -= Time.deltaTime;
        else
        {
            refreshBtn.enabled = true;
            refreshBtn.transform.Find("Label").GetComponent<UILabel>().color = new Color(1f, 1f, 1f, 1f);
        }

        // The counter follows devoteBandSkillByCoin, which the contribution dialog raises on each
        // coin contribution.
        curDailyDevote.changeTargetNumber(dbManager.tribeInfo.devoteBandSkillByCoin);
    }

    public void updateInfo()
    {
        guildSkillScrollAdder.updateInfo();
    }

    public void close()
    {
        hide();
    }

    public override void show()
    {
        buildings.updateInfo();

        updateInfo();
        base.show();
        
        // A negative guild id hides the refresh button.
        if (dbManager.guildSummary.id < 0)
        {
            refreshBtn.hide();
        }
    }

    public override void hide()
    {
        // Removes the counter's floating text before hiding.
        curDailyDevote.destroyFloatText();
        base.hide();
    }

    public void onRefresh(GameObject go)
    {
        refreshTimer = refreshDelay;
        refreshBtn.enabled = false;
        refreshBtn.transform.Find("Label").GetComponent<UILabel>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
        // Stopping by name before starting keeps only one refresh running; this works because the
        // coroutine is also started by name.
        StopCoroutine("refreshAnim");
        StartCoroutine("refreshAnim");
    }

    private System.Collections.IEnumerator refreshAnim()
    {
        SystemDialog.showConnectingSplash(0.1f);
        yield return StartCoroutine(guildSceneManager.fetchGuildStatus(true));
        SystemDialog.hideConnectingSplash();
        // The list is only redrawn if the dialog is still open when the fetch returns.
        if (!isHiding())
        {
            updateInfo();
        }
    }

    /// <summary>
    /// The server request starts without waiting, and the local flags change at once: the chosen
    /// skill toggles and every other skill is cleared, so at most one stays rallied. E.g. with
    /// skill 3 rallied, tapping 5 rallies 5 and clears 3; tapping 5 again clears all.
    /// </summary>
    public void updateGuildRecommendSkill(int skillId)
    {
        StartCoroutine(dbManager.changeBandSkillRecommend(skillId));
        var guildDetailSkillInfo = dbManager.guildDetail.skillInfo;
        for (var i = 0; i < guildDetailSkillInfo.Count; i++)
        {
            if (skillId == guildDetailSkillInfo[i].id)
            {
                guildDetailSkillInfo[i].recommend = !guildDetailSkillInfo[i].recommend;
            }
            else
            {
                guildDetailSkillInfo[i].recommend = false;
            }
        }
        buildings.updateInfo();
        guildSkillScrollAdder.updateInfo();
    }
}
