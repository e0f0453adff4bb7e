/*
 * Fills a scroll field with pooled RankingDisplay rows built from a ranking list. The first list
 * entry is not drawn; its member ID marks which shown entry is the player's own. setRankingList
 * stores the list, scrolls back to the top and calls updateInfo. updateInfo grows the pool, binds
 * or hides each row and sizes the content area.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RankingDialogScrollAdder : UIScrollFieldAdder
{
    /// <summary>
    /// Pooled rows, reused across lists. Rows beyond the current list are hidden, not destroyed.
    /// </summary>
    List<Transform> items = new List<Transform>();
    List<RankingInfoObject> data = new List<RankingInfoObject>();

    public Transform rankingDisplayPrefab;

    public override void initializingAdder()
    {
        base.initializingAdder();
    }

    public override void updateScrollFieldElements()
    {
    }

    public void setRankingList(List<RankingInfoObject> data)
    {
        this.data = data;
        // Resetting the local position scrolls back to the top for every new list.
        content.transform.localPosition = Vector3.zero;
        updateInfo();
    }

    public override void updateInfo()
    {
        if (items.Count < data.Count - 1)
        {
            for (int i = items.Count; i < data.Count; i++)
            {
                createNewElement(i);
            }
        }

        // Row i shows data[i + 1]. With 5 entries, rows 0 to 3 show entries 1 to 4 and any further
        // rows are hidden.
        for (int i = 0; i < items.Count; ++i)
        {
            if (i < data.Count - 1)
            {
                items[i].GetComponent<RankingDisplay>().setItem(data[i + 1], data[i+1].memeberID == data[0].memeberID);
                showAnItem(items[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }

        content.width = scrollField.width;
        // With six entries or fewer the content matches the field height. Above that, the height
        // is the vertical padding plus the entry count times the row height plus the vertical
        // margins.
        if (data.Count <= 6)
        {
            content.height = scrollField.height;
        }
        else
        {
            content.height = padding.y + padding.w;
            content.height += items[0].GetComponent<UIComponent>().height * data.Count;
            content.height += (margin.y + margin.w) * data.Count;
        }
    }

    /// <summary>
    /// Instantiates a row and adds it to content. Row 0 sits half a row below the top padding and
    /// margin; each later row sits one row height plus vertical margins below the previous one.
    /// Rows must therefore be created in index order.
    /// </summary>
    protected override void createNewElement(int i)
    {
        Transform item = (Transform)Transform.Instantiate(rankingDisplayPrefab);
        item.GetComponent<RankingDisplay>().initialize();
        items.Add(item);
        content.addChild(item.GetComponent<UIIcon>());

        Vector3 position = new Vector3(4.28f, 0, -0.1f);
        float itemWidth = item.GetComponent<UIComponent>().height;
        switch (i)
        {
            case 0:
                position.y = -(padding.y + margin.y + itemWidth / 2);
                break;
            default:
                position.y = items[i - 1].localPosition.y;
                position.y -= itemWidth + margin.w + margin.y;
                break;
        }
        item.localPosition = position;
    }
}
