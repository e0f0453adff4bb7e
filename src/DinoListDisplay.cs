/*
 * Shows one dinosaur as a tile in the list dialog. initialize caches the child parts and wires the
 * taps. setDino stores the record and redraws it, and Update keeps the selection frame in step
 * with the dialog's selected-id list every frame. The owning dialog supplies the sorting option
 * that picks what the label shows, and it receives this tile's taps through selectDino and
 * showDinoInfo. hide clears each child icon but show only shows the base, so child icons come back
 * through updateInfo and Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class DinoListDisplay : UIIcon
{
    DatabaseManager dbManager;
    DinoListDialog dinoListDialog;

    SpriteRenderer dinoIcon;
    UIIcon dinoInZooIcon;
    UILabel propertyLabel;

    UIButton dinoInfoBtn;
    UIIcon dinoChooseFrame;
    UIIcon starIcon;
    UIIcon lockIcon;
    UIIcon elementIcon;


    DinoDynamicInfoObject dinoInfo;
    /// <summary>
    /// The selection list taken from the dialog at initialize. Update only reads it, matching
    /// entries against this tile's record id.
    /// </summary>
    List<int> selectedDino;

    public Sprite iconDinoExplore;
    public Sprite iconDinoSoul;
    public Sprite iconDinoZoo;
    public Sprite iconDinoInHOC;

    public Sprite iconElementFire;
    public Sprite iconElementWood;
    public Sprite iconElementWater;

    /// <summary>
    /// Must run before setDino or Update. It fetches the runtime database and caches the child
    /// parts found by name under this transform. It ends hidden, so nothing is drawn until a dino
    /// is set.
    /// </summary>
    public void initialize(DinoListDialog dinoListDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.dinoListDialog = dinoListDialog;

        selectedDino = dinoListDialog.selectedDino;
        dinoIcon = GetComponent<SpriteRenderer>();
        dinoInZooIcon = transform.Find("DinoInZooIcon").GetComponent<UIIcon>();
        propertyLabel = transform.Find("PropertyLabel").GetComponent<UILabel>();


        dinoInfoBtn = transform.Find("DinoInfoButton").GetComponent<UIButton>();
        dinoChooseFrame = transform.Find("DinoChooseFrame").GetComponent<UIIcon>();
        starIcon = transform.Find("Star").GetComponent<UIIcon>();
        lockIcon = transform.Find("Lock").GetComponent<UIIcon>();
        elementIcon = transform.Find("Element").GetComponent<UIIcon>();

        UIEventListener uiListener = GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += pressed;
        uiListener.OnPressEndDelegateList += pressed;

        // The info button has its own listener, wired to infoButtonPressed, apart from the tile's
        // listener above, which selects.
        uiListener = dinoInfoBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += infoButtonPressed;
        uiListener.OnPressEndDelegateList += infoButtonPressed;

        hide();
    }

    /// <summary>
    /// Replaces the shown record and redraws at once. A record must be set before the tile becomes
    /// visible, since Update reads its id.
    /// </summary>
    public void setDino(DinoDynamicInfoObject dinoInfo)
    {
        this.dinoInfo = dinoInfo;

        updateInfo();
    }

    public DinoDynamicInfoObject getDino()
    {
        return this.dinoInfo;
    }

    /// <summary>
    /// Runs each frame while visible, so the frame follows selection changes made elsewhere without
    /// any redraw call. It does a linear search of the selected ids for every tile.
    /// </summary>
    void Update()
    {
        if (!isHiding())
        {
            //--highlight selected dino
            if (selectedDino.FindIndex(x => dinoInfo.id == x) >= 0)
            {
                dinoChooseFrame.show();
            }
            else
            {
                dinoChooseFrame.hide();
            }
        }
    }

    public void updateInfo()
    {
        // The skin id is padded to five digits, e.g. skin 42 loads Dino/Icons/DinoPick_No00042.
        dinoIcon.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + dinoInfo.curSkin.ToString("00000"));


        // At most one badge is shown, and the first match wins. Equipped gets the soul sprite,
        // then discoverId above zero gets the explore sprite, then dinoZooID of zero or more gets
        // the zoo sprite, then isInHOC gets the HOC sprite. An equipped dino that also has a zoo
        // id shows only the soul sprite.
        if (dinoInfo.isEquipped)
        {
            dinoInZooIcon.GetComponent<SpriteRenderer>().sprite = iconDinoSoul;
            dinoInZooIcon.show();
        }
        else if (dinoInfo.discoverId > 0)
        {
            dinoInZooIcon.GetComponent<SpriteRenderer>().sprite = iconDinoExplore;
            dinoInZooIcon.show();
        }
        else if (dinoInfo.dinoZooID >= 0)
        {
            dinoInZooIcon.GetComponent<SpriteRenderer>().sprite = iconDinoZoo;
            dinoInZooIcon.show();
        }
        else if (dinoInfo.isInHOC)
        {
            dinoInZooIcon.GetComponent<SpriteRenderer>().sprite = iconDinoInHOC;
            dinoInZooIcon.show();
        }
        else
        {
            dinoInZooIcon.hide();
        }

        if (dinoInfo.isLocked)
        {
            lockIcon.show();
        }
        else
        {
            lockIcon.hide();
        }

        // The element icon is always shown. An element other than the three listed gets a null
        // sprite, so its renderer draws nothing.
        elementIcon.show();
        switch (dinoInfo.element)
        {
            case Element.fire:
                elementIcon.GetComponent<SpriteRenderer>().sprite = iconElementFire;
                break;

            case Element.wood:
                elementIcon.GetComponent<SpriteRenderer>().sprite = iconElementWood;
                break;

            case Element.water:
                elementIcon.GetComponent<SpriteRenderer>().sprite = iconElementWater;
                break;

            default:
                elementIcon.GetComponent<SpriteRenderer>().sprite = null;
                break;
        }

        // The label depends on the sorting option. Option 0 shows the number padded to three
        // digits (id 7 gives NO.007), 1 the level, 2 the star level with the star icon, 3 nothing,
        // 4 max HP and 5 attack, the last two wrapped in rich-text color tags. Any other value
        // leaves the label and the star icon as they were.
        switch (dinoListDialog.sortingOption)
        {
            case 0:
                starIcon.hide();

                propertyLabel.text = "NO." + dinoInfo.staticDataID.ToString("000");

                break;

            case 1:
                starIcon.hide();

                propertyLabel.text = "LV:" + dinoInfo.level;

                break;

            case 2:
                starIcon.show();

                propertyLabel.text = dbManager.dinoSettings[dinoInfo.staticDataID].starLevel.ToString();

                break;

            case 3:
                starIcon.hide();
                propertyLabel.text = string.Empty;
                break;

            case 4:
                starIcon.hide();

                propertyLabel.text = "<color=#dc0019ff>HP:" + Dino.getMaxHP(dinoInfo, dbManager.dinoSettings[dinoInfo.staticDataID], dbManager, dbManager.tribeInfo, dbManager.guildSummary).ToString() + "</color>";

                break;

            case 5:
                starIcon.hide();

                propertyLabel.text = "<color=#ffc600ff>DPS:" + Dino.getAtk(dinoInfo, dbManager.dinoSettings[dinoInfo.staticDataID], dbManager, dbManager.tribeInfo, dbManager.guildSummary).ToString() + "</color>";

                break;
        }
    }

    /// <summary>
    /// Passes the same cutoff to every child icon before the base applies it to the tile itself.
    /// </summary>
    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
    {
        dinoInZooIcon.setCutoff(_cutoff, _cutoffArea);
        dinoChooseFrame.setCutoff(_cutoff, _cutoffArea);
        starIcon.setCutoff(_cutoff, _cutoffArea);
        lockIcon.setCutoff(_cutoff, _cutoffArea);
        elementIcon.setCutoff(_cutoff, _cutoffArea);
        
        base.setCutoff(_cutoff, _cutoffArea);
    }

    public override void show()
    {
        base.show();
    }

    /// <summary>
    /// The star icon hidden here returns only when updateInfo runs with sorting option 2.
    /// </summary>
    public override void hide()
    {
        dinoInZooIcon.hide();
        dinoChooseFrame.hide();
        starIcon.hide();
        lockIcon.hide();
        elementIcon.hide();

        base.hide();
    }

    /// <summary>
    /// Opens the dialog's info view for the record this tile currently holds.
    /// </summary>
    public void infoButtonPressed(GameObject go)
    {
        //--show dino info
        dinoListDialog.showDinoInfo(dinoInfo);

    }

    /// <summary>
    /// Hands the record to the dialog. The frame is not set here: a later Update shows it if the
    /// selected list then holds this id.
    /// </summary>
    public void pressed(GameObject go)
    {
        dinoListDialog.selectDino(dinoInfo);
    }
}
