/*
 * Market dialog with four tabs. Three tabs reuse one marketPage with startIndex 0, 8 or 16, and
 * the fourth shows dinoExchangePage instead. curPage remembers the tab, so show redraws it through
 * updateInfo. Each tab handler marks its own button disabled, sets the status bar currency and
 * swaps pages. hide puts the status bar back to friendlyPoint. A blocker object swallows input
 * when moved in front of the camera and is parked at z = 40 otherwise.
 */
using UnityEngine;

public class MarketDialog : UIDialog
{
    private DatabaseManager dbManager;

    public MenuDialogs menuDialogs;
    public UIButton marketPageBtn;
    public UIButton marketPageBtn2;
    public UIButton hocPageBtn;
    public UIButton dinoExchangePageBtn;
    public MarketPage marketPage;
    public MarketDinoExchangePage dinoExchangePage;
    public SpriteRenderer exchangeNotification;

    /// <summary>
    /// Set by exchangeDino just before the exchange dialog is turned on.
    /// </summary>
    public ItemInfoObject dinoPieceReadyToExchange;
    public MarketItemInfoObject marketItemToPurchase;

    public int promoteDinoID;

    public Transform blocker;

    public enum MarketPages { dinoExchange, market1, market2, hocPage }
    /// <summary>
    /// Read by updateInfo to pick the tab to show; set by open and by every tab handler.
    /// </summary>
    public MarketPages curPage { get; private set; }

    public bool isBlocking { get; private set; }

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        
        menuDialogs = transform.parent.GetComponent<MenuDialogs>();

        // Both pages are initialized before any tab can show them.
        marketPage.initialize();
        dinoExchangePage.initialize();

        marketPageBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "market"));
        marketPageBtn2.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "market", "spMarket"));
        hocPageBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "hocPoint", "market"));
        dinoExchangePageBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "market", "DinoExchange"));

        UIEventListener listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.exit.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.exit.turnOn;

        listener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.back.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.back.turnOn;

        listener = marketPageBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += showMarketPage1;
        listener.OnPressEndDelegateList += showMarketPage1;

        listener = marketPageBtn2.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += showMarketPage2;
        listener.OnPressEndDelegateList += showMarketPage2;

        listener = hocPageBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += showHocPage;
        listener.OnPressEndDelegateList += showHocPage;

        listener = dinoExchangePageBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += showDinoExchangePage;
        listener.OnPressEndDelegateList += showDinoExchangePage;

        // Every touch, press, drag, tap and deep-press event on the blocker goes to a blocking
        // handler, so input does not pass through while it is in place.
        listener = blocker.GetComponent<UIEventListener>();
        listener.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
        listener.OnPressStartDelegateList += UIEventListener.blockPressStartEvent;
        listener.OnDragStartDelegateList += UIEventListener.blockDragEvent;
        listener.OnTapDelegateList += UIEventListener.blockTapEvent;
        listener.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
        listener.OnDeepPressDelegateList += UIEventListener.blockDeepPressEvent;
        disableBlocker();


        // Ends hidden, which also resets the status bar and clears the notification.
        hide();
    }

    void Update()
    {
        if(!isHiding() && dbManager != null){
            exchangeNotification.enabled = dbManager.tribeInfo.isCraftDinosAvaliable(dbManager);
        }
    }

    public void open(bool animated, MarketPages defaultPage = MarketPages.market1)
    {
        // Must be set before show, because show calls updateInfo, which switches on curPage; the
        // default is the first market tab.
        curPage = defaultPage;

        show();


        if (animated)
        {
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
    }

    public void updateInfo()
    {
        // Passes the dialog's own GameObject because the tab handlers take an event sender but do
        // not use it.
        switch (curPage)
        {
            case MarketPages.market1:
                showMarketPage1(gameObject);
                break;
            case MarketPages.market2:
                showMarketPage2(gameObject);
                break;
            case MarketPages.hocPage:
                showHocPage(gameObject);
                break;
            case MarketPages.dinoExchange:
                showDinoExchangePage(gameObject);
                break;
        }
    }

    public void showMarketPage1(GameObject go)
    {
		// Tab 1 shows the friendlyPoint currency in the status bar and lists items from index 0.
		WindowManager.getRuntime().statusBar.setField(DatabaseManager.ItemType.friendlyPoint);
        curPage = MarketPages.market1;

        // The current tab's button is disabled and tinted so it cannot be pressed again; the
        // others are re-enabled.
        disableLabeledButton(marketPageBtn);
        enableLabeledButton(marketPageBtn2);
        enableLabeledButton(hocPageBtn);
        enableLabeledButton(dinoExchangePageBtn);

        marketPage.startIndex = 0;
        marketPage.show();
        dinoExchangePage.hide();
    }

    public void showMarketPage2(GameObject go)
    {
        WindowManager.getRuntime().statusBar.setField(DatabaseManager.ItemType.summonPoint);
        curPage = MarketPages.market2;

        enableLabeledButton(marketPageBtn);
        disableLabeledButton(marketPageBtn2);
        enableLabeledButton(hocPageBtn);
        enableLabeledButton(dinoExchangePageBtn);

        // Same page object as tab 1, shifted to start at index 8 and showing summonPoint.
        marketPage.startIndex = 8;
        marketPage.show();
        dinoExchangePage.hide();
    }

    public void showHocPage(GameObject go)
    {
        WindowManager.getRuntime().statusBar.setField(DatabaseManager.ItemType.hocPoint);
        curPage = MarketPages.hocPage;

        enableLabeledButton(marketPageBtn);
        enableLabeledButton(marketPageBtn2);
        disableLabeledButton(hocPageBtn);
        enableLabeledButton(dinoExchangePageBtn);

        // The hoc tab continues the 8-step offsets at 16 and shows hocPoint.
        marketPage.startIndex = 16;
        marketPage.show();
        dinoExchangePage.hide();
    }

    public void showDinoExchangePage(GameObject go)
    {
		WindowManager.getRuntime().statusBar.setField(DatabaseManager.ItemType.friendlyPoint);
        curPage = MarketPages.dinoExchange;

        enableLabeledButton(marketPageBtn);
        enableLabeledButton(marketPageBtn2);
        enableLabeledButton(hocPageBtn);
        disableLabeledButton(dinoExchangePageBtn);

        // The only tab that swaps pages; it shares the friendlyPoint status bar field with market
        // tab 1.
        marketPage.hide();
        dinoExchangePage.show();
    }

    public void close()
    {
        hide();

    }

    public override void show()
    {
        // The tab is drawn before the base show makes the dialog visible.
        updateInfo();
        exchangeNotification.enabled = dbManager.tribeInfo.isCraftDinosAvaliable(dbManager);
        base.show();
    }

    public override void hide()
    {
        // Resets the status bar so other screens see friendlyPoint after the market closes.
        WindowManager.getRuntime().statusBar.setField(DatabaseManager.ItemType.friendlyPoint);
        marketPage.hide();
        dinoExchangePage.hide();
        exchangeNotification.enabled = false;
        base.hide();
    }

    /// <summary>
    /// Disabled means "current tab": light green label. Enabled tabs get a white label. Each button
    /// needs a "Label" child with a TextMesh.
    /// </summary>
    private void disableLabeledButton(UIButton btn)
    {
        btn.enabled = false;
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.56f, 1.0f, 0.71f);
    }

    private void enableLabeledButton(UIButton btn)
    {
        btn.enabled = true;
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1.0f, 1.0f, 1.0f);
    }

    public void exchangeDino(ItemInfoObject item)
    {
        // Stored before turnOn so the dialog being opened can read the chosen item.
        dinoPieceReadyToExchange = item;
        menuDialogs.exchangeDino.turnOn();
    }


    public void enableBlocker(float zOverride = -7.9f)
    {
        isBlocking = true;
        // Moves the blocker to the camera position offset along world z by zOverride, −7.9 by
        // default.
        blocker.transform.position = CameraControl.getRuntime().transform.position + Vector3.forward * zOverride;
    }

    public void disableBlocker()
    {
        isBlocking = false;
        // Parks the blocker at z = 40, where it no longer catches input.
        blocker.transform.position = new Vector3(0, 0, 40);
    }
}
