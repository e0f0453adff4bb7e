/*
 * A dialog that displays one PVP dino's stats, abilities, soul level, stars, rune, blessing and
 * dino-soul set bonus. initialize prepares the child displays and labels. open is a coroutine: it
 * stores the dino, tribe and guild data, shows the dialog, then checks every frame until the ok
 * trigger is on, closing the blessing bubble on any mouse release meanwhile. show runs updateInfo,
 * which derives HP, attack, DPS, the soul level cap and the set description from the stored
 * objects, then sizes the scroll content to fit the text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PVPDinoInfoDialog : UIDialog
{
    private DatabaseManager dbManager;

    [Header("---- Dino Info ------------------------------------")]
    public SpriteRenderer icon;
    public TextMeshEx dinoName;
    public SpriteRenderer elementRenderer;
    public SpriteRenderer genderRenderer;
    public UILabel idLabel;
    public UILabel lv;
    public UILabel dps;
    public UILabel hp;
    public TextMeshEx soulLv;
    public PVPDinoAbilityDesc dinoAbilityDesc;
    public StarDisplay starDisplay;
    public RuneDisplay runeDisplay;
    public SpriteRenderer blessingIcon;
    public UIIcon blessingBubble;
    public TextMeshEx blessingInfo;
    public UIIcon dinoInZooIcon;

    public TextMeshEx passiveAbilityLabel;
    public TextMeshEx abilityLabel;
    public TextMeshEx soldierLabel1;
    public TextMeshEx soldierLabel2;

    public PVPReplayDinoSoulDisplay dinoSoulDisplay;

    public UIScrollField setField;
    public UIContent setContent;
    public TextMeshEx setDescLabel;

    [Header("---- Guild Info -----------------------------------")]
    public PVPReplayGuildInfoDisplay offensivePlayerGuildInfoDisplay;
    public PVPReplayGuildInfoDisplay defensePlayerGuildInfoDisplay;

    [Header("---- Resources --------------------------------")]
    public Sprite[] elementSprites;
    public Sprite maleSprite;
    public Sprite femaleSprite;

    private DinoDynamicInfoObject dinoInfo;
    private TribalInfoObject tribeInfo;
    private GuildSummaryInfoObject guildSummaryInfo;

    /// <summary>
    /// Reset at the start of open. It must be turned on from outside to end the coroutine and hide
    /// the dialog.
    /// </summary>
    public CoroutineUtility.Trigger ok = new CoroutineUtility.Trigger();

    /// <summary>
    /// Set only by showBlessingInfo; open's loop clears it on the next release.
    /// </summary>
    private bool isShowingBubble;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        dinoAbilityDesc.initialize();
        runeDisplay.initialize();
        dinoSoulDisplay.initialize();
        passiveAbilityLabel.setText(dbManager.localeString("dialogs", "dinoInfo", "passiveAbilityLabel"));
        abilityLabel.setText(dbManager.localeString("dialogs", "dinoInfo", "abilityLabel"));
        soldierLabel1.setText(dbManager.localeString("dialogs", "dinoInfo", "soldierLabel"));
        soldierLabel2.setText(dbManager.localeString("dialogs", "dinoInfo", "soldierLabel"));

        UIEventListener eventListener;

        eventListener = blessingIcon.gameObject.GetComponent<UIEventListener>();
        eventListener.OnTouchStartDelegateList += showBlessingInfo;

        // Starts hidden. The overridden hide also hides every child display, so all of them must
        // be assigned.
        hide();
    }

    public IEnumerator open(DinoDynamicInfoObject dinoInfo,
        TribalInfoObject tribeInfo, GuildSummaryInfoObject guildSummaryInfo)
    {
        // Cleared before showing, so a trigger left on by an earlier open does not close this one
        // at once.
        ok.reset();

        this.dinoInfo = dinoInfo;
        this.tribeInfo = tribeInfo;
        this.guildSummaryInfo = guildSummaryInfo;
        // show calls updateInfo, so the three fields must be stored before this call.
        show();

        while (true)
        {
            if (isShowingBubble && Input.GetMouseButtonUp(0))
            {
                blessingBubble.hide();
                isShowingBubble = false;
            }
            
            if (ok.isOn())
            {
                break;
            }

            // Yields one frame per pass. The mouse check runs before the ok check in each frame.
            yield return null;
        }

        hide();
    }

    public void updateInfo()
    {
        DinoStaticInfoObject staticInfo = dbManager.dinoSettings[dinoInfo.staticDataID];
        // The final HP and attack come from Dino helpers that combine the dynamic, static, tribe
        // and guild data.
        int useMaxHp = Dino.getMaxHP(dinoInfo, staticInfo, dbManager, tribeInfo, guildSummaryInfo);
        int useAtk = Dino.getAtk(dinoInfo, staticInfo, dbManager, tribeInfo, guildSummaryInfo);

        // The skin number is padded to five digits; for example, skin 12 loads
        // Dino/Icons/DinoInfo_No00012.
        icon.sprite = Resources.Load<Sprite>("Dino/Icons/DinoInfo_No" + dinoInfo.curSkin.ToString("00000"));
        dinoName.setText(dbManager.localeString("dinos", staticInfo.id, "name"));
        // elementSprites is indexed by the element's integer value, so its order must match the
        // Element enum.
        elementRenderer.sprite = elementSprites[(int)dinoInfo.element];
        // Gender 1 picks the male sprite; any other value shows the female one.
        genderRenderer.sprite = dinoInfo.gender == 1 ? maleSprite : femaleSprite;
        idLabel.text = "NO." + dinoInfo.staticDataID.ToString("000");
        lv.text = "LV:" + dinoInfo.level.ToString();

        float atkSPD_ = 0;

        if (staticInfo.atkSpeed != 0)
        {
            // DPS is attack divided by attack speed; for example, 300 attack at speed 2 shows
            // DPS:150. A speed of zero leaves it at 0.
            atkSPD_ = useAtk / staticInfo.atkSpeed;
        }

        dps.text = "DPS:" + atkSPD_.ToString("0.#");
        hp.text = "HP:" + useMaxHp.ToString();

        // The shown cap is the smaller of the soul level limit and the current level cap, raised
        // to 1 if it is not positive. For example, limit 4 and cap 3 show soulLevel/3.
        int tmpSoulLevel = dinoInfo.getSoulLevelLimit() >= dinoInfo.curLevelCap
            ? dinoInfo.curLevelCap : dinoInfo.getSoulLevelLimit();
        tmpSoulLevel = (tmpSoulLevel <= 0) ? 1 : tmpSoulLevel;
        // A soul level of 6 or above shows (MAX) instead of the cap.
        soulLv.setText(dbManager.localeString("dialogs", "soulLevel") + ":" +
            dinoInfo.soulLevel.ToString() +
            (dinoInfo.soulLevel >= 6 ? "(MAX)" :
            ("/" + tmpSoulLevel.ToString())));

        dinoAbilityDesc.setDino(dinoInfo, tribeInfo);

        // Passes the current star count and the stars still left up to the maximum for this static
        // id.
        starDisplay.show(staticInfo.starLevel, Dino.getMaxStarLevel(staticInfo.id, dbManager) - staticInfo.starLevel);
        runeDisplay.show(dinoInfo.runeID);

        if (dinoInfo.dinoZooID > 0)
            dinoInZooIcon.show();
        else
            dinoInZooIcon.hide();

        // Only the first tribe blessing whose setting type is dinoAtk is shown. Every blessing id
        // in the tribe must have an entry in blessingSettings for this lookup.
        BlessingDynamicInfoObject blessing = tribeInfo.blessings.Find(
            x => dbManager.blessingSettings[x.id].type == DatabaseManager.BlessingEffect.dinoAtk);

        if(blessing != null)
        {
            DatabaseManager.BlessingEffect effectType =
                dbManager.blessingSettings[blessing.id].type;
            // The effect type's integer value is padded to two digits to form the icon name.
            blessingIcon.sprite = Resources.Load<Sprite>("UI/HouseDialog/Textures/blessing_" + ((int)effectType).ToString("00"));
            blessingInfo.setText(dbManager.localeString("blessings", blessing.id.ToString(), "name"));
        }
        else
        {
            // A null sprite also makes showBlessingInfo ignore taps.
            blessingIcon.sprite = null;
        }

        // dino soul show
        dinoSoulDisplay.show(dinoInfo.equipDinoIds, SoulEquipDialog.FilterType.dino,
            PVPGameManager.getRuntime().pvpOffensiveInfoTribalInfo);

        // combined dino ability description here
        List<int> tmpDinoIds = new List<int>();
        // Reads exactly three equipped soul slots. A value of zero or below means an empty slot;
        // each filled id is mapped to its static data id through the tribe's dinos.
        for (int i = 0; i < 3; i++)
        {
            if (dinoInfo.equipDinoIds[i] > 0)
            {
                tmpDinoIds.Add(tribeInfo.dinos.Find(x => x.id == dinoInfo.equipDinoIds[i]).staticDataID);
            }
        }
        // A null result means the equipped static ids form no set, and the description is cleared.
        DinoSetInfoObject setInfoObject = DatabaseManager.getDinoSetInfoObject(tmpDinoIds);
        if (setInfoObject != null)
        {
            // All three slots go into the average, since avgSoulLv always divides by 3.
            int avgDinoSoulLevel = avgSoulLv(new int[3] { dinoInfo.equipDinoIds[0], dinoInfo.equipDinoIds[1], dinoInfo.equipDinoIds[2] });
            // The colored prefix reads as the ability name, then Lv and the average level; the
            // description is then filled using that level.
            string setDesc = "<color=#EB8E02FF>" + dbManager.localeString("abilities", setInfoObject.abilityID.ToString(), "name") + " Lv" + avgDinoSoulLevel.ToString() + ": </color>";
            setDesc += dbManager.localeStringWithValue(avgDinoSoulLevel, "abilities", setInfoObject.abilityID.ToString(), "desc");
            setDescLabel.setText(setDesc);
        }
        else
        {
            setDescLabel.setText(string.Empty);
        }

        // Content height is the rendered label height plus a 0.04 margin, but never less than the
        // field height. For example, a 1.2 label in a 1.0 field gives 1.24.
        float newCH = setDescLabel.renderer.bounds.size.y + 0.04f;

        setContent.width = setField.width;
        if (newCH > setField.height)
            setContent.height = newCH;
        else
            setContent.height = setField.height;
    }

    /// <summary>
    /// Sums the soul levels of the given tribe dino ids and floors the total divided by 3. For
    /// example, levels 4, 5 and 3 give 4, while 4, 4 and 3 give floor(3.67) = 3.
    /// </summary>
    private int avgSoulLv(int[] id)
    {
        float tmpLv = 0;
        for (int i = 0; i < id.Length; i++)
        {
            tmpLv += tribeInfo.dinos.Find(x => x.id == id[i]).soulLevel;
        }
        return Mathf.FloorToInt(tmpLv / 3);
    }

    public override void show()
    {
        updateInfo();
        // A new BouncyEffect component is added on every show.
        gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
        base.show();
    }

    public override void hide()
    {
        starDisplay.hide();
        runeDisplay.hide();
        dinoInZooIcon.hide();
        blessingBubble.hide();
        offensivePlayerGuildInfoDisplay.hide();
        defensePlayerGuildInfoDisplay.hide();
        dinoSoulDisplay.hide();
        base.hide();
    }

    /// <summary>
    /// Opens the bubble only when updateInfo found a dinoAtk blessing, which is when the icon
    /// sprite is set.
    /// </summary>
    public void showBlessingInfo(GameObject go)
    {
        if(blessingIcon.sprite != null)
        {
            blessingBubble.show();
            isShowingBubble = true;
        }
    }
}
