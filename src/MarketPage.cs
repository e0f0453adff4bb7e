using UnityEngine;
using System.Collections;

/// <summary>
/// One page of market goods; its displays map to marketGoods starting at startIndex.
/// </summary>
public class MarketPage : UIIcon
{
    // This class implements all the operations about buy and refresh
    // the principles of applying these operations are:
    // 1. These resources must be edited (for buy & refresh) or obtained from singleton MarketDialog.
	
    // 2. this class can edit the shop items data.
    // 3. this class have to own local shop items data to make dialog display shop items.

    // 4. this class must trigger other dialogs to make them display themselves.
    // 5. other dialogs will be triggered by this class, for only some of the elements of GameObject with the below dialog are activated.
    // 6. this class can only cancel the triggered dialogs, but those dialogs have to involve the UI system.
    // 7. this class cannot determine when to display other dialogs.
    private DatabaseManager dbManager;
    private MarketDialog marketDialog;
	
    private UILabel refreshTimeLabel;
    private UIButton refreshBtn;
    private bool refreshing;

    public MarketItemDisplay[] goodsDisplay;
    public int startIndex;

    // Provide Operations:
    // 1. Init.
    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime ();
        marketDialog = transform.parent.GetComponent<MarketDialog>();
		
        refreshTimeLabel = transform.Find ("Timebar/Label").GetComponent<UILabel>();
        refreshBtn = transform.Find ("RefreshBtn").GetComponent<UIButton>();

        for (int i = 0; i < goodsDisplay.Length; i++)
            goodsDisplay [i].initialize (this);
		
        refreshBtn.transform.Find ("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString ("dialogs", "market", "refresh"));
        UIEventListener refreshBtnListener = refreshBtn.GetComponent<UIEventListener>();
        refreshBtnListener.OnTapDelegateList += marketDialog.menuDialogs.refreshMarketItem.turnOn;
        refreshBtnListener.OnPressEndDelegateList += marketDialog.menuDialogs.refreshMarketItem.turnOn;
    }

    // 2. Update Info.
    public void updateInfo()
    {
        // Assumes marketGoods has at least startIndex plus goodsDisplay.Length entries when it is
        // not empty.
        if ((dbManager.marketGoods != null) && (dbManager.marketGoods.Count > 0)) {
            for (int i = 0; i < goodsDisplay.Length; i++)
                goodsDisplay [i].setItem (dbManager.marketGoods [startIndex + i]);
        }
    }
	
    // 3. Power on / off the Dialog Widget Timer.
    private void Update()
    {	
        if (isHiding ())
            return;
		
        // Goods restock one hour (3600000 ms) after the last reset time.
        long remainTime = dbManager.lasetMarketResetTime + 3600000 - DatabaseManager.now;
		
        // A zero reset time is replaced by now so the countdown starts from this moment.
        if (dbManager.lasetMarketResetTime == 0)
            dbManager.lasetMarketResetTime = DatabaseManager.now;
        refreshTimeLabel.text = UILabel.getTimeLeftString (remainTime);
		
        // Auto labels refresh.
        if (remainTime < 0 && !refreshing) {
            // Started by name so hide can stop it with StopAllCoroutines.
            refreshing = true;
            StartCoroutine("autoRefresh");
        }
    }
	
    // 4. Reload the market data.
    private IEnumerator autoRefresh()
    {
        SystemDialog.showConnectingSplash (0.1f);
        yield return StartCoroutine(dbManager.readMarketData(false));
        SystemDialog.hideConnectingSplash ();
        refreshing = false;

        // The page may be hidden while the data loads, so it is refreshed only if still shown.
        if (!isHiding ())
            updateInfo ();
    }

    // 5. Display the Dialog.
    public override void show()
    {	
        updateInfo ();
        base.show ();
    }
	
    // 6. Hide the Dialog.
    public override void hide()
    {	
        StopAllCoroutines ();
        if (refreshing) {
            refreshing = false;
            SystemDialog.hideConnectingSplash ();
        }
        base.hide ();
    }

    // 5. Wish to buy a Specific Item!
    public void buy(int goodsID)
    {
        // goodsID is the slot offset within this page, added to startIndex.
        marketDialog.marketItemToPurchase = dbManager.marketGoods[startIndex + goodsID];
        marketDialog.menuDialogs.buyMarketItem.turnOn ();
    }

    public void showDinoPromote(int dinoID)
    {
        marketDialog.promoteDinoID = dinoID;
        marketDialog.menuDialogs.showPromote.turnOn ();
    }
}
