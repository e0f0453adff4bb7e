/*
 * Lets the player arrange up to five people into a tower's defense slots by dragging them from a
 * scrolling list or between slots, with a tooltip for each slot's ability. show copies the tower's
 * sequence of person ids into defenseSequence, a working copy that Update, startDragging and
 * stopDragging edit during a drag, with -1 marking an empty slot. dataWriteback later compares
 * that copy with the tower's own list and sends any change to the server, putting the old list
 * back when the response type is 201. Equipped dinos whose trimmed buff matches a slotted person's
 * profession ability mark that slot as enhanced. initialize must run once before show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TowerEditPage : UIIcon
{
    /// <summary>
    /// Number of defense slots; initialize builds exactly this many slot displays and
    /// updateDefenseSequence copies this many ids.
    /// </summary>
    public const int SLOT_COUNT = 5;

    DatabaseManager dbManager;

    [HideInInspector]
    public TowerEditDialog towerEditDialog;

    HouseDialogs houseDialogs;

    SLGHouseManager slgHouseManager;

    public AbilityInfo abilityInfo;

    public PeopleInTowerScrollAdder peopleInTowerScrollAdder;

    public bool isDragging = false;
    /// <summary>
    /// Origin of the current drag: a slot index from 0 to SLOT_COUNT-1, SLOT_COUNT for a person
    /// dragged from the scroll list, or -1 when no drag is running.
    /// </summary>
    int dragFrom = -1;

    /// <summary>
    /// Single villager that follows the pointer during a drag; startDragging activates it, and
    /// stopDragging and show deactivate it.
    /// </summary>
    public Villager peopleDragger;

    public TowerSlotDisplay slotDisplayPrototype;

    [HideInInspector]
    public TowerSlotDisplay[] slotDisplays;

    public Sprite abilityGlowNormal;
    public Sprite abilityGlowEnhanced;

    [HideInInspector]
    public People kickoutPeople = null;

    [HideInInspector]
    public People movePeople;

    public UIIcon backgroundAlpha;

    public GameObject peopleSequence;

    /// <summary>
    /// Working copy of the person id in each slot, indexed by slot, with -1 for an empty slot;
    /// stopDragging edits it and only dataWriteback writes it into the tower.
    /// </summary>
    public List<int> defenseSequence { get; private set; }

    [HideInInspector]
    public Tower tower { get; private set; }

    /// <summary>
    /// Filled by getEnhancedAbilities with, for each equipped dino, the text inside the parentheses
    /// of its defense ability's buffId paired with that dino; entries are matched by string against
    /// profession ability buffIds.
    /// </summary>
    List<Pair<string, DinoDynamicInfoObject>> enhancedAbilities = new List<Pair<string, DinoDynamicInfoObject>>();

    public UIButton changeTypeBtn;
    public Sprite[] changeTypeBtnSprites;
    /// <summary>
    /// Current list layout; reset to Simple on every show and toggled by changePeopleDisplayType.
    /// </summary>
    PeopleInfoDisplay.Type peopleDisplayType;
    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();

        towerEditDialog = transform.parent.GetComponent<TowerEditDialog>();
        houseDialogs = towerEditDialog.houseDialogs;

        slgHouseManager = GameObject.Find("Managers").GetComponent<SLGHouseManager>();

        abilityInfo.initialize();

        peopleInTowerScrollAdder.initializingAdder();
        peopleInTowerScrollAdder.setTowerEditPage(this);

        // Initialize slot display.
        slotDisplays = new TowerSlotDisplay[SLOT_COUNT];
        // Slot 0 reuses the prototype itself; the loop clones it only for the entries still null.
        slotDisplays[0] = slotDisplayPrototype;
        float offset = 1.7f;
        for (int i = 0; i < slotDisplays.Length; i++)
        {
            if (slotDisplays[i] == null)
            {
                // Each clone copies the prototype's parent, scale and rotation and is registered
                // as a child of the parent's UIComponent.
                GameObject go = Instantiate(slotDisplayPrototype.gameObject) as GameObject;
                go.transform.SetParent(slotDisplayPrototype.transform.parent);
                go.transform.localScale = slotDisplayPrototype.transform.localScale;
                go.transform.localEulerAngles = slotDisplayPrototype.transform.localEulerAngles;
                slotDisplays[i] = go.GetComponent<TowerSlotDisplay>();
                slotDisplayPrototype.transform.parent.GetComponent<UIComponent>().addChild(slotDisplays[i]);
            }
            // Spaces slots 1.7 apart and centred on x = 0: slot 0 at -3.4, slot 2 at 0, slot 4 at
            // 3.4.
            slotDisplays[i].transform.localPosition = new Vector3(-offset * 2 + (offset) * i, 0, 0);
            slotDisplays[i].initialize(i);
        }

        defenseSequence = new List<int>();

        // Slot area event listener.
        for (int i = 0; i < slotDisplays.Length; i++)
        {
            // Both touch start and press end open the slot tooltip; Update hides it on any
            // left-button release.
            slotDisplays[i].infoArea.OnTouchStartDelegateList += showSlotAbilityInfo;
            slotDisplays[i].infoArea.OnPressEndDelegateList += showSlotAbilityInfo;

            slotDisplays[i].dragArea.OnDragStartDelegateList += startDragFromSlot;
        }


        UIEventListener changeTypeBtnListener = changeTypeBtn.GetComponent<UIEventListener>();
        // The change-type button turns on the house dialog's changePeopleDisplayType trigger on
        // both tap and press end.
        changeTypeBtnListener.OnTapDelegateList += towerEditDialog.houseDialogs.changePeopleDisplayType.turnOn;
        changeTypeBtnListener.OnPressEndDelegateList += towerEditDialog.houseDialogs.changePeopleDisplayType.turnOn;

        // The page starts hidden; show must be called to load a tower.
        hide();
    }

    public void Update()
    {
        if (isHiding()) return;

        if (isDragging)
        {
            // The dragged villager tracks the pointer 0.8 units below it at its own z, and its
            // skeleton animation is advanced by hand each frame.
            peopleDragger.transform.position = CameraControl.convertMousePositionToWorld(Input.mousePosition, peopleDragger.transform.position.z) + new Vector3(0, -.8f, 0);
            peopleDragger.sAnim.Update(Time.deltaTime);

            // Glows are cleared every frame and relit only on the slot under the pointer, and only
            // where a drop would be accepted; the glow sprite follows the slot's enhanced
            // background as set by updateEnhancement.
            resetSlotEffect();
            int i = getMouseSlotPos();
            if (isVillagerPutable(i))
            {
                slotDisplays[i].abilityGlow.show();
                slotDisplays[i].peopleGlow.show();
                slotDisplays[i].putMessage.hide();

                if (slotDisplays[i].enhancedSlotBg.isHiding())
                {
                    slotDisplays[i].abilityGlow.GetComponent<SpriteRenderer>().sprite = abilityGlowNormal;
                }
                else
                {
                    slotDisplays[i].abilityGlow.GetComponent<SpriteRenderer>().sprite = abilityGlowEnhanced;
                }
            }

            // Releasing the left button ends the drag, and stopDragging accepts or rejects the
            // drop.
            if (Input.GetMouseButtonUp(0))
            {
                stopDragging();
            }
        }

        // Any left-button release hides the ability tooltip, whether or not a drag was running.
        if (Input.GetMouseButtonUp(0))
        {
            hideAbilityInfo();
        }
    }

    /// <summary>
    /// Order matters: tower must come from the dialog before updateDefenseSequence reads it, and
    /// defenseSequence must be filled before updateInfo looks up each slot's person.
    /// </summary>
    public override void show()
    {
        base.show();

        peopleDisplayType = PeopleInfoDisplay.Type.Simple;
        peopleInTowerScrollAdder.setDisplayType(peopleDisplayType);

        tower = towerEditDialog.tower;
        updateDefenseSequence();
        updateChangeTypeBtn();
        updateInfo();

        peopleDragger.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the slots from defenseSequence; an id with no matching person, such as -1, yields a
    /// null person for that slot. updateEnhancement runs after the slots' own updateInfo, so its
    /// icons are the last assigned, and the background dims only in the Complete layout.
    /// </summary>
    public void updateInfo()
    {
        getEnhancedAbilities();

        // slot
        for (int i = 0; i < slotDisplays.Length; i++)
        {
            slotDisplays[i].setTower(tower);
            slotDisplays[i].setPeople(dbManager.tribeInfo.people.Find(x => x.id == defenseSequence[i]));
            slotDisplays[i].updateInfo();
        }

        peopleInTowerScrollAdder.setPeopleInTower(tower);
        updateEnhancement();

        resetSlotEffect();

        if (peopleDisplayType == PeopleInfoDisplay.Type.Simple)
        {
            backgroundAlpha.hide();
        }
        else
        {
            backgroundAlpha.show();
        }
    }

    /// <summary>
    /// Refreshes the tower's own list from the tribe data, then copies its first SLOT_COUNT ids
    /// into the working copy, so drag edits leave the tower untouched until dataWriteback.
    /// </summary>
    public void updateDefenseSequence()
    {
        tower.updateDefenseSequence(dbManager.tribeInfo);

        defenseSequence.Clear();
        for (int i = 0; i < slotDisplays.Length; i++)
        {
            defenseSequence.Add(tower.defendedAreaPeopleSequence[i]);
        }
    }

    public override void hide()
    {
        hideAbilityInfo();
        resetSlotEffect();
        base.hide();
    }

    /// <summary>
    /// Coroutine that sends the edited sequence and does nothing unless at least one slot differs
    /// from the tower's list. The profit speed change is requested first, then the tower's list is
    /// overwritten with the working copy while the old ids are kept in temp. When the response type
    /// is 201, the rank is re-read, the old ids go back into the tower, and the sync message and
    /// the defense-sequence error dialog are shown in turn.
    /// </summary>
    public IEnumerator dataWriteback()
    {
        bool modifiedAbilty = false;
        for (int i = 0; i < defenseSequence.Count; i++)
        {
            if (tower.defendedAreaPeopleSequence[i] != defenseSequence[i])
            {
                modifiedAbilty = true;
                break;
            }
        }

        if (modifiedAbilty)
        {
            // change profit speed
            slgHouseManager.getSLGTower(tower).changeProfitSpeed();

            List<int> temp = new List<int>();
            for (int i = 0; i < tower.defendedAreaPeopleSequence.Count; i++)
            {
                temp.Add(tower.defendedAreaPeopleSequence[i]);
                tower.defendedAreaPeopleSequence[i] = defenseSequence[i];
            }

            ResponseType response = null;
            // The connecting splash covers the request and the optional rank read, and it is
            // hidden before any dialog appears.
            SystemDialog.showConnectingSplash(0.1f);
            yield return StartCoroutine(dbManager.changeDefendedAreaPeopleSequence(tower, x => response = x));

            if (response.type == 201)
            {
                yield return StartCoroutine(dbManager.readRank());
            }

            SystemDialog.hideConnectingSplash();

            if (response.type == 201)
            {
                for (int i = 0; i < tower.defendedAreaPeopleSequence.Count; i++)
                {
                    tower.defendedAreaPeopleSequence[i] = temp[i];
                }
                // The error dialog is turned on only after the confirmDialog coroutine has
                // finished.
                yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "tower", "sync"), string.Empty));
                houseDialogs.changeDefenseSequenceError.turnOn();
            }
        }
    }

    /// <summary>
    /// Coroutine that toggles between Simple and Complete over 0.2 s by tweening the scroll range
    /// from 0 to 1. Going to Complete switches the list and shows the dimmed background first, then
    /// eases out. Going to Simple eases in first and only afterwards hides the background and
    /// switches the list, so the list keeps its Complete look while shrinking. The caller resumes
    /// only when the trigger fires at the end of the sequence, after the button sprite is updated.
    /// </summary>
    public IEnumerator changePeopleDisplayType()
    {
        float time = 0.2f;

        CCActionInterval moveAction = null;
        if (peopleDisplayType == PeopleInfoDisplay.Type.Simple)
        {
            peopleDisplayType = PeopleInfoDisplay.Type.Complete;
            peopleInTowerScrollAdder.setDisplayType(PeopleInfoDisplay.Type.Complete);
            backgroundAlpha.show();
            moveAction = CCEaseOut.Create(CCActionTween.Create(time, updateScrollRange, PeopleInfoDisplay.Type.Complete, 0, 1), 2);
        }
        else
        {
            peopleDisplayType = PeopleInfoDisplay.Type.Simple;
            moveAction = CCSequence.Create(
                CCEaseIn.Create(CCActionTween.Create(time, updateScrollRange, PeopleInfoDisplay.Type.Simple, 0, 1), 2),
                CCCallFunc.Create(backgroundAlpha.hide),
                CCCallFunc.Create(peopleInTowerScrollAdder.gameObject, "setDisplayType", PeopleInfoDisplay.Type.Simple)
            );
        }

        CoroutineUtility.Trigger trigger = new CoroutineUtility.Trigger();

        CocosAction.RunAction(gameObject, CCSequence.Create(
            moveAction,
            CCCallFunc.Create(updateChangeTypeBtn),
            CCCallFunc.Create(trigger.turnOn)
        ));

        yield return StartCoroutine(trigger.wait());
    }

    /// <summary>
    /// Tween callback: value runs from 0 to 1, and arg carries the target display type boxed as
    /// object.
    /// </summary>
    void updateScrollRange(double value, object arg)
    {
        peopleInTowerScrollAdder.resetScrollRange((PeopleInfoDisplay.Type)arg, (float)value);
    }
    /// <summary>
    /// Complete mirrors the button horizontally; Simple shows it unflipped.
    /// </summary>
    void updateChangeTypeBtn()
    {
        SpriteRenderer sr = changeTypeBtn.GetComponent<SpriteRenderer>();
        if (peopleDisplayType == PeopleInfoDisplay.Type.Simple)
        {
            sr.flipX = (false);
        }
        else if (peopleDisplayType == PeopleInfoDisplay.Type.Complete)
        {
            sr.flipX = (true);
        }
    }

    /// <summary>
    /// Finds the occupied slot whose info area raised the event; an empty slot, one without an
    /// ability icon, shows nothing. If the profession ability's buffId matches an entry in
    /// enhancedAbilities, the tooltip adds the dino's name and its ability text at the dino's soul
    /// level below the profession description. Otherwise only the profession description appears.
    /// The anchor sits 0.1 above the area, and showAbilityInfo adds another 0.3.
    /// </summary>
    public void showSlotAbilityInfo(GameObject go)
    {
        for (int i = 0; i < slotDisplays.Length; i++)
        {
            if (slotDisplays[i].abilityIcon.sprite != null && slotDisplays[i].infoArea.gameObject == go)
            {
                People.Profession defenseProfession = slotDisplays[i].villager.data.profession;

                AbilityInfoObject aio = dbManager.abilitySettings[PVPHouse.getDefecneProfessionAbilityID((int)defenseProfession, dbManager)];

                var pair = enhancedAbilities.Find(x => string.Equals(x.first, aio.buffId));
                if (pair == null)
                {
                    showAbilityInfo(defenseProfession, go.transform.position + Vector3.up * 0.1f);
                }
                else
                {
                    DinoDynamicInfoObject ddio = pair.second;
                    AbilityInfoObject defenseAio = dbManager.abilitySettings[dbManager.dinoSettings[ddio.staticDataID].defenseAbilityId];

                    showAbilityInfo(dbManager.localeString("profession",
                        defenseProfession.ToString(), "desc") + "<p><p>" +
                        dbManager.localeString("dinos", ddio.staticDataID, "name") + "： " + dbManager.getAbilityDescWithValue(defenseAio.id, ddio.soulLevel), go.transform.position + Vector3.up * 0.1f);
                }
                break;
            }
        }
    }
    public void hideSlotAbilityInfo(GameObject go)
    {
        hideAbilityInfo();
    }



    /// <summary>
    /// Tooltip for an item in the scroll list, anchored at the item itself.
    /// </summary>
    public void showAbilityInfo(GameObject go)
    {
        People p = peopleInTowerScrollAdder.getDisplayItemByEventListener(go).getPeople();

        showAbilityInfo(p.profession, go.transform.position);
    }
    public void showAbilityInfo(People.Profession profession, Vector3 launchPosition)
    {
        showAbilityInfo(dbManager.localeString("profession", profession.ToString(), "desc"), launchPosition);
    }
    /// <summary>
    /// Every tooltip overload ends here, which lifts the anchor by 0.3 units.
    /// </summary>
    public void showAbilityInfo(string message, Vector3 launchPosition)
    {
        abilityInfo.show(message, launchPosition + Vector3.up * 0.3f);
    }
    public void hideAbilityInfo(GameObject go)
    {
        hideAbilityInfo();
    }

    public void hideAbilityInfo()
    {
        abilityInfo.hide();
    }

    /// <summary>
    /// A drag from the scroll list needs a person with stamina above zero; the list item's villager
    /// is hidden, and SLOT_COUNT is passed as the origin to mark the list.
    /// </summary>
    public void startDraggingVillager(GameObject go, Vector2 delta)
    {
        hideAbilityInfo();

        PeopleInfoDisplay id = peopleInTowerScrollAdder.getDisplayItemByEventListener(go).infoDisplay;

        People p = id.getPeople();

        if (p.stamina > 0)
        {
            id.hideVillager();

            startDragging(p, slotDisplays.Length);
        }
    }

    /// <summary>
    /// Negative equip ids are empty equipment entries and are skipped. The buffId is cut to the
    /// text between the first '(' and the next ')', so "a(b)" becomes "b". Without '(' the text is
    /// kept from its start, but it must contain ')', or String.Remove throws.
    /// </summary>
    void getEnhancedAbilities()
    {
        enhancedAbilities.Clear();
        for (int i = 0; i < tower.equipDinoIds.Count; i++)
        {
            if (tower.equipDinoIds[i] < 0)
                continue;

            DinoDynamicInfoObject ddio = tower.tribalManager.tribe.dinos.Find(x => x.id == tower.equipDinoIds[i]);
            AbilityInfoObject aio = dbManager.abilitySettings[dbManager.dinoSettings[ddio.staticDataID].defenseAbilityId];
            string buff = aio.buffId;

            buff = buff.Remove(0, buff.IndexOf("(") + 1);
            buff = buff.Remove(buff.IndexOf(")"));

            enhancedAbilities.Add(new Pair<string, DinoDynamicInfoObject>(buff, ddio));
        }
    }
    /// <summary>
    /// Records, for each filled slot whose profession ability buffId equals a trimmed dino buff,
    /// that dino's defense ability id; -1 means not enhanced, and only ids above zero are treated
    /// as enhanced. Enhanced slots get the special background, the dino ability's icon and the
    /// enhanced glow sprite, and the others get the normal glow.
    /// </summary>
    void updateEnhancement()
    {
        int[] enhancedSlots = new int[slotDisplays.Length];
        for (int i = 0; i < enhancedSlots.Length; i++)
        {
            enhancedSlots[i] = -1;
        }
        if (enhancedAbilities.Count > 0)
        {
            for (int i = 0; i < defenseSequence.Count; i++)
            {
                if (defenseSequence[i] < 0)
                    continue;
                int p = (int)dbManager.tribeInfo.people.Find(x => x.id == defenseSequence[i]).profession;

                int aid = PVPHouse.getDefecneProfessionAbilityID(p, dbManager);
                string buff = dbManager.abilitySettings[aid].buffId;

                var pair = enhancedAbilities.Find(x => string.Equals(x.first, buff));
                if (pair != null)
                {
                    DinoDynamicInfoObject ddio = pair.second;
                    AbilityInfoObject defenseAio = dbManager.abilitySettings[dbManager.dinoSettings[ddio.staticDataID].defenseAbilityId];

                    enhancedSlots[i] = defenseAio.id;
                }
            }
        }

        for (int i = 0; i < enhancedSlots.Length; i++)
        {
            if (enhancedSlots[i] > 0)
            {
                slotDisplays[i].enhancedSlotBg.show();

                slotDisplays[i].abilityIcon.sprite = dbManager.abilitySettings[enhancedSlots[i]].icon;
                slotDisplays[i].abilityGlow.GetComponent<SpriteRenderer>().sprite = abilityGlowEnhanced;
            }
            else
            {
                slotDisplays[i].enhancedSlotBg.hide();
                slotDisplays[i].abilityGlow.GetComponent<SpriteRenderer>().sprite = abilityGlowNormal;
            }
        }
    }

    /// <summary>
    /// Chooses the dialog by the person's state, checked in order: stamina above zero opens the
    /// move dialog, being healed opens the healing-shrine dialog, and anything else, including a
    /// missing person, opens the kick-out dialog.
    /// </summary>
    public void onTapDisplayFunctionBtn(GameObject go)
    {
        People p = peopleInTowerScrollAdder.getDisplayItemByEventListener(go).getPeople();

        if (p != null && p.stamina > 0)
        {
            movePeople = p;
            houseDialogs.movePeople.turnOn();
        }
        else if (p != null && dbManager.tribeInfo.isHealingSomeone(p.id))
        {
            houseDialogs.towerToHealingShrine.turnOn();
        }
        else
        {
            kickoutPeople = p;
            houseDialogs.kickOut.turnOn();
        }
    }
    /// <summary>
    /// Compares honey with the full-refill cost. When there is enough, the server request is
    /// started without waiting, and the honey is deducted and the person's stamina refilled locally
    /// at once.
    /// </summary>
    public void onTapDisplayAddStaminaBtn(GameObject go)
    {
        if (dbManager.tribeInfo.honey < dbManager.peopleFullStaminaHoneyCost)
        {
            houseDialogs.towerPeopleRefillNotEnough.turnOn();
        }
        else
        {
            List<int> ids = new List<int>();
            People p = peopleInTowerScrollAdder.getDisplayItemByEventListener(go).getPeople();
            ids.Add(p.id);

            StartCoroutine(dbManager.peopleFillStamina(ids));
            dbManager.tribeInfo.honey -= dbManager.peopleFullStaminaHoneyCost;
            p.refillStamina();
        }
    }


    /// <summary>
    /// The chosen person is stored on the parent dialog before the equipment dialog is turned on.
    /// </summary>
    public void onTapDisplayEquipBtn(GameObject go)
    {
        towerEditDialog.equipSelectPeople = peopleInTowerScrollAdder.getDisplayItemByEventListener(go).getPeople();
        houseDialogs.towerShowEquipment.turnOn();
    }

    /// <summary>
    /// The chosen list display is stored on the parent dialog before the unlock dialog is turned
    /// on.
    /// </summary>
    public void onTapDisplayUnlockBtn(GameObject go)
    {
        towerEditDialog.unlockSelectDisplay = peopleInTowerScrollAdder.getDisplayItemByEventListener(go);
        houseDialogs.towerUnlockPeopleSlot.turnOn();
    }

    /// <summary>
    /// Clears both glows on every slot and shows the put hint on each empty, unlocked slot. A slot
    /// counts as empty when it has no ability icon sprite, the same test used by isVillagerPutable
    /// and by the drag and tooltip handlers.
    /// </summary>
    void resetSlotEffect()
    {
        for (int i = 0; i < slotDisplays.Length; i++)
        {
            slotDisplays[i].abilityGlow.hide();
            slotDisplays[i].peopleGlow.hide();
            if (slotDisplays[i].abilityIcon.sprite == null)
            {
                if (!slotDisplays[i].isLocked())
                {
                    slotDisplays[i].putMessage.show();
                }
            }
        }
    }
    /// <summary>
    /// Returns the first slot whose drag-area collider contains the pointer, tested at z = 0, or
    /// SLOT_COUNT when the pointer is over none; stopDragging treats that value as a drop outside
    /// the slots.
    /// </summary>
    int getMouseSlotPos()
    {
        int slotID = slotDisplays.Length;
        for (int i = 0; i < slotDisplays.Length; i++)
        {
            if (slotDisplays[i].dragArea.GetComponent<BoxCollider2D>().OverlapPoint(CameraControl.convertMousePositionToWorld(Input.mousePosition, 0)))
            {
                slotID = i;
                break;
            }
        }
        return slotID;
    }

    /// <summary>
    /// Starts a drag only from an occupied slot; that slot's villager is hidden while the dragger
    /// shows the same person, and dragFrom holds the slot index.
    /// </summary>
    public void startDragFromSlot(GameObject go, Vector2 delta)
    {
        for (int i = 0; i < slotDisplays.Length; i++)
        {
            if (slotDisplays[i].abilityIcon.sprite != null && slotDisplays[i].dragArea.gameObject == go)
            {
                slotDisplays[i].villager.gameObject.SetActive(false);
                startDragging(slotDisplays[i].villager.data, i);
                break;
            }
        }
    }

    /// <summary>
    /// The dragger is rebuilt for the person with the tribe's country and loops the hang_02
    /// animation on track 0.
    /// </summary>
    public void startDragging(People people, int from)
    {
        isDragging = true;
        dragFrom = from;

        peopleDragger.gameObject.SetActive(true);
        peopleDragger.initialize(people, dbManager.tribeInfo.country, true);
        peopleDragger.sAnim.state.SetAnimation(0, "hang_02", true);

        hideAbilityInfo();
    }

    /// <summary>
    /// Settles a drop in three cases. On an acceptable slot the person is placed there, and a slot
    /// origin is emptied, which moves the person: slot 1 to empty slot 3 sets defenseSequence[3] to
    /// the id and defenseSequence[1] to -1. Dropped outside all slots, a slot origin is emptied and
    /// a list origin leaves defenseSequence unchanged. Dropped on the origin or on an occupied or
    /// locked slot, the origin slot's villager reappears, so nothing is swapped. Status, list,
    /// enhancement and glows are refreshed afterwards.
    /// </summary>
    public void stopDragging()
    {
        int i = getMouseSlotPos();

        bool putable = isVillagerPutable(i);
        if (putable)
        {
            defenseSequence[i] = peopleDragger.data.id;
            slotDisplays[i].setPeople(peopleDragger.data);
            slotDisplays[i].updateInfo();
            SFXspeaker.play(gameObject, "villager_put_ability");
        }

        if (putable || i >= slotDisplays.Length)
        {
            if (dragFrom < slotDisplays.Length)
            {
                defenseSequence[dragFrom] = -1;
                slotDisplays[dragFrom].setPeople(null);
                slotDisplays[dragFrom].updateInfo();
                SFXspeaker.play(gameObject, "runes_mosaic");
            }
        }
        else
        {
            if (dragFrom < slotDisplays.Length)
            {
                slotDisplays[dragFrom].villager.gameObject.SetActive(true);
            }
        }
        towerEditDialog.updateStatusValue(true);
        peopleInTowerScrollAdder.updateInfo();
        isDragging = false;
        dragFrom = -1;
        peopleDragger.gameObject.SetActive(false);
        updateEnhancement();
        resetSlotEffect();
    }

    /// <summary>
    /// A drop target must differ from the origin, be a real slot index from 0 to SLOT_COUNT-1, be
    /// unlocked and be empty, so the SLOT_COUNT value from getMouseSlotPos always fails.
    /// </summary>
    bool isVillagerPutable(int target)
    {
        return target != dragFrom && target >= 0 && target < slotDisplays.Length && (!slotDisplays[target].isLocked()) && (slotDisplays[target].abilityIcon.sprite == null);
    }
}
