/*
 * Shows a store promotion as a tappable panel that toggles between a bare view and a detail view.
 * For event types 1 and 4, it adds a progress bar over the thresholds in condictions and a row of
 * reward boxes. setPromotionInfo and show call updateInfo, which finds the live event matching
 * storeEventData.id, fills the titles, rebuilds the boxes and progress, and then calls
 * showPromotionInfo. Each showPromotionInfo call displays one view and flips promotionpage to the
 * other value, so the field names the branch the next call will run. Reward boxes write
 * lastGotRewardNum, which the progress calculation then reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class StorePromotionDisplay : UIIcon
{
	private enum PromotionInfoPages{
		poster = 0,
		detail = 1
	}

	DatabaseManager dbManager;
	StoreDialog storeDialog;

	public UIButton goToSoulStoneShopButton;
	public TextMeshEx goToSoulStoneShopLabel;
	public UIButton checkRewardButton;
	public TextMeshEx checkRewardButtonLabel;
	public UIButton cancelButton;

	public UILabel mainTitle;
	public TextMeshEx mainTitleLabel;
	public UILabel subTitle;
	public TextMeshEx subTitleLabel;
	public UILabel hint;

	public UILabel currentSoulNum;
	public TextMeshEx currentSoulNumLabel;
	public UILabel lastRequireSoulNum;
	public TextMeshEx lastRequireSoulNumLabel;
	public UIIcon promotionProgress;
	public HealthBar promotionProgressBar;
	public UIIcon eventPromotion;
	public SpriteRenderer eventBgPromotion;
	public UIIcon eventBgDark;

	public Transform currentProgressPointHint;
	public UIIcon currentProgressPoint;

	private StoreEventDynamicInfoObejct storeEvent;
	private StoreEventStaticInfoObject storeEventData;

	List<Transform> items = new List<Transform>();
	/// <summary>
	/// Written by StorePromotionRewardBoxDisplay.setRewardBox and read by checkProgressSituation;
	/// it holds the index of the threshold just before the one currently being worked toward.
	/// </summary>
	public int lastGotRewardNum = 0;
	public Transform rewardBoxPrefab;

	private PromotionInfoPages promotionpage;

	public void initialize()
	{
		dbManager = DatabaseManager.getRuntime();

		storeDialog = GameObject.Find("StoreDialog").GetComponent<StoreDialog>();

		goToSoulStoneShopLabel.setText(dbManager.localeString("dialogs", "storePromotions", "goToSoulStoneShop"));
		hint.transform.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "storePromotions", "checkRewardHint"));
		checkRewardButtonLabel.setText(dbManager.localeString("dialogs", "storePromotions", "checkRewardTitle"));

		promotionProgressBar.initialize(1.0f);

		UIEventListener listener = GetComponent<UIEventListener>();
		listener.OnTapDelegateList += switchPromotionInfo;
		listener.OnPressEndDelegateList += switchPromotionInfo;;
		listener = cancelButton.transform.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += switchPromotionInfo;
		listener.OnPressEndDelegateList += switchPromotionInfo;;

		listener = goToSoulStoneShopButton.transform.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += goToSoulStoneShop;
		listener.OnPressEndDelegateList += goToSoulStoneShop;
		listener = checkRewardButton.transform.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += checkPromotionReward;
		listener.OnPressEndDelegateList += checkPromotionReward;

		hide();
	}

	/// <summary>
	/// Returns early without changing the view when no live event has this id. Because it ends in
	/// showPromotionInfo, every successful call also toggles the displayed view.
	/// </summary>
	private void updateInfo()
	{
		storeEvent = null;
		foreach (StoreEventDynamicInfoObejct dynamicInfo in dbManager.shop.storeEvents)
		{
			if (dynamicInfo.id == storeEventData.id)
			{
				storeEvent = dynamicInfo;
				break;
			}
		}
		if (storeEvent == null)
			return;

		mainTitleLabel.setText(storeEventData.title);
		subTitleLabel.setText(storeEventData.subtitle);

		if (storeEventData.type == 1 || storeEventData.type == 4)
		{
			currentSoulNumLabel.setText(string.Format("= <color=#D89FFFFF>{0}</color> ", storeEvent.amount));
			lastRequireSoulNumLabel.setText(string.Format("<color=#D89FFFFF>Max</color> = <color=#D89FFFFF>{0}</color>",
				storeEventData.condictions[storeEventData.condictions.Length - 1]));

			// Must come before checkProgressSituation, because the boxes set lastGotRewardNum as
			// they lay themselves out.
			getPromotionRewardBox();
			float rangPos = checkProgressSituation();

			promotionProgressBar.setHPimmed(rangPos);
			Vector3 t = new Vector3 (0, 0.234f, -0.2f);
			// The marker's x offset is width × fraction × 2, the same placement rule the reward
			// boxes use with (index + 1) / count.
			t.x += currentProgressPointHint.parent.Find("Health").GetComponent<UIIcon>().width * rangPos * 2;
			currentProgressPointHint.localPosition = t;
		}

		showPromotionInfo();
	}

	public void setPromotionInfo(StoreEventStaticInfoObject storeEventData)
	{
		this.storeEventData = storeEventData;
		updateInfo();
	}

	/// <summary>
	/// The poster branch shows titles and buttons laid out for the event type, disables the panel
	/// collider and logs an analytics event. The detail branch hides them and re-enables the
	/// collider so a tap on the panel toggles again.
	/// </summary>
	private void showPromotionInfo()
	{
		switch (promotionpage)
		{
		case PromotionInfoPages.poster:
			mainTitle.show();
			subTitle.show();
			cancelButton.show();
			goToSoulStoneShopButton.show();
			eventBgDark.show();

			if (storeEventData.type == 1 || storeEventData.type == 4)
			{
				mainTitle.transform.localPosition = new Vector3(0f, 0.93f, -0.2f);
				subTitle.transform.localPosition = new Vector3(0f, 0.54f, -0.2f);
				goToSoulStoneShopButton.transform.localPosition = new Vector3(-0.002f, -1.091f, -1.3f);
				hint.show();
				currentSoulNum.show();
				lastRequireSoulNum.show();
				promotionProgress.show();
				currentProgressPoint.show();
				checkRewardButton.hide();
			}
			else
			{
				mainTitle.transform.localPosition = new Vector3(0f, 0.11f, -0.2f);
				subTitle.transform.localPosition = new Vector3(0f, -0.28f, -0.2f);
				goToSoulStoneShopButton.transform.localPosition = new Vector3(0.65f, -1.043f, -1.3f);
				checkRewardButton.transform.localPosition = new Vector3(-0.65f, -1.043f, -1.3f);
				hint.hide();
				currentSoulNum.hide();
				lastRequireSoulNum.hide();
				promotionProgress.hide();
				currentProgressPoint.hide();
				checkRewardButton.show();
			}

			// With the collider off, only the cancel button, which also calls switchPromotionInfo,
			// returns to the bare view.
			GetComponent<Collider2D>().enabled = false;
			promotionpage = PromotionInfoPages.detail;

			AnalyticsManager.depositEvent(storeEventData.id.ToString());
			break;
		case PromotionInfoPages.detail:
			mainTitle.hide();
			subTitle.hide();
			hint.hide();
			cancelButton.hide();
			goToSoulStoneShopButton.hide();
			checkRewardButton.hide();
			currentSoulNum.hide();
			lastRequireSoulNum.hide();
			promotionProgress.hide();
			eventBgDark.hide();
			currentProgressPoint.hide();

			GetComponent<Collider2D>().enabled = true;
			promotionpage = PromotionInfoPages.poster;
			break;
		}
	}

	/// <summary>
	/// Creates boxes for any missing indexes but never destroys any. Example: with 5 boxes and 3
	/// thresholds, boxes 0–2 are refreshed and shown and 3–4 are hidden.
	/// </summary>
	private void getPromotionRewardBox()
	{
		if (items.Count < storeEventData.condictions.Length)
		{
			for (int i = items.Count; i < storeEventData.condictions.Length; i++)
			{
				createNewElement(i);
			}
		}

		for (int i = 0 ; i < items.Count ; i++)
		{
			if (i < storeEventData.condictions.Length)
			{
				items[i].GetComponent<StorePromotionRewardBoxDisplay>().setRewardBox(storeEventData, storeEvent);
				showAnItem(items[i]);
			}
			else
			{
				hideAnItem(items[i]);
			}
		}
	}

	protected void createNewElement(int i)
	{
		Transform reward = Instantiate(rewardBoxPrefab) as Transform;
		reward.GetComponent<StorePromotionRewardBoxDisplay>().initialize(i, this);
		items.Add(reward);
		promotionProgressBar.transform.GetComponent<UIIcon>().addChild(reward.GetComponent<UIIcon>());

		// Odd-index boxes mirror their label's y position, so neighbouring labels sit on opposite
		// sides.
		if (i % 2 != 0)
		{
			var postion = reward.Find("Label").localPosition;
			postion.y = -postion.y;
			reward.Find("Label").localPosition = postion;
		}
	}

	/// <summary>
	/// Hides a box by pushing it to z = 50 rather than deactivating it; showAnItem restores z to
	/// -0.3.
	/// </summary>
	protected void hideAnItem(Transform i)
	{
		Vector3 p =  i.localPosition;
		p.z = 50f;
		i.localPosition = p;
	}

	protected void showAnItem(Transform i)
	{
		Vector3 p = i.localPosition;
		p.z = -0.3f;
		i.localPosition = p;
	}

	/// <summary>
	/// Returns bar fill in 0..1, where each threshold owns an equal 1/n segment. Example:
	/// thresholds [100, 300, 600] and amount 200 make the boxes set lastGotRewardNum to 0, giving
	/// (1 + (200 − 100) / (300 − 100)) / 3 = 0.5. With amount 50, the branch gives 50 / 100 / 3 ≈
	/// 0.167, and any amount of 600 or more gives 1.
	/// </summary>
	private float checkProgressSituation()
	{
		if (storeEvent.amount >= storeEventData.condictions[storeEventData.condictions.Length - 1])
			return 1.0f;
		int comingGetAward = lastGotRewardNum + 1;
		int correctIndex = lastGotRewardNum > 0 ? lastGotRewardNum : 0;
		int condictionsCountNum = 0;
		if(correctIndex == 0 && storeEvent.amount < storeEventData.condictions[lastGotRewardNum])
		{
			condictionsCountNum = 0;
		}
		else
		{
			condictionsCountNum = lastGotRewardNum + 1;
		}

		if (condictionsCountNum == 0)
		{
			return ((storeEvent.amount / (float)storeEventData.condictions[condictionsCountNum])*(1.0f/ storeEventData.condictions.Length));
		}
		else
		{
			return ((comingGetAward + ((storeEvent.amount - storeEventData.condictions[correctIndex]) / (float)(storeEventData.condictions[condictionsCountNum] - storeEventData.condictions[correctIndex])))
				* (1.0f / storeEventData.condictions.Length));
		}
	}

	/// <summary>
	/// Setting detail first makes the updateInfo toggle land on the bare view with the collider
	/// enabled.
	/// </summary>
	public override void show()
	{
		promotionpage = PromotionInfoPages.detail;
		updateInfo();

		base.show();
	}

	public override void hide()
	{
		mainTitle.hide();
		subTitle.hide();
		hint.hide();
		cancelButton.hide();
		goToSoulStoneShopButton.hide();
		checkRewardButton.hide();
		currentSoulNum.hide();
		lastRequireSoulNum.hide();
		promotionProgress.hide();
		eventBgDark.hide();
		currentProgressPoint.hide();

		base.hide();
	}

	/// <summary>
	/// Forwards the cutoff to every child element so they clip to the same area as the panel.
	/// </summary>
	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
	{
		mainTitle.setCutoff(_cutoff, _cutoffArea);
		subTitle.setCutoff(_cutoff, _cutoffArea);
		hint.setCutoff(_cutoff, _cutoffArea);
		cancelButton.setCutoff(_cutoff, _cutoffArea);
		goToSoulStoneShopButton.setCutoff(_cutoff, _cutoffArea);
		checkRewardButton.setCutoff(_cutoff, _cutoffArea);
		currentSoulNum.setCutoff(_cutoff, _cutoffArea);
		lastRequireSoulNum.setCutoff(_cutoff, _cutoffArea);
		promotionProgress.setCutoff(_cutoff, _cutoffArea);
		eventBgDark.setCutoff(_cutoff, _cutoffArea);
		currentProgressPoint.setCutoff(_cutoff, _cutoffArea);

		base.setCutoff(_cutoff, _cutoffArea);
	}

	void switchPromotionInfo(GameObject go)
	{
		showPromotionInfo();
	}

	/// <summary>
	/// Always logs a "Join" event, but only type 4 navigates: it exits the store and opens
	/// houseDialogs for the Totem found by object name.
	/// </summary>
	void goToSoulStoneShop (GameObject go)
	{
		AnalyticsManager.depositEvent (storeEventData.id.ToString (), "Join");

		if(storeEventData.type == 4)
		{
			WindowManager wndManager = WindowManager.getRuntime ();
			Totem totem = GameObject.Find ("Totem(Clone)").GetComponent<Totem> ();
			storeDialog.exit (go);
			wndManager.open ("houseDialogs", totem);
		}
	}

	/// <summary>
	/// Shows the last threshold's rewards as information only, with getReward false.
	/// </summary>
	void checkPromotionReward (GameObject go)
	{
		AnalyticsManager.depositEvent (storeEventData.id.ToString (), "Info");

		int rewardID = storeEventData.condictions.Length-1;
		showPromotionReward(rewardID, false);
	}

	public void showPromotionReward(int rewardID, bool getReward)
	{
		storeDialog.showStoreEventRewardInfo(storeEventData, rewardID, getReward);
	}

}
