/*
 * Previews feeding tribute dinos into a target dino, showing before and after values of level, XP,
 * HP, DPS, soul level and soul XP side by side, along with a coin cost. open stores the target and
 * tribute IDs and calls show, which runs updateInfo: it sums experience from the tribute dinos,
 * asks Dino.gainExp for the projected result and fills both columns from it. The computed gains,
 * cost and projected dino are left in public fields. Buttons only forward to triggers on the
 * parent DinoDialogs, and initialize must run before open or show because both use the components
 * it looks up.
 */
using UnityEngine;
using System.Collections.Generic;

public class DinoLevelingDialog : UIDialog {
    
    DatabaseManager dbManager;
    DinoDialogs dinoDialogs;

    /// <summary>
    /// Fields ending in B fill the Before column and those ending in A fill the After column,
    /// matching the child paths looked up in initialize.
    /// </summary>
    TextMeshEx nameB;
    TextMeshEx nameA;
    UILabel lvB;
    UILabel lvA;
    UILabel xpB;
    UILabel xpA;
    HealthBar xpbarB;
    HealthBar xpbarA;
    HealthBar soulXpbarB;
    HealthBar soulXpbarA;
    UILabel hpB;
    UILabel hpA;
    UILabel dpsB;
    UILabel dpsA;
    UILabel soulLvB;
    UILabel soulLvA;
    UILabel soulXpB;
    UILabel soulXpA;
    UIButton confirmBtn;
    UIIcon coinIcon;
    UILabel costLabel;

    /// <summary>
    /// These references are not looked up in initialize, so they must already be assigned;
    /// updateInfo indexes tributeDinoIcons up to slot four, so it needs at least five entries.
    /// </summary>
    public SpriteRenderer targetDinoIcon;
    public SpriteRenderer[] tributeDinoIcons;
    public UIComponent tributeDinoHint;
    public DinoDynamicInfoObject targetDino;
    /// <summary>
    /// Projected state returned by Dino.gainExp, recomputed on every updateInfo.
    /// </summary>
    public DinoDynamicInfoObject alteredDino { get; private set; }
    /// <summary>
    /// After updateInfo this holds the summed experience of the tributes, or, when the projected
    /// level equals the current one, only the experience the target actually gained.
    /// </summary>
    public int expGain;
    public int soulExpGain;
    /// <summary>
    /// Twice the summed experience, worked out before expGain may be narrowed.
    /// </summary>
    public int cost;
    public List<int> tributeDinoIDs = new List<int>();

