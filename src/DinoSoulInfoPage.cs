/*
 * Shows a dinosaur's soul-level details in a scrollable panel and lets the player preview other
 * soul levels. initialize wires the level buttons, the close button and the page's own listener,
 * then leaves the page hidden. show records the dino, selects its current soul level and builds
 * the view. updateInfo rebuilds everything from two values: the dino's owned soulLevel and the
 * selected soulLv, which toggleSoulLv changes when a level button is pressed. The description
 * text, preview label, scroll content size, button states and star marker all come from that one
 * pass.
 */
using UnityEngine;

public class DinoSoulInfoPage :   UIIcon
{
    private DatabaseManager dbManager;

    [Header("---- Components -----------------------------------")]
    public UIButton closeBtn;
    public UILabel previewLbl;
    public UIButton[] soulLvBtns;
	public UIIcon starIcon;
    public UIScrollField descField;
    public UIContent descContent;
    public TextMeshEx descLabel;
    
    /// <summary>
    /// Set by show and read by updateInfo without a null check; the level buttons stay hidden until
    /// updateInfo shows them, so show always runs before a button press can trigger a rebuild.
    /// </summary>
    private DinoDynamicInfoObject dinoInfo = null;
    /// <summary>
    /// The level being previewed. It starts equal to the owned level and can differ from
    /// dinoInfo.soulLevel after a button press.
    /// </summary>
    private int soulLv = 0;

    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        previewLbl.textEx = dbManager.localeString(new object[] { "dialogs", "dinoInfo", "soulPreview" });

        UIEventListener listener;
        // Both tap and press-end on each level button go to toggleSoulLv.
        for (int i = 0; i < soulLvBtns.Length; i++)
        {
            listener = soulLvBtns[i].GetComponent<UIEventListener>();
            listener.OnTapDelegateList += toggleSoulLv;
            listener.OnPressEndDelegateList += toggleSoulLv;
        }
        // The page's own listener gets the listener's block handlers for every gesture type, so
        // gestures that land on the panel itself reach those handlers.
        listener = GetComponent<UIEventListener>();
        listener.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
        listener.OnPressStartDelegateList += UIEventListener.blockPressStartEvent;
        listener.OnDragStartDelegateList += UIEventListener.blockDragEvent;
        listener.OnTapDelegateList += UIEventListener.blockTapEvent;
        listener.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
        listener.OnDeepPressDelegateList += UIEventListener.blockDeepPressEvent;

