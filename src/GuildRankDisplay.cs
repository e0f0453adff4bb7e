/*
 * One row of the guild leaderboard, showing a guild's name, initials, level, total skill level,
 * population against its cap, and a rank with a medal sprite. GuildRankScrollAdder calls
 * initialize once per instance, then calls setGuildRecommandDisplay with the entry and its
 * zero-based index to fill the row. Tapping the bulletin button blurs the camera and shows a
 * bulletin panel with the guild's name and outer bulletin, placed just under the scroll field's
 * parent. Tapping the panel hides it and removes the filter.
 */
using UnityEngine;

public class GuildRankDisplay : UIIcon
{
    #region API

    private DatabaseManager dbManager;
    private TextMeshEx guildName;
    private TextMeshEx guildShortName;
    private UILabel guildLevel;
    private UILabel guildTotalLV;
    private UILabel guildPopulation;

    private UIIcon iconCup;
    private UILabel guildRanking;

    public TextMeshEx rankBandName;
    //bulletin
    public TextMeshEx rankPublicBulletin;
    public UIIcon rankPageBulletin;
    public UIButton guildBulletinBtn;
    GuildRankScrollAdder rankScrollAdder;
    private Transform bulletinPos;
    /// <summary>
    /// Set by setGuildRecommandDisplay; updateInfo and onShowBulletin both read it, so neither may
    /// run before that call.
    /// </summary>
    private GuildSummaryInfoObject data;
    
    private int index;    

    private Sprite goldMedal;
    private Sprite silverMedal;
    private Sprite bronzeMedal;
    private Sprite normalMedal;

    public void initialize(GuildRankScrollAdder rankScrollAdder)
    {
        dbManager = DatabaseManager.getRuntime();
        // The adder's parent transform is used as the anchor for the bulletin panel's position.
        bulletinPos = rankScrollAdder.transform.parent;
        guildName = transform.Find("GuildName").GetComponent<TextMeshEx>();
        guildShortName = transform.Find("GuildShortName").GetComponent<TextMeshEx>();
        guildLevel = transform.Find("GuildLevel").GetComponent<UILabel>();
        guildTotalLV = transform.Find("GuildTotalLV").GetComponent<UILabel>();
        guildPopulation = transform.Find("GuildPopulation").GetComponent<UILabel>();

        iconCup = transform.Find("IconCup").GetComponent<UIIcon>();
        guildRanking = transform.Find("GuildRanking").GetComponent<UILabel>();     
        
        // Each row instance loads the four medal sprites from Resources during its own initialize.
        goldMedal = Resources.Load<Sprite>("UI/RankingDialog/Textures/icon_NO1");
        silverMedal = Resources.Load<Sprite>("UI/RankingDialog/Textures/icon_NO2");
        bronzeMedal = Resources.Load<Sprite>("UI/RankingDialog/Textures/icon_NO3");
        normalMedal = Resources.Load<Sprite>("UI/RankingDialog/Textures/icon_RankAfter4");
    
        transform.Find("TotalLVTitle").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "createGuild", "totalBandSkillLv"));

        UIEventListener listener = guildBulletinBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += showGuildBulletin;
        listener.OnPressEndDelegateList += showGuildBulletin;
        listener = rankPageBulletin.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += hideBulletin;
        listener.OnPressEndDelegateList += hideBulletin;

        hide();
    }

    #endregion

    #region in-module function service 
    private void updateInfo()
    {
        guildName.setText(data.name);
        guildShortName.setText(data.initials);
        guildLevel.text = data.level.ToString();
        guildTotalLV.text = data.totalSkillLv.ToString();
        // The cap is the population skill's effect at the guild's current level. The Population
        // value selects that skill's level list in the settings, and data.skillInfo at the same
        // index gives the level to look up. For example, population 12 with an effect of 30 at
        // that level shows "12/30".
        guildPopulation.text = data.population.ToString() + "/" + dbManager.guildSettings.skillInfo[(int)GuildSkillList.Population][data.skillInfo[(int)GuildSkillList.Population]].effect.ToString();
        // index is zero-based, so index 0 is shown as rank "1".
        guildRanking.text = (index+1).ToString();
        // Indexes 0, 1 and 2 get gold, silver and bronze; every other index gets the generic
        // medal.
        if(index == 0)
        {
            iconCup.GetComponent<SpriteRenderer>().sprite = goldMedal;
        }
        else if(index == 1)
        {
            iconCup.GetComponent<SpriteRenderer>().sprite = silverMedal;
        }        
        else if(index == 2)
        {
            iconCup.GetComponent<SpriteRenderer>().sprite = bronzeMedal;
        }
        else
        {
            iconCup.GetComponent<SpriteRenderer>().sprite = normalMedal;
        }
    }

    public void setGuildRecommandDisplay(GuildSummaryInfoObject data, int index)
    {
        this.data = data;
        this.index = index;
        updateInfo();
    }

    public void showGuildBulletin(GameObject go)
    {
        onShowBulletin();
    }

    public void onShowBulletin()
    {
        //動態調畫面模糊程度
        CameraControl.getRuntime().showFilter(-6);

        rankBandName.setText(data.name);

        rankPublicBulletin.setText(data.outerBulletin);

        // Puts the panel 0.7 units below the anchor's world position while keeping the panel's own
        // z, so its depth does not change.
        Vector3 bulletinPosition = new Vector3(bulletinPos.position.x, bulletinPos.position.y - 0.7f, rankPageBulletin.transform.position.z);  

        rankPageBulletin.transform.position = bulletinPosition;    

        // Stretches the panel's collider across the screen, so a tap anywhere hits it and runs
        // hideBulletin.
        UIEventListener.setToFullScreen(rankPageBulletin.GetComponent<BoxCollider2D>());   
  
        rankPageBulletin.show();
    }

    private void hideBulletin(GameObject go)
    { 
        // Removes the camera filter that onShowBulletin turned on.
        CameraControl.getRuntime().hideFilter();     
        rankPageBulletin.hide();
    }

    public override void hide()
    {
        // The bulletin panel is hidden along with the row, so it does not stay on screen after the
        // row disappears.
        rankPageBulletin.hide();
        base.hide();
    }
    #endregion
}
