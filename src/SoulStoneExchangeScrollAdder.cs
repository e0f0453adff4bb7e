/*
 * Fills a scroll field with SoulStoneExchangeDisplay tiles, one for each entry of the shop's
 * soul-gem-to-coin list. Tiles are kept in items and reused: updateInfo grows the pool to the list
 * length, fills and shows the leading tiles, and hides the rest. initializingAdder must run first,
 * because it fetches the database and the StoreCoinPage on the parent, whose buttonDelegate
 * becomes every tile's callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoulStoneExchangeScrollAdder : UIScrollFieldAdder {
    public Transform soulStoneExchangePrefab;
    StoreCoinPage storeCoinPage;
    private List<CashItemInfoObject> cashItemInfoObjectList = null;
    List<Transform> items = new List<Transform>();
    DatabaseManager dbManager;

    public override void initializingAdder()
    {
        dbManager = DatabaseManager.getRuntime();
        storeCoinPage = transform.parent.gameObject.GetComponent<StoreCoinPage>();
        base.initializingAdder();
    }

    public override void updateInfo()
    {
        cashItemInfoObjectList = dbManager.shop.soulGemToCoinItemList;
        
        // The pool only grows; when the list shrinks, the extra tiles remain and are hidden by the
        // loop below.
        if (items.Count < cashItemInfoObjectList.Count)
        {
            for (int i = items.Count; i < cashItemInfoObjectList.Count; i++)
                createNewElement(i);
        }

        for (int i = 0; i < items.Count; i++)
        {
            SoulStoneExchangeDisplay item = items[i].GetComponent<SoulStoneExchangeDisplay>();
                
            if (i < cashItemInfoObjectList.Count)
            {
                item.setSoulStoneExchangeDisplay(cashItemInfoObjectList[i]);
                showAnItem(items[i]);
            }
            else
                hideAnItem(items[i]);
        }
        content.width = scrollField.width;
        // With six or fewer tiles (two rows of three), the content height is set to the visible
        // field; otherwise the height is left unchanged.
        if (items.Count <= 6)
 			content.height = scrollField.height;
    }

    protected override void createNewElement(int i)
    {
        Transform item = Instantiate(soulStoneExchangePrefab) as Transform;
        items.Add(item);
        SoulStoneExchangeDisplay display = item.GetComponent<SoulStoneExchangeDisplay>();
        display.initialize(storeCoinPage.buttonDelegate);

        content.addChild(display);

        Vector3 newPosition = new Vector3(0, 0, -0.1f);
        // Tiles form a three-column grid from the index n = items.Count - 1, with column n % 3 and
        // row n / 3. For example, the fifth tile (n = 4) lands at x = 1.15 + 2.22 = 3.37 and y =
        // -1.28 - 2.58 = -3.86.
        int remain = (items.Count - 1) % 3;
        newPosition.x = 1.15f + (2.22f * remain);
        remain = (items.Count - 1) / 3;
        newPosition.y = -1.28f - (2.58f * remain);
        item.localPosition = newPosition;
    }
}
