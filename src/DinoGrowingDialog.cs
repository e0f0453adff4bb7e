/*
 * Dialog for raising a dino's level cap by 10 with a zone item. open stores the dino and shows the
 * dialog, and show refreshes the panels first. updateInfo fills the before and after panels, where
 * only the level cap differs, then works out which item the current cap needs. It enables confirm
 * only when the backpack holds at least one of that item. Cancel, back and confirm are wired to
 * the parent DinoDialogs' exit, back and confirmGrowing actions.
 */
using UnityEngine;

public class DinoGrowingDialog : UIDialog
{
    private DatabaseManager dbManager;
    private DinoDialogs dinoDialogs;

    private TextMeshEx nameB;
    private TextMeshEx nameA;

    private UILabel lvB;
    private UILabel lvA;

    private UILabel hpB;
    private UILabel hpA;

    private UILabel dpsB;
    private UILabel dpsA;

    private TextMeshEx soulLvB;
    private TextMeshEx soulLvA;

    [HideInInspector]
    public SpriteRenderer dinoIcon;
    [HideInInspector]
    public SpriteRenderer itemIcon;

    private UIButton confirm;
    private TextMeshEx hint;

    Dino dino;

    /// <summary>
    /// A sheet of gray item icons, looked up by item type name when the needed item is missing.
    /// </summary>
    SpriteSheet itemGray;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        dinoDialogs = transform.parent.GetComponent<DinoDialogs>();

        nameB = transform.Find("MergeDinoInfo(Before)/Name").GetComponent<TextMeshEx>();
        nameA = transform.Find("MergeDinoInfo(After)/Name").GetComponent<TextMeshEx>();

        lvB = transform.Find("MergeDinoInfo(Before)/Level").GetComponent<UILabel>();
        lvA = transform.Find("MergeDinoInfo(After)/Level").GetComponent<UILabel>();

        hpB = transform.Find("MergeDinoInfo(Before)/HP").GetComponent<UILabel>();
        hpA = transform.Find("MergeDinoInfo(After)/HP").GetComponent<UILabel>();

        dpsB = transform.Find("MergeDinoInfo(Before)/DPS").GetComponent<UILabel>();
        dpsA = transform.Find("MergeDinoInfo(After)/DPS").GetComponent<UILabel>();

        soulLvB = transform.Find("MergeDinoInfo(Before)/SoulLevel").GetComponent<TextMeshEx>();
        soulLvA = transform.Find("MergeDinoInfo(After)/SoulLevel").GetComponent<TextMeshEx>();

        confirm = transform.Find("ConfirmButton").GetComponent<UIButton>();

        dinoIcon = transform.Find("Dino_Grow_BG/DinoIcon").GetComponent<SpriteRenderer>();
        itemIcon = transform.Find("Dino_Grow_BG/ItemIcon").GetComponent<SpriteRenderer>();

        hint = transform.Find("Hint").GetComponent<TextMeshEx>();

        //gray icon
        itemGray = new SpriteSheet("UI/MenuDialog/Textures/LevelUp_gray");


        //label.
        transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "growing", "title"));
        confirm.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "growing"));


        UIEventListener listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        listener.OnTapDelegateList += dinoDialogs.exit.turnOn;
        listener.OnPressEndDelegateList += dinoDialogs.exit.turnOn;

        listener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        listener.OnTapDelegateList += dinoDialogs.back.turnOn;
        listener.OnPressEndDelegateList += dinoDialogs.back.turnOn;

        listener = confirm.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += dinoDialogs.confirmGrowing.turnOn;
        listener.OnPressEndDelegateList += dinoDialogs.confirmGrowing.turnOn;

        hide();
    }

    public void open(bool animated, Dino targetDino)
    {
        dino = targetDino;
        show();

        if (animated)
        {
            gameObject.AddComponent<BouncyEffect>().begin();
        }
    }


    void updateInfo()
    {
        DinoStaticInfoObject dinoStaticData = dbManager.dinoSettings[dino.staticDataID];

        // Uses the DinoPick icon set, with the current skin padded to five digits.
        dinoIcon.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + dino.curSkin.ToString("00000"));

        int capLevel = dino.curLevelCap;
        int dps = Mathf.FloorToInt(dino.dps);

        //before
        nameB.setText(dbManager.localeString("dinos", dinoStaticData.id, "name"));
        // The level field shows the current level cap, not the dino's level.
        lvB.text = dino.curLevelCap.ToString();
        hpB.text = "HP:" + dino.maxHP.ToString();
        dpsB.text = "DPS:" + dps.ToString();
        soulLvB.setText(dbManager.localeString("dialogs", "soulLevel") + ":" + dino.soulLevel);

        //after
        nameA.setText(dbManager.localeString("dinos", dinoStaticData.id, "name"));
        // The after panel adds 10 to the cap and shows the gain in green, so cap 30 shows 40(+10).
        // HP, DPS and soul level are shown the same on both sides.
        lvA.text = (dino.curLevelCap + 10).ToString() + "<color=#30a930ff>(+10)</color>";
        hpA.text = "HP:" + dino.maxHP.ToString();
        dpsA.text = "DPS:" + dps.ToString();
        soulLvA.setText(dbManager.localeString("dialogs", "soulLevel") + ":" + dino.soulLevel);

        // Item ids come in blocks of ten per zoo type, offset by the cap divided by ten. For
        // example, zoo type 2 at cap 30 needs 500 + 10 + 3 = 513.
        int requiredItemID = 500 + (dinoStaticData.dinoZooType - 1) * 10 + (capLevel / 10);
        ItemInfoObject item = dbManager.tribeInfo.backpack.Find(x => x.type == (requiredItemID));
        // Confirm needs a backpack entry of that type with a positive amount; an entry with zero
        // counts as missing.
        if (item != null && item.amount > 0)
        {
            confirm.enabled = true;
            confirm.transform.Find("Label").GetComponent<UILabel>().color = new Color(1, 1, 1, 1);

            itemIcon.sprite = dbManager.getItemIcon(item.type);
            hint.setText(string.Empty);
        }
        else
        {
            confirm.enabled = false;
            confirm.transform.Find("Label").GetComponent<UILabel>().color = new Color(0.5f, 0.5f, 0.5f, 1);

            // The gray icon and the item's locale key both use the ItemType enum name of the
            // required id, so that id needs a named enum member.
            itemIcon.sprite = itemGray.get(((DatabaseManager.ItemType)requiredItemID).ToString());
            // The hint fills the needItem text with the item name and the zone, which is the cap
            // divided by ten, so cap 30 shows zone 3.
            hint.setText(
                string.Format(dbManager.localeString("dialogs", "growing", "needItem"),
                 "<color=#8effb6ff>[" + dbManager.localeString("items", "" + ((DatabaseManager.ItemType)requiredItemID).ToString(), "name") + "]</color>",
                 "<color=#9FFFFFFF>[zone " + capLevel / 10 + "]</color>"));
        }
    }

    public void close()
    {
        hide();
    }

    /// <summary>
    /// Refreshes before base.show, so the dino must already have been set by open.
    /// </summary>
    public override void show()
    {
        updateInfo();
        base.show();
    }
}
