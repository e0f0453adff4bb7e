/*
 * Drives one totem card on the change-totem-skin page. initialize finds the card's child parts,
 * picks a background by position and hooks up the select button. setDino stores a static dino id
 * and refreshes the card. updateInfo compares that id with the tribe's current totem photo to show
 * either the selected state or the change state. Tapping the button hands the id back to the
 * parent page's setSelected.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectTotemDisplay : UIIcon {
    private DatabaseManager dbManager;
    private ChangeTotemSkinPage changeTotemSkinPage;

    private UIIcon selectBoardMask;
    private TextMeshEx nameLabel;
    private SpriteRenderer totemIcon;
    private UIButton selectBtn;
    private TextMeshEx selectedLabel;

    private int staticDinoID;

    public List<Sprite> backgrounds = new List<Sprite>();
    public Color nameColorA;
    public Color nameColorB;

    public void initialize(ChangeTotemSkinPage parent, int pos) {
        dbManager = DatabaseManager.getRuntime();
        changeTotemSkinPage = parent;
        
        selectBoardMask = transform.Find("SelectBoardMask").GetComponent<UIIcon>();
        nameLabel = transform.Find("NameLabel").GetComponent<TextMeshEx>();
        totemIcon = transform.Find("TotemIcon").GetComponent<SpriteRenderer>();
        selectBtn = transform.Find("Button").GetComponent<UIButton>();
        selectedLabel = transform.Find("SelectedLabel").GetComponent<TextMeshEx>();

        // Cycles through the background sprites by position. For example, with 3 sprites, position
        // 4 uses index 1.
        if (backgrounds.Count > 0) {
            (renderer as SpriteRenderer).sprite = backgrounds[pos % backgrounds.Count];
        }

        UIEventListener btnEvent = selectBtn.GetComponent<UIEventListener>();
        btnEvent.OnTapDelegateList += new VoidDelegate(changeTotemSkin);
        btnEvent.OnPressEndDelegateList += new VoidDelegate(changeTotemSkin);

        hide();
    }

    public void setDino(int id) {
        this.staticDinoID = id;
        updateInfo();
    }

    public void updateInfo() {
        nameLabel.setText(dbManager.localeString("dinos", this.staticDinoID.ToString(), "name"));
        // The id is padded to three digits, so id 7 loads TotemTop_007.
        totemIcon.sprite = Resources.Load<Sprite>(
            "Totem/Textures/TotemTop_" +
            this.staticDinoID.ToString("000")
        );
        // The card for the current totem shows its mask, uses the second name colour, greys its
        // label and disables its button, so it cannot be chosen again.
        if (dbManager.tribeInfo.photoID_Totem == this.staticDinoID) {
            selectBoardMask.show();
            nameLabel.textMesh.color = nameColorB;
            selectBtn.enabled = false;
            selectedLabel.setText(dbManager.localeString("dialogs", "totem", "title", "selectTotem", "selected"));
            selectedLabel.textMesh.color = new Color(0.5f, 0.5f, 0.5f);
        }
        else {
            selectBoardMask.hide();
            nameLabel.textMesh.color = nameColorA;
            selectBtn.enabled = true;
            selectedLabel.setText(dbManager.localeString("dialogs", "totem", "title", "selectTotem", "change"));
            selectedLabel.textMesh.color = new Color(1f, 1f, 1f);
        }
    }

    public void changeTotemSkin(GameObject go) {
        changeTotemSkinPage.setSelected(this.staticDinoID);
    }

    public override void hide() {
        selectBoardMask.hide();
        base.hide();
    }

    /// <summary>
    /// The mask gets the same cutoff as the card, so both clip to the same area.
    /// </summary>
    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea) {
        selectBoardMask.setCutoff(_cutoff, _cutoffArea);
        base.setCutoff(_cutoff, _cutoffArea);
    }
}