        listener = closeBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += hide;
        listener.OnPressEndDelegateList += hide;
        // The page starts hidden. hide also hides every level button, and updateInfo later shows
        // again only those within the dino's range.
        hide();
    }

    public void show(DinoDynamicInfoObject dinoInfo)
    {
        this.dinoInfo = dinoInfo;
        soulLv = dinoInfo.soulLevel;
        updateInfo();
        base.show();
    }

    private void updateInfo()
    {
        DinoStaticInfoObject dinoInfoData = dbManager.dinoSettings[dinoInfo.staticDataID];

        // The preview label appears only when the selected level is above the owned level.
        if (soulLv <= dinoInfo.soulLevel)
        {
            previewLbl.hide();
        }
        else
        {
            previewLbl.show();
        }

        // The header line is wrapped in a color tag. For a previewed higher level it also formats
        // soulHigher with soulLv * 10, so level 3 gives 30.
        string descText = "<color=#FFEBA6FF>" + dbManager.localeString(new object[] { "dialogs", "soulLevel" }) + soulLv + " ";
        if (soulLv > dinoInfo.soulLevel)
        {
            descText += string.Format(dbManager.localeString(new object[] { "dialogs", "dinoInfo", "soulHigher" }), soulLv * 10);
        }
        descText += "</color><p><p>";
        
        // The HP and attack lines pass 0.05 per level to the locale format, so level 4 formats 0.2
        // into both.
        descText += string.Format(dbManager.localeString(new object[] { "dialogs", "dinoInfo", "soulHP" }), 0.05f * soulLv) + "<p>";
        descText += string.Format(dbManager.localeString(new object[] { "dialogs", "dinoInfo", "soulAtk" }), 0.05f * soulLv) + "<p><p><p>";

        // The ability section is added only when the dino has a positive dino or discover ability
        // id. Each ability present is localized with soulLv as its value.
        if (dinoInfoData.dinoAbilityId > 0 || dinoInfoData.discoverAbilityId > 0)
        {
            descText += "<color=#FFEBA6FF>" + dbManager.localeString(new object[] { "dialogs", "dinoInfo", "soulEffectOnDino" }) + "</color><p><p>";
            
            int abilityId = dinoInfoData.dinoAbilityId;
            if (abilityId > 0)
            {
                descText += dbManager.localeStringWithValue(soulLv, new object[] { "abilities", abilityId.ToString(), "desc" }) + "<p>";
            }

            abilityId = dinoInfoData.discoverAbilityId;
            if (abilityId > 0)
            {
                descText += dbManager.localeStringWithValue(soulLv, new object[] { "abilities", abilityId.ToString(), "desc" }) + "<p>";
            }
        }

        descText += "<p><p>";

        if (dinoInfoData.defenseAbilityId > 0)
        {
            // A defense type outside these four cases gets no heading, but its ability description
            // is still appended.
            switch (dinoInfoData.equipDefenseType)
            {
                case DinoStaticInfoObject.DefenseType.Hut:
                    descText += "<color=#FFEBA6FF>" + dbManager.localeString(new object[] { "dialogs", "dinoInfo", "soulEffectOnHut" }) + "</color><p><p>"; break;
                case DinoStaticInfoObject.DefenseType.ArrowTower:
                    descText += "<color=#FFEBA6FF>" + dbManager.localeString(new object[] { "dialogs", "dinoInfo", "soulEffectOnArrowTower" }) + "</color><p><p>"; break;
                case DinoStaticInfoObject.DefenseType.EggTower:
                    descText += "<color=#FFEBA6FF>" + dbManager.localeString(new object[] { "dialogs", "dinoInfo", "soulEffectOnEggTower" }) + "</color><p><p>"; break;
                case DinoStaticInfoObject.DefenseType.Wall:
                    descText += "<color=#FFEBA6FF>" + dbManager.localeString(new object[] { "dialogs", "dinoInfo", "soulEffectOnWall" }) + "</color><p><p>"; break;
            }
            descText += dbManager.localeStringWithValue(soulLv, new object[] { "abilities", dinoInfoData.defenseAbilityId.ToString(), "desc" });
        }

        descLabel.setText(descText);
        // Content height is the larger of the rendered text height plus 0.1 and the field height,
        // so the content never shrinks below the viewport. Text 2.3 tall in a 3.0 field gives 3.0,
        // and text 3.5 tall gives 3.6.
        float descFieldHeight = descLabel.renderer.bounds.size.y + 0.1f;
        descContent.width = descField.width;
        if (descFieldHeight > descField.height)
        {
            descContent.height = descFieldHeight;
        }
        else
        {
            descContent.height = descField.height;
        }

        for (int i = 0; i < soulLvBtns.Length; i++)
        {
            // Button i stands for soul level i + 1. It is shown only up to maxLevel / 10 in
            // integer division, so a maxLevel of 35 shows the first three buttons.
            if (i + 1 > dinoInfoData.maxLevel / 10)
            {
                soulLvBtns[i].hide();
            }
            else
            {
                soulLvBtns[i].show();

                // Levels below the owned one are greyed and locked with their normal sprite, and
                // the selected level is locked in green. Every other shown button stays tappable,
                // including the owned level when a different level is selected.
                if (i < dinoInfo.soulLevel - 1)
                {
                    UIButton.disableLabeledButton(soulLvBtns[i], soulLvBtns[i].transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f));
                    (soulLvBtns[i].renderer as SpriteRenderer).sprite = soulLvBtns[i].normal;
                }
                else if (i == soulLv - 1)
                {
                    UIButton.disableLabeledButton(soulLvBtns[i], soulLvBtns[i].transform.Find("Label").GetComponent<UILabel>(), new Color(0.56f, 1f, 0.71f));
                }
                else
                {
                    UIButton.enableLabeledButton(soulLvBtns[i], soulLvBtns[i].transform.Find("Label").GetComponent<UILabel>(), Color.white);
                }
            }
        }

        // The star marks the owned level, not the selected one, placed at an offset from that
        // button's label.
        starIcon.transform.position = soulLvBtns[dinoInfo.soulLevel - 1].transform.Find("Label").position + new Vector3(0.14f, 0.08f, 0.05f);
    }
    
    public void toggleSoulLv(GameObject go)
    {
        // The new selection is the id stored on the pressed button. updateInfo then rebuilds the
        // whole page.
        soulLv = go.GetComponent<UIButton>().id;
        updateInfo();
    }

    public override void hide()
    {
        previewLbl.hide();
        for (int i = 0; i < soulLvBtns.Length; i++)
        {
            soulLvBtns[i].hide();
        }
        base.hide();
    }

    public void hide(GameObject go)
    {
        hide();
    }
}
