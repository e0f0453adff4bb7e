/*
 * Store page where soul gems are exchanged for coins. Showing it starts a coroutine that loads the
 * SoulGemToCoin item group behind a connecting splash and then refreshes the tile grid; hiding
 * stops that load. Tile taps reach buttonDelegate. It either confirms and buys through the
 * database, or offers to switch the store dialog to another event when the player has too few soul
 * gems. consentChecking ignores further taps while either dialog flow runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoreCoinPage : UIIcon, IStorePage {
    DatabaseManager dbManager;
    StoreDialog storeDialog;
    public SoulStoneExchangeScrollAdder soulStoneExchangeScrollAdder;
    CashItemInfoObject info;
    bool consentChecking = false;
    Coroutine openRoutine;

    public void initialize(StoreDialog storeDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.storeDialog = storeDialog;
        soulStoneExchangeScrollAdder.initializingAdder();
        hide();
    }

    /// <summary>
    /// These IStorePage members have no work to do on this page.
    /// </summary>
    public void setEvent(StoreEventDynamicInfoObejct dynamicInfo) { }
    public void updateInfo() { }

    public override void show()
    {
        // The routine is kept so hide can stop it and close the splash if the page closes
        // mid-load.
        openRoutine = StartCoroutine(open());
        base.show();
    }

    IEnumerator open()
    {
        SystemDialog.showConnectingSplash(0.1f);
        yield return StartCoroutine(dbManager.readCashItemList(Shop.GroupId.SoulGemToCoin));
        SystemDialog.hideConnectingSplash();

        soulStoneExchangeScrollAdder.updateInfo();
        // Clearing the routine tells hide that no load is pending.
        openRoutine = null;
    }

    public override void hide() {
        if (openRoutine != null) {
            StopCoroutine(openRoutine);
            openRoutine = null;
            SystemDialog.hideConnectingSplash();
        }
        base.hide(); 
    }
    
    public void buttonDelegate(GameObject go)
    {
        if (consentChecking)
            return;

        info = go.GetComponent<SoulStoneExchangeDisplay>().infoObject;
        // Compares the locally cached soul gem count with the item's gem price.
        if (dbManager.tribeInfo.soulGem >= info.amount)
            StartCoroutine(soulGemEnough(info));
        else
            StartCoroutine(soulGemNotEnough());
    }

    IEnumerator soulGemEnough(CashItemInfoObject info)
    {
        consentChecking = true;
        int ok = -1;
        // Formatting with "{0}" as the first argument leaves a literal {0} placeholder in the
        // text, while the coin offer fills the second slot. The price is floored to whole gems.
        yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
            string.Format(dbManager.localeString("dialogs", "shop", "buyCoinConfirm"), "{0}", info.gifts[0].offer),
            Mathf.FloorToInt(info.amount),
            (x) => ok = x));

        // Any answer except Yes releases the tap lock and ends without a purchase request.
        if (ok != (int)DefaultMessageDialog.Confirm.Yes) {
            consentChecking = false;
            yield break;
        }

        SystemDialog.showConnectingSplash(0.1f);
        bool check = false;
        yield return StartCoroutine(dbManager.buyCashItem(info.itemId, (bool r) => check = r));
        SystemDialog.hideConnectingSplash();

        if (check) {
            yield return StartCoroutine(SystemDialog.confirmDialog(
                dbManager.localeString("dialogs", "shop", "buyCoinSucceeded"),
                string.Empty));
            // Local balances change only after a successful purchase and after the success dialog
            // closes. Gems drop by the truncated amount and coins rise by the offer.
            dbManager.tribeInfo.soulGem -= (int)info.amount;
            dbManager.tribeInfo.coin += info.gifts[0].offer;
			yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, (int)info.amount));
        }
        consentChecking = false;
    }

    IEnumerator soulGemNotEnough()
    {
        int shop = -1;
        consentChecking = true;
        yield return StartCoroutine(SystemDialog.yesNoDialog(
            string.Format(dbManager.localeString("dialogs", "notEnoughSoulGem"), info.amount, dbManager.tribeInfo.soulGem), 
            (x) => shop = x));

        if (shop == (int)DefaultMessageDialog.Confirm.Yes) {
            // info was set in buttonDelegate before this coroutine started. Yes switches the
            // dialog to store event entry 1.
            storeDialog.selectEvent(dbManager.shop.storeEventData[1]);
        }

        consentChecking = false;
    }
}
