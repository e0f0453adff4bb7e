/*
 * Shows one nation-war opponent slot: the opponent's level, country marks, portrait and name, plus
 * the attacking dino's icon and its estimated win chance. The owning dialog calls initialize once,
 * then setData, then show; setData computes winRatio and blessingBonus, and show repaints every
 * widget from those fields. Taps on the slot's two buttons are forwarded to the parent
 * NationWarSelectOpponentDialog.
 */
using System;
using UnityEngine;


public class NationWarOpponentDisplay : UIIcon {
    private DatabaseManager dbManager;
    private NationWarSelectOpponentDialog selectOpponentDialog;

    public SpriteRenderer attackDinoIcon;
    public TextMeshEx winRatioLabel;
    public UILabel winRatioBonusLabel;
    public UIIcon fbPlayerIcon;
    public UIIcon nonFbPlayerIcon;
    public SpriteRenderer countryMark;
    public UILabel levelLabel;
    public SpriteRenderer realCountryMark;
    public TextMeshEx playerName;

    private PvPSetInfoObject opponent;
    private TribalInfoObject opponentTribe;
    /// <summary>
    /// -1, or any value up to 0, means no dino is picked: the win ratio becomes 0 and the label
    /// shows "--".
    /// </summary>
    private int selectedDinoID = -1;
    /// <summary>
    /// Fraction added to the win chance by an active dino-attack blessing, or 0 when none is
    /// running.
    /// </summary>
    private float blessingBonus;
    /// <summary>
    /// Read by the parent dialog after setData to fill its own winRatio array.
    /// </summary>
    public float winRatio;

    /// <summary>
    /// The parent dialog is taken from this object's transform parent, so the slot must sit
    /// directly under that dialog.
    /// </summary>
    public void initialize() {
        dbManager = DatabaseManager.getRuntime();
        selectOpponentDialog = transform.parent.GetComponent<NationWarSelectOpponentDialog>();
        transform.Find("SelectDinoHint").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "nationWar", "selectDino"));
        transform.Find("Scouting/Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "scouting"));

        UIEventListener ev;

        ev = transform.Find("SelectDinoHint").GetComponent<UIEventListener>();
        ev.OnTapDelegateList += selectDino;
        ev.OnPressEndDelegateList += selectDino;

        ev = transform.Find("Scouting").GetComponent<UIEventListener>();
        ev.OnTapDelegateList += scouting;
        ev.OnPressEndDelegateList += scouting;
        // Starts hidden; show() later runs updateInfo with data supplied by setData.
        hide();
    }

    public void setData(int selectedDinoID, PvPSetInfoObject opponent, TribalInfoObject opponentTribe) {
        this.selectedDinoID = selectedDinoID;
        this.opponent = opponent;
        this.opponentTribe = opponentTribe;

        // Only the first blessing whose type is dinoAtk is checked, and an expired one counts as
        // no bonus.
        BlessingDynamicInfoObject blessingObject = dbManager.tribeInfo.blessings.Find(x => (dbManager.blessingSettings[x.id].type == DatabaseManager.BlessingEffect.dinoAtk));
        if (blessingObject != null && blessingObject.endTime > DatabaseManager.now)
            blessingBonus = TribalInfoObject.getBlessingParameter(dbManager.tribeInfo,
                dbManager,
                DatabaseManager.BlessingEffect.dinoAtk,
                1);
        else
            blessingBonus = 0;

        if (selectedDinoID > 0) {
            DinoDynamicInfoObject selectedDino = dbManager.tribeInfo.dinos.Find(x => x.id == selectedDinoID);
            // Starts at 80%, adds 2% per level the dino is above the opponent tribe (or subtracts
            // 2% per level below), adds the blessing, then clamps to 0..1. Dino level 30 against
            // tribe level 25 with no blessing gives 0.8 + 0.1 = 0.9. Dino level 10 against tribe
            // level 60 gives -0.2, clamped to 0.
            winRatio = Mathf.Clamp01(0.8f + 0.02f * (selectedDino.level - opponentTribe.tribalLevel) + blessingBonus);
        } else {
            winRatio = 0;
        }
    }

    /// <summary>
    /// Reads only the fields set by setData, so it shows stale values unless setData ran first.
    /// </summary>
    private void updateInfo() {
        if (opponent == null && opponentTribe == null) {
            return;
        }

        if (selectedDinoID > 0) {
            DinoDynamicInfoObject selectedDino = dbManager.tribeInfo.dinos.Find(x => x.id == selectedDinoID);
            attackDinoIcon.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + selectedDino.curSkin.ToString("00000"));
            // Floors the percentage, so 0.899 is shown as 89%.
            winRatioLabel.setText(string.Format(dbManager.localeString("dialogs", "nationWar", "winRatio"), (Mathf.FloorToInt(winRatio * 100).ToString() + "%")));
        } else {
            attackDinoIcon.sprite = null;
            winRatioLabel.setText(string.Format(dbManager.localeString("dialogs", "nationWar", "winRatio"), "--"));
        }

        if (blessingBonus > 0)
            winRatioBonusLabel.text = "(+" + Mathf.FloorToInt(blessingBonus * 100) + "%)";
        else
            winRatioBonusLabel.text = string.Empty;

        countryMark.sprite = Resources.Load<Sprite>("Totem/Textures/CountryMark_" + opponentTribe.country.ToString());
        levelLabel.text = opponentTribe.tribalLevel.ToString();

        // Resources.Load returns null for a missing asset, so unknown country names fall back to
        // the Secret texture.
        realCountryMark.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/" + opponent.memberCountryName);
        if (realCountryMark.sprite == null)
            realCountryMark.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/Secret");

        // An image string holding an https URL is fetched asynchronously, and the callback sets
        // the sprite when it arrives. Any other value uses the tribe's totem texture, whose id is
        // padded to three digits.
        if (opponent.img.Contains("https://")) {
            dbManager.socialHub.getFBimage(opponent.img, x => fbPlayerIcon.GetComponent<SpriteRenderer>().sprite = x);
            fbPlayerIcon.show();
            nonFbPlayerIcon.hide();
        } else {
            nonFbPlayerIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Totem/Textures/TotemTop_" + opponentTribe.photoID_Totem.ToString("000"));
            fbPlayerIcon.hide();
            nonFbPlayerIcon.show();
        }

        playerName.setText(opponent.memberName);
    }

    public override void show() {
        updateInfo();
        base.show();
    }

    /// <summary>
    /// Both portrait icons are hidden explicitly, so neither one stays visible when the slot is
    /// shown again with the other kind of portrait.
    /// </summary>
    public override void hide() {
        fbPlayerIcon.hide();
        nonFbPlayerIcon.hide();
        base.hide();
    }

    /// <summary>
    /// Passes id on to the dialog, which stores it as activatedID and opens dino selection.
    /// </summary>
    public void selectDino(GameObject go) {
        selectOpponentDialog.selectDino(id);
    }
    /// <summary>
    /// The dialog turns id into an absolute opponent index using its current station.
    /// </summary>
    public void scouting(GameObject go) {
        selectOpponentDialog.scouting(id);
    }
}
