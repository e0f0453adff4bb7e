/*
 * One tile in the cash-to-soul-gem store grid. setSoulStoneExchangeDisplay fills it from a
 * CashItemInfoObject and the purchaser's localized price, and picks one of three headers: a
 * first-buy bonus, an offer-over-original bonus, or a plain title. Buy-button taps go to a
 * callback set once at initialize, which receives this tile's GameObject.
 */
using UnityEngine;

public class SoulStoneShopDisplay : UIIcon {
    public UIIcon bonusBG;
    public UILabel bonusTitle;
    public UILabel noBonusTitle;
    
    public TextMeshEx amount;
    public TextMeshEx cost;
    public UIButton buyButton;
    public CashItemInfoObject infoObject;
    VoidDelegate callBackDelegate;

    public void initialize(VoidDelegate _callBackDelegate)
    {
        buyButton.GetComponent<UIEventListener>().OnTapDelegateList += buttonUse;
        buyButton.GetComponent<UIEventListener>().OnPressEndDelegateList += buttonUse;
        transform.Find("Buy/Label").GetComponent<TextMeshEx>().setText(GameObject.Find("Database").GetComponent<DatabaseManager>().localeString("dialogs", "shop", "buy"));

        if (callBackDelegate == null)
            callBackDelegate = _callBackDelegate;
        hide();
    }

    public override void hide()
    {
        base.hide();
    }

    public void setSoulStoneExchangeDisplay(CashItemInfoObject cashItem, Purchaser purchaser)
    {
        infoObject = cashItem;
        
        string localePrice = purchaser.getLocalePriceString(infoObject.itemId);
        // When the purchaser has no localized price for this item id, the label falls back to TWD
        // and the item amount with no decimals.
        if (string.IsNullOrEmpty(localePrice))
            localePrice = "TWD " + infoObject.amount.ToString("0");
        cost.setText(localePrice);
        amount.setText(infoObject.gifts[0].offer.ToString());

        // The cases are checked in order. A first buy takes priority over an ordinary bonus, and
        // its amount shows gifts[0].first instead of offer.
        if (DatabaseManager.getRuntime().shop.checkFirstBuy(infoObject))
        {
            // first buy
            string percent = Mathf.CeilToInt((float)((decimal)infoObject.gifts[0].first / (decimal)infoObject.gifts[0].offer) * 100f).ToString();
            // percent is first divided by offer, times 100, rounded up. For example, first 150 and
            // offer 100 give "150". The format then receives percent, the offer of 100 and the
            // extra 50.
            string bonus = string.Format(DatabaseManager.getRuntime().localeString("dialogs", "store", "firstbuy"), 
                percent, infoObject.gifts[0].offer, infoObject.gifts[0].first - infoObject.gifts[0].offer);
            bonusTitle.GetComponent<TextMeshEx>().setText(bonus);
            amount.setText(infoObject.gifts[0].first.ToString());

            noBonusTitle.hide();
            bonusBG.show();
        } else if (infoObject.gifts[0].offer > infoObject.gifts[0].original)
        {
            // show bonus bg
            bonusTitle.GetComponent<TextMeshEx>().setText("<color=#FFFFFF>Bonus</color><p>" + 
                                                         "<color=#D89FFF>" + infoObject.gifts[0].original.ToString() + "</color>" +
                                                         "<color=#FFFFFF> + </color>" + 
                                                         "<color=#D89FFF>" + (infoObject.gifts[0].offer - infoObject.gifts[0].original).ToString() + "</color>");
            // The banner reads original + (offer - original). For example, original 100 and offer
            // 120 show "100 + 20", while amount shows the full 120.
            amount.setText(infoObject.gifts[0].offer.ToString());

            noBonusTitle.hide();
            bonusBG.show();
        } else
        {
            amount.setText(infoObject.gifts[0].offer.ToString());
            // With no bonus, the plain title is the only header shown and the bonus background is
            // hidden.
            noBonusTitle.show();
            bonusTitle.hide();
            bonusBG.hide();
        }
    }

    public void buttonUse(GameObject go)
    {
        callBackDelegate(gameObject);
    }
}
