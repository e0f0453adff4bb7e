/*
 * Keeps one page per valid store event, keyed by event id, and shows only the page whose id
 * matches storeDialog.selectedEventId. updateInfo creates missing pages from a prefab picked by
 * groupId and prepares each one through IStorePage in the order initialize, setEvent, updateInfo.
 * On later calls it refreshes existing pages and hides them, so onSelectChanged must follow to
 * show one again. Pages stay in the dictionary once created, and show is overridden to do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class StorePageField : UIIcon
{
	DatabaseManager dbManager;
	StoreDialog storeDialog;
	public Transform storeSoulGemPagePrefab;
	public Transform storeCoinPagePrefab;
	public Transform storeMonthlyPagePrefab;
	public Transform storePackagePagePrefab;

	Dictionary<int, Transform> eventPages = new Dictionary<int, Transform>();

	public void initialize(StoreDialog dialog)
	{
		dbManager = DatabaseManager.getRuntime();
		storeDialog = dialog;
	}

	public void onSelectChanged()
	{
		foreach (KeyValuePair<int, Transform> kv in eventPages)
		{
			kv.Value.GetComponent<UIIcon>().hide();
		}

		// If the selected id has no page, every page stays hidden.
		if (eventPages.ContainsKey(storeDialog.selectedEventId))
		{
			eventPages[storeDialog.selectedEventId].GetComponent<UIIcon>().show();
		}
	}

	public void updateInfo()
	{
		foreach (StoreEventDynamicInfoObejct dynamicInfo in dbManager.shop.validStoreEvents)
		{
			if (eventPages.ContainsKey(dynamicInfo.id))
			{
				eventPages[dynamicInfo.id].GetComponent<IStorePage>().updateInfo();
				eventPages[dynamicInfo.id].GetComponent<UIIcon>().hide();
			}
			else
			{
				StoreEventStaticInfoObject staticInfo = dbManager.shop.storeEventData[dynamicInfo.id];

				Transform pageTransform = null;
				// groupId 1, 2 and 8 choose their own prefabs; every other value falls back to the
				// package page.
				if (staticInfo.groupId == 1)
					pageTransform = Instantiate<Transform>(storeSoulGemPagePrefab);
				else if (staticInfo.groupId == 2)
					pageTransform = Instantiate<Transform>(storeCoinPagePrefab);
				else if (staticInfo.groupId == 8)
					pageTransform = Instantiate<Transform>(storeMonthlyPagePrefab);
				else
					pageTransform = Instantiate<Transform>(storePackagePagePrefab);

				addChild(pageTransform.GetComponent<UIIcon>());
				eventPages.Add(dynamicInfo.id, pageTransform);

				IStorePage storePage = pageTransform.GetComponent<IStorePage>();
				storePage.initialize(storeDialog);
				storePage.setEvent(dynamicInfo);
				storePage.updateInfo();

				// Each new page sits at the field's origin with a small z offset of -0.1.
				Vector3 t = new Vector3(0f, 0f, -0.1f);
				pageTransform.localPosition = t;
			}
		}
	}

	public override void show()
	{
	}
}
