/*
 * Runs the title scene. Awake finds or creates the persistent database and sound objects and sets
 * up push notifications. Start then runs one coroutine chain: it prepares the camera and UI,
 * checks the client version, and waits for the player to tap start or pick a server. It then logs
 * in through GFManager, checks binding and token status, and checks the member account. Each step
 * waits for the one before it, so later steps can rely on dbm and selectServerInfo being set. The
 * account check either loads the Connecting scene directly or shows the country panel, whose
 * finish event starts registration and the same transition.
 */
using UnityEngine;
using System.Collections;

using yIRC;
using UTNotifications;

public class TitlePage : MonoBehaviour
{
    /// <summary>
    /// Set by initDatabase in Awake. Every coroutine started from Start goes through it, so Awake
    /// must have run first.
    /// </summary>
    DatabaseManager dbm;

    public Transform titleBG;

    public UIIcon startClick;
    public TapLabel tapLabel;

    public LoadingProgressBar loadingProgressBar;

    public UILabel versionLabel;

    public SelectCountryPanel countryPanel;
    public SelectServerPanel serverPanel;

    public UIButton openServerPanelButton;

    public BGMspeaker mainTheme;

    int selectCountry;
    ItemInfoObject[] itemInfos;

    /// <summary>
    /// Result of checkMemberId. -1 skips registration and leaves the scene, 0 leaves the page as it
    /// is, and any other value is handed to the country panel as the recommendation.
    /// </summary>
    int recommand;
    /// <summary>
    /// True only when the chosen country equals recommand; passed on to dbm.register.
    /// </summary>
    bool hasGift;

    /// <summary>
    /// Stays null when versionCheck fails; start() uses that to stop the chain.
    /// </summary>
    GameServerInfoObject selectServerInfo;

    void Awake()
    {
        Application.targetFrameRate = 30;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        initDatabase();

        initSFXspeaker();

        GFManager.Instance.init("minidk");
        FreeMyCardHandler.getRuntime().init();
        initNotification();
        versionLabel.text = GlobalSettings.version + GlobalSettings.serverHint;

        loadingProgressBar.hide();
    }

    void Start()
    {
        // Awake set the system default; from here the screen never sleeps while this scene runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        StartCoroutine(start());
    }

    IEnumerator start()
    {
        //initialize camera
        yield return StartCoroutine(initCamera());
        //initialize title page ui
        yield return StartCoroutine(setStartUI());
        //version check.
        yield return StartCoroutine(versionCheck());
        // A failed version check, with or without an update link, leaves selectServerInfo null, so
        // the title page stops here and waits for nothing further.
        if (selectServerInfo == null)
        {
            yield break;
        }
        yield return StartCoroutine(waitStartPress());

        // These run strictly in order after a login returns 0. Each one waits for its GFManager or
        // database callback before the next starts.
        yield return StartCoroutine(checkArtMemberId());
        yield return StartCoroutine(checkGFbinding());
        yield return StartCoroutine(getTokenStatus());
        yield return StartCoroutine(checkMemberId());
    }

    void OnDestroy()
    {
        // Removes the handler added in setStartUI so the panel can no longer call into this
        // destroyed page.
        countryPanel.finishSelectEvent -= onSelectCountryFinish;
    }

    IEnumerator devRegister()
    {
        // Registers only when no id is stored (-1). Otherwise it goes straight to the transition.
        if (dbm.id == -1)
        {
            yield return StartCoroutine(dbm.devRegister(selectCountry, hasGift));
            countryPanel.fadeoutAnimation();
            yield return new WaitForSeconds(1.5f);
        }
        loadingProgressBar.hide();
        yield return StartCoroutine(transitionToConnecting());
    }

    IEnumerator register()
    {
        yield return StartCoroutine(dbm.register(selectCountry, hasGift));
        countryPanel.fadeoutAnimation();
        // Gives the panel's fade-out 1.5 seconds to play before the transition begins.
        yield return new WaitForSeconds(1.5f);
        loadingProgressBar.hide();
        yield return StartCoroutine(transitionToConnecting());
    }

