/*
 * Fills a scroll field with reward tiers for the player's rank group, using either the all-player
 * or the country reward lists. setRankingType picks the list, moves the content back to the top
 * and calls updateInfo. updateInfo creates any missing rows, fills each row, flags the first tier
 * the player qualifies for, and then sizes the content. Rows are reused: items only grows, and
 * rows beyond the data are hidden.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RankingRewardScrollAdder : UIScrollFieldAdder
{
    DatabaseManager dbManager;

    public Transform rankRewardDisplayPrefab;

    RankingDialog.RankingType rankingType;
    List<RankRewardInfoObject> data;
    List<Transform> items = new List<Transform>();

    public override void initializingAdder()
    {
        dbManager = DatabaseManager.getRuntime();
        base.initializingAdder();
    }

    /// <summary>
    /// Replaces the base element update with nothing, so rows change only through updateInfo.
    /// </summary>
    public override void updateScrollFieldElements()
    {
        return;
    }

    public void setRankingType(RankingDialog.RankingType type)
    {
        rankingType = type;
        if (rankingType == RankingDialog.RankingType.AllPlayer)
        {
            data = dbManager.allRankRewards[dbManager.tribeInfo.rankGroup];
        }
        else
        {
            data = dbManager.countryRankRewards[dbManager.tribeInfo.rankGroup];
        }
        // Switching type returns the scroll position to the top.
        content.transform.localPosition = Vector3.zero;

        updateInfo();
    }

    public override void updateInfo()
    {
        if (items.Count < data.Count)
        {
            for (int i = items.Count; i < data.Count; ++i)
            {
                createNewElement(i);
            }
        }

        // All-player rewards use country 0 for the blessing icons, while country rewards use the
        // player's tribe country.
        int country = rankingType == RankingDialog.RankingType.AllPlayer ? 0 : dbManager.tribeInfo.country;
        RankingInfoObject curMemberInfo = rankingType == RankingDialog.RankingType.AllPlayer ? dbManager.allPlayerRankingList[0] : dbManager.countryRankingList[0];

        bool hasFound = false;
        for (int i = 0; i < items.Count; i++)
        {
            if (i < data.Count)
            {
                bool isCurrent = false;
                if (!hasFound)
                {
                    // The first row where the player qualifies is flagged: its standings is
                    // negative or not below the player's standingsPoint, and the player's ranking
                    // reaches its rankingPoint. For example, with standings 10 and rankingPoint
                    // 500, standingsPoint 7 and ranking 600 qualify; later rows are not checked.
                    isCurrent = (data[i].standings < 0 || curMemberInfo.standingsPoint <= data[i].standings) && !(curMemberInfo.ranking < data[i].rankingPoint);
                    if (isCurrent)
                        hasFound = true;
                }
                // The place is i+1, so only the first three rows get trophies and blessings.
                items[i].GetComponent<RankingRewardDisplay>().setData(data[i], country, i + 1, isCurrent);
                showAnItem(items[i]);
            }
            else
                hideAnItem(items[i]);
        }

        content.width = scrollField.width;
        // Six or fewer rows use the field height; otherwise height is the padding plus rows times
        // (row height plus margins), e.g. 0.4 + 10×(1+0.2) = 12.4.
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

    protected override void createNewElement(int i)
    {
        Transform newRecordDisplay = Instantiate(rankRewardDisplayPrefab);
        newRecordDisplay.GetComponent<RankingRewardDisplay>().initialize();
        items.Add(newRecordDisplay);
        content.addChild(newRecordDisplay.GetComponent<UIIcon>());

        // Row 0 sits the padding, top margin and half a height below the top, and each later row
        // sits one height plus both margins below the previous one, so rows must be created in
        // index order.
        Vector3 pos = new Vector3(4.28f, 0, -0.1f);
        float tmpHeight = newRecordDisplay.GetComponent<UIComponent>().height;

        switch (i)
        {
            case 0:
                pos.y = -(padding.y + margin.y + tmpHeight / 2f);
                break;
            default:
                pos.y = items[i - 1].localPosition.y;
                pos.y -= tmpHeight + margin.w + margin.y;
                break;
        }
        newRecordDisplay.localPosition = pos;
    }
}
