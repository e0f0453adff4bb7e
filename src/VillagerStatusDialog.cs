/*
 * Shows one villager's stat breakdown, equipment slots and matching backpack items in a
 * three-column dialog, and plays the sequence that confirms new equipment. open stores the person,
 * copies their three equipment IDs into equipBackup and calls show, which runs updateInfo to
 * rebuild every panel from the person's current state. The four status toggles pick a breakdown
 * page through toggleStatusPages, and Update advances the villager and optional dino skeletons
 * while the dialog is visible. equipAnim uses up the changed items, commits them and refreshes the
 * backup, while close writes equipBackup back into people.equipments, so only confirmed changes
 * survive closing. initialize wires every button once and must run before open, because open and
 * close depend on menuDialogs.
 */
using System.Collections;
using UnityEngine;
using Spine;


public class VillagerStatusDialog : UIDialog
{
    /// <summary>
    /// Set by updatePeopleStatus in priority order (dino rider, then no stamina, then working,
    /// otherwise idle); it decides the background, the equipment column state and whether a dino
    /// model is built.
    /// </summary>
    public enum PeopleStatus
    {
        idle,
        dinoRider,
        working,
        noStamina
    }

    [Header("---- Left Column ----------------------------------")]
    public UILabeledButton[] statusToggles;
    public TextMeshEx baseNameLbl;
    public UILabel baseLbl;
    /// <summary>
    /// Breakdown rows filled top-down by the show*Page methods, with unused rows hidden. An
    /// attacker's DPS page fills six rows (runes, skin, item level, equipment, guild, blessings),
    /// so the array needs at least six entries.
    /// </summary>
    public UIIcon[] detailBars;
    public UIIcon dinoRiderBar;
    public UIButton dinoRiderInfoBtn;
    public UIIcon dinoRiderBubble;
    public TextMeshEx dinoRiderInfoLbl;
    public UIIcon specialAvatarBar;
    public UIButton specialAvatarInfoBtn;
    public UIIcon specialAvatarBubble;
    public TextMeshEx specialAvatarInfoLbl;
    public TextMeshEx totalNameLbl;
    public UILabel totalLbl;
    /// <summary>
    /// Index of the page last shown; updateInfo re-shows it so a refresh keeps the same page. open
    /// resets it to 0 for non-workers and 2 for workers.
    /// </summary>
    private int currentPage;

    [Header("---- Middle Column --------------------------------")]
    public SpriteRenderer background;
    public UILabel nameLbl;
    public UIButton editNicknameBtn;
    public UIIcon elementIcon;
    public UIIcon rankIcon;
    public UILabel hpLbl;
    public UILabel dpsLbl;
    public UILabel prodLbl;
    public UILabel luckLbl;
    public TextMeshEx professionLbl;
    public StarDisplay starDisplay;
    public Transform starShineAnim;
    public VillagerEquipmentSlotControl slotControl;
    /// <summary>
    /// Character preview; it is re-initialised only when the shown person's id differs from
    /// prvPeopleID.
    /// </summary>
    public Villager villager;
    /// <summary>
    /// Skeleton inside an instantiated soldier prefab, present only for dino riders; code removes
    /// the whole prefab by destroying dino.transform.parent.gameObject.
    /// </summary>
    public SkeletonAnimation dino;
    public Transform normalVillagerAnchor;
    public Transform dinoRiderAnchor;
    public Transform dinoAnchor;
    public Animator villagerLevelUpAnim;
    public UIIcon slotHintBG;
    public TextMeshEx slotHintLbl;
    public UILabeledButton peopleListBtn;
    public UILabeledButton equipBtn;

    [Header("---- Right Column ---------------------------------")]
    public UIButton cancelBtn;
    public TextMeshEx backpackTitle;
    /// <summary>
    /// Each icon's id is added to a type-specific base ID to form the backpack item type shown in
    /// that icon.
    /// </summary>
    public VillagerStatusEquipmentDisplay[] equipmentsIcons;
    public Transform highlight;

    [Header("---- Resources ------------------------------------")]
    public Sprite[] elementSprites;
    public Sprite[] rankSprites;
    public Color[] propertyColors;
    public Sprite normalBG;
    public Sprite dinoRiderBG;
    public People people;
    private DatabaseManager dbManager;
    private MenuDialogs menuDialogs;

    /// <summary>
    /// ID of the person whose model is loaded into villager; open sets it to -1 so the next
    /// updateInfo always re-initialises the model.
    /// </summary>
    int prvPeopleID;
    bool allowSwitchVillager;

