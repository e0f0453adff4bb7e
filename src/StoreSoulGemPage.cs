/*
 * Manages a store page for buying soul gems. Showing the page refreshes the item list. A button
 * press starts a purchase coroutine that subscribes to the purchaser's finish event, calls Buy,
 * shows the connecting splash, and waits until onPurchaseFinish records the result. It then shows
 * a success, cancel or failure dialog. On success it credits gems locally, increments the purchase
 * count, refreshes the list, advances the cash-deposit mission and updates store events. Hiding
 * the page stops all of its coroutines.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class StoreSoulGemPage : UIIcon, IStorePage
{
    private DatabaseManager dbManager;
    private StoreDialog storeDialog;

    public SoulStoneShopScrollAdder soulStoneShopScrollAdder;
    /// <summary>
    /// Set when a purchase starts and cleared by onPurchaseFinish, so button presses are ignored
    /// while a result is pending.
    /// </summary>
    private bool orderChecking = false;
    /// <summary>
    /// Set only by onPurchaseFinish, which ends the wait loop in soulStoneOrderCheck.
    /// </summary>
    private bool waitOrderCheck = false;
    /// <summary>
    /// Holds the PurchaseResult cast to int; -1 is handled as success below.
    /// </summary>
    private int orderResult = 0;
    private string orderMessage = null;

    public void initialize(StoreDialog storeDialog)
    {
        this.dbManager = DatabaseManager.getRuntime();

        this.storeDialog = storeDialog;
        soulStoneShopScrollAdder.initializingAdder(this.storeDialog, this);

        hide();
    }

    public void setEvent(StoreEventDynamicInfoObejct dynamicInfo) { }

    public void updateInfo()
    {
    }

    public override void show()
    {
        base.show();

        soulStoneShopScrollAdder.hideAllItem();
        soulStoneShopScrollAdder.updateInfo();
    }

    public void close()
    {
        hide();
    }

    public override void hide()
    {
        // This also ends a purchase coroutine that is still waiting for its result.
        base.StopAllCoroutines();
        base.hide();
    }

    public void buttonDelegate(GameObject go)
    {
        if (orderChecking)
            return;

        CashItemInfoObject info = go.GetComponent<SoulStoneShopDisplay>().infoObject;
        base.StartCoroutine(soulStoneOrderCheck(info));
    }

    IEnumerator soulStoneOrderCheck(CashItemInfoObject info)
    {
        orderChecking = true;
        waitOrderCheck = false;

        // The subscription is made before Buy, so a result raised during the call is still
        // received.
        storeDialog.purchaser.onPurchaseFinish += onPurchaseFinish;
        storeDialog.purchaser.Buy(1, info.itemId.ToString());

        SystemDialog.showConnectingSplash(0);

        while (waitOrderCheck == false)
            yield return null;

        SystemDialog.hideConnectingSplash();

        if (orderResult == -1)
        {
            yield return base.StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "shop", "buySoulStoneSucceeded"), String.Empty));

            // The first-buy check runs before addMemberCashInfoCount below records this purchase.
            // The credited amount is first when the check passes, otherwise offer.
            if (dbManager.shop.checkFirstBuy(info))
            {
                dbManager.tribeInfo.soulGem += info.gifts[0].first;
            }
            else
            {
                dbManager.tribeInfo.soulGem += info.gifts[0].offer;
            }

            dbManager.shop.addMemberCashInfoCount(info.itemId, 1);

            soulStoneShopScrollAdder.hideAllItem();
            soulStoneShopScrollAdder.updateInfo();

            dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.depositCash, 1);

            yield return base.StartCoroutine(dbManager.shop.updateStoreEventWithUI(true, info.gifts[0].offer));
        }
        else if (orderResult == (int)Purchaser.PurchaseResult.UserCancelled)
        {
            yield return base.StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "purchase", "cancel"), String.Empty));
        }
        else
        {
            yield return base.StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "purchase", "fail"), String.Empty));
        }
    }

    public void onPurchaseFinish(Purchaser.PurchaseResult result)
    {
        // Unsubscribing here keeps repeated purchases from stacking handlers, since each order
        // subscribes again.
        storeDialog.purchaser.onPurchaseFinish -= onPurchaseFinish;
        waitOrderCheck = true;
        // The flag is cleared as soon as the result arrives, so a new purchase is accepted even
        // while the result dialog is still showing.
        orderChecking = false;
        orderResult = (int)result;
    }
}
