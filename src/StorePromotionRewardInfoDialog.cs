/*
 * A modal that lists the gifts of one reward tier of a store event, with a description and a title
 * chosen by event type. open is a coroutine: it stores the event, tier and getReward flag, shows
 * the dialog (show fills the content through updateInfo), plays a bounce and a sound, and then
 * waits. It polls each frame until onExit sets result to 1 from the cancel or confirm button, then
 * hides. A caller can yield on open to wait until the dialog is closed.
 */
using UnityEngine;
using System.Collections;

public class StorePromotionRewardInfoDialog : UIDialog
{

	DatabaseManager dbManager;

	StorePromotionRewardInfoScrollAdder storePromotionRewardInfoScrollAdder;
	StorePromotionTextScrollAdder storePromotionTextScrollAdder;
	TextMeshEx title;
	UIIcon getRewardPage;
	UIButton confirmBtn;

	StoreEventStaticInfoObject storeEventStaticInfoObject;
	int rewardID;
	bool getReward;

	int result;

	public override void initialize()
	{
		dbManager = DatabaseManager.getRuntime();

		storePromotionRewardInfoScrollAdder = transform.Find("RewardScrollField").GetComponent<StorePromotionRewardInfoScrollAdder>();
		storePromotionRewardInfoScrollAdder.initializingAdder();
		storePromotionTextScrollAdder = transform.Find("TextScrollField").GetComponent<StorePromotionTextScrollAdder>();
		storePromotionTextScrollAdder.initializingAdder();
		title = transform.Find("Title/Label").GetComponent<TextMeshEx>();
		getRewardPage = transform.Find("GetRewardPage").GetComponent<UIIcon>();
		confirmBtn = transform.Find("ConfirmBtn").GetComponent<UIButton>();

		confirmBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "confirm"));

		UIEventListener listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onExit;
		listener.OnPressEndDelegateList += onExit;
		listener = confirmBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onExit;
		listener.OnPressEndDelegateList += onExit;

		UIEventListener.setToFullScreen(GetComponent<BoxCollider2D>());

		hide();
	}

	private void updateInfo()
	{
		// gifts is indexed by tier; StorePackagePage passes tier 0.
		storePromotionRewardInfoScrollAdder.setRewards(storeEventStaticInfoObject.gifts[rewardID]);
		storePromotionRewardInfoScrollAdder.updateInfo();
		storePromotionTextScrollAdder.setText(storeEventStaticInfoObject, rewardID, getReward);

		// With getReward set, the title reads as a claim and the reward page and confirm button
		// appear. Otherwise, types 1 and 4 format the tier's threshold into localized text, other
		// types use the event title, and only the cancel button can close the dialog.
		if (getReward)
		{
			title.setText(dbManager.localeString("dialogs", "storePromotions", "getRewardTitle"));
			getRewardPage.show();
			confirmBtn.show();
		}
		else
		{
			switch (storeEventStaticInfoObject.type)
			{ // refill.
				case 1:	title.setText(string.Format(dbManager.localeString("dialogs", "storePromotions", "accumulatedRefill"), storeEventStaticInfoObject.condictions[rewardID])); break;
				case 2: title.setText(storeEventStaticInfoObject.title); break;
				case 3: title.setText(storeEventStaticInfoObject.title); break;
				case 4: title.setText(string.Format(dbManager.localeString("dialogs", "storePromotions", "accumulatedSpending"), storeEventStaticInfoObject.condictions[rewardID])); break;
				default: title.setText(storeEventStaticInfoObject.title); break;
			}

			getRewardPage.hide();
			confirmBtn.hide();
		}
	}

	public IEnumerator open(StoreEventStaticInfoObject storeEventStaticInfoObject, int rewardID, bool getReward)
	{
		this.storeEventStaticInfoObject = storeEventStaticInfoObject;
		this.rewardID = rewardID;
		this.getReward = getReward;

		// Reset before showing, so a 1 left over from a previous close cannot end this wait
		// immediately.
		result = -1;
		show();

		// Adds a new BouncyEffect component on every open.
		gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
		SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);

		while (true)
		{
			if (result == 1)
				break;

			yield return null;
		}

		close();
	}

	public override void show()
	{
		updateInfo();

		base.show();
	}

	public void close()
	{
		hide();
	}

	/// <summary>
	/// Hides the reward page and confirm button explicitly before the base hide, so the next open
	/// starts with neither visible.
	/// </summary>
	public override void hide()
	{
		getRewardPage.hide();
		confirmBtn.hide();

		base.hide();
	}

	public void onExit(GameObject go)
	{
		result = 1;
	}
}
