/*
 * Runs the store window. On open it shows a connecting splash and loads, in order, both cash item
 * lists, store event progress and the purchaser's products. It then refreshes the navigation list
 * and page field and settles on a selected event. The navigation tabs and page field get this
 * dialog at initialize and read selectedEventId and purchaser from it. Leaving goes through
 * triggers on the parent StoreDialogs, whose flow loop reacts to them; the reward fields are a
 * hand-off that loop reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoreDialog : UIDialog
{
	private DatabaseManager dbManager;
	private StoreDialogs storeDialogs;
	private StoreNavigationScrollAdder storeNavigationScrollAdder;
	private StorePageField storePageField;
	
	public StoreEventStaticInfoObject storeEventStaticInfoObject;
    public int rewardID;
    public bool gotReward;
	
	/// <summary>
	/// Id of the event whose page is shown, reset to 0 by close. Each navigation tab compares
	/// against it every frame to decide whether to draw its unselected frame.
	/// </summary>
	public int selectedEventId;
	
	public Purchaser purchaser;
	
	public override void initialize ()
	{
		dbManager = DatabaseManager.getRuntime();
		storeDialogs = transform.parent.GetComponent<StoreDialogs>();
		storeNavigationScrollAdder = transform.Find("NavigationScrollField").GetComponent<StoreNavigationScrollAdder>();
		storeNavigationScrollAdder.initializingAdder(this);
		storePageField = transform.Find("PageField").GetComponent<StorePageField>();
		storePageField.initialize(this);

		purchaser = new Purchaser();

		UIEventListener eventListener;
		eventListener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += exit;
		eventListener.OnPressEndDelegateList += exit;
		
		hide();
	}
	
	private void updateInfo()
	{
		storeNavigationScrollAdder.updateInfo();
		storePageField.updateInfo();
	}
	
	public void open(bool animated, int eventId = 0)
	{
		selectedEventId = eventId;
		show(animated);
	}
	
	public void close()
	{
		selectedEventId = 0;
		hide();
	}
	
	public void show(bool animated)
	{
		StartCoroutine(readCashItem(animated));
	}
	
	public void selectEvent(StoreEventStaticInfoObject storeEvent)
	{
		// Only a change of event redraws the page, so tapping the tab that is already selected
		// does nothing.
		if (this.selectedEventId != storeEvent.id)
		{
			this.selectedEventId = storeEvent.id;
			storePageField.onSelectChanged();
		}
	}
	
	IEnumerator readCashItem(bool animated)
	{
		SystemDialog.showConnectingSplash(0.1f);
		
		// 取得代幣商品列表	
		yield return StartCoroutine(dbManager.readCashItemList(Shop.GroupId.CashToSoulGam));

		// 取得現金商品列表
		yield return StartCoroutine(dbManager.readCashItemList(Shop.GroupId.CashItem));

		// 讀取store progress
		yield return StartCoroutine(dbManager.readStoreEventProgress());

		yield return StartCoroutine(purchaser.initProduct());
		
		updateInfo();
		
		// validStoreEvents has just been refreshed by the navigation adder inside updateInfo, so
		// this check must come after it. An id not among the valid events falls back to the first
		// valid event, which requires at least one. For example, the default 0 falls back unless
		// some event has id 0.
		if (dbManager.shop.validStoreEvents.Find(
								delegate(StoreEventDynamicInfoObejct x)
								{
									return x.id == selectedEventId;
								}
							) == null)
		{
			selectedEventId = dbManager.shop.validStoreEvents[0].id;
		}
		
		storePageField.onSelectChanged();

		SystemDialog.hideConnectingSplash();
		show();
		if (animated)
		{
			gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
		}
		
		// Until the tutorial is finished the store is blocked: after the notice, the back trigger
		// ends the flow in StoreDialogs.
		if (!dbManager.missionCenter.isTutorialFinished())
		{
			yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("tutorial", "shopBlocker"), string.Empty));
			storeDialogs.back.turnOn();
		}
	}
	
	public void exit(GameObject go)
	{
		storeDialogs.exit.turnOn();
	}
	
	
	/* ========== For store event ========== */
	public void showStoreEventRewardInfo(StoreEventStaticInfoObject storeEventStaticInfoObject, int rewardID, bool gotReward)
	{
		this.storeEventStaticInfoObject = storeEventStaticInfoObject;
		this.rewardID = rewardID;
		this.gotReward = gotReward;
		storeDialogs.showPromotionReward.turnOn();
	}
}