    IEnumerator checkMemberId()
    {
        loadingProgressBar.text = "Check account...";
        yield return StartCoroutine(dbm.checkMemberId(dbm.id, (c) => { recommand = c; }, (i) => { itemInfos = i; }));

        dbm.updateMemberData();
        // When recommand is 0, neither branch runs and the page stays as it is.
        if (recommand == -1)
        {
            loadingProgressBar.hide();
            yield return StartCoroutine(transitionToConnecting());
        }
        else if (recommand != 0)
        {
            loadingProgressBar.hide();
            countryPanel.setRecommend(recommand, itemInfos);
            // Moves the panel from its parked position (0, 100, 0) to the origin, which shows it;
            // its finish event then calls onSelectCountryFinish.
            countryPanel.transform.localPosition = Vector3.zero;
        }
    }

    IEnumerator transitionToConnecting()
    {
        // Both effects are added to the main camera and driven together from 0 to 1 over one
        // second. The scene loads only in the callback that runs after the tween ends.
        var mosaic = Camera.main.gameObject.AddComponent<TransitionEffect.Mosaic>();
        var fade = Camera.main.gameObject.AddComponent<TransitionEffect.Fade>();
        mosaic.amount = 0;
        fade.amount = 0;
        yield return StartCoroutine(CocosAction.RunCoroutineAction(this.gameObject,
            CCSequence.Create(
                CCActionTween.Create(1, (value) =>
                {
                    mosaic.amount = (float)value;
                    fade.amount = (float)value;
                }, 0.0, 1.0),
                CCCallFunc.Create(() =>
                {
                    // Keeps the music object alive through the scene load so the title music
                    // continues.
                    DontDestroyOnLoad(mainTheme.gameObject);
                    UnityEngine.SceneManagement.SceneManager.LoadScene("Connecting");
                })
            )));
    }

    #region Initial_Processing

    /// <summary>
    /// 初始化镜头位置与大小.
    /// </summary>
    IEnumerator initCamera()
    {
        float clip = Camera.main.farClipPlane;
        Camera.main.farClipPlane = 0.3f; //让cameraControl初始化中的fog设置无效

        // Waits one frame with the short far plane before CameraControl initializes.
        yield return null;

        CameraControl cameraCtrl = CameraControl.getRuntime();
        cameraCtrl.initialize();

        float h = Camera.main.orthographicSize;
        // Maps orthographic size to background scale. For h = 3.2, r = 0 and the scale is 0.86;
        // for h = 3.84, r ≈ 1 and the scale is about 1.0.
        float r = (h - 3.2f) / 0.63999987f;
        titleBG.localScale = Vector3.one * (0.86f + 0.13999999f * r);

        //回復設定
        Camera.main.farClipPlane = clip;

        mainTheme.initialize();
        mainTheme.play(new string[] { "bg_main_v1.0" }, BGMspeaker.BGMplayMode.repeatOne);
    }

    /// <summary>
    /// 檢查版本號碼
    /// </summary>
    IEnumerator versionCheck()
    {
        tapLabel.hide();
        startClick.hide();

        // Database commands go through the proxy URL, starting with this version request.
        DBCommandBase.serverURL = GlobalSettings.proxy;
        bool versionResult = false;
        string updateLink = string.Empty;
        yield return StartCoroutine(dbm.versionCheck(GlobalSettings.version, (b) => { versionResult = b; }, (c) => { updateLink = c; }));

        // On failure, the player confirms a dialog and the update link opens, but only if a link
        // came back. Either way the chain ends with selectServerInfo still null.
        if (!versionResult)
        {
            if (updateLink != string.Empty)
            {
                yield return dbm.StartCoroutine(SystemDialog.confirmDialog(dbm.localeString("dialogs", "versioncheck"), string.Empty));
                Application.OpenURL(updateLink);
            }
            yield break; //結束運行
        }

        yield return StartCoroutine(dbm.readGameServerInfo());
        selectServerInfo = dbm.gameServerList.Find(x => x.showId == dbm.hostServerShowID);
        // Uses the server whose showId matches the stored host id, or else the first server in the
        // list.
        selectServerInfo = selectServerInfo == null ? dbm.gameServerList[0] : selectServerInfo;
        serverPanel.updateInfo(dbm.gameServerList, selectServerInfo);
    }

    IEnumerator checkArtMemberId()
    {
        loadingProgressBar.setProgress(0, 0.1f);
        loadingProgressBar.text = "check member ...";
        yield return null;

        bool checkResult = false;
        yield return StartCoroutine(dbm.readGFMemberId(GFManager.Instance.token,
            (r) => { checkResult = r; }));

        GFManager.Instance.trackLogin();
    }

