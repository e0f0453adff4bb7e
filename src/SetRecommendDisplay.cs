/*
 * Shows one recommended dino set: three member icons whose names appear in tap bubbles, the set
 * ability's icon, name and description, and a button that applies the set as a filter. setItem
 * stores the set and per-member availability flags and redraws. Unavailable members are drawn with
 * the gray material, and the button is enabled when at least one member is available. Touching an
 * icon opens its bubble, and any left-button release hides them again.
 */
using UnityEngine;

public class SetRecommendDisplay : UIIcon
{
    private DatabaseManager dbManager;
    private SoulFilterBubble soulFilterBubble;

    [Header("---- Component Handlers ---------------------------")]
    public SpriteRenderer setIcon;
    public SpriteRenderer[] dinoIcons;
    public BoxCollider2D[] colliders;
    public UIIcon[] infoBubbles;
    public TextMeshEx[] infoTexts;
    public TextMeshEx nameLbl;
    public TextMeshEx descLbl;
    public UIButton activateBtn;

    [Header("---- Resources ------------------------------------")]
    public Material spriteDefault;
    public Material spriteGray;
    public Sprite emptySetIcon;

    private DinoSetInfoObject setInfo;
    /// <summary>
    /// One flag per member in the set's order, true when that dino can be used.
    /// </summary>
    private bool[] available;

    /// <summary>
    /// The dialog's filter bubble is what receives the set id when the button is pressed.
    /// </summary>
    public void initialize(SoulEquipDialog soulEquipDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        soulFilterBubble = soulEquipDialog.soulFilterBubble;

        activateBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "soulEquip", "set", "filter"));

        UIEventListener UIEvent;

        for (int i = 0; i < dinoIcons.Length; i++)
        {
            UIEvent = dinoIcons[i].GetComponent<UIEventListener>();
            // The bubble index comes from the touched icon's UIComponent id, so each icon's id
            // must match the position of its bubble.
            UIEvent.OnTouchStartDelegateList += onShowInfo;
        }

        UIEvent = activateBtn.GetComponent<UIEventListener>();
        UIEvent.OnTapDelegateList += onActivate;
        UIEvent.OnPressEndDelegateList += onActivate;

        hide();
    }

    public void setItem(DinoSetInfoObject setInfo, bool[] available)
    {
        this.setInfo = setInfo;
        this.available = available;
        updateInfo();
    }

    private void updateInfo()
    {
        if (setInfo == null)
            return;

        bool isSetActivatable = false;

        // Exactly three members are read, so dinoIds and available must each hold at least three
        // entries.
        for (int i = 0; i < 3; i++)
        {
            dinoIcons[i].sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + dbManager.dinoSettings[setInfo.dinoIds[i]].defaultSkinId.ToString("00000"));
            infoTexts[i].setText(dbManager.localeString("dinos", setInfo.dinoIds[i], "name"));

            if (available[i])
            {
                dinoIcons[i].GetComponent<UIIcon>().cutoffMaterial = spriteDefault;
                isSetActivatable = true;
            }
            else
            {
                dinoIcons[i].GetComponent<UIIcon>().cutoffMaterial = spriteGray;
            }
        }

        setIcon.sprite = dbManager.abilitySettings[setInfo.abilityID].icon;

        // Falls back to emptySetIcon when the ability has no icon.
        if (setIcon.sprite == null)
        {
            setIcon.sprite = emptySetIcon;
        }

        nameLbl.setText(dbManager.localeString("abilities", setInfo.abilityID.ToString(), "name"));
        descLbl.setText(dbManager.localeStringWithValue(0, "abilities", setInfo.abilityID.ToString(), "desc"));

        // Flags such as [false, true, false] still enable the button; only all false disables it
        // and dims its label to half alpha.
        if (isSetActivatable)
        {
            UIButton.enableLabeledButton(activateBtn, activateBtn.transform.Find("Label").GetComponent<UILabel>(), Color.white);
        }
        else
        {
            UIButton.disableLabeledButton(activateBtn, activateBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(1f, 1f, 1f, 0.5f));
        }
    }

    private void Update()
    {
        if (dbManager == null || isHiding())
            return;

        // Any left-button release closes the bubbles, so a bubble stays open only while the touch
        // is held.
        if (Input.GetMouseButtonUp(0))
        {
            hideAllInfoBubble();
        }
    }

    public override void show()
    {

        // Colliders are on only while the display is shown, so a hidden display takes no touches.
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = true;
        }

        base.show();
    }

    public override void hide()
    {
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }

        hideAllInfoBubble();
        base.hide();
    }

    private void hideAllInfoBubble()
    {
        for (int i = 0; i < infoBubbles.Length; i++)
        {
            infoBubbles[i].hide();
        }
    }

    public void onActivate(GameObject go)
    {
        soulFilterBubble.onSetBtnPressed(setInfo.id);
    }

    public void onShowInfo(GameObject go)
    {
        int slot = go.GetComponent<UIComponent>().id;

        infoBubbles[slot].show();
    }
}
