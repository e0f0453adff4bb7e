/*
 * Keeps a pool of leaderboard rows in step with dbManager.leaderBoardGuildList. updateInfo copies
 * the list, instantiates rows only when entries outnumber existing rows, fills and positions the
 * rows it needs, hides the surplus, and sizes the content to the last used row. No row is
 * destroyed here, so the pool only grows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuildRankScrollAdder : UIScrollFieldAdder
{
    private DatabaseManager dbManager;
    public Transform guildRankDisplayPrefab;
    private int searchCnt;
    private List<GuildSummaryInfoObject> data = new List<GuildSummaryInfoObject>();
    private List<Transform> items = new List<Transform>();

    public override void initializingAdder()
    {
        dbManager = DatabaseManager.getRuntime();
        base.initializingAdder();
    }

    public override void updateInfo()
    {
        getList();

        // New rows are created only for indexes past the current pool size.
        if (items.Count < data.Count)
        {
            for (int i = items.Count; i < data.Count; i++)
            {
                createNewElement(i);
            }
        }

        // Rows must be positioned in index order, because each row after the first reads the y of
        // the row before it.
        for (int i = 0; i < items.Count; i++)
        {
            if(i < data.Count)
            {
                GuildRankDisplay display = items[i].GetComponent<GuildRankDisplay>();
                display.setGuildRecommandDisplay(data[i],i);
                updateElementPosition(i);
                showAnItem(items[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }

        content.width = scrollField.width;

        if (data != null && data.Count > 0)
        {
            // The content reaches the last used row's centre plus 0.5, and is never shorter than
            // the viewport.
            content.height = Mathf.Abs(items[data.Count - 1].localPosition.y) + 0.5f;
            if (content.height < scrollField.height) content.height = scrollField.height;
        }
        else
        {
            content.height = scrollField.height;
        }
    }

    private void getList()
    {
        data.Clear();

        data.AddRange(dbManager.leaderBoardGuildList);
    }

    /// <summary>
    /// Row 0's centre sits padding.y plus margin.y plus half a row below the top, and each later
    /// row sits one row height plus margin.w plus margin.y below the previous row. For example,
    /// with height 1, padding.y 0.2, margin.y 0.1 and margin.w 0.1, row 0 is at -0.8 and row 1 is
    /// at -2.0.
    /// </summary>
    private void updateElementPosition(int i)
    {        
        Transform e = items[i];
        Vector3 p = new Vector3(4.1f, 0f, -0.1f);
        float unitHeight = e.GetComponent<UIComponent>().height;
        if (i == 0)
        {
            p.y -= (padding.y + margin.y + unitHeight / 2);
            if(searchCnt > 0)
            {
                p.y -= 0.25f;
            }         
        }
        else if(i - searchCnt == 0)
        {
            p.y -=  (unitHeight / 2 + margin.w + margin.y);
        }
        else
        {
            p.y = items[i-1].localPosition.y;
            p.y -= (unitHeight + margin.w + margin.y );
        }            
        
        e.localPosition = p;
    }

    protected override void createNewElement(int i)
    {
        Transform temp = Instantiate(guildRankDisplayPrefab);
        temp.GetComponent<GuildRankDisplay>().initialize(this);
        items.Add(temp);
        content.addChild(temp.GetComponent<UIIcon>());

        // New rows start at z 50 and get their real position from updateElementPosition once they
        // are filled.
        temp.localPosition = new Vector3(0,0,50);
    }  
}
