/*
 * Fills the dialog's scroll field with one row per guild skill of its group. initializingAdder
 * must run first, since getSkills reads the database and the dialog's group. Each updateInfo
 * rebuilds the skill list, creates only the rows that are missing, refills or hides the rest, and
 * then sizes the content. Rows are never destroyed; they are reused on the next update.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The guild skills of the dialog's building group, one GuildTribalSkillDisplay each, in skill
/// order: each skill's level from the guild summary, its exp and rally mark from the guild
/// detail.
/// </summary>
public class GuildTribalSkillScrollAdder : UIScrollFieldAdder
{
    private DatabaseManager dbManager;
    private GuildTribalSkillDialog guildTribalSkillDialog;
    public Transform skillDisplayPrefab;
    /// <summary>
    /// Rows that fit the visible field.
    /// </summary>
    public int visibleRows = 3;

    private List<GuildGroupSkillInfoObject> skills = new List<GuildGroupSkillInfoObject>();
    private List<Transform> items = new List<Transform>();

    /// <summary>
    /// Sets the database and dialog before the base setup, which may call updateInfo.
    /// </summary>
    public void initializingAdder(GuildTribalSkillDialog guildTribalSkillDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.guildTribalSkillDialog = guildTribalSkillDialog;
        initializingAdder();
    }

    public override void updateInfo()
    {
        getSkills();

        // Only the rows beyond those already made are created, so each new row i is placed below
        // items[i - 1].
        for (int i = items.Count; i < skills.Count; i++)
        {
            createNewElement(i);
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (i < skills.Count)
            {
                showAnItem(items[i]);
                items[i].GetComponent<GuildTribalSkillDisplay>().setItem(skills[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }

        content.width = scrollField.width;
        // Up to visibleRows skills nothing scrolls; otherwise the height is padding plus one row
        // and its margins per skill. With padding 10+10, rows of 100 and margins 5+5, five skills
        // give 20 + 110 * 5 = 570.
        if (skills.Count <= visibleRows)
        {
            content.height = scrollField.height;
        }
        else
        {
            content.height = padding.y + padding.w;
            content.height += (items[0].GetComponent<UIComponent>().height + margin.y + margin.w) * skills.Count;
        }
    }

    private void getSkills()
    {
        skills.Clear();
        List<List<GuildStaticSkillInfoObject>> settings = dbManager.guildSettings.skillInfo;
        int[] levels = dbManager.guildSummary.skillInfo;
        for (int id = 0; id < settings.Count; id++)
        {
            // The group is read from a skill's first level row; skills with no rows are skipped.
            if (settings[id].Count == 0 || settings[id][0].groupId != (int)guildTribalSkillDialog.groupId)
                continue;

            GuildDetailSkillInfoObject detail = dbManager.guildDetail.skillInfo.Find(x => x.id == id);
            // A skill missing from the detail list shows 0 exp and no rally mark.
            int level = id < levels.Length ? levels[id] : 0;
            skills.Add(new GuildGroupSkillInfoObject(id, level,
                detail != null ? detail.exp : 0,
                detail != null && detail.recommend));
        }
    }

    protected override void createNewElement(int i)
    {
        Transform t = (Transform)Instantiate(skillDisplayPrefab);
        t.GetComponent<GuildTribalSkillDisplay>().initialize(guildTribalSkillDialog);
        items.Add(t);
        content.addChild(t.GetComponent<UIComponent>());

        float height = t.GetComponent<UIComponent>().height;
        Vector3 pos = new Vector3(scrollField.width / 2, 0, -0.1f);
        // Row 0's centre sits below the top padding and margin; with padding.y 10, margin.y 5 and
        // height 100 it is at -65.
        if (i == 0)
        {
            pos.y = -(padding.y + margin.y + height / 2);
        }
        else
        {
            pos.y = items[i - 1].localPosition.y - (height + margin.w + margin.y);
        }
        t.localPosition = pos;
    }
}
