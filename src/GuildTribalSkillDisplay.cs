/*
 * Draws one guild skill entry: level digits, experience bar, effect text, required guild level,
 * rally state and the two contribution buttons. The first setItem call copies level and experience
 * directly. Later calls that change them run OnExpAnim, which steps through each gained level
 * before updateInfo and updateSkillDescription redraw the entry. Rally taps go to the parent
 * dialog through onRally. Contribution taps hand the currency and skill id to guildDialogs and
 * turn on its contributing dialog. The guild role, read in initialize, decides whether the rally
 * button is shown.
 */
using System.Collections;
using UnityEngine;

public class GuildTribalSkillDisplay : UIIcon
{
    private DatabaseManager dbManager;
    private GuildDialogs guildDialogs;
    private GuildTribalSkillDialog guildTribalSkillDialog;

    public SpriteRenderer bg;
    public SpriteRenderer icon;
    public SpriteRenderer whiteScreen;
    public UILabel uiRecommend;
    public UIIcon ralliedTag;
    public UIIcon ralliedGroup;
    public UIIcon lvIconTenGroup;
    public UIIcon lvIconDigitGroup;
    public UIIcon lvIconDigit;
    public TextMeshEx skillDescription;
    public TextMeshEx skillEffectDescription;
    public TextMeshEx skillRequestDescription;
    public TextMeshEx uiExpValue;
    public UIButton contributionByCoin;
    public UIButton contributionBySoulStone;
    public UIButton btnRecommend;
    public GuildProgressControl progressBar;

    private SpriteSheet icons;
    /// <summary>
    /// Displayed level and experience; -1 marks an entry not yet set, so the first setItem skips
    /// the animation.
    /// </summary>
    private int skillLevel = -1;
    private int curExp = -1;
    private Coroutine expAnim;
    private int identity;
    private int skillId;
    private int skillRequestLV;

    private int guildLV;
    /// <summary>
    /// Highest level index, one less than the number of rows in the skill's settings table.
    /// </summary>
    private int skillMaxLV;
    /// <summary>
    /// Experience needed for the displayed level, taken from that level's settings row.
    /// </summary>
    private int curExpMax;

    private float skillEffect;
    private string strSkillDescription;
    private string strSkillEffectDescription;
    private string strSkillRequestLV;

    private string expUnit = " exp";
    private string path = "UI/GuildDialog/Textures/SkillIcons";

    private GuildSummaryInfoObject guildSummary;
    private GuildGroupSkillInfoObject data;
    private System.Collections.Generic.List<GuildStaticSkillInfoObject> staticSkillInfo;

