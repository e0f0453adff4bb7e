/*
 * Runs the nation war dialogs as coroutine flows that open starts, picking the flow from the
 * NationWarDialogEntry in param[0] and casting the following params. Most flows dim the screen,
 * hide the navigation bars and poll the public Trigger fields once per frame until one is on, then
 * close their dialog and call endControlFlow, which reads next and back to decide what the window
 * stack opens next. flowControlInAction is shared by all flows and makes open ignore calls while
 * one runs. initialize must run before open, since it fetches the managers, wires the full-screen
 * collider to exit and creates the dino selection dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NationWarDialogs : DialogEntries
{
    //---- Dialog Entries
    private NationWarSceneManager nationWarSceneManager;
    public NationWarWinBattleRewardDialog nationWarWinBattleRewardDlg;
    public NationWarInfoDialog nationWarInfoDlg;
    public NationWarRankingDialog nationWarRankingDialog;
    public NationWarSelectOpponentDialog nationWarSelectOpponentDialog;
    public NationWarScoutingDialog nationWarScoutingDialog;
    public NationWarAutoCombatResultDialog nationWarAutoCombatResultDialog;
    /// <summary>
    /// Created from a prefab in initialize rather than assigned in the scene.
    /// </summary>
    public DinoSelectDialog dinoSelectDialog { get; set; }

    private WindowManager windowManager;
    private CameraControl cameraCtrl;
    private DatabaseManager dbManager;

    //---- Flow Controls
    private bool flowControlInAction;
    /// <summary>
    /// The flows only poll these; startControlFlow resets next, back and exit, and each flow resets
    /// the others it uses.
    /// </summary>
    public CoroutineUtility.Trigger next = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger back = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger exit = new CoroutineUtility.Trigger();

    public CoroutineUtility.Trigger refresh = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger scouting = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger selectDino = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger attack = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger autoAtk = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger shop = new CoroutineUtility.Trigger();

    /// <summary>
    /// Enabled only while a flow runs, so full-screen taps count as exit only then.
    /// </summary>
    public Collider2D collider2D { get; private set; }

    /// <summary>
    /// Callers pass these as ints in param[0]; open casts them back, so the numeric values must
    /// stay in step with callers.
    /// </summary>
    public enum NationWarDialogEntry
    {
        selectOpponent = 0,
        scouting,
        winBattleReward,
        info,
        ranking,
        selectDino
    }

    public void initialize()
    {
        //---- Dependencies
        windowManager = WindowManager.getRuntime();
        cameraCtrl = CameraControl.getRuntime();
        dbManager = DatabaseManager.getRuntime();
        nationWarSceneManager = NationWarSceneManager.getRuntime();

        //---- Setup
        UIEventListener.setToFullScreen(GetComponent<BoxCollider2D>());
        collider2D = GetComponent<Collider2D>();
        // Kept off until startControlFlow so the full-screen listener cannot fire exit while no
        // dialog is open.
        collider2D.enabled = false;
        UIEventListener l = GetComponent<UIEventListener>();
        // Both a tap and the end of a press turn exit on.
        l.OnTapDelegateList += exit.turnOn;
        l.OnPressEndDelegateList += exit.turnOn;

        //---- Initialize and activate child dialog
        nationWarWinBattleRewardDlg.initialize();
        nationWarInfoDlg.initialize();
        nationWarRankingDialog.initialize();
        nationWarSelectOpponentDialog.initialize();
        nationWarScoutingDialog.initialize(windowManager);
        nationWarAutoCombatResultDialog.initialize();

        // Parented to this object, so it moves with these dialogs.
        dinoSelectDialog = Instantiate(Resources.Load<Transform>("UI/PvPDialog/DinoSelectDialog")).GetComponent<DinoSelectDialog>();
        dinoSelectDialog.transform.parent = transform;
        dinoSelectDialog.transform.localPosition = new Vector3(0f, -0.2f, -0.1f);
        dinoSelectDialog.initialize();
    }

    public override void open(params object[] param)
    {
        // A call during a running flow is dropped, not queued.
        if(flowControlInAction)
        {
            return;
        }

        // With no params nothing opens. Layouts: selectOpponent (station, int[] dino IDs),
        // scouting (opponent index), ranking (country ID), selectDino (station, dino IDs, slot
        // index).
        if(param != null && param.Length > 0)
        {
            switch ((NationWarDialogEntry)(int)param[0])
            {
                case NationWarDialogEntry.selectOpponent:
                    StartCoroutine(selectOppoentDialogFlowControl((int)param[1], (int[])param[2]));
                    break;

                case NationWarDialogEntry.scouting:
                    StartCoroutine(scoutingDialogFlowControl((int)param[1]));
                    break;

                case NationWarDialogEntry.winBattleReward:
                    StartCoroutine(nationWarWinBattleRewardDialogFlowControl());
                    break;

                case NationWarDialogEntry.info:
                    StartCoroutine(nationWarInfoDialogFlowControl());
                    break;

                case NationWarDialogEntry.ranking:
                    StartCoroutine(nationWarRankingDialogFlowControl((int)param[1]));
                    break;

                case NationWarDialogEntry.selectDino:
                    StartCoroutine(selectDinoFlowControl((int)param[1], (int[])param[2], (int)param[3]));
                    break;
            }
        }
    }

    void startControlFlow()
    {
        // Only the shared triggers are reset here; flow-specific ones are reset by the flow.
        next.reset();
        back.reset();
        exit.reset();
        flowControlInAction = true;
        collider2D.enabled = true;
        windowManager.hideNaviBars();
        cameraCtrl.showFilter(-5f);
    }

    void endControlFlow()
    {
        flowControlInAction = false;
        collider2D.enabled = false;
        cameraCtrl.hideFilter();
        windowManager.showNaviBars();
        // next opens the current top of the stack (an entry the flow pushed); back pops the
        // current entry and opens the one under it; otherwise, e.g. on exit, the stack is cleared.
        if (next.isOn())
        {
            windowManager.openLastDialog();
        }
        else if (back.isOn())
        {
            windowManager.popLastDialog();
            windowManager.openLastDialog();
        }
        else
        {
            windowManager.clearStack();
        }
    }

    /// <summary>
    /// Opponents are stored three per station, so station 2 uses indices 3 to 5.
    /// </summary>
    IEnumerator selectOppoentDialogFlowControl(int station, int[] selectedDinoIDs)
    {
        scouting.reset();
        selectDino.reset();
        refresh.reset();
        attack.reset();
        autoAtk.reset();
        shop.reset();

        // The list is read from the server when it is shorter than station*3 or the station's
        // first slot is null; e.g. station 2 needs Count of at least 6 and a non-null entry at
        // index 3.
        if(dbManager.nationWarOpponentSummaries.Count < station*3 || dbManager.nationWarOpponentSummaries[station*3-3] == null)
        {
            SystemDialog.showConnectingSplash();
            yield return StartCoroutine(dbManager.readNationWarList(station, false));
            SystemDialog.hideConnectingSplash();
        }
        startControlFlow();
        nationWarSelectOpponentDialog.open(windowManager.animationTrigger.isOn(), station, selectedDinoIDs);
        // Triggers are checked in a fixed order: refresh, attack, autoAtk, scouting, selectDino,
        // shop, exit, back. Only the last branch waits a frame.
        while (true)
        {
            if(refresh.isOn() == true)
            {
                if(dbManager.tribeInfo.soulGem < dbManager.nationWarRefreshOpponentCost)
                {
                    int result = -1;
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        string.Format(dbManager.localeString("dialogs", "notEnoughSoulGem"), dbManager.nationWarRefreshOpponentCost, dbManager.tribeInfo.soulGem),
                        (int i) => { result = i; }
                    ));

                    // Answering yes leaves through the cash store via next; any other answer goes
                    // back to polling.
                    if (result == 1)
                    {
                        windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.cashStore);
                        next.turnOn();
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    int result = -1;
                    yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                        dbManager.localeString("dialogs", "nationWar", "confirmRefresh"),
                        dbManager.nationWarRefreshOpponentCost,
                        (int i) => { result = i; }
                    ));

                    if(result != 1)
                    {
                        continue;
                    }
                    // The refresh reloads the list with its second argument true, then deducts the
                    // cost locally after the read finishes.
                    SystemDialog.showConnectingSplash();
                    yield return StartCoroutine(dbManager.readNationWarList(station, true));
                    dbManager.tribeInfo.soulGem -= dbManager.nationWarRefreshOpponentCost;
                    // The new opponents invalidate the picks, so all three slots go back to -1,
                    // the empty mark counted by the selectDino branch.
                    selectedDinoIDs[0] = -1;
                    selectedDinoIDs[1] = -1;
                    selectedDinoIDs[2] = -1;
                    nationWarSelectOpponentDialog.show();
                    SystemDialog.hideConnectingSplash();
                    yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, dbManager.nationWarRefreshOpponentCost));
                    yield return null;
                }
            }
            else if (attack.isOn() == true)
            {
                // Once the times used reach totalNWTimes, another battle must be bought with soul
                // gems before attacking.
                if(dbManager.nationWarStatus.nationWarTimes >= dbManager.totalNWTimes)
                {
                    int result = -1;
                    if(dbManager.tribeInfo.soulGem < dbManager.nationWarTimesCost)
                    {
                        yield return StartCoroutine(SystemDialog.yesNoDialog(
                            string.Format(dbManager.localeString("dialogs", "notEnoughPVPTimesNorSoulgem"), dbManager.nationWarTimesCost, dbManager.tribeInfo.soulGem),
                            (int i) => { result = i; }
                        ));

                        if(result == 1)
                        {
                            windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.cashStore);
                            next.turnOn();
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        string.Format(dbManager.localeString("dialogs", "confirmPurchasePVPTimes"), dbManager.nationWarTimesCost),
                        (int i) => { result = i; }
                    ));

                    if(result != 1)
                    {
                        continue;
                    }

                    // The purchase runs without being awaited, and the local counters change at
                    // once; lowering nationWarTimes by nationWarTimesAmount frees that many uses.
                    StartCoroutine(dbManager.buyNationWar());

                    dbManager.nationWarStatus.nationWarTimes -= dbManager.nationWarTimesAmount;
                    dbManager.tribeInfo.soulGem -= dbManager.nationWarTimesCost;
                    yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, dbManager.nationWarTimesCost));
                }
                // The first selected dino is moved to the front of the tribe list before the
                // battle scene loads.
                TribalInfoObject.swapDinoToFirst(dbManager.tribeInfo.dinos, selectedDinoIDs[0]);
                // The session is the station's first opponent index; result -1 marks a fight not
                // yet decided.
                dbManager.currentNationWarSession = station * 3 - 3;
                for(int i=0; i<3; i++)
                {
                    dbManager.nationWarDinos[i] = selectedDinoIDs[i];
                    dbManager.nationWarResults[i] = -1;
                }
                dbManager.pvpSetInfoObject = dbManager.nationWarOpponentSummaries[dbManager.currentNationWarSession];
                dbManager.enemyTribeInfo = dbManager.nationWarOpponentTribes[dbManager.currentNationWarSession];
                if(dbManager.gameSettings.bgm==true)
                {
                    cameraCtrl.GetComponent<BGMspeaker>().stop();
                }
                yield return StartCoroutine(cameraCtrl.fadeOut());
                // The scene load ends this scene; break still runs close and endControlFlow.
                LoadingScreen.loadNextScene("PVPTest");
                break;

            }
            else if (autoAtk.isOn() == true)
            {
                if (dbManager.nationWarStatus.nationWarTimes >= dbManager.totalNWTimes)
                {
                    int result = -1;
                    if (dbManager.tribeInfo.soulGem < dbManager.nationWarTimesCost)
                    {
                        yield return StartCoroutine(SystemDialog.yesNoDialog(
                            string.Format(dbManager.localeString("dialogs", "notEnoughPVPTimesNorSoulgem"), dbManager.nationWarTimesCost, dbManager.tribeInfo.soulGem),
                            (int i) => { result = i; }
                        ));

                        if (result == 1)
                        {
                            windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.cashStore);
                            next.turnOn();
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        string.Format(dbManager.localeString("dialogs", "confirmPurchasePVPTimes"), dbManager.nationWarTimesCost),
                        (int i) => { result = i; }
                    ));

                    if (result != 1)
                    {
                        continue;
                    }

                    StartCoroutine(dbManager.buyNationWar());

                    dbManager.nationWarStatus.nationWarTimes -= dbManager.nationWarTimesAmount;
                    dbManager.tribeInfo.soulGem -= dbManager.nationWarTimesCost;
                    yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, dbManager.nationWarTimesCost));
                }
                int tribeStart = station * 3 - 3;
                dbManager.currentNationWarSession = tribeStart;

                int originalWins = dbManager.nationWarStatus.wins;
                int[] win = new int[3];
                long[] opponentID = new long[3];
                for (int j = 0; j < 3; j++)
                {
                    // Each of the three fights is decided locally: a roll in [0, 1] below
                    // winRatio[j] gives 1, else -1; e.g. a ratio of 0.7 wins about seven times in
                    // ten.
                    win[j] = (Random.Range(0f, 1f) < nationWarSelectOpponentDialog.winRatio[j]) ? 1: -1;
                    dbManager.nationWarResults[j] = win[j];
                    opponentID[j] = dbManager.nationWarOpponentTribes[(tribeStart + j)].memberID;
                }
                // The server report runs without being awaited, while the times count rises
                // locally.
                StartCoroutine(dbManager.endNationWar(station, opponentID, selectedDinoIDs, win, true));
                dbManager.nationWarStatus.nationWarTimes++;

                nationWarSceneManager.handleNationWarResult();
                nationWarSelectOpponentDialog.hide();
                // The result dialog is awaited before the station's opponents are cleared.
                yield return StartCoroutine(nationWarAutoCombatResultDialog.open(station, selectedDinoIDs, win));
              

                // Nulling the three slots makes the next selectOpponent flow for this station
                // reload the list, since index station*3-3 is then null.
                for (int j = 0; j < 3; j++)
                {

                    dbManager.nationWarOpponentSummaries[tribeStart + j] = null;
                    dbManager.nationWarOpponentTribes[tribeStart + j] = null;
                    dbManager.nationWarOpponentGuildList[tribeStart + j] = null;
                }

                // The wins count from before the battle is compared, and the ranking reward runs
                // only if wins grew during the steps above.
                if (dbManager.nationWarStatus.wins > originalWins)
                {
                    yield return StartCoroutine(nationWarSceneManager.updateSelfRankingRewardWithUI(originalWins, dbManager.nationWarStatus.wins));
                }

                break;

            }
            else if (scouting.isOn() == true)
            {
                // The scouting entry is pushed with the active opponent index and opened by
                // endControlFlow through next.
                windowManager.Add("nationWarDialogs", NationWarDialogs.NationWarDialogEntry.scouting, nationWarSelectOpponentDialog.activatedID);
                next.turnOn();
                yield return StartCoroutine(cameraCtrl.fadeOut());
                cameraCtrl.snapTo = null;
                break;
            }
            else if (selectDino.isOn() == true)
            {
                // Counts the slots already filled, that is, those not -1.
                int selecteds = 0;
                foreach(int i in selectedDinoIDs)
                {
                    if (i != -1)
                    {
                        selecteds++;
                    }
                }

                int total = 0;
                foreach (DinoDynamicInfoObject d in dbManager.tribeInfo.dinos)
                {
                    // Only dinos with dinoZooID above 0 and discoverId below 0 are counted as
                    // available.
                    if(d.dinoZooID>0 && d.discoverId < 0)
                    {
                        total++;
                    }
                }

                // With nothing left to pick, e.g. 3 available and 3 selected gives 0, a message is
                // shown and polling continues.
                if((total - selecteds) < 1)
                {
                    yield return StartCoroutine(SystemDialog.confirmDialog(
                        dbManager.localeString("dialogs", "nationWar", "noDino")
                    ));
                    continue;
                }
                else
                {
                    // The same array is passed on, and activatedID becomes the slot index that
                    // selectDinoFlowControl fills.
                    windowManager.Add("nationWarDialogs", NationWarDialogs.NationWarDialogEntry.selectDino, station, selectedDinoIDs, nationWarSelectOpponentDialog.activatedID);
                    next.turnOn();
                }
                break;
            }
            else if(shop.isOn())
            {
                windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.shop);
                next.turnOn();
                break;
            }
            else if(exit.isOn())
            {
                break;
            }
            else if(back.isOn())
            {
                // back stays on so endControlFlow pops this entry and opens the previous one.
                back.turnOn();
                break;
            }
            else
            {
                yield return null;
                continue;
            }
        }
        // Every break in the loop reaches this close and endControlFlow.
        nationWarSelectOpponentDialog.close();
        endControlFlow();
    }

    IEnumerator scoutingDialogFlowControl(int activatedID)
    {
        // The camera x, boundary and wind are saved so they can be restored when scouting ends.
        float cameraX = cameraCtrl.transform.position.x;
        cameraCtrl.moveTo(new Vector2(0, cameraCtrl.transform.position.y), true);
        Rect curBoundary = new Rect(cameraCtrl.mouseBoundary);
        Wind curWind = cameraCtrl.wind;
        
        TribalManager scoutingTribe = null;

        // The opponent's tribe is built by an added TribeCreator, and the callback stores the
        // resulting manager.
        yield return StartCoroutine(
            gameObject.AddComponent<TribeCreator>().create(
                dbManager.nationWarOpponentTribes[activatedID],
                dbManager.nationWarOpponentGuildList[activatedID],
                TribeCreator.InstantiateOption.Scouting,
                dbManager.tribeInfo.photoID_Background,
                m => {
                    scoutingTribe = m;
                }
            )
        );

        // The camera is limited to the scouted tribe's area while scouting.
        cameraCtrl.mouseBoundary = scoutingTribe.tribalBoundary;

        // Unlike startControlFlow, this shows no filter and does not enable the collider; only
        // back is reset.
        flowControlInAction = true;
        back.reset();
        windowManager.hideNaviBars();
        nationWarScoutingDialog.open(activatedID);
        // Single-frame waits separate opening the dialog, moving the camera and fading in.
        yield return null;
        // The camera is placed 4.4 units right of the tribe's last house.
        cameraCtrl.moveTo(new Vector2(scoutingTribe.houseManager.getLastHousePosition().x + 3.4f + 1f, cameraCtrl.transform.position.y), true);
        yield return null;

        yield return StartCoroutine(cameraCtrl.fadeIn());

        // Only back ends scouting.
        while (true)
        {
            if(back.isOn())
            {
                back.turnOn();
                break;
            }
            yield return null;
        }

        // Teardown runs in reverse: fade out, show bars, close the dialog, restore the camera,
        // destroy the tribe, then hand over to endControlFlow.
        yield return StartCoroutine(cameraCtrl.fadeOut());
        windowManager.showNaviBars();
        nationWarScoutingDialog.close();
        cameraCtrl.moveTo(new Vector2(cameraX, cameraCtrl.transform.position.y), true);
        cameraCtrl.mouseBoundary = curBoundary;
        cameraCtrl.wind = curWind;

        scoutingTribe.destroy();

        // With back on, the scouting entry is popped and the dialog under it reopened while the
        // screen is still faded out.
        endControlFlow();

        yield return StartCoroutine(cameraCtrl.fadeIn());
    }

    /// <summary>
    /// Ends on exit or back; back pops this entry and reopens the previous one.
    /// </summary>
    IEnumerator nationWarWinBattleRewardDialogFlowControl()
    {
        startControlFlow();
        nationWarWinBattleRewardDlg.open(windowManager.animationTrigger.isOn());
        while (true)
        {
            if (exit.isOn() == true)
            {
                break;
            }
            else if (back.isOn() == true)
            {
                back.turnOn();
                break;
            }
            else
            {
                yield return null;
                continue;
            }
        }
        nationWarWinBattleRewardDlg.close();
        endControlFlow();
    }

    /// <summary>
    /// countryID is passed straight to the ranking dialog; ends on exit or back.
    /// </summary>
    IEnumerator nationWarRankingDialogFlowControl(int countryID)
    {
        startControlFlow();
        nationWarRankingDialog.open(windowManager.animationTrigger.isOn(), countryID);
        while (true)
        {
            if (exit.isOn() == true)
            {
                break;
            }
            else if (back.isOn() == true)
            {
                back.turnOn();
                break;
            }
            else
            {
                yield return null;
                continue;
            }
        }
        nationWarRankingDialog.close();
        endControlFlow();
    }

    IEnumerator nationWarInfoDialogFlowControl()
    {
        // Only exit ends this flow, so endControlFlow then clears the stack.
        startControlFlow();
        nationWarInfoDlg.open(windowManager.animationTrigger.isOn());
        while (true)
        {
            if (exit.isOn() == true)
            {
                break;
            }
            else
            {
                yield return null;
                continue;
            }
        }
        nationWarInfoDlg.close();
        endControlFlow();
    }

    /// <summary>
    /// The setup matches startControlFlow except that exit is left as it was.
    /// </summary>
    IEnumerator selectDinoFlowControl(int station, int[] selectedDino, int id)
    {
        back.reset();
        next.reset();
        flowControlInAction = true;
        collider2D.enabled = true;
        windowManager.hideNaviBars();
        cameraCtrl.showFilter(-5f);

        DinoFilter filter = DinoFilter.filterForBattle();
        // IDs already chosen in other slots go into the battle filter's tabuIDs.
        foreach(int i in selectedDino)
        {
            if(i!=-1)
            {
                filter.tabuIDs.Add(i);
            }
        }

        int result = -1;
        // A settings object is created if none exists so pvpMode can be set before the dialog
        // opens.
        if (dbManager.pvpSetInfoObject == null)
        {
            dbManager.pvpSetInfoObject = new PvPSetInfoObject();
        }
        dbManager.pvpSetInfoObject.pvpMode = PvpModeSet.nationWar;
        yield return StartCoroutine(dinoSelectDialog.open(windowManager.animationTrigger.isOn(), -1L, filter, (int x) => { result = x; }, null));
        // Pops the selectDino entry itself.
        windowManager.popLastDialog();

        // A positive result is the chosen dino ID: it fills slot id, the old selectOpponent entry
        // is popped and a fresh one with the updated array is pushed and reopened.
        if (result > 0) 
        {
            selectedDino[id] = result;
            windowManager.popLastDialog();
            windowManager.Add("nationWarDialogs", NationWarDialogEntry.selectOpponent, station, selectedDino);
            back.turnOn();
        }
        else if (result == -2)
        {
            back.turnOn();
        }
        else if (result == -5)
        {
            // The codes -5 to -10 push this selectDino entry back first, so closing the shop or
            // dino editor returns here, and then push the target dialog for next to open.
            windowManager.Add("nationWarDialogs", NationWarDialogEntry.selectDino, station, selectedDino, id);
            windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.shop);
            next.turnOn();
        }
        else if (result == -6)
        {
            windowManager.Add("nationWarDialogs", NationWarDialogEntry.selectDino, station, selectedDino, id);
            // The editor gets the first dino in the tribe list.
            windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.runeEdit, dbManager.tribeInfo.dinos[0]);
            next.turnOn();
        }
        else if (result == -7)
        {
            windowManager.Add("nationWarDialogs", NationWarDialogEntry.selectDino, station, selectedDino, id);
            windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.itemEdit, dbManager.tribeInfo.dinos[0]);
            next.turnOn();
        }
        else if (result == -8)
        {
            windowManager.Add("nationWarDialogs", NationWarDialogEntry.selectDino, station, selectedDino, id);
            windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.soulEquip, dbManager.tribeInfo.dinos[0]);
            next.turnOn();
        }
        else if (result == -10)
        {
            windowManager.Add("nationWarDialogs", NationWarDialogEntry.selectDino, station, selectedDino, id);
            windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.warriorEdit, dbManager.tribeInfo.dinos[0]);
            next.turnOn();
        }
        else
        {
            // Any other result empties the window stack.
            windowManager.clearStack();
        }
        flowControlInAction = false;
        collider2D.enabled = false;
        windowManager.showNaviBars();
        cameraCtrl.hideFilter();
        // Unlike endControlFlow, back only reopens the top entry here, because the entries were
        // already popped or pushed above.
        if (back.isOn() || next.isOn()) { windowManager.openLastDialog(); }
    }
}
