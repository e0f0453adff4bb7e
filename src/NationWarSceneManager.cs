/*
 * Drives the nation war scene from entry to exit. Start sets up the camera, windows, status bar
 * and the map prefab for the current map id, then hands control to the update coroutine. That
 * coroutine starts the music. It then either refetches war status, when the last read is older
 * than nationWarTimeout, or applies pending battle results locally. Next it fades in, offers win
 * rewards for newly passed thresholds, and waits for the exit trigger that leave sets. Finally it
 * fades out and loads the SLG scene. Losing focus schedules notifications, and regaining it clears
 * them and logs in again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NationWarSceneManager : MonoBehaviour
{
    public const long nationWarTimeout = 30000;
    /// <summary>
    /// Static, so the time of the last status read survives leaving and re-entering the scene. The
    /// -1 start makes the first entry refetch.
    /// </summary>
    public static long lastReadNationWarTime = -1;

    private DatabaseManager dbManager;
    private WindowManager windowManager;
    private CameraControl cameraCtrl;

    private NationWarBattleSituationBar statusBar;
    private NationWarMap nationWarMap;

    private int prvWins;

    public CoroutineUtility.Trigger exit = new CoroutineUtility.Trigger ();

    private bool isFocus = true;

    private static NationWarSceneManager currentRuntime;

    public static NationWarSceneManager getRuntime ()
    {
        // Looks up the component on the Managers object and caches it. If that object is missing,
        // null is returned and the lookup is retried on the next call.
        if ( currentRuntime == null ) {
            GameObject managers = GameObject.Find ( "Managers" );

            if ( managers != null ) {
                currentRuntime = managers.GetComponent<NationWarSceneManager> ();
            }
        }

        return currentRuntime;
    }

    private void Start ()
    {
        dbManager = DatabaseManager.getRuntime ();
        cameraCtrl = CameraControl.getRuntime ();
        cameraCtrl.initialize ();
        cameraCtrl.resetFaderToBlack ();

        windowManager = WindowManager.getRuntime ();
        windowManager.initialize ();
        windowManager.statusBar.hide ();

        statusBar = windowManager.top.Find ( "StatusNaviBar/NationWarBattleSituationBar" ).GetComponent<NationWarBattleSituationBar> ();
        statusBar.initialize ();

        // The prefab name is built from the map id, so mapID 2 loads NationWar/NationWarMap2.
        nationWarMap = ( Instantiate ( Resources.Load<Transform> ( "NationWar/NationWarMap" + dbManager.nationWarSettings.mapID.ToString () ),
                              Vector3.zero, Quaternion.identity ) as Transform ).GetComponent<NationWarMap> ();
        nationWarMap.initialize ();

        Resources.UnloadUnusedAssets ();

        StartCoroutine ( update () );
    }

    private IEnumerator update ()
    {
        BGMspeaker bgm = cameraCtrl.GetComponent<BGMspeaker> ();
        bgm.initialize ();
        yield return StartCoroutine ( bgm.loadAudioClips () );
        bgm.play ( new string[] { "bg_countrywar_v1.0", "bg_countrywarbattle_v2.0" }, BGMspeaker.BGMplayMode.shuffle );

        // Wins are recorded before any refetch or local result, so the reward step below can see
        // how many were gained.
        prvWins = dbManager.nationWarStatus.wins;

        // Refresh data.
        if ( DatabaseManager.now - lastReadNationWarTime > nationWarTimeout ) {

            SystemDialog.showConnectingSplash ( 0.1f );
            yield return StartCoroutine ( dbManager.readNationWarStatus () );
            lastReadNationWarTime = DatabaseManager.now;

            // After a fresh read, pending battle results are cleared rather than applied, so the
            // status just read is the only source.
            for ( int i = 0; i < 3; i++ ) {
                dbManager.nationWarResults [ i ] = -1;
            }

            SystemDialog.hideConnectingSplash ();
        }

        // Handle battle result.
        else if ( dbManager.nationWarResults [ 0 ] > 0 || dbManager.nationWarResults [ 1 ] > 0 || dbManager.nationWarResults [ 2 ] > 0 ) {
            handleNationWarResult ();
        }

        statusBar.show ();

        updateScene ();

        yield return StartCoroutine ( cameraCtrl.fadeIn () );
        // Rewards are offered only after the fade-in, for thresholds crossed between the recorded
        // and the current win counts.
        if ( dbManager.nationWarStatus.wins > prvWins ) {
            yield return StartCoroutine ( updateSelfRankingRewardWithUI ( prvWins, dbManager.nationWarStatus.wins ) );
        }

        while ( true ) {
            if ( exit.isOn () ) {
                break;
            }

            yield return null;
        }

        if ( dbManager.gameSettings.bgm ) {
            cameraCtrl.GetComponent<BGMspeaker> ().stop ();
        }
        yield return StartCoroutine ( cameraCtrl.fadeOut () );

        dbManager.pvpSetInfoObject = null;

        LoadingScreen.loadNextScene ( "SLG", string.Empty, null );
    }

    public void updateScene ()
    {
        statusBar.updateInfo ();
        nationWarMap.updateInfo ();
    }

    public void leave ()
    {
        exit.turnOn ();
    }

    public void handleNationWarResult ()
    {
        // Integer division groups sessions in threes. For example, currentNationWarSession 4 gives
        // 4 / 3 + 1 = 2, the index into scores.
        int session = dbManager.currentNationWarSession / 3 + 1;

        int wins = 0;
        for ( int i = 0; i < 3; i++ ) {
            // Only a result of exactly 1 counts as a win. Every slot is reset to -1 so the same
            // results are not counted again.
            if ( dbManager.nationWarResults [ i ] == 1 ) {
                wins++;
            }

            dbManager.nationWarResults[i] = -1;
        }

        dbManager.nationWarStatus.wins += wins;
        // nationWarScores is indexed by the win count, 0 to 3. The same amount goes to the
        // player's points and to the country's score for this session, with the country number
        // being one-based.
        dbManager.nationWarStatus.rankingPoints += dbManager.nationWarScores[wins];
        dbManager.nationWarStatus.scores[session][dbManager.tribeInfo.country - 1] += dbManager.nationWarScores[wins];
        dbManager.nationWarStatus.updateScoreResult();
    }

    public IEnumerator updateSelfRankingRewardWithUI ( int prvWins, int curWins )
    {
        List<RankRewardInfoObject> result = new List<RankRewardInfoObject> ();

        foreach ( RankRewardInfoObject r in dbManager.nationWarSettings.winRewards ) {
            // Keeps thresholds above the old win count and at or below the new one. Going from 2
            // to 5 wins with thresholds 3, 5 and 10 selects 3 and 5.
            if ( prvWins < r.rankingPoint && r.rankingPoint <= curWins ) {
                result.Add ( r );
            }
        }

        // Sort the result by the requirement.
        result.Sort ( delegate ( RankRewardInfoObject x, RankRewardInfoObject y ) {
            return x.rankingPoint.CompareTo ( y.rankingPoint );
        } );

        if ( result.Count <= 0 ) {
            yield break;
        }

        for ( int i = 0; i < result.Count; i++ ) {
            // Each reward is confirmed in turn, showing its threshold and its first gift's amount,
            // so every reward needs at least one gift. The gifts are added to the tribe after the
            // dialog finishes.
            yield return dbManager.StartCoroutine ( SystemDialog.confirmDialog ( string.Format ( dbManager.localeString ( "dialogs", "nationWarRanking", "personalRewardConfirm" ), result [ i ].rankingPoint, result [ i ].gifts[0].amount ), string.Empty ) );

            foreach ( ItemInfoObject g in result [ i ].gifts ) {
                g.addToTribe ( dbManager.tribeInfo );
            }
        }
    }


    #region Back From background.
    private void OnApplicationFocus ( bool focusStatus )
    {
        // Acts on the previous focus state: coming back after being unfocused starts the return
        // path, otherwise notifications are scheduled.
        if ( !isFocus ) {
            StartCoroutine ( backToGame () );
        }
        else {
            switchToBack ();
        }

        isFocus = focusStatus;
    }

    private IEnumerator backToGame ()
    {
        yield return null;

        dbManager.notifier.clearAllNotifications ();

        // It's been a long time playing in the background.
        // Force the app to restart.
        if ( DBCommandBase.lastTransmitTime > 0 ) {
            // This runs only once something has been transmitted. An elapsed time over 150000 on
            // DatabaseManager.now's clock calls hardRestart.
            if ( DatabaseManager.now - DBCommandBase.lastTransmitTime > 150000 ) {
                DatabaseManager.hardRestart ();
            }
        }

        yield return StartCoroutine ( dbManager.login () );
    }

    private void switchToBack ()
    {
        dbManager.notifier.generateNotifications ();
    }
    #endregion
}
