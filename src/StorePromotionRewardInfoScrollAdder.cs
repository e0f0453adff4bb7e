/*
 * Lays out reward icons in a scrollable grid. setRewards replaces the reward list. updateInfo then
 * grows the pool of item instances as needed, fills and shows one item per reward, hides the
 * surplus, and sizes the content. Items are reused across calls and are not destroyed here, so the
 * pool only grows. createNewElement places each new item by its row and column, relative to the
 * previous item in its row or the item above it.
 */
using UnityEngine;
using System.Collections.Generic;

public class StorePromotionRewardInfoScrollAdder : UIScrollFieldAdder
{
	private List<ItemInfoObject> rewards = new List<ItemInfoObject>();
	private List<Transform> items = new List<Transform>();
	/// <summary>
	/// With one item per row the grid is a single column, so the row index equals the item index.
	/// </summary>
	private int itemInRow = 1;
	private int totalPromotionRewardNum;

	public Transform rewardPrefab;

    public override void updateScrollFieldElements()
    {
    }

    public override void updateInfo()
	{
        content.transform.localPosition = Vector3.zero;

        // New items are created in ascending index order, which createNewElement depends on when
        // it reads earlier items' positions.
        if (items.Count < rewards.Count)
        {
            for (int i = items.Count; i < rewards.Count; ++i)
            {
                createNewElement(i);
            }
        }

		for (int i = 0; i < items.Count; ++i)
		{
			if (i < rewards.Count)
			{
				items[i].GetComponent<PvEGiftDisplay>().setGift(rewards[i]);
				showAnItem(items[i]);
			}
			else
			{
				hideAnItem(items[i]);
			}
        }
        
		content.width = scrollField.width;
		// Four or fewer rewards fill exactly the field height. Otherwise the height is the padding
		// plus, for each row, the item height and vertical margins; for example, 6 rewards at one
		// per row make 6 rows. items[0] exists here because the pool was just grown to cover every
		// reward.
		if (rewards.Count <= 4)
		{
			content.height = scrollField.height;
		}
		else
		{
			content.height = padding.y + padding.w;
			content.height += items[0].GetComponent<UIComponent>().height * Mathf.Ceil((float)rewards.Count / (float)itemInRow);
			content.height += (margin.y + margin.w) * Mathf.Ceil((float)rewards.Count / (float)itemInRow);
		}
	}

    public void setRewards(ItemInfoObject[] gifts)
    {
        rewards.Clear();
        rewards.AddRange(gifts);
    }


    protected override void createNewElement(int i)
    {
        Transform item = Instantiate(rewardPrefab) as Transform;

        item.GetComponent<PvEGiftDisplay>().initialize();

        items.Add(item);
        content.addChild(item.GetComponent<UIIcon>());

        // update the position
        Vector3 itemPos = new Vector3(0, 0, -0.2f);
        float itemWidth = item.GetComponent<UIComponent>().width;
        float itemHeight = item.GetComponent<UIComponent>().height;

        // n is the column and m the row; for example, with two per row, index 3 is column 1 of row
        // 1.
        int n = i % itemInRow;
        int m = i / itemInRow;
        if (n == 0)
        {
            itemPos.x = padding.x + margin.x + itemWidth/2;
        }
        else
        {
            // This relies on item i - 1 already having been placed.
            itemPos.x = items[i - 1].localPosition.x;
            itemPos.x += itemWidth + margin.z + margin.x;
        }
        if (m == 0)
        {
            itemPos.y = -(padding.y + margin.y + itemHeight / 2);
        }
        else
        {
            // Steps one item height plus margins below the item directly above.
            itemPos.y = items[i - itemInRow].localPosition.y;
            itemPos.y -= itemHeight + margin.w + margin.y;
        }

        item.localPosition = itemPos;
    }
}
