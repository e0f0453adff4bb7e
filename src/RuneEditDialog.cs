/*
 * Runs the rune-equipping dialog for one dino: it keeps a five-entry working copy of the dino's
 * rune ids, shows those runes in five slots with the stat bonuses they give, and lets the player
 * drag runes between the backpack list and the slots. open fills the working copy, and show
 * refreshes the display. A drag starts in startDragFromBackpack or startDragOut and ends in
 * stopDrag, which starts a confirmation coroutine. Those coroutines charge soul gems when an
 * occupied slot is emptied, call the server, move the rune between slot and backpack counts, and
 * copy the working list back to the dino with setRune before refreshing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 신룬 장착 다이얼로그 컨트롤
/// </summary>
public class RuneEditDialog : UIDialog
{
    private DatabaseManager dbManager;
    private DinoDialogs dinoDialogs;
    private SpriteRenderer dinoIcon;
    private TextMeshEx dinoNameLabel;
    private UILabel dinoHPlabel;
    private UILabel dinoATKlabel;
    private SpriteRenderer soldier1Icon;
    private SpriteRenderer soldier2Icon;
    private UILabel soldierHPlabel;
    private UILabel soldierATKlabel;
    private BackpackRuneScrollAdder runeScrollAdder;

    /// <summary>
    /// True while a rune is being dragged; the two drag-start methods set it and stopDrag clears
    /// it.
    /// </summary>
    public bool isDragging;
    private ItemInfoObject dragItem;
    private Transform runeDrager;

    private DinoDynamicInfoObject dino;
    /// <summary>
    /// Working copy of the dino's rune ids, one entry per slot with -1 for an empty slot; open pads
    /// it to five entries and setRune copies it back to the dino.
    /// </summary>
    public List<int> runes;

    public SpriteRenderer[] runeSlotDisplays = new SpriteRenderer[5];
    private BoxCollider2D[] runeSlotColliders = new BoxCollider2D[5];
    public SpriteRenderer[] runeSlotGlows = new SpriteRenderer[5];

    public UIIcon[] runeInfoBubbles = new UIIcon[5];
    private TextMeshEx[] runeInfos = new TextMeshEx[5];
    /// <summary>
    /// Origin of the current drag: 0 to 4 is a slot, 5 is the backpack and -1 means no drag. The 5
    /// matches the value getMouseSlotPos returns for "no slot".
    /// </summary>
    private int dragFrom = -1;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        dinoDialogs = transform.parent.GetComponent<DinoDialogs>();

        transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "runeEdit", "title"));

        dinoIcon = transform.Find("DinoRuneBG/RuneDinoInfo/DinoIcon").GetComponent<SpriteRenderer>();
        dinoNameLabel = transform.Find("DinoRuneBG/RuneDinoInfo/Name").GetComponent<TextMeshEx>();
        dinoHPlabel = transform.Find("DinoRuneBG/RuneDinoInfo/DinoHP").GetComponent<UILabel>();
        dinoATKlabel = transform.Find("DinoRuneBG/RuneDinoInfo/DinoATK").GetComponent<UILabel>();
        soldierATKlabel = transform.Find("DinoRuneBG/RuneSoldierInfo/SoldierATK").GetComponent<UILabel>();
        soldierHPlabel = transform.Find("DinoRuneBG/RuneSoldierInfo/SoldierHP").GetComponent<UILabel>();

        transform.Find("DinoRuneBG/Rune").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "backPack", "rune"));
        transform.Find("DinoRuneBG/Equip").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dinoInfo", "equip"));

        runeScrollAdder = transform.Find("RuneBG/ScrollField").GetComponent<BackpackRuneScrollAdder>();
        // Hands this dialog to the backpack list, which can then begin backpack drags through
        // startDragFromBackpack.
        runeScrollAdder.initializingAdder(this);

        runeDrager = transform.Find("RuneDragger");

        // Caches each slot's collider for hit testing and each bubble's description label; the
        // public display and bubble arrays must already hold five entries.
        for (int i = 0; i < 5; i++)
        {
            runeSlotColliders[i] = runeSlotDisplays[i].GetComponent<BoxCollider2D>();
            runeInfos[i] = runeInfoBubbles[i].transform.Find("Desc").GetComponent<TextMeshEx>();
        }

        UIEventListener UIEvent;

        UIEvent = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        UIEvent.OnTapDelegateList += dinoDialogs.exit.turnOn;
        UIEvent.OnPressEndDelegateList += dinoDialogs.exit.turnOn;
        UIEvent = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        UIEvent.OnTapDelegateList += dinoDialogs.back.turnOn;
        UIEvent.OnPressEndDelegateList += dinoDialogs.back.turnOn;

        // Each slot shows its info bubble on press and hides all bubbles on release. On drag start
        // it both begins dragging that slot's rune and hides the bubbles.
        UIEvent = runeSlotDisplays[0].GetComponent<UIEventListener>();
        UIEvent.OnPressStartDelegateList += showRuneInfo0;
        UIEvent.OnPressEndDelegateList += hideAllInfoBubble;
        UIEvent.OnDragStartDelegateList += startDragFromSlot0;
        UIEvent.OnDragStartDelegateList += hideAllInfoBubble;

        UIEvent = runeSlotDisplays[1].GetComponent<UIEventListener>();
        UIEvent.OnPressStartDelegateList += showRuneInfo1;
        UIEvent.OnPressEndDelegateList += hideAllInfoBubble;
        UIEvent.OnDragStartDelegateList += startDragFromSlot1;
        UIEvent.OnDragStartDelegateList += hideAllInfoBubble;

        UIEvent = runeSlotDisplays[2].GetComponent<UIEventListener>();
        UIEvent.OnPressStartDelegateList += showRuneInfo2;
        UIEvent.OnPressEndDelegateList += hideAllInfoBubble;
        UIEvent.OnDragStartDelegateList += startDragFromSlot2;
        UIEvent.OnDragStartDelegateList += hideAllInfoBubble;

        UIEvent = runeSlotDisplays[3].GetComponent<UIEventListener>();
        UIEvent.OnPressStartDelegateList += showRuneInfo3;
        UIEvent.OnPressEndDelegateList += hideAllInfoBubble;
        UIEvent.OnDragStartDelegateList += startDragFromSlot3;
        UIEvent.OnDragStartDelegateList += hideAllInfoBubble;

        UIEvent = runeSlotDisplays[4].GetComponent<UIEventListener>();
        UIEvent.OnPressStartDelegateList += showRuneInfo4;
        UIEvent.OnPressEndDelegateList += hideAllInfoBubble;
        UIEvent.OnDragStartDelegateList += startDragFromSlot4;
        UIEvent.OnDragStartDelegateList += hideAllInfoBubble;

        // Starts hidden; open is what shows it.
        hide();
    }

    void Update()
    {
        if (dbManager == null || isHiding())
            return;

        // Glows are cleared every frame and turned on again only for the slot under the pointer,
        // so a glow never outlasts the hover.
        hideAllGlow();
        // Parks the drag sprite at a fixed local position each frame; only a slot drag moves it
        // away again.
        runeDrager.localPosition = new Vector3(0, 0,30);

        if (isDragging)
        {
            // A backpack drag only highlights the slot under the pointer here. The dragger stays
            // parked, and this branch does not end the drag.
            if (dragFrom == 5)
            {
                int slotPos = getMouseSlotPos();
                if (slotPos >= 0 && slotPos < 5)
                {
                    runeSlotGlows[slotPos].enabled = true;
                }
            }
            else
            {
                // During a slot drag the dragger follows the pointer, offset 0.6 up and 0.4 lower
                // on z, and releasing the left button ends the drag.
                runeDrager.position = CameraControl.convertMousePositionToWorld(Input.mousePosition, transform.position.z) + new Vector3(0, 0.6f, -0.4f);

                if (Input.GetMouseButtonUp(0))
                {
                    stopDrag();
                }
            }
        }
    }

    public void updateInfo()
    {
        if (dbManager == null)
            return;

        // Slot sprites come from the working list, and descriptions are written only for positive
        // ids.
        for (int i = 0; i < 5; i++)
        {
            runeSlotDisplays[i].sprite = dbManager.getItemIcon(runes[i]);

            if (runes[i] > 0)
            {
                runeInfos[i].setText(dbManager.getItemDesc(runes[i]));
            }
        }

        // Multiplier is 1 plus the tribe's dino-attack blessing; for example, a blessing of 0.2
        // gives 1.2.
        float blessingVal = 1 + TribalInfoObject.getBlessingParameter(dbManager.tribeInfo, dbManager, DatabaseManager.BlessingEffect.dinoAtk);

        float dinoHPparam = 0;
        float dinoATKparam = 0;
        float soldierHPparam = 0;
        float soldierATKparam = 0;

        // Sums each rune's parameter by type from the dino's own list, which setRune keeps equal
        // to the working copy. Negative ids are empty slots, and other item types add nothing.
        for (int i = 0; i < dino.runeID.Count; i++)
        {
            if (dino.runeID[i] < 0)
                continue;

            int type = dbManager.itemSettings[dino.runeID[i]].type;

            switch ((DatabaseManager.ItemType)type)
            {
                case DatabaseManager.ItemType.runeOfClaw:
                    dinoATKparam += dbManager.itemSettings[dino.runeID[i]].parameter;
                    break;
                case DatabaseManager.ItemType.runeOfScale:
                    dinoHPparam += dbManager.itemSettings[dino.runeID[i]].parameter;
                    break;
                case DatabaseManager.ItemType.runeOfShield:
                    soldierHPparam += dbManager.itemSettings[dino.runeID[i]].parameter;
                    break;
                case DatabaseManager.ItemType.runeOfAttack:
                    soldierATKparam += dbManager.itemSettings[dino.runeID[i]].parameter;
                    break;
                default:
                    break;
            }
        }

        // Only the two attack totals are scaled and floored. Claw runes of 10 and 15 with a
        // multiplier of 1.2 give 25 × 1.2 = 30, and a total of 7 gives 8.4, shown as +8.
        dinoATKparam = Mathf.FloorToInt(dinoATKparam * blessingVal);
        soldierATKparam = Mathf.FloorToInt(soldierATKparam * blessingVal);

        // The icon path pads the current skin id to five digits; for example, skin 12 loads
        // DinoPick_No00012.
        dinoIcon.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + dino.curSkin.ToString("00000"));
        dinoNameLabel.setText(dbManager.localeString("dinos", dino.staticDataID.ToString(), "name"));
        dinoHPlabel.text = "+" + dinoHPparam;
        dinoATKlabel.text = "+" + dinoATKparam;

        soldierHPlabel.text = "+" + soldierHPparam;
        soldierATKlabel.text = "+" + soldierATKparam;
    }

    public void open(bool animated, DinoDynamicInfoObject targetDino)
    {
        dino = targetDino;

        // Copies the dino's ids, then pads with -1 so indices 0 to 4 are always valid; two runes a
        // and b give [a, b, -1, -1, -1].
        runes.Clear();
        runes.AddRange(dino.runeID);

        if (runes.Count < 5)
        {
            for (int i = runes.Count; i < 5; i++)
            {
                runes.Add(-1);
            }
        }

        show();

        if (animated)
            (gameObject.AddComponent<BouncyEffect>()).begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f /* offset */ );
    }

    public void close()
    {
        hide();
    }

    public override void show()
    {
        // Refreshing before base.show keeps the dialog from appearing with the previous dino's
        // data.
        updateInfo();
        base.show();
    }

    public override void hide()
    {
        // Clears glows and bubbles so none are left visible the next time the dialog opens.
        hideAllGlow();
        hideAllInfoBubble(gameObject);
        base.hide();
    }

    /// <summary>
    /// Called by the backpack list; the item's type is the rune id that a drop will install.
    /// </summary>
    public void startDragFromBackpack(ItemInfoObject item)
    {
        dragFrom = 5;
        dragItem = item;
        isDragging = true;
    }

    public void stopDrag()
    {
        // 0 to 4 is the slot under the pointer, and 5 means none.
        int slotPos = getMouseSlotPos();

        // Dropping a backpack rune on a slot installs it there; dropping it outside the slots does
        // nothing.
        if (dragFrom == 5)
        {
            //나뭇잎에서 드레그해서 슬롯에 넣기
            if (slotPos < 5)
            {
                //장착하기
                StartCoroutine(confirmInstallRune(slotPos, dragItem.type));
            }
        }
        else
        {
            // A slot drag dropped anywhere except its own slot asks to remove that rune, even when
            // dropped on another slot; the rune is not moved to that slot.
            if (slotPos != dragFrom)
            {
                //슬롯에서 드레그해서 빼기
                StartCoroutine(confirmRemoveRune(dragFrom));
            }
        }

        // Drag state resets at once, while any coroutine started above goes on by itself.
        isDragging = false;
        dragItem = null;
        dragFrom = -1;
    }

    /// <summary>
    /// Decrements the backpack stack of this rune type and removes the stack when it reaches zero;
    /// a stack of the type is expected to exist.
    /// </summary>
    void reduceArune(int type)
    {
        List<ItemInfoObject> backpack = dbManager.tribeInfo.backpack;
        ItemInfoObject item = backpack.Find(x => x.type == type);

        --item.amount;

        if (item.amount == 0)
            backpack.Remove(item);
    }

    /// <summary>
    /// Returns one rune to the backpack, either adding to an existing stack of that type or
    /// creating a new stack of one.
    /// </summary>
    void addArune(int type)
    {
        List<ItemInfoObject> backpack = dbManager.tribeInfo.backpack;
        ItemInfoObject item = backpack.Find(x => x.type == type);

        if (item != null)
        {
            ++item.amount;
        }
        else
        {
            backpack.Add(new ItemInfoObject(type, 1, 1));
        }
    }

    /// <summary>
    /// Removal costs 5 soul gems. With too few gems, a yes/no dialog appears whose yes opens the
    /// shop; in either case nothing is removed.
    /// </summary>
    private IEnumerator confirmRemoveRune(int removeSlot)
    {
        const int removeCost = 5;

        //소울잼이 부족할 경우 상점으로
        int ok = -1;
        if (dbManager.tribeInfo.soulGem < removeCost)
        {
            yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "notEnoughSoulGem"), removeCost, dbManager.tribeInfo.soulGem), (System.Action<int>)(x => { ok = x; })));
            
            if (ok == 1)
                dinoDialogs.gotoShop.turnOn();

            yield break;
        }

        ok = -1;

        yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(dbManager.localeString("dialogs", "confirmRemoveRune"), removeCost, x => { ok = x; }));

        if (ok == 1)
        {
            // The slot is cleared before the server call, so the array sent with the cost no
            // longer holds the removed rune.
            int removeRuneType = runes[removeSlot];

            runes[removeSlot] = -1;

            SystemDialog.showConnectingSplash();
            yield return StartCoroutine(DBCregainRuneExt.regainRune(dbManager, dino.id, runes.ToArray(), removeCost));
            SystemDialog.hideConnectingSplash();

            // Local effects follow the server call in this order: sprite cleared, rune back in the
            // backpack, gems deducted, then setRune before the store event and the refresh.
            this.runeSlotDisplays[removeSlot].sprite = null;
            this.addArune(removeRuneType);

            dbManager.tribeInfo.soulGem -= removeCost;
            setRune();
            yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, removeCost));

            updateInfo();
        }
    }

    /// <summary>
    /// Installing the rune that is already in the slot returns at once, with no charge.
    /// </summary>
    private IEnumerator confirmInstallRune(int targetSlot, int runeID)
    {
        if (runes[targetSlot] == runeID)
            yield break;
        //대화상자: 이룬을 떼어내는데 소울잼이 소모됩니다.
        const int removeCost = 5;

        bool spent = false;

        // An occupied slot is first emptied through the same gem check and removal call as
        // confirmRemoveRune, with a replace prompt naming the new and old runes; declining leaves
        // both runes where they were.
        if (runes[targetSlot] > 0)
        {
            //소울잼이 부족할 경우 상점으로
            int ok = -1;
            if (dbManager.tribeInfo.soulGem < removeCost)
            {
                ok = -1;
                yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "notEnoughSoulGem"), removeCost, dbManager.tribeInfo.soulGem), (System.Action<int>)(x => { ok = x; })));

                if (ok == 1)
                    dinoDialogs.gotoShop.turnOn();

                yield break;
            }

            ok = -1;
            yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(string.Format(dbManager.localeString("dialogs", "confirmReplaceRune"), dbManager.getItemName(runeID), dbManager.getItemName(runes[targetSlot])), removeCost, x => { ok = x; }, dbManager.localeString("dialogs", "confirmReplaceRune", "hint")));

            if (ok != 1)
                yield break;

            int removeRuneType = runes[targetSlot];

            runes[targetSlot] = -1;

            yield return StartCoroutine(DBCregainRuneExt.regainRune(dbManager, dino.id, runes.ToArray(), removeCost));
            this.addArune(removeRuneType);

            dbManager.tribeInfo.soulGem -= removeCost;
            // Records the spend so the store event update at the end runs only after a
            // replacement.
            spent = true;
        }

        //이룬 끼우기
        runes[targetSlot] = runeID;
        // The new rune goes into the slot sprite and out of the backpack, then setRune and
        // changeRune pass the full five-slot array on.
        this.runeSlotDisplays[targetSlot].sprite = dbManager.getItemIcon(runeID);
        this.reduceArune(runeID);
        setRune();
        yield return StartCoroutine(DBCchangeRuneExt.changeRune(dbManager, dino.id, runes.ToArray()));
        updateInfo();
        SFXspeaker.play(gameObject, "runes_mosaic", 1f);

        if (spent)
        {
            yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, removeCost));
        }
    }

    private void hideAllGlow()
    {
        for (int i = 0; i < 5; i++)
        {
            runeSlotGlows[i].enabled = false;
        }
    }

    /// <summary>
    /// Tests the pointer's world point against each slot collider in order and returns the first
    /// hit, or 5 when no slot contains it.
    /// </summary>
    private int getMouseSlotPos()
    {
        int result = 5;

        for (int i = 0; i < 5; i++)
        {
            if (runeSlotColliders[i].OverlapPoint(CameraControl.convertMousePositionToWorld(Input.mousePosition, 0)))
            {
                result = i;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Makes the dino's rune list equal to the working copy; updateInfo reads the dino's list, so
    /// call this before refreshing.
    /// </summary>
    private void setRune()
    {
        dino.runeID.Clear();
        dino.runeID.AddRange(runes);
    }

    public void startDragFromSlot0(GameObject go, Vector2 delta)
    {
        startDragOut(0);
    }

    public void startDragFromSlot1(GameObject go, Vector2 delta)
    {
        startDragOut(1);
    }

    public void startDragFromSlot2(GameObject go, Vector2 delta)
    {
        startDragOut(2);
    }

    public void startDragFromSlot3(GameObject go, Vector2 delta)
    {
        startDragOut(3);
    }

    public void startDragFromSlot4(GameObject go, Vector2 delta)
    {
        startDragOut(4);
    }

    /// <summary>
    /// Empty slots (-1) cannot be dragged. The drag item wraps the slot's rune id, and the dragger
    /// takes its icon.
    /// </summary>
    private void startDragOut(int slot)
    {
        if (runes[slot] == -1)
            return;

        dragFrom = slot;
        dragItem = new ItemInfoObject(runes[slot], 1, 1);
        runeDrager.GetComponent<SpriteRenderer>().sprite = dbManager.getItemIcon(runes[slot]);
        isDragging = true;
    }

    /// <summary>
    /// The bubble opens only when the slot has a sprite.
    /// </summary>
    public void showRuneInfo0(GameObject go, float delta = 0)
    {
        if (runeSlotDisplays[0].sprite != null)
        {
            runeInfoBubbles[0].show();
        }
    }

    public void showRuneInfo1(GameObject go, float delta = 0)
    {
        if (runeSlotDisplays[1].sprite != null)
        {
            runeInfoBubbles[1].show();
        }
    }

    public void showRuneInfo2(GameObject go, float delta = 0)
    {
        if (runeSlotDisplays[2].sprite != null)
        {
            runeInfoBubbles[2].show();
        }
    }

    public void showRuneInfo3(GameObject go, float delta = 0)
    {
        if (runeSlotDisplays[3].sprite != null)
        {
            runeInfoBubbles[3].show();
        }
    }

    public void showRuneInfo4(GameObject go, float delta = 0)
    {
        if (runeSlotDisplays[4].sprite != null)
        {
            runeInfoBubbles[4].show();
        }
    }

    /// <summary>
    /// The GameObject parameter only matches the event signature; the Vector2 overload below lets
    /// the same method be attached to drag-start events.
    /// </summary>
    public void hideAllInfoBubble(GameObject go)
    {
        for (int i = 0; i < 5; i++)
        {
            runeInfoBubbles[i].hide();
        }
    }

    public void hideAllInfoBubble(GameObject go, Vector2 delta)
    {
        hideAllInfoBubble(go);
    }
}