    IEnumerator setStartUI()
    {
        countryPanel.initialize();
        countryPanel.transform.localPosition = new Vector3(0, 100, 0);
        countryPanel.finishSelectEvent += onSelectCountryFinish;
        serverPanel.initialize();

        openServerPanelButton.hide();

        // Loads a logo for dbm.locale. If there is none, the scene keeps its existing sprite.
        Sprite LogoBG = Resources.Load<Sprite>("TitlePage/Textures/Language/" + dbm.locale + "/titlepage");

        if (LogoBG != null)
        {
            GameObject.Find("LogoBG").GetComponent<SpriteRenderer>().sprite = LogoBG;
        }
        yield break;
    }

    IEnumerator waitStartPress()
    {
        tapLabel.show();
        startClick.show();
        openServerPanelButton.show();
        openServerPanelButton.transform.Find("Label").GetComponent<TextMeshEx>().setText(serverPanel.selectServerInfo.name);

        // The triggers latch a tap or press-end so that the polling loop below can react to it on
        // its next frame.
        yIRC.CoroutineUtility.Trigger nextPress = new yIRC.CoroutineUtility.Trigger();
        var boxCollider2d = startClick.GetComponent<BoxCollider2D>();
        var uie = startClick.GetComponent<UIEventListener>();
        // Makes the whole screen the hit area for the start button.
        UIEventListener.setToFullScreen(boxCollider2d);
        uie.OnTapDelegateList += (s) => { nextPress.turnOn(); };
        uie.OnPressEndDelegateList += (s) => { nextPress.turnOn(); };

        yIRC.CoroutineUtility.Trigger showSelectServerPanel = new yIRC.CoroutineUtility.Trigger();
        uie = openServerPanelButton.GetComponent<UIEventListener>();
        uie.OnTapDelegateList += (s) => { showSelectServerPanel.turnOn(); };
        uie.OnPressEndDelegateList += (s) => { showSelectServerPanel.turnOn(); };

        // Polls once per frame. Only a login that returns 0 leaves the loop; after a failed login,
        // loginGF has already shown the controls again.
        while (true)
        {
            if (nextPress.isOn())
            {
                int loginGFstatus = -1;
                yield return StartCoroutine(loginGF(delegate (int r) { loginGFstatus = r; }));
                if (loginGFstatus == 0)
                {
                    break;
                }
            }
            // Hides the start controls while the server panel is open, then shows them again with
            // the chosen server's name.
            if (showSelectServerPanel.isOn())
            {
                tapLabel.hide();
                startClick.hide();
                openServerPanelButton.hide();
                serverPanel.show();

                yield return StartCoroutine(serverPanel.waitPlayerSelectServer());

                tapLabel.show();
                startClick.show();
                openServerPanelButton.transform.Find("Label").GetComponent<TextMeshEx>().setText(serverPanel.selectServerInfo.name);

                selectServerInfo = serverPanel.selectServerInfo;

                openServerPanelButton.show();
                serverPanel.hide();
            }

            yield return null;
        }



        tapLabel.hide();
        startClick.hide();
        serverPanel.hide();
        openServerPanelButton.hide();

        // Saves member data only when the chosen server differs from the stored host id.
        if (selectServerInfo.showId != dbm.hostServerShowID)
        {
            dbm.hostServerShowID = selectServerInfo.showId;
            dbm.updateMemberData();
        }

        uie = startClick.GetComponent<UIEventListener>();
        // Clears the lists that the handlers above were added to, so later taps no longer reach
        // the triggers.
        uie.OnTapDelegateList.Clear();
        uie.OnPressEndDelegateList.Clear();

        uie = openServerPanelButton.GetComponent<UIEventListener>();
        uie.OnTapDelegateList.Clear();
        uie.OnPressEndDelegateList.Clear();

        yield break;
    }

    public void onSelectCountryFinish(int select)
    {
        selectCountry = select;
        hasGift = select == recommand ? true : false;
        StartCoroutine(register());
    }

