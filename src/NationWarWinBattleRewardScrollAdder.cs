/*
 * Fills the win-reward scroll list from nationWarSettings.winRewards. Row objects are instantiated
 * from the prefab only when more are needed and are then reused, surplus rows are hidden, and each
 * new row is placed below the previous one. updateInfo resets the content position. It sets the
 * content height to the scroll field height for four rewards or fewer, and otherwise to the
 * padding plus one row height and margins per reward.
 */
using UnityEngine;
using System.Collections.Generic;

public class NationWarWinBattleRewardScrollAdder : UIScrollFieldAdder
{
	DatabaseManager dbManager;
	
	public Transform rankingRewardDisplayPrefab = null;
	
	List<Transform> items = new List<Transform>();
	
	List<RankRewardInfoObject> rankRewardList = new List<RankRewardInfoObject>();
	
	public override void initializingAdder()
	{
		dbManager = DatabaseManager.getRuntime();
		
		base.initializingAdder();
	}
	
	public void setRankRewardList()
	{
		rankRewardList.Clear();
		// The list is replaced on each call, so rewards removed from the settings drop out of the
		// display.
		rankRewardList.AddRange(dbManager.nationWarSettings.winRewards);
		
		updateInfo();
	}
	
	public override void updateInfo()
	{
		if (items.Count < rankRewardList.Count)
		{
			// 추가로 필요한 만큼 생성
			for (int i = items.Count ; i < rankRewardList.Count; ++i)
			{
				// The row count only grows; rows left over from a longer list are hidden below
				// rather than destroyed.
				createNewElement(i);
			}
		}
		
		for (int i = 0 ; i < items.Count; ++i)
		{
			if (i < rankRewardList.Count)
			{
				items[i].GetComponent<NationWarWinBattleRewardDisplay>().setReward(rankRewardList[i]);
				showAnItem(items[i]);
			}
			else
			{
				hideAnItem(items[i]);
			}
		}
		
		// Resetting the position scrolls the list back to the top on every update.
		content.transform.localPosition = Vector3.zero;
		content.width = scrollField.width;
		if (rankRewardList.Count <= 4)
			content.height = scrollField.height;
		else
		{
			content.height = padding.y + padding.w;
			// The first row's height is used for all rows. Example: padding y + w = 0.2, height 1,
			// margins y + w = 0.1 and 6 rewards give 0.2 + 6 + 0.6 = 6.8.
			content.height += items[0].GetComponent<UIComponent>().height * rankRewardList.Count;
			content.height += (margin.y + margin.w) * rankRewardList.Count;
		}
	}

	protected override void createNewElement(int i)
	{
		Transform element = (Transform)Instantiate(rankingRewardDisplayPrefab);
		element.GetComponent<NationWarWinBattleRewardDisplay>().initialize();
		items.Add(element);
		
		content.addChild(element.GetComponent<UIIcon>());
		
		// x and z are fixed for every row; only y is computed.
		Vector3 position = new Vector3(3.52f,-0.49f,-0.1f);
		float height = element.GetComponent<UIComponent>().height;
		int index = i;
		if (index == 0)
		{
			// Example: height 1, padding.y 0.1 and margin.y 0.05 put row 0 at -0.65; with margin.w
			// 0.05, row 1 goes at -0.65 - 1.1 = -1.75.
			position.y = -(padding.y + margin.y + height / 2);
		}
		else
		{
			position.y = items[i - 1].localPosition.y;
			position.y += -(height + margin.w + margin.y);
		}
		element.localPosition = position;
	}
}
