/*
 * Lays out three country backgrounds with their logos, slides the unchosen ones aside with iTween
 * when a background is tapped, shows a confirm button on the chosen one, and on confirm collapses
 * the layout onto it before raising finishSelectEvent with the choice. initialize must run first:
 * it measures the screen and background, computes every target position, builds the reusable tween
 * tables, fills the labels through initInfo and wires all handlers. setRecommend comes after it.
 * currentSelect (1 to 3, or -1 before any tap) is the state shared by the tap, tween-completion
 * and fade-out paths. fadeoutAnimation, called separately, plays a glow and a Spine clip whose
 * white_start event fades the camera to white.
 */
using UnityEngine;
using System;
using System.Collections;
using Spine;

public class SelectCountryPanel : MonoBehaviour
{
    /// <summary>
    /// Looked up by name in initialize and read by initInfo for every localized label, so it must
    /// be set before initInfo runs.
    /// </summary>
    private DatabaseManager dbManager = null;
    [Header("---- Background -----------------------------------")]
    public UIIcon country1;
    public UIIcon country2;
    public UIIcon country3;
    [Header("---- Logo -----------------------------------------")]
    public UIIcon countryLogo1;
    public UIIcon countryLogo2;
    public UIIcon countryLogo3;
    [Header("---- Info -----------------------------------------")]
    public UIIcon recomand1;
    public UIIcon recomand2;
    public UIIcon recomand3;
    public UILabel recomandLabel1;
    public UILabel recomandLabel2;
    public UILabel recomandLabel3;
    public UIIcon title1;
    public UIIcon title2;
    public UIIcon title3;
    public UILabel titleLabel1;
    public UILabel titleLabel2;
    public UILabel titleLabel3;
    public PvEGiftDisplay giftDisplay1;
    public PvEGiftDisplay giftDisplay2;
    public PvEGiftDisplay giftDisplay3;

    [Header("---- Buttons --------------------------------------")]
    public UIButton comfirm1;
    public UIButton comfirm2;
    public UIButton comfirm3;
    public TextMeshEx comfirmLabel1;
    public TextMeshEx comfirmLabel2;
    public TextMeshEx comfirmLabel3;

    [Header("---- Fade-out Animations --------------------------")]
    public SpriteRenderer glow1;
    public SpriteRenderer glow2;
    public SpriteRenderer glow3;
    public SkeletonAnimation fadeOut1;
    public SkeletonAnimation fadeOut2;
    public SkeletonAnimation fadeOut3;

    [Header("---- Recommand country ----------------------------")]
    public int recomandCountry = -1;

    /// <summary>
    /// Both widths are measured in initialize, and every slide target below derives from them and
    /// gapWidth.
    /// </summary>
    private float screenWidth;
    private float bgWidth;
    private Vector3 leftBGPosition2;
    private Vector3 leftBGPosition3;
    private Vector3 rightBGPosition2;
    private Vector3 rightBGPosition3;
    private Vector3 outsidePosition2;
    private Vector3 outsidePosition3;
    /// <summary>
    /// Used as z positions so backgrounds and logos interleave in depth: background 1 at 6, logo 1
    /// at 5, background 2 at 4, and so on down to logo 3 at 1.
    /// </summary>
    private float zorder1 = 6;
    private float zorder2 = 4;
    private float zorder3 = 2;
    private float zorderLogo1 = 5;
    private float zorderLogo2 = 3;
    private float zorderLogo3 = 1;

    /// <summary>
    /// Prebuilt iTween argument tables, reused on every tap; the background slide tables call
    /// moveBGEnd when they finish.
    /// </summary>
    private Hashtable leftAniHash2;
    private Hashtable leftAniHash3;
    private Hashtable rightAniHash2;
    private Hashtable rightAniHash3;
    private Hashtable outAniHash2;
    private Hashtable outAniHash3;
    /// <summary>
    /// Every slide waits aniDelayTime seconds, then runs for aniTime seconds with easeOutExpo.
    /// </summary>
    private float aniTime = 0.7f;
    private float aniDelayTime = 0.1f;
    /// <summary>
    /// Step between the stacked backgrounds on each side, and between the logos, once a country is
    /// chosen.
    /// </summary>
    private float gapWidth = 1.5f;
    private CameraControl cameraCtrl;

    private float logoX1;
    private float logoX2;
    private float logoX3;
    private Hashtable logoLeftAniHash1;
    private Hashtable logoLeftAniHash2;
    private Hashtable logoLeftAniHash3;
    private Hashtable logoRightAniHash2;
    private Hashtable logoRightAniHash3;
    private Hashtable finishHash;
    private Hashtable finishHashWithCallback;

