/*
 * Shows a breakdown of one dino's attack per second. It starts from a base value set by the dino's
 * level, adds soul, rune and skin bonuses, then adds blessing and guild bonuses taken as fractions
 * of that sum, and shows the floored total. initialize must run once first: it gets the database,
 * fills the fixed name labels, wires the close button and starts hidden. show(dinoInfo) then
 * stores the dynamic record, looks up its static settings and fills the value labels before
 * showing the page.
 */
using UnityEngine;

public class DinoDpsInfoPage : UIIcon
{


    DatabaseManager dbManager;

    [Header("---- Components -----------------------------------")]
    public UIButton closeBtn;

    //label
    public TextMeshEx titleLabel;

    public TextMeshEx baseDpsNameLabel;
    public UILabel baseDpsLabel;

    public TextMeshEx soulLvNameLabel;
    public UILabel soulLvLabel;

    public TextMeshEx runeNameLabel;
    public UILabel runeLabel;

    public TextMeshEx skinNameLabel;
    public UILabel skinLabel;

    public TextMeshEx blessingNameLabel;
    public UILabel blessingLabel;

    public TextMeshEx bandNameLabel;
    public UILabel bandLabel;

    public TextMeshEx totalNameLabel;
    public UILabel totalLabel;

    DinoDynamicInfoObject dynamicData;
    DinoStaticInfoObject staticData;



    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();

        //label
        titleLabel.setText(dbManager.localeString("dialogs", "dinoInfo", "dpsDetail", "title"));
        baseDpsNameLabel.setText(dbManager.localeString("dialogs", "dinoInfo", "dpsDetail", "base"));
        soulLvNameLabel.setText(dbManager.localeString("dialogs", "dinoInfo", "soulLv"));
        runeNameLabel.setText(dbManager.localeString("dialogs", "dinoInfo", "rune"));
        skinNameLabel.setText(dbManager.localeString("dialogs", "dinoInfo", "skin"));
        blessingNameLabel.setText(dbManager.localeString("dialogs", "dinoInfo", "blessings"));
        bandNameLabel.setText(dbManager.localeString("dialogs", "dinoInfo", "band"));
        totalNameLabel.setText(dbManager.localeString("dialogs", "dinoInfo", "total"));



        // Adds the block handlers for every touch kind to the page's own listener, so presses on
        // the page go to them. Both tap and press end on the close button hide the page.
        UIEventListener listener = GetComponent<UIEventListener>();
        listener.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
        listener.OnPressStartDelegateList += UIEventListener.blockPressStartEvent;
        listener.OnDragStartDelegateList += UIEventListener.blockDragEvent;
        listener.OnTapDelegateList += UIEventListener.blockTapEvent;
        listener.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
        listener.OnDeepPressDelegateList += UIEventListener.blockDeepPressEvent;

        listener = closeBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += hide;
        listener.OnPressEndDelegateList += hide;

        hide();
    }



    public void show(DinoDynamicInfoObject dinoInfo)
    {
        dynamicData = dinoInfo;
        // dbManager is only set by initialize, so this call needs initialize to have run first.
        staticData = dbManager.dinoSettings[dinoInfo.staticDataID];
        updateInfo();

        show();
    }


    void updateInfo()
    {
        //staticinfo 
        // level stat
        float dps = staticData.baseATK + (staticData.maxATK - staticData.baseATK) * ((dynamicData.level - 1) / (float)(staticData.maxLevel - 1));

        baseDpsLabel.text = dps.ToString("0");

        ///soul 

        float soul = dps * 0.05f * dynamicData.soulLevel;
        // Soul adds 5% of the level DPS per soul level, so 200 at soul level 3 gives +30.
        soulLvLabel.text = "+" + soul.ToString("0");

        //rune 
        float runeSum = 0;
        for (int i = 0; i < dynamicData.runeID.Count; i++)
        {
            // Negative ids mark empty slots and are skipped. Only items of type AttackRune add
            // their parameter; other runes add nothing here.
            if (dynamicData.runeID[i] < 0)
            {
                continue;
            }

            int runeType = dbManager.itemSettings[dynamicData.runeID[i]].type;
            if (runeType == (int)ItemStaticInfoObject.ItemType.AttackRune)
            {
                runeSum += dbManager.itemSettings[dynamicData.runeID[i]].parameter;
            }
        }

        runeLabel.text = "+" + runeSum.ToString("0");

        //skin 
        float skinAtk = DinoSkinStaticInfoObject.getSkillsEffect(dynamicData, dbManager, 0, DinoSkinSkillType.ATK);
        skinLabel.text = "+" + skinAtk.ToString("0");


        // This is the sum of the flat parts. Blessing and guild are each a fraction of this same
        // sum, not of each other.
        float subTotal = dps + soul + runeSum + skinAtk;


        //tribal effect
        float blessingDps = TribalInfoObject.getBlessingParameter(dbManager.tribeInfo, dbManager, DatabaseManager.BlessingEffect.dinoAtk, 0) * subTotal;
        blessingLabel.text = "+" + blessingDps.ToString("0");

        //guild skill
        float guildDps = GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.DinoAtk, dbManager, dbManager.guildSummary).effect * subTotal;
        bandLabel.text = "+" + guildDps.ToString("0");

        // Only the total is floored. Each part is rounded on its own by ToString("0"), so the
        // shown parts may differ from the total by rounding.
        subTotal = Mathf.Floor(subTotal + blessingDps + guildDps);

        totalLabel.text = subTotal.ToString("0");

    }

    /// <summary>
    /// Matches the GameObject signature of the listener delegate lists, so the close button can
    /// call the plain hide.
    /// </summary>
    public void hide(GameObject go)
    {
        hide();
    }
}
