/*
 * Keeps a pool of server rows that only grows: the first N rows get server info and are shown, the
 * rest are hidden, and the scroll content is then resized. setServerInfo must come before
 * updateInfo. initializingAdder must come before any row is created, since each row receives the
 * panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectServerScrollAdder : UIScrollFieldAdder
{
    private SelectServerPanel selectServerPanel;
    public Transform displayPrefab;

    private List<Transform> items = new List<Transform>();
    private List<GameServerInfoObject> serverInfoList = new List<GameServerInfoObject>();

    public void initializingAdder(SelectServerPanel selectServerPanel)
    {
        this.selectServerPanel = selectServerPanel;

        base.initializingAdder();
    }

    public void setServerInfo(List<GameServerInfoObject> serverInfos)
    {
        serverInfoList.Clear();
        serverInfoList.AddRange(serverInfos);
    }

    public override void updateInfo()
    {
        int total = serverInfoList.Count;

        // Rows are created in index order, because each new row is placed below the one before it.
        if (items.Count < total)
        {
            for (int i = items.Count; i < total; i++)
            {
                createNewElement(i);
            }
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (i < total)
            {
                items[i].GetComponent<SelectServerDisplay>().serverInfo = serverInfoList[i];
                showAnItem(items[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }

        content.transform.localPosition = Vector3.zero;
        content.width = scrollField.width;

        // Fewer than 9 rows keep the scroll field's height. Otherwise, with padding y and w of 10,
        // row height 50, margins y and w of 5 and 10 rows, the height is 20 + 500 + 100 = 620.
        if (total < 9)
        {
            content.height = scrollField.height;
        }
        else
        {
            content.height = padding.y + padding.w;
            content.height += items[0].GetComponent<UIComponent>().height * total;
            content.height += (margin.y + margin.w) * total;
        }
    }

    protected override void createNewElement(int i)
    {
        Transform item = Instantiate(displayPrefab) as Transform;
        item.GetComponent<SelectServerDisplay>().initialize(selectServerPanel);
        items.Add(item);
        content.addChild(item.GetComponent<UIIcon>());

        Vector3 position = new Vector3(0, 0, -0.1f);
        float width = item.GetComponent<UIComponent>().width;
        float height = item.GetComponent<UIComponent>().height;

        int index = i;
        // With padding.y 10, margins y and w of 5 and height 50, rows sit at y -40, -100 and -160,
        // each step being the height plus both vertical margins.
        position.x = padding.x + margin.x + width / 2;
        
        if (index == 0)
        {
            position.y = -(padding.y + margin.y + height / 2);
        }
        else
        {
            position.y = items[i - 1].localPosition.y;
            position.y -= height + margin.w + margin.y;
        }

        item.localPosition = position;
    }
}
