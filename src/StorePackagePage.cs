/*
 * Shows one purchasable store event package: its description, a countdown until it stops selling,
 * how many are left under its global or personal cap, and a buy button. The page is set up by
 * initialize, bound to an event by setEvent and refreshed by updateInfo. Once both info objects
 * are set, Update recomputes the deadline every frame and enables the buy button only while time
 * remains and the cap allows. Buying runs a coroutine that subscribes onPurchaseFinish on the
 * dialog's purchaser and waits until that callback clears isCheckingOrder. On success it grants
 * the first gift set and raises the local purchase counters.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class StorePackagePage : UIIcon, IStorePage
{
	/// <summary>
	/// Sentinel deadline in milliseconds, substituted when an event's holdingTime is -1. Any
	/// computed deadline at or above it shows zero time left but keeps the button governed by
	/// checkLimit.
	/// </summary>
	private const long noLimitTime = 32503687200000;

	private DatabaseManager dbManager;
	private StoreDialog storeDialog;

	[Header("---- Component Handlers ---------------------------")]
	public UIIcon timeLeftPanel;
	public TextMeshEx timeLeft;
	public TextMeshEx timeLeftTitle;

	public UIIcon packageLeftPanel;
	public TextMeshEx packageLeft;
	public TextMeshEx packageLeftTitle;

	public UIButton buyButton;
	public SpriteRenderer storeBanner;

	StorePackageTextScrollAdder storePackageTextScrollAdder;

	/// <summary>
	/// Deadline in milliseconds on the same clock as DatabaseManager.now, rebuilt each frame in
	/// Update; 0 means no time is left.
	/// </summary>
	long activeTime;

	StoreEventStaticInfoObject staticInfo;
	StoreEventDynamicInfoObejct dynamicInfo;

	/// <summary>
	/// True from the start of buyCashItem until onPurchaseFinish runs; it blocks a second purchase
	/// and is the flag the coroutine polls.
	/// </summary>
	bool isCheckingOrder;
	int orderResult;

	/// <summary>
	/// Must run before setEvent, because setEvent reads dbManager and the scroll adder that are
	/// assigned here. Tap and press-end both call clickBuyBtn. StartCoroutine runs buyCashItem up
	/// to its first yield, which sets isCheckingOrder, so the second call returns early.
	/// </summary>
	public void initialize(StoreDialog storeDialog)
	{
		dbManager = DatabaseManager.getRuntime();

		this.storeDialog = storeDialog;

		storePackageTextScrollAdder = transform.Find("TextScrollField").GetComponent<StorePackageTextScrollAdder>();
		storePackageTextScrollAdder.initializingAdder();

		timeLeftTitle.setText(dbManager.localeString("dialogs", "store", "timeLeft"));

		buyButton.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "shop", "buy"));
		UIEventListener listener = buyButton.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += clickBuyBtn;
		listener.OnPressEndDelegateList += clickBuyBtn;

		hide();
	}

	public void setEvent(StoreEventDynamicInfoObejct dynamicInfo)
	{
		this.dynamicInfo = dynamicInfo;
		staticInfo = dbManager.shop.storeEventData[dynamicInfo.id];

		storePackageTextScrollAdder.setText(staticInfo);
	}

	/// <summary>
	/// Deadline rule: when the server reports an activation time, the deadline is that time plus
	/// holdingTime minutes, capped at endTime. Otherwise the deadline is endTime while now is
	/// before it, else 0. Example: activeTime 1,000,000 ms and holdingTime 30 give 1,000,000 +
	/// 1,800,000 = 2,800,000, unless endTime is earlier.
	/// </summary>
	void Update()
	{
		if (dynamicInfo == null || staticInfo == null)
			return;

		if (dynamicInfo.activeTime > 0)
		{
			long holdingTime = staticInfo.holdingTime == -1 ? noLimitTime : staticInfo.holdingTime * 60 * 1000;
			activeTime = dynamicInfo.activeTime + holdingTime;

			if (staticInfo.endTime < activeTime)
				activeTime = staticInfo.endTime;
		}
		else if (DatabaseManager.now < staticInfo.endTime)
		{
			activeTime = staticInfo.endTime;
		}
		else
		{
			activeTime = 0;
		}

		// Reached only when the deadline came from the noLimitTime sentinel and was not lowered by
		// endTime.
		if (activeTime >= noLimitTime)
		{
			timeLeft.setText(UILabel.getTimeLeftString(0));
			buyButton.enabled = checkLimit();
		}
		else if (DatabaseManager.now < activeTime)
		{
			// TimeSpan ticks are 100 ns, so milliseconds × 10000 converts them. Days > 1 means at
			// least two whole days, e.g. 2 days 3 hours shows "2 Days"; anything under two days
			// uses the detailed time string.
			TimeSpan time = new TimeSpan((activeTime - DatabaseManager.now) * 10000);

			if (time.Days > 1)
			{
				timeLeft.setText(time.Days + " Days");
			}
			else
			{
				timeLeft.setText(UILabel.getTimeLeftString(activeTime - DatabaseManager.now));

			}
			buyButton.enabled = checkLimit();
		}
		else
		{
			timeLeft.setText(UILabel.getTimeLeftString(0));
			buyButton.enabled = false;
		}
	}

	/// <summary>
	/// Refreshes the cap label and button, then starts fetching the banner image; the sprite is
	/// assigned whenever the coroutine's callback fires.
	/// </summary>
	public void updateInfo()
	{
		if (staticInfo != null)
		{
			setLimit();
			buyButton.enabled = checkLimit();
		}

		StartCoroutine(staticInfo.fetchBannerImageToSprite((Sprite r) => {
			storeBanner.sprite = r;
		}));
	}

	/// <summary>
	/// A server-wide cap takes precedence over a personal cap, and the label shows remaining/limit,
	/// e.g. limit 100 and count 37 give "63/100". When neither cap is above zero, the label shows
	/// "--/--".
	/// </summary>
	void setLimit()
	{
		if (staticInfo.serverFinishLimit > 0)
		{
			packageLeftTitle.setText(dbManager.localeString("dialogs", "store", "globalLimit"));
			packageLeft.setText((staticInfo.serverFinishLimit - dynamicInfo.serverFinishCount) + "/" + staticInfo.serverFinishLimit);
		}
		else if (staticInfo.personalFinishLimit > 0)
		{
			packageLeftTitle.setText(dbManager.localeString("dialogs", "store", "personalLimit"));
			packageLeft.setText((staticInfo.personalFinishLimit - dynamicInfo.personalFinishCount) + "/" + staticInfo.personalFinishLimit);
		}
		else
		{
			packageLeftTitle.setText(dbManager.localeString("dialogs", "store", "globalLimit"));
			packageLeft.setText("--/--");
		}
	}

	/// <summary>
	/// When a server cap is set, the personal count is also compared against personalFinishLimit.
	/// With neither cap above zero, the package stays buyable.
	/// </summary>
	bool checkLimit()
	{
		if (staticInfo == null)
			return false;
		
		if (staticInfo.serverFinishLimit > 0)
		{
			if (dynamicInfo.serverFinishCount >= staticInfo.serverFinishLimit)
				return false;

			if (dynamicInfo.personalFinishCount >= staticInfo.personalFinishLimit)
				return false;
		}
		else if (staticInfo.personalFinishLimit > 0)
		{
			if (dynamicInfo.personalFinishCount >= staticInfo.personalFinishLimit)
				return false;
		}

		return true;
	}

	public void clickBuyBtn(GameObject go)
	{
		if(isCheckingOrder)
			return;

		StartCoroutine(buyCashItem());
	}

	/// <summary>
	/// Subscribes before calling Buy so the callback is in place even if it fires at once. The
	/// callback unsubscribes itself, so each purchase leaves no handler behind. The loop yields one
	/// frame at a time until the result arrives, and only then hides the connecting splash.
	/// </summary>
	IEnumerator buyCashItem()
	{
		SystemDialog.showConnectingSplash();
		isCheckingOrder = true;
		storeDialog.purchaser.onPurchaseFinish += onPurchaseFinish;
		storeDialog.purchaser.Buy(staticInfo.id, staticInfo.itemId);

		while (isCheckingOrder)
		{
			yield return null;
		}
		SystemDialog.hideConnectingSplash();

		if(orderResult == (int)Purchaser.PurchaseResult.Success) //purchase_success
		{
			storeDialog.showStoreEventRewardInfo(staticInfo, 0, true);
			int peopleCreated = 0;
			// Only gift set 0 is granted here. Gifts with types in the checked range also add
			// their amount to peopleCreated, which drives the conversion notice.
			for (int i = 0; i < staticInfo.gifts[0].Length; ++i)
			{
				staticInfo.gifts[0][i].addToTribe(dbManager.tribeInfo);

				if (staticInfo.gifts[0][i].type >= 5001 && staticInfo.gifts[0][i].type <= 5999)	//	full-random person.
					peopleCreated += staticInfo.gifts[0][i].amount;
			}

			if (peopleCreated > 0) yield return StartCoroutine(SystemDialog.confirmDialog(string.Format(dbManager.localeString("dialogs", "mail", "convertPeople"), peopleCreated), ""));

			//update 7 days task for depositCash missions.
			SystemDialog.showConnectingSplash(0.1f);
			// Reloads the 7-day tasks before counting this purchase toward the depositCash mission
			// group.
			yield return StartCoroutine(dbManager.read7DayTasks(dbManager.missionCenter));
			SystemDialog.hideConnectingSplash();
			dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.depositCash, 1);

			// Both counters are raised locally, so setLimit and the per-frame checkLimit reflect
			// this purchase at once.
			dynamicInfo.serverFinishCount++;
			dynamicInfo.personalFinishCount++;
			setLimit();
		}
		else if (orderResult == (int)Purchaser.PurchaseResult.UserCancelled)	//purchase_cancel
		{
			yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "purchase", "cancel"), ""));
		}
		else									//purchase_fail, invalid_order, belongs_other_user
		{
			yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "purchase", "fail"), ""));
		}
	}

	/// <summary>
	/// Runs once per Buy: it detaches itself, stores the result and releases the waiting loop in
	/// buyCashItem.
	/// </summary>
	public void onPurchaseFinish(Purchaser.PurchaseResult result)
	{
		storeDialog.purchaser.onPurchaseFinish -= onPurchaseFinish;
		isCheckingOrder = false;
		orderResult = (int)result;
	}
}