    public delegate void finishSelectDelegate(int select);
    /// <summary>
    /// Raised by finishEnd with currentSelect once the chosen logo's confirm tween completes.
    /// </summary>
    public event finishSelectDelegate finishSelectEvent;

    /// <summary>
    /// Read by moveBGEnd, finishAnimation, finishEnd and fadeoutAnimation at the time they run, so
    /// a newer tap changes what they act on.
    /// </summary>
    private int currentSelect = -1;

    public void initialize()
    {
        // Needs a GameObject named Database carrying a DatabaseManager.
        dbManager = GameObject.Find("Database").GetComponent<DatabaseManager>();

        Rect bounds = CameraControl.screenBoundary;
        screenWidth = bounds.width;

        cameraCtrl = CameraControl.getRuntime();

        // The first background's sprite width times its scale; all three backgrounds are treated
        // as this width.
        Vector3 bgSize = country1.GetComponent<SpriteRenderer>().sprite.bounds.size;
        Vector3 bgScale = country1.transform.localScale;
        bgWidth = bgSize.x * bgScale.x;

        // Worked example with screenWidth 12, bgWidth 10 and gapWidth 1.5: the right targets are x
        // 8 and 9.5 and the left targets x 0.5 and 2, so the backgrounds stack one gapWidth apart
        // on either side.
        rightBGPosition2 = new Vector3((float)(bgWidth * 0.5 + (screenWidth * 0.5 - gapWidth * 2)), 0, zorder2);
        rightBGPosition3 = new Vector3((float)(bgWidth * 0.5 + (screenWidth * 0.5 - gapWidth)), 0, zorder3);
        leftBGPosition2 = new Vector3((float)(bgWidth * 0.5 - (screenWidth * 0.5 - gapWidth)), 0, zorder2);
        leftBGPosition3 = new Vector3((float)(bgWidth * 0.5 - (screenWidth * 0.5 - gapWidth * 2)), 0, zorder3);

        // Starting layout with the same numbers: background 1 at x -1, background 2 at about 3.01
        // and background 3 at about 6.99, a third of the screen apart.
        country1.transform.localPosition = new Vector3((float)(bgWidth * 0.5 - screenWidth * 0.5), 0, zorder1);
        country2.transform.localPosition = new Vector3((float)(bgWidth * 0.5 - screenWidth * 0.166), 0, zorder2);
        country3.transform.localPosition = new Vector3((float)(bgWidth * 0.5 + screenWidth * 0.166), 0, zorder3);

        // iTween sends oncomplete by name to this GameObject, so renaming moveBGEnd stops the
        // confirm button from appearing without any compile error.
        leftAniHash2 = iTween.Hash("x", leftBGPosition2.x, "y", leftBGPosition2.y, "easeType", "easeOutExpo", "loopType", "none", "delay", aniDelayTime, "time", aniTime, "oncomplete", "moveBGEnd", "oncompletetarget", gameObject);
        leftAniHash3 = iTween.Hash("x", leftBGPosition3.x, "y", leftBGPosition3.y, "easeType", "easeOutExpo", "loopType", "none", "delay", aniDelayTime, "time", aniTime, "oncomplete", "moveBGEnd", "oncompletetarget", gameObject);
        rightAniHash2 = iTween.Hash("x", rightBGPosition2.x, "y", rightBGPosition2.y, "easeType", "easeOutExpo", "loopType", "none", "delay", aniDelayTime, "time", aniTime, "oncomplete", "moveBGEnd", "oncompletetarget", gameObject);
        rightAniHash3 = iTween.Hash("x", rightBGPosition3.x, "y", rightBGPosition3.y, "easeType", "easeOutExpo", "loopType", "none", "delay", aniDelayTime, "time", aniTime, "oncomplete", "moveBGEnd", "oncompletetarget", gameObject);

        // Both outside targets land at x 11 in the example above; only their z differs.
        outsidePosition2 = new Vector3((float)(bgWidth * 0.5 + screenWidth * 0.5), 0, zorder2);
        outsidePosition3 = new Vector3((float)(bgWidth * 0.5 + screenWidth * 0.5), 0, zorder3);
        outAniHash2 = iTween.Hash("x", outsidePosition2.x, "y", outsidePosition2.y, "easeType", "easeOutExpo", "loopType", "none", "delay", aniDelayTime, "time", aniTime);
        outAniHash3 = iTween.Hash("x", outsidePosition3.x, "y", outsidePosition3.y, "easeType", "easeOutExpo", "loopType", "none", "delay", aniDelayTime, "time", aniTime);

        // Logo targets after a tap are -1.5, 0 and 1.5 with the default gap, while the starting
        // logos sit a third of the screen left, at centre and a third right.
        logoX1 = -gapWidth;
        logoX2 = 0;
        logoX3 = gapWidth;
        countryLogo1.transform.localPosition = new Vector3((float)(-screenWidth * 0.333), 0, zorderLogo1);
        countryLogo2.transform.localPosition = new Vector3(0, 0, zorderLogo2);
        countryLogo3.transform.localPosition = new Vector3((float)(screenWidth * 0.333), 0, zorderLogo3);

        // Both tables move an object to the origin. Only the chosen logo gets the callback
        // version, so finishEnd runs once per confirm.
        finishHash = iTween.Hash("x", 0f, "y", 0f, "easeType", "easeOutExpo", "loopType", "none", "delay", aniDelayTime, "time", aniTime);
        finishHashWithCallback = iTween.Hash("x", 0f, "y", 0f, "easeType", "easeOutExpo", "loopType", "none", "delay", aniDelayTime, "time", aniTime, "oncomplete", "finishEnd", "oncompletetarget", gameObject);
        // These tables carry only x, so logos keep their y while sliding. The right-hand logo
        // tables reuse the background x targets.
        logoLeftAniHash1 = iTween.Hash("x", logoX1, "easeType", "easeOutExpo", "loopType", "none", "delay", aniDelayTime, "time", aniTime);
        logoLeftAniHash2 = iTween.Hash("x", logoX2, "easeType", "easeOutExpo", "loopType", "none", "delay", aniDelayTime, "time", aniTime);
        logoLeftAniHash3 = iTween.Hash("x", logoX3, "easeType", "easeOutExpo", "loopType", "none", "delay", aniDelayTime, "time", aniTime);
        logoRightAniHash2 = iTween.Hash("x", rightBGPosition2.x, "easeType", "easeOutExpo", "loopType", "none", "delay", aniDelayTime, "time", aniTime);
        logoRightAniHash3 = iTween.Hash("x", rightBGPosition3.x, "easeType", "easeOutExpo", "loopType", "none", "delay", aniDelayTime, "time", aniTime);
        
        initInfo();

        // Tap and press-end both lead to onClick; its currentSelect check makes a second call for
        // the same background do nothing.
        UIEventListener listener1 = country1.GetComponent<UIEventListener>();
        listener1.OnTapDelegateList += onClick;
        listener1.OnPressEndDelegateList += onClick;
        UIEventListener listener2 = country2.GetComponent<UIEventListener>();
        listener2.OnTapDelegateList += onClick;
        listener2.OnPressEndDelegateList += onClick;
        UIEventListener listener3 = country3.GetComponent<UIEventListener>();
        listener3.OnTapDelegateList += onClick;
        listener3.OnPressEndDelegateList += onClick;

        // All three confirm buttons lead to onComfirm, which acts on currentSelect, whichever
        // button was pressed.
        UIEventListener listener4 = comfirm1.GetComponent<UIEventListener>();
        listener4.OnTapDelegateList += onComfirm;
        listener4.OnPressEndDelegateList += onComfirm;
        UIEventListener listener5 = comfirm2.GetComponent<UIEventListener>();
        listener5.OnTapDelegateList += onComfirm;
        listener5.OnPressEndDelegateList += onComfirm;
        UIEventListener listener6 = comfirm3.GetComponent<UIEventListener>();
        listener6.OnTapDelegateList += onComfirm;
        listener6.OnPressEndDelegateList += onComfirm;

        // Events from any of the three fade-out skeletons go to onSpineEvent.
        fadeOut1.state.Event += onSpineEvent;
        fadeOut2.state.Event += onSpineEvent;
        fadeOut3.state.Event += onSpineEvent;
    }

