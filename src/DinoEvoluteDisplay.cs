/*
 * One page of the evolution scroll. It compares a dino before and after one evolution step and
 * shows the relic requirements for that step. initialize finds the panels by path (A is the After
 * panel, B the Before panel), captures the two indicator sprites and wires confirm to the parent
 * dialogs' confirmEvolute action. setInfo fills both panels from one dynamic record with two
 * static records, checks the backpack against the requirement table, and enables confirm only on
 * the first page when every relic is met. hide and setCutoff pass through to both star displays
 * before the base class.
 */
using UnityEngine;
using UnityEngine.Rendering;


public class DinoEvoluteDisplay : UIIcon
{
    private DatabaseManager dbManager;

    // INFO PANEL
    TextMeshEx dinoNameA;
    TextMeshEx dinoNameB;

    UILabel lvA;
    /// <summary>
    /// There are five slots each for requirement, owned and indicator. The requirement loop indexes
    /// them up to EvoluteItemType.enumMax, which must not exceed this length.
    /// </summary>
    UILabel[] requirementLabels = new UILabel[5];
    UILabel[] ownedLabels = new UILabel[5];
    UILabel lvB;

    UILabel hpA;
    UILabel hpB;

    UILabel dpsA;
    UILabel dpsB;

    TextMeshEx soulLevelA;
    TextMeshEx soulLevelB;

    SpriteRenderer dinoIconA;
    SpriteRenderer dinoIconB;

    SpriteRenderer[] indicators = new SpriteRenderer[5];
    Sprite indicatorYes;
    Sprite indicatorNo;

    public ItemDisplay[] evoItems = new ItemDisplay[5];

    StarDisplay starsA;
    StarDisplay starsB;

    DinoAbilityDesc dinoAbilityA;
    DinoAbilityDesc dinoAbilityB;

    UIButton confirmBtn;



