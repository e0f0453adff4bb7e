/*
 * Store page for purchases tied to hocMemberInfo.endTime. It has three buy slots, each tied by
 * index to an entry of dailyIncomeEvents, showing current and pre-discount prices, token and day
 * rewards, plus a live countdown to the end time. A purchase goes through StoreDialog's shared
 * Purchaser: buyCashItem subscribes onPurchaseFinish, starts the order and waits each frame until
 * the callback clears isCheckingOrder and stores the result. On success the gifts are applied and
 * StoreDialog reloads all store data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class StoreMonthlyPage : UIIcon, IStorePage
{
	private DatabaseManager dbManager;
	private StoreDialog storeDialog;

	[Header("---- Component Handlers ---------------------------")]
	public TextMeshEx hintLabel;
	public UIIcon timePanel;
	public UILabel timerHint;
	public TextMeshEx countdown;
	public TextMeshEx timerLabel;
	public UIIcon infoBubble;
	public TextMeshEx infoLabel;
	public UIScrollField infoScrollField;
	public UIContent infoContent;
	public UIButton infoButton;
	public UIIcon infoCloseBG;
	public List<UIButton> buyButton = new List<UIButton>();
	public List<TextMeshEx> buyLabel = new List<TextMeshEx>();
	public List<TextMeshEx> dayLabel = new List<TextMeshEx>();
	public List<TextMeshEx> daysLabel = new List<TextMeshEx>();
	public List<TextMeshEx> refundLabel = new List<TextMeshEx>();
	public List<TextMeshEx> refundNumber = new List<TextMeshEx>();
	public List<TextMeshEx> originLabel = new List<TextMeshEx>();
	
	/// <summary>
	/// Discount rate per slot. The crossed-out price is the paid price divided by one minus this
	/// rate.
	/// </summary>
	private float[] discount = new float[] { 0.7f, 0.80f, 0.87f };

	private StoreEventStaticInfoObject currentBuyInfo;
	/// <summary>
	/// True from the start of an order until onPurchaseFinish runs. The buy callbacks return early
	/// while it is set, so this page runs only one order at a time.
	/// </summary>
	private bool isCheckingOrder;
	/// <summary>
	/// Holds the Purchaser.PurchaseResult of the last finished order, cast to int.
	/// </summary>
	private int orderResult = 0;

	public void initialize(StoreDialog storeDialog)
	{
		dbManager = DatabaseManager.getRuntime();
		this.storeDialog = storeDialog;

		for(int i = 0 ; i < 3 ; i ++)
		{
			daysLabel[i].setText(dbManager.localeString("dialogs", "storeMonthly", "days"));
			refundLabel[i].setText(dbManager.localeString("dialogs", "storeMonthly", "refund"));
		}
		hintLabel.setText(dbManager.localeString("dialogs", "storeMonthly", "hint"));
		timerLabel.setText(dbManager.localeString("dialogs", "storeMonthly", "timer"));
		timerHint.transform.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "storeMonthly", "timerHint"));
		infoButton.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "storeMonthly", "hintButton"));
		infoLabel.setText(dbManager.localeString("dialogs", "storeMonthly", "info"));
		
		// The scroll content is never shorter than the field; a longer info text gets its own
		// height plus 0.1.
		if( infoLabel.renderer.bounds.size.y < infoScrollField.height ){
			infoContent.height = infoScrollField.GetComponent<UIScrollField>().height;
		} else {
			infoContent.height = infoLabel.renderer.bounds.size.y + 0.1f;
		}
		
		timerHint.hide();
		infoBubble.hide();
		
		UIEventListener eventList = buyButton[0].GetComponent<UIEventListener>();
		eventList.OnTapDelegateList += clickBuyBtn1;
		eventList.OnPressEndDelegateList += clickBuyBtn1;
		
		eventList = buyButton[1].GetComponent<UIEventListener>();
		eventList.OnTapDelegateList += clickBuyBtn2;
		eventList.OnPressEndDelegateList += clickBuyBtn2;
		
		eventList = buyButton[2].GetComponent<UIEventListener>();
		eventList.OnTapDelegateList += clickBuyBtn3;
		eventList.OnPressEndDelegateList += clickBuyBtn3;

		eventList = infoButton.GetComponent<UIEventListener>();
		eventList.OnTapDelegateList += openInfoBubble;
		eventList.OnPressEndDelegateList += openInfoBubble;

		eventList = infoCloseBG.GetComponent<UIEventListener>();
		eventList.OnTapDelegateList += closeInfoBubble;
		eventList.OnPressEndDelegateList += closeInfoBubble;

		hide();
	}

	void Update()
	{
		// Both times are in milliseconds, and TimeSpan ticks are 100 ns, hence the factor of
		// 10000. With 3 days left (259200000 ms), TotalDays is 3 and the text is the day count
		// plus the localized days word. At 2 days or less the text comes from
		// UILabel.getTimeLeftString, and a past end time gives a negative span that takes this
		// second branch.
		long countTime = dbManager.tribeInfo.hocMemberInfo.endTime - DatabaseManager.now;
		
		string timeString = "";
		TimeSpan remainTime = new TimeSpan(countTime * 10000);
		if (remainTime.TotalDays > 2)
		{
			timeString = (Mathf.FloorToInt((float)remainTime.TotalDays)).ToString() + " " + dbManager.localeString("dialogs", "storeMonthly", "days");
		}
		else
		{
			timeString = UILabel.getTimeLeftString(countTime);
		}
		
		this.countdown.setText(timeString);
	}
	
	public void setEvent(StoreEventDynamicInfoObejct dynamicInfo)
	{
		
	}

	
	//  更新price的taps
	public void updateInfo()
	{
		// Index i pairs the i-th daily-income event with discount[i] and the i-th labels. The page
		// therefore relies on having no more such events than those three entries.
		for(int i = 0 ; i < dbManager.shop.dailyIncomeEvents.Count ; i ++)
		{
			StoreEventStaticInfoObject staticInfo = dbManager.shop.storeEventData[dbManager.shop.dailyIncomeEvents[i].id];
			string priceNumber =  string.Empty; 
			
			string itemLocalPrice = storeDialog.purchaser.getLocalePriceString(staticInfo.itemId);
			
			// Without a store price string, the price falls back to the cash item amount shown as
			// TWD. For an amount of 300 in the first slot, the pre-discount price is about 300 /
			// 0.3 = 1000, rounded up. Otherwise the product's localized price and ISO currency
			// code are used, with the same rule in decimal.
			if (string.IsNullOrEmpty(itemLocalPrice))
			{
				itemLocalPrice = "TWD " + (dbManager.shop.cashItemList[staticInfo.itemId].amount).ToString("0");
				float discountTemp = discount[i] ;
				float originTemp = (float) dbManager.shop.cashItemList[staticInfo.itemId].amount / ( (float) 1 - discountTemp);
				priceNumber ="TWD " + Math.Ceiling(originTemp).ToString("0");
			}
			else
			{
				UnityEngine.Purchasing.Product product = storeDialog.purchaser.getProduct(staticInfo.itemId);
				decimal discountTemp = System.Convert.ToDecimal(discount[i]) ;
				decimal originTemp = decimal.Divide(product.metadata.localizedPrice,((decimal) 1 - discountTemp));
				priceNumber = product.metadata.isoCurrencyCode + " " + Decimal.Ceiling(originTemp).ToString();
			}
			
			buyLabel[ i ].setText( itemLocalPrice );
			originLabel[ i ].setText(priceNumber);
			
			int tempDayAward = 0;
			int tempTokenAward = 0;
			// Gift amounts of type 2 add up to the token figure and those of type 99 to the day
			// figure; other types are not shown on the page.
			for (int i_gifts = 0; i_gifts < staticInfo.gifts.Length; i_gifts++)
			{
				for (int j_gifts = 0; j_gifts < staticInfo.gifts[i_gifts].Length; j_gifts++)
				{
					if (staticInfo.gifts[i_gifts][j_gifts].type == 2)
					{
						tempTokenAward += staticInfo.gifts[i_gifts][j_gifts].amount;
					}
					else if (staticInfo.gifts[i_gifts][j_gifts].type == 99)
					{
						tempDayAward += staticInfo.gifts[i_gifts][j_gifts].amount;
					}
				}
			}
			
			refundNumber[ i ].setText( tempTokenAward.ToString() );
			dayLabel[ i ].setText( "+" + tempDayAward.ToString() );
		}
	}
	
	public override void show ()
	{
		base.show ();
		// determine whether to show timer or hint
		if (DatabaseManager.now < dbManager.tribeInfo.hocMemberInfo.endTime)
		{
			timePanel.show();
			timerHint.hide();
		}
		else
		{
			timePanel.hide();
			timerHint.show();
		}
	}

	public override void hide ()
	{
		timerHint.hide();
		base.hide ();
	}
	
	// 點buy的的callback
	public void clickBuyBtn1(GameObject go)
	{
		if (isCheckingOrder)
		{
			return;
		}

		StartCoroutine(buyCashItem(dbManager.shop.storeEventData[dbManager.shop.dailyIncomeEvents[0].id]));
	}
	
	public void clickBuyBtn2(GameObject go)
	{
		if (isCheckingOrder)
		{
			return;
		}

		StartCoroutine(buyCashItem(dbManager.shop.storeEventData[dbManager.shop.dailyIncomeEvents[1].id]));
	}

	public void clickBuyBtn3(GameObject go)
	{
		if (isCheckingOrder)
		{
			return;
		}

		StartCoroutine(buyCashItem(dbManager.shop.storeEventData[dbManager.shop.dailyIncomeEvents[2].id]));
	}

	public void openInfoBubble(GameObject go)
	{
		infoBubble.show();
	}

	public void closeInfoBubble(GameObject go)
	{
		infoBubble.hide();
	}

	private IEnumerator buyCashItem(StoreEventStaticInfoObject staticInfo)
	{
		SystemDialog.showConnectingSplash(0);
	
		currentBuyInfo = staticInfo;
		isCheckingOrder = true;
		// The handler is subscribed before Buy so it is in place however soon the purchaser
		// reports, and onPurchaseFinish removes itself.
		storeDialog.purchaser.onPurchaseFinish += onPurchaseFinish;
		storeDialog.purchaser.Buy (staticInfo.id, staticInfo.itemId);

		while (isCheckingOrder)
			yield return null;
		SystemDialog.hideConnectingSplash();

		if (orderResult == -1) // success
		{
			int addDayInterval=0;
			// On success, type 99 gifts are summed into the number passed to expandHOCpass, and
			// every other gift is added to the tribe through addToTribe.
			for (int i_gifts=0; i_gifts < currentBuyInfo.gifts.Length; i_gifts++)
			{
				for (int j_gifts=0; j_gifts < currentBuyInfo.gifts[i_gifts].Length; j_gifts++)
				{
					if (currentBuyInfo.gifts[i_gifts][j_gifts].type == 99)
					{
						addDayInterval+=currentBuyInfo.gifts[i_gifts][j_gifts].amount;
					}
					else
					{
						currentBuyInfo.gifts[i_gifts][j_gifts].addToTribe(dbManager.tribeInfo);
					}
				}
			}
			
			dbManager.shop.expandHOCpass(addDayInterval);
			
			// The countdown panel replaces the hint right away, before the page is reopened.
			timePanel.show();
			timerHint.hide();

			dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.depositCash, 1); // 同一動作只算一個任務完成
			
			// reopen page
			storeDialog.show(false);
		}
		else if (orderResult == 4) // cancel
		{
			yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "purchase", "cancel"), string.Empty));
		}
		else
		{
			yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "purchase", "fail"), string.Empty));
		}
	}

	public void onPurchaseFinish(Purchaser.PurchaseResult result)
	{
		storeDialog.purchaser.onPurchaseFinish -= onPurchaseFinish; // remove delegate
		// Clearing the flag releases the wait loop in buyCashItem on its next frame.
		isCheckingOrder = false;
		orderResult = (int)result;
	}
}
