/*
 * Shows a villager's three equipment slots for VillagerStatusDialog and lets a tap equip or remove
 * an item. updateInfo compares people.equipments with the dialog's equipBackup and gives each slot
 * a status: 1 means the slot was and still is empty but a matching item is in the backpack (plus
 * marker), and 2 means the slot was empty in the backup but is now filled (minus marker, glow).
 * onTapOnSlot acts on that status and asks the dialog to refresh. Touching a filled slot shows its
 * info bubble, and Update hides every bubble on the next release of the primary button.
 */
using UnityEngine;

public class VillagerEquipmentSlotControl : UIIcon
{
    // My Components
    DatabaseManager                                     dbManager;
    VillagerStatusDialog                                villagerStatusDialog;

    // Components
    [Header("---- Components -----------------------------------")]
    public UIIcon[]                                     slotBGs;                    // [3]
    public Collider2D[]                                 slotColliders;              // [3]
    public SpriteRenderer[]                             slotContents;               // [3]
    public UIIcon[]                                     slotGlows;                  // [3]
    public Animator[]                                   slotAnims;                  // [3]
    public SpriteRenderer[]                             markers;                    // [3]
    public UIIcon[]                                     infoBubbles;                // [3]
    public TextMeshEx[]                                 infoTexts;                  // [3]

    // Resources
    [Header("---- Resources -------------------------------------")]
    public Sprite                                       markerPlus;
    public Sprite                                       markerMinus;
    public Sprite[]                                     greyEquips;

    //Variables
    private int[]                                       slotStatus = new int[3];
    public int                                          slotScore
                                                        {
                                                            // Sum of the slot statuses, so statuses {1, 0, 2}
                                                            // give 3.
                                                            get{
                                                                int total   = 0;
                                                                foreach (int i in slotStatus) {
                                                                    total   += i;
                                                                }
                                                                return  total;
                                                            }
                                                        }
    private People                                      people;
    /// <summary>
    /// Reference equipment ids from the dialog, compared against people.equipments to find slots
    /// that changed.
    /// </summary>
    private int[]                                       equipBackup;
    private bool                                        isShowingBubble;

    // ******************************** initialize ******************************** //
	public void initialize (VillagerStatusDialog villagerStatusDialog)
	{
        dbManager                                       = DatabaseManager.getRuntime ();
        this.villagerStatusDialog                       = villagerStatusDialog;

		// Listeners
        for (int i = 0; i < slotColliders.Length; i ++) {
            UIEventListener listener                    = slotColliders[i].GetComponent<UIEventListener>();
            listener.OnTouchStartDelegateList           += onTouchSlot;
            listener.OnTapDelegateList                  += onTapOnSlot;
            listener.OnDragStartDelegateList            += hideAllInfoBubbles;
        }
	}

    // ******************************** update ******************************** //
    void Update ()
    {
        if (isHiding ()) {
            return;
        }

        // Hide info bubble by touching anywhere else
        if (isShowingBubble && Input.GetMouseButtonUp(0)) {
            // This fires on any release, so a bubble opened by onTouchSlot stays up only until
            // that press ends.
            hideAllInfoBubbles (this.gameObject, Vector2.zero);
        }
    }