    public void initialize(DinoDialogs dinoDialogs)
    {
        dbManager = DatabaseManager.getRuntime();


        dinoNameA = transform.Find("EvoInfo(After)/Name").GetComponent<TextMeshEx>();
        dinoNameB = transform.Find("EvoInfo(Before)/Name").GetComponent<TextMeshEx>();

        lvA = transform.Find("EvoInfo(After)/Level").GetComponent<UILabel>();
        lvB = transform.Find("EvoInfo(Before)/Level").GetComponent<UILabel>();

        hpA = transform.Find("EvoInfo(After)/HP").GetComponent<UILabel>();
        hpB = transform.Find("EvoInfo(Before)/HP").GetComponent<UILabel>();

        dpsA = transform.Find("EvoInfo(After)/DPS").GetComponent<UILabel>();
        dpsB = transform.Find("EvoInfo(Before)/DPS").GetComponent<UILabel>();

        soulLevelA = transform.Find("EvoInfo(After)/SoulLevel").GetComponent<TextMeshEx>();
        soulLevelB = transform.Find("EvoInfo(Before)/SoulLevel").GetComponent<TextMeshEx>();

        dinoIconA = transform.Find("EvoInfo(After)/DinoInfoIcon").GetComponent<SpriteRenderer>();
        dinoIconB = transform.Find("EvoInfo(Before)/DinoInfoIcon").GetComponent<SpriteRenderer>();

        dinoAbilityA = transform.Find("EvoInfo(After)/DinoSkillBoard").GetComponent<DinoAbilityDesc>();
        dinoAbilityA.initialize(false);

        dinoAbilityB = transform.Find("EvoInfo(Before)/DinoSkillBoard").GetComponent<DinoAbilityDesc>();
        dinoAbilityB.initialize(false);

        starsA = transform.Find("EvoInfo(After)/StarDisplay").GetComponent<StarDisplay>();
        starsB = transform.Find("EvoInfo(Before)/StarDisplay").GetComponent<StarDisplay>();

        for (int i = 0; i < 5; i++)
        {
            requirementLabels[i] = transform.Find("DinoEvoReq_BG/Require" + (i + 1).ToString()).GetComponent<UILabel>();
            ownedLabels[i] = transform.Find("DinoEvoReq_BG/Own" + (i + 1).ToString()).GetComponent<UILabel>();
            indicators[i] = transform.Find("DinoEvoReq_BG/Indicator" + (i + 1).ToString()).GetComponent<SpriteRenderer>();
        }

        // The yes and no sprites are taken from the first two indicators as set on the prefab.
        // This must happen before setInfo replaces or clears any indicator sprite.
        indicatorYes = indicators[0].sprite;
        indicatorNo = indicators[1].sprite;

        for (int i = 0; i < evoItems.Length; i++)
        {
            evoItems[i].initialize(true, false);
        }

        confirmBtn = transform.Find("Confirm").GetComponent<UIButton>();
        confirmBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "evolute"));

        UIEventListener listener = confirmBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += dinoDialogs.confirmEvolute.turnOn;
        listener.OnPressEndDelegateList += dinoDialogs.confirmEvolute.turnOn;
    }

    public void setInfo(DinoDynamicInfoObject dynamicData, DinoStaticInfoObject beforeEvoluteDinoStaticData, DinoStaticInfoObject afterEvoluteDinoStaticData, bool firstpage)
    {


        // Compares against the default skin of the dino's current species. If the dino wears that
        // default, each stage shows its own default skin; otherwise the worn skin is shown on both
        // stages.
        bool usingDefaultSkin = dynamicData.curSkin == dbManager.dinoSettings[dynamicData.staticDataID].defaultSkinId;

        // beforeEvolute
        int skinId = usingDefaultSkin ? beforeEvoluteDinoStaticData.defaultSkinId : dynamicData.curSkin;

        // Skin ids are zero padded to five digits, so id 42 loads DinoInfo_No00042.
        dinoIconB.sprite = Resources.Load<Sprite>("Dino/Icons/DinoInfo_No" + skinId.ToString("00000"));
        dinoNameB.setText(dbManager.localeString("dinos", beforeEvoluteDinoStaticData.id, "name"));
        // (MAX) is appended once the level reaches this stage's maxLevel; the after panel checks
        // against its own maxLevel.
        lvB.text = "LV:" + dynamicData.level + (dynamicData.level >= beforeEvoluteDinoStaticData.maxLevel ? "(MAX)" : string.Empty);


        hpB.text = "HP:" +
             Dino.getMaxHP(dynamicData, beforeEvoluteDinoStaticData, dbManager, dbManager.tribeInfo, dbManager.guildSummary);

        dpsB.text = "DPS:" + Dino.getAtk(dynamicData, beforeEvoluteDinoStaticData, dbManager, dbManager.tribeInfo, dbManager.guildSummary).ToString("0.#");
        soulLevelB.setText(dbManager.localeString(new object[] { "dialogs", "soulLevel" }) + ":" + dynamicData.soulLevel + (dynamicData.soulLevel >= Dino.maxSoulLevel ? "MAX" : string.Empty));

        dinoAbilityB.setDino(beforeEvoluteDinoStaticData);
        // Stars are split into earned and remaining, where remaining is the species' max star
        // level minus this stage's star level.
        starsB.show(beforeEvoluteDinoStaticData.starLevel, Dino.getMaxStarLevel(beforeEvoluteDinoStaticData.id, dbManager) - beforeEvoluteDinoStaticData.starLevel);



        //afterEvolute
        skinId = usingDefaultSkin ? afterEvoluteDinoStaticData.defaultSkinId : dynamicData.curSkin;

        dinoIconA.sprite = Resources.Load<Sprite>("Dino/Icons/DinoInfo_No" + skinId.ToString("00000"));
        dinoNameA.setText(dbManager.localeString("dinos", afterEvoluteDinoStaticData.id, "name"));
        lvA.text = "LV:" + dynamicData.level + (dynamicData.level >= afterEvoluteDinoStaticData.maxLevel ? "(MAX)":string.Empty);

        hpA.text = "HP:"
            + Dino.getMaxHP(
                dynamicData, afterEvoluteDinoStaticData, dbManager,
                dbManager.tribeInfo, dbManager.guildSummary);

        dpsA.text = "DPS:" + Dino.getAtk(dynamicData, afterEvoluteDinoStaticData, dbManager, dbManager.tribeInfo, dbManager.guildSummary).ToString("0.#");
        soulLevelA.setText(dbManager.localeString(new object[] { "dialogs", "soulLevel" }) + ":" + dynamicData.soulLevel + (dynamicData.soulLevel >= Dino.maxSoulLevel ? "MAX" : string.Empty));

        dinoAbilityA.setDino(afterEvoluteDinoStaticData);
        starsA.show(afterEvoluteDinoStaticData.starLevel, Dino.getMaxStarLevel(afterEvoluteDinoStaticData.id, dbManager) - afterEvoluteDinoStaticData.starLevel);

        // requirements
        {
            // Requirements are keyed by the star level of the stage being evolved into.
            DinoEvoluteRequirement requirement = dbManager.dinoEvoluteRequirements[afterEvoluteDinoStaticData.starLevel];

            bool meetAllRequirement = true;
            for (int i = 0; i < (int)EvoluteItemType.enumMax; i++)
            {
                // Relic types are consecutive from boneRelic, so slot i checks item type boneRelic
                // + i. The first backpack match is used, and a missing item counts as 0.
                ItemInfoObject evoItem = dbManager.tribeInfo.backpack.Find(x => x.type == (int)DatabaseManager.ItemType.boneRelic + i);
                int itemAmount = evoItem != null ? evoItem.amount : 0;
                int requirementAmount = requirement.relics[i];

                // There are three cases. Zero required grays both numbers and clears the indicator
                // without affecting the result. Fewer owned than required grays the owned count,
                // shows the no sprite and fails the step. Otherwise the yes sprite is shown. For
                // example, required 3 with owned 1 fails, and required 3 with owned 5 passes.
                if (requirementAmount == 0)
                {
                    requirementLabels[i].text = "<color=#808080ff>" + requirementAmount.ToString() + "</color>";
                    ownedLabels[i].text = "<color=#808080ff>" + itemAmount.ToString() + "</color>";
                    indicators[i].sprite = null;
                }
                else if (itemAmount < requirementAmount)
                {
                    requirementLabels[i].text = requirementAmount.ToString();
                    ownedLabels[i].text = "<color=#808080ff>" + itemAmount.ToString() + "</color>";
                    indicators[i].sprite = indicatorNo;

                    meetAllRequirement = false;
                }
                else
                {
                    requirementLabels[i].text = requirementAmount.ToString();
                    ownedLabels[i].text = itemAmount.ToString();
                    indicators[i].sprite = indicatorYes;
                }
            }

            for (int i = 0; i < evoItems.Length; i++)
            {
                // Slot i shows the production entry at index i + 11, so the five items come from
                // entries 11 to 15. Each is shown with the amount one production yields.
                int productionID = dbManager.tribeInfo.evoItemProductionInfos[i + 11].id;
                EvoItemStaticInfoObject evoItemData = dbManager.evoItemSettings[productionID];

                evoItems[i].setItem(new ItemInfoObject(productionID, evoItemData.amountPerProduction, 1));
            }


            // Only the first page, the next evolution from the current stage, can be confirmed.
            // Later pages stay gray even when the relics suffice.
            if (meetAllRequirement && firstpage)
            {
                confirmBtn.enabled = true;
                confirmBtn.transform.Find("Label").GetComponent<UILabel>().color = new Color(1, 1, 1, 1);
            }
            else
            {
                confirmBtn.enabled = false;
                confirmBtn.transform.Find("Label").GetComponent<UILabel>().color = new Color(0.5f, 0.5f, 0.5f, 1);
            }
        }
    }

    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
    {
        // Passes the same cutoff to both star displays before the base class applies it to this
        // page.
        starsA.setCutoff(_cutoff, _cutoffArea);
        starsB.setCutoff(_cutoff, _cutoffArea);
        base.setCutoff(_cutoff, _cutoffArea);
    }

    public override void hide()
    {
        // The star displays are hidden before the base hide runs.
        starsA.hide();
        starsB.hide();
        base.hide();
    }
}
