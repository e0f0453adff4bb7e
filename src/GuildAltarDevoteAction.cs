/*
 * Shows one dino's portrait, stars, name, level, soul level, rune and battle items, and waits for
 * the player to confirm or cancel devoting it. The open coroutine polls the result field once per
 * frame. The button handlers only write 0 or 1 into that field, and the coroutine decides when to
 * stop. When the player confirms a dino for which isEquipping is true, a yes/no warning runs
 * first, and a "no" sends the loop back to waiting. The chosen result goes to the status callback
 * just before the dialog hides.
 */
using UnityEngine;
using System.Collections;

public class GuildAltarDevoteAction : UIDialog
{
    DatabaseManager dbManager;

    public RuneDisplay runeDisplay;
    public BattleItemDisplay battleItemDisplay;
    public SpriteRenderer icon;
    public StarDisplay starDisplay;

    public TextMeshEx nameLabel;
    public UILabel lvLabel;
    public UILabel soulLvLabel;

    public UIButton devoteBtn;
    public UIButton cancelBtn;

    DinoDynamicInfoObject dinoInfo;
    /// <summary>
    /// -1 while waiting, 0 after cancel, 1 after confirm; open resets it to -1 on each call.
    /// </summary>
    int result;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        runeDisplay.initialize();
        battleItemDisplay.initialize();

        devoteBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "confirm"));
        cancelBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "cancel"));

        UIEventListener btn = devoteBtn.GetComponent<UIEventListener>();
        btn.OnTapDelegateList += onDevote;
        btn.OnPressEndDelegateList += onDevote;

        btn = cancelBtn.GetComponent<UIEventListener>();
        btn.OnTapDelegateList += onExit;
        btn.OnPressEndDelegateList += onExit;
        // The dialog starts hidden; open is what shows it.
        hide();
    }

    public IEnumerator open(bool animated, DinoDynamicInfoObject dinoInfo, System.Action<int> status)
    {
        this.dinoInfo = dinoInfo;
        updateInfo();
        show();

        // Reset after show so that a value left from an earlier open is not read on the first
        // iteration.
        result = -1;
        while (true)
        {
            if (result == 0) // cancel btn is pressed.
                break;
            if (result == 1) // devote btn is pressed.
            {
                int res = -1;
                if (dinoInfo.isEquipping()) // Warning dialog.
                {
                    // Waits for the warning to close; the callback stores the player's answer in
                    // res.
                    yield return StartCoroutine(SystemDialog.yesNoDialog(dbManager.localeString("dialogs", "altarDevote", "dinoEquippingSoul"), (int ok) => res = ok, string.Empty, string.Empty));
                    // A 0 answer discards the confirm and keeps the dialog waiting; any other
                    // answer leaves result at 1 and ends the loop.
                    if (res == 0)
                        result = -1;
                    else
                        break;
                }
                else // normal
                {
                    break;
                }
            }
            yield return null;
        }
        // The callback only ever receives 0 or 1, because the loop breaks on no other value.
        status(result);
        close();
    }

    public void updateInfo()
    {
        // The skin number is zero-padded to five digits, so skin 12 loads
        // "Dino/Icons/DinoInfo_No00012".
        icon.sprite = Resources.Load<Sprite>("Dino/Icons/DinoInfo_No" + dinoInfo.curSkin.ToString("00000"));

        DinoStaticInfoObject staticInfo = dbManager.dinoSettings[dinoInfo.staticDataID];
        // The second argument is the gap between the maximum star level and the dino's current
        // star level.
        starDisplay.show(staticInfo.starLevel, Dino.getMaxStarLevel(dinoInfo.staticDataID, dbManager) - staticInfo.starLevel);

        nameLabel.setText(dbManager.localeString("dinos", dinoInfo.staticDataID, "name"));

        int tribalLevel = dbManager.tribeInfo.tribalLevel;
        if (dinoInfo.curLevelCap < tribalLevel)
            tribalLevel = dinoInfo.curLevelCap;
        // At or above the static max level the label shows that max followed by "(MAX)". Otherwise
        // it shows level over current cap, so level 30 with cap 40 gives "LV:30/40".
        lvLabel.text = "LV:" + (dinoInfo.level >= staticInfo.maxLevel ? staticInfo.maxLevel + "(MAX)" : dinoInfo.level + "/" + dinoInfo.curLevelCap);

        // Takes the smaller of the soul level limit and the star level, then raises anything at or
        // below zero to 1. A limit of 5 with 3 stars gives 3, and a limit of 0 gives 1.
        int limitation = dinoInfo.getSoulLevelLimit() >= staticInfo.starLevel ? staticInfo.starLevel : dinoInfo.getSoulLevelLimit();
        limitation = limitation <= 0 ? 1 : limitation;
        soulLvLabel.text = "soul lv:" + dinoInfo.soulLevel + "/" + limitation;

        runeDisplay.show(dinoInfo.runeID);
        battleItemDisplay.show(dinoInfo.battleItems);
    }

    public void close()
    {
        hide();
    }

    public override void hide()
    {
        runeDisplay.hide();
        battleItemDisplay.hide();
        // The rune and battle item displays are hidden before the base hide runs.
        base.hide();
    }

    public void onDevote(GameObject go)
    {
        result = 1;
    }

    public void onExit(GameObject go)
    {
        result = 0;
    }
}
