/*
 * Fills a scroll field with NationWarRewardDisplay rows, one per RankRewardInfoObject, and marks
 * the first row the player qualifies for. Rows are created as needed and never destroyed; rows
 * left over are hidden. The content height grows with the row count so the field can scroll.
 */
using UnityEngine;
using System.Collections.Generic;

public class NationWarRewardScrollAdder : UIScrollFieldAdder {
    private DatabaseManager dbManager;
    private NationWarRewardPage nationWarRewardPage;

    /// <summary>
    /// A pool of rows that only grows; its length can exceed data.Count after a shorter list is
    /// set.
    /// </summary>
    private List<Transform> items = new List<Transform>();
    private List<RankRewardInfoObject> data = new List<RankRewardInfoObject>();

    public Transform rankRewardDisplayPrefab;

    public override void initializingAdder() {
        dbManager = DatabaseManager.getRuntime();
        nationWarRewardPage = transform.parent.GetComponent<NationWarRewardPage>();

        base.initializingAdder();
    }

    /// <summary>
    /// Left empty; rows are refreshed only through updateInfo.
    /// </summary>
    public override void updateScrollFieldElements() { }

    public void setRewardList(RankRewardInfoObject[] data) {
        this.data.Clear();
        this.data.AddRange(data);
        // Moves the content back to the top whenever a new list arrives.
        content.transform.localPosition = Vector3.zero;

        updateInfo();
    }

    public override void updateInfo() {
        if (items.Count < data.Count) {
            for (int i = items.Count; i < data.Count; i++)
                createNewElement(i);
        }

        bool hasIn = false;

        for (int i = 0; i < items.Count; i++) {
            if (i < data.Count) {
                bool isCurrentPlace = false;
                if (!hasIn && nationWarRewardPage.playerRankingDisplay != null) {
                    // A row qualifies when it has no standings limit or the player's standings are
                    // within it, and the player has at least the row's ranking points. hasIn makes
                    // sure only the first qualifying row is highlighted. Nothing is highlighted
                    // when the page has no playerRankingDisplay.
                    isCurrentPlace = ((data[i].standings < 0 || dbManager.nationWarStatus.standings <= data[i].standings) &&
                                    !(dbManager.nationWarStatus.rankingPoints < data[i].rankingPoint));
                    if (isCurrentPlace)
                        hasIn = true;
                }
                items[i].GetComponent<NationWarRewardDisplay>().setData(data[i], i + 1, isCurrentPlace);
                showAnItem(items[i]);
            } else
                hideAnItem(items[i]);
        }

        content.width = scrollField.width;
        // Six rows or fewer fit without scrolling, so the content simply matches the field. With
        // padding 0.1+0.1, row height 1, margins 0.05+0.05 and 8 rows, the height is 0.2 + 8 + 0.8
        // = 9.0.
        if (data.Count <= 6)
            content.height = scrollField.height;
        else {
            content.height = padding.y + padding.w;
            content.height += items[0].GetComponent<UIComponent>().height * data.Count;
            content.height += (margin.y + margin.w) * data.Count;
        }
    }
    protected override void createNewElement(int i) {
        Transform item = Instantiate(rankRewardDisplayPrefab);
        item.GetComponent<NationWarRewardDisplay>().initialize();
        items.Add(item);

        content.addChild(item.GetComponent<UIIcon>());

        // Each row is placed below the previous one. With padding.y 0.1, margin.y 0.05 and height
        // 1, the first row sits at y -0.65 and the second at -0.65 - 1.1 = -1.75. Rows must
        // therefore be created in index order.
        Vector3 pos = new Vector3(4.28f, 0f, -0.1f);
        float height = item.GetComponent<UIComponent>().height;
        switch (i) {
            case 0:
                pos.y = -(padding.y + margin.y + height / 2);
                break;
            default:
                pos.y = items[i - 1].localPosition.y;
                pos.y -= height + margin.w + margin.y;
                break;
        }
        item.localPosition = pos;
    }
}
