/*
 * Main menu panel that looks up its entry buttons by child name and labels them with localized
 * strings. It wires each button's tap and press-end events to the turnOn of the matching switch on
 * the parent's MenuDialogs. It closes itself at the end of initialize, so it starts hidden until
 * open is called. While visible, Update re-checks every frame whether dinos can be crafted and
 * shows or hides the exchange notification to match.
 */
using UnityEngine;

public class MainMenuDialog : UIDialog
{
    /// <summary>
    /// Null until initialize runs; Update checks for that before using it.
    /// </summary>
    private DatabaseManager dbManager;

    private MenuDialogs menuDialogs;

    /// <summary>
    /// Overwritten in initialize with the "MenuSelectArea/Market" child, while exchange and
    /// exchangeIcon must already be assigned because they are used directly.
    /// </summary>
    public Transform market;
    public Transform exchange;
    public Transform exchangeIcon;
    public SpriteRenderer exchangeNotification;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();

        // The parent must carry MenuDialogs, since every button handler below comes from it.
        menuDialogs = transform.parent.GetComponent<MenuDialogs>();
        transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "title"));
        Transform backpack = transform.Find("Backpack");
        backpack.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "backPack"));
        Transform peopleList = transform.Find("PeopleList");
        peopleList.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "peopleList"));
        Transform friendList = transform.Find("FriendList");
        friendList.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "friendList"));
        Transform dinoList = transform.Find("DinoList");
        dinoList.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "dinoList"));
        Transform option = transform.Find("Options");
        option.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "options"));
        Transform dailyBonus = transform.Find("DailyBonus");
        dailyBonus.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "dailyBonus"));
        Transform shop = transform.Find("Shop");
        shop.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "shop"));
        Transform dinobook = transform.Find("DinoBookList");
        dinobook.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "dinoBookList"));
        market = transform.Find("MenuSelectArea/Market");
        market.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "market"));
		exchange.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "exchange"));
        
        // In review builds the exchange button and icon are deactivated; their listeners are still
        // wired below.
        if (dbManager.isReviewVersion)
        {
            exchange.gameObject.SetActive(false);
			exchangeIcon.gameObject.SetActive(false);
        }

        UIEventListener listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        // The same handler is subscribed to both tap and press-end, a pattern repeated for every
        // button.
        listener.OnTapDelegateList += menuDialogs.exit.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.exit.turnOn;

        listener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.back.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.back.turnOn;

        listener = backpack.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.backpack.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.backpack.turnOn;

        listener = peopleList.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.peopleList.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.peopleList.turnOn;

        listener = friendList.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.friend.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.friend.turnOn;

        listener = dinoList.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.dinoList.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.dinoList.turnOn;

        listener = option.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.options.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.options.turnOn;

        listener = dailyBonus.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.dailyBonus.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.dailyBonus.turnOn;

        listener = shop.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.shop.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.shop.turnOn;

        listener = dinobook.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.dinoBookList.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.dinoBookList.turnOn;

        listener = market.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.market.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.market.turnOn;

        listener = exchange.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.exchange.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.exchange.turnOn;

        // Closing here also clears the notification, so the menu starts hidden with nothing
        // showing.
        close();
    }

    void Update()
    {
        // Polled every frame only while shown, so the badge follows craft availability without any
        // event.
        if (!isHiding() && dbManager != null)
        {
            exchangeNotification.enabled = dbManager.tribeInfo.isCraftDinosAvaliable(dbManager);
        }
    }

    public void open(bool animated)
    {
        show();

        // Refreshed at once on opening instead of waiting for the next Update.
        exchangeNotification.enabled = dbManager.tribeInfo.isCraftDinosAvaliable(dbManager);


        if (animated)
        {
            // A new BouncyEffect component is added on each animated open.
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);

            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
    }

    public void close()
    {
        // Cleared before hiding, because Update stops refreshing the badge while the dialog is
        // hidden.
        exchangeNotification.enabled = false;
        hide();
    }
}
