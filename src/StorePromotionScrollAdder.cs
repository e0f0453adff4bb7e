/*
 * Lists the store promotions that are currently running, one per row. updateInfo rebuilds the
 * event list from shop data and grows the display pool. It fills each shown item and starts a
 * coroutine per item that loads its banner into that display, then hides surplus items, resets the
 * scroll position and sizes the content. getStorePromotionInfo keeps only events that have static
 * data, a title, and a current time strictly between start and end. It shows a no-promotions hint
 * when none remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class StorePromotionScrollAdder : UIScrollFieldAdder
{
	private DatabaseManager dbManager;
	private TextMeshEx hint;

	public Transform storePromotionDisplayPrefab;
	private List<Transform> items = new List<Transform>();
	private List<StoreEventStaticInfoObject> storeEventList = new List<StoreEventStaticInfoObject>();

	public override void initializingAdder()
	{
		dbManager = DatabaseManager.getRuntime();
		hint = transform.Find("Content/Hint").GetComponent<TextMeshEx>();

		base.initializingAdder();
	}

    public override void updateInfo()
	{
		getStorePromotionInfo();

		if (items.Count < storeEventList.Count)
		{
			for (int i = items.Count; i < storeEventList.Count; i++)
			{
				createNewElement(i);
			}
		}

		for (int i = 0; i < items.Count; ++i)
		{
			if (i < storeEventList.Count)
			{
				var display = items[i].GetComponent<StorePromotionDisplay>();
				display.setPromotionInfo(storeEventList[i]);
				
				// display is declared inside the loop body, so each callback writes the banner
				// into its own item's display whenever the image arrives. Every call to updateInfo
				// starts a fresh fetch for each shown item.
				StartCoroutine(storeEventList[i].fetchBannerImageToSprite( (r) => {
					display.eventBgPromotion.sprite = r;
				}));

				showAnItem(items[i]);
			}
			else
			{
				hideAnItem(items[i]);
			}
        }
        
        content.transform.localPosition = Vector3.zero;

        content.width = scrollField.width;
		// Fewer than two events fill exactly the field height. Otherwise the height is the padding
		// plus, for each event, the item height and vertical margins. For example, with padding
		// 0.2 and 0.2, item height 2, margins 0.1 and 0.1 and 3 events, the height is 0.4 + 6 +
		// 0.6 = 7.0.
		if (storeEventList.Count < 2)
		{
			content.height = scrollField.height;
		}
		else
		{
			content.height = padding.y + padding.w;
			content.height += items[0].GetComponent<UIComponent>().height * storeEventList.Count;
			content.height += (margin.y + margin.w) * storeEventList.Count;
		}
	}

	private void getStorePromotionInfo()
	{
		storeEventList.Clear();

		foreach (StoreEventDynamicInfoObejct eventInfo in dbManager.shop.storeEvents)
		{
			if (dbManager.shop.storeEventData.ContainsKey(eventInfo.id))
			{
				StoreEventStaticInfoObject info = dbManager.shop.storeEventData[eventInfo.id];
				// The comparisons are strict, so an event is excluded at exactly its start or end
				// time.
				if (info.startTime < DatabaseManager.now && DatabaseManager.now < info.endTime && !string.IsNullOrEmpty(info.title))
				{
					storeEventList.Add(info);
				}
			}
		}

		if (storeEventList.Count > 0)
		{
			// The hint text lives inside the same content area, so it is cleared whenever there is
			// a list to show.
			hint.setText(string.Empty);
		}
		else
		{
			hint.setText(dbManager.localeString("dialogs", "storePromotions", "noPromotionhint"));
		}
	}

	protected override void createNewElement(int i)
	{
        Transform item = Instantiate(storePromotionDisplayPrefab) as Transform;

        item.GetComponent<StorePromotionDisplay>().initialize();

        items.Add(item);
        content.addChild(item.GetComponent<UIIcon>());

        // update the position
        Vector3 itemPos = new Vector3(3.54f, 0, -0.1f);
        float itemHeight = item.GetComponent<UIComponent>().height;

		int m = i;
        if (m == 0)
        {
            itemPos.y = -(padding.y + margin.y + itemHeight/2);
        }
        else
        {
            // Stacks each item one item height plus margins below the previous one.
            itemPos.y = items[i - 1].localPosition.y;
            itemPos.y -= itemHeight + margin.w + margin.y;
        }

        item.localPosition = itemPos;
    }
}
