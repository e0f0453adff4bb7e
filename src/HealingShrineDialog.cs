using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class HealingShrineDialog : UIDialog
{
    private DatabaseManager dbManager;
    private HouseDialogs houseDialogs;
    public HealingShrineSlotDisplay[] slotDisplays;
    public UIButton patientListUpBtn;
    public UIButton patientListDownBtn;
    public HealingShrineScrollAdder patientList;
    [HideInInspector]
    public HealingShrineSlotDisplay activatedSlotDisplay;
    public Animator fireAnimator;
    public AbilityInfo abilityInfo;
    public int activatedPeopleID;
    private bool isAbilityInfoShowing;
    private PeopleInfoDisplay.Type displayType;
    public Transform npc;
    private TextMeshEx npcSpeechContext;
    public HealingShrineDisplay activatedDisplay;
    public Villager dragger;
    private bool isDragging;
    /// <summary>
    /// Pointer positions are fed through this AverageTrack so the dragged villager follows a
    /// smoothed path; startDrag clears it so a previous drag's positions do not pull the new one.
    /// </summary>
    private AverageTrack route = new AverageTrack(8);
    /// <summary>
    /// Index of the slot whose drag glow is lit, or -1 when none is lit.
    /// </summary>
    private int preSlot = -1;
    private BoxCollider2D[] dropAreaCollider;
    private int houseType;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        houseDialogs = transform.parent.GetComponent<HouseDialogs>();
        abilityInfo.initialize();
        patientList.initialize(this);
        // Kept index-parallel to slotDisplays so getMouseSlotPos can test slot i against collider
        // i.
        dropAreaCollider = new BoxCollider2D[slotDisplays.Length];
        for (int i = 0; i < slotDisplays.Length; i++) {
            slotDisplays[i].initialize(houseDialogs, this);
            dropAreaCollider[i] = slotDisplays[i].dropArea;
        }
        // Used in setData as the leading digits of every slot ID.
        houseType = (int)HouseType.HealingShrine;

        dbManager.GetComponent<NPCatlasManager>().applyCutoffSkin("Nix", npc.GetComponent<SkeletonAnimation>());
        transform.Find("TitleBar/Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "healingShrine", "title"));

        UIEventListener listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        // Both a tap and the end of a press turn on the same trigger, so either gesture closes the
        // dialog.
        listener.OnTapDelegateList += houseDialogs.exit.turnOn;
        listener.OnPressEndDelegateList += houseDialogs.exit.turnOn;

        listener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        listener.OnTapDelegateList += houseDialogs.back.turnOn;
        listener.OnPressEndDelegateList += houseDialogs.back.turnOn;

        listener = patientListUpBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += houseDialogs.changePeopleDisplayType.turnOn;
        listener.OnPressEndDelegateList += houseDialogs.changePeopleDisplayType.turnOn;
        listener = patientListDownBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += houseDialogs.changePeopleDisplayType.turnOn;
        listener.OnPressEndDelegateList += houseDialogs.changePeopleDisplayType.turnOn;

        listener = patientList.GetComponent<UIEventListener>();
        // Starting to scroll the patient list closes any open profession popup.
        listener.OnDragStartDelegateList += delegate(GameObject go, Vector2 delta) {
            hideAbilityInfo();
        };

        // The dialog starts hidden; open must be called to fill and show it.
        hide();
    }

    public void open(bool animated)
    {
        isDragging = false;
        // setData runs before show because show calls updateInfo, which reads the slot states that
        // setData fills in.
        setData();

        show();
        if (animated) {
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
    }

    private void setData()
    {
        // Slots whose index is below the shrine's living area size are open; the remaining slots
        // are locked.
        int limit = dbManager.tribeInfo.houses.Find(x => x.type == (int)HouseType.HealingShrine).livingAreaSize;
        // Declared outside the loop, so a locked slot with no requirement entry of its own is
        // given the last requirement found for an earlier slot, while open slots get null.
        LivingAreaRequirement unlockRequirement = null;
        for (int i = 0; i < slotDisplays.Length; i++) {
            // The ID joins houseType and the 1-based slot number as text: if houseType were 3,
            // slot index 0 gives "3"+"1" = 31 and index 9 gives "3"+"10" = 310.
            int slotID = int.Parse(houseType.ToString() + (i + 1).ToString());
            ProduceData data = null;
            People people = null;
            if (i < limit) {
                // An open slot with no stored entry receives null data and null people, which
                // leaves it empty.
                if (dbManager.tribeInfo.produceDataList.ContainsKey(slotID)) {
                    data = dbManager.tribeInfo.produceDataList[slotID];
                    people = dbManager.tribeInfo.people.Find(x => x.id == data.peopleID);
                }
            } else {
                if (dbManager.livingAreaRequirements[HouseType.HealingShrine].ContainsKey(i + 1)) {
                    unlockRequirement = dbManager.livingAreaRequirements[HouseType.HealingShrine][i + 1];
                }
            }
            slotDisplays[i].setData(slotID, data, people, unlockRequirement);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing runs while the dialog is hidden, including the drag tracking.
        if (isHiding())
            return;

        // hide ability info when tap in other places
        if (isAbilityInfoShowing && Input.GetMouseButtonUp(0)) {
            hideAbilityInfo();
        }

        if (isDragging) {
            // The pointer is converted at depth -8 and moved one world unit down before smoothing,
            // and the smoothed value places the dragged villager.
            Vector3 mPosition = CameraControl.convertMousePositionToWorld(Input.mousePosition, -8f);
            mPosition += Vector3.down;
            route.add(mPosition);
            dragger.transform.position = route.value();
            dragger.sAnim.Update(Time.deltaTime);

            // A result equal to slotDisplays.Length means no idle slot is under the pointer.
            int curSlotPos = getMouseSlotPos(); 
            if (curSlotPos < slotDisplays.Length) {
                // The glow moves only when the hovered slot changes: the old slot is dimmed first,
                // then the new one is lit.
                if (preSlot != curSlotPos) {
                    if (preSlot > -1) {
                        slotDisplays[preSlot].dragGlow.hide();
                    }
                    slotDisplays[curSlotPos].dragGlow.show();
                    preSlot = curSlotPos;
                }
            } else {
                if (preSlot > -1) {
                    slotDisplays[preSlot].dragGlow.hide();
                    preSlot = -1;
                }
            }

            // stopDrag is a coroutine because it may wait for confirmation dialogs and for the
            // server.
            if (Input.GetMouseButtonUp(0)) {
                StartCoroutine(stopDrag());
            }
        }
    }

    public void updateInfo()
    {
        updateToggleButton();
        patientList.updateInfo();
        updateNpcAction();
		// Restarts the fire animation's current state at a random normalized time.
		AnimatorStateInfo fireAnimatorState = fireAnimator.GetCurrentAnimatorStateInfo(0);
		fireAnimator.Play(fireAnimatorState.fullPathHash, -1, Random.Range(0f, 1f));
    }

    private void updateNpcAction()
    {
        bool isAnyWorking = false;
        bool isAnyCollecting = false;
        bool isAnyUnlocked = false;
        // Each slot counts toward only its first matching state, tested in the order unlocking,
        // processing, collecting.
        foreach (HealingShrineSlotDisplay slot in slotDisplays) {
            if (slot.isJustUnlocking()) {
                isAnyUnlocked = true;
            } else if (slot.isProcessing()) {
                isAnyWorking = true;
            } else if (slot.isCollecting()) {
                isAnyCollecting = true;
            } 
        }
        // The NPC reacts by priority. With a fresh unlock plus a working slot, the happy clip
        // plays three times and then working loops; without a working slot, idle loops afterward.
        if (isAnyUnlocked) {
            npc.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "action_happy_01", false);
            npc.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "action_happy_01", false, 0f);
            npc.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "action_happy_01", false, 0f);
            if (isAnyWorking) {
                npc.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "action_working_01", true, 0f);
            } else {
                npc.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "idle_village", true, 0f);
            }
        } else if (isAnyWorking) {
            npc.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "action_working_01", true);
        } else if (isAnyCollecting) {
            npc.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "action_happy_01", true);
        } else {
            npc.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
        }
    }

    private int getMouseSlotPos()
    {
        // The count works as a "no slot" sentinel that callers test with < slotDisplays.Length.
        int curSlotPos = slotDisplays.Length;
        for (int i = 0; i < slotDisplays.Length; i++) {
            // Only idle slots accept a drop, and the lowest index whose drop area contains the
            // pointer wins. The pointer is converted here at depth 0, while the drag visual uses
            // -8.
            if (slotDisplays[i].isIdling() && dropAreaCollider[i].OverlapPoint(CameraControl.convertMousePositionToWorld(Input.mousePosition, 0f))) {
                curSlotPos = i;
                break;
            }
        }
        return curSlotPos;
    }

    private void updateToggleButton()
    {
        // In complete mode the up button is offered; in every other mode the down button is.
        if (displayType == PeopleInfoDisplay.Type.Complete) {
            patientListUpBtn.show();
            patientListDownBtn.hide();
        } else {
            patientListUpBtn.hide();
            patientListDownBtn.show();
        }
    }

    public void close()
    {
        hide();
    }

    override public void show()
    {
        updateInfo();
        // The NPC's visibility and touch collider follow the dialog, turned on here and off in
        // hide.
        npc.GetComponent<Renderer>().enabled = true;
        npc.GetComponent<BoxCollider2D>().enabled = true;
        base.show();
    }

    override public void hide()
    {
        npc.GetComponent<Renderer>().enabled = false;
        npc.GetComponent<BoxCollider2D>().enabled = false;
        patientListDownBtn.hide();
        patientListUpBtn.hide();
        hideAbilityInfo();
        base.hide();
    }

    /// <summary>
    /// Flips displayType and animates the list size. Collapsing to Simple tweens the size first and
    /// switches the entries afterward. Expanding to Complete switches the entries at once while the
    /// size tweens. The toggle buttons are updated only after the tween ends.
    /// </summary>
    public IEnumerator togglePatientListAnim()
    {
        float time = 0.2f;
        CCActionInterval moveAction = null;

        if (displayType == PeopleInfoDisplay.Type.Complete) {
            displayType = PeopleInfoDisplay.Type.Simple;
            moveAction = CCSequence.Create(
                    CCEaseIn.Create(CCActionTween.Create(time, 
                        new CCActionTween.TweenWithParam(patientList.sizeAnimation), displayType, 0d, 1d), 2.0f),
                    CCCallFunc.Create(() => {
                        patientList.setDisplayType(displayType);
                    })
                    );
        } else {
            displayType = PeopleInfoDisplay.Type.Complete;
            moveAction = CCSpawn.Create(
                    CCCallFunc.Create(() => {
                        patientList.setDisplayType(displayType);
                    }),
                    CCEaseOut.Create(CCActionTween.Create(time, 
                        new CCActionTween.TweenWithParam(patientList.sizeAnimation), displayType, 0d, 1d), 2.0f)
                    );
        }

        // The trigger is turned on as the last step of the sequence, so the coroutine finishes
        // only when the whole animation has run.
        var trigger = new CoroutineUtility.Trigger();
        CocosAction.RunAction(gameObject,
                CCSequence.Create(
                    moveAction,
                    CCCallFunc.Create(updateToggleButton),
                    CCCallFunc.Create(trigger.turnOn)
                    ));

        yield return StartCoroutine(trigger.wait());
    }

    public void startDrag(HealingShrineDisplay activatedDisplay)
    {
        this.activatedDisplay = activatedDisplay;
        dragger.initialize(activatedDisplay.people, dbManager.tribeInfo.country, true);
        dragger.sAnim.state.SetAnimation(0, "hang_02", true);
        dragger.gameObject.SetActive(true);
        route.clear();
        isDragging = true;
    }

    IEnumerator stopDrag()
    {
        // isDragging is cleared before the first yield, so a second mouse release in a later frame
        // cannot start another payment while dialogs or the server are pending.
        if (!isDragging) yield break;
        dragger.gameObject.SetActive(false);
        isDragging = false;

        bool isSuccess = false;
        int currentSlot = getMouseSlotPos();
        // A drop outside any idle slot leaves isSuccess false, and the villager reappears in the
        // list.
        if (currentSlot < slotDisplays.Length) {
            HealingShrineSlotDisplay curSlotDisplay = slotDisplays[currentSlot];
            curSlotDisplay.dragGlow.hide();

            int resourceType = (int)DatabaseManager.PayType.Coin;
            int cost = curSlotDisplay.produceCost;
            // The soulgem price is derived from the slot's coin cost.
            int soulgemCost = dbManager.getSoulgemCost(cost);
            int ok = -1;
            // There are three cases. If both currencies are short, the player may go to the shop
            // and nothing is paid. If only coin is short, soulgems are spent after confirmation.
            // Otherwise coin is paid without asking.
            if (dbManager.tribeInfo.coin < cost && dbManager.tribeInfo.soulGem < soulgemCost) {
                yield return StartCoroutine(SystemDialog.yesNoDialog(
                            string.Format(dbManager.localeString("dialogs", "notEnoughCoinNorSoulgem"), soulgemCost, dbManager.tribeInfo.soulGem),
                            (int x) => ok = x));
                // Choosing the shop still leaves isSuccess false, so the villager returns to the
                // list.
                if (ok == 1) {
                    houseDialogs.gotoShop.turnOn();
                }
            } else if (dbManager.tribeInfo.coin < cost) {
                yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                            dbManager.localeString("dialogs", "healingShrine", "confirmSpeedUpWithSoulgem"), 
                            cost, (int x) => ok = x));
                if ( ok == 1) {
                    resourceType = (int)DatabaseManager.PayType.Soulgem;
                    isSuccess = true;
                }
            } else {
                isSuccess = true;
            }

            if (isSuccess) {
                if (resourceType == (int)DatabaseManager.PayType.Coin) {
                    // The balance is reduced locally before the server request below is made.
                    dbManager.tribeInfo.coin -= cost;
                } else {
                    dbManager.tribeInfo.soulGem -= soulgemCost;
                    yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, soulgemCost));
                }

                People people = dragger.data;
                // The entry records the slot, the dragged villager and the current time as its
                // start.
                ProduceData data = new ProduceData(curSlotDisplay.produceId, people.id, DatabaseManager.now);
                SystemDialog.showConnectingSplash(0.1f);
                // The connecting splash covers the wait for the server's produce start.
                yield return StartCoroutine(dbManager.startProduceResource(curSlotDisplay.produceId, data.peopleID, resourceType));
                SystemDialog.hideConnectingSplash();

                // Dictionary.Add throws if this slot ID already has an entry.
                dbManager.tribeInfo.produceDataList.Add(curSlotDisplay.produceId, data);
                curSlotDisplay.setData(curSlotDisplay.produceId, data, people, null);
                updateInfo();
            }
        }

        // if not success, then reset people
        if (!isSuccess) {
            // Shows the villager that HealingShrineDisplay.startDrag hid in its list entry.
            activatedDisplay.peopleInfo.showVillager();
        }
    }

    private People getHealingVillager(ProduceData d)
    {
        // Returns null both for a null entry and when no villager has the entry's ID.
        return d != null ? dbManager.tribeInfo.people.Find(x => x.id == d.peopleID) : null;
    }

    public void onBanish(int peopleID)
    {
        // The ID is stored on the dialog before the trigger is turned on, so it can be read as
        // activatedPeopleID.
        activatedPeopleID = peopleID;
        houseDialogs.banish.turnOn();
    }

    public void showProfessionInfo(People.Profession profession, Vector3 launchPosition)
    {
        // The profession name pops up 0.3 world units above the pressed icon, and Update closes it
        // on the next release.
        abilityInfo.show(dbManager.localeString("profession", profession.ToString(), "name"), 
                (launchPosition+Vector3.up*0.3f));
        isAbilityInfoShowing = true;
    }

    public void hideAbilityInfo()
    {
        abilityInfo.hide();
        isAbilityInfoShowing = false;
    }

    public void onDetailBtnPressed(int peopleID)
    {
        activatedPeopleID = peopleID;
        houseDialogs.showDetail.turnOn();
    }
}