    [Header("---- Data -----------------------------------------")]
    public int[] equipBackup = new int[3];

    ///////////////////////////////////////////////////////////////////////////////

    public PeopleStatus peopleStatus { get; private set; }

    /// <summary>
    /// 裝備是否被更換過
    /// </summary>
    public bool isAnythingChanged
    {
        get
        {
            // With no person or no backup there is nothing to compare, so no change is reported.
            if (people == null || equipBackup == null) return false;

            // Only the first three slots are compared; for example a backup of {0,5,0} against
            // equipments {0,5,7} returns true at slot 2.
            for (int i = 0; i < 3; i++)
            {
                if (people.equipments[i] != equipBackup[i]) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Caches the database manager and the MenuDialogs component on the parent, sets the localized
    /// static labels, and subscribes tap and press-end handlers for every button. It ends by hiding
    /// the dialog, so it stays invisible until open is called.
    /// </summary>
    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        // The nickname, close, confirm-equip and people-list buttons call turnOn on objects held
        // by menuDialogs, so those flows run there rather than in this dialog.
        menuDialogs = transform.parent.GetComponent<MenuDialogs>();
        slotControl.initialize(this);

        transform.Find("LeftPanel/Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dinoInfo", "toggleDino"));
        dinoRiderBar.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "villagerStatus", "dinoRiderHint"));
        specialAvatarBar.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "villagerStatus", "specialAvatarHint"));
        totalNameLbl.setText(dbManager.localeString("dialogs", "dinoInfo", "total"));

        peopleListBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "villagerStatus", "peopleListBtn"));
        equipBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "villagerStatus", "confirmEquipBtn"));

        transform.Find("RightPanel/Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "villagerStatus", "equipmentTitle"));

        UIEventListener listener;
        listener = dinoRiderInfoBtn.GetComponent<UIEventListener>();
        // Tap and press-end both get the same handler, so either gesture opens the info bubble.
        listener.OnTapDelegateList += showDinoRiderBubble;
        listener.OnPressEndDelegateList += showDinoRiderBubble;
        listener = specialAvatarInfoBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += showSpecialAvatarBubble;
        listener.OnPressEndDelegateList += showSpecialAvatarBubble;
        listener = dinoRiderBubble.GetComponent<UIEventListener>();
        // Each bubble hides itself as soon as a touch starts on it.
        listener.OnTouchStartDelegateList += hideDinoRiderBubble;
        listener = specialAvatarBubble.GetComponent<UIEventListener>();
        listener.OnTouchStartDelegateList += hideSpecialAvatarBubble;

        listener = editNicknameBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.villagerEditNickname.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.villagerEditNickname.turnOn;

        listener = cancelBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.closeVillagerStatusDialog.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.closeVillagerStatusDialog.turnOn;
        
        // All four toggles share one handler; the page is chosen from the pressed object's id, not
        // from the loop index.
        for (int i = 0; i < 4; i++)
        {
            listener = statusToggles[i].GetComponent<UIEventListener>();
            listener.OnTapDelegateList += onStatusTogglePressed;
            listener.OnPressEndDelegateList += onStatusTogglePressed;
        }
        
        listener = equipBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.equipPeopleEquipments.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.equipPeopleEquipments.turnOn;

        listener = peopleListBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += menuDialogs.openPeopleListFromVillagerStatusDialog.turnOn;
        listener.OnPressEndDelegateList += menuDialogs.openPeopleListFromVillagerStatusDialog.turnOn;

        // hide resets every sub-element, so the dialog starts in a clean hidden state.
        hide();
    }

    void Update()
    {
        // The Spine skeletons are advanced by hand with the frame time, and only while the dialog
        // is visible.
        if (isHiding()) return;
        villager.sAnim.Update(Time.deltaTime);
        // dino exists only while a dino rider is shown, hence the null check.
        if (dino != null) dino.Update(Time.deltaTime);
    }


    /// <summary>
    /// Rebuilds the whole dialog from people, so people must be set first. The page is rebuilt
    /// first; status-dependent parts come after updatePeopleStatus. It is called from show and
    /// again at the end of equipAnim.
    /// </summary>
    public void updateInfo()
    {
        toggleStatusPages(currentPage);

        //
        //==============================================================================
        // Button Toggle
        if (people.type != People.Type.worker)
        {
            statusToggles[0].show();
            statusToggles[1].show();
            statusToggles[2].hide();
            statusToggles[3].hide();
        }
        else
        {
            statusToggles[0].hide();
            statusToggles[1].hide();
            statusToggles[2].show();
            statusToggles[3].show();
        }
        //
        //==============================================================================
        // dinoRider hint

        if (people.type == People.Type.attacker && !people.isDinoRider)
        {
            // The profession value is offset by 1000 and cast back to the enum, and its name
            // becomes the locale key; a profession with value 3 becomes 1003.
            People.Profession proKind = (People.Profession)(100 * 10 + (int)people.profession);
            var s = string.Format(dbManager.localeString("dialogs", "villagerStatus", "dinoRiderDesc"), dbManager.localeString("profession", proKind.ToString(), "name"));
            s += dbManager.localeString("profession", proKind.ToString(), "desc");
            dinoRiderInfoLbl.setText(s);
        }

        if (people.type == People.Type.attacker && people.hasSpecialAvatarAbility)
        {
            // Settings are looked up by avatar ID; the dino's name is formatted into the
            // description, then each ability description is appended.
            SpecialAvatarSetting setting = dbManager.specialAvatarSettings[people.avatar.getAvatarID()];
            var s = dbManager.localeString("dialogs", "villagerStatus", "specialAvatarDesc");
            s = string.Format(s, dbManager.localeString("dinos", setting.dinoStaticID.ToString(), "name"));
            for (int i = 0; i < setting.abilityIDs.Length; i++)
            {
                s += dbManager.localeString("abilities", setting.abilityIDs[i], "desc");
                // The separator goes between descriptions only, so three abilities give desc1,
                // separator, desc2, separator, desc3.
                if (i != (setting.abilityIDs.Length - 1)) s += dbManager.localeString("dialogs", "symbol", "dayton");
            }
            specialAvatarInfoLbl.setText(s);
        }

        // Must run before the background, equipment column and dino code below, since they all
        // read peopleStatus.
        updatePeopleStatus();

        //
        //==============================================================================
        // Naked status ------------------------------------------
        nameLbl.textEx = people.nickname;
        // The element and rank enum values index the sprite arrays directly, so those arrays must
        // follow enum order.
        elementIcon.spriteRenderer.sprite = elementSprites[(int)people.element];
        rankIcon.spriteRenderer.sprite = rankSprites[(int)people.rank];

        // background
        background.sprite = peopleStatus == PeopleStatus.dinoRider ? dinoRiderBG : normalBG;

        //
        //==============================================================================
        // Properties ------------------------------------------
        if (people.type != People.Type.worker)
        {
            // Non-workers show only HP and DPS; the other two labels are blanked so stale worker
            // values don't remain.
            hpLbl.textEx = "HP:" + people.hp;
            dpsLbl.textEx = "DPS:" + people.dps;
            prodLbl.textEx = string.Empty;
            luckLbl.textEx = string.Empty;
        }
        else
        {
            hpLbl.textEx = string.Empty;
            dpsLbl.textEx = string.Empty;
            prodLbl.textEx = "Prod:" + people.productivity;
            luckLbl.textEx = "Luck:" + people.luck;
        }

        professionLbl.setText(dbManager.localeString("profession", people.profession.ToString(), "name"));

        //
        //==============================================================================
        // Stars ------------------------------------------
        starDisplay.show(people.iLv, 5 - people.iLv);

        //
        //==============================================================================
        // EquipmentSlot & ItemIcons ------------------------------------------
        switch (peopleStatus)
        {
            // Only an idle villager can equip; the confirm button is enabled only while some slot
            // differs from equipBackup.
            case VillagerStatusDialog.PeopleStatus.idle:

                slotControl.show();
                // The hint depends on whether the slot control reports a positive slot score.
                if (slotControl.slotScore > 0) slotHintLbl.setText(dbManager.localeString("dialogs", "villagerStatus", "equipHint"));
                else slotHintLbl.setText(dbManager.localeString("dialogs", "villagerStatus", "noEquipHint"));
                slotHintBG.show();
                equipBtn.enabled = isAnythingChanged;
                equipBtn.show();
                break;
            // Riders get no equipment column at all, while working and no-stamina villagers still
            // see their slots with a can't-equip hint.
            case VillagerStatusDialog.PeopleStatus.dinoRider:

                slotControl.hide();
                slotHintBG.hide();
                equipBtn.hide();
                break;
            case VillagerStatusDialog.PeopleStatus.working:

                slotControl.show();
                slotHintLbl.setText(dbManager.localeString("dialogs", "villagerStatus", "cantEquip", "working"));
                slotHintBG.show();
                equipBtn.hide();
                break;
            case VillagerStatusDialog.PeopleStatus.noStamina:

                slotControl.show();
                slotHintLbl.setText(dbManager.localeString("dialogs", "villagerStatus", "cantEquip", "noStamina"));
                slotHintBG.show();
                equipBtn.hide();
                break;
        }

        // The model is rebuilt only for a new person, so refreshes for the same person do not
        // restart its current animation.
        if (prvPeopleID != people.id)
        {
            villager.initialize(people, dbManager.tribeInfo.country, true);
            villager.sAnim.state.SetAnimation(0, "idle_village", true);
            prvPeopleID = people.id;
        }

        if (peopleStatus == PeopleStatus.dinoRider)
        {
            // Riders stand at the rider anchor with a dino model under them.
            villager.transform.position = dinoRiderAnchor.position;

            string professionStr = ((int)people.profession).ToString();
            // An existing dino whose parent name differs from the expected string is destroyed, so
            // the block below builds one for the current profession.
            if (dino != null && dino.transform.parent.name != ("Soldier_" + professionStr + "_UI(Clone"))
            {
                Destroy(dino.transform.parent.gameObject);
                dino = null;
            }

            if (dino == null)
            {
                // The prefab is placed at dinoAnchor; its "Soldier" child holds the skeleton,
                // which is started looping and ticked once right away.
                Transform newDino = Instantiate(AssetBundleResources.getSoldierUIPrefab(professionStr), dinoAnchor.position, Quaternion.identity) as Transform;
                dino = newDino.Find("Soldier").GetComponent<SkeletonFixedAnimation>();

                dino.state.SetAnimation(0, "idle_ui", true);
                dino.Update(Time.deltaTime);
            }
        }
        else
        {
            // Non-riders stand at the normal anchor and any leftover dino prefab is destroyed.
            villager.transform.position = normalVillagerAnchor.position;
            if (dino != null)
            {
                Destroy(dino.transform.parent.gameObject);
                dino = null;
            }
        }

        //
        //==============================================================================
        // Backpack ------------------------------------------
        backpackTitle.setText(dbManager.localeString("dialogs", "villagerStatus", people.type.ToString(), "equip"));

        // Item type = base + icon id: attacker 4111, defender 4211, any other type 4311. For
        // example a defender icon with id 2 looks up type 4213.
        int baseID;
        switch (people.type)
        {
            case People.Type.attacker:
                baseID = 4111;
                break;
            case People.Type.defender:
                baseID = 4211;
                break;
            default:
                baseID = 4311;
                break;
        }

        for (int i = 0; i < equipmentsIcons.Length; i++)
        {
            int itemID = baseID + equipmentsIcons[i].id;
            ItemInfoObject item = dbManager.tribeInfo.backpack.Find(x => x.type == itemID);
            // Items missing from the backpack are shown with an amount of 0.
            int amount = item != null ? item.amount : 0;
            equipmentsIcons[i].setData((DatabaseManager.ItemType)(itemID), amount);
        }
        // Riders move the highlight to a fixed position; others highlight icon iLv*3-2 (index 1 at
        // iLv 1, 4 at iLv 2), which needs iLv of at least 1 and enough icons.
        highlight.position = people.isDinoRider ? new Vector3(0f, 0f, 60f) : equipmentsIcons[people.iLv * 3 - 2].transform.position + Vector3.up * 0.03f;

    }

    /// <summary>
    /// Earlier checks win: a rider with zero stamina is still dinoRider. A person counts as working
    /// if any production entry carries their id.
    /// </summary>
    private void updatePeopleStatus()
    {
        if (people.isDinoRider)
        {
            peopleStatus = PeopleStatus.dinoRider;
            return;
        }

        if (people.stamina <= 0)
        {
            peopleStatus = PeopleStatus.noStamina;
            return;
        }

        foreach (ProduceData val in dbManager.tribeInfo.produceDataList.Values)
        {
            if (val.peopleID == people.id)
            {
                peopleStatus = PeopleStatus.working;
                return;
            }
        }

        peopleStatus = PeopleStatus.idle;
    }

    //
    //==============================================================================
    // Naked status ------------------------------------------

    private void showHpPage()
    {
        // Builds a running total: base, plus runes and skin for attackers, plus item level and
        // equipment, then the guild bonus as a fraction of that flat sum. Example: base 100, runes
        // 10, skin 0, item level 20, equipment 30 gives 160; a guild value of 0.1 shows +16 and a
        // total of floor(160 x 1.1) = 176.
        float nakedVal = people.nakedValue(People.BuffFilter.hp);

        // base
        baseNameLbl.setText(dbManager.localeString("dialogs", "dinoInfo", "hpDetail", "base"));
        baseLbl.text = Mathf.FloorToInt(nakedVal).ToString("0");

        // i is the next free detail row; rows differ by type, since only attackers have rune and
        // skin rows.
        int i = 0;

        // runes
        if (people.type == People.Type.attacker)
        {
            float buffVal = people.buffFromRunes(People.BuffFilter.hp);
            detailBars[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dinoInfo", "rune"));
            detailBars[i].transform.Find("Amount").GetComponent<UILabel>().text = "+" + Mathf.FloorToInt(buffVal).ToString("0");
            detailBars[i].show();
            i++;

            // skins
            buffVal = people.buffFromSkin(People.BuffFilter.hp);
            detailBars[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dinoInfo", "skin"));
            detailBars[i].transform.Find("Amount").GetComponent<UILabel>().text = "+" + Mathf.FloorToInt(buffVal).ToString("0");
            detailBars[i].show();
            i++;

            nakedVal += people.buffFromRunes(People.BuffFilter.hp) + people.buffFromSkin(People.BuffFilter.hp);
        }

        // iLv
        {
            float buffVal = people.buffFromILv(People.BuffFilter.hp);
            detailBars[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "villagerStatus", "iLvBonus"));
            detailBars[i].transform.Find("Amount").GetComponent<UILabel>().text = "+" + Mathf.FloorToInt(buffVal).ToString("0");
            detailBars[i].show();
            i++;
        }

        // equipment
        {
            float buffVal = people.buffFromEquipments(People.BuffFilter.hp);
            detailBars[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "villagerStatus", "equipments"));
            detailBars[i].transform.Find("Amount").GetComponent<UILabel>().text = "+" + Mathf.FloorToInt(buffVal).ToString("0");
            detailBars[i].show();
            i++;

            nakedVal += people.buffFromILv(People.BuffFilter.hp) + people.buffFromEquipments(People.BuffFilter.hp);
        }

        // guild
        {
            // Computed after all flat bonuses are added, so the row shows the guild share of the
            // flat sum; moving this block earlier would change the shown amount.
            float buffVal = people.buffFromGuild(People.BuffFilter.hp) * nakedVal;
            detailBars[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dinoInfo", "band"));
            detailBars[i].transform.Find("Amount").GetComponent<UILabel>().text = "+" + Mathf.FloorToInt(buffVal).ToString("0");
            detailBars[i].show();
            i++;
        }

        // The last filled row is the anchor for the rider and special-avatar bars, which stack 0.3
        // units apart below it.
        Vector3 pos = detailBars[i - 1].transform.position;
        for (; i < detailBars.Length; i++)
            detailBars[i].hide();

        // dinoRider / specialAvatar bar
        i = 1;
        if (people.type == People.Type.attacker && !people.isDinoRider)
        {
            dinoRiderBar.transform.position = pos + (i * 0.3f) * Vector3.down;
            dinoRiderBar.show();
            i++;
        }

        if (people.type == People.Type.attacker && people.hasSpecialAvatarAbility)
        {
            specialAvatarBar.transform.position = pos + (i * 0.3f) * Vector3.down;
            specialAvatarBar.show();
            i++;
        }

        // Total
        nakedVal *= 1f + people.buffFromGuild(People.BuffFilter.hp);
        totalNameLbl.color = propertyColors[0];
        totalLbl.color = propertyColors[0];
        totalLbl.text = Mathf.FloorToInt(nakedVal).ToString("0");
    }

    /// <summary>
    /// Same flow as the HP page, plus a blessing row. Guild and blessing are both fractions of the
    /// flat sum and are added, not compounded. Example: flat 200, guild 0.1, blessing 0.05 shows
    /// +20 and +10, and a total of floor(200 x 1.15) = 230.
    /// </summary>
    private void showDpsPage()
    {
        float nakedVal = people.nakedValue(People.BuffFilter.dps);

        baseNameLbl.setText(dbManager.localeString("dialogs", "dinoInfo", "dpsDetail", "base"));
        baseLbl.text = Mathf.FloorToInt(nakedVal).ToString("0");

        int i = 0;

        // runes
        if (people.type == People.Type.attacker)
        {
            float buffVal = people.buffFromRunes(People.BuffFilter.dps);
            detailBars[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dinoInfo", "rune"));
            detailBars[i].transform.Find("Amount").GetComponent<UILabel>().text = "+" + Mathf.FloorToInt(buffVal).ToString("0");
            detailBars[i].show();
            i++;

            // skins
            buffVal = people.buffFromSkin(People.BuffFilter.dps);
            detailBars[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dinoInfo", "skin"));
            detailBars[i].transform.Find("Amount").GetComponent<UILabel>().text = "+" + Mathf.FloorToInt(buffVal).ToString("0");
            detailBars[i].show();
            i++;

            nakedVal += people.buffFromRunes(People.BuffFilter.dps) + people.buffFromSkin(People.BuffFilter.dps);
        }

        // iLv
        {
            float buffVal = people.buffFromILv(People.BuffFilter.dps);
            detailBars[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "villagerStatus", "iLvBonus"));
            detailBars[i].transform.Find("Amount").GetComponent<UILabel>().text = "+" + Mathf.FloorToInt(buffVal).ToString("0");
            detailBars[i].show();
            i++;
        }

        // equipment
        {
            float buffVal = people.buffFromEquipments(People.BuffFilter.dps);
            detailBars[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "villagerStatus", "equipments"));
            detailBars[i].transform.Find("Amount").GetComponent<UILabel>().text = "+" + Mathf.FloorToInt(buffVal).ToString("0");
            detailBars[i].show();
            i++;

            nakedVal += people.buffFromILv(People.BuffFilter.dps) + people.buffFromEquipments(People.BuffFilter.dps);
        }

        // guild
        {
            float buffVal = people.buffFromGuild(People.BuffFilter.dps) * nakedVal;
            detailBars[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dinoInfo", "band"));
            detailBars[i].transform.Find("Amount").GetComponent<UILabel>().text = "+" + Mathf.FloorToInt(buffVal).ToString("0");
            detailBars[i].show();
            i++;
        }

        // blessings
        {
            // Uses the same flat sum as the guild row, not the value after the guild bonus.
            float buffVal = people.buffFromBlessing(People.BuffFilter.dps) * nakedVal;
            detailBars[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dinoInfo", "blessings"));
            detailBars[i].transform.Find("Amount").GetComponent<UILabel>().text = "+" + Mathf.FloorToInt(buffVal).ToString("0");
            detailBars[i].show();
            i++;
        }

        Vector3 pos = detailBars[i - 1].transform.position;
        for (; i < detailBars.Length; i++)
            detailBars[i].hide();

        // dinoRider / specialAvatar bar
        i = 1;
        if (people.type == People.Type.attacker && !people.isDinoRider)
        {
            dinoRiderBar.transform.position = pos + (i * 0.3f) * Vector3.down;
            dinoRiderBar.show();
            i++;
        }

        if (people.type == People.Type.attacker && people.hasSpecialAvatarAbility)
        {
            specialAvatarBar.transform.position = pos + (i * 0.3f) * Vector3.down;
            specialAvatarBar.show();
            i++;
        }

        // Total
        nakedVal *= 1f + people.buffFromGuild(People.BuffFilter.dps) + people.buffFromBlessing(People.BuffFilter.dps);
        totalNameLbl.color = propertyColors[1];
        totalLbl.color = propertyColors[1];
        totalLbl.text = Mathf.FloorToInt(nakedVal).ToString("0");
    }

    private void showProdPage()
    {
        // Workers have only item-level and equipment rows. The base is printed with ToString
        // instead of being floored.
        baseNameLbl.setText(dbManager.localeString("dialogs", "villagerStatus", "prod"));
        baseLbl.text = people.nakedValue(People.BuffFilter.prod).ToString();

        int i = 0;

        // iLv
        {
            float buffVal = people.buffFromILv(People.BuffFilter.prod);
            detailBars[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "villagerStatus", "iLvBonus"));
            detailBars[i].transform.Find("Amount").GetComponent<UILabel>().text = "+" + Mathf.FloorToInt(buffVal).ToString("0");
            detailBars[i].show();
            i++;
        }

        // equipment
        {
            float buffVal = people.buffFromEquipments(People.BuffFilter.prod);
            detailBars[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "villagerStatus", "equipments"));
            detailBars[i].transform.Find("Amount").GetComponent<UILabel>().text = "+" + Mathf.FloorToInt(buffVal).ToString("0");
            detailBars[i].show();
            i++;
        }

        for (; i < detailBars.Length; i++)
            detailBars[i].hide();

        // Total
        totalNameLbl.color = propertyColors[2];
        totalLbl.color = propertyColors[2];
        // The total is the stored productivity value, not a sum of the rows shown above.
        totalLbl.text = people.productivity.ToString();
    }

    private void showLuckPage()
    {
        // Same layout as the productivity page; the total is the stored luck value.
        baseNameLbl.setText(dbManager.localeString("dialogs", "villagerStatus", "luck"));
        baseLbl.text = people.nakedValue(People.BuffFilter.luck).ToString();

        int i = 0;

        // iLv
        {
            float buffVal = people.buffFromILv(People.BuffFilter.luck);
            detailBars[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "villagerStatus", "iLvBonus"));
            detailBars[i].transform.Find("Amount").GetComponent<UILabel>().text = "+" + Mathf.FloorToInt(buffVal).ToString("0");
            detailBars[i].show();
            i++;
        }

        // equipment
        {
            float buffVal = people.buffFromEquipments(People.BuffFilter.luck);
            detailBars[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "villagerStatus", "equipments"));
            detailBars[i].transform.Find("Amount").GetComponent<UILabel>().text = "+" + Mathf.FloorToInt(buffVal).ToString("0");
            detailBars[i].show();
            i++;
        }

        for (; i < detailBars.Length; i++)
            detailBars[i].hide();

        // Total
        totalNameLbl.color = propertyColors[3];
        totalLbl.color = propertyColors[3];
        totalLbl.text = people.luck.ToString();
    }

    //
    //==============================================================================
    // Follow method in MenuDialogs
    public void open(bool animated, People people, bool allowSwitchVillager)
    {
        // With no person, the close flow is triggered and the dialog is never shown.
        if (people == null)
        {
            menuDialogs.closeVillagerStatusDialog.turnOn();
            return;
        }

        // Workers open on the productivity page, everyone else on HP.
        currentPage = people.type != People.Type.worker ? 0 : 2;
        this.people = people;
        // Forces the model to be rebuilt even when the same person is reopened.
        prvPeopleID = -1;

        // The snapshot must be taken before show, because updateInfo reads isAnythingChanged to
        // enable the confirm button.
        for (int i = 0; i < 3; i++)
            equipBackup[i] = people.equipments[i];

        // The parameter only controls whether the people-list button is enabled.
        peopleListBtn.enabled = allowSwitchVillager;

        show();

        if (animated)
        {
            // The bounce effect and sound play only for animated opens.
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
    }

    public void close()
    {
        // Unconfirmed try-ons are undone here; after equipAnim the backup already matches, so
        // confirmed equipment stays.
        for (int i = 0; i < 3; i++)
            people.equipments[i] = equipBackup[i];

        hide();
    }

    public override void show()
    {
        // The content is rebuilt before the dialog appears, and the villager is re-activated
        // because hide deactivates it.
        updateInfo();
        villager.gameObject.SetActive(true);
        base.show();
    }

    public override void hide()
    {
        foreach (var toggle in statusToggles) toggle.hide();
        foreach (var val in detailBars) val.hide();
        dinoRiderBar.hide();
        dinoRiderBubble.hide();
        specialAvatarBar.hide();
        specialAvatarBubble.hide();
        starDisplay.hide();
        starShineAnim.gameObject.SetActive(false);
        slotControl.hide();
        slotHintBG.hide();
        villager.gameObject.SetActive(false);
        // Resets the level-up animator to its idle state at time 0, so an interrupted level-up
        // doesn't resume on the next open.
        villagerLevelUpAnim.Play("VillagerLevelUpAnim_Idle", 0, 0);
        // Removes the whole dino prefab instance; for riders, the next updateInfo builds a new
        // one.
        if (dino != null) Destroy(dino.transform.parent.gameObject);
        equipBtn.hide();
        base.hide();
    }

    public void onStatusTogglePressed(GameObject go)
    {
        // The pressed object's UIComponent id is the page index.
        toggleStatusPages(go.GetComponent<UIComponent>().id);
    }

    private void toggleStatusPages(int id)
    {
        // The builders are listed in toggle order, so the toggle index and the page index are the
        // same.
        var actions = new System.Action[4] { showHpPage, showDpsPage, showProdPage, showLuckPage };

        for (int i = 0; i < 4; i++)
        {
            if (id == i)
            {
                actions[i].Invoke();
                // The active page's toggle is disabled so it can't be pressed again, and all
                // others are enabled. An id outside 0 to 3 runs no page but still enables every
                // toggle and is stored.
                statusToggles[i].enabled = false;
            }
            else statusToggles[i].enabled = true;
        }

        currentPage = id;
    }

    /// <summary>
    /// Coroutine run when equipment is confirmed. For each changed slot it uses up one backpack
    /// item, clears the marker, triggers the slot animation and waits 0.2 s. It then starts the
    /// save, raises the item level if possible and plays either the level-up or the plain refresh
    /// sequence.
    /// </summary>
    public IEnumerator equipAnim()
    {
        // Disabled for the whole sequence so the confirmation can't run twice.
        equipBtn.enabled = false;

        for (int i = 0; i < 3; i++)
        {
            if (people.equipments[i] == equipBackup[i]) continue;
            ItemInfoObject item = dbManager.tribeInfo.backpack.Find(x => x.type == people.equipments[i]);
            // A new item missing from the backpack is skipped without a decrement.
            if (item != null) item.amount--;
            slotControl.markers[i].sprite = null;
            slotControl.slotGlows[i].hide();
            slotControl.slotAnims[i].SetTrigger("go");
            // The sound is scheduled 0.6 s later on its own coroutine, so it overlaps the next
            // slot's 0.2 s step.
            StartCoroutine(delay(0.6f, () => { SFXspeaker.play(this.gameObject, "runes_mosaic", 1f); }));
            yield return new WaitForSeconds(0.2f);
        }

        // The save coroutine is started but not waited on; the level check and backup update run
        // at once.
        StartCoroutine(dbManager.changePeopleEquipments(people));
        bool levelup = people.increaseILv();
        // Once the backup is refreshed, isAnythingChanged becomes false and close no longer
        // reverts these slots.
        for (int i = 0; i < 3; i++)
            equipBackup[i] = people.equipments[i];

        if (levelup)
        {
            SFXspeaker.play(gameObject, "recall", 1f);
            // Level-up order: sound, 0.2 s, level-up animation, 0.5 s, then updateInfo, so the
            // panels show the new level only after the effect starts.
            yield return new WaitForSeconds(0.2f);  // level up时间不变

            villagerLevelUpAnim.SetTrigger("go");
            yield return new WaitForSeconds(0.5f);  // level up时间不变
            updateInfo();

            // One happy animation, then three queued repeats of a second one, then the looping
            // idle.
            villager.sAnim.state.SetAnimation(0, "action_happy_01", false);
            villager.sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
            villager.sAnim.state.AddAnimation(0, "action_happy_05", false, 0);
            villager.sAnim.state.AddAnimation(0, "action_happy_05", false, 0);
            villager.sAnim.state.AddAnimation(0, "idle_village", true, 0);

            if (!people.isDinoRider)
            {
                // Shows the old star count first (iLv-1 and 6-iLv, still summing to five), then
                // puts the shine on the newly gained star at index iLv-1, slightly toward the
                // camera. For example a new iLv of 3 shows 2 and 3, shines index 2, then shows 3
                // and 2.
                starDisplay.show(this.people.iLv - 1, 6 - this.people.iLv);
                yield return new WaitForSeconds(0.5f);
                starShineAnim.position = starDisplay.potentialStars[people.iLv - 1].transform.position + Vector3.back * 0.1f;
                starShineAnim.gameObject.SetActive(true);
                yield return new WaitForSeconds(0.2f);
                starDisplay.show(people.iLv, 5 - people.iLv);
            }
            yield return new WaitForSeconds(0.5f);
            starShineAnim.gameObject.SetActive(false);
        }
        else
        {
            // Without a level-up, only a short wait before the refresh.
            yield return new WaitForSeconds(0.4667f);
            updateInfo();
        }
    }

    /// <summary>
    /// Runs action after sec seconds; equipAnim uses it to schedule sounds without blocking its own
    /// timing.
    /// </summary>
    private IEnumerator delay(float sec, System.Action action)
    {
        yield return new WaitForSeconds(sec);
        action.Invoke();
    }

    public void showDinoRiderBubble(GameObject go)
    {
        // Opened from the info button; the bubble hides itself on the next touch.
        dinoRiderBubble.show();
    }
    public void hideDinoRiderBubble(GameObject go)
    {
        dinoRiderBubble.hide();
    }


    public void showSpecialAvatarBubble(GameObject go)
    {
        // Same pattern as the dino rider bubble.
        specialAvatarBubble.show();
    }
    public void hideSpecialAvatarBubble(GameObject go)
    {
        specialAvatarBubble.hide();
    }
}
