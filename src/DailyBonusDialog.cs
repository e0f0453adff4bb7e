/*
 * Runs the daily bonus screen. initialize caches child widgets, builds the slot grid and the card,
 * titles the dialog with the current month, and binds cancel and back to local triggers. The open
 * coroutine highlights today's slot when a claim is allowed, then loops each frame until the
 * card's get button fires gettingDailyBonus or back or exit fires. A claim grants the bonus
 * locally, bumps the tribe's claim counter and plays the slot animation. It then swaps the card to
 * the next day or to the completed state. Back and exit are forwarded to MenuDialogs and end the
 * loop, and Update keeps the reset countdown ticking while the dialog is visible.
 */
using UnityEngine;
using System;
using System.Collections;

public class DailyBonusDialog : UIDialog
{
    DatabaseManager dbManager;

    MenuDialogs menuDialogs;

    TextMeshEx resetTimeLabel;

    DailyBonusScrollAdder dailyBonusScrollAdder;

    DailyCardDisplay dailyCardDisplay;

    UIButton backBtn;
    UIButton cancelBtn;

    public CoroutineUtility.Trigger gettingDailyBonus = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger exit = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger back = new CoroutineUtility.Trigger();

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();

        menuDialogs = transform.parent.GetComponent<MenuDialogs>();

        resetTimeLabel = transform.Find("ResetTime").GetComponent<TextMeshEx>();
        dailyBonusScrollAdder = transform.Find("ScrollField").GetComponent<DailyBonusScrollAdder>();
        dailyBonusScrollAdder.initializingAdder();
        backBtn = transform.Find("ButtonBack").GetComponent<UIButton>();
        cancelBtn = transform.Find("ButtonCancel").GetComponent<UIButton>();

        dailyCardDisplay = transform.Find("DailyCardDisplay").GetComponent<DailyCardDisplay>();
        dailyCardDisplay.initialize(this);

        // DatabaseManager.now is in milliseconds since the epoch; multiplying by
        // TicksPerMillisecond converts it to a TimeSpan (1000 ms becomes 10,000 ticks). dt is used
        // only for its month name.
        System.DateTime dt = DatabaseManager.Jan1st1970 + new System.TimeSpan(DatabaseManager.now * TimeSpan.TicksPerMillisecond);
        transform.Find("Title").GetComponent<TextMeshEx>().setText(string.Format(dbManager.localeString("dialogs", "dailyBonus", "title"), dbManager.localeString("timeFormat", "month", dt.Month.ToString())));

        UIEventListener l_listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        l_listener.OnTapDelegateList += exit.turnOn;
        l_listener.OnPressEndDelegateList += exit.turnOn;

        l_listener = backBtn.GetComponent<UIEventListener>();
        l_listener.OnTapDelegateList += back.turnOn;
        l_listener.OnPressEndDelegateList += back.turnOn;

        hide();
    }

    void Update()
    {
        // Update can run before initialize has cached dbManager, so it does nothing until then.
        if (dbManager == null)
            return;

        if (isHiding())
            return;

        updateResetTime();
    }

    public void updateInfo()
    {
        dailyBonusScrollAdder.updateInfo();

        updateResetTime();
    }

    public IEnumerator open(bool getBonus)
    {
        dailyCardDisplay.setGetBonus = getBonus;

        show();

        // dailyBonusTimes is both the number of claimed days and the index of the next unclaimed
        // one, so with 3 claimed the focus goes on items[3], the fourth day. When every day is
        // claimed or claiming is off, the reset countdown shows instead.
        if (dbManager.tribeInfo.dailyBonusTimes < dbManager.dailyBonusList.Count && getBonus)
            dailyBonusScrollAdder.items[dbManager.tribeInfo.dailyBonusTimes].GetComponent<DailyBonusDisplay>().showFocus();
        else
            resetTimeLabel.GetComponent<UILabel>().show();

        // Back and cancel appear up front only in view-only mode; in claim mode cancel appears
        // once the claim is made.
        if (!getBonus)
        {
            backBtn.show();
            cancelBtn.show();
        }

        while (true)
        {
            if (gettingDailyBonus.isOn() && getBonus)
            {
                // The index is captured before dailyBonusTimes is incremented below, so the
                // animation targets the slot just claimed.
                int id = dbManager.tribeInfo.dailyBonusTimes;

                // The receive request runs on its own coroutine and is not awaited; the local
                // tribe state is updated right away on the following lines.
                StartCoroutine(dbManager.receiveDailyBonus());

                cancelBtn.show();

                dbManager.dailyBonusList[id].bonus.addToTribe(dbManager.tribeInfo);
                dbManager.tribeInfo.dailyBonusLastDate = DatabaseManager.now;
                dbManager.tribeInfo.dailyBonusTimes++;

                resetTimeLabel.GetComponent<UILabel>().show();
                updateResetTime();
                
                yield return StartCoroutine(dailyBonusScrollAdder.items[id].GetComponent<DailyBonusDisplay>().getDailyBonusAnim());

                yield return new WaitForSeconds(0.5f);

                dailyCardDisplay.changeToNotAvailable();

                // After the increment, a counter past the last index means the whole list is
                // claimed, e.g. 7 of 7 claimed gives 7 > 6.
                if (dbManager.tribeInfo.dailyBonusTimes > dbManager.dailyBonusList.Count - 1)
                {
                    dailyCardDisplay.dailyBonusComplete();
                }
                else
                {
                    // The card's day is one-based for display, so index 3 shows as day 4.
                    dailyCardDisplay.setDailyBonus(dbManager.dailyBonusList[dbManager.tribeInfo.dailyBonusTimes], dbManager.tribeInfo.dailyBonusTimes + 1);
                    dailyCardDisplay.updateInfo();
                }

                dailyCardDisplay.moveToScreen();
            }
            else if (back.isOn())
            {
                menuDialogs.back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                menuDialogs.exit.turnOn();
                break;
            }

            yield return null;
        }
    }

    public override void show()
    {
        updateInfo();

        base.show();
    }

    public override void hide()
    {
        backBtn.hide();
        cancelBtn.hide();
        resetTimeLabel.GetComponent<UILabel>().hide();
        base.hide();
    }

    public void close()
    {
        hide();
    }

    void updateResetTime()
    {
        // Once all days are claimed, the span runs to dailyCompleteResetTime. If it holds 2 or
        // more whole days, only the day count shows through the towerCountdown format (3 days 5
        // hours reads as 3). Otherwise, as in the unfinished case, the time left until
        // dailyResetTime is shown.
        if (dbManager.tribeInfo.dailyBonusTimes >= dbManager.dailyBonusList.Count)
        {
            TimeSpan span = new TimeSpan((dbManager.dailyCompleteResetTime - DatabaseManager.now) * TimeSpan.TicksPerMillisecond);
            if (span.Days > 1)
                resetTimeLabel.setText(dbManager.localeString("dialogs", "dailyBonus", "resetTime") + " " + string.Format(dbManager.localeString("dialogs", "nationWar", "towerCountdown"), span.Days));
            else
                resetTimeLabel.setText(dbManager.localeString("dialogs", "dailyBonus", "resetTime") + " " + UILabel.getTimeLeftString(dbManager.dailyResetTime - DatabaseManager.now));
        }
        else
            resetTimeLabel.setText(dbManager.localeString("dialogs", "dailyBonus", "resetTime") + " " + UILabel.getTimeLeftString(dbManager.dailyResetTime - DatabaseManager.now));
    }

}
