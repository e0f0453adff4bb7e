/*
 * Static entry points that show modal dialogs and splashes, each built from a Resources prefab on
 * first use and cached in a static field; only the announce dialog is created and destroyed per
 * call. Most dialog coroutines show a shared camera filter, show the dialog, and wait, either by
 * polling a result field that stays -1 until a button is pressed or by yielding to the dialog's
 * own coroutine. They then hand any answer to a callback and hide the filter. checkRankLevelDialog
 * and hocExpiredDialog first read and update DatabaseManager state, saving it with
 * updateMemberData, and then decide which dialog to show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SystemDialog : MonoBehaviour
{
  private static YesNoDialog yesNoDialogTransform;
  private static ConfirmDialog confirmDialogTransform;
  private static InputDialog inputDialogTransform;
  private static ConfirmSpendSoulgemDialog confirmSpendSoulgemDialogTransform;
  private static TribeLevelUpDialog tribalLevelUpDialogTransform;
  private static ConnectingSplash connectingTransform;
  private static StoreLevelUpDialog storeLevelUpDialogTransform;
  private static RankLevelDialog rankLevelDialogTransform;
  private static TextInfoDialog textInfoDialogTransform;
  /// <summary>
  /// Shared dim layer behind dialogs; both showCameraFilter and hideCameraFilter create it when
  /// missing, so either may be called first.
  /// </summary>
  private static CameraFilter cameraFilter = null;
  // The answers that the dialogs hand to their callbacks (YesNoDialog, ReadMailDialog).
  public static class SystemDialogButtonID { public const int NO = 0, YES = 1, DELETE = 2; }
  public enum ConfirmResult { no = 0, yes = 1 }
  public enum DialogResult { No = 0, Yes = 1 }

  public void initialize()
  {
  }
  public static void showCameraFilter(float zOverride = -8.5f)
  {
    if (cameraFilter == null)
    {
      createCameraFilter();
    }
    cameraFilter.show(zOverride);
  }
  public static void hideCameraFilter()
  {
    if (cameraFilter == null)
    {
      createCameraFilter();
    }
    cameraFilter.hide();
  }
  static void createCameraFilter()
  {
    cameraFilter = (Instantiate(Resources.Load<Transform>("Camera/CameraFilter")) as Transform).GetComponent<CameraFilter>();
    cameraFilter.initialize();
  }
  /// <summary>
  /// Reports SystemDialogButtonID.YES or NO through result. Empty button texts fall back to the
  /// localized confirm and cancel strings from the Database object's DatabaseManager, or to the
  /// built-in labels when no such object exists. The same YesNoDialog instance serves every call.
  /// </summary>
  public static IEnumerator yesNoDialog(string text, Action<int> result, string yesBtnText = "", string noBtnText = "")
  {
    if (yesNoDialogTransform == null)
    {
      createYesNoDialog();
    }

    if (string.IsNullOrEmpty(yesBtnText))
    {
      yesBtnText = "確認";
      GameObject db = GameObject.Find("Database");
      if (db != null)
        yesBtnText = db.GetComponent<DatabaseManager>().localeString("dialogs", "confirm");
    }
    if (string.IsNullOrEmpty(noBtnText))
    {
      noBtnText = "取消";
      GameObject db = GameObject.Find("Database");
      if (db != null)
        noBtnText = db.GetComponent<DatabaseManager>().localeString("dialogs", "cancel");
    }

    showCameraFilter();
    yesNoDialogTransform.show(text, yesBtnText, noBtnText);

    // YesNoDialog.show resets result to -1 and its yes/no handlers set it, so this loop ends on
    // the first button press.
    while (yesNoDialogTransform.result == -1)
    {
      yield return null;
    }

    // The callback runs before the filter is hidden.
    result(yesNoDialogTransform.result);

    hideCameraFilter();
  }
  static void createYesNoDialog()
  {
    yesNoDialogTransform = (Instantiate(Resources.Load<Transform>("UI/SystemDialog/YesNoDialog")) as Transform).GetComponent<YesNoDialog>();
    yesNoDialogTransform.initialize();
  }
  /// <summary>
  /// Waits for the single button but passes nothing back to the caller.
  /// </summary>
  public static IEnumerator confirmDialog(string text, string btnText = "")
  {
    if (confirmDialogTransform == null)
    {
      createConfirmDialog();
    }

    if (string.IsNullOrEmpty(btnText))
    {
      btnText = "確認";
      GameObject db = GameObject.Find("Database");
      if (db != null)
        btnText = db.GetComponent<DatabaseManager>().localeString("dialogs", "confirm");
    }

    showCameraFilter();
    confirmDialogTransform.show(text, btnText);

    while (confirmDialogTransform.result == -1)
    {
      yield return null;
    }

    hideCameraFilter();
  }
  static void createConfirmDialog()
  {
    confirmDialogTransform = (Instantiate(Resources.Load<Transform>("UI/SystemDialog/ConfirmDialog")) as Transform).GetComponent<ConfirmDialog>();
    confirmDialogTransform.initialize();
  }
  /// <summary>
  /// A fresh AnnounceDialog is built for each call and destroyed once its show coroutine ends; the
  /// fallback button key here is hooray rather than confirm.
  /// </summary>
  public static IEnumerator announceDialog(string text, string btnText = "")
  {
    AnnounceDialog dlg = (Instantiate(Resources.Load<Transform>("UI/SystemDialog/AnnounceDialog")) as Transform).GetComponent<AnnounceDialog>();
    dlg.initialize();

    if (string.IsNullOrEmpty(btnText))
    {
      btnText = "確認";
      GameObject db = GameObject.Find("Database");
      if (db != null)
        btnText = db.GetComponent<DatabaseManager>().localeString("dialogs", "hooray");
    }

    showCameraFilter();
    yield return dlg.StartCoroutine(dlg.show(text, btnText));
    hideCameraFilter();

    Destroy(dlg.gameObject);
  }
  /// <summary>
  /// Once result leaves -1, the callback gets the dialog's content string, not the numeric result.
  /// </summary>
  public static IEnumerator inputDialog(string desc, string defaultText, TouchScreenKeyboardType keyBoardType, int maxLength, Action<string> result)
  {
    if (inputDialogTransform == null)
    {
      createInputDialog();
    }
    showCameraFilter();
    inputDialogTransform.show(desc, defaultText, keyBoardType, maxLength);

    while (inputDialogTransform.result == -1)
    {
      yield return null;
    }

    result(inputDialogTransform.content);

    hideCameraFilter();
  }
  static void createInputDialog()
  {
    inputDialogTransform = (Instantiate(Resources.Load<Transform>("UI/SystemDialog/InputDialog")) as Transform).GetComponent<InputDialog>();
    inputDialogTransform.initialize();
  }
  /// <summary>
  /// The dialog's open coroutine receives res and reports the choice itself; this method only wraps
  /// it in the camera filter.
  /// </summary>
  public static IEnumerator confirmSpendSoulgemDialog(string text, int soulgemCost, Action<int> res, string hint = "")
  {
    if (confirmSpendSoulgemDialogTransform == null)
    {
      createConfirmSpendSoulgemDialog();
    }
    showCameraFilter();

    yield return confirmSpendSoulgemDialogTransform.StartCoroutine(confirmSpendSoulgemDialogTransform.open(text, soulgemCost, hint, res));
    hideCameraFilter();
  }
  static void createConfirmSpendSoulgemDialog()
  {
    confirmSpendSoulgemDialogTransform = (Instantiate(Resources.Load<Transform>("UI/SystemDialog/ConfirmSpendSoulgemDialog")) as Transform).GetComponent<ConfirmSpendSoulgemDialog>();
    confirmSpendSoulgemDialogTransform.initialize();
  }
  /// <summary>
  /// No camera filter is shown around this dialog.
  /// </summary>
  public static IEnumerator tribalLevelUpDialog()
  {
    if (tribalLevelUpDialogTransform == null)
    {
      createTribalLevelUpDialog();
    }

    yield return tribalLevelUpDialogTransform.StartCoroutine(tribalLevelUpDialogTransform.open());
  }
  static void createTribalLevelUpDialog()
  {
    tribalLevelUpDialogTransform = (Instantiate(Resources.Load<Transform>("UI/SystemDialog/TribeLevelUpDialog")) as Transform).GetComponent<TribeLevelUpDialog>();
    tribalLevelUpDialogTransform.initialize();
  }
  public static void showConnectingSplash(float delay = 0.1f)
  {
    if (connectingTransform == null)
    {
      createConnectingSplash();
    }
    connectingTransform.show(delay);
  }
  /// <summary>
  /// Uses the cached splash without creating it, so showConnectingSplash must have run first.
  /// </summary>
  public static void hideConnectingSplash()
  {
    connectingTransform.hide();
  }
  static void createConnectingSplash()
  {
    connectingTransform = (Instantiate(Resources.Load<Transform>("UI/SystemDialog/ConnectingSplash")) as Transform).GetComponent<ConnectingSplash>();
    connectingTransform.initialize();
  }
  /// <summary>
  /// Same flow as yesNoDialog, with a StoreLevelUpDialog prefab.
  /// </summary>
  public static IEnumerator storeLevelUpDialog(string text, Action<int> result, string yesBtnText = "", string noBtnText = "")
  {
    if (storeLevelUpDialogTransform == null)
    {
      createStoreLevelUpDialog();
    }

    if (string.IsNullOrEmpty(yesBtnText))
    {
      yesBtnText = "確認";
      GameObject db = GameObject.Find("Database");
      if (db != null)
        yesBtnText = db.GetComponent<DatabaseManager>().localeString("dialogs", "confirm");
    }
    if (string.IsNullOrEmpty(noBtnText))
    {
      noBtnText = "取消";
      GameObject db = GameObject.Find("Database");
      if (db != null)
        noBtnText = db.GetComponent<DatabaseManager>().localeString("dialogs", "cancel");
    }
    showCameraFilter();
    storeLevelUpDialogTransform.show(text, yesBtnText, noBtnText);

    while (storeLevelUpDialogTransform.result == -1)
    {
      yield return null;
    }

    result(storeLevelUpDialogTransform.result);

    hideCameraFilter();
  }
  static void createStoreLevelUpDialog()
  {
    storeLevelUpDialogTransform = (Instantiate(Resources.Load<Transform>("UI/SystemDialog/StoreLevelUpDialog")) as Transform).GetComponent<StoreLevelUpDialog>();
    storeLevelUpDialogTransform.initialize();
  }
  /// <summary>
  /// Shows the rank dialog when the weekly reset time has passed or the tier differs from the
  /// stored one. The next reset is computed as milliseconds since Jan1st1970 and stored with the
  /// tier.
  /// </summary>
  public static IEnumerator checkRankLevelDialog()
  {
    DatabaseManager dbmanager = DatabaseManager.getRuntime();
    int tier = dbmanager.getTier(dbmanager.tribeInfo.rank);

    int latestTier = dbmanager.rankLevelLatestTier;
    DateTime nextResetTime = DatabaseManager.today.Date + new TimeSpan(dbmanager.weeklyResetHour, 0, 0);
    int restDays;
    // Counts the days from today to the next reset weekday. If today is that weekday, the count is
    // 7 once the reset hour has passed, else 0. Example: reset on Monday (1), today Thursday (4):
    // (1 - 4 + 7) % 7 = 3, so the next reset falls three days later.
    if (nextResetTime.DayOfWeek == dbmanager.weeklyResetDay)
    {
      if (DatabaseManager.today.Hour >= dbmanager.weeklyResetHour)
        restDays = 7;
      else
        restDays = 0;
    }
    else
      restDays = ((int)dbmanager.weeklyResetDay - (int)nextResetTime.DayOfWeek + 7) % 7;

    long newNextUpdateTime = (long)(nextResetTime.AddDays(restDays) - DatabaseManager.Jan1st1970).TotalMilliseconds;
    bool shouldShowDialog = true;

    // While the tutorial is unfinished or a mission tutorial runs, no dialog is shown; the stored
    // tier and time change only if the level check below applies.
    if (!dbmanager.missionCenter.isTutorialFinished() || isAnyMissionTutorialExecuting())
      shouldShowDialog = false;

    // Below the newbie protection level the dialog is suppressed, but the current tier and next
    // reset time are still saved, so leaving protection later compares against this tier.
    if (dbmanager.tribeInfo.tribalLevel < dbmanager.pvpRankNewbieProtectionLVLimit)
    {
      shouldShowDialog = false;
      dbmanager.rankLevelNextUpdateTime = newNextUpdateTime;
      dbmanager.rankLevelLatestTier = tier;
      dbmanager.updateMemberData();
    }

    if (shouldShowDialog)
    {
      // A stored tier of -1 means none was recorded yet, which counts as a reset.
      bool isWeeklyReset = latestTier == -1 || DatabaseManager.now > dbmanager.rankLevelNextUpdateTime;
      bool isRankUpNotification = tier > latestTier;
      bool isRankDownNotification = tier < latestTier;
      if (isWeeklyReset || isRankUpNotification || isRankDownNotification)
      {
        // On a reset the dialog gets the same old and new tier, and Update wins over up or down
        // below. Example: stored tier 2, current tier 3, before the reset time: LevelUp opens with
        // (2, 3).
        if (isWeeklyReset)
        {
          latestTier = tier;
          dbmanager.rankLevelNextUpdateTime = newNextUpdateTime;
        }
        dbmanager.rankLevelLatestTier = tier;
        dbmanager.updateMemberData();

        RankLevelDialog.Type dlgType = isWeeklyReset ? RankLevelDialog.Type.Update : isRankUpNotification ? RankLevelDialog.Type.LevelUp : RankLevelDialog.Type.LevelDown;

        if (rankLevelDialogTransform == null)
        {
          createRankLevelDialog();
        }

        showCameraFilter();
        yield return rankLevelDialogTransform.StartCoroutine(rankLevelDialogTransform.open(dlgType, latestTier, tier));
        hideCameraFilter();
      }
    }
  }

  /// <summary>
  /// Checks each link of the chain for null, so a missing tutor, FSM or mission yields false.
  /// </summary>
  static bool isAnyMissionTutorialExecuting()
  {
    SLGgameManager rt = SLGgameManager.getRuntime();
    return rt.missionTutorialTutor != null && rt.missionTutorialTutor.missionFSM != null && rt.missionTutorialTutor.missionFSM.currentMission != null &&
      rt.missionTutorialTutor.missionFSM.currentMission.isExecuting;
  }
  static void createRankLevelDialog()
  {
    rankLevelDialogTransform = (Instantiate(Resources.Load<Transform>("UI/SystemDialog/RankLevelDialog")) as Transform).GetComponent<RankLevelDialog>();
    rankLevelDialogTransform.initialize();
  }
  /// <summary>
  /// The hoc dino is kept in a local because hocPlaceDino is cleared, and the expiry marked
  /// notified, and both are saved before any dialog shows.
  /// </summary>
  public static IEnumerator hocExpiredDialog()
  {
    DatabaseManager dbManager = DatabaseManager.getRuntime();
    DinoDynamicInfoObject dinoInHoc = dbManager.hocPlaceDino;
    dbManager.hocExpiredNotified = true;
    dbManager.hocPlaceDino = null;
    dbManager.updateMemberData();

    if (dinoInHoc != null)
    {
      DinoDynamicInfoObject newDino = null;
      showConnectingSplash();
      // Re-reads the dino's info, then looks it up by id in tribeInfo.dinos; with no match the
      // info dialog is skipped and only the renewal prompt below appears.
      yield return dbManager.StartCoroutine(DBCreadDinoInfoExt.readDinoInfo(dbManager, dinoInHoc.id));
      SystemDialog.hideConnectingSplash();
      for (int i = 0; i < dbManager.tribeInfo.dinos.Count; ++i)
      {
        if (dbManager.tribeInfo.dinos[i].id == dinoInHoc.id)
        {
          newDino = dbManager.tribeInfo.dinos[i];
          break;
        }
      }
      if (newDino != null)
      {
        HocDinoInfoDialog hocDinoInfoDialog = HocDinoInfoDialog.getRunTime();
        hocDinoInfoDialog.transform.SetParent(WindowManager.getRuntime().center);
        hocDinoInfoDialog.show();
        hocDinoInfoDialog.transform.localPosition = Vector3.zero;
        Vector3 v3 = hocDinoInfoDialog.transform.position;
        // Puts the dialog at -8.6, 0.1 toward negative z from the filter's default -8.5, the same
        // direction textInfoDialog offsets its dialog from the filter.
        v3.z = -8.6f;
        hocDinoInfoDialog.transform.position = v3;
        hocDinoInfoDialog.btnLeft.hide();
        hocDinoInfoDialog.btnRight.hide();
        hocDinoInfoDialog.btnCenter.show();
        hocDinoInfoDialog.remainMessageText.setText(dbManager.localeString("dialogs", "hoc", "expired"));
        hocDinoInfoDialog.remainNumText.GetComponent<UIComponent>().hide();
        // The dialog starts on the old copy, and animateDinoInfo then moves it to the re-read
        // copy.
        hocDinoInfoDialog.setCurrentDinoInfo(dinoInHoc);
        showCameraFilter();
        yield return dbManager.StartCoroutine(hocDinoInfoDialog.openWithAnimation());
        yield return new WaitForSeconds(0.1f);
        yield return dbManager.StartCoroutine(hocDinoInfoDialog.animateDinoInfo(newDino));
        hocDinoInfoDialog.btnCenterTrigger.reset();
        yield return dbManager.StartCoroutine(hocDinoInfoDialog.btnCenterTrigger.wait());
        yield return dbManager.StartCoroutine(hocDinoInfoDialog.animateChangeDino(null, 3f));
        yield return dbManager.StartCoroutine(hocDinoInfoDialog.hideWithAnimation());
        hideCameraFilter();
      }
    }

    // yesNoDialog also shows and hides the filter itself. Only a YES answer opens the store at its
    // hoc entry.
    string message = dbManager.localeString("dialogs", "hoc", "expired") + "<p>" + dbManager.localeString("dialogs", "hoc", "renewal");
    int result = -1;
    showCameraFilter();
    yield return dbManager.StartCoroutine(SystemDialog.yesNoDialog(message,
        (r) => result = r, dbManager.localeString("dialogs", "goToBuy"), dbManager.localeString("dialogs", "nextTime")));
    hideCameraFilter();
    if (result == SystemDialog.SystemDialogButtonID.YES)
    {
      WindowManager.getRuntime().open("storeDialogs", StoreDialogs.StoreDialogEntry.hocStore);
    }
  }
  /// <summary>
  /// Waits until the dialog hides itself through its close button.
  /// </summary>
  public static IEnumerator textInfoDialog(string message)
  {
    if (textInfoDialogTransform == null)
    {
      createTextInfoDialog();
    }
    showCameraFilter();
    // Places the dialog 0.01 toward negative z from the filter's position.
    textInfoDialogTransform.transform.position = cameraFilter.transform.position + new Vector3(0f, 0f, -0.01f);
    textInfoDialogTransform.open(true, message);

    while (!textInfoDialogTransform.isHiding())
    {
      yield return null;
    }
    hideCameraFilter();
  }
  static void createTextInfoDialog()
  {
    textInfoDialogTransform = (Instantiate(Resources.Load<Transform>("UI/SystemDialog/TextInfoDialog")) as Transform).GetComponent<TextInfoDialog>();
    textInfoDialogTransform.initialize();
  }
}