    /// <summary>
    /// Shared with loginGFfinish: -1 means still waiting, and any other value is the finished
    /// status.
    /// </summary>
    int loginGFstatus = -1;
    IEnumerator loginGF(System.Action<int> result)
    {
        tapLabel.hide();
        startClick.hide();
        serverPanel.hide();
        openServerPanelButton.hide();

        // Reset before each attempt so a status from an earlier attempt does not end the wait at
        // once.
        loginGFstatus = -1;

        // Subscribes before calling login so the finish event can be caught. loginGFfinish
        // unsubscribes itself, so each call handles one event.
        GFManager.Instance.loginFinishEvent += loginGFfinish;
        GFManager.Instance.login();

        while (loginGFstatus == -1)
        {
            yield return null;
        }

        // On failure, shows the start controls again so the player can retry.
        if (loginGFstatus != 0)
        {
            tapLabel.show();
            startClick.show();
            openServerPanelButton.show();
        }

        result(loginGFstatus);
    }
    public void loginGFfinish(int status)
    {
        GFManager.Instance.loginFinishEvent -= loginGFfinish;
        loginGFstatus = status;
    }

    private bool isGetFBFriendFinish = false;
    private bool isCheckGFbindingFinish = false;
    IEnumerator checkGFbinding()
    {
        // Follows the same pattern as loginGF: reset the flag, subscribe, call, and poll each
        // frame until the handler sets the flag. The bind result is only logged.
        isCheckGFbindingFinish = false;
        GFManager.Instance.checkBindFinishEvent += checkGFbindingFinish;
        GFManager.Instance.checkBind();
        while (!isCheckGFbindingFinish)
        {
            yield return null;
        }
    }
    public void checkGFbindingFinish(bool isShowBind)
    {
        GFManager.Instance.checkBindFinishEvent -= checkGFbindingFinish;
        Debug.LogFormat("isShowBind:{0}", isShowBind);
        isCheckGFbindingFinish = true;
    }

    private bool isGetTokenStatus = false;
    IEnumerator getTokenStatus()
    {
        // Reset first so an earlier completion does not end this wait.
        isGetTokenStatus = false;
        GFManager.Instance.getTokenInfoFinishEvent += getTokenStatusFinish;
        GFManager.Instance.getLastTokenStatus();
        while (!isGetTokenStatus)
        {
            yield return null;
        }
    }
    public void getTokenStatusFinish()
    {
        GFManager.Instance.getTokenInfoFinishEvent -= getTokenStatusFinish;
        Debug.LogFormat("getTokenStatusFinish");
        isGetTokenStatus = true;
    }

    #endregion

    #region Initial Components

    protected void initNotification()
    {
        Manager manager = Manager.Instance;
        manager.OnSendRegistrationId += this.SendRegistrationId;

        // The result of Initialize is only logged; the badge is reset to 0 either way.
        bool successful = manager.Initialize(false, 0, false);
        Debug.Log("UTNotifications Initialize: " + successful);

        manager.SetBadge(0);
    }

    /// <summary>
    /// Called through OnSendRegistrationId; the id is stored on GFManager as its push token.
    /// </summary>
    protected void SendRegistrationId(string providerName, string registrationId)
    {
        Debug.LogFormat("Push id:{0}", registrationId);
        GFManager.Instance.pushToken = registrationId;
    }

    void initDatabase()
    {
        GameObject db = GameObject.Find("Database");
        // Created only the first time. DontDestroyOnLoad keeps the object across scenes, so later
        // loads of this scene reuse it, but initialize() still runs each time.
        if (db == null)
        {
            db = new GameObject();
            db.name = "Database";
            db.AddComponent<DatabaseManager>();
            db.AddComponent<PeopleAtlasManager>().initialize();
            db.AddComponent<NPCatlasManager>().initialize();
            db.AddComponent<SystemDialog>().initialize();

            DontDestroyOnLoad(db);
        }
        dbm = db.GetComponent<DatabaseManager>();
        dbm.initialize();
    }

    void initSFXspeaker()
    {
        GameObject SFXspeakerObj = GameObject.Find("SFXspeaker");
        // Created once and kept across scenes in the same way as the Database object; initialize()
        // runs on every load.
        if (SFXspeakerObj == null)
        {
            SFXspeakerObj = new GameObject();
            SFXspeakerObj.name = "SFXspeaker";
            SFXspeakerObj.AddComponent<SFXspeaker>();

            DontDestroyOnLoad(SFXspeakerObj);
        }
        SFXspeakerObj.GetComponent<SFXspeaker>().initialize();
    }
    #endregion
}
