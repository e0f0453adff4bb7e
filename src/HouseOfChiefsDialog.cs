/*
 * Runs a two-tab dialog (an assistance list and an assisted log), a banner that flips through a
 * global assist log, a countdown to the membership end time, and a scrollable info panel.
 * initialize wires each button to a flag on the parent MenuDialogs and then hides the dialog. show
 * attaches the shared HocDinoInfoDialog, reapplies the current page and starts the banner timer;
 * hide stops every animation and sets that timer to -1. updateInFlowControl uses Time.deltaTime,
 * so it expects a per-frame call: it runs the banner timer, re-enables refresh and raises the
 * expiry flag. Each page's rows come from HouseOfChiefsScrollAdder, which is given the page before
 * it updates.
 */
using System;
using System.Collections;
using UnityEngine;

public class HouseOfChiefsDialog : UIDialog 
{
	public enum PageType
	{
        Assistance,
        AssistedLog
	};
		
	/// <summary>
	/// Seconds. couldRefresh multiplies it by 1000 because DatabaseManager.now differences are in
	/// milliseconds.
	/// </summary>
	private const float REFRESH_COOL_DOWN = 10.0f;
    /// <summary>
    /// Bounds in seconds for the random wait between two banner flips.
    /// </summary>
    private const float GLOBAL_LOG_MIN = 5.0f;
    private const float GLOBAL_LOG_MAX = 10.0f;

    //animation
    public SpriteRenderer assistFBHeadRender;
    public SpriteRenderer assistTotemHeadRender;
    public SpriteRenderer assistedFBHeadRender;
    public SpriteRenderer assistedTotemHeadRender;
    public SpriteRenderer btnAssistTagBGRender;
    public SpriteRenderer btnLogTagBGRender;
    public Transform dinoInfoPositionTransform;
    public GameObject globalAssistObj;
    public MeshRenderer arrowFlashRender;

    public UIIcon hocInfoDlg;
    public UIScrollField hocInfoScollField;
    public UIContent hocInfoScollContent;

    public UIButton btnCancel;
    public UIButton btnBack;
    public UIButton btnAssistTag;
    public UIButton btnLogTag;
    public UIButton btnMarketTag;
    public UIButton btnRefreshTag;
    public UIButton btnBuyTime;
    public UIButton btnHOCInfo;
    public UIButton btnInfoClose;

    public TextMeshEx titleText;
    public TextMeshEx globalName01Text;
    public TextMeshEx globalName02Text;
    public TextMeshEx globalAssistMsgText;
    public TextMeshEx tagAssistNameText;
    public TextMeshEx tagLogNameText;
    public TextMeshEx tagMarketNameText;
    public TextMeshEx tagRefreshNameText;
    public TextMeshEx assistMsgText;
    public TextMeshEx assistNumText;
    public TextMeshEx hocQualificationMsgText;
    public TextMeshEx hocQualificationTimeText;
    public TextMeshEx hocInfoText;
    public TextMeshEx assistOverMsgText;

    public HouseOfChiefsScrollAdder hocScrollAdder;

    public Sprite focusTabSprite;
    public Sprite nonFocusTabSprite;
    public Color tagFocusColor;
    public Color tagNonFocusColor;

    [HideInInspector]
    public HouseOfChiefsAssistInfoObject assistTargetInfo;
    [HideInInspector]
    public long refreshTimeStamp;

    private DatabaseManager dbManager;
    private MenuDialogs	menuDialogs;
    private HocDinoInfoDialog hocDinoInfoDialog;
    private PageType pageType;

	/// <summary>
	/// Seconds left before the next banner flip. hide sets it to -1: the countdown in
	/// updateInFlowControl runs only while it is &gt;= 0, and updateInfo draws the banner at once
	/// when it is exactly -1.
	/// </summary>
	private float globalLogRefreshTime;

	public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        // The parent MenuDialogs holds the flags that the buttons turn on and that
        // updateInFlowControl reads.
        menuDialogs = transform.parent.GetComponent<MenuDialogs>();
        this.hocScrollAdder.initializingAdder (this);
        this.pageType = PageType.Assistance;
        this.refreshTimeStamp = -1;

