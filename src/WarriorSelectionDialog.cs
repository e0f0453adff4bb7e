/*
 * Lets the player assign up to two attacker villagers to one dino by dragging between a horizontal
 * villager list and two slots. dragFrom records where the current drag started: 0 means no drag, 1
 * or 2 a slot, and 3 the list. Update moves a villager figure after the cursor, and on mouse
 * release stopDrag equips or unequips depending on where it lands. Edits go straight into the
 * dino's equipPeopleIds. close sends one change request, and only when those ids differ from the
 * copy taken at open. Button presses turn on triggers of the parent DinoDialogs, with the chosen
 * villager left in activatedPeople.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WarriorSelectionDialog : UIDialog
{
    DatabaseManager dbManager;
    DinoDialogs dinoDialogs;

    public UIButton warriorListUpBtn;
    public UIButton warriorListDownBtn;
    public SoldierInfoBubble soldierInfoBubble;
    public WarriorSelectionScrollAdder scrollAdder;
    /// <summary>
    /// True while the profession bubble is up; any left mouse release seen in Update closes it.
    /// </summary>
    bool isAbilityInfoShowing = false;

    public DinoDynamicInfoObject dinoInfo;

    public PeopleInfoDisplay.Type displayType { get; private set; }

    public WarriorSelectionDisplay activatedDisplay;
    public People activatedPeople;

    public BoxCollider2D slot1;
    public BoxCollider2D slot2;
    public WarriorDropPanel dropArea1;
    public WarriorDropPanel dropArea2;

    public UIIcon glow1;
    public UIIcon glow2;

    /// <summary>
    /// A copy of equipPeopleIds taken in open and compared against in close.
    /// </summary>
    List<int> equippedVillagerBackup = new List<int>();

    public Villager dragger;
    /// <summary>
    /// 0 means no drag, 1 slot one, 2 slot two, 3 the list.
    /// </summary>
    int dragFrom=0;
    /// <summary>
    /// Fed each frame's cursor position during a drag, and its value places the dragger. startDrag
    /// clears it so that positions from an earlier drag are not reused.
    /// </summary>
    AverageTrack route = new AverageTrack(8);

    public Sprite emptyWarriorIcon;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        // The parent object must carry DinoDialogs, because the buttons below turn on its
        // triggers.
        dinoDialogs = transform.parent.GetComponent<DinoDialogs>();

        soldierInfoBubble.initialize();
        scrollAdder.initialize(this);
        dropArea1.initialize(this);
        dropArea2.initialize(this);

        transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "zoo", "equipWarrior"));

        UIEventListener cancelBtn = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        cancelBtn.OnTapDelegateList += dinoDialogs.exit.turnOn;
        cancelBtn.OnPressEndDelegateList += dinoDialogs.exit.turnOn;

        UIEventListener backBtn = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        backBtn.OnTapDelegateList += dinoDialogs.back.turnOn;
        backBtn.OnPressEndDelegateList += dinoDialogs.back.turnOn;

        UIEventListener abilityUpBtn = warriorListUpBtn.GetComponent<UIEventListener>();
        // Both toggle buttons turn on the same trigger. updateToggleButton shows only the one that
        // fits the current display type.
        abilityUpBtn.OnTapDelegateList += dinoDialogs.changePeopleDisplayType.turnOn;
        abilityUpBtn.OnPressEndDelegateList += dinoDialogs.changePeopleDisplayType.turnOn;

        UIEventListener abiltyDownBtn = warriorListDownBtn.GetComponent<UIEventListener>();
        abiltyDownBtn.OnTapDelegateList += dinoDialogs.changePeopleDisplayType.turnOn;
        abiltyDownBtn.OnPressEndDelegateList += dinoDialogs.changePeopleDisplayType.turnOn;

        UIEventListener scrollFieldBtn = scrollAdder.GetComponent<UIEventListener>();
        // Starting to scroll the list closes the profession bubble.
        scrollFieldBtn.OnDragStartDelegateList += delegate(GameObject go, Vector2 delta) {
            hideAbilityInfo();
        };

        UIEventListener slot1 = this.slot1.GetComponent<UIEventListener>();
        slot1.OnDragStartDelegateList += startDragFromSlot1;
        UIEventListener slot2 = this.slot2.GetComponent<UIEventListener>();
        slot2.OnDragStartDelegateList += startDragFromSlot2;

        hide();
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing runs while the dialog is hidden, so a drag does not follow the cursor then.
        if (isHiding())
            return;

        if (isAbilityInfoShowing)
        {
            if (Input.GetMouseButtonUp(0))
            {
                hideAbilityInfo();
            }
        }

        if (dragFrom > 0)
        {
            // The screen point is taken at depth -9 and shifted one unit down before it is
            // smoothed.
            Vector3 pos = CameraControl.convertMousePositionToWorld(Input.mousePosition, -9f) + Vector3.down * 1.0f;
            route.add(pos);
            dragger.transform.position = route.value();
            dragger.sAnim.Update(Time.deltaTime);

            int slotPos = getMouseSlotPos();
            glow1.hide();
            glow2.hide();
            // A slot glows only for drags that started in the list, and only while the cursor is
            // over an empty slot, because getMouseSlotPos returns 1 or 2 just for empty slots.
            if (dragFrom == 3 && slotPos <= 2)
            {
                if (slotPos == 1)
                    glow1.show();
                else
                    glow2.show();
            }
            if (Input.GetMouseButtonUp(0))
                stopDrag();
        }
    }

    // Update UI interface.
    public void updateInfo()
    {
        scrollAdder.updateInfo();
        updateToggleButton();
        // The slots read equipPeopleIds[0] and [1], which open makes sure exist.
        updateWarriorSlots();
    }

    void updateWarriorSlots()
    {
        dropArea1.setPeopleID(dinoInfo.equipPeopleIds[0]);
        dropArea2.setPeopleID(dinoInfo.equipPeopleIds[1]);
    }

    People.Profession getProfessionByPeopleID(int id)
    {
        People p = dbManager.tribeInfo.people.Find(x => x.id == id);
        if (p != null)
            return p.profession;

        // An id with no matching person maps to valueHolder, which loadProfessionIcon turns into
        // the empty icon.
        return People.Profession.valueHolder;
    }

    Sprite loadProfessionIcon(People.Profession p)
    {
        if (p == People.Profession.valueHolder)
        {
            return emptyWarriorIcon;
        }
        // The profession's numeric value is padded to three digits and followed by its enum name,
        // so a value of 4 loads "Profession/Icons/004_" plus that name.
        return Resources.Load<Sprite>("Profession/Icons/" + ((int)p).ToString("000") + "_" + p.ToString());
    }

    // Operation interface.
    public void open(bool animated, DinoDynamicInfoObject dinoInfo)
    {
        this.dinoInfo = dinoInfo;

        // A list with fewer than two entries is replaced by two empty (-1) entries, which drops
        // any single id it held.
        if (dinoInfo.equipPeopleIds.Count < 2)
        {
            dinoInfo.equipPeopleIds.Clear();
            dinoInfo.equipPeopleIds.AddRange(new int[] { -1, -1 });
        }

        equippedVillagerBackup.Clear();
        equippedVillagerBackup.AddRange(dinoInfo.equipPeopleIds);

        isAbilityInfoShowing = false;
        // Clears drag and bubble state that may remain from the previous opening.
        dragFrom = 0;

        show();
        if (animated)
        {
            BouncyEffect bouncyEffect = this.gameObject.AddComponent<BouncyEffect>();
            bouncyEffect.begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(this.gameObject, "SE_Fuse", 0.5f);
        }
    }

    public void close()
    {
        // Sends at most one request, carrying the whole id list, as soon as any slot differs from
        // the backup. Hiding happens without waiting for that request.
        for (int i = 0; i < equippedVillagerBackup.Count; i++)
        {
            if (dinoInfo.equipPeopleIds[i] != equippedVillagerBackup[i])
            {
                StartCoroutine(DBCchangeEquipPeopleIdsExt.changeEquipPeopleIds(dbManager, dinoInfo.id, dinoInfo.equipPeopleIds));
                break;
            }
        }
        hide();
    }

    public override void show()
    {
        // The refresh runs before the base show so that the list, toggle and slots are current
        // when they appear.
        updateInfo();
        base.show();
    }

    public override void hide()
    {
        hideAbilityInfo();
        warriorListUpBtn.hide();
        warriorListDownBtn.hide();
        base.hide();
    }

    void updateToggleButton()
    {
        if (displayType == PeopleInfoDisplay.Type.Simple)
        {
            warriorListUpBtn.show();
            warriorListDownBtn.hide();
        }
        else
        {
            warriorListUpBtn.hide();
            warriorListDownBtn.show();
        }
    }

    // refill stamina.
    public void onRefillStamina(People activatedPeople)
    {
        // The person is stored in the public field before the trigger is turned on.
        this.activatedPeople = activatedPeople;

        dinoDialogs.refillStamina.turnOn();
    }

    // recall the villager on dino.
    public void onRecallVillager(People activatedPeople)
    {
        this.activatedPeople = activatedPeople;

        dinoDialogs.recallVillager.turnOn();
    }

    public void showProfessionInfo(People people, Vector3 launchPosition)
    {
        isAbilityInfoShowing = true;

        soldierInfoBubble.setData(people);
        soldierInfoBubble.setPosition(launchPosition);
        soldierInfoBubble.show();
    }

    public void hideAbilityInfo()
    {
        soldierInfoBubble.hide();
        isAbilityInfoShowing = false;
    }

    public void onDetailBtnPressed(People activatedPeople)
    {
        this.activatedPeople = activatedPeople;

        dinoDialogs.showDetail.turnOn();
    }

    // Animated Display.
    public IEnumerator togglePatientListAnim()
    {
        float time = 0.2f;
        CCActionInterval moveAction = null;
        // displayType is switched before the tween starts, so the tween and sizeAnimation receive
        // the new type.
        if (displayType == PeopleInfoDisplay.Type.Complete)
        {
            displayType = PeopleInfoDisplay.Type.Simple;
            // When shrinking to Simple, the size tween runs first and the entries switch type only
            // after it ends.
            moveAction = CCSequence.Create(
                CCEaseIn.Create(CCActionTween.Create(time, scrollAdder.sizeAnimation, displayType, 0, 1), 2),
                CCCallFunc.Create(delegate ()
                {
                    scrollAdder.setDisplayType(displayType);
                })
            );
        }
        else
        {
            displayType = PeopleInfoDisplay.Type.Complete;
            // When growing to Complete, the entries switch type at the start while the size tween
            // runs alongside.
            moveAction = CCSpawn.Create(
                CCCallFunc.Create(delegate ()
                {
                    scrollAdder.setDisplayType(displayType);
                }),
                CCEaseOut.Create(CCActionTween.Create(time, scrollAdder.sizeAnimation, displayType, 0, 1), 2)
            );
        }
        CoroutineUtility.Trigger isCompleted = new CoroutineUtility.Trigger();
        CocosAction.RunAction(gameObject,
        CCSequence.Create(
            moveAction,
            CCCallFunc.Create(updateToggleButton),
            CCCallFunc.Create(isCompleted.turnOn)
        )
    );
        // Finishes only after the toggle button has been updated and the trigger has been turned
        // on at the end of the sequence.
        yield return StartCoroutine(isCompleted.wait());
    }

    // Operates the dragging process.
    public void startDragFromScrollField(WarriorSelectionDisplay activatedDisplay)
    {
        this.activatedDisplay = activatedDisplay;
        startDrag(activatedDisplay.people);
        dragFrom = 3;
    }

    public void startDragFromSlot1(GameObject go, Vector2 delta)
    {
        // An empty slot (-1) cannot start a drag.
        if (dinoInfo.equipPeopleIds[0] < 0)
            return;
        startDrag(dropArea1.people);
        dragFrom = 1;
    }

    public void startDragFromSlot2(GameObject go, Vector2 delta)
    {
        if (dinoInfo.equipPeopleIds[1] < 0)
            return;
        startDrag(dropArea2.people);
        dragFrom = 2;
    }

    void startDrag(People target)
    {
        // The dragger figure is rebuilt for the dragged person and plays a looping "hang_02"
        // animation.
        dragger.initialize(target, dbManager.tribeInfo.country, true);
        dragger.sAnim.state.SetAnimation(0, "hang_02", true);
        dragger.gameObject.SetActive(true);
        route.clear();
    }

    int getMouseSlotPos()
    {
        Vector3 pos = CameraControl.convertMousePositionToWorld(Input.mousePosition, 0);
        // Checks at depth 0 and counts only empty slots. Over a filled slot, or anywhere else, it
        // returns 3.
        if (slot1.OverlapPoint(pos) && dinoInfo.equipPeopleIds[0] == -1)
        {
            return 1;
        }
        else if (slot2.OverlapPoint(pos) && dinoInfo.equipPeopleIds[1] == -1)
        {
            return 2;
        }
        return 3;
    }

    public void stopDrag()
    {
        if (dragFrom <= 0)
            return;

        int slotPos = getMouseSlotPos();

        dragger.gameObject.SetActive(false);
        glow1.hide();
        glow2.hide();

        // A drag from a slot released anywhere but an empty slot unequips: the person is detached
        // from the dino and the slot is set to -1. If it is released on the other slot while that
        // slot is empty, neither branch runs and nothing changes.
        if (dragFrom <= 2 && slotPos == 3)
        {
            int target = dinoInfo.equipPeopleIds[dragFrom - 1];
            People p = dbManager.tribeInfo.people.Find(x => x.id == target);
            if (p != null)
                p.updateDino(null);
            dinoInfo.equipPeopleIds[dragFrom - 1] = -1;
            updateInfo();
        }
        else if (dragFrom == 3 && slotPos < 3)
        {
            // A drag from the list onto an empty slot equips the person there. A list drag
            // released anywhere else changes nothing.
            dinoInfo.equipPeopleIds[slotPos - 1] = activatedDisplay.people.id;
            activatedDisplay.people.updateDino(dinoInfo);
            updateInfo();
            SFXspeaker.play(this.gameObject, "villager_put_soldier", 0.8f);
        }
        // Cleared in every case, which ends the drag even when nothing changed.
        dragFrom = 0;
    }

    public bool isDraggingItem()
    {
        return dragFrom > 0;
    }
}
