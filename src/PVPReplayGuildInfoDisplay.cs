/*
 * Panel listing one guild's skill levels in a replay. When type is 1 it shows the offensive
 * guild's skills 13 to 17, and any other type shows the defence guild's skills 9 to 12. Each skill
 * gets a colour sprite and level text above level 0, or the black-and-white sprite and empty text
 * at 0, plus a localized description filled with that level's effect. Tapping the panel hides it,
 * and a missing manager, guild or name hides it as well.
 */
using UnityEngine;

public class PVPReplayGuildInfoDisplay : UIIcon
{
    public int type = 0;

    public SpriteRenderer atkIcon_01;
    public SpriteRenderer defIcon_01;
    public SpriteRenderer atkIcon_02;
    public SpriteRenderer defIcon_02;
    public SpriteRenderer redBallIcon;

    public UILabel atkLv_01;
    public UILabel defLv_01;
    public UILabel atkLv_02;
    public UILabel defLv_02;
    public UILabel redBallLv;

    public TextMeshEx atkDesc_01;
    public TextMeshEx defDesc_01;
    public TextMeshEx atkDesc_02;
    public TextMeshEx defDesc_02;
    public TextMeshEx redBallDesc;

    public UILabel guildLv;

    public Sprite houseAtkColor;
    public Sprite houseAtkBW;
    public Sprite houseDefColor;
    public Sprite houseDefBW;

    public Sprite towerAtkColor;
    public Sprite towerAtkBW;
    public Sprite towerDefColor;
    public Sprite towerDefBW;

    public Sprite dinoAtkColor;
    public Sprite dinoAtkBW;
    public Sprite dinoDefColor;
    public Sprite dinoDefBW;

    public Sprite soldierAtkColor;
    public Sprite soldierAtkBW;
    public Sprite soldierDefColor;
    public Sprite soldierDefBW;

    public Sprite redBallColor;
    public Sprite redBallBW;

    DatabaseManager dbManager;
    PVPGameManager pvpGameManager;
    GuildSummaryInfoObject targetGuild;


    protected override void Awake()
    {
        base.Awake();

        pvpGameManager = PVPGameManager.getRuntime();
        dbManager = DatabaseManager.getRuntime();

        UIEventListener e = GetComponent<UIEventListener>();

        e.OnPressEndDelegateList += hideDisplay;
        e.OnTapDelegateList += hideDisplay;

        setguild();
    }
    /// <summary>
    /// type is read when this runs, so changing it needs another call to refresh the panel.
    /// </summary>
    public void setguild()
    {
        if(type == 1)
        {
            targetGuild = pvpGameManager.pvpOffensiveGuildSummaryInfoObject;
            updateInfoForOffensive();
        }
        else
        {
            targetGuild = pvpGameManager.pvpDefenceGuildSummaryInfoObject;
            updateInfoForDeffense();
        }

    }

    public void hideDisplay(GameObject go)
    {
        hide();
    }

    void updateInfoForDeffense()
    {
        if (dbManager == null || targetGuild == null || string.IsNullOrEmpty(targetGuild.name))
        {
            hide();
            return;
        }
        guildLv.text = targetGuild.level.ToString();


        int infoType = 9;//建築屋人加成
        // skillInfo is indexed by skill id, and curLv also indexes the settings table, so a
        // level-0 row must exist for each skill.
        int curLv = targetGuild.skillInfo[infoType];
        if (curLv > 0)
        {
            atkIcon_01.sprite = houseAtkColor;
            atkLv_01.text = curLv.ToString();
        }
        else
        {
            atkIcon_01.sprite = houseAtkBW;
            atkLv_01.text = string.Empty;
        }
        // The localized short description is a format string whose {0} receives the effect; level
        // 3 of skill 9 reads skillInfo[9][3].effect.
        atkDesc_01.setText(string.Format(dbManager.localeString("guildSkills", "shortDesc", infoType.ToString()), dbManager.guildSettings.skillInfo[infoType][curLv].effect));

        infoType = 10;//建築屋防禦加成
        curLv = targetGuild.skillInfo[infoType];
        if (curLv > 0)
        {
            defIcon_01.sprite = houseDefColor;
            defLv_01.text = curLv.ToString();
        }
        else
        {
            defIcon_01.sprite = houseDefBW;
            defLv_01.text = string.Empty;
        }
        defDesc_01.setText(string.Format(dbManager.localeString("guildSkills", "shortDesc", infoType.ToString()), dbManager.guildSettings.skillInfo[infoType][curLv].effect));

        infoType = 11;//弩炮床增加
        curLv = targetGuild.skillInfo[infoType];
        if (curLv > 0)
        {
            atkIcon_02.sprite = towerAtkColor;
            atkLv_02.text = curLv.ToString();
        }
        else
        {
            atkIcon_02.sprite = towerAtkBW;
            atkLv_02.text = string.Empty;
        }
        atkDesc_02.setText(string.Format(dbManager.localeString("guildSkills", "shortDesc", infoType.ToString()), dbManager.guildSettings.skillInfo[infoType][curLv].effect));

        infoType = 12;//弩炮床防禦
        curLv = targetGuild.skillInfo[infoType];
        if (curLv > 0)
        {
            defIcon_02.sprite = towerDefColor;
            defLv_02.text = curLv.ToString();
        }
        else
        {
            defIcon_02.sprite = towerDefBW;
            defLv_02.text = string.Empty;
        }
        defDesc_02.setText(string.Format(dbManager.localeString("guildSkills", "shortDesc", infoType.ToString()), dbManager.guildSettings.skillInfo[infoType][curLv].effect));
    }

