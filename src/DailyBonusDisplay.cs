/*
 * Shows one day slot in the daily bonus grid. initialize caches the day-number sprites, the GET
 * badge, the claimed overlays, the focus glow and the item view, then hides the slot.
 * setDailyBonus only stores the bonus, day and claimed flag; they take effect on the next show,
 * which applies them through updateInfo. getDailyBonusAnim is the claim animation DailyBonusDialog
 * waits on. A footprint stamp drops from the camera onto the slot and the dialog shakes. The slot
 * then switches to its claimed look while the GET badge rises and fades.
 */
using UnityEngine;
using System.Collections;

public class DailyBonusDisplay : UIIcon
{

    SpriteRenderer ten;
    SpriteRenderer digit;

    SpriteRenderer get;

    UIIcon itemMask;
    UIIcon checkIcon;
    UIIcon footprintIcon;
    UIIcon mask;
    UIIcon focus;

    ItemDisplay item;

    DailyBonusScrollAdder dailyBonusScrollAdder;

    DailyBonusDialog dailyBonusDialog;

    ItemInfoObject dailyBonus;
    int date;
    /// <summary>
    /// Claimed flag; it drives the overlays in updateInfo and decides whether setCutoff also clips
    /// the footprint.
    /// </summary>
    bool isGet = false;

    public void initialize(DailyBonusScrollAdder dailyBonusScrollAdder)
    {
        this.dailyBonusScrollAdder = dailyBonusScrollAdder;
        dailyBonusDialog = dailyBonusScrollAdder.transform.parent.GetComponent<DailyBonusDialog>();

        ten = transform.Find("DayTitle/ten").GetComponent<SpriteRenderer>();
        digit = transform.Find("DayTitle/digit").GetComponent<SpriteRenderer>();

        get = transform.Find("GET").GetComponent<SpriteRenderer>();

        itemMask = transform.Find("ItemMask").GetComponent<UIIcon>();
        checkIcon = itemMask.transform.Find("Check").GetComponent<UIIcon>();
        mask = itemMask.transform.Find("Mask").GetComponent<UIIcon>();
        footprintIcon = itemMask.transform.Find("Footprint").GetComponent<UIIcon>();

        focus = transform.Find("DayFocusGlow").GetComponent<UIIcon>();

        item = transform.Find("ItemDisplay").GetComponent<ItemDisplay>();
        item.initialize(true, false);

        hide();
    }

    public void setDailyBonus(ItemInfoObject dailyBonus, int date, bool isGet)
    {
        this.dailyBonus = dailyBonus;
        this.date = date;
        this.isGet = isGet;
    }

    void updateInfo()
    {
        if (dailyBonus == null)
            return;

        item.setItem(dailyBonus);

        // The day number is drawn from two digit sprites, e.g. day 14 loads n1 and n4, and day 7
        // loads n0 and n7.
        ten.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Number/n" + date / 10);
        digit.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Number/n" + date % 10);

        if (isGet)
        {
            itemMask.show();
            checkIcon.show();
            mask.show();
        }
        else
        {
            itemMask.hide();
            checkIcon.hide();
            mask.hide();
        }

        // The footprint is shown only by the claim animation, so a plain refresh hides it even on
        // claimed days.
        footprintIcon.hide();
    }

    public void showFocus()
    {
        focus.show();
    }

    public override void show()
    {
        updateInfo();

        base.show();
    }

    public override void hide()
    {
        itemMask.hide();
        checkIcon.hide();
        footprintIcon.hide();
        mask.hide();
        focus.hide();
        base.hide();
    }

    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
    {
        itemMask.setCutoff(_cutoff, _cutoffArea);
        checkIcon.setCutoff(_cutoff, _cutoffArea);
        mask.setCutoff(_cutoff, _cutoffArea);
        // The footprint takes the scroll clip only on claimed days; the claim animation sets isGet
        // before calling setCutoff so the stamp is clipped too.
        if (isGet)
            footprintIcon.setCutoff(_cutoff, _cutoffArea);

        base.setCutoff(_cutoff, _cutoffArea);
    }

    public IEnumerator getDailyBonusAnim()
    {
        // The stamp starts at the camera's x and y, 0.1 in front of its own depth and at 20x
        // scale. It then moves to its resting local position at unit scale over 0.5 s.
        Vector3 startPos = CameraControl.getRuntime().transform.position;
        Vector3 endPos = footprintIcon.transform.localPosition;
        startPos.z = footprintIcon.transform.position.z - 0.1f;
        footprintIcon.transform.position = startPos;
        footprintIcon.transform.localScale = Vector3.one * 20f;
        footprintIcon.show();
        StartCoroutine(AnimationManager.smoothMove(footprintIcon.transform, endPos, Vector3.one, 0.5f, 0.9f));
        // Waits slightly longer than the 0.5 s move so the shake lands after the stamp.
        yield return new WaitForSeconds(0.55f);

        dailyBonusDialog.gameObject.AddComponent<ShakeEffect>().begin(0.16f, null, 0.029f, 0.023f, 0.03f, 0.11f);
        // iTween calls valueTo with values from 0 to 1 over 0.1 s, fading the GET badge in.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0,
                                                "to", 1f,
                                                "onupdatetarget", gameObject,
                                                "onupdate", "valueTo",
                                                "time", 0.1f,
                                                "easetype", iTween.EaseType.linear));

        // Set before setCutoff so the footprint is included in the clipping.
        isGet = true;
        setCutoff(true, cutoffArea);
        itemMask.show();
        checkIcon.show();
        mask.show();
        focus.hide();

        iTween.MoveTo(get.gameObject, iTween.Hash("y", 1,
                                                            "time", 1f,
                                                            "islocal",true,
                                                            "easetype", iTween.EaseType.linear));

        // GET fades from 1 back to 0 over 0.3 s while it rises. The coroutine returns without
        // waiting for these tweens, so the caller resumes while GET is still moving.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f,
                                                "to", 0f,
                                                "onupdatetarget", gameObject,
                                                "onupdate", "valueTo",
                                                "time", 0.3f,
                                                "easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// Called by name from the ValueTo tweens; sets GET's alpha to the tweened value and keeps it
    /// white.
    /// </summary>
    void valueTo(float value)
    {
        get.color = new Color(1, 1, 1, value);
    }

}