    /// <summary>
    /// Rich-text color tags; strSkillRequestLV starts with one of the first two, depending on
    /// whether the required guild level is met.
    /// </summary>
    private string greenColorHead = "<color=#BFFF6CFF>";
    private string waringColorHead = "<color=#FF0000FF>";
    private string lvUpColorHead = "<color=#A6FAFFFF>";
    private string colorEnd = "</color>";

   
    /// <summary>
    /// Takes the parent dialog, since guildDialogs is read from it; the entry ends hidden.
    /// </summary>
    public void initialize(GuildTribalSkillDialog guildTribalSkillDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        guildSummary = dbManager.guildSummary;
        // identity is assigned only here, so a role change appears only after initialize runs
        // again.
        identity = dbManager.guildDetail.idType;

        this.guildTribalSkillDialog = guildTribalSkillDialog;
        guildDialogs = guildTribalSkillDialog.guildDialogs;
        icons = new SpriteSheet(path);
        progressBar.initialize(icons);

        contributionByCoin.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "investSkill", "donate"));
        contributionBySoulStone.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "investSkill", "donate"));

        var btnRecommendEvent = btnRecommend.GetComponent<UIEventListener>();
        btnRecommendEvent.OnTapDelegateList += onRally;
        btnRecommendEvent.OnPressEndDelegateList += onRally;

        var btnContributionByCoinEvent = contributionByCoin.GetComponent<UIEventListener>();
        btnContributionByCoinEvent.OnTapDelegateList += onContributeByCoin;
        btnContributionByCoinEvent.OnPressEndDelegateList += onContributeByCoin;

        var btnContributionBySoulStoneEvent = contributionBySoulStone.GetComponent<UIEventListener>();
        btnContributionBySoulStoneEvent.OnTapDelegateList += onContributeBySoulStone;
        btnContributionBySoulStoneEvent.OnPressEndDelegateList += onContributeBySoulStone;
        hide();
    }

    /// <summary>
    /// guildLV and the settings table are refreshed on every call, but the displayed level and
    /// experience change only on the first call or through OnExpAnim.
    /// </summary>
    public void setItem(GuildGroupSkillInfoObject data)
    {
        this.data = data;
        skillId = data.id;
        guildLV = guildSummary.level;
        staticSkillInfo = dbManager.guildSettings.skillInfo[skillId];
        skillMaxLV = staticSkillInfo.Count - 1;
        icon.sprite = icons.get(skillId.ToString());
        if(skillLevel < 0)
        {
            skillLevel = data.level;
            curExp = data.exp;
            curExpMax = staticSkillInfo[skillLevel].exp;
            skillEffect = staticSkillInfo[skillLevel].effect;
            skillRequestLV = staticSkillInfo[skillLevel].guildLv;
        }
        else if(curExp != data.exp || skillLevel != data.level)
        {
            // A running animation is stopped and a new one starts from the current displayed
            // values, so repeated updates do not stack.
            if (expAnim != null)
                StopCoroutine(expAnim);
            expAnim = StartCoroutine(OnExpAnim());
        }
        
        updateInfo();
    }

    private void updateInfo()
    {
        // There is nothing to draw until setItem has run, and hidden entries skip the work; show
        // calls this again.
        if (data == null || isHiding())
        {
            return;
        }

        strSkillRequestLV = string.Empty;

        lvIconTenGroup.hide();
        lvIconDigit.hide();
        // Levels below 10 use one digit sprite; e.g. level 12 uses "n1" for the tens group and
        // "n2" for its digit.
        if (skillLevel < 10)
        {
            lvIconDigit.show();
            lvIconDigit.GetComponent<SpriteRenderer>().sprite = icons.get("n" + skillLevel);
        }
        else
        {
            lvIconTenGroup.show();
            int ten = skillLevel / 10;
            int digit = skillLevel % 10;
            lvIconTenGroup.GetComponent<SpriteRenderer>().sprite = icons.get("n" + ten);
            lvIconDigitGroup.GetComponent<SpriteRenderer>().sprite = icons.get("n" + digit);
        }

        // Contributions need a positive required level no higher than the guild level, and a
        // positive guild id. E.g. required level 3 with guild level 5 enables both buttons and
        // colors the requirement green.
        if (skillRequestLV <= guildLV && skillRequestLV > 0 && dbManager.guildSummary.id > 0)
        {
            strSkillRequestLV = greenColorHead;
            enableLabeledButton(contributionByCoin);
            enableLabeledButton(contributionBySoulStone);
        }
        else
        {
            strSkillRequestLV = waringColorHead;
            disableLabeledButton(contributionByCoin);
            disableLabeledButton(contributionBySoulStone);
        }

        // A rallied skill gets the rallied background and bar; the role check then chooses a
        // cancel button for the guildmaster or a plain tag for others.
        if (data.recommend)
        {
            bg.sprite = icons.get("InvestBar_Rallied");

            progressBar.rallied();

            if (identity == 1/*Guildmaster*/)
            {
                ralliedGroup.show();
                ralliedTag.hide();
                
                btnRecommend.show();
                uiRecommend.show();
                uiRecommend.text = dbManager.localeString("dialogs", "cancel");
            }
            else
            {
                ralliedTag.show();
                btnRecommend.hide();
                uiRecommend.hide();
            }
        }
        else
        {
            // The locked art appears only for an unrallied skill at level 0 whose required guild
            // level is above the guild level.
            if (skillRequestLV > guildLV && skillLevel == 0)
            {
                bg.sprite = icons.get("InvestBar_Locked");
                icon.sprite = icons.get(skillId.ToString() + "_Locked");
            }
            else
                bg.sprite = icons.get("InvestBar");

            ralliedGroup.hide();
            ralliedTag.hide();

            progressBar.unRallied();

            if (identity == 1/*Guildmaster*/)
            {
                btnRecommend.show();
                uiRecommend.show();
                uiRecommend.text = dbManager.localeString("dialogs", "rally");
            }
            else
            {
                btnRecommend.hide();
                uiRecommend.hide();
            }
        }
        updateSkillDescription();
    }

    /// <summary>
    /// Each loop pass fills the bar to curExpMax and flashes the white overlay through valueTo. It
    /// then moves to the next level, reads that level's effect, requirement and experience max from
    /// the table, and starts again at 0 experience. E.g. from level 2 with data at level 4 it runs
    /// twice, then tweens from 0 to data.exp.
    /// </summary>
    private IEnumerator OnExpAnim()
    {
        float time = 0.5f;

        while (skillLevel < data.level)
        {
            // iTween calls updateExpValue and valueTo on this object by name, passing each tweened
            // value.
            iTween.ValueTo(gameObject, iTween.Hash("from", curExp, "to", curExpMax, "onupdatetarget", gameObject, "onupdate", "updateExpValue", "time", time, "easetype", iTween.EaseType.linear));
            yield return new WaitForSeconds(time);
            iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 0.8f, "onupdatetarget", gameObject, "onupdate", "valueTo", "time", 0.2f, "easetype", iTween.EaseType.linear));
            iTween.ValueTo(gameObject, iTween.Hash("from", 0.8f, "to", 0f, "onupdatetarget", gameObject, "onupdate", "valueTo", "time", 0.3f, "easetype", iTween.EaseType.linear));
            yield return new WaitForSeconds(0.3f);

            skillLevel++;
            skillEffect = staticSkillInfo[skillLevel].effect;
            skillRequestLV = staticSkillInfo[skillLevel].guildLv;

            curExp = 0;
            curExpMax = staticSkillInfo[skillLevel].exp;
            iTween.PunchScale(icon.transform.Find("LV").gameObject, new Hashtable { { "amount", Vector3.one * 1.5f }, { "time", 0.6f } });
            iTween.PunchScale(lvIconTenGroup.gameObject, new Hashtable { { "amount", Vector3.one * 1.5f }, { "time", 0.6f } });
            iTween.PunchScale(lvIconDigit.gameObject, new Hashtable { { "amount", Vector3.one * 1.5f }, { "time", 0.6f } });
            updateInfo();
        }

        // At max level no final tween runs, since the description shows "max" and a full bar.
        if (skillLevel != skillMaxLV)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", curExp, "to", data.exp, "onupdatetarget", gameObject, "onupdate", "updateExpValue", "time", time, "easetype", iTween.EaseType.linear));
            yield return new WaitForSeconds(time);
        }
    }

    /// <summary>
    /// Multiplying by 1f makes the ratio a float, e.g. 250 of 1000 gives 0.25 rather than 0.
    /// </summary>
    private void updateExpValue(int value)
    {
        curExp = value;
        uiExpValue.setText(curExp + expUnit + "/" + curExpMax + expUnit);
        progressBar.updateProgressBar((curExp * 1f) / (curExpMax * 1f));
    }

    /// <summary>
    /// Sets only the overlay's alpha and keeps its color.
    /// </summary>
    private void valueTo(float value)
    {
        Color color = whiteScreen.color;
        color.a = value;
        whiteScreen.color = color;
    }

    /// <summary>
    /// Appends the tag and level to the color head that updateInfo set, so it must run after
    /// updateInfo, which clears strSkillRequestLV each time. The effect text is a format string
    /// filled with the current or next effect.
    /// </summary>
    private void updateSkillDescription()
    {
        strSkillDescription = dbManager.localeString("guildSkills", "skillName", skillId.ToString());
        strSkillEffectDescription = greenColorHead + dbManager.localeString("guildSkills", "description", skillId.ToString()) + " ";
        strSkillRequestLV += dbManager.localeString("dialogs", "guild", "requestLVTag") + " lv" + skillRequestLV + colorEnd;

        int nextLevel = skillLevel + 1;
        float nextEffect;
        // Past the last row. E.g. with six rows (max 5), level 5 gives next 6, so the entry shows
        // lvmax, the current effect, no requirement and a full bar; level 4 gives next 5 and shows
        // "lv4 -> lvmax".
        if (nextLevel > skillMaxLV)
        {
            nextEffect = staticSkillInfo[skillLevel].effect;
            skillDescription.setText(strSkillDescription + lvUpColorHead + " lvmax" + colorEnd);
            skillEffectDescription.setText(string.Format(strSkillEffectDescription, nextEffect));
            skillRequestDescription.setText(string.Empty);
            uiExpValue.text = "max";
            progressBar.updateProgressBar(1f);
        }
        else
        {
            nextEffect = staticSkillInfo[nextLevel].effect;
            if (nextLevel == skillMaxLV)
            {
                skillDescription.setText(strSkillDescription + " lv" + skillLevel + lvUpColorHead + " -> lvmax" + colorEnd);
            }
            else
            {
                skillDescription.setText(strSkillDescription + " lv" + skillLevel + lvUpColorHead + " -> lv" + nextLevel + colorEnd);
            }

            // The next-level effect is formatted with the "member", "orbs" or "percentage" locale
            // entry, chosen by skill id.
            if (skillId == (int)GuildSkillList.Population) //增加同時參戰人數
                skillEffectDescription.setText(string.Format(strSkillEffectDescription, skillEffect) + string.Format(dbManager.localeString("guildSkills", "description", "member"), nextEffect));
            else if (skillId == (int)GuildSkillList.Redball)
                skillEffectDescription.setText(string.Format(strSkillEffectDescription, skillEffect) + string.Format(dbManager.localeString("guildSkills", "description", "orbs"), nextEffect));
            else
                skillEffectDescription.setText(string.Format(strSkillEffectDescription, skillEffect) + string.Format(dbManager.localeString("guildSkills", "description", "percentage"), nextEffect));

            skillRequestDescription.setText(strSkillRequestLV);
            uiExpValue.setText(curExp + expUnit + "/" + curExpMax + expUnit);
            progressBar.updateProgressBar((curExp * 1f) / (curExpMax * 1f));
        }
    }

    /// <summary>
    /// Redraws after showing, since updateInfo does nothing while the entry is hidden.
    /// </summary>
    public override void show()
    {
        base.show();
        updateInfo();
    }

    /// <summary>
    /// The rally button, group and tag are hidden explicitly before the base hide.
    /// </summary>
    public override void hide()
    {
        btnRecommend.hide();
        ralliedGroup.hide();
        ralliedTag.hide();
        base.hide();
    }

    /// <summary>
    /// The cutoff settings go to the rally widgets as well as to the base.
    /// </summary>
    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
    {
        btnRecommend.setCutoff(_cutoff, _cutoffArea);
        ralliedGroup.setCutoff(_cutoff, _cutoffArea);
        ralliedTag.setCutoff(_cutoff, _cutoffArea);

        base.setCutoff(_cutoff, _cutoffArea);
    }

    public void onRally(GameObject go)
    {
        guildTribalSkillDialog.updateGuildRecommendSkill(skillId);
    }

    /// <summary>
    /// Both contribution handlers pass data.id and the currency to guildDialogs, then turn on its
    /// contributing dialog.
    /// </summary>
    public void onContributeByCoin(GameObject go)
    {
        guildDialogs.skillActionSetting(ResourceType.Coin, data.id);
        guildDialogs.contributing.turnOn();
    }

    public void onContributeBySoulStone(GameObject go)
    {
        guildDialogs.skillActionSetting(ResourceType.SoulGem, data.id);
        guildDialogs.contributing.turnOn();
    }

    /// <summary>
    /// Enabled buttons get a white label and disabled ones a half-brightness gray label.
    /// </summary>
    private void enableLabeledButton(UIButton btn)
    {
        btn.enabled = true;
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1f, 1f, 1f);
    }

    public void disableLabeledButton(UIButton btn)
    {
        btn.enabled = false;
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.5f, 0.5f, 0.5f);
    }
}
