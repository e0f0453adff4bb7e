/*
 * Drives the guild scene from load to exit. Start sets up the camera, windows and animations,
 * applies any pending combat result, and starts the update coroutine. That coroutine plays music,
 * builds the background, fetches guild data if it is stale, fades in, applies a pending tribal
 * level-up, and then waits for the exit trigger that leave turns on. On exit it stops the music,
 * fades out, force-refetches guild data and loads the SLG scene. lastReadGuildTime is static and
 * GuildSign also stamps it, so a recent read lets fetchGuildStatus skip a repeat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildSceneManager : MonoBehaviour
{
    #region const & value
    /// <summary>
    /// Staleness limit, compared against differences of DatabaseManager.now and in the same unit as
    /// that value.
    /// </summary>
    public const long guildDataTimeout = 60000;
    /// <summary>
    /// -1 means guild data has never been read; being static, the value persists across scene
    /// loads.
    /// </summary>
    public static long lastReadGuildTime = -1;

    private static GuildSceneManager currentRuntime;
    private DatabaseManager dbManager;
    private WindowManager windowManager;
    private AnimationManager animManager;

    public CameraControl cameraCtrl { get; set; }

    [Header("---- Component Handlers ---------------------------")]
    private Background background;

    [Header("---- Guild Scene Parameters -----------------------")]
    public Rect boundary;

    //Introduce channels for the triggering functions in this module.
    public CoroutineUtility.Trigger exit = new CoroutineUtility.Trigger();

    #endregion
    #region basic API
    public static GuildSceneManager getRuntime()
    {
        // Looks up the component on the object named "Managers" and caches it, returning null when
        // that object is absent. Unity's overloaded null check makes a destroyed cached component
        // trigger a new lookup.
        if (currentRuntime == null)
        {
            GameObject managerObj = GameObject.Find("Managers");

            if (managerObj != null)
            {
                currentRuntime = managerObj.GetComponent<GuildSceneManager>();
            }
        }
        return currentRuntime;
    }

    // Use this for initialization    
    void Start()
    {
        dbManager = DatabaseManager.getRuntime();        
        animManager = GameObject.Find("AnimationLayer").GetComponent<AnimationManager>();
        cameraCtrl = CameraControl.getRuntime();
        cameraCtrl.initialize();
        cameraCtrl.resetFaderToBlack();
        cameraCtrl.mouseBoundary = boundary;

        windowManager = WindowManager.getRuntime();
        windowManager.initialize();

        animManager.initialize();

        // The pending combat result is applied before the coroutine starts, so rewards and mission
        // progress are in place first.
        if (dbManager.combatResult != null) handleCombatResult();
        Resources.UnloadUnusedAssets();

        StartCoroutine(update());
    }
#endregion

#region main services
    IEnumerator update()
    {
        BGMspeaker bgm = cameraCtrl.GetComponent<BGMspeaker>();
        bgm.initialize();
        yield return StartCoroutine(bgm.loadAudioClips());
        bgm.play(new string[] {"bg_village_v1.0", "bg_pvedrama_v1.0", "bg_village_v1.1"}, BGMspeaker.BGMplayMode.shuffle);

        yield return StartCoroutine(AssetBundleResources.createBackground(6, new Vector3(0f, 3.5f, 10f), b => {background = b;}));        
        // The background's scroll range extends the camera boundary by one screen width on each
        // side. background is assigned by the callback, so this line depends on the coroutine
        // above having finished.
        background.initialize(false, boundary.xMin - CameraControl.screenBoundary.width, boundary.xMax + CameraControl.screenBoundary.width);

        yield return StartCoroutine(fetchGuildStatus());
        yield return null;

        cameraCtrl.moveTo(new Vector2(-1.25f, 2f), true);        
        yield return null;
        yield return StartCoroutine(cameraCtrl.fadeIn());

        // then detect levelup by exp       
        yield return StartCoroutine(levelup());

        // handle wait until press guild icon or back (mondest) or change scene and other stuff
        while (true)
        {
            // Checked once per frame; the loop ends only when the exit trigger is turned on.
            if (exit.isOn())
            {
                break;
            }

            yield return null;
        }
        if (dbManager.gameSettings.bgm) cameraCtrl.GetComponent<BGMspeaker>().stop();
        yield return StartCoroutine(cameraCtrl.fadeOut());
        //清空
        dbManager.pvpSetInfoObject = null;
        // force bypasses the timeout, so the next scene starts with freshly read guild data.
        yield return StartCoroutine(fetchGuildStatus(true));
        LoadingScreen.loadNextScene("SLG");
    }

    public IEnumerator fetchGuildStatus(bool force=false)
    {
        // A player with no guild (id below 0) skips every read, and lastReadGuildTime is left
        // unchanged.
        if(dbManager.guildSummary.id < 0) yield break;
        // With a last read at 1000, now at 50000 gives 49000, which is within 60000, so the read
        // is skipped. Now at 70000 gives 69000, so it reads again.
        if(force || DatabaseManager.now - lastReadGuildTime > guildDataTimeout)
        {
            SystemDialog.showConnectingSplash();
            yield return StartCoroutine(dbManager.readGuildSummary());
            yield return StartCoroutine(dbManager.readGuildDetail());
            yield return StartCoroutine(dbManager.readGuildCandidates());
            yield return StartCoroutine(dbManager.readAltarDevoteRecord());
            // Unclaimed devotion gifts are read only if that list has not been loaded yet.
            if(dbManager.guildReceiveRewardList == null) yield return StartCoroutine(dbManager.readNeverReceiveDevoteGifts());
            lastReadGuildTime = DatabaseManager.now;
            SystemDialog.hideConnectingSplash();
        }
    }

    public void leave()
    {
        exit.turnOn();
    }

    void handleCombatResult()
    {
        // 戰鬥勝利，更新隨機獎品        
        int originalRank = dbManager.tribeInfo.rank;

        // update gifts       
        foreach (ItemInfoObject gift in dbManager.combatResult.passGifts)
        {
            gift.addToTribe(dbManager.tribeInfo);
        }

        // pvpSetInfoObject is dereferenced here, so it must be set whenever combatResult is set.
        if (dbManager.pvpSetInfoObject.pvpMode != PvpModeSet.practice)
        {
            //set healing start time            
            DinoDynamicInfoObject dino = dbManager.tribeInfo.dinos.Find(x => x.id == dbManager.combatResult.dinoID);
            // The dino found by combatResult.dinoID must exist in the tribe, or this assignment
            // fails.
            dino.startHealingTime = DatabaseManager.now;

            //mission detection
            dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.useBattleItem, dbManager.combatResult.useBattleItemTimes);
            dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieUseBattleItem, dbManager.combatResult.useBattleItemTimes);

            if (dbManager.combatResult.result == 2) //defeat
            {
                dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.battleFailed, 1);
            }
        }

        // originalRank was read before the gifts were added, so a move from rank 4 to 6 reports
        // progress of 2.
        if (dbManager.tribeInfo.rank > originalRank)
        {
            dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.pvpRankUp, dbManager.tribeInfo.rank - originalRank);
        }

        // Both are cleared so the same result is not applied again the next time the scene starts.
        dbManager.pvpSetInfoObject = null;
        dbManager.combatResult = null;
    }

    IEnumerator levelup()
    {
        // 檢查是否有升級。如果有升級就自動升級。        
        int curExpLimit = dbManager.expLimit[dbManager.tribeInfo.tribalLevel + 1];
        if (dbManager.tribeInfo.tribalExp < curExpLimit || curExpLimit <= 0)
        {
            yield break;
        }

        // do the level up
        yield return StartCoroutine(dbManager.upTribalLv());
        // The threshold is read before the level increments, and the extra exp carries over. For
        // example, exp 130 with a limit of 100 leaves 30 at the new level. Only one level is
        // gained per call.
        dbManager.tribeInfo.tribalExp -= dbManager.expLimit[dbManager.tribeInfo.tribalLevel + 1];
        dbManager.tribeInfo.tribalLevel += 1;                

        dbManager.missionCenter.updateMissionProgress();

        // update exp bar updated signal
        GameObject.Find("StatusBar").GetComponent<StatusBar>().expBar.setHPimmed(0f);

        // limit free summon gem
        dbManager.tribeInfo.summonGem = 3;

        // show level up dialog
        yield return StartCoroutine(SystemDialog.tribalLevelUpDialog());

        // update sale tab
        dbManager.shop.refreshValidEventInfo();
    }
    #endregion
}
