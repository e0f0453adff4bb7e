/*
 * Ranking list page that must sit directly under a RankingDialog, whose current sorting type
 * decides which list is shown. initialize prepares the scroll adder and the player's own display.
 * Each show first refreshes both from the matching database ranking list, then shows the page.
 */
using UnityEngine;

public class RankingPage : UIIcon
{
    DatabaseManager dbManager;
    RankingDialog rankingDialog;

    public RankingDialogScrollAdder rankingDialogScrollAdder;
    public RankingDisplay playerRankingDisplay;

    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        rankingDialog = transform.parent.GetComponent<RankingDialog>();

        rankingDialogScrollAdder.initializingAdder();
        playerRankingDisplay.initialize();
    }

    private void updateInfo()
    {
        // Any sorting type not listed here leaves both displays with their previous contents.
        switch (rankingDialog.curSortingType)
        {
            case RankingDialog.RankingType.AllPlayer:
                rankingDialogScrollAdder.setRankingList(dbManager.allPlayerRankingList);
                // Element 0 of each list goes to the player's display, so each list must hold at
                // least one entry.
                playerRankingDisplay.setItem(dbManager.allPlayerRankingList[0], false);
                break;
            case RankingDialog.RankingType.Country:
                rankingDialogScrollAdder.setRankingList(dbManager.countryRankingList);
                playerRankingDisplay.setItem(dbManager.countryRankingList[0], false);
                break;
            case RankingDialog.RankingType.Friend:
                rankingDialogScrollAdder.setRankingList(dbManager.friendsRankingList);
                playerRankingDisplay.setItem(dbManager.friendsRankingList[0], false);
                break;
        }
    }

    public override void show()
    {
        // The data is refreshed before base.show so the page never appears with outdated rows.
        updateInfo();
        base.show();
    }
}
