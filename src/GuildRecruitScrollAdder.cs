/*
 * Lists dbManager.guildCandidates in the recruit dialog's scroll field as GuildRecruitDisplay
 * rows, in list order with no sorting. Rows are created from the prefab only when candidates
 * outnumber them, then reused. Spare rows are hidden and the content height is recomputed.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildRecruitScrollAdder : UIScrollFieldAdder
{
    DatabaseManager dbManager;
    GuildRecruitDialog guildRecruitDialog;

    // ----------------------------------------------------------------------------
    public Transform guildCandidatePrefab;
    /// <summary>
    /// Only grows; rows beyond the current candidate count are hidden, not destroyed.
    /// </summary>
    List<Transform> items = new List<Transform>();

    public void initializingAdder( GuildRecruitDialog _guildRecruitDialog )
    {
        dbManager = DatabaseManager.getRuntime();
        guildRecruitDialog = _guildRecruitDialog;

        base.initializingAdder();
    }

    public override void updateScrollFieldElements()
    {
    }

    public override void updateInfo()
    {
        // Uses the live list, so accept and decline changes made by the dialog appear on the next
        // call.
        List<GuildMemberInfoObject> candidates = dbManager.guildCandidates;

        // check if there is any missing item display
        if (items.Count < candidates.Count)
        {
            for (int i = items.Count; i < candidates.Count; ++i)
            {
                createNewElement(i);
            }
        }

        for (int i = 0; i < items.Count; ++i)
        {
            if (i < candidates.Count)
            {
                items[i].GetComponent<GuildRecruitDisplay>().setItem(candidates[i]);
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
        // Four or fewer rows fit, so the content height equals the field height.
        if( candidates.Count <= 4 ) // dont have to scroll
        {
            content.height = scrollField.height;
        }
        else
        {
            // Otherwise the height is padding plus per-row height and margins, less 0.3. For
            // example, padding 0.2+0.2, height 1.2, margins 0.1+0.1 and 6 rows give 0.4 + 7.2 +
            // 1.2 - 0.3 = 8.5.
            content.height = padding.y + padding.w;
            content.height += items[0].GetComponent<UIComponent>().height * candidates.Count;
            content.height += (margin.y + margin.w) * candidates.Count - 0.3f;
        }
    }

    protected override void createNewElement(int i)
    {
        var newItem = Instantiate(guildCandidatePrefab);
        newItem.GetComponent<GuildRecruitDisplay>().initialize(guildRecruitDialog);
        items.Add(newItem);
        content.addChild(newItem.GetComponent<UIIcon>());

        // set init position
        Vector3 pos = new Vector3(4.1f, 0, -0.1f);
        float itemHeght = newItem.GetComponent<UIComponent>().height;
        if (i == 0)
        {
            // The first row's centre sits padding.y + margin.y + half its height below the top.
            // Later rows step down by height plus both margins from the previous row, which is
            // already in items.
            pos.y = -padding.y - margin.y - itemHeght / 2;
        }
        else
        {
            pos.y = items[i - 1].localPosition.y;
            pos.y -= itemHeght + margin.y + margin.w;
        }
        newItem.localPosition = pos;
    }
}
