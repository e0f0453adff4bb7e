/// <summary>
/// Covers the case where the raid shield and the rank shield are both running, each ending at its
/// last defence time plus its configured duration. isMatching computes both end times and OnExecute
/// counts down to them, so a fresh isMatching call is what keeps the countdowns correct. OnEnter
/// shows both countdown labels and the double shield sprite, and OnExit hides both labels again.
/// </summary>
public class DoubleProtection:ProtectionState
{
    private long raidEndTime;
    private long rankEndTime;

    private TextMeshEx raidCountDown;
    private TextMeshEx rankCountDown;

    public DoubleProtection(StatusBar statusBar, DatabaseManager dbManager)
        :base(statusBar, dbManager)
    {

        id = ProtectionStateID.DoubleProtection;
        raidCountDown = statusBar.raidTribalShieldCountdown.GetComponent<TextMeshEx>();
        rankCountDown = statusBar.rankTribalShieldCountdown.GetComponent<TextMeshEx>();
    }

    public override bool isMatching()
    {
        raidEndTime = dbManager.tribeInfo.lastRaidDefTime + dbManager.pvpRaidProtectionDuration;
        rankEndTime = dbManager.tribeInfo.lastRankDefTime + dbManager.pvpRankProtectionDuration;
        // Both ends must be in the future; if only one is, this state does not match.
        return raidEndTime > DatabaseManager.now && rankEndTime > DatabaseManager.now;

    }

    public override void OnEnter()
    {
        base.OnEnter();
        statusBar.raidTribalShieldCountdown.show();
        statusBar.rankTribalShieldCountdown.show();
        statusBar.tribalShield.sprite = statusBar.doubleShieldBG;
    }

    public override void OnExecute()
    {
        raidCountDown.setText(UILabel.getTimeLeftString(raidEndTime - DatabaseManager.now));
        rankCountDown.setText(UILabel.getTimeLeftString(rankEndTime - DatabaseManager.now));

        des = string.Empty;
        // Reuses the text just written to the label, so the description and the countdown show the
        // same string.
        des += dbManager.localeString("dialogs", "raidProtection", "tag") + "  " + raidCountDown.text;
        des += "<p>";
        des += dbManager.localeString("dialogs", "rankProtection", "tag") + "  " + rankCountDown.text;

		protectionDes.setText(des);

    }

    public override void OnExit()
    {

        statusBar.raidTribalShieldCountdown.hide();
        statusBar.rankTribalShieldCountdown.hide();

    }
}
