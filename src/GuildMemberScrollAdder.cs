/*
 * Fills the guild hall scroll field with GuildMemberDisplay rows built from
 * dbManager.guildDetail.members, ordered by the chosen display type. Rows are created from a
 * prefab only when more are needed, kept in items for reuse, and hidden when the list shrinks.
 * updateInfo both rebinds data and resizes the scroll content. setDisplayShowType changes the
 * ordering and icon, then rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildMemberScrollAdder : UIScrollFieldAdder
{
    DatabaseManager dbManager;
    GuildHallDialog guildHallDialog;

    // -----------------------------------------------------
    public Transform guildMemberDisplayPrefab;
    /// <summary>
    /// Grows to the largest member count seen; rows are reused in order and are not removed.
    /// </summary>
    List<Transform> items = new List<Transform>();

    // display type -------------------------
    GuildMemberDisplay.Type type;

    public void initializingAdder( GuildHallDialog _guildHallDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        guildHallDialog = _guildHallDialog;

        base.initializingAdder();
    }

    public override void updateScrollFieldElements()
    {
    }

    public override void updateInfo()
    {
        // sort my display type
        List<GuildMemberInfoObject> sortedListByType = new List<GuildMemberInfoObject>(dbManager.guildDetail.members);
        // A copy of the member list is sorted in descending order of the chosen field, so the
        // guild data itself is not reordered. List.Sort is unstable, so members with equal values
        // may swap places between refreshes.
        switch (type)
        {
            case GuildMemberDisplay.Type.GuilExp: sortedListByType.Sort((x, y) => { return (y.battleExpDevote + 1).CompareTo(x.battleExpDevote + 1); }); break;
            case GuildMemberDisplay.Type.GuildSkillExp: sortedListByType.Sort((x, y) => { return (y.skillExpDevote + 1).CompareTo(x.skillExpDevote + 1); }); break;
            case GuildMemberDisplay.Type.GuilPVPRank: sortedListByType.Sort((x, y) => { return (y.rank + 1).CompareTo(x.rank + 1); }); break;
            default: break;
        }

        // resetting exit guild member display type
        for (int i = 0; i < items.Count; ++i)
        {
            // Existing rows get the new type icon here; rows created below get it in
            // createNewElement.
            items[i].GetComponent<GuildMemberDisplay>().setDisplayIcon(type);
        }

        // check if there is any missing guildMemberDisplay
        if (items.Count < sortedListByType.Count)
        {
            // Each call passes the index the new row will take, and createNewElement uses that
            // index to place the row.
            for (int i = items.Count; i < sortedListByType.Count; ++i)
            {
                createNewElement(i);
            }
        }

        for (int i = 0; i < items.Count; ++i)
        {
            if (i < sortedListByType.Count)
            {
                items[i].GetComponent<GuildMemberDisplay>().setItem(sortedListByType[i]);
                showAnItem(items[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }

        // Images anchors are centered
        // It implies X, Y position values means the position of image center
        // So, we dont have to calculate image height for half of each length
        content.width = scrollField.width;
        // Three or fewer rows fit in the view, so the content height matches the field height.
        if (sortedListByType.Count <= 3) // dont have to scroll
        {
            content.height = scrollField.height;
        }
        else
        {
            // The height sums top and bottom padding, plus item height and both vertical margins
            // for each row. For example, padding 0.2+0.2, height 1.5, margins 0.1+0.1 and 5
            // members give 0.4 + 7.5 + 1.0 = 8.9. items[0] exists here because more than three
            // rows were created.
            content.height = padding.y + padding.w;
            content.height += items[0].GetComponent<UIComponent>().height * sortedListByType.Count;
            content.height += (margin.y + margin.w) * sortedListByType.Count;
        }
    }

    protected override void createNewElement(int i)
    {
        var newItem = Instantiate(guildMemberDisplayPrefab);
        newItem.GetComponent<GuildMemberDisplay>().initialize(guildHallDialog);
        newItem.GetComponent<GuildMemberDisplay>().setDisplayIcon(type);
        items.Add(newItem);
        content.addChild(newItem.GetComponent<UIIcon>());

        // set init position
        Vector3 pos = new Vector3(2.9f, 0, -0.1f);
        float itemHeght = newItem.GetComponent<UIComponent>().height; 
        // Rows stack downward from the top. The first centre sits padding.y + margin.y + half a
        // height below zero, and each later one sits a full height plus both margins below its
        // predecessor. For example, height 1.5, padding.y 0.2 and margins 0.1 give -1.05, then
        // -2.75. Positions are set only at creation.
        if (i == 0)
        {
            pos.y = -padding.y - margin.y - itemHeght / 2;
        }
        else
        {
            pos.y = items[i - 1].localPosition.y;
            pos.y -= itemHeght + margin.y + margin.w;
        }
        newItem.localPosition = pos;
    }

    // set type
    public void setDisplayShowType( GuildMemberDisplay.Type type )
    {
        // Ordering and icons depend on type, so the list is rebuilt immediately.
        this.type = type;
        updateInfo();
    }
}
