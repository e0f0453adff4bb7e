
/// <summary>
/// Treats the tribe as shielded while any blessing whose settings mark it as a protection effect
/// still has time left, tracking the latest of those end times. isMatching fills endTime, and
/// OnExecute counts down to it, so isMatching must run before OnExecute for the countdown to be
/// current. OnEnter swaps in the blessing shield sprite and shows the countdown. OnExecute rewrites
/// the countdown and a description that also lists any raid or rank shield still running. OnExit
/// hides the countdown.
/// </summary>
public class AnkyProtection:ProtectionState
{
    long endTime;
    TextMeshEx countDown;
    public AnkyProtection(StatusBar statusBar, DatabaseManager dbManager)
        :base(statusBar, dbManager)
    {
        id = ProtectionStateID.AnkyProtection;   
        countDown =  statusBar.ankyTribalShieldCountdown.GetComponent<TextMeshEx>();
    }

    public override bool isMatching()
    {
        // Reset first, so an end time from an earlier check cannot keep this state matching after
        // its blessing is gone.
        endTime = 0;

        BlessingStaticInfoObject staticInfo;

        foreach (BlessingDynamicInfoObject u in dbManager.tribeInfo.blessings)
        {
            staticInfo = dbManager.blessingSettings[u.id];
            if (staticInfo.type == DatabaseManager.BlessingEffect.protection)
            {
                // Keeps the maximum: blessings ending at 500 and 800 leave endTime at 800.
                if (u.endTime > endTime)
                {
                    endTime = u.endTime;
                }
            }
        }
        return endTime > DatabaseManager.now;

    }

    public override void OnEnter()
    {
        base.OnEnter();
        statusBar.tribalShield.sprite = statusBar.ankyShieldBG;
        statusBar.ankyTribalShieldCountdown.show();
    }

    public override void OnExecute()
    {
        string time = UILabel.getTimeLeftString(endTime - DatabaseManager.now);
        countDown.setText(dbManager.localeString("dialogs", "tribalInProtection") + "  " + time);
		des = string.Empty;

        des += dbManager.localeString("dialogs", "ankyProtection", "tag") + "  " + time;
        des += "<p>";

        //show raid shield time;
        if (dbManager.tribeInfo.lastRaidDefTime + dbManager.pvpRaidProtectionDuration > DatabaseManager.now)
        {
            des += dbManager.localeString("dialogs", "raidProtection", "tag") + "  " + UILabel.getTimeLeftString(dbManager.tribeInfo.lastRaidDefTime + dbManager.pvpRaidProtectionDuration - DatabaseManager.now);
            des += "<p>";
        }

        //show rank shield time;
        if (dbManager.tribeInfo.lastRankDefTime + dbManager.pvpRankProtectionDuration > DatabaseManager.now)
        {
            des += dbManager.localeString("dialogs", "rankProtection", "tag") + "  " + UILabel.getTimeLeftString(dbManager.tribeInfo.lastRankDefTime + dbManager.pvpRankProtectionDuration - DatabaseManager.now);
        }

		protectionDes.setText(des);

    }

    public override void OnExit()
    {
        statusBar.ankyTribalShieldCountdown.hide();
    }


}