        this.titleText.setText( this.dbManager.localeString( new object[]{ "dialogs", "hoc", "title" } ) );
        this.globalAssistMsgText.setText( this.dbManager.localeString( new object[]{ "dialogs", "hoc", "assistMessage" } ) );
        this.tagAssistNameText.setText( this.dbManager.localeString( new object[]{ "dialogs", "hoc", "enhance" } ) );
        this.tagLogNameText.setText( this.dbManager.localeString( new object[]{ "dialogs", "hoc", "assistLog" } ) );
        this.tagMarketNameText.setText( this.dbManager.localeString( new object[]{ "dialogs", "mainMenu", "market" } ) );
        this.tagRefreshNameText.setText( this.dbManager.localeString( new object[]{ "dialogs", "friendList", "refresh" } ) );
        this.hocQualificationMsgText.setText( this.dbManager.localeString( new object[]{ "dialogs", "storeMonthly", "timer" } ) );
        this.assistMsgText.setText( this.dbManager.localeString( new object[]{ "dialogs", "hoc", "assistRemain" } ) );
        this.assistOverMsgText.setText( this.dbManager.localeString( new object[]{ "dialogs", "hoc", "assistOver" } ) );
        this.hocInfoText.setText( this.dbManager.localeString( new object[]{ "dialogs", "hoc", "info" } ) );

        // The content height is the text height plus the absolute value of the text's local y
        // offset, so scrolling reaches the last line.
        this.hocInfoScollContent.width = this.hocInfoScollField.width;
        this.hocInfoScollContent.height = this.hocInfoText.getTextHeight() + Mathf.Abs (this.hocInfoText.transform.localPosition.y);

        // Each button registers the same handler for tap and press-end.
        UIEventListener uiEventListener = this.btnCancel.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += this.menuDialogs.exit.turnOn;
        uiEventListener.OnPressEndDelegateList += this.menuDialogs.exit.turnOn;

        uiEventListener = this.btnBack.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += this.menuDialogs.back.turnOn;
        uiEventListener.OnPressEndDelegateList += this.menuDialogs.back.turnOn;

        uiEventListener = this.btnAssistTag.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += this.menuDialogs.hocAssist.turnOn;
        uiEventListener.OnPressEndDelegateList += this.menuDialogs.hocAssist.turnOn;

        uiEventListener = this.btnLogTag.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += this.menuDialogs.hocLog.turnOn;
        uiEventListener.OnPressEndDelegateList += this.menuDialogs.hocLog.turnOn;

        uiEventListener = this.btnMarketTag.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += this.menuDialogs.hocMarket.turnOn;
        uiEventListener.OnPressEndDelegateList += this.menuDialogs.hocMarket.turnOn;

        uiEventListener = this.btnRefreshTag.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += this.menuDialogs.hocRefresh.turnOn;
        uiEventListener.OnPressEndDelegateList += this.menuDialogs.hocRefresh.turnOn;

        uiEventListener = this.btnBuyTime.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += this.menuDialogs.hocBuyTime.turnOn;
        uiEventListener.OnPressEndDelegateList += this.menuDialogs.hocBuyTime.turnOn;

        uiEventListener = this.btnHOCInfo.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += this.menuDialogs.hocInfo.turnOn;
        uiEventListener.OnPressEndDelegateList += this.menuDialogs.hocInfo.turnOn;

        uiEventListener = this.btnInfoClose.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += this.closeHocInfoDialog;
        uiEventListener.OnPressEndDelegateList += this.closeHocInfoDialog;

        // Taps, press-ends and drag starts on the info panel are blocked so they do not reach the
        // dialog underneath.
        uiEventListener = this.hocInfoDlg.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += UIEventListener.blockTapEvent;
        uiEventListener.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
        uiEventListener.OnDragStartDelegateList += UIEventListener.blockDragEvent;