    void updateInfoForOffensive()
    {
        if (dbManager == null || targetGuild == null || string.IsNullOrEmpty(targetGuild.name))
        {
            hide();
            return;
        }
        guildLv.text = targetGuild.level.ToString();


        int infoType = 13;//恐龙攻击
        int curLv = targetGuild.skillInfo[infoType];
        if (curLv > 0)
        {
            atkIcon_01.sprite = dinoAtkColor;
            atkLv_01.text = curLv.ToString();
        }
        else
        {
            atkIcon_01.sprite = dinoAtkBW;
            atkLv_01.text = string.Empty;
        }
        atkDesc_01.setText(string.Format(dbManager.localeString("guildSkills", "shortDesc", infoType.ToString()), dbManager.guildSettings.skillInfo[infoType][curLv].effect));

        infoType = 14;//恐龙防禦
        curLv = targetGuild.skillInfo[infoType];
        if (curLv > 0)
        {
            defIcon_01.sprite = dinoDefColor;
            defLv_01.text = curLv.ToString();
        }
        else
        {
            defIcon_01.sprite = dinoDefBW;
            defLv_01.text = string.Empty;
        }
        defDesc_01.setText(string.Format(dbManager.localeString("guildSkills", "shortDesc", infoType.ToString()), dbManager.guildSettings.skillInfo[infoType][curLv].effect));

        infoType = 15;//士兵攻擊
        curLv = targetGuild.skillInfo[infoType];
        if (curLv > 0)
        {
            atkIcon_02.sprite = soldierAtkColor;
            atkLv_02.text = curLv.ToString();
        }
        else
        {
            atkIcon_02.sprite = soldierAtkBW;
            atkLv_02.text = string.Empty;
        }
        atkDesc_02.setText(string.Format(dbManager.localeString("guildSkills", "shortDesc", infoType.ToString()), dbManager.guildSettings.skillInfo[infoType][curLv].effect));

        infoType = 16;//士兵防禦
        curLv = targetGuild.skillInfo[infoType];
        if (curLv > 0)
        {
            defIcon_02.sprite = soldierDefColor;
            defLv_02.text = curLv.ToString();
        }
        else
        {
            defIcon_02.sprite = soldierDefBW;
            defLv_02.text = string.Empty;
        }
        defDesc_02.setText(string.Format(dbManager.localeString("guildSkills", "shortDesc", infoType.ToString()), dbManager.guildSettings.skillInfo[infoType][curLv].effect));

        // Only the offensive path writes the red ball widgets; the defence path leaves them
        // untouched.
        infoType = 17;//紅球
        curLv = targetGuild.skillInfo[infoType];
        if (curLv > 0)
        {
            redBallIcon.sprite = redBallColor;
            redBallLv.text = curLv.ToString();
        }
        else
        {
            redBallIcon.sprite = redBallBW;
            redBallLv.text = string.Empty;
        }
        redBallDesc.setText(string.Format(dbManager.localeString("guildSkills", "shortDesc", infoType.ToString()), dbManager.guildSettings.skillInfo[infoType][curLv].effect));
    }
}
