/*
 * Shows the large card for the next unclaimed day in the daily bonus dialog. It holds one bonus
 * and its one-based day, set first by initialize from the tribe's claim count and then by
 * DailyBonusDialog after each claim. updateInfo shows the completed state, a view-only card, or a
 * claimable card with a pulsing glow and a get button. Pressing get disables the button and turns
 * on the dialog's gettingDailyBonus trigger. The dialog then calls changeToNotAvailable to move
 * the card away, refills it, and slides it back with moveToScreen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DailyCardDisplay : UIIcon
{

    DatabaseManager dbManager;

    Sprite bonusAvailable;
    Sprite bonusNotAvailable;

    UIIcon dayTitle;
    SpriteRenderer ten;
    SpriteRenderer digit;

    UIIcon dailyFocusGlow;

    TextMeshEx dailyInfo;

    UILabel complete;

    ItemDisplay item;

    DailyBonusDialog dailyBonusDialog;

    UIButton getBtn;

    List<DailyBonusStaticInfo> dailyBonusList;
    DailyBonusStaticInfo dailyBonus;

    int date;

    /// <summary>
    /// Handle to the running onGlowing coroutine, kept so it can be stopped before a new pulse
    /// starts or when the card hides.
    /// </summary>
    Coroutine glowing;

    /// <summary>
    /// Set through setGetBonus by DailyBonusDialog.open before showing and cleared by a get press,
    /// so the refresh after a claim shows the view-only layout.
    /// </summary>
    bool canGetBonus = true;
    public bool setGetBonus
    {
        get { return canGetBonus; }
        set { canGetBonus = value; }
    }

    public void initialize(DailyBonusDialog dailyBonusDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.dailyBonusDialog = dailyBonusDialog;
        dailyBonusList = dbManager.dailyBonusList;

        // Only the not-available sprite is loaded here; the claimable layout keeps whatever sprite
        // the card already has.
        bonusNotAvailable = Resources.Load<Sprite>("UI/MenuDialog/Textures/DayRewardCard_02");

        dayTitle = transform.Find("DayTitle").GetComponent<UIIcon>();
        ten = dayTitle.transform.Find("ten").GetComponent<SpriteRenderer>();
        digit = dayTitle.transform.Find("digit").GetComponent<SpriteRenderer>();

        item = transform.Find("ItemDisplay").GetComponent<ItemDisplay>();
        item.initialize(false, false);

        dailyInfo = transform.Find("DailyInfo").GetComponent<TextMeshEx>();

        complete = transform.Find("Complete").GetComponent<UILabel>();

        dailyFocusGlow = transform.Find("DailyFocusGlow").GetComponent<UIIcon>();

        getBtn = transform.Find("YesButton").GetComponent<UIButton>();
        getBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dailyBonus", "getBtn"));

        // With every day claimed, no bonus is set and dailyBonus stays null, which updateInfo
        // shows as completed.
        if (dbManager.tribeInfo.dailyBonusTimes < dailyBonusList.Count)
            setDailyBonus(dailyBonusList[dbManager.tribeInfo.dailyBonusTimes], dbManager.tribeInfo.dailyBonusTimes + 1);

        UIEventListener l_listener = getBtn.GetComponent<UIEventListener>();
        l_listener.OnTapDelegateList += getDailyBonus;
        l_listener.OnPressEndDelegateList += getDailyBonus;
        l_listener.OnTouchStartDelegateList += onPress;
    }

    public void setDailyBonus(DailyBonusStaticInfo dailyBonus, int date)
    {
        this.dailyBonus = dailyBonus;
        this.date = date;
    }

    public void updateInfo()
    {
        if (dailyBonus == null)
        {
            dailyBonusComplete();
            return;
        }

        // Same completed test as the dialog: a claim count past the last index.
        if (dbManager.tribeInfo.dailyBonusTimes > dailyBonusList.Count - 1)
        {
            dailyBonusComplete();
        }
        else
        {
            dayTitle.show();
            dailyInfo.GetComponent<UILabel>().show();
            item.setItem(dailyBonus.bonus);
            item.show();

            if (!canGetBonus)
            {
                GetComponent<SpriteRenderer>().sprite = bonusNotAvailable;
                dailyInfo.setText(dbManager.localeString("dialogs", "dailyBonus", "description"));
            }
            else
            {
                // The item name carries markup, and only the text between the first '>' and the
                // last '<' is kept, e.g. "<b>Gold</b>" gives Substring(3, 4) = "Gold".
                string text = dbManager.getItemName(dailyBonus.bonus.type);
                int start = text.IndexOf(">"),
                    end = text.LastIndexOf("<");

                dailyInfo.setText(text.Substring(start + 1, end - start - 1));

                dailyFocusGlow.show();
                getBtn.show();
                // Stopping the old pulse first keeps a repeated updateInfo from running two pulse
                // loops at once.
                stopGlowing();
                glowing = StartCoroutine(onGlowing());
            }

            ten.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Number/n" + date / 10);
            digit.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Number/n" + date % 10);
        }
    }

    void onPress(GameObject go)
    {
    }

    void getDailyBonus(GameObject go)
    {
        canGetBonus = false;
        // Disabling the collider stops further taps or press-ends from firing the claim again
        // while the dialog processes it.
        getBtn.GetComponent<Collider2D>().enabled = false;
        dailyBonusDialog.gettingDailyBonus.turnOn();
    }

    public void moveToScreen()
    {
        // Slides the card from where changeToNotAvailable put it to local y -0.37 over 0.5 s,
        // overshooting slightly before it settles.
        iTween.MoveTo(gameObject, iTween.Hash("y", -0.37f,
                                                                    "islocal", true,
                                                                    "time", 0.5f,
                                                                    "easetype", iTween.EaseType.easeOutBack));
    }

    public void changeToNotAvailable()
    {
        Vector3 n = transform.localPosition;
        // Jumps the card to local y 7, the start point for moveToScreen.
        n.y = 7f;
        transform.localPosition = n;

        dailyFocusGlow.hide();
        getBtn.hide();

        // Stops both the looping rotate tween and any scale tween on the glow, as well as the
        // coroutine that queues them.
        iTween.Stop(dailyFocusGlow.gameObject);
        stopGlowing();
    }

    public void dailyBonusComplete()
    {
        GetComponent<SpriteRenderer>().sprite = bonusNotAvailable;
        dayTitle.hide();

        item.hide();

        dailyInfo.GetComponent<UILabel>().hide();

        complete.show();

        getBtn.hide();
    }

    void stopGlowing()
    {
        if (glowing != null)
        {
            StopCoroutine(glowing);
            glowing = null;
        }
    }

    IEnumerator onGlowing()
    {
        // Each cycle shrinks the glow to 0.8 of its 0.375 base (0.3) over 1 s, then grows it back
        // over 1 s but waits only 0.8 s before shrinking again. Meanwhile a separate looping
        // RotateBy keeps it spinning.
        float time = 1f;
        iTween.RotateBy(dailyFocusGlow.gameObject, iTween.Hash("z", 10,
                                                                       "speed", 100,
                                                                       "islocal", true,
                                                                       "easetype", iTween.EaseType.linear,
                                                                       "looptype", iTween.LoopType.loop));

        while (true)
        {
            iTween.ScaleTo(dailyFocusGlow.gameObject, iTween.Hash("scale", Vector3.one * 0.375f * 0.8f,
                                    "islocal", true,
                                    "time", time,
                                    "easetype", iTween.EaseType.easeInOutCubic));

            yield return new WaitForSeconds(time);

            iTween.ScaleTo(dailyFocusGlow.gameObject, iTween.Hash("scale", Vector3.one * 0.375f,
                        "islocal", true,
                        "time", time,
                        "easetype", iTween.EaseType.easeInOutCubic));

            yield return new WaitForSeconds(time * 0.8f);
        }
    }

    public override void show()
    {
        // The base is shown before updateInfo, the reverse of the other show overrides here, so
        // updateInfo's choice of children is applied last.
        base.show();
        updateInfo();
    }

    public override void hide()
    {
        getBtn.hide();
        complete.hide();
        item.hide();
        dayTitle.hide();
        dailyFocusGlow.hide();
        dailyInfo.GetComponent<UILabel>().hide();
        stopGlowing();
        base.hide();
    }

    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
    {
        base.setCutoff(_cutoff, _cutoffArea);
    }

}