    // **************************** update info **************************** //
    private void updateInfo ()
    {
        people                                          = villagerStatusDialog.people;
        equipBackup                                     = villagerStatusDialog.equipBackup;

        hideAllInfoBubbles (this.gameObject, Vector2.zero);

        for (int i = 0; i < slotBGs.Length; i ++) {
            // The frame sprite depends on the villager's iLv.
            slotBGs [i].spriteRenderer.sprite           = dbManager.getEquipmentFrame (people.iLv);
            // A positive id shows the item icon. Zero or negative shows that slot's greyed
            // placeholder.
            slotContents [i].sprite                     = people.equipments [i] > 0 ? dbManager.getItemIcon (people.equipments [i]) : greyEquips [i];

            slotStatus [i]                              = 0;
            if (people.equipments [i] != equipBackup [i]) {
                slotGlows [i].show ();
                // A backup below zero means the slot was empty, so the new item can be removed
                // with a tap.
                if (equipBackup [i] < 0) {
                    markers [i].sprite                  = markerMinus;
                    slotStatus [i]                      = 2;
                }
                else {
                    // Changed away from a real backup item: the slot glows but has no marker and a
                    // tap does nothing.
                    markers [i].sprite                  = null;
                }
            }
            else {
                slotGlows [i].hide ();
                // Unchanged and empty: a tap can equip only if the backpack holds the matching
                // item.
                if (people.equipments [i] < 0 && hasEquipment (i) > 0) {
                    markers [i].sprite                  = markerPlus;
                    slotStatus [i]                      = 1;
                }
                else {
                    markers [i].sprite                  = null;
                }
            }

            // Description text is set only for filled slots. An empty slot keeps its old text, but
            // onTouchSlot never shows its bubble.
            if (people.equipments [i] > 0) {
                infoTexts [i].setText (dbManager.getItemDesc (people.equipments [i]));
            }
        }
    }

    // **************************** utility **************************** //
    private int hasEquipment(int slot)
    {
        // Find the equipment of the villager
        int target                                      = -1;
        // The first setting that matches the villager's type, iLv and slot part wins.
        foreach (PeopleEquipmentSetting pes in dbManager.peopleEquipmentSettings.Values) {
            if (pes.classID == people.type && pes.level == people.iLv && (int)pes.part == slot) {
                target                                  = (int)pes.id;
                break;
            }
        }
        // -1 means no setting matches this type, level and slot.
        if (target < 0) {
            return -1;
        }

        // Cross check with backpack
        ItemInfoObject item                             = dbManager.tribeInfo.backpack.Find (x => x.type == target);
        // A matching setting still returns -1 unless the backpack has an item of that type with
        // amount above zero.
        if (item != null && item.amount > 0) {
            return target;
        }
        else {
            return -1;
        }
    }

    // **************************** Listener **************************** //

    // Touching an equipped slot shows its info bubble
    public void onTouchSlot(GameObject go)
    {
        int slot                                        = go.GetComponent<UIComponent> ().id;
        if (people.equipments [slot] > 0) {
            infoBubbles [slot].show ();
            isShowingBubble                             = true;
        }
    }

    public void onTapOnSlot(GameObject go)
    {
        // Taps do nothing unless the dialog's peopleStatus is idle.
        if (villagerStatusDialog.peopleStatus != VillagerStatusDialog.PeopleStatus.idle) {
            return;
        }

        int slot                                        = go.GetComponent<UIComponent> ().id;
        if (slotStatus [slot] == 1) {
            SFXspeaker.play (gameObject, "click", 0.2f);
            // Equips whatever id the lookup finds now, then the dialog refreshes.
            people.equipments [slot]                    = hasEquipment (slot);
            villagerStatusDialog.updateInfo ();
        }
        else if (slotStatus [slot] == 2) {
            SFXspeaker.play (gameObject, "click+cancel", 0.2f);
            // -1 is the empty-slot value that hasEquipment and the marker logic test for.
            people.equipments [slot]                    = -1;
            villagerStatusDialog.updateInfo ();
        }
    }

    // **************************** Basic Methods **************************** //
    public override void show ()
    {
        // Refreshed before base.show so the slots match the dialog's current villager.
        updateInfo ();
        base.show ();
    }

    public override void hide ()
    {
        for (int i = 0; i < slotGlows.Length; i ++) {
            slotGlows [i].hide ();
            // Restarts each slot's effect animator at its idle state, time 0.
            slotAnims [i].Play ("EquipSlotEffect_Idle", 0, 0);
        }
        hideAllInfoBubbles (this.gameObject, Vector2.zero);

        base.hide ();
    }

    private void hideAllInfoBubbles(GameObject go, Vector2 delta)
    {
        for (int i = 0; i < infoBubbles.Length; i ++) {
            infoBubbles [i].hide ();
        }
        isShowingBubble = false;
    }
}
