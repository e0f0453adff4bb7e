/*
 * Shows one country's ranking list in a scroll field. On the player's own side it also shows a row
 * with the player's current standing and points. Each show rebuilds the list from the cached
 * ranking lists held by DatabaseManager, indexed by the parent dialog's countryID. The refresh
 * button refetches the lists and then rebuilds. It then stays disabled and greyed for refreshDelay
 * seconds of visible time, while Update counts the delay down and restores it.
 */
using System.Collections;
using UnityEngine;

public class NationWarRankingPage : UIIcon
{
    /// <summary>
    /// This is in seconds, because Update subtracts Time.deltaTime from the timer.
    /// </summary>
    private const float refreshDelay = 10f;

    private DatabaseManager dbManager;
    private NationWarRankingDialog nationWarRankingDialog;
    private RankingDisplay playerRankingDisplay;

    private UIButton refreshButton;
    private RankingDialogScrollAdder nationWarRankingScrollAdder;

    private float refreshTimer = 0;

    public void initialize ( RankingDisplay playerRankingDisplay )
    {
        dbManager = DatabaseManager.getRuntime ();
        // The page must be a direct child of NationWarRankingDialog, whose countryID selects which
        // list is shown.
        nationWarRankingDialog = transform.parent.GetComponent<NationWarRankingDialog> ();
        this.playerRankingDisplay = playerRankingDisplay;

        refreshButton = transform.Find ( "RefreshButton" ).GetComponent<UIButton> ();
        nationWarRankingScrollAdder = transform.Find ( "ScrollField" ).GetComponent<RankingDialogScrollAdder> ();
        nationWarRankingScrollAdder.initializingAdder ();

        refreshButton.transform.Find ( "Label" ).GetComponent<TextMeshEx> ().setText ( dbManager.localeString ( "dialogs", "friendList", "refresh" ) );

        UIEventListener refreshEvent = refreshButton.GetComponent<UIEventListener> ();
        refreshEvent.OnTapDelegateList += refreshButtonPress;
        refreshEvent.OnPressEndDelegateList += refreshButtonPress;
    }

    private void Update ()
    {
        // The countdown only runs while the page is visible, so hiding the page pauses the
        // cooldown. Once it reaches zero, the button is re-enabled and its label set white on
        // every frame.
        if ( !isHiding () ) {
            if ( refreshTimer > 0 ) {
                refreshTimer -= Time.deltaTime;
            }
            else {
                refreshButton.enabled = true;
                refreshButton.transform.Find ( "Label" ).GetComponent<UILabel> ().color = new Color ( 1, 1, 1, 1 );
            }
        }
    }

    private void updateInfo ()
    {
        nationWarRankingScrollAdder.setRankingList ( dbManager.nationWarRankingList [ nationWarRankingDialog.countryID ] );

        // This is null on the other-country page, where no player row is drawn.
        if ( playerRankingDisplay != null ) {
            // The player's row mixes account data from userInfo with standings and rankingPoints
            // from nationWarStatus. Results applied locally by the scene manager therefore show up
            // without a refetch.
            RankingInfoObject playerInfo = new RankingInfoObject ( dbManager.userInfo.memberId,
                                                                   dbManager.userInfo.name,
                                                                   dbManager.userInfo.countryName,
                                                                   string.Empty,
                                                                   string.Empty,
                                                                   dbManager.userInfo.tribalLevel,
                                                                   dbManager.userInfo.country,
                                                                   dbManager.userInfo.totemId,
                                                                   dbManager.nationWarStatus.standings,
                                                                   dbManager.nationWarStatus.rankingPoints,
                                                                   true,
                                                                   dbManager.userInfo.fbImageURL,
                                                                   dbManager.userInfo.fbId,
                                                                   dbManager.userInfo.fbName );

            playerRankingDisplay.setItem ( playerInfo, false );
        }
    }

    public void refreshButtonPress ( GameObject go )
    {
        // The cooldown starts at press time, so the ten seconds overlap the fetch itself.
        refreshTimer = refreshDelay;
        refreshButton.enabled = false;
        refreshButton.transform.Find ( "Label" ).GetComponent<UILabel> ().color = new Color ( 0.5f, 0.5f, 0.5f, 1f );

        StartCoroutine ( refreshButtonPressAnim () );
    }

    private IEnumerator refreshButtonPressAnim ()
    {
        SystemDialog.showConnectingSplash ( 0.1f );

        yield return StartCoroutine ( dbManager.getNationWarRankingList () );

        SystemDialog.hideConnectingSplash ();

        // The rebuild runs after the splash is hidden, using the freshly fetched lists.
        updateInfo ();
    }

    public override void show ()
    {
        updateInfo ();

        base.show ();
    }
}
