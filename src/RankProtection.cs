/// <summary>
/// Shows the rank shield, which lasts pvpRankProtectionDuration past the tribe's last rank defence
/// time. isMatching stores the end time that OnExecute counts down to, and OnExecute writes the
/// time left both to the countdown label and into the description.
/// </summary>
public class RankProtection:ProtectionState
{
    private long rankEndTime;
    private TextMeshEx countDown;

    public RankProtection(StatusBar statusBar, DatabaseManager dbManager)
        :base(statusBar, dbManager)
    {
        id = ProtectionStateID.RankProtection;
        countDown = statusBar.rankTribalShieldCountdown.GetComponent<TextMeshEx>();
    }

    public override bool isMatching()
    {

        // Recomputed on each check, so a newer rank defence time moves the end forward.
        rankEndTime = dbManager.tribeInfo.lastRankDefTime + dbManager.pvpRankProtectionDuration;
        return rankEndTime > DatabaseManager.now;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        statusBar.tribalShield.sprite = statusBar.rankShieldBG;
        statusBar.rankTribalShieldCountdown.show();
    }

    public override void OnExecute()
    {
        countDown.setText(UILabel.getTimeLeftString(rankEndTime - DatabaseManager.now));

        des = string.Empty;
        // Built from the label's text, so the description repeats the countdown exactly.
        des += dbManager.localeString("dialogs", "rankProtection", "tag") + "  " + countDown.text;
		protectionDes.setText(des);

    }

    public override void OnExit()
    {
        
        statusBar.rankTribalShieldCountdown.hide();
    }
}