        // The dialog starts hidden, which also sets globalLogRefreshTime to -1 and leaves
        // hocDinoInfoDialog unassigned until show.
        this.hide();
	}

    private void Update()
    {
        // dbManager is null until initialize has run, so the countdown text is not touched before
        // then.
        if (this.dbManager == null)
            return;
        
        this.updateQualificationTime ();
    }

    public void updateInFlowControl()
    {
        // Once the expiry flag is on, this method does nothing, so the banner stops flipping and
        // refresh is no longer re-enabled.
        if (this.dbManager == null || this.menuDialogs.hocExpiryOut.value)
            return;
        
        // This only turns refresh on once the cooldown has passed. It is turned off through
        // updateInfo.
        if (this.couldRefresh ())
        {
            this.btnRefreshTag.enabled = true;
        }

        if (this.globalLogRefreshTime >= 0.0f)
        {
            this.globalLogRefreshTime -= Time.deltaTime;
            // When the timer runs out, a new 5–10 s wait is drawn and the entry at the show index
            // flips in, then the index drops by one. Entries therefore play from that index down
            // to 0; for example, index 2 shows entries 2, 1, 0 and then stops once the index is
            // -1.
            if (this.globalLogRefreshTime <= 0.0f)
            {
                this.globalLogRefreshTime = UnityEngine.Random.Range(GLOBAL_LOG_MIN, GLOBAL_LOG_MAX);
                if (this.dbManager.hocAllAssistedLogShowIndex >= 0)
                {
                    this.refreshGlobalLog (this.dbManager.hocAllAssistedLogShowIndex, false);
                    this.dbManager.hocAllAssistedLogShowIndex--;
                }
            }
        }

        // When the membership end time has passed, the expiry flag is raised, and the early return
        // above stops later calls.
        if (DatabaseManager.now >= this.dbManager.tribeInfo.hocMemberInfo.endTime)
        {
            this.menuDialogs.hocExpiryOut.turnOn ();
        }
        this.updateQualificationTime ();
    }

    private void updateQualificationTime()
    {
        // Milliseconds remaining, clamped so that a past end time reads as zero.
        long leftTime = this.dbManager.tribeInfo.hocMemberInfo.endTime - DatabaseManager.now;
        if (leftTime < 0)
            leftTime = 0;
        string msg;
        // TicksPerMillisecond turns the millisecond count into TimeSpan ticks.
        TimeSpan s = new TimeSpan(leftTime * System.TimeSpan.TicksPerMillisecond);
        // Above two days the text shows whole days only; for example, 3.7 days becomes "3" plus
        // the localized days word. Two days or less uses the detailed time string.
        if (s.TotalDays > 2)
        {
            msg = Mathf.FloorToInt((float)s.TotalDays) + " " + this.dbManager.localeString( new object[]{ "dialogs", "storeMonthly", "days" } );
        }
        else
        {
            msg = UILabel.getTimeLeftString (leftTime);
        }
        this.hocQualificationTimeText.setText (msg);
    }

    /// <summary>
    /// Coroutine that shows the info panel and yields every frame until the panel reports hiding,
    /// for example after closeHocInfoDialog.
    /// </summary>
    public IEnumerator openHocInfoDialog()
    {
        this.hocInfoDlg.show ();
        while (!this.hocInfoDlg.isHiding())
        {
            yield return null;
        }
    }

    private void closeHocInfoDialog(GameObject btnObj)
    {
        this.hocInfoDlg.hide ();
    }

    public bool couldRefresh()
    {
        // Example: stamp 1,000,000 and now 1,010,001 gives 10,001 > 10,000, so true. Exactly
        // 10,000 ms is still false.
        return this.refreshTimeStamp == -1 || (DatabaseManager.now - this.refreshTimeStamp) > REFRESH_COOL_DOWN*1000.0f;
    }

    public void open(bool isAnimated )
    {
        this.show ();
        if (isAnimated)
        {
            // The animated open adds a BouncyEffect component and plays a sound on top of the
            // plain show.
            this.gameObject.AddComponent<BouncyEffect>().begin( 0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play (this.gameObject, "SE_Fuse", 0.5f);
        }
    }

    public void close()
    {
        this.hide ();
    }

    public void changePage( PageType pageType)
    {
        // Selecting the current tab again is ignored. show calls setPage directly to reapply it.
        if (pageType != this.pageType)
            this.setPage (pageType);
    }

    private void setPage(PageType pageType)
    {
        this.pageType = pageType;
        // The selected tab gets the focus colour and sprite, the other tab the non-focus ones, and
        // then the page content is rebuilt.
        this.tagAssistNameText.color = this.pageType == PageType.Assistance ? this.tagFocusColor : this.tagNonFocusColor;
        this.tagLogNameText.color = this.pageType == PageType.AssistedLog ? this.tagFocusColor : this.tagNonFocusColor;
        this.btnAssistTagBGRender.sprite = this.pageType == PageType.Assistance ? this.focusTabSprite : this.nonFocusTabSprite;
        this.btnLogTagBGRender.sprite = this.pageType == PageType.AssistedLog ? this.focusTabSprite : this.nonFocusTabSprite;
        this.updateInfo();
    }

    /// <summary>
    /// Returns the first dino of the tribe marked isInHOC, or null if there is none. Its result is
    /// passed straight to hocDinoInfoDialog.
    /// </summary>
    public DinoDynamicInfoObject findDinoInHOC()
    {
        for (int i = 0; i < this.dbManager.tribeInfo.dinos.Count; i++ )
        {
            if(this.dbManager.tribeInfo.dinos[i].isInHOC)
                return this.dbManager.tribeInfo.dinos[i];
        }
        return null;
    }

    public void updateInfo()
	{
        // inspectResetTime runs first so that the assistance count read below reflects any reset
        // before it is displayed.
        this.dbManager.inspectResetTime ();

        HouseOfChiefsMemberInfoObject hocmem = this.dbManager.tribeInfo.hocMemberInfo;

        // Shows remaining/limit; for example, limit 5 with 2 used shows "3/5".
        this.assistNumText.setText( ( this.dbManager.assistanceNumLimit - hocmem.assistanceNum ).ToString() + "/" + this.dbManager.assistanceNumLimit.ToString() );

        DinoDynamicInfoObject dinoInfo = this.findDinoInHOC ();
        // Needs hocDinoInfoDialog, which is only assigned in show.
        this.hocDinoInfoDialog.setCurrentDinoInfo (dinoInfo);

        this.globalAssistObj.SetActive(true);
        // Only true right after hide, because show calls setPage before it sets a new random
        // timer. The first updateInfo after show therefore draws the banner without the flip.
        if (this.globalLogRefreshTime == -1.0f)
        {
            this.refreshGlobalLog (this.dbManager.hocAllAssistedLogShowIndex, true);
        }

        // The page must be set on the adder before its updateInfo, because it decides which list
        // to lay out.
        this.hocScrollAdder.setInfoPage (this.pageType);
        this.hocScrollAdder.updateInfo ();

        // The assist-over message appears only on the Assistance page once used assists reach the
        // limit. The adder hides every assistance row in that case.
        if (this.pageType == PageType.Assistance && this.dbManager.tribeInfo.hocMemberInfo.assistanceNum >= this.dbManager.assistanceNumLimit)
        {
            this.assistOverMsgText.GetComponent<UIComponent>().show();
        }
        else
        {
            this.assistOverMsgText.GetComponent<UIComponent>().hide();
        }

        this.btnRefreshTag.enabled = this.couldRefresh ();
	}

    private void refreshGlobalLog(int index, bool immediate)
    {
        // Any leftover flip rotation is cleared first. An empty log or a negative index hides
        // every banner part and stops the arrow loop.
        this.globalAssistObj.transform.localEulerAngles = Vector3.zero;
        if(this.dbManager.hocAllAssistedLogList.Count <= 0 || index < 0 )
        {
            this.assistFBHeadRender.gameObject.SetActive(false);
            this.assistTotemHeadRender.gameObject.SetActive(false);
            this.assistedFBHeadRender.gameObject.SetActive(false);
            this.assistedTotemHeadRender.gameObject.SetActive(false);
            this.globalName01Text.gameObject.SetActive(false);
            this.globalName02Text.gameObject.SetActive(false);
            CocosAction.StopAllActions(this.arrowFlashRender.gameObject);
            this.arrowFlashRender.gameObject.SetActive(false);
            return;
        }

        HouseOfChiefsLogInfoObject logInfo = this.dbManager.hocAllAssistedLogList[index];
        if (immediate)
        {
            // Immediate mode sets the content with no flip.
            this.setGlobalLog (logInfo);
        }
        else
        {
            // The flip runs as follows: rotate 90° in 0.6 s, snap to 270°, swap the content while
            // the panel is edge-on, rotate the last 90° back to face front, then reset to zero.
            // Stopping the earlier actions first keeps two flips from overlapping.
            CocosAction.StopAllActions(globalAssistObj);
            CocosAction.RunAction (globalAssistObj, CCSequence.Create(
                                        CCEaseIn.Create( CCRotateBy.Create (globalAssistObj, 0.6f, new Vector3(90f, 0f, 0f), CCCoordinate.Local), 2f ),
                                        CCSetRotation.Create( globalAssistObj, new Vector3(270f, 0f, 0f), CCCoordinate.Local),
                                        CCCallFunc.Create( this.gameObject, "setGlobalLog", logInfo),
                                        CCEaseOut.Create( CCRotateBy.Create (globalAssistObj, 0.6f, new Vector3(90f, 0f, 0f), CCCoordinate.Local), 2f ),
                                        CCCallFunc.Create( this.onGlobalAnimeEnd)));
        }
    }

    private void setGlobalLog(HouseOfChiefsLogInfoObject logInfo)
    {
        this.globalName01Text.gameObject.SetActive (true);
        this.globalName01Text.setText (logInfo.name );
        bool isFB = logInfo.img.Contains("https://");
        if(isFB)
        {
            this.assistFBHeadRender.gameObject.SetActive(true);
            this.dbManager.socialHub.getFBimage( logInfo.img, 
                                                 delegate(Sprite obj)
                                                 {
                                                     this.assistFBHeadRender.sprite = obj;
                                                 });
            this.assistTotemHeadRender.gameObject.SetActive(false);
        }
        else
        {
            this.assistTotemHeadRender.gameObject.SetActive(true);
            this.assistTotemHeadRender.sprite = Resources.Load<Sprite>("Totem/Textures/TotemTop_" + logInfo.totem.ToString("000"));
            this.assistFBHeadRender.gameObject.SetActive(false);
        }

        this.globalName02Text.gameObject.SetActive (true);
        this.globalName02Text.setText ( logInfo.assistedName );
        isFB = logInfo.assistedImg.Contains("https://");
        if(isFB)
        {
            this.assistedFBHeadRender.gameObject.SetActive(true);
            this.dbManager.socialHub.getFBimage( logInfo.assistedImg, 
                                                 delegate(Sprite obj)
                                                 {
                                                     this.assistedFBHeadRender.sprite = obj;
                                                 });
            this.assistedTotemHeadRender.gameObject.SetActive(false);
        }
        else
        {
            this.assistedTotemHeadRender.gameObject.SetActive(true);
            this.assistedTotemHeadRender.sprite = Resources.Load<Sprite>("Totem/Textures/TotemTop_" + logInfo.assistedTotem.ToString("000"));
            this.assistedFBHeadRender.gameObject.SetActive(false);
        }

        // Stops any earlier loop and puts the arrow at its start offset. Then it repeats forever:
        // wait 2 s, sweep 0→1 in 0.4 s, wait 2 s.
        CocosAction.StopAllActions (this.arrowFlashRender.gameObject );
        this.arrowFlashRender.gameObject.SetActive (true);
        this.setFlashPosition (0.0);

        CocosAction.RunAction (this.arrowFlashRender.gameObject, CCRepeatForever.Create (CCSequence.Create (
            CCDelayTime.Create (2.0f),
            CCActionTween.Create (0.4f, gameObject, "setFlashPosition", 0.0, 1.0),
            CCDelayTime.Create (2.0f)
            )));

    }

    private void onGlobalAnimeEnd()
    {
        this.globalAssistObj.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Called by name from the tween. It maps 0..1 to a texture x offset from 0.6 to -0.6; for
    /// example, 0.5 gives 0. Because it writes sharedMaterial, every renderer using that material
    /// moves too.
    /// </summary>
    private void setFlashPosition( double value )
    {
        this.arrowFlashRender.sharedMaterial.mainTextureOffset = new Vector2 (Mathf.Lerp(0.6f, -0.6f, (float)value), 0.0f);
    }

    public override void show()
    {
        base.show();
        // The shared dino info dialog is fetched again on every show, moved under
        // dinoInfoPositionTransform at its local origin, and given this dialog's remove and put
        // handlers.
        this.hocDinoInfoDialog = HocDinoInfoDialog.getRunTime ();
        this.hocDinoInfoDialog.transform.SetParent( this.dinoInfoPositionTransform );
        this.hocDinoInfoDialog.transform.localPosition = Vector3.zero;
        this.hocDinoInfoDialog.setOnButtonPressed(this.menuDialogs.hocRemoveDino.turnOn, this.menuDialogs.hocPutDino.turnOn);
        
        this.hocDinoInfoDialog.show ();
        this.hocDinoInfoDialog.btnLeft.show ();
        this.hocDinoInfoDialog.btnRight.show ();
        this.hocDinoInfoDialog.btnCenter.hide ();

        this.hocDinoInfoDialog.remainMessageText.setText( this.dbManager.localeString( new object[]{ "dialogs", "hoc", "remain" } ) );
        this.hocDinoInfoDialog.remainNumText.GetComponent<UIComponent>().show();

        // The info panel is closed, and the page is applied before the timer is set, so updateInfo
        // still sees the -1 left by hide.
        this.hocInfoDlg.hide ();
        this.setPage (this.pageType);

        this.globalLogRefreshTime = UnityEngine.Random.Range(GLOBAL_LOG_MIN, GLOBAL_LOG_MAX);

        // A pending expiry notice is cleared and the member data is requested again.
        if (this.dbManager.hocExpiredNotified)
        {
            this.dbManager.hocExpiredNotified = false;
            this.dbManager.updateMemberData();
        }
    }

    public override void hide()
    {
        base.hide();
        // Null before the first show, because initialize calls hide before any show.
        if (this.hocDinoInfoDialog != null)
        {
            this.hocDinoInfoDialog.hide ();
        }
        this.globalAssistObj.SetActive (false);
        CocosAction.StopAllActions(this.globalAssistObj);
        CocosAction.StopAllActions (this.arrowFlashRender.gameObject );
        this.arrowFlashRender.gameObject.SetActive (false);
        // -1 pauses the banner countdown and marks the next updateInfo to draw the banner at once.
        this.globalLogRefreshTime = -1.0f;
    }
	
}