    /// <summary>
    /// Must run after initialize, because initInfo hides the recommend icons again. The parameter
    /// shadows the field, hence this.recomandCountry. Only the first item is shown as the gift; a
    /// null or empty array passes null to setGift. A value outside 1 to 3 adds no recommend icon or
    /// gift.
    /// </summary>
    public void setRecommend(int recomandCountry, ItemInfoObject[] items)
    {
        giftDisplay1.initialize();
        giftDisplay1.hide();
        giftDisplay2.initialize();
        giftDisplay2.hide();
        giftDisplay3.initialize();
        giftDisplay3.hide();

        this.recomandCountry = recomandCountry;

        ItemInfoObject gift = null;
        if (items != null && items.Length > 0)
        {
            gift = items[0];
        }

        if (recomandCountry == 1)
        {
            // The recommend icon is attached to the matching logo with addChild before it is
            // shown.
            countryLogo1.addChild(recomand1);
            recomand1.show();

            giftDisplay1.setGift(gift);
            giftDisplay1.show();
        }
        else if (recomandCountry == 2)
        {
            countryLogo2.addChild(recomand2);
            recomand2.show();

            giftDisplay2.setGift(gift);
            giftDisplay2.show();
        }
        else if (recomandCountry == 3)
        {
            countryLogo3.addChild(recomand3);
            recomand3.show();

            giftDisplay3.setGift(gift);
            giftDisplay3.show();
        }
    }

