/*
 * Runs the startup connecting screen: Start makes sure a persistent "Database" object and a
 * "MainTheme" music object exist, scales the Raycaster drag distances to the screen's DPI, and
 * then starts the update coroutine. update runs login, static data, dynamic data, the optional
 * Facebook sync and the asset bundle check strictly one after another, moving the loading bar
 * between phases, and finally loads a scene chosen by tutorial stage. The Facebook sync spans
 * three methods that share the isGetFBFriendFinish flag: checkFBFriend polls it, and linkFBFinish
 * or sendFBInfo sets it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConnectingScreen : MonoBehaviour {
  /// <summary>
  /// Assigned in Start before any coroutine runs, and used by every method below.
  /// </summary>
  private DatabaseManager dbm;

  private AssetBundleResources assetBundleResources;

  public LoadingProgressBar loadingProgressBar;
  public TextMeshEx resourceCountLabel;

  public ChaseAnimation chaseAnimation;

  /// <summary>
  /// Cleared by checkFBFriend; set by linkFBFinish when no data arrives, otherwise by sendFBInfo
  /// once its reads finish.
  /// </summary>
  private bool isGetFBFriendFinish;
  private BGMspeaker mainTheme;

  // Use this for initialization
  void Start() {
    #region DatabaseManager
    // Reuses the object if an earlier visit created it; DontDestroyOnLoad keeps it alive across
    // scene loads, so the atlas managers and SystemDialog are added and initialized only once.
    GameObject dbmObject = GameObject.Find("Database");
    if (dbmObject == null) {
      dbmObject = new GameObject();
      dbmObject.name = "Database";

      dbmObject.AddComponent<DatabaseManager>();
      dbmObject.AddComponent<PeopleAtlasManager>().initialize();
      dbmObject.AddComponent<NPCatlasManager>().initialize();
      dbmObject.AddComponent<SystemDialog>().initialize();

      DontDestroyOnLoad(dbmObject);
    }

    dbm = dbmObject.GetComponent<DatabaseManager>();
    // Runs on every Start, whether the object was just created or was found.
    dbm.initialize();
    #endregion

    #region 更正drag的判定開始距離(dragThres)和最大距離(dragLimit)
    // 目前裝置以800x480和1280x720為標準，但過小的裝置會default80，y620可能不畫面中
    // 因此以大於1280x720(也是物理px*物理inch)的需求，少於需求後以該螢幕的解析度算回定義的inch
    // 常規來說只有部分舊手機dpi是0或跳出錯誤，固例外的設定160
    Raycaster raycaster = Camera.main.GetComponent<Raycaster>();
    if (raycaster != null) {
      // A reported DPI of zero or less falls back to 160.
      float dpi = (Screen.dpi > 0.0f) ? Screen.dpi : 160.0f;

      /*
       * 一inch是2.54cm(公分)，但因為是球面計算，越外圍距離差應該要越大，
       * 但為了程式符合直覺+辨識度，這邊計算等比例的距離
       *
       * 也就是說arctan或其他球面函數的方式會用比例而已，所以計算方便套用
       * 等比例的計算
       */
      //公寸的那一半(0.01f)
      float unitCMvalue = 0.01f;

      //一cm的比例距離(Screen座標轉World座標用)
      float toUnitOne = ((float)Screen.height * unitCMvalue) / (Camera.main.orthographicSize * 2f);

      // 實際換算1cm的距離
      raycaster.dragThres = (0.1f * dpi * unitCMvalue) / toUnitOne;
      // Both values reduce to k * dpi * orthographicSize * 2 / Screen.height, with k = 0.1 for the
      // threshold and 2.0 for the limit, so the limit is always 20 times the threshold; for
      // example, dpi 320, height 720 and orthographicSize 3.6 give toUnitOne = 1, dragThres = 0.32
      // and dragLimit = 6.4.
      raycaster.dragLimit = (2.0f * dpi * unitCMvalue) / toUnitOne;
    }
    #endregion

    #region MainTheme
    GameObject mainThemeObject = GameObject.Find("MainTheme");
    if (mainThemeObject == null) {
      mainThemeObject = new GameObject("MainTheme");
      mainThemeObject.AddComponent<AudioSource>();
      mainThemeObject.AddComponent<AudioSource>();
      mainTheme = mainThemeObject.AddComponent<BGMspeaker>();

      mainTheme.initialize();
      mainTheme.play(new string[] { "bg_main_v1.0" }, BGMspeaker.BGMplayMode.repeatOne);
    } else {
      // When the object already exists, the music is not restarted; the component is only fetched
      // so that OnDestroy can remove it.
      mainTheme = mainThemeObject.GetComponent<BGMspeaker>();
    }
    #endregion

    assetBundleResources = AssetBundleResources.getRuntime();
    resourceCountLabel.gameObject.SetActive(false);
    chaseAnimation.initialize();
    StartCoroutine(update());
  }

  void OnDestroy() {
    // Removes the music object when this screen goes away, so a later visit to this screen creates
    // it again and starts the music from the beginning.
    if (mainTheme != null && mainTheme.gameObject != null)
      Destroy(mainTheme.gameObject);
  }

  /// <summary>
  /// Adds mosaic and fade effects at full strength, tweens both from 1 to 0 over one second, then
  /// removes the two components from the camera.
  /// </summary>
  IEnumerator transitionIn() {
    TransitionEffect.Base mosaic = Camera.main.gameObject.AddComponent<TransitionEffect.Mosaic>();
    TransitionEffect.Base fade = Camera.main.gameObject.AddComponent<TransitionEffect.Fade>();

    mosaic.amount = 1f;
    fade.amount = 1f;

    yield return StartCoroutine(CocosAction.RunCoroutineAction(gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
      CCActionTween.Create(1f, delegate(double value) { mosaic.amount = (float)value; fade.amount = (float)value; }, 1.0, 0.0),
      CCCallFunc.Create(delegate {
        Destroy(mosaic);
        Destroy(fade);
      })
    })));
  }

  /// <summary>
  /// Tweens freshly added effects from 0 to 1 and leaves them on the camera, so the screen stays
  /// covered until the scene changes.
  /// </summary>
  IEnumerator transitionOut() {
    TransitionEffect.Base mosaic = Camera.main.gameObject.AddComponent<TransitionEffect.Mosaic>();
    TransitionEffect.Base fade = Camera.main.gameObject.AddComponent<TransitionEffect.Fade>();

    mosaic.amount = 0f;
    fade.amount = 0f;

    yield return StartCoroutine(CocosAction.RunCoroutineAction(gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
      CCActionTween.Create(1f, delegate(double value) { mosaic.amount = (float)value; fade.amount = (float)value; }, 0.0, 1.0)
    })));
  }

  IEnumerator update() {
    // connect server
    loadingProgressBar.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, 0, 0)) + new Vector3(0, 0.66f, 10);

    loadingProgressBar.text = "connecting to server ...";
    yield return StartCoroutine(transitionIn());

    loadingProgressBar.setProgress(0f, 0.95f);

    chaseAnimation.play();
    yield return StartCoroutine(dbm.login());
    // Yielding a plain value waits one frame before the next phase.
    yield return 0.0f;

    // check static data
    loadingProgressBar.setProgress(0.15f, 0.25f);
    loadingProgressBar.text = "checking update ...";
    yield return StartCoroutine(dbm.readStaticData(100));
    yield return 0.0f;

    // Created after static data and before any Facebook handling, because linkFBFinish and
    // sendFBInfo rely on dbm.socialHub.
    dbm.createSocialHub();

    // load dynamic data
    loadingProgressBar.setProgress(0.3f, 0.85f);
    loadingProgressBar.text = "download tribal data ...";
    // Each read starts only after the previous one has completed.
    yield return StartCoroutine(dbm.readMemberInfo());
    yield return StartCoroutine(dbm.readTribal());
    yield return StartCoroutine(dbm.readDinoList());
    yield return StartCoroutine(dbm.readDinoBook());
    yield return StartCoroutine(dbm.readFormulas());
    yield return StartCoroutine(dbm.readPvpLogList());
    yield return StartCoroutine(dbm.readFriendList());
    yield return StartCoroutine(dbm.readAdvertisement());
    yield return StartCoroutine(dbm.readStoreEventProgress());
    yield return StartCoroutine(dbm.readCashItemList(Shop.GroupId.CashToSoulGam));
    yield return StartCoroutine(dbm.readFBShareInfo());
    yield return StartCoroutine(dbm.readGuildSummary());
    yield return StartCoroutine(dbm.readDinoSkin());
    yield return StartCoroutine(dbm.readAltarDevoteCloseBox());
    yield return 0.0f;

    // social data
    loadingProgressBar.setProgress(0.9f, 0.95f);
    loadingProgressBar.text = "update social data ...";
    yield return StartCoroutine(checkFBFriend());
    yield return 0.0f;
    loadingProgressBar.text = string.Empty;

    loadingProgressBar.setProgress(1f, 1f);

    // check assetBundle
    loadingProgressBar.setProgress(0f, 1f);
    loadingProgressBar.text = "checking resources ...";
    // Needs dbm, so it runs only after every server read above.
    yield return StartCoroutine(assetBundleResources.initialize(dbm));

    loadingProgressBar.setProgress(1f, 1f);
    // Downloads only when at least one preload bundle is missing from disk; otherwise this phase
    // is skipped.
    if (!assetBundleResources.isAllPreloadAssetBundleAtDisk())
      yield return StartCoroutine(downloadResources());

    // Auto Patching Finished
    GFManager.Instance.trackPatchFinished(GlobalSettings.version);

    // dissmiss loading effect
    yield return StartCoroutine(transitionOut());
    // load some resources
    yield return StartCoroutine(assetBundleResources.loadLocaleData());
    yield return StartCoroutine(assetBundleResources.loadPvpBuffData());

    // reset house new space unlock hint
    if (dbm.houseNewSpaceUnlockHint.Count == 0) {
      // Seeds a false hint for every house except id 14, only while the hint map is empty, and
      // then calls updateMemberData once.
      foreach (HouseDynamicInfoObject house in dbm.tribeInfo.houses)
        if (house.id != 14)
          dbm.houseNewSpaceUnlockHint.Add(house.id, false);

      dbm.updateMemberData();
    }

    // Writes preferences to disk before the scene change.
    PlayerPrefs.Save();

    // A stage above 1001 goes to "SLG"; any other stage, for example 1001, sets up the showcase
    // data and loads "PVPTest".
    if (dbm.missionCenter.getTutorialStage() > 1001) {
      LoadingScreen.loadNextScene("SLG");
    } else {
      initTrexShowcase();

      LoadingScreen.loadNextScene("PVPTest");
    }
  }

  #region Dinosaur
  IEnumerator checkFBFriend() {
    // check FBFriend
    bool isFacebook = GFManager.Instance.bindStatus == 1 || GFManager.Instance.srcSrc.Equals("FB");

    // Runs only when the database asks for a friend update and the account is Facebook-linked,
    // meaning bindStatus is 1 or srcSrc equals "FB".
    if (dbm.updateFBFriend && isFacebook) {
      isGetFBFriendFinish = false;
      // Subscribes before calling linkFB, so a callback raised during the call is still received.
      GFManager.Instance.linkFBEvent += linkFBFinish;
      GFManager.Instance.linkFB();
      // The finish flag is set by sendFBInfo, or by linkFBFinish directly when it gets null data
      // and sendFBInfo never starts.

      while (!isGetFBFriendFinish)
        yield return null;

      // Clearing the flag stops the next startup from repeating the sync, unless something sets it
      // again.
      dbm.updateFBFriend = false;
      dbm.updateMemberData();
      yield return null;
    }
  }

  public void linkFBFinish(FBInfoObject fbInfo, List<FBInfoObject> fbInfoList) {
    // Unsubscribes first, so a later event does not run this handler a second time.
    GFManager.Instance.linkFBEvent -= linkFBFinish;

    // 帳號有註冊
    if (fbInfo != null && fbInfoList != null) {
      dbm.socialHub.setUserFBInfo(fbInfo);
      dbm.userInfo.fbId = fbInfo.id;
      dbm.userInfo.fbName = fbInfo.name;
      dbm.userInfo.fbImageURL = fbInfo.photoURL;
      dbm.socialHub.setFBFriend(fbInfoList);
      StartCoroutine(sendFBInfo());
    } else {
      isGetFBFriendFinish = true;
    }
  }

  IEnumerator sendFBInfo() {
    // Built from the userInfo fields that linkFBFinish has just filled.
    FBInfoObject userFBInfo = new FBInfoObject(dbm.userInfo.fbId, dbm.userInfo.fbName, dbm.userInfo.fbImageURL);
    yield return StartCoroutine(dbm.sendFBInfo(userFBInfo, dbm.socialHub.fbInvitedFriendList));

    // 結束送fb訊息後,要清空fb資料(之後只取fId的好友資料)
    dbm.socialHub.cleanFBInfo();

    // The finish flag is set only after this re-read, so checkFBFriend also waits for the
    // refreshed friend list.
    yield return StartCoroutine(dbm.readFriendList());
    isGetFBFriendFinish = true;
  }
  #endregion Dinosaur

  #region Resources
  IEnumerator downloadResources() {
    AssetBundleResources abResources = AssetBundleResources.getRuntime();

    loadingProgressBar.text = "downloading resources";
    loadingProgressBar.setProgress(0f, 0f);
    // Moves the progress text left to make room for the count label shown next to it.
    loadingProgressBar.label.transform.localPosition += new Vector3(-0.75f, 0f, 0f);
    resourceCountLabel.gameObject.SetActive(true);
    resourceCountLabel.setText("0 / " + abResources.getPreloadAssetBundleNames().Length);

    // The callback reports the bundle count and progress, which keep the bar and the "current /
    // total" label up to date.
    yield return StartCoroutine(abResources.preloadAssetBundles(delegate(int current, int total, float progress) {
      loadingProgressBar.setProgress(progress, progress);
      resourceCountLabel.setText(current + " / " + total);
    }));
  }
  #endregion Resources

  #region test
  void initTrexShowcase() {
    // Inserted at index 0, so the fixed T-Rex entry comes first in the dino list.
    dbm.tribeInfo.dinos.Insert(0, new DinoDynamicInfoObject(-1, "T-Rex", 78, 10780, -1, false, 0, -1, -1, 60, 6, 6, 0, 0, -1, new int[] { 109, 109, 109, 119, 119 }, new int[] { 3014, 3019, 3023 }, false, -1, new int[] { -1, -2, -2 }, false, 1, 1f, 1f, Element.fire, new int[] { -1, -1 }));  // T-rex
    // Takes the enemy tribe from the "99-1-1" stage settings, the same stage id passed to the PvP
    // set info on the next line.
    dbm.enemyTribeInfo              = dbm.pveStageSettings["99-1-1"];
    dbm.pvpSetInfoObject            = new PvPSetInfoObject(0, 0, "99-1-1", "-1", 0, 0, 0, 0, 0, 0, 0, 0, string.Empty, new PvPHouseCoinInfoObject[0], new ItemInfoObject[0], new ItemInfoObject[0], new ItemInfoObject[0], new ItemInfoObject[0], false);
  }
  #endregion test
}
