/*
 * Dialog for picking which of the three opponents at a nation-war station to attack. open records
 * the station and the chosen dino per slot; show then fills the opponent slots, the remaining
 * attack count and the blessing panel. Update refreshes the blessing panel every frame while the
 * dialog is visible. Buttons mostly switch on triggers held by the parent NationWarDialogs; buying
 * a blessing runs a coroutine chain of confirmation dialog, purchase and local state update, after
 * which the win ratios are recalculated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NationWarSelectOpponentDialog : UIDialog {
    private DatabaseManager dbManager;
    private NationWarDialogs nationWarDialogs;

    /// <summary>
    /// Station number starting at 1; station s owns opponents at indices 3s-3 through 3s-1.
    /// </summary>
    private int station;

    public NationWarOpponentDisplay[] opponents;

    public TextMeshEx title;
    public UILabel nationWarTimes;
    public UILabel nationWarTimeHint;
    public UIButton refreshBtn;
    public UIButton okBtn;
    public UIButton autoBtn;

    public UIButton buyBlessingBtn;
    public TextMeshEx blessingLabel;
    public UIIcon blessingIcon;
    public UILabel blessingTime;

    /// <summary>
    /// Holds a slot number after selectDino but an absolute opponent index after scouting, and -1
    /// after open.
    /// </summary>
    public int activatedID;
    /// <summary>
    /// One dino id per opponent slot; values below 1 mean no dino is picked yet.
    /// </summary>
    public int[] selectedDinoIDs;
    /// <summary>
    /// Sized for three slots, matching the three opponents per station.
    /// </summary>
    public float[] winRatio = new float[3];

    public override void initialize() {
        dbManager = DatabaseManager.getRuntime();
        nationWarDialogs = transform.parent.GetComponent<NationWarDialogs>();

        UIEventListener ev;

        for (int i = 0; i < opponents.Length; i++)
            opponents[i].initialize();

        UILabel refreshLabel = refreshBtn.transform.Find("Label").GetComponent<UILabel>();
        UIIcon sg = refreshBtn.transform.Find("SoulStone_Small").GetComponent<UIIcon>();
        refreshLabel.text = dbManager.nationWarRefreshOpponentCost.ToString();
        // The refresh cost is set once at initialize and is not redrawn if the setting changes
        // later.
        UILabel.centerWithIcon(sg, refreshLabel, refreshBtn.transform.position + Vector3.back * 0.1f, 0.08f);

        nationWarTimeHint.GetComponent<TextMeshEx>().setText(string.Format(dbManager.localeString("dialogs", "PVP", "noPVPTimesNotification"), dbManager.nationWarTimesCost, dbManager.nationWarTimesAmount));

        buyBlessingBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "shop", "buy"));

        transform.Find("InfoBoard/RefreshHint").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "pvp", "opponentSelect", "refreshOpponent"));
        okBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "attack"));
        autoBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "nationWar", "autoCombat"));

        // ScoreLabel1..3 show nationWarScores entries 1 to 3; entry 0 is not read here.
        for (int i = 1; i < 4; ++i)
            transform.Find("InfoBoard/ScoreLabel" + i).GetComponent<UILabel>().text = dbManager.nationWarScores[i].ToString();

        ev = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        ev.OnTapDelegateList += nationWarDialogs.exit.turnOn;
        ev.OnPressEndDelegateList += nationWarDialogs.exit.turnOn;

        ev = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        ev.OnTapDelegateList += nationWarDialogs.back.turnOn;
        ev.OnPressEndDelegateList += nationWarDialogs.back.turnOn;

        ev = buyBlessingBtn.GetComponent<UIEventListener>();
        ev.OnTapDelegateList += purchaseBlessing;
        ev.OnPressEndDelegateList += purchaseBlessing;

        ev = refreshBtn.GetComponent<UIEventListener>();
        ev.OnTapDelegateList += nationWarDialogs.refresh.turnOn;
        ev.OnPressEndDelegateList += nationWarDialogs.refresh.turnOn;

        ev = okBtn.GetComponent<UIEventListener>();
        ev.OnTapDelegateList += nationWarDialogs.attack.turnOn;
        ev.OnPressEndDelegateList += nationWarDialogs.attack.turnOn;

        ev = autoBtn.GetComponent<UIEventListener>();
        ev.OnTapDelegateList += nationWarDialogs.autoAtk.turnOn;
        ev.OnPressEndDelegateList += nationWarDialogs.autoAtk.turnOn;

        hide();
    }

    private void Update() {
        // dbManager is null until initialize has run, so this also guards frames before setup.
        if (dbManager == null || isHiding())
            return;

        updateBlessing();
    }

    private void updateBlessing() {
        BlessingDynamicInfoObject blessingObject = dbManager.tribeInfo.blessings.Find(x => (dbManager.blessingSettings[x.id].type == DatabaseManager.BlessingEffect.dinoAtk));
        // An active dino-attack blessing hides the buy button and shows its name and remaining
        // time.
        if (blessingObject != null && blessingObject.endTime > DatabaseManager.now) {
            if (!buyBlessingBtn.isHiding())
                buyBlessingBtn.hide();
            if (blessingIcon.isHiding())
                blessingIcon.show();

            blessingLabel.setText(dbManager.localeString("blessings", blessingObject.id.ToString(), "name"));
            blessingTime.text = UILabel.getTimeLeftString(blessingObject.endTime - DatabaseManager.now);
        } else {
            if (buyBlessingBtn.isHiding())
                buyBlessingBtn.show();
            // A visible icon here means the blessing ended while the dialog was open, so the slots
            // are recalculated and shown again to drop the bonus from the win ratios.
            if (!blessingIcon.isHiding()) {
                blessingIcon.hide();
                updateInfo();
                for (int i = 0; i < opponents.Length; i++)
                    opponents[i].show();
            }

            // With no active blessing, the name of the offered rageOfTyrannosaurus3 blessing is
            // shown next to the buy button.
            blessingLabel.setText(dbManager.localeString("blessings", DatabaseManager.BlessingID.rageOfTyrannosaurus3.ToString(), "name"));
            blessingTime.text = string.Empty;
        }
    }

    private void updateInfo() {
        title.setText(dbManager.localeString("nationWar", "battlePoint", dbManager.nationWarSettings.mapID.ToString(), station.ToString()));

        // The remaining count is total minus used; 5 total with 2 used shows 3. When none are
        // left, the purchase hint replaces the counter.
        if (dbManager.nationWarStatus.nationWarTimes >= dbManager.totalNWTimes) {
            nationWarTimes.hide();
            nationWarTimeHint.show();
        } else {
            nationWarTimes.GetComponent<TextMeshEx>().setText(string.Format(dbManager.localeString("dialogs", "nationWar", "nationWarTimes"), (dbManager.totalNWTimes - dbManager.nationWarStatus.nationWarTimes)));
            nationWarTimes.show();
            nationWarTimeHint.hide();
        }

        int j;
        int opponentIndex;
        bool showButton = true;
        for (j = 0; j < opponents.Length; j++) {
            // Slot j maps to absolute index station*3-3+j: station 1 uses 0..2 and station 2 uses
            // 3..5.
            opponentIndex = station * 3 - 3 + j;
            opponents[j].setData(selectedDinoIDs[j], dbManager.nationWarOpponentSummaries[opponentIndex], dbManager.nationWarOpponentTribes[opponentIndex]);
            winRatio[j] = opponents[j].winRatio;
            if (selectedDinoIDs[j] < 1)
                showButton = false;
        }

        // Attack and auto-attack are enabled only when every slot has a dino picked.
        if (showButton) {
            enableLabeledButton(okBtn);
            enableLabeledButton(autoBtn);
        } else {
            disableLabeledButton(okBtn);
            disableLabeledButton(autoBtn);
        }
    }

    /// <summary>
    /// The station and dino ids must be set before show(), because show runs updateInfo, which
    /// indexes both.
    /// </summary>
    public void open(bool animated, int station, int[] selectedDinoIDs) {
        this.station = station;
        activatedID = -1;
        this.selectedDinoIDs = selectedDinoIDs;

        show();
        if (animated) {
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
    }

    public void close() {
        hide();
    }

    public override void show() {
        updateInfo();
        updateBlessing();
        base.show();
    }

    public override void hide() {
        nationWarTimes.hide();
        nationWarTimeHint.hide();
        buyBlessingBtn.hide();
        blessingIcon.hide();
        base.hide();
    }

    private void disableLabeledButton(UIButton btn) {
        btn.enabled = false;
        // Besides disabling the button, its label is greyed to half brightness so the state is
        // visible.
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.5f, 0.5f, 0.5f);
    }
    private void enableLabeledButton(UIButton btn) {
        btn.enabled = true;
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1, 1, 1);
    }

    /// <summary>
    /// Stores the raw slot number, which the dino-selection trigger then reads through activatedID.
    /// </summary>
    public void selectDino(int id) {
        activatedID = id;
        nationWarDialogs.selectDino.turnOn();
    }
    public void scouting(int id) {
        // Stores the absolute index that NationWarScoutingDialog.open expects.
        activatedID = station * 3 - 3 + id;
        nationWarDialogs.scouting.turnOn();
    }

    public void purchaseBlessing(GameObject go) {
        StartCoroutine(purchaseConfirm());
    }
    private IEnumerator purchaseConfirm() {
        BlessingStaticInfoObject data = dbManager.blessingSettings[DatabaseManager.BlessingID.rageOfTyrannosaurus3];
        int dialogResult = -1;
        // Without enough soul gems, a yes/no dialog is shown instead, and answering 1 opens the
        // shop.
        if (dbManager.tribeInfo.soulGem < data.cost) {
            yield return StartCoroutine(SystemDialog.yesNoDialog(
                    string.Format(dbManager.localeString("dialogs", "notEnoughSoulGem"), data.cost, dbManager.tribeInfo.soulGem),
                    delegate (int r) { dialogResult = r; }));

            if (dialogResult == 1)
                nationWarDialogs.shop.turnOn();
        } else {
            // Argument 0 is the literal text {0}, so a {0} placeholder survives this formatting
            // step while the blessing name is filled in.
            yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                string.Format(dbManager.localeString("dialogs", "confirmStartBlessing"), "{0}", dbManager.localeString("blessings", DatabaseManager.BlessingID.rageOfTyrannosaurus3.ToString(), "name")),
                data.cost,
                delegate (int r) { dialogResult = r; },
                dbManager.localeString("dialogs", "nationWar", "blessingHint")));

            // After a confirmed purchase, the slots are recalculated so the new bonus appears in
            // the win ratios.
            if (dialogResult == 1) {
                yield return StartCoroutine(purchaseBlessingAnim());
                updateInfo();
                for (int i = 0; i < opponents.Length; i++)
                    opponents[i].show();
            }
        }
    }
    private IEnumerator purchaseBlessingAnim() {
        SystemDialog.showConnectingSplash(0.1f);
        // The connecting splash covers the server request and is hidden once the request coroutine
        // finishes.
        yield return StartCoroutine(dbManager.buyBlessing(6));
        SystemDialog.hideConnectingSplash();

        BlessingStaticInfoObject data = dbManager.blessingSettings[DatabaseManager.BlessingID.rageOfTyrannosaurus3];
        // Local state is updated right after the request: the end time is now plus the blessing's
        // duration, the cost is deducted, and any blessing of the same type is replaced, so at
        // most one per type remains.
        long endTime = DatabaseManager.now + data.time;
        BlessingDynamicInfoObject newBlessing = new BlessingDynamicInfoObject(DatabaseManager.BlessingID.rageOfTyrannosaurus3, endTime);

        if (data.type == DatabaseManager.BlessingEffect.houseProfit)
            GameObject.Find("Managers").GetComponent<SLGHouseManager>().updateProfitSpeed();

        dbManager.tribeInfo.soulGem -= data.cost;
        dbManager.tribeInfo.blessings.RemoveAll(x => dbManager.blessingSettings[x.id].type == data.type);
        dbManager.tribeInfo.blessings.Add(newBlessing);

        yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, data.cost));
    }
}