    /// <summary>
    /// Resets the unselected look: glow and Spine effects off, localized texts filled, confirm and
    /// recommend icons hidden.
    /// </summary>
    public void initInfo()
    {
        glow1.enabled = false;
        glow2.enabled = false;
        glow3.enabled = false;
        fadeOut1.enabled = false;
        fadeOut2.enabled = false;
        fadeOut3.enabled = false;


        // string.Format with no arguments still parses braces, so a locale string containing an
        // unescaped { or } would throw FormatException.
        recomandLabel1.text = string.Format(dbManager.localeString("dialogs", "recommend"));
        recomandLabel2.text = string.Format(dbManager.localeString("dialogs", "recommend"));
        recomandLabel3.text = string.Format(dbManager.localeString("dialogs", "recommend"));
        comfirmLabel1.setText(dbManager.localeString("dialogs", "confirm"));
        comfirmLabel2.setText(dbManager.localeString("dialogs", "confirm"));
        comfirmLabel3.setText(dbManager.localeString("dialogs", "confirm"));
        titleLabel1.text = string.Format(dbManager.localeString("dialogs", "country1"));
        titleLabel2.text = string.Format(dbManager.localeString("dialogs", "country2"));
        titleLabel3.text = string.Format(dbManager.localeString("dialogs", "country3"));

        comfirm1.hide();
        comfirm2.hide();
        comfirm3.hide();

        recomand1.hide();
        recomand2.hide();
        recomand3.hide();
    }

    /// <summary>
    /// Maps the tapped background's GameObject name to 1 to 3. Any other name stores -1, and
    /// selectAnimation then starts no tween.
    /// </summary>
    private void onClick(GameObject go)
    {
        string objName = go.name;
        int select = -1;
        
        if(objName.Equals("Country_1"))
        {
            select = 1;
        }
        else if(objName.Equals("Country_2"))
        {
            select = 2;
        }
        else if(objName.Equals("Country_3"))
        {
            select = 3;
        }

        // Ignoring a repeat keeps the same tweens from restarting when tap and press-end both
        // fire.
        if(currentSelect == select)
        {
            return;
        }

        currentSelect = select;

        selectAnimation(currentSelect);
    }

    /// <summary>
    /// Hides every overlay, then starts finishAnimation for the current selection.
    /// </summary>
    private void onComfirm(GameObject go)
    {
        country1.collider2D.isTrigger = false;
        country2.collider2D.isTrigger = false;
        country3.collider2D.isTrigger = false;

        recomand1.hide();
        recomand2.hide();
        recomand3.hide();

        title1.hide();
        title2.hide();
        title3.hide();

        giftDisplay1.hide();
        giftDisplay2.hide();
        giftDisplay3.hide();

        comfirm1.hide();
        comfirm2.hide();
        comfirm3.hide();

        finishAnimation(currentSelect);
    }

