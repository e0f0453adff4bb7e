/*
 * Drives a ranking dialog that has a status tab and two sorting tabs, and keeps the tab buttons,
 * title, page toggle button, refresh button and three child pages in step. open refreshes rank
 * data from DatabaseManager when it is stale, resets to the status tab and shows the dialog. show
 * calls updateInfo, which re-runs the handler for the current page and sorting type. curPage,
 * curSortingType and the toggle flag carry that state, and each tab handler rewrites them.
 * lastRefreshTime is written by refresh and read by open and Update to gate automatic and manual
 * refreshes. initialize must run first because it caches the managers and wires every listener.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class RankingDialog : UIDialog
{
    /// <summary>
    /// Cooldown before Update re-enables the refresh button. The units match DatabaseManager.now,
    /// which open converts as milliseconds, so 60 * 1000 is one minute.
    /// </summary>
    const long manualRefreshDelay = 60 * 1000;
    /// <summary>
    /// Age after which open refreshes on its own: 5 * 60 * 1000 = 300000 milliseconds, or five
    /// minutes.
    /// </summary>
    const long autoRefreshDelay = 5 * 60 * 1000;

    DatabaseManager dbManager;
    /// <summary>
    /// Taken from the parent; its exit and back triggers are fired by the cancel and back buttons.
    /// </summary>
    MenuDialogs menuDialogs;

    public TextMeshEx title;

    public UIButton statusTabBtn;
    public UIButton allPlayerTabBtn;
    public UIButton countryTabBtn;
    public UIButton friendTabBtn;

    public UIButton pageToggleBtn;
    public TextMeshEx pageToggleBtnLabel;

    public UIButton refreshBtn;

    public RankStatusPage rankStatusPage;
    public RankingPage rankingPage;
    public RewardPage rewardPage;

    public UIButton infoBtn;
    public UIButton infoCloseBtn;
    /// <summary>
    /// Info overlay. initialize makes it swallow taps, press-ends and drags so they do not reach
    /// controls underneath.
    /// </summary>
    public UIIcon infoDlg;

    /// <summary>
    /// Selects the visible child page: status shows rankStatusPage, ranking shows rankingPage,
    /// rewards shows rewardPage.
    /// </summary>
    public enum RankingPages
    {
        status,
        ranking,
        rewards
    }

    /// <summary>
    /// Sorting tab in use; updateInfo switches on it to pick which tab handler to re-run.
    /// </summary>
    public enum RankingType
    {
        AllPlayer = 1,
        Country = 2,
        Friend = 3
    }

    public RankingPages curPage;
    /// <summary>
    /// When true, the sorting tabs open rewardPage and the toggle label offers the ranking title.
    /// When false, the tabs open rankingPage.
    /// </summary>
    bool toggleBtnIsShwoingRankingPage;
    public RankingType curSortingType;

    /// <summary>
    /// Start time of the last refresh, in DatabaseManager.now units. open treats a negative value
    /// as never refreshed.
    /// </summary>
    public long lastRefreshTime;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        menuDialogs = transform.parent.GetComponent<MenuDialogs>();

        rankStatusPage.initialize();
        rankingPage.initialize();
        rewardPage.initialize();

        // Button labels are localized once here from each button's Label child.
        statusTabBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "ranking", "status"));
        allPlayerTabBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "ranking", "allPlayer"));
        countryTabBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "ranking", "counter"));
        friendTabBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "friend"));
        refreshBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "refresh"));

        TextMeshEx infoContent = transform.Find("Info/ScrollField/Content/InfoIndex").GetComponent<TextMeshEx>();
        UIContent content = transform.Find("Info/ScrollField/Content").GetComponent<UIContent>();
        // The info text fills the localized rankingInfo format with the next weekly reset time,
        // converted by UILabel.getLocalTimeZone.
        infoContent.setText(string.Format(dbManager.localeString("dialogs", "rankingInfo"), UILabel.getLocalTimeZone(DatabaseManager.nextWeeklyResetTime, true)));
        // The content is at least as tall as the scroll field, so short text still fills the view.
        // Taller text uses its rendered height plus a 0.1 margin.
        if (infoContent.renderer.bounds.size.y < transform.Find("Info/ScrollField").GetComponent<UIScrollField>().height)
        {
            content.height = transform.Find("Info/ScrollField").GetComponent<UIScrollField>().height;
        }
        else
        {
            content.height = infoContent.renderer.bounds.size.y + 0.1f;
        }

        // Every button here listens for both tap and press-end, so one handler serves either
        // gesture.
        UIEventListener el = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        el.OnTapDelegateList += menuDialogs.exit.turnOn;
        el.OnPressEndDelegateList += menuDialogs.exit.turnOn;

        el = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        el.OnTapDelegateList += menuDialogs.back.turnOn;
        el.OnPressEndDelegateList += menuDialogs.back.turnOn;

        el = statusTabBtn.GetComponent<UIEventListener>();
        el.OnTapDelegateList += statusBtnPressed;
        el.OnPressEndDelegateList += statusBtnPressed;

        el = allPlayerTabBtn.GetComponent<UIEventListener>();
        el.OnTapDelegateList += allPlayerTabBtnPressed;
        el.OnPressEndDelegateList += allPlayerTabBtnPressed;

        el = countryTabBtn.GetComponent<UIEventListener>();
        el.OnTapDelegateList += countryTabBtnPressed;
        el.OnPressEndDelegateList += countryTabBtnPressed;

        el = refreshBtn.GetComponent<UIEventListener>();
        el.OnTapDelegateList += refreshBtnPressed;
        el.OnPressEndDelegateList += refreshBtnPressed;

        el = pageToggleBtn.GetComponent<UIEventListener>();
        el.OnTapDelegateList += togglePages;
        el.OnPressEndDelegateList += togglePages;

        el = infoBtn.GetComponent<UIEventListener>();
        el.OnTapDelegateList += infoBtnPressed;
        el.OnPressEndDelegateList += infoBtnPressed;

        el = infoDlg.GetComponent<UIEventListener>();
        el.OnTapDelegateList += UIEventListener.blockTapEvent;
        el.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
        el.OnDragStartDelegateList += UIEventListener.blockDragEvent;

        el = infoCloseBtn.GetComponent<UIEventListener>();
        el.OnTapDelegateList += infoCloseBtnPressed;
        el.OnPressEndDelegateList += infoCloseBtnPressed;

        // Starts hidden; open shows it.
        hide();
    }

    void Update()
    {
        if (isHiding())
        {
            return;
        }

        // Re-enables refresh once the cooldown has passed. For example, after a refresh at 100000
        // it returns once now exceeds 160000. The enabled check stops the call repeating every
        // frame.
        if (lastRefreshTime + manualRefreshDelay < DatabaseManager.now &&
            refreshBtn.enabled == false)
        {
            UIButton.enableLabeledButton(refreshBtn, refreshBtn.transform.Find("Label").GetComponent<UILabel>(), Color.white);
        }
    }

    public IEnumerator open(bool animated)
    {
        // Refreshes when never refreshed, when the data is older than autoRefreshDelay, or when
        // the clock hour has changed. Milliseconds times 10000 gives DateTime ticks of 100 ns, so
        // 10:59 and 11:00 count as different hours only a minute apart.
        if (lastRefreshTime < 0 || lastRefreshTime + autoRefreshDelay < DatabaseManager.now ||
            new DateTime(lastRefreshTime * 10000).Hour != new DateTime(DatabaseManager.now * 10000).Hour)
        {
            yield return StartCoroutine(refresh());
        }

        // Resets to the status tab before show, because show calls updateInfo, which dispatches on
        // these fields.
        curPage = RankingPages.status;
        curSortingType = RankingType.AllPlayer;
        toggleBtnIsShwoingRankingPage = false;

        show();

        if (animated)
        {
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);

            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
        // The rank level check runs only after the dialog is visible. A caller that yields on open
        // waits for it too.
        yield return StartCoroutine(SystemDialog.checkRankLevelDialog());
    }

    /// <summary>
    /// Re-applies the current view by calling the matching tab handler, which redoes all button
    /// states, the title and page visibility. The status path ignores curSortingType.
    /// </summary>
    void updateInfo()
    {
        if (curPage == RankingPages.status)
        {
            statusBtnPressed(gameObject);
        }
        else
        {
            switch (curSortingType)
            {
                case RankingType.AllPlayer:
                    allPlayerTabBtnPressed(gameObject);
                    break;
                case RankingType.Country:
                    countryTabBtnPressed(gameObject);
                    break;
                case RankingType.Friend:
                    countryTabBtnPressed(gameObject);
                    break;
            }
        }

        // The sorting-tab handlers already update the toggle label; this call also covers the
        // status path, which does not.
        updateToggleBtn();
    }

    /// <summary>
    /// While the reward view is active the label shows the ranking title key; otherwise it shows
    /// the pageToggleBtn key.
    /// </summary>
    void updateToggleBtn()
    {
        if (toggleBtnIsShwoingRankingPage)
        {
            pageToggleBtnLabel.setText(dbManager.localeString("dialogs", "ranking", "title"));
        }
        else
        {
            pageToggleBtnLabel.setText(dbManager.localeString("dialogs", "ranking", "pageToggleBtn"));
        }
    }

    /// <summary>
    /// Disables and tints the status tab to mark it current, and re-enables the sorting tabs in
    /// white. It clears the toggle flag so the next sorting tab opens the ranking view, not
    /// rewards. It also hides the toggle and friend buttons.
    /// </summary>
    public void statusBtnPressed(GameObject go)
    {
        UIButton.disableLabeledButton(statusTabBtn, statusTabBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.56f, 1f, 0.71f));
        UIButton.enableLabeledButton(allPlayerTabBtn, allPlayerTabBtn.transform.Find("Label").GetComponent<UILabel>(), Color.white);
        UIButton.enableLabeledButton(countryTabBtn, countryTabBtn.transform.Find("Label").GetComponent<UILabel>(), Color.white);

        curPage = RankingPages.status;
        toggleBtnIsShwoingRankingPage = false;

        title.setText(dbManager.localeString("dialogs", "ranking", "statusTitle"));

        friendTabBtn.hide();

        pageToggleBtn.hide();

        refreshBtn.show();

        rankStatusPage.show();
        rankingPage.hide();
        rewardPage.hide();
    }

    /// <summary>
    /// Selects the all-player tab. The toggle flag chooses the reward page, with refresh hidden, or
    /// the ranking page, with refresh shown. Both branches set curSortingType so a later updateInfo
    /// comes back here.
    /// </summary>
    public void allPlayerTabBtnPressed(GameObject go)
    {
        UIButton.enableLabeledButton(statusTabBtn, statusTabBtn.transform.Find("Label").GetComponent<UILabel>(), Color.white);
        UIButton.disableLabeledButton(allPlayerTabBtn, allPlayerTabBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.56f, 1f, 0.71f));
        UIButton.enableLabeledButton(countryTabBtn, countryTabBtn.transform.Find("Label").GetComponent<UILabel>(), Color.white);

        friendTabBtn.hide();

        if (toggleBtnIsShwoingRankingPage)
        {
            curPage = RankingPages.rewards;
            curSortingType = RankingType.AllPlayer;

            title.setText(dbManager.localeString("dialogs", "ranking", "RankingReward"));

            pageToggleBtn.show();
            refreshBtn.hide();

            rankingPage.hide();
            rewardPage.show();
            rankStatusPage.hide();
        }
        else
        {
            curPage = RankingPages.ranking;
            curSortingType = RankingType.AllPlayer;

            title.setText(dbManager.localeString("dialogs", "ranking", "title"));

            pageToggleBtn.show();
            refreshBtn.show();

            rankingPage.show();
            rewardPage.hide();
            rankStatusPage.hide();
        }

        updateToggleBtn();
    }

    /// <summary>
    /// Same layout as allPlayerTabBtnPressed, but highlights the country tab and sets
    /// curSortingType to Country.
    /// </summary>
    public void countryTabBtnPressed(GameObject go)
    {
        UIButton.enableLabeledButton(statusTabBtn, statusTabBtn.transform.Find("Label").GetComponent<UILabel>(), Color.white);
        UIButton.enableLabeledButton(allPlayerTabBtn, allPlayerTabBtn.transform.Find("Label").GetComponent<UILabel>(), Color.white);
        UIButton.disableLabeledButton(countryTabBtn, countryTabBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.56f, 1f, 0.71f));

        friendTabBtn.hide();

        if (toggleBtnIsShwoingRankingPage)
        {
            curPage = RankingPages.rewards;
            curSortingType = RankingType.Country;

            title.setText(dbManager.localeString("dialogs", "ranking", "RankingReward"));

            pageToggleBtn.show();
            refreshBtn.hide();

            rankingPage.hide();
            rewardPage.show();
            rankStatusPage.hide();
        }
        else
        {
            curPage = RankingPages.ranking;
            curSortingType = RankingType.Country;

            title.setText(dbManager.localeString("dialogs", "ranking", "title"));

            pageToggleBtn.show();
            refreshBtn.show();

            rankingPage.show();
            rewardPage.hide();

            rankStatusPage.hide();
        }

        updateToggleBtn();
    }

    /// <summary>
    /// Highlights the friend tab, enables the other three and shows rankingPage with the toggle
    /// hidden. The reward view cannot be reached from this state, and the toggle flag is left
    /// unchanged.
    /// </summary>
    public void friendTabBtnPressed(GameObject go)
    {
        UIButton.enableLabeledButton(statusTabBtn, statusTabBtn.transform.Find("Label").GetComponent<UILabel>(), Color.white);
        UIButton.enableLabeledButton(allPlayerTabBtn, allPlayerTabBtn.transform.Find("Label").GetComponent<UILabel>(), Color.white);
        UIButton.enableLabeledButton(countryTabBtn, countryTabBtn.transform.Find("Label").GetComponent<UILabel>(), Color.white);

        UIButton.disableLabeledButton(friendTabBtn, friendTabBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.56f, 1f, 0.71f));

        curPage = RankingPages.ranking;
        curSortingType = RankingType.Friend;

        title.setText(dbManager.localeString("dialogs", "ranking", "title"));

        friendTabBtn.show();

        pageToggleBtn.hide();

        refreshBtn.show();

        rankStatusPage.hide();
        rankingPage.show();
        rewardPage.hide();
    }

    /// <summary>
    /// Flips between the ranking and reward views; updateInfo then re-runs the current tab's
    /// handler to apply the change.
    /// </summary>
    public void togglePages(GameObject go)
    {
        toggleBtnIsShwoingRankingPage = !toggleBtnIsShwoingRankingPage;

        updateInfo();
    }

    public void refreshBtnPressed(GameObject go)
    {
        // Stopping by name first makes a second press restart the sequence instead of running two
        // copies. Unity's StopCoroutine by string only stops coroutines started by string, so both
        // calls use the name.
        StopCoroutine("manualRefresh");
        StartCoroutine("manualRefresh");
    }

    /// <summary>
    /// Fetches new data, then re-applies the current view so the pages show it, then runs the rank
    /// level check.
    /// </summary>
    IEnumerator manualRefresh()
    {
        yield return StartCoroutine(refresh());
        updateInfo();
        yield return StartCoroutine(SystemDialog.checkRankLevelDialog());
    }

    IEnumerator refresh()
    {
        // Stamped before the requests, so the refresh cooldown counts from the start of the fetch,
        // not its end.
        lastRefreshTime = DatabaseManager.now;

        // Greyed out here; Update re-enables it when the cooldown ends.
        UIButton.disableLabeledButton(refreshBtn, refreshBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f, 1.0f));

        // The connecting splash covers three requests run in sequence: rank info, then ranking
        // lists 1 and 2.
        SystemDialog.showConnectingSplash();
        yield return StartCoroutine(dbManager.readRankInfo());
        yield return StartCoroutine(dbManager.getRankingList(1));
        yield return StartCoroutine(dbManager.getRankingList(2));
        SystemDialog.hideConnectingSplash();
    }

    public void infoBtnPressed(GameObject go)
    {
        infoDlg.show();
    }

    public void infoCloseBtnPressed(GameObject go)
    {
        infoDlg.hide();
    }

    public void goToMarketBtnPressed(GameObject go)
    {
        menuDialogs.goToMarket.turnOn();
    }

    public void close()
    {
        hide();
    }

    /// <summary>
    /// Switches the status bar to the summon point field and rebuilds the layout before base.show
    /// makes the dialog visible.
    /// </summary>
    public override void show()
    {
        WindowManager.getRuntime().statusBar.setField(DatabaseManager.ItemType.summonPoint);
        updateInfo();
        base.show();
    }

    /// <summary>
    /// Hides every child element explicitly and restores the friendly point status bar field before
    /// base.hide.
    /// </summary>
    public override void hide()
    {
        WindowManager.getRuntime().statusBar.setField(DatabaseManager.ItemType.friendlyPoint);
        friendTabBtn.hide();
        pageToggleBtn.hide();
        refreshBtn.hide();
        rankStatusPage.hide();
        rankingPage.hide();
        rewardPage.hide();
        infoDlg.hide();
        base.hide();
    }
}
