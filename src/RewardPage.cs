/*
 * Reward page that must sit under a RankingDialog parent and show reward tiers for its current
 * sorting type. initialize prepares the scroll adder and the player's display. Each show passes
 * the type to the scroll adder and element 0 of the matching ranking list to the player's display,
 * then shows the page.
 */
using UnityEngine;

public class RewardPage : UIIcon {

    DatabaseManager dbManager;
    RankingDialog rankingDialog;

    public RankingRewardScrollAdder rankingRewardScrollAdder;
    public RankingDisplay playerRankingDisplay;

    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        rankingDialog = transform.parent.GetComponent<RankingDialog>();

        rankingRewardScrollAdder.initializingAdder();
        playerRankingDisplay.initialize();
    }

    private void updateInfo()
    {
        // Only AllPlayer and Country are handled here; any other type leaves the page as it was
        // last filled.
        switch (rankingDialog.curSortingType)
        {
            case RankingDialog.RankingType.AllPlayer:
                rankingRewardScrollAdder.setRankingType(RankingDialog.RankingType.AllPlayer);
                playerRankingDisplay.setItem(dbManager.allPlayerRankingList[0], false);
                break;
            case RankingDialog.RankingType.Country:
                rankingRewardScrollAdder.setRankingType(RankingDialog.RankingType.Country);
                playerRankingDisplay.setItem(dbManager.countryRankingList[0], false);
                break;
        }
    }

    public override void show()
    {
        updateInfo();
        base.show();
    }
}
