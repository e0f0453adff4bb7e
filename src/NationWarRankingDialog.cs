/*
 * Runs a four-page dialog that shows either nation war rankings or ranking rewards for one
 * country. When that country is the player's own, the self variants are used, which also show the
 * player's row and the self tab. open picks the country and starts on a reward page. show then
 * goes through updateInfo to the page named by curPage. The toggle button flips between ranking
 * and reward pages on the same side. Back returns from rankings to rewards, or otherwise leaves
 * through the parent dialog set. Ranking pages first refetch the lists when none are loaded or the
 * cached copy is older than refreshTimeout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NationWarRankingDialog : UIDialog
{
    /// <summary>
    /// Names which of the four child pages is visible. The self or other side is fixed for each
    /// open by isSelf, and togglePages only moves between ranking and rewards.
    /// </summary>
    private enum RankingPages
    {
        selfRanking,
        otherRanking,
        selfRewards,
        otherRewards
    }

    /// <summary>
    /// Compared against DatabaseManager.now: once this much has passed since lastRefreshTime,
    /// opening a ranking page refetches the lists.
    /// </summary>
    private const long refreshTimeout = 150000;

    private DatabaseManager dbManager;
    private NationWarDialogs nationWarDialogs;

    private TextMeshEx title;
    private TextMeshEx pageToggleBtnLabel;
    private NationWarRankingPage selfRankingPage;
    private NationWarRankingPage otherRankingPage;
    private NationWarRewardPage selfRewardPage;
    private NationWarRewardPage otherRewardPage;
    private UIIcon selfTabArea;
    private UIIcon otherTabArea;

    private RankingDisplay playerRankingDisplay;

    [ReadOnly] public int countryID = 0;
    [ReadOnly] public bool isSelf = false;

    private RankingPages curPage;

    /// <summary>
    /// Static, so one refresh time is shared by every instance and kept between opens. Starting at
    /// -1, any now above 149999 triggers a fetch.
    /// </summary>
    private static long lastRefreshTime = -1;

    public override void initialize ()
    {
        dbManager = DatabaseManager.getRuntime ();
        nationWarDialogs = transform.parent.GetComponent<NationWarDialogs> ();

        title = transform.Find ( "Title" ).GetComponent<TextMeshEx> ();

        playerRankingDisplay = transform.Find ( "PlayerRankingDisplay" ).GetComponent<RankingDisplay> ();
        // The shared player row goes only to the self pages. The other pages get null and skip
        // filling it.
        playerRankingDisplay.initialize ();

        selfRankingPage = transform.Find ( "SelfRankingPage" ).GetComponent<NationWarRankingPage> ();
        selfRankingPage.initialize ( playerRankingDisplay );

        otherRankingPage = transform.Find ( "OtherRankingPage" ).GetComponent<NationWarRankingPage> ();
        otherRankingPage.initialize ( null );

        selfRewardPage = transform.Find ( "SelfRewardPage" ).GetComponent<NationWarRewardPage> ();
        selfRewardPage.initialize ( playerRankingDisplay );

        otherRewardPage = transform.Find ( "OtherRewardPage" ).GetComponent<NationWarRewardPage> ();
        otherRewardPage.initialize ( null );

        selfTabArea = transform.Find ( "SelfTabArea" ).GetComponent<UIIcon> ();
        otherTabArea = transform.Find ( "OtherTabArea" ).GetComponent<UIIcon> ();

        pageToggleBtnLabel = transform.Find ( "ShowRewardBtn/Label" ).GetComponent<TextMeshEx> ();

        UIEventListener closeBtn = transform.Find ( "ButtonCancel" ).GetComponent<UIEventListener> ();
        closeBtn.OnTapDelegateList += nationWarDialogs.exit.turnOn;
        closeBtn.OnPressEndDelegateList += nationWarDialogs.exit.turnOn;

        UIEventListener backBtn = transform.Find ( "ButtonBack" ).GetComponent<UIEventListener> ();
        backBtn.OnTapDelegateList += backBtnPress;
        backBtn.OnPressEndDelegateList += backBtnPress;

        UIEventListener changePageBtn = transform.Find ( "ShowRewardBtn" ).GetComponent<UIEventListener> ();
        changePageBtn.OnTapDelegateList += togglePages;
        changePageBtn.OnPressEndDelegateList += togglePages;

        hide ();
    }

    public void open ( bool animated, int countryID )
    {
        this.countryID = countryID;
        // tribeInfo.country is one-based while countryID is a zero-based index. For a tribe in
        // country 2, isSelf is true only when countryID is 1.
        isSelf = ( countryID == dbManager.tribeInfo.country - 1 );

        if ( isSelf ) {
            curPage = RankingPages.selfRewards;
        }
        else {
            curPage = RankingPages.otherRewards;
        }

        // show runs updateInfo before making the dialog visible, so the page chosen above is set
        // up first.
        show ();

        if ( animated ) {
            gameObject.AddComponent<BouncyEffect> ().begin ( 0.4f, 1.5f, 1.5f, 0.05f, -0.1f );
            SFXspeaker.play ( gameObject, "SE_Fuse", 0.5f );
        }
    }

    private void updateInfo ()
    {
        switch ( curPage ) {
        case RankingPages.selfRanking:
            showSelfRankingPage ();
            break;

        case RankingPages.otherRanking:
            showOtherRankingPage ();
            break;

        case RankingPages.selfRewards:
            showSelfRewardPage ();
            break;

        case RankingPages.otherRewards:
            showOtherRewardPage ();
            break;
        }
    }

    private void showSelfRankingPage ()
    {
        StartCoroutine ( showSelfRankingPageAnim () );
    }

    private IEnumerator showSelfRankingPageAnim ()
    {
        // curPage is set before the fetch wait, so togglePages pressed during the fetch already
        // treats the dialog as being on the ranking page.
        curPage = RankingPages.selfRanking;

        // Refetches when the list at index 0 is empty or more than refreshTimeout has passed. For
        // example, a last fetch at 1000000 and now at 1150001 fetches again.
        if ( dbManager.nationWarRankingList [ 0 ].Count == 0
             || DatabaseManager.now > lastRefreshTime + refreshTimeout ) {

            SystemDialog.showConnectingSplash ( 0.1f );
            yield return StartCoroutine ( dbManager.getNationWarRankingList () );
            // The time is stamped after the fetch completes, so the timeout counts from when the
            // data arrived.
            lastRefreshTime = DatabaseManager.now;
            SystemDialog.hideConnectingSplash ();
        }

        // Ranking pages use the ranking title and the pageToggleBtn label. Reward pages use the
        // reward title and put the ranking title on the button.
        title.setText ( dbManager.localeString ( "dialogs", "nationWarRanking", "title" ) );
        pageToggleBtnLabel.setText ( dbManager.localeString ( "dialogs", "ranking", "pageToggleBtn" ) );

        selfRankingPage.show ();
        otherRankingPage.hide ();
        selfRewardPage.hide ();
        otherRewardPage.hide ();

        selfTabArea.show ();
        otherTabArea.hide ();
        playerRankingDisplay.show ();
    }

    private void showOtherRankingPage ()
    {
        StartCoroutine ( showOtherRankingPageAnim () );
    }

    private IEnumerator showOtherRankingPageAnim ()
    {
        curPage = RankingPages.otherRanking;

        // Uses the same fetch rule as the self ranking page, but this side hides the player row
        // and the self tab.
        if ( dbManager.nationWarRankingList [ 0 ].Count == 0
             || DatabaseManager.now > lastRefreshTime + refreshTimeout ) {

            SystemDialog.showConnectingSplash ( 0.1f );
            yield return StartCoroutine ( dbManager.getNationWarRankingList () );
            lastRefreshTime = DatabaseManager.now;
            SystemDialog.hideConnectingSplash ();
        }

        title.setText ( dbManager.localeString ( "dialogs", "nationWarRanking", "title" ) );
        pageToggleBtnLabel.setText ( dbManager.localeString ( "dialogs", "ranking", "pageToggleBtn" ) );

        selfRankingPage.hide ();
        otherRankingPage.show ();
        selfRewardPage.hide ();
        otherRewardPage.hide ();

        selfTabArea.hide ();
        otherTabArea.show ();
        playerRankingDisplay.hide ();
    }

    private void showSelfRewardPage ()
    {
        // Reward pages need no fetch, so they switch at once without a coroutine.
        curPage = RankingPages.selfRewards;

        title.setText ( dbManager.localeString ( "dialogs", "nationWarRanking", "RankingReward" ) );
        pageToggleBtnLabel.setText ( dbManager.localeString ( "dialogs", "ranking", "title" ) );

        selfRankingPage.hide ();
        otherRankingPage.hide ();
        selfRewardPage.show ();
        otherRewardPage.hide ();

        selfTabArea.show ();
        otherTabArea.hide ();
        playerRankingDisplay.show ();
    }

    private void showOtherRewardPage ()
    {
        curPage = RankingPages.otherRewards;

        title.setText ( dbManager.localeString ( "dialogs", "nationWarRanking", "RankingReward" ) );
        pageToggleBtnLabel.setText ( dbManager.localeString ( "dialogs", "ranking", "title" ) );

        selfRankingPage.hide ();
        otherRankingPage.hide ();
        selfRewardPage.hide ();
        otherRewardPage.show ();

        selfTabArea.hide ();
        otherTabArea.show ();
        playerRankingDisplay.hide ();
    }

    public void togglePages ( GameObject go )
    {
        // The side comes from isSelf rather than the current page, so toggling never crosses
        // between self and other pages.
        if ( curPage == RankingPages.selfRanking || curPage == RankingPages.otherRanking ) {
            if ( isSelf ) {
                curPage = RankingPages.selfRewards;
            }
            else {
                curPage = RankingPages.otherRewards;
            }
        }
        else {
            if ( isSelf ) {
                curPage = RankingPages.selfRanking;
            }
            else {
                curPage = RankingPages.otherRanking;
            }
        }

        updateInfo ();
    }

    public void backBtnPress ( GameObject go )
    {
        // On a ranking page, back acts like the toggle and returns to rewards. On a reward page it
        // fires the parent's back trigger.
        if ( curPage == RankingPages.selfRanking || curPage == RankingPages.otherRanking ) {
            togglePages ( go );
        }
        else {
            nationWarDialogs.back.turnOn ();
        }
    }

    public void close ()
    {
        hide ();
    }

    public override void show ()
    {
        updateInfo ();
        base.show ();
    }

    public override void hide ()
    {
        // Hides every page, both tabs and the player row, whatever curPage is, before hiding the
        // dialog itself.
        selfRankingPage.hide ();
        otherRankingPage.hide ();
        selfRewardPage.hide ();
        otherRewardPage.hide ();

        selfTabArea.hide ();
        otherTabArea.hide ();
        playerRankingDisplay.hide ();

        base.hide ();
    }
}
