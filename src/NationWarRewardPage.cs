/*
 * Shows the ranking rewards that match one nation's current standing. On the player's own side it
 * also fills the shared player row with the player's standing and points. The country comes from
 * the parent NationWarRankingDialog. Both the list and the row are rebuilt on every show from the
 * settings and status held by DatabaseManager.
 */
using UnityEngine;

public class NationWarRewardPage : UIIcon
{
    private DatabaseManager dbManager;
    private NationWarRankingDialog nationWarRankingDialog;

    /// <summary>
    /// Set by initialize to the dialog's shared player row, or to null for the other-country page.
    /// </summary>
    [ReadOnly] public RankingDisplay playerRankingDisplay;

    private NationWarRewardScrollAdder nationWarRewardScrollAdder;

    public void initialize ( RankingDisplay playerRankingDisplay )
    {
        dbManager = DatabaseManager.getRuntime ();
        // The page must be a direct child of NationWarRankingDialog, whose countryID picks the
        // nation.
        nationWarRankingDialog = transform.parent.GetComponent<NationWarRankingDialog> ();
        this.playerRankingDisplay = playerRankingDisplay;

        nationWarRewardScrollAdder = transform.Find ( "ScrollField" ).GetComponent<NationWarRewardScrollAdder> ();
        nationWarRewardScrollAdder.initializingAdder ();
    }

    private void updateInfo ()
    {
        // The nation's standing is used directly as an index into the reward table, so each
        // standing value must be a valid index. For example, countryID 1 with nationStandings[1]
        // equal to 2 shows rewards[2].
        nationWarRewardScrollAdder.setRewardList ( dbManager.nationWarSettings.rewards [ dbManager.nationWarStatus.nationStandings [ nationWarRankingDialog.countryID ] ] );

        // The other-country page skips the player row, which the dialog also hides on that side.
        if ( playerRankingDisplay != null ) {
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

    public override void show ()
    {
        updateInfo ();

        base.show ();
    }
}
