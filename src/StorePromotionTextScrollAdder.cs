/*
 * Shows one promotion's text in a scroll field and sizes the content to fit it. When getReward is
 * set, a localized completion message is chosen by event type; otherwise the description is shown.
 * The content is then sized to the text height plus padding, and is never shorter than the field.
 */
using UnityEngine;

public class StorePromotionTextScrollAdder : UIScrollFieldAdder
{
	private DatabaseManager dbManager;
	private TextMeshEx text;

	public override void initializingAdder()
	{
		dbManager = DatabaseManager.getRuntime();
		text = transform.Find("Content/Hint").GetComponent<TextMeshEx>();

		base.initializingAdder();
	}

	public void setText(StoreEventStaticInfoObject storeEventStaticInfoObject, int rewardID, bool getReward)
	{
		if (getReward)
		{
			// Types 1 and 4 format the title with the condition at rewardID. Types 2 and 3 use the
			// title only. Any other type falls back to the description.
			if (storeEventStaticInfoObject.type == 1)
			{
				text.setText(string.Format(dbManager.localeString("dialogs", "storePromotions", "finishAccumulatedRefill"), storeEventStaticInfoObject.title, storeEventStaticInfoObject.condictions[rewardID]));
			}
			else if (storeEventStaticInfoObject.type == 2 || storeEventStaticInfoObject.type == 3)
			{
				text.setText(string.Format(dbManager.localeString("dialogs", "storePromotions", "finishSingleRefill"), storeEventStaticInfoObject.title));
			}
			else if (storeEventStaticInfoObject.type == 4)
			{
				text.setText(string.Format(dbManager.localeString("dialogs", "storePromotions", "finishAccumulatedSpending"), storeEventStaticInfoObject.title, storeEventStaticInfoObject.condictions[rewardID]));
			}
			else
			{
				text.setText(storeEventStaticInfoObject.desc);
			}
		}
		else
		{
			text.setText(storeEventStaticInfoObject.desc);
		}

		content.width = scrollField.width;
		// For example, padding 0.2 and 0.2 with text 3.0 high gives 3.4. If the field is 5 high,
		// the next step raises the height to 5.
		content.height = padding.y + padding.w + text.renderer.bounds.size.y;
		if (content.height < scrollField.height)
		{
			content.height = scrollField.height;
		}
	}
}
