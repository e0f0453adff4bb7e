/*
 * Replay-only button that opens the guild info panel for one side: type 1 reads the offensive
 * guild summary and any other value reads the defence summary. It is hidden outside replay mode or
 * when that guild's name is empty, and the panel itself always starts hidden.
 */
using UnityEngine;

public class PVPReplayGuildInfoBtn : UIButton
{
    public int type = 0;
    public UIIcon guildInfo;
    GuildSummaryInfoObject guildSummaryInfo;

    protected override void Awake()
    {
        base.Awake();

        PVPGameManager pvpGameManager = PVPGameManager.getRuntime();
        DatabaseManager dbManager = DatabaseManager.getRuntime();


        if (dbManager.pvpSetInfoObject.pvpMode != PvpModeSet.replay)
        {
            hide();
        }
        else
        {
            // type is read once here in Awake, so it must already be set on the object.
            guildSummaryInfo = type == 1 ? pvpGameManager.pvpOffensiveGuildSummaryInfoObject : pvpGameManager.pvpDefenceGuildSummaryInfoObject;

            if (guildSummaryInfo.name.Equals(string.Empty))
            {
                hide();
            }
            else
            {
                show();
            }
        }

        guildInfo.hide();

        UIEventListener e = GetComponent<UIEventListener>();

        e.OnPressEndDelegateList += showGuildInfo;
        e.OnTapDelegateList += showGuildInfo;
    }

    public void showGuildInfo(GameObject go)
    {
        // The name is checked again so an empty guild never opens the panel.
        if (!guildSummaryInfo.name.Equals(string.Empty))
        {
            guildInfo.show();
        }
    }
}