    /// <summary>
    /// Resolves every child by path; Transform.Find returns null for a missing path, so a renamed
    /// child makes the following GetComponent call throw. The final hide also needs tributeDinoHint
    /// to be assigned.
    /// </summary>
    public override void initialize() {
        dbManager = DatabaseManager.getRuntime();
        dinoDialogs = this.transform.parent.GetComponent<DinoDialogs>();

        nameB = this.transform.Find("MergeDinoInfo(Before)/Name").GetComponent<TextMeshEx>();
        nameA = this.transform.Find("MergeDinoInfo(After)/Name").GetComponent<TextMeshEx>();
        lvB = this.transform.Find("MergeDinoInfo(Before)/Level").GetComponent<UILabel >();
        lvA = this.transform.Find("MergeDinoInfo(After)/Level").GetComponent<UILabel >();
        xpB = this.transform.Find("MergeDinoInfo(Before)/XP").GetComponent<UILabel >();
        xpA = this.transform.Find("MergeDinoInfo(After)/XP").GetComponent<UILabel >();
        hpB = this.transform.Find("MergeDinoInfo(Before)/HP").GetComponent<UILabel >();
        hpA = this.transform.Find("MergeDinoInfo(After)/HP").GetComponent<UILabel >();
        dpsB = this.transform.Find("MergeDinoInfo(Before)/DPS").GetComponent<UILabel >();
        dpsA = this.transform.Find("MergeDinoInfo(After)/DPS").GetComponent<UILabel >();
        soulLvB = this.transform.Find("MergeDinoInfo(Before)/SoulLevel").GetComponent<UILabel>();
        soulLvA = this.transform.Find("MergeDinoInfo(After)/SoulLevel").GetComponent<UILabel>();
        soulXpB = this.transform.Find("MergeDinoInfo(Before)/SoulXP").GetComponent<UILabel>();
        soulXpA = this.transform.Find("MergeDinoInfo(After)/SoulXP").GetComponent<UILabel>();
        confirmBtn = this.transform.Find("ConfirmButton").GetComponent<UIButton>();
        coinIcon = this.transform.Find("ConfirmButton/Coin").GetComponent<UIIcon>();
        costLabel = this.transform.Find("ConfirmButton/Label").GetComponent<UILabel>();

        xpbarB = this.transform.Find("MergeDinoInfo(Before)/XPBar").GetComponent<HealthBar>();
        // Each bar is initialized with 1; every later setHPimmed call passes a ratio or a fixed 0
        // or 1.
        xpbarB.initialize(1f);
        xpbarA = this.transform.Find("MergeDinoInfo(After)/XPBar").GetComponent<HealthBar>();
        xpbarA.initialize(1f);
        soulXpbarB = this.transform.Find("MergeDinoInfo(Before)/SoulXPBar").GetComponent<HealthBar>();
        soulXpbarB.initialize(1f);
        soulXpbarA = this.transform.Find("MergeDinoInfo(After)/SoulXPBar").GetComponent<HealthBar>();
        soulXpbarA.initialize(1f);

        this.transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "leveling", "title"));
        this.transform.Find("TributeDinoArea/ChooseDinoHint/Hint1").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "leveling", "hint1"));
        this.transform.Find("TributeDinoArea/ChooseDinoHint/Hint2").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "leveling", "hint2"));

        UIEventListener uiev;
        uiev = this.transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        // Tap and press-end both fire the same trigger; the dialog does not close or confirm
        // anything itself and leaves that to DinoDialogs.
        uiev.OnTapDelegateList += dinoDialogs.exit.turnOn;
        uiev.OnPressEndDelegateList += dinoDialogs.exit.turnOn;
        uiev = this.transform.Find("ButtonBack").GetComponent<UIEventListener>();
        uiev.OnTapDelegateList += dinoDialogs.back.turnOn;
        uiev.OnPressEndDelegateList += dinoDialogs.back.turnOn;
        uiev = this.transform.Find("TributeDinoArea").GetComponent<UIEventListener>();
        uiev.OnTapDelegateList += dinoDialogs.selectTributeDino.turnOn;
		uiev.OnPressEndDelegateList += dinoDialogs.selectTributeDino.turnOn;

        uiev = confirmBtn.GetComponent<UIEventListener>();
        uiev.OnTapDelegateList += dinoDialogs.confirmLeveling.turnOn;
        uiev.OnPressEndDelegateList += dinoDialogs.confirmLeveling.turnOn;


        this.hide();
    }

    /// <summary>
    /// Clears the old tribute list before copying the new IDs, so earlier selections do not pile
    /// up. targetDino is set before show because show runs updateInfo, which reads it at once.
    /// </summary>
    public void open(bool animated, DinoDynamicInfoObject targetDino, int[] tributeDinoIDs) {
        this.targetDino = targetDino;
        this.tributeDinoIDs.Clear();
        this.tributeDinoIDs.AddRange(tributeDinoIDs);
        this.show();

        if(animated) {
            this.gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(this.gameObject, "SE_Fuse", 0.5f);
        }
    }
    /// <summary>
    /// Fills the Before column from targetDino, sums the tributes' gains, projects the result into
    /// alteredDino, fills the After column, and then lays out the icons, the hint and the cost
    /// button.
    /// </summary>
    public void updateInfo() {

        DinoStaticInfoObject soB = dbManager.dinoSettings[targetDino.staticDataID];
        int expB = Dino.getMaxExp(targetDino, soB);
        int hpB = Dino.getMaxHP(targetDino, soB, dbManager, dbManager.tribeInfo, dbManager.guildSummary);
        int dpsB = Dino.getAtk(targetDino, soB, dbManager, dbManager.tribeInfo, dbManager.guildSummary);
        int maxStarLevel = Dino.getMaxStarLevel(targetDino.staticDataID, dbManager);
        // The effective cap is the lower of the tribe level and the dino's own cap; for example,
        // tribal level 30 and curLevelCap 20 give 20.
        int levelCap = dbManager.tribeInfo.tribalLevel;
        if(targetDino.curLevelCap < levelCap) {
            levelCap = targetDino.curLevelCap;
        }

        nameB.setText(dbManager.localeString("dinos", soB.id, "name"));
        lvB.text = "LV:" + targetDino.level;
        // MAX is checked before the cap, so a dino at its maximum level shows a full bar even when
        // it is also at the cap, while LOCKED shows an empty bar.
        if(targetDino.level >= soB.maxLevel) {
            xpB.text = "XP:MAX";
            xpbarB.setHPimmed(1f);
        } else if(targetDino.level >= levelCap) {
            xpB.text = "XP:LOCKED";
            xpbarB.setHPimmed(0f);
        } else {
            xpB.text = "XP:" + targetDino.exp.ToString() + "/" + expB.ToString();
            xpbarB.setHPimmed((float)targetDino.exp / (float)expB);
        }
        this.hpB.text = "HP:" + hpB;
        this.dpsB.text = "DPS:" + dpsB;
        soulLvB.text = "S.lv:" + targetDino.soulLevel;
        // Reaching the maximum star level shows MAX. A soul level above its limit, or soul
        // experience at its limit, shows LOCKED. Both cases draw a full bar.
        if(targetDino.soulLevel >= maxStarLevel) {
            soulXpB.text = "S.XP:MAX";
            soulXpbarB.setHPimmed(1);
        } else if(targetDino.soulLevel > targetDino.getSoulLevelLimit()) {
            soulXpB.text = "S.XP:LOCKED";
            soulXpbarB.setHPimmed(1);
        } else if(targetDino.soulExp >= targetDino.getSoulExpLimit()) {
            soulXpB.text = "S.XP:LOCKED";
            soulXpbarB.setHPimmed(1);
        } else {
            soulXpB.text = "S.XP:" + targetDino.soulExp + "/" + targetDino.getSoulExpLimit();
            soulXpbarB.setHPimmed((float)targetDino.soulExp / (float)targetDino.getSoulExpLimit());
        }


        expGain = 0;
        soulExpGain = 0;
        int i;
        DinoDynamicInfoObject tributeDinoInfo;
        // Tribute IDs not found in the tribe are skipped. The lambda reads i when Find runs, which
        // happens during the same iteration. Each tribute in the target's evolution group, or with
        // staticDataID 999, adds a flat 1000 soul experience; for example, three tributes of which
        // two qualify give 2000.
        for(i = 0; i < tributeDinoIDs.Count; i++) {
            tributeDinoInfo = dbManager.tribeInfo.dinos.Find(x => { return x.id == tributeDinoIDs[i]; });
            if(tributeDinoInfo != null) {
                expGain += Dino.getProvidedExp(tributeDinoInfo, dbManager);
                if(Dino.isSameEvoGroup(soB.id, tributeDinoInfo.staticDataID, dbManager) || (tributeDinoInfo.staticDataID == 999)) {
                    soulExpGain += 1000;
                }
            }
        }

        // Example: tributes providing 150 experience cost 300 coins, and the cost stays 300 even
        // if expGain is narrowed below.
        cost = expGain * 2;

        alteredDino = Dino.gainExp(targetDino, soB, dbManager, expGain, soulExpGain);
        // Without a level-up, expGain becomes the experience actually added: current exp 40
        // projected to 90 gives 50. With a level-up the summed value is kept.
        if(alteredDino.level == targetDino.level) {
            expGain = alteredDino.exp - targetDino.exp;
        }

        int expA = Dino.getMaxExp(alteredDino, dbManager.dinoSettings[alteredDino.staticDataID]);
        int hpA = Dino.getMaxHP(alteredDino, soB, dbManager, dbManager.tribeInfo, dbManager.guildSummary);
        int dpsA = Dino.getAtk(alteredDino, soB, dbManager, dbManager.tribeInfo, dbManager.guildSummary);

        nameA.setText(dbManager.localeString("dinos", soB.id, "name"));
        // A green (+n) suffix appears only on an increase: level 10 projected to 12 reads
        // LV:12(+2). HP, DPS and soul level below follow the same rule against their Before
        // values.
        lvA.text = "LV:" + alteredDino.level + (alteredDino.level > targetDino.level ? "<color=#30a930ff>(+" + (alteredDino.level - targetDino.level) + ")</color>" : string.Empty);
        if(alteredDino.level >= soB.maxLevel) {
            xpA.text = "XP:MAX";
            xpbarA.setHPimmed(1);
        } else if(alteredDino.level >= levelCap) {
            xpA.text = "XP:LOCKED";
            xpbarA.setHPimmed(0f);
        } else {
            xpA.text = "XP:" + alteredDino.exp.ToString() + "/" + expA.ToString();
            xpbarA.setHPimmed((float)alteredDino.exp / (float)expA);
        }
        this.hpA.text = "HP:" + hpA + (hpA > hpB ? "<color=#30a930ff>(+" + (hpA - hpB) + ")</color>" : string.Empty);
        this.dpsA.text = "DPS:" + dpsA + (dpsA > dpsB ? "<color=#30a930ff>(+" + (dpsA - dpsB) + ")</color>" : string.Empty);
        soulLvA.text = "S.lv:" + alteredDino.soulLevel + (alteredDino.soulLevel > targetDino.soulLevel ? "<color=#30a930ff>(+" + (alteredDino.soulLevel - targetDino.soulLevel) + ")</color>" : string.Empty);
        if(alteredDino.soulLevel >= maxStarLevel) {
            soulXpA.text = "S.XP:(MAX)";
            soulXpbarA.setHPimmed(1);
        } else if(alteredDino.soulLevel > alteredDino.getSoulLevelLimit()) {
            soulXpA.text = "S.XP:LOCKED";
            soulXpbarA.setHPimmed(1);
        } else if(alteredDino.soulExp >= alteredDino.getSoulExpLimit()) {
            soulXpA.text = "S.XP:LOCKED";
            soulXpbarA.setHPimmed(1);
        } else {
            soulXpA.text = "S.XP:" + alteredDino.soulExp + "/" + alteredDino.getSoulExpLimit();
            soulXpbarA.setHPimmed((float)alteredDino.soulExp / (float)alteredDino.getSoulExpLimit());
        }

        // Icon paths pad curSkin to five digits: skin 42 loads DinoPick_No00042.
        targetDinoIcon.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + targetDino.curSkin.ToString("00000"));
        for(i = 0; i < tributeDinoIDs.Count; i++) {
            // Like the loop above, a tribute ID that is no longer in the tribe is tolerated; its
            // slot is left without an icon.
            tributeDinoInfo = dbManager.tribeInfo.dinos.Find(x => { return x.id == tributeDinoIDs[i]; });
            tributeDinoIcons[i].sprite = tributeDinoInfo == null ? null : Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + tributeDinoInfo.curSkin.ToString("00000"));
        }

        // Slots past the last tribute are cleared and the hint moves onto the first empty one: two
        // tributes clear slots 2 to 4 and place the hint on slot 2. With five tributes the hint is
        // hidden.
        if(tributeDinoIDs.Count < 5) {
            for(i = tributeDinoIDs.Count; i < 5; i++) {
                tributeDinoIcons[i].sprite = null;
            }
            tributeDinoHint.transform.localPosition = tributeDinoIcons[tributeDinoIDs.Count].transform.localPosition;
            tributeDinoHint.show();
        } else {
            tributeDinoHint.hide();
        }
        costLabel.text = this.cost.ToString();
        // The coin sits 0.16 units left of the label's rendered left edge, at the label's height
        // and depth, so it follows the width of the cost text set just above.
        this.coinIcon.transform.position = new Vector3(costLabel.renderer.bounds.min.x - 0.16f, this.costLabel.transform.position.y, this.costLabel.transform.position.z);
        // With no tributes the confirm button is disabled and the cost and coin are drawn at 0.75
        // alpha.
        if(tributeDinoIDs.Count == 0) {
            confirmBtn.enabled = false;
            costLabel.color = new Color(1f, 0.78f, 0f, 0.75f);
            (coinIcon.renderer as SpriteRenderer).color = new Color(1f, 1f, 1f, 0.75f);
        } else {
            confirmBtn.enabled = true;
            costLabel.color = new Color(1f, 0.78f, 0f, 1f);
            (coinIcon.renderer as SpriteRenderer).color = new Color(1f, 1f, 1f, 1f);
        }
    }
    public void close() {
        this.hide();
    }
    /// <summary>
    /// updateInfo runs before the bars and the dialog become visible, so targetDino must be set
    /// before any call to show.
    /// </summary>
    public override void show() {
        this.updateInfo();
        xpbarB.show();
        xpbarA.show();
        soulXpbarB.show();
        soulXpbarA.show();
        base.show();
    }
    /// <summary>
    /// The tribute hint is hidden here too, because only updateInfo shows it again.
    /// </summary>
    public override void hide() {
        xpbarB.hide();
        xpbarA.hide();
        soulXpbarB.hide();
        soulXpbarA.hide();
        tributeDinoHint.hide();
        base.hide();
    }
}
