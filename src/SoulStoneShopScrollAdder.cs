/*
 * Fills a scroll field with SoulStoneShopDisplay tiles, one for each entry of the shop's
 * cash-to-soul-gem list. It reuses a growing pool and hides tiles beyond the list length. It is
 * set up through an overload taking the StoreDialog, whose purchaser supplies localized prices,
 * and the StoreSoulGemPage, whose buttonDelegate receives buy taps. That overload must run before
 * updateInfo, since tile creation reads storeSoulGemPage.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoulStoneShopScrollAdder : UIScrollFieldAdder {
    private DatabaseManager dbManager;
    public Transform soulStoneDisplayPrefab;
    StoreDialog storeDialog;
    StoreSoulGemPage storeSoulGemPage;
    private List<CashItemInfoObject> cashItemInfoObjectList = null;
    List<Transform> items = new List<Transform>();
    /// <summary>
    /// Both collaborators are stored before the base setup. updateInfo reads storeDialog.purchaser,
    /// and createNewElement reads storeSoulGemPage.
    /// </summary>
    public void initializingAdder(StoreDialog storeDialog, StoreSoulGemPage storeSoulGemPage)
    {
        dbManager = DatabaseManager.getRuntime();
        this.storeDialog = storeDialog;
        this.storeSoulGemPage = storeSoulGemPage;
        base.initializingAdder();
    }

    public override void updateInfo()
    {
        cashItemInfoObjectList = dbManager.shop.cashToSoulGemItemList;
        // The pool only grows; when the list is shorter, surplus tiles are hidden below rather
        // than destroyed.
        if (items.Count < cashItemInfoObjectList.Count)
        {
            for (int i = items.Count; i < cashItemInfoObjectList.Count; i++)
                createNewElement(i);
        }

        for (int i = 0; i < items.Count; i++)
        {
            SoulStoneShopDisplay item = items[i].GetComponent<SoulStoneShopDisplay>();
         
            if (i < cashItemInfoObjectList.Count)
            {
                item.setSoulStoneExchangeDisplay(cashItemInfoObjectList[i], storeDialog.purchaser);
                showAnItem(items[i]);
            }
            else
                hideAnItem(items[i]);
        }
        content.width = scrollField.width;
        // With six or fewer tiles (two rows of three), the content height matches the visible
        // field; larger grids keep their current height.
        if (items.Count <= 6)
            content.height = scrollField.height;
    }

    /// <summary>
    /// Hides every pooled tile without changing the list or positions; a later updateInfo shows the
    /// needed ones again.
    /// </summary>
    public void hideAllItem()
    {
        for (int i = 0; i < items.Count; i++)
        {
            hideAnItem(items[i]);
        }
    }

    protected override void createNewElement(int i)
    {
        Transform item = Instantiate(soulStoneDisplayPrefab) as Transform;
        items.Add(item);
        SoulStoneShopDisplay display = item.GetComponent<SoulStoneShopDisplay>();
        display.initialize(storeSoulGemPage.buttonDelegate);
   
        content.addChild(display);

        Vector3 newPosition = new Vector3(0, 0, -0.1f);
        // Uses the same three-column grid: tile n sits at column n % 3 and row n / 3. For example,
        // n = 3 starts the second row at x = 1.15, y = -3.86.
        int remain = (items.Count - 1) % 3;
        newPosition.x = 1.15f + (2.22f * remain);
        remain = (items.Count - 1) / 3; 
        newPosition.y = -1.28f - (2.58f * remain);
        item.localPosition = newPosition;
    }
}
