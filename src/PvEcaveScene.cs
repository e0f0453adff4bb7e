/*
 * Runs the PvE chapter map scene. Start caches managers, creates the cutscene player and applies
 * any pending combat result before the update coroutine begins. update plays music, refreshes the
 * stage buttons and runs the tutorial if it is unfinished. After a won fight it may play the
 * ending cutscene and pan to the new chapter. It then opens the quick-rematch dialog, checks for a
 * tribal level-up, and waits on the exit trigger before fading out and loading the previous scene.
 * Stage selection, cutscene playback and map navigation share currentStage, mapFocus and
 * isPlayingCutscene; focus changes swap between sending notifications and logging in again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PvEcaveScene : MonoBehaviour
{
    private DatabaseManager dbManager;
    private WindowManager   windowManager;
    private CameraControl   cameraCtrl;

    /// <summary>
    /// Turned on by leave, which the navi bar's return button calls; update polls it to end the
    /// scene.
    /// </summary>
    public CoroutineUtility.Trigger exit = new CoroutineUtility.Trigger();

    public Stage currentStage;
    public PvEmap[] maps;
    public PvEnaviBar pveNaviBar;
    /// <summary>
    /// Zero-based index into maps, written only through setFocus, which clamps it to unlocked
    /// chapters.
    /// </summary>
    int mapFocus;

    // tutorial tutor
    private TutorialTutor tutorialTutor;

    // cutscene player
    private CutscenePlayer cutscenePlayer;
    /// <summary>
    /// Tribe progress when the scene starts; handleCombatResult replaces it with the stage just
    /// fought.
    /// </summary>
    private Stage lastStage;
    private bool quickRematch;
    /// <summary>
    /// Set only by a won fight at or beyond lastStage; update then may play that stage's cutscene.
    /// </summary>
    private bool playEndingCutscene;
    /// <summary>
    /// Blocks selectStage while a cutscene runs.
    /// </summary>
    private bool isPlayingCutscene;

    /// <summary>
    /// Holds the previous focus state, which OnApplicationFocus uses to decide what to do.
    /// </summary>
    bool isFocus = true;

    private static PvEcaveScene currentRuntime;
    /// <summary>
    /// Caches the component found on the object named "PvEcaveScene" and returns null when none
    /// exists.
    /// </summary>
    public static PvEcaveScene getRuntime()
    {
        if (PvEcaveScene.currentRuntime == null)
        {
            GameObject runtimeObj = GameObject.Find("PvEcaveScene");
            if (runtimeObj != null)
                PvEcaveScene.currentRuntime = runtimeObj.GetComponent<PvEcaveScene>();
        }
        return PvEcaveScene.currentRuntime;
    }

    private void Start()
    {
        this.dbManager = DatabaseManager.getRuntime();
        this.cameraCtrl = CameraControl.getRuntime();
        this.cameraCtrl.initialize();
        // Starts black; both branches of update call fadeIn to reveal the scene.
        this.cameraCtrl.resetFaderToBlack();

        this.windowManager = WindowManager.getRuntime();
        this.windowManager.initialize();
        this.pveNaviBar = this.windowManager.pveNaviBars;

        this.cutscenePlayer = ((Transform)Instantiate(
            Resources.Load<Transform>("PvE/CutscenePlayer"),
            this.transform.position,
            Quaternion.identity
        )).GetComponent<CutscenePlayer>();
        this.cutscenePlayer.transform.parent = this.transform;
        this.cutscenePlayer.initialize(this.windowManager);

        this.lastStage = new Stage(this.dbManager.tribeInfo.pveProgress);
        this.quickRematch = false;
        this.playEndingCutscene = false;
        // Must run before the update coroutine, which reads lastStage, playEndingCutscene and
        // quickRematch.
        if (this.dbManager.combatResult != null)
        {
            this.handleCombatResult();
        }

        // prvScene changes only when arriving from SLG or Guild; otherwise the static keeps its
        // last value ("SLG" at first), and leaving loads that scene.
        if (LoadingScreen.prvScene == "SLG" || LoadingScreen.prvScene == "Guild")
        {
            PvEcaveScene.prvScene = LoadingScreen.prvScene;
        }

        Resources.UnloadUnusedAssets();
        this.StartCoroutine("update");
    }

    /// <summary>
    /// Each button compares its own stageID with the current stage's stageID to pick its sprites or
    /// disable itself.
    /// </summary>
    public void updateMap()
    {
        this.currentStage = new Stage(this.dbManager.tribeInfo.pveProgress);
        int newLastStageID = this.currentStage.stageID;

        for (int h = 0; h < this.maps.Length; h++)
        {
            PvEmap mapObj = this.maps[h];
            foreach (PvEstageButtons btnObj in mapObj.buttons)
            {
                btnObj.updateInfo(newLastStageID);
            }
        }
    }

    private IEnumerator update()
    {
        BGMspeaker bgm = this.cameraCtrl.GetComponent<BGMspeaker>();
        bgm.initialize();
        yield return StartCoroutine(bgm.loadAudioClips());
        bgm.play(
            new string[3] { "bg_village_v1.0", "bg_pvedrama_v1.0", "bg_village_v1.1" },
            BGMspeaker.BGMplayMode.shuffle
        );

        this.updateMap();
        this.isPlayingCutscene = false;

        yield return null;
        // Clears any leave request made before this point.
        this.exit.reset();

        // Clamps chapter numbers to the map count, since maps are indexed as chapter - 1: chapter
        // 5 with 4 maps gives 4.
        int curMap = currentStage.ch > maps.Length ? maps.Length : currentStage.ch;
        int lastMap = lastStage.ch > maps.Length ? maps.Length : lastStage.ch;

        // The tutorial runs to the end before the map setup below.
        if (!this.dbManager.missionCenter.isTutorialFinished())
        {
            this.setFocus(lastMap - 1);

            this.tutorialTutor = ((Transform)Instantiate(
                Resources.Load<Transform>("PvE/Tutorial/TutorialTutor"),
                Vector3.zero,
                Quaternion.identity
            )).GetComponent<TutorialTutor>();
            this.tutorialTutor.transform.parent = this.transform;
            this.tutorialTutor.initialize();

            this.StartCoroutine(this.cameraCtrl.fadeIn());

            // tutor play
            yield return StartCoroutine(this.tutorialTutor.start());
        }

        #region moving map

        // set move camera panel
        this.cameraCtrl.mouseBoundary = new Rect(0f, transform.position.y, this.maps[curMap - 1].transform.position.x, 0f);
        // Camera drags settle through snapTo, which also updates mapFocus.
        this.cameraCtrl.snapTo = this.snapTo;

        bool play = false;
        if (this.playEndingCutscene == true)
        {
            // currentStage moves to the stage after the one just won, and the boundary is widened
            // to that stage's chapter so the pan below can reach it.
            this.currentStage = new Stage(this.lastStage);
            this.currentStage++;
            curMap = currentStage.ch >= maps.Length ? maps.Length : currentStage.ch;
            this.cameraCtrl.mouseBoundary = new Rect(0f, transform.position.y, this.maps[curMap - 1].transform.position.x, 0f);

            // The cutscene plays only if one exists under "Cutscene" plus the raw stage name.
            if (this.dbManager.cutscenes.ContainsKey("Cutscene" + this.lastStage.raw))
                play = true;
        }

		// The camera always starts on the map of the last fought chapter.
		this.cameraCtrl.moveTo(this.maps[lastMap - 1].transform.position, true);
		this.setFocus(lastMap - 1);

        // The navi bar stays hidden while a cutscene is pending; it is shown after the cutscene
        // instead.
        if(!play)
            this.pveNaviBar.show();
        yield return StartCoroutine(this.cameraCtrl.fadeIn());

        if (play)
        {
            yield return StartCoroutine(this.playCutscene(this.lastStage.raw));
            // Pans only when the win unlocked a new chapter, then focuses that map.
            if (curMap != lastMap)
            {
                yield return StartCoroutine(AnimationManager.smoothMove(this.cameraCtrl.transform, this.maps[curMap - 1].transform.position, Vector3.one, 1.6f, 0.5f));
                this.setFocus(curMap - 1);
            }
            this.pveNaviBar.show();
        }

        #endregion

        if (this.quickRematch)
        {
            // The stage key is chapter-stage-1, for example "2-3-1" for chapter 2, stage 3; it
            // selects the enemy settings and goes into the match info for the dino selection
            // dialog.
            string stageID = this.lastStage.ch + "-" + this.lastStage.st + "-1";
            this.dbManager.enemyTribeInfo = this.dbManager.pveStageSettings[stageID];

            this.dbManager.pvpSetInfoObject = new PvPSetInfoObject(
                0, 0, stageID, "-1", 0, 0, 0, 0, 0, 0, 0, 0, string.Empty, new PvPHouseCoinInfoObject[0],
                new ItemInfoObject[0], new ItemInfoObject[0], new ItemInfoObject[0], new ItemInfoObject[0],
                false
            );

            this.windowManager.open("pveDialogs", PvEDialogs.PvEDialogEntry.selectDino, stageID);
        }
        yield return StartCoroutine(this.levelup());

        // Polls once per frame until leave turns exit on.
        while (true)
        {
            if (this.exit.isOn())
                break;
            yield return null;
        }

        // Stops the music only when the music setting is on.
        if (this.dbManager.gameSettings.bgm)
            this.cameraCtrl.GetComponent<BGMspeaker>().stop();

        yield return StartCoroutine(this.cameraCtrl.fadeOut());

        this.dbManager.pvpSetInfoObject = null;
        LoadingScreen.loadNextScene(prvScene);
    }

    /// <summary>
    /// Does nothing while a cutscene plays. Choosing the current stage plays its cutscene if it has
    /// one, then sets its cutsceneFlag to 2, writes it back with 0 stars, and starts
    /// skipCurrentCutscene without waiting. The summary dialog opens for any stage.
    /// </summary>
    public IEnumerator selectStage(string stageName)
    {
        if (this.isPlayingCutscene == true)
            yield break;

        if (this.currentStage.raw == stageName)
        {
            if (this.dbManager.cutscenes.ContainsKey("Cutscene" + stageName))
            {
                yield return this.StartCoroutine(this.playCutscene(stageName));
            }

            this.currentStage.cutsceneFlag = 2;
            Stage.update(this.currentStage, 0, this.dbManager.tribeInfo.pveProgress);
            this.StartCoroutine(this.dbManager.skipCurrentCutscene());
        }

        this.windowManager.open("pveDialogs", PvEDialogs.PvEDialogEntry.stageSummary, stageName);
    }

    /// <summary>
    /// Plays at the camera's x and y with z 0. Callers check ContainsKey first, because the
    /// dictionary indexer throws for a missing key.
    /// </summary>
    public IEnumerator playCutscene(string stageID)
    {
        this.pveNaviBar.hide();
        this.isPlayingCutscene = true;

        Vector3 origin = this.cameraCtrl.transform.position;
        origin.z = 0f;

        yield return StartCoroutine(this.cutscenePlayer.play(
            this.dbManager.cutscenes["Cutscene" + stageID],
            origin
        ));

        this.isPlayingCutscene = false;
        this.pveNaviBar.show();
    }

    /// <summary>
    /// Direction above 0.5 moves to the previous map (the left button passes 1); anything else
    /// moves to the next one (the right button passes 0).
    /// </summary>
    public void move(float direction)
    {
        int target = this.mapFocus + (direction > 0.5 ? -1 : 1);
        this.cameraCtrl.moveTo(this.maps[target].transform.position, false);

        this.setFocus(target);
    }

    /// <summary>
    /// Clamps to the map range, then below the current chapter so locked maps can't be focused:
    /// with 4 maps at chapter 2, target 3 becomes 1. It then sets the title from the chapter format
    /// string and name and refreshes the navi bar arrows.
    /// </summary>
    private void setFocus(int target)
    {
        if (target < 0)
            target = 0;
        if (target >= this.maps.Length)
            target = this.maps.Length - 1;
        if (target >= this.currentStage.ch)
            target = this.currentStage.ch - 1;

        this.mapFocus = target;
        PvEmap map = this.maps[target];

        string title = string.Format(this.dbManager.localeString("pve", "chapterTitle"), map.chapter.ToString());
        title += this.dbManager.localeString("pve", "chapterNames", map.chapter.ToString());

        this.pveNaviBar.titleBar.Find("Title").GetComponent<TextMeshEx>().setText(title);
        this.pveNaviBar.updateInfo();
    }

    public bool isNxtMapAvailable()
    {
        return this.isMapAvailable(this.mapFocus + 1);
    }

    public bool isPrvMapAvailable()
    {
        return this.isMapAvailable(this.mapFocus - 1);
    }

    /// <summary>
    /// A map is available when its index is inside the array and below the current chapter number.
    /// </summary>
    private bool isMapAvailable(int i)
    {
        return i >= 0 && i < this.currentStage.ch && i < this.maps.Length;
    }

    public void leave()
    {
        this.exit.turnOn();
    }

    /// <summary>
    /// Picks the map nearest by x distance only; on a tie the lower index wins because the
    /// comparison is strict.
    /// </summary>
    public Vector2 snapTo(Vector2 currentpos)
    {
        int target = 0;
        float c = Mathf.Abs(currentpos.x - this.maps[0].transform.position.x);

        for (int h = 1; h < this.maps.Length; h++)
        {
            float mapDis = Mathf.Abs(currentpos.x - this.maps[h].transform.position.x);
            if (mapDis < c)
            {
                target = h;
                c = mapDis;
            }
        }
        this.setFocus(target);
        return new Vector2(this.maps[target].transform.position.x, this.maps[target].transform.position.y);
    }

    private static string prvScene = "SLG";

    /// <summary>
    /// The fought stage is parsed from pvpSetInfoObject.memberName. A result of 1 at or beyond
    /// lastStage queues the ending cutscene, and a result of 2 counts as a failed battle only after
    /// the tutorial. Both pending objects are cleared at the end, so Start applies a result only
    /// once.
    /// </summary>
    private void handleCombatResult()
    {
        Stage newLastStage = new Stage(this.dbManager.pvpSetInfoObject.memberName);
        if (newLastStage >= this.lastStage && this.dbManager.combatResult.result == 1)
        {
            this.playEndingCutscene = true;
        }

        this.lastStage = newLastStage;
        this.lastStage.cutsceneFlag = 2;
        this.quickRematch = this.dbManager.combatResult.quickRematch;

        // update tribe pve progress
        Stage.update(this.lastStage, this.dbManager.combatResult.pveStarLevel, this.dbManager.tribeInfo.pveProgress);
        // distribute resource gifts
        for (int h = 0; h < this.dbManager.combatResult.passGifts.Count; h++)
        {
            this.dbManager.combatResult.passGifts[h].addToTribe(this.dbManager.tribeInfo);
        }
        DinoDynamicInfoObject dinoInfo = this.dbManager.tribeInfo.dinos.Find(
            (DinoDynamicInfoObject x) => x.id == this.dbManager.combatResult.dinoID
        );

        dinoInfo.startHealingTime = DatabaseManager.now;
        this.dbManager.missionCenter.updateMissionProgress(
            MissionCenter.MissionGroup.useBattleItem,
            this.dbManager.combatResult.useBattleItemTimes
        );
        this.dbManager.missionCenter.updateMissionProgress(
            MissionCenter.MissionGroup.newbieUseBattleItem,
            this.dbManager.combatResult.useBattleItemTimes
        );
        if (this.dbManager.combatResult.result == 2 && this.dbManager.missionCenter.isTutorialFinished())
        {
            this.dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.battleFailed, 1);
        }

        this.dbManager.pvpSetInfoObject = null;
        this.dbManager.combatResult = null;
    }

    /// <summary>
    /// Allows at most one level per call, and a limit of 0 stops levelling. The limit is read again
    /// before the increment, so it is the same value: level 3, limit 100 and 130 exp give level 4
    /// with 30 exp.
    /// </summary>
    private IEnumerator levelup()
    {
        int curExpLimit = this.dbManager.expLimit[this.dbManager.tribeInfo.tribalLevel + 1];
        if (this.dbManager.tribeInfo.tribalExp >= curExpLimit && curExpLimit > 0)
        {
            yield return StartCoroutine(this.dbManager.upTribalLv());
            this.dbManager.tribeInfo.tribalExp -= this.dbManager.expLimit[this.dbManager.tribeInfo.tribalLevel + 1];
            this.dbManager.tribeInfo.tribalLevel++;
            this.dbManager.missionCenter.updateMissionProgress();
            GameObject.Find("StatusBar").GetComponent<StatusBar>().expBar.setHPimmed(0f);
            this.dbManager.shop.refreshValidEventInfo();
            this.dbManager.tribeInfo.summonGem = 3;
            yield return StartCoroutine(SystemDialog.tribalLevelUpDialog());
        }
    }

    /// <summary>
    /// Acts on the previous focus state: after an unfocused state it resumes the game; otherwise it
    /// schedules notifications. Only then is the new state stored.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        if (!this.isFocus)
            this.StartCoroutine(this.backToGame());
        else
            this.switchToBack();
        this.isFocus = focusStatus;
    }

    private IEnumerator backToGame()
    {
        yield return null;
        this.dbManager.notifier.clearAllNotifications();

        // Restarts when something has been sent and more than 150000 DatabaseManager.now units
        // have passed since; login runs afterwards either way.
        if (DBCommandBase.lastTransmitTime > 0 && DatabaseManager.now - DBCommandBase.lastTransmitTime > 150000L)
        {
            DatabaseManager.hardRestart();
        }
        yield return StartCoroutine(this.dbManager.login());
    }

    private void switchToBack()
    {
        this.dbManager.notifier.generateNotifications();
    }
}
