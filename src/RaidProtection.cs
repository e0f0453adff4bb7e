/// <summary>
/// Shows the raid shield, which lasts pvpRaidProtectionDuration past the tribe's last raid defence
/// time. isMatching stores the end time that OnExecute counts down to, and OnExecute writes the
/// time left both to the countdown label and into the description.
/// </summary>
public class RaidProtection: ProtectionState
{
    private long raidEndTime;
    private TextMeshEx countDown;

    public RaidProtection(StatusBar statusBar, DatabaseManager dbManager)
        :base(statusBar, dbManager)
    {
        id = ProtectionStateID.RaidProtection;
        countDown = statusBar.raidTribalShieldCountdown.GetComponent<TextMeshEx>();
    }

    public override bool isMatching()
    {

        // For example, lastRaidDefTime 1000 and a duration of 3600 give 4600, so the state matches
        // while now is below 4600.
        raidEndTime = dbManager.tribeInfo.lastRaidDefTime + dbManager.pvpRaidProtectionDuration;
        return raidEndTime > DatabaseManager.now;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        statusBar.tribalShield.sprite = statusBar.raidShieldBG;
        statusBar.raidTribalShieldCountdown.show();

    }

    public override void OnExecute()
    {
        countDown.setText(UILabel.getTimeLeftString(raidEndTime - DatabaseManager.now));

        des = string.Empty;
        des += dbManager.localeString("dialogs", "raidProtection", "tag") + "  " + countDown.text;
		protectionDes.setText(des);
    }

    public override void OnExit()
    {
        
        statusBar.raidTribalShieldCountdown.hide();

    }
}