    /// <summary>
    /// Background 1 never moves; only backgrounds 2 and 3 slide. For selection 2 in the worked
    /// example, background 2 goes to x 0.5 and background 3 to x 9.5. The logos go to -1.5, 0 and
    /// 9.5.
    /// </summary>
    private void selectAnimation(int selectCountry)
    {
        if(selectCountry == 1)
        {
            iTween.MoveTo(country2.transform.gameObject, rightAniHash2);
            iTween.MoveTo(country3.transform.gameObject, rightAniHash3);
            iTween.MoveTo(countryLogo1.transform.gameObject, logoLeftAniHash1);
            iTween.MoveTo(countryLogo2.transform.gameObject, logoRightAniHash2);
            iTween.MoveTo(countryLogo3.transform.gameObject, logoRightAniHash3);

            // Confirm buttons are hidden at once. Both background tweens call moveBGEnd when they
            // finish, and it shows the button for the selection current at that moment.
            comfirm1.hide();
            comfirm2.hide();
            comfirm3.hide();
        }
        else if(selectCountry == 2)
        {
            iTween.MoveTo(country2.transform.gameObject, leftAniHash2);
            iTween.MoveTo(country3.transform.gameObject, rightAniHash3);
            iTween.MoveTo(countryLogo1.transform.gameObject, logoLeftAniHash1);
            iTween.MoveTo(countryLogo2.transform.gameObject, logoLeftAniHash2);
            iTween.MoveTo(countryLogo3.transform.gameObject, logoRightAniHash3);

            comfirm1.hide();
            comfirm2.hide();
            comfirm3.hide();
        }
        else if(selectCountry == 3)
        {
            iTween.MoveTo(country2.transform.gameObject, leftAniHash2);
            iTween.MoveTo(country3.transform.gameObject, leftAniHash3);
            iTween.MoveTo(countryLogo1.transform.gameObject, logoLeftAniHash1);
            iTween.MoveTo(countryLogo2.transform.gameObject, logoLeftAniHash2);
            iTween.MoveTo(countryLogo3.transform.gameObject, logoLeftAniHash3);

            comfirm1.hide();
            comfirm2.hide();
            comfirm3.hide();
        }
    }

    /// <summary>
    /// Collapses onto the chosen country. Backgrounds to its right go to the outside x, the chosen
    /// background goes to the origin (background 1 is never moved), and the chosen logo goes to the
    /// origin with the callback table. With currentSelect at -1 no tween starts, and
    /// finishSelectEvent is never raised.
    /// </summary>
    private void finishAnimation(int selectCountry)
    {
        if (selectCountry == 1)
        {
            iTween.MoveTo(country2.transform.gameObject, outAniHash2);
            iTween.MoveTo(country3.transform.gameObject, outAniHash3);
            iTween.MoveTo(countryLogo1.transform.gameObject, finishHashWithCallback);
        }
        else if (selectCountry == 2)
        {
            iTween.MoveTo(country2.transform.gameObject, finishHash);
            iTween.MoveTo(country3.transform.gameObject, outAniHash3);
            iTween.MoveTo(countryLogo2.transform.gameObject, finishHashWithCallback);
        }
        else if (selectCountry == 3)
        {
            iTween.MoveTo(country3.transform.gameObject, finishHash);
            iTween.MoveTo(countryLogo3.transform.gameObject, finishHashWithCallback);
        }
    }

    /// <summary>
    /// Called by name from iTween by each of the two background slides a tap starts.
    /// </summary>
    private void moveBGEnd()
    {
        if(currentSelect == 1)
        {
            comfirm1.show();
        }
        else if(currentSelect == 2)
        {
            comfirm2.show();
        }
        else if(currentSelect == 3)
        {
            comfirm3.show();
        }
    }

    /// <summary>
    /// Called by name from iTween when the chosen logo reaches the origin. Does nothing if no
    /// listener is subscribed.
    /// </summary>
    private void finishEnd()
    {
        if(finishSelectEvent != null)
        {
            finishSelectEvent(currentSelect);
        }
    }

    /// <summary>
    /// Expects currentSelect to be 1, 2 or 3, since glow and fadeOut stay null otherwise. Hides the
    /// chosen logo, scales its glow to 3 in x and y over 1.8 s, adds 200 degrees of z rotation over
    /// 2 s, and plays country_select_01 once on track 0.
    /// </summary>
    public void fadeoutAnimation()
    {
        SpriteRenderer glow = null;
        SkeletonAnimation fadeOut = null;

        if(currentSelect == 1)
        {
            glow = glow1;
            fadeOut = fadeOut1;

            countryLogo1.hide();
        }
        else if(currentSelect == 2)
        {
            glow = glow2;
            fadeOut = fadeOut2;

            countryLogo2.hide();
        }
        else if(currentSelect == 3)
        {
            glow = glow3;
            fadeOut = fadeOut3;

            countryLogo3.hide();
        }

        glow.enabled = true;
        iTween.ScaleTo(glow.gameObject, iTween.Hash("x", 3.0f, "y", 3.0f, "time", 1.8f));
        iTween.RotateAdd(glow.gameObject, iTween.Hash("z", 200f, "time", 2f));
        fadeOut.enabled = true;
        fadeOut.state.SetAnimation(0, "country_select_01", false);
    }

    /// <summary>
    /// Compares the event's string form. One containing white_start starts cameraCtrl.fadeTo with
    /// white as a coroutine on this component.
    /// </summary>
    public void onSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if(e.ToString().Contains("white_start"))
        {
            StartCoroutine(cameraCtrl.fadeTo(Color.white));
        }
    }
}
