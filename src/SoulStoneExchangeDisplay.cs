/*
 * One tile in the soul-gem-to-coin exchange grid. It shows an item's coin offer and its soul-gem
 * price, and it passes buy-button taps to a callback set at initialize, handing over this tile's
 * GameObject so the receiver can read infoObject.
 */
using UnityEngine;

public class SoulStoneExchangeDisplay : UIIcon {
    public TextMeshEx coinAmount;
    public TextMeshEx soulStoneAmount;
    public UIButton buyButton;
    public CashItemInfoObject infoObject;
    VoidDelegate callBackDelegate;

    public void initialize(VoidDelegate _callBackDelegate)
    {
        buyButton.GetComponent<UIEventListener>().OnTapDelegateList += buttonUse;
        buyButton.GetComponent<UIEventListener>().OnPressEndDelegateList += buttonUse;
        transform.Find("BuyButton/Label").GetComponent<TextMeshEx>().setText(GameObject.Find("Database").GetComponent<DatabaseManager>().localeString("dialogs", "shop", "exchange"));
        // Only the first delegate is kept, so later initialize calls leave the callback as it was.
        if (callBackDelegate == null)
            callBackDelegate = _callBackDelegate;
        hide();
    }

    public void setSoulStoneExchangeDisplay(CashItemInfoObject cashIteam)
    {
         infoObject = cashIteam;
        // The coin count comes from the first gift's offer, and amount is the soul-gem price, so
        // gifts must have at least one entry.
        coinAmount.setText(infoObject.gifts[0].offer.ToString());
        soulStoneAmount.setText( infoObject.amount.ToString());
    }

    public void buttonUse(GameObject go)
    {
        callBackDelegate(gameObject);
    }
}
