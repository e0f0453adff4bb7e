/*
 * Shows one guild altar devote slot: the icon of the dino it asks for, progress toward its limit,
 * a full marker with particle effects, and a notification when the tribe owns dinos that qualify
 * for it. What is visible, and whether the slot accepts taps, depends on the altar state machine's
 * upcoming and processing hours and on whether the player belongs to a guild. A tap asks the
 * owning altar dialog to run its dino selection for this slot. setItem, show and updateInfo all
 * end in the same refresh.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildAltarDevoteItemDisplay : UIIcon
{
    DatabaseManager dbManager;
    GuildAltarDialog guildAltarDialog;

    [Header("---- Component handlers ---------------------------")]
    public SpriteRenderer icon;
    public UIIcon fullFrame;
    public UIIcon notification;
    public UILabel value;
    public UIProgressBar progressBar;
    public GameObject manaRitual;

    public GuildAltarDevoteItemInfoObject devoteItem;
    /// <summary>
    /// Set once amount equals limit and cleared when setItem is given another item. An amount that passes the
    /// limit without equalling it does not set it.
    /// </summary>
    public bool isFull;

    public SpriteSheet sprites;

    public void initialize(GuildAltarDialog guildAltarDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.guildAltarDialog = guildAltarDialog;

        sprites = new SpriteSheet("UI/GuildDialog/Textures/AltarDevote");

        // Btn event.
        UIEventListener btn = GetComponent<UIEventListener>();
        btn.OnTapDelegateList += pressed;
        btn.OnPressEndDelegateList += pressed;

        hide();
    }

    // Set devote item info.
    public void setItem(GuildAltarDevoteItemInfoObject devoteItem = null)
    {
        // The check compares by reference, so passing the same object again keeps the full state.
        if (this.devoteItem != devoteItem)
            isFull = false;
        this.devoteItem = devoteItem;
        updateInfo();
    }

    // Update info summary.
    public void updateInfo()
    {
        // Before the hour starts, or when there is no item, the slot shows the unknown icon, hides
        // every detail and ignores taps.
        if (guildAltarDialog.altarFSM.isUpcomingHour() || devoteItem == null)
        {
            collider2D.enabled = false;
            icon.sprite = sprites.get("donate_unknow");
            notification.hide();
            value.hide();
            fullFrame.hide();
            progressBar.hide();
            hideManaRitual();
        }
        else
        {
            showInfo();
            if (guildAltarDialog.altarFSM.isProcessingHour())
            {
                List<DinoDynamicInfoObject> conformDinos = getAltarConformDinos();
                // The notification is shown only while the slot is not full. When the slot is full
                // and matching dinos exist, the notification is left as it was.
                if (conformDinos.Count > 0 && !isFull)
                    notification.show();
                else if (conformDinos.Count <= 0)
                    notification.hide();

                // A negative guild id turns taps off even during the processing hour.
                if (dbManager.guildSummary.id < 0)
                {
                    collider2D.enabled = false;
                }
                else
                {
                    collider2D.enabled = true;
                }
            }
            else
            {
                // Outside the processing hour the details stay visible but the slot ignores taps.
                notification.hide();
                collider2D.enabled = false;
            }
        }
    }

    void showInfo()
    {
        // The item id is used as the key into dinoSettings. The default skin id is padded to three
        // digits, so skin 7 loads "DinoPick_No007".
        icon.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" +
            dbManager.dinoSettings[devoteItem.itemId].defaultSkinId.ToString("000"));

        if (!isFull && devoteItem.amount == devoteItem.limit)
            isFull = true;

        // For example, amount 3 with limit 4 fills the bar to 0.75.
        progressBar.percent = (float)devoteItem.amount / (float)devoteItem.limit;
        value.show();
        progressBar.show();

        if (isFull)
        {
            value.text = "MAX";
            value.color = new Color(123f / 255f, 1, 227f / 255f);
            fullFrame.show();
            showManaRitual();
        }
        else
        {
            value.text = devoteItem.amount + "/" + devoteItem.limit;
            value.color = Color.white;
            fullFrame.hide();
            hideManaRitual();
        }
    }

    public List<DinoDynamicInfoObject> getAltarConformDinos()
    {
        List<DinoDynamicInfoObject> conformDinos = new List<DinoDynamicInfoObject>();
        DinoFilter filter = DinoFilter.filterForAltar();
        // Keeps the tribe's dinos that pass the altar filter and whose static id equals this
        // item's id.
        foreach (DinoDynamicInfoObject d in dbManager.tribeInfo.dinos)
        {
            if (filter.test(d) && d.staticDataID == devoteItem.itemId)
            {
                conformDinos.Add(d);
            }
        }
        return conformDinos;
    }

    // For UIHierarchy.
    public override void show()
    {
        base.show();
        // The refresh runs after the base show, so the detail visibility that updateInfo sets is
        // what remains on screen.
        updateInfo();
    }

    public override void hide()
    {
        hideManaRitual();
        fullFrame.hide();
        notification.hide();
        base.hide();
    }

    // Mana Ritual.
    public void hideManaRitual()
    {
        manaRitual.SetActive(false);
    }

    public void showManaRitual()
    {
        // Does nothing unless the slot is full. Each direct child of the effect object is expected
        // to carry a ParticleSystem, and each one is restarted.
        if (isFull)
        {
            manaRitual.SetActive(true);
            foreach (Transform t in manaRitual.transform)
            {
                t.GetComponent<ParticleSystem>().Play();
            }
        }
    }

    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
    {
        base.setCutoff(_cutoff, _cutoffArea);
    }

    // Btn event.
    public void pressed(GameObject go)
    {
        // The coroutine runs on this component, so Unity stops it if this object is deactivated.
        StartCoroutine(guildAltarDialog.selectDino(this));
    }
}
