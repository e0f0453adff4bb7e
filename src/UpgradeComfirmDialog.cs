/*
 * Shows a confirmation dialog for upgrading a tower. It lists the current and next level, the HP
 * and DPS after the upgrade with their gains, and the tribal level needed. It also shows current
 * wood and stone and the discounted cost. initialize must run first to bind the buttons and set
 * the label texts. open is a coroutine: it fills the dialog, shows it and yields every frame until
 * confirm or cancel sets result, then passes 1 or 0 to the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UpgradeComfirmDialog : UIDialog {

    private DatabaseManager dbManager;

    public UILabel prvLv;
    public UILabel nxtLv;
    public UILabel hpGrow;
    public UILabel dpsGrow;
    public UILabel curWood;
    public UILabel curStone;
    public UILabel requiredWood;
    public UILabel requiredStone;
    public UILabel requireLv;

    public UIButton confirmBtn;
    public UIButton cancelBtn;

    private Tower tower;
    /// <summary>
    /// A value of -1 means no answer yet; confirm sets 1 and cancel sets 0.
    /// </summary>
    private int result=-1;


    public override void initialize() {
        dbManager = DatabaseManager.getRuntime();
        transform.Find("RequirementPanel/RequireLvLabel").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "house", "tribeLevel"));
        transform.Find("RequirementPanel/CostLabel").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "house", "levelupCost"));
        transform.Find("RequirementPanel/ResourceLabel").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "house", "currentResources"));
        confirmBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "confirm"));
        cancelBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "cancel"));

        UIEventListener eventCont = confirmBtn.GetComponent<UIEventListener>();
        // Each button listens for both tap and press end.
        eventCont.OnTapDelegateList += confirm;
        eventCont.OnPressEndDelegateList += confirm;

        eventCont = cancelBtn.GetComponent<UIEventListener>();
        eventCont.OnTapDelegateList += cancel;
        eventCont.OnPressEndDelegateList += cancel;

        hide();
    }

    public IEnumerator open(Tower tower, System.Action<int> res) {
        this.tower = tower;
        // Cleared on each open so that a previous answer does not end the wait at once.
        result = -1;
        updateInfo();
        show();
        while (result == -1) {
            yield return null;
        }
        res(result);
    }

    private void updateInfo() {
        HouseStaticInfoObject prvInfo = dbManager.houseSettings[tower.type][tower.level];
        HouseStaticInfoObject nxtInfo;
        // At the top level there is no next entry, so the current one is reused. Both levels then
        // match and the gains are zero, which hides the green suffix.
        if (dbManager.houseSettings[tower.type].ContainsKey(tower.level + 1)) {
            nxtInfo = dbManager.houseSettings[tower.type][tower.level + 1];
        }
        else {
            nxtInfo = prvInfo;
        }

        prvLv.text = "LV:" + prvInfo.level;
        nxtLv.text = "LV:" + nxtInfo.level;

        // Both levels are computed with the same defenders, tribe and guild, so the difference
        // comes only from the level settings.
        float prvHP = Tower.getMaxHP(tower.dynamicData.defendedAreaPeopleSequence, prvInfo, dbManager.tribeInfo, dbManager, dbManager.guildSummary);
        float nxtHP = Tower.getMaxHP(tower.dynamicData.defendedAreaPeopleSequence, nxtInfo, dbManager.tribeInfo,dbManager, dbManager.guildSummary);
        float prvDPS = Tower.getDPS(tower.dynamicData.defendedAreaPeopleSequence, prvInfo, dbManager.tribeInfo, dbManager,dbManager.guildSummary);
        float nxtDPS = Tower.getDPS(tower.dynamicData.defendedAreaPeopleSequence, nxtInfo, dbManager.tribeInfo,dbManager, dbManager.guildSummary);
        float addHPInfo = nxtHP - prvHP;
        float addDPSInfo = nxtDPS - prvDPS;
        string hpString = "<color=#bb0016ff>HP</color>:" + nxtHP;
        // A gain is shown only when positive, rounded to a whole number; the next-level total
        // itself is printed unformatted.
        if (addHPInfo > 0) {
            hpString += "<color=#30a930ff>(+" + addHPInfo.ToString("0") + ")</color>";
        }
        hpGrow.text = hpString;
        hpString = "<color=#ffc600ff>DPS</color>:" + nxtDPS;
        if (addDPSInfo > 0) {
            hpString += "<color=#30a930ff>(+" + addDPSInfo.ToString("0") + ")</color>";
        }
        dpsGrow.text = hpString;

        string nxtLvString = string.Empty;
        // The required level is white when met and red when not.
        if (dbManager.tribeInfo.tribalLevel >= nxtInfo.requiredTribalLv) {
            nxtLvString += "<color=#ffffffff>";
        }
        else {
            nxtLvString += "<color=#bb0016ff>";
        }
        nxtLvString += nxtInfo.requiredTribalLv.ToString() + "</color>";
        requireLv.text = nxtLvString;

        curWood.text = dbManager.tribeInfo.wood.ToString("0");
        curStone.text = dbManager.tribeInfo.stone.ToString("0");
        // The cost is reduced by the guild discount effect and rounded down. For example, 1000
        // wood with effect 0.15 gives 850, and 333 with 0.1 gives 299 from 299.7.
        int actualRequiredWood = Mathf.FloorToInt(nxtInfo.requiredWood * (1f - GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.UpgradeHouseDiscount, dbManager, dbManager.guildSummary).effect));
        int actualRequiredStone = Mathf.FloorToInt(nxtInfo.requiredStone * (1f - GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.UpgradeHouseDiscount, dbManager, dbManager.guildSummary).effect));
        requiredWood.text = actualRequiredWood.ToString("0");
        // The cost is red when the tribe has less than required, and in the currency's own color
        // otherwise.
        requiredWood.color = dbManager.tribeInfo.wood < actualRequiredWood ? new Color(0.73f, 0f, 0.08f) : dbManager.getCurrencyColor(DatabaseManager.ItemType.wood);
        requiredStone.text = actualRequiredStone.ToString("0");
        requiredStone.color = dbManager.tribeInfo.stone < actualRequiredStone ? new Color(0.73f, 0f, 0.08f) : dbManager.getCurrencyColor(DatabaseManager.ItemType.stone);

        // The confirm button's state depends only on the tribal level, not on wood or stone. Its
        // label is grayed when the button is disabled.
        if (dbManager.tribeInfo.tribalLevel >= nxtInfo.requiredTribalLv) {
            confirmBtn.enabled = true;
            confirmBtn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1f, 1f, 1f, 1f);
        } else {
            confirmBtn.enabled = false;
            confirmBtn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }
    }

    /// <summary>
    /// Setting result ends the wait loop in open.
    /// </summary>
    public void confirm(GameObject go) {
        result = 1;
        hide();
    }

    public void cancel(GameObject go) {
        result = 0;
        hide();
    }
}
