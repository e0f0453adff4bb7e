/*
 * Shows the guild's pending applicants with a member-count bar and lets the guild accept or
 * decline them. initialize finds child widgets by path, wires the cancel, back and refresh
 * buttons, and hands itself to the GuildRecruitScrollAdder, whose rows call acceptCandidate and
 * declineCanditate. Accepting or declining edits the runtime lists in dbManager straight away
 * while the server request runs as a coroutine, then redraws through updateInfo. A refresh reloads
 * candidates from the server and is held off by a ten-second cooldown counted in Update.
 */
using UnityEngine;
using System.Collections;

public class GuildRecruitDialog : UIDialog
{
    DatabaseManager dbManager;
    GuildDialogs guildDialogs;

    UILabel populationLabel;
    UILabel noRecruitHint;
    UIButton refreshBtn;

    // ----------------------------------------------------------------------------
    GuildRecruitScrollAdder guildRecruitScrollAdder;

    // ----------------------------------------------------------------------------
    const float refreshDelay = 10.0f;
    /// <summary>
    /// Seconds left before the refresh button is re-enabled; it counts down only while the dialog
    /// is visible.
    /// </summary>
    float refreshTimer;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        guildDialogs = transform.parent.GetComponent<GuildDialogs>();

        populationLabel = transform.Find("PopulationBar/Label").GetComponent<UILabel>();
        noRecruitHint = transform.Find("NoRecruitHint").GetComponent<UILabel>();
        refreshBtn = transform.Find("RefreshButton").GetComponent<UIButton>();

        guildRecruitScrollAdder = transform.Find("ScrollField").GetComponent<GuildRecruitScrollAdder>();
        // The adder needs this dialog before any rows are built, since each row forwards accept
        // and decline here.
        guildRecruitScrollAdder.initializingAdder(this);

        transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString(new object[] { "dialogs", "guildRecruit", "title" }));
        
        refreshBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString(new object[] { "dialogs", "friendList", "refresh" }));
        noRecruitHint.GetComponent<TextMeshEx>().setText(dbManager.localeString(new object[] { "dialogs", "guildRecruit", "noApplication" }));

        UIEventListener eventListener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        // Tap and press-end both fire each handler, as on the other buttons.
        eventListener.OnTapDelegateList += guildDialogs.exit.turnOn;
        eventListener.OnPressEndDelegateList += guildDialogs.exit.turnOn;

        eventListener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += guildDialogs.back.turnOn;
        eventListener.OnPressEndDelegateList += guildDialogs.back.turnOn;

        eventListener = refreshBtn.GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += onRefresh;
        eventListener.OnPressEndDelegateList += onRefresh;

        // Starts hidden; open shows it.
        hide();
    }

    public void open( bool animated )
    {
        show();

        if (animated)
        {
            // An animated open adds a fresh BouncyEffect component and plays a sound.
            gameObject.AddComponent<BouncyEffect>().begin(0.4f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
    }

    void Update()
    {
        // While the dialog is visible the cooldown ticks down; once it reaches zero, the button is
        // re-enabled and its label set back to white on every frame.
        if (isHiding() == false)
        {
            // refreshing timer
            if (refreshTimer > 0.0f)
            {
                refreshTimer -= Time.deltaTime;
            }
            else
            {
                refreshBtn.enabled = true;
                refreshBtn.transform.Find("Label").GetComponent<UILabel>().color = new Color(1,1,1,1);
            }
        }
    }

    /// <summary>
    /// The population cap is the effect of the Population skill at the guild's current level:
    /// guildSummary.skillInfo gives the level, which indexes guildSettings.skillInfo. For example,
    /// 12 members and a cap effect of 20 show 12/20.
    /// </summary>
    void updateInfo()
    {
        // total member population
        populationLabel.text = dbManager.guildDetail.members.Count.ToString() + "/" +
                               dbManager.guildSettings.skillInfo[(int)GuildSkillList.Population][dbManager.guildSummary.skillInfo[(int)GuildSkillList.Population]].effect;

        // The hint appears only when no applications are pending.
        if (dbManager.guildCandidates.Count == 0)
        {
            noRecruitHint.show();
        }
        else
        {
            noRecruitHint.hide();
        }

        guildRecruitScrollAdder.updateInfo();
    }

    public void close()
    {
        hide();
    }

    public override void show()
    {
        updateInfo();

        base.show();

        // The refresh button is shown only when the guild summary has a positive id.
        if (0 < dbManager.guildSummary.id)
        {
            refreshBtn.show();
        }
    }

    public override void hide()
    {
        noRecruitHint.hide();
        refreshBtn.hide();
        base.hide();
    }

    public void onRefresh(GameObject go)
    {
        // Starts the cooldown and greys the label; Update restores both after refreshDelay
        // seconds.
        refreshTimer = refreshDelay;
        refreshBtn.enabled = false;
        refreshBtn.transform.Find("Label").GetComponent<UILabel>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f);

        // Stopping by name before restarting keeps a single reload running; StopCoroutine with a
        // string only stops coroutines that were started with a string.
        StopCoroutine("refreshAnim");
        StartCoroutine("refreshAnim");
    }

    IEnumerator refreshAnim()
    {
        SystemDialog.showConnectingSplash(0.1f);
        // Waits for the server read of candidates, then redraws only if the dialog is still open
        // when it finishes.
        yield return StartCoroutine(dbManager.readGuildCandidates());
        SystemDialog.hideConnectingSplash();

        if (isHiding() == false)
        {
            updateInfo();
        }
    }

    public void acceptCandidate( GuildMemberInfoObject target )
    {
        // check altar devote time
        long startAccount = dbManager.guildStaticAltarDevoteInfo.endTime;
        // Actions are blocked while now lies strictly between endTime and endTime + accountTime,
        // and a message is shown instead. For example, endTime 1000 and accountTime 500 block 1200
        // but not 1000 or 1500.
        long currentTime = DatabaseManager.now;

        if( currentTime > startAccount &&
            currentTime < startAccount + dbManager.guildStaticAltarDevoteInfo.accountTime)
        {
            StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString(new object[] { "dialogs", "altarDevote", "onAccounting" })));
        }
        else
        {
            // A candidate is added only while the member count is below the population cap. With a
            // cap of 20, acceptance works at 19 members and is refused at 20.
            if (dbManager.guildDetail.members.Count < dbManager.guildSettings.skillInfo[(int)GuildSkillList.Population][dbManager.guildSummary.skillInfo[(int)GuildSkillList.Population]].effect)
            {
                // The request is started but not awaited, and the local lists below change at
                // once. Type 2 makes the new member draw as a regular member in
                // GuildMemberDisplay.
                StartCoroutine(dbManager.agreeGuildCandidate(target.memberId, true));

                // add new member to guild member list
                target.type = 2;
                dbManager.guildDetail.members.Add(target);
                dbManager.guildCandidates.Remove(target);

                updateInfo();
            }
            else
            {
                StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString(new object[] { "dialogs", "guildRecruit", "full" })));
            }
        }
    }

    public void declineCanditate( GuildMemberInfoObject target )
    {
        // check altar devote time
        long startAccount = dbManager.guildStaticAltarDevoteInfo.endTime;
        long currentTime = DatabaseManager.now;

        if( currentTime > startAccount &&
            currentTime < startAccount + dbManager.guildStaticAltarDevoteInfo.accountTime)
        {
            StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString(new object[] { "dialogs", "altarDevote", "onAccounting" })));
        }
        else
        {
            // Declining skips the population check and drops the candidate locally without waiting
            // for the request.
            StartCoroutine(dbManager.agreeGuildCandidate(target.memberId, false));
            dbManager.guildCandidates.Remove(target);
            updateInfo();
        }
    }
	
}
