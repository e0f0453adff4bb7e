/*
 * Runs a paged advertisement popup with an on/off switch for the announcement timer. `open`
 * records the current `nextAnnouncementTime` and calls `show`, which rebuilds the pages through
 * the scroll adder and sets the switch from the timer. The switch writes straight to
 * `dbManager.nextAnnouncementTime`, and `close` saves member data only if that value changed while
 * the dialog was open. The Confirm button steps through pages with the adder's `isNext`/`goNext`
 * until the last page, then triggers the shared exit. The adder calls back into `setHintLabel`,
 * and each ad display calls back into `showDesignatedDialog`.
 */
using UnityEngine;

public class AdvertisementDialog : UIDialog
{
    private DatabaseManager dbManager;   
    private MenuDialogs menuDialogs;
    private AdvertisementScrollAdder advertisementScrollAdder;
    private TextMeshEx advertisementSwitchLabel;
    private UIIcon advertisementSwitchButton;
    private Renderer advertisementSwitchButtonHint;
    private UIButton comfirmButton;
    private TextMeshEx comfirmLabel;
    private TextMeshEx pageHintLabel;
    
    private bool turnOn;

    /// <summary>
    /// Timer value captured in `open`; `close` compares against it so member data is pushed only
    /// when the switch actually moved the timer.
    /// </summary>
    private long prvTimerSetting;
    /// <summary>
    /// Set by `open` from its `animated` flag and passed on to `resetScroll`, so an animated open
    /// returns to the first page while a plain reopen keeps the current page if it still exists.
    /// </summary>
    private bool resetPosition;

    /// <summary>
    /// Portal of the last clicked advertisement, written in `showDesignatedDialog` just before the
    /// jump dialog is triggered.
    /// </summary>
    public int advertisementPortal;

    //===================================================
    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        menuDialogs = transform.parent.GetComponent<MenuDialogs>();

        advertisementScrollAdder = transform.Find("ScrollField").GetComponent<AdvertisementScrollAdder>();
        // The adder gets this dialog so it can update the page hint and hand it to each display it
        // creates.
        advertisementScrollAdder.initialize(this);

        transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "Advertisement", "title"));

        advertisementSwitchLabel = transform.Find("AdvertisementSwitch/AdvertisementSwitchTitle").GetComponent<TextMeshEx>();
        advertisementSwitchLabel.setText(dbManager.localeString("dialogs", "Advertisement", "hint"));

        advertisementSwitchButton = transform.Find("AdvertisementSwitch/AdvertisementSwitchButton/Check").GetComponent<UIIcon>();
        advertisementSwitchButtonHint = advertisementSwitchButton.transform.GetComponent<Renderer>();
        // `turnOn` still has its default false here; `show` sets the real state from the timer
        // each time the dialog opens.
        advertisementSwitchButtonHint.enabled = turnOn;

        pageHintLabel = transform.Find("PageHintLabel").GetComponent<TextMeshEx>();
               
        comfirmButton = transform.Find("Confirm").GetComponent<UIButton>();
        comfirmLabel = comfirmButton.transform.Find("Label").GetComponent<TextMeshEx>();

        UIEventListener btnEvent = comfirmButton.GetComponent<UIEventListener>();
        // The same handler is attached to both tap and press-end events; the same pairing is used
        // for the switch below.
        btnEvent.OnTapDelegateList += clickNext;
        btnEvent.OnPressEndDelegateList += clickNext;

        btnEvent = transform.Find("AdvertisementSwitch").GetComponent<UIEventListener>();
        btnEvent.OnTapDelegateList += advertisementSwitch;
        btnEvent.OnPressEndDelegateList += advertisementSwitch;

        // Starts hidden; the dialog only appears through `open`.
        hide();
    }

    //===================================================
    private void updateInfo()
    {        
        advertisementScrollAdder.resetScroll(resetPosition);
    }

    //===================================================
    public void open(bool animated)
    {
        resetPosition = animated;

        // Snapshot taken before `show` so that any switch toggles made later are seen by `close`
        // as a change.
        prvTimerSetting = dbManager.nextAnnouncementTime;
        show();

        if (animated)
        {
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
    }

    //===================================================
    public override void show()
    {
        updateInfo();
        
		// The switch reads as on while the announcement time still lies in the future or equals
		// now, so the state is derived from the stored timer, not kept between openings.
		turnOn = DatabaseManager.now <= dbManager.nextAnnouncementTime;
		advertisementSwitchButtonHint.enabled = turnOn;

        base.show();
    }

    //===================================================
    public void close()
    {
        // Saves only when the value differs from the snapshot; toggling on and then back off still
        // leaves a different value, because "off" stores the current time.
        if (dbManager.nextAnnouncementTime != prvTimerSetting)
        {
            dbManager.updateMemberData();
        }

        hide();
    }

    //===================================================
    public override void hide()
    {
        // The check-mark icon is hidden separately along with the dialog itself.
        advertisementSwitchButton.hide();
        base.hide();
    }

    //===================================================
    public void clickNext(GameObject go)
    {
        // On the last page there is no next page, so the same button closes the menu through the
        // shared exit action.
        if (isNext())
        {
            goNext();
        }
        else
        {
            menuDialogs.exit.turnOn();
        }
    }

    //===================================================
    private bool isNext()
    {
        return advertisementScrollAdder.isNext();
    }

    //===================================================
    private void goNext()
    {
        advertisementScrollAdder.goNext();
    }

    //===================================================
    private void advertisementSwitch(GameObject go)
    {
        // Turning on pushes the next announcement to the daily reset time; turning off sets it to
        // now, which `show` will then read as off.
        if (!turnOn)
        {
            turnOn = true;
            advertisementSwitchButtonHint.enabled = turnOn;
            dbManager.nextAnnouncementTime = dbManager.dailyResetTime;
        }
        else
        {
            turnOn = false;
            advertisementSwitchButtonHint.enabled = turnOn;
            dbManager.nextAnnouncementTime = DatabaseManager.now;
        }        
    }

    /// <summary>
    /// `current` is zero-based and `total` is a count, e.g. current 2 and total 3 shows "3/3" and
    /// switches the button text to the confirm string; current 0 of 3 shows "1/3" with the next
    /// string.
    /// </summary>
    public void setHintLabel(int current, int total)
    {
        pageHintLabel.setText((current + 1) + "/" + total);

        if (current + 1 == total)
        {
            comfirmLabel.setText(dbManager.localeString("dialogs", "confirm"));
        }
        else
        {
             comfirmLabel.setText(dbManager.localeString("dialogs", "next"));
        }
    }

    //===================================================
    public void showDesignatedDialog(int advertisementPortal)
    {
        // The portal is stored in a public field before the shared transition fires, so whatever
        // handles that transition can read it.
        this.advertisementPortal = advertisementPortal;
        menuDialogs.goToDesignatedDialog.turnOn();
    }
}
