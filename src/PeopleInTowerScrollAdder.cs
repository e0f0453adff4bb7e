/*
 * Builds and refreshes one horizontal row of resident cards for a tower's living area. updateInfo
 * sizes the row to livingAreaSize plus one extra slot when a next-size requirement exists, creates
 * any missing cards through createNewElement, and fills them with the tower's residents sorted by
 * sortByQuality. Every new card's buttons are wired to the TowerEditPage, so setTowerEditPage must
 * run before the first updateInfo. Each frame, Update checks whether a shown resident has left the
 * tower and, if so, asks the tower and the edit dialog to refresh.
 */
using UnityEngine;
using System.Collections.Generic;

public class PeopleInTowerScrollAdder : UIScrollFieldAdder
{
    /// <summary>
    /// Cards are only ever added, never removed, and index i is the i-th slot from the left;
    /// surplus cards are hidden rather than destroyed.
    /// </summary>
    List<PeopleInTowerDisplay> peopleItems = new List<PeopleInTowerDisplay>();
    /// <summary>
    /// Rebuilt on every updateInfo; it can hold null entries for ids with no matching person in
    /// tribeInfo.people.
    /// </summary>
    List<People> peopleList = new List<People>();

    private DatabaseManager dbManager;

    private TowerEditPage towerEditPage;

    /// <summary>
    /// The x and y of these rects become the adder's local position, and width and height become
    /// the scroll field size; resetScrollRange blends between them.
    /// </summary>
    public Rect simpleScrollRange;
    public Rect completeScrollRange;

    Tower tower;

    PeopleInfoDisplay.Type displayType;

    /// <summary>
    /// GetComponent must find a UIEventListener on this object, or the handler registration throws
    /// before base initialisation runs.
    /// </summary>
    public override void initializingAdder()
    {
        dbManager = DatabaseManager.getRuntime();
        GetComponent<UIEventListener>().OnTouchStartDelegateList += (GameObject need) => { /*Do nothing*/ };
        base.initializingAdder();
    }

    public void setTowerEditPage(TowerEditPage editPage)
    {
        towerEditPage = editPage;
    }

    public void setPeopleInTower(Tower tower)
    {
        this.tower = tower;
        updateInfo();
    }

    /// <summary>
    /// Only cards that already exist receive the type here; createNewElement does not set it, and
    /// updateInfo uses the stored value to size the scroll area.
    /// </summary>
    public void setDisplayType(PeopleInfoDisplay.Type type)
    {
        displayType = type;
        for(int i = 0; i < peopleItems.Count; i++)
        {
            peopleItems[i].setDisplayType(type);
        }
    }

    public void showDisplayItems()
    {
        updateInfo();
    }

    /// <summary>
    /// Only the cards are hidden; hideAnItem is not called and the scroll sizes stay as they are,
    /// while showDisplayItems rebuilds everything through updateInfo.
    /// </summary>
    public void hideDisplayItems()
    {
        for (int i = 0; i < peopleItems.Count; i++)
        {
            peopleItems[i].hide();
        }
    }


    /// <summary>
    /// 重新設定滾動區域大小及其根結點位置, t是取值0到1, 0為READY_SIMPLE, 1為READY_COMPLETE.
    /// </summary>
    /// <param name="targetType">Target type.</param>
    /// <param name="t">A value between 0 and 1</param>
    public void resetScrollRange(PeopleInfoDisplay.Type targetType, float t)
    {
        // The end range is always the other rect, so t blends away from targetType. Example:
        // targetType Simple, simple width 200, complete width 600, t 0.5 gives a width of 400.
        Rect beginRange = ((targetType == PeopleInfoDisplay.Type.Complete) ? completeScrollRange : simpleScrollRange);
        Rect endRange = ((targetType == PeopleInfoDisplay.Type.Complete) ? simpleScrollRange : completeScrollRange);

        transform.localPosition = new Vector3(Mathf.Lerp(beginRange.x, endRange.x, t), Mathf.Lerp(beginRange.y, endRange.y, t), transform.localPosition.z);
        scrollField.width = Mathf.Lerp(beginRange.width, endRange.width, t);

        scrollField.height = Mathf.Lerp(beginRange.height, endRange.height, t);

        // The content height and the collider size follow the field so that the touch area always
        // matches the visible scroll area.
        content.height = scrollField.height;

        scrollField.GetComponent<BoxCollider2D>().size = new Vector2(scrollField.width, scrollField.height);
    }

    public PeopleInTowerDisplay getDisplayItemByEventListener(GameObject uieObj)
    {
        // Matches any of the card's eleven listeners, so one lookup serves every button handler;
        // List.Find returns null when no card owns the object.
        return peopleItems.Find(x => (x.infoDisplay.simpleVillagerEventListener.gameObject == uieObj) ||
            (x.infoDisplay.simpleProfessionIconEventListener.gameObject == uieObj) ||
            (x.infoDisplay.completeProfessionIconEventListener.gameObject == uieObj) ||
            (x.infoDisplay.simpleAddStaminaBtnEventListener.gameObject == uieObj) ||
            (x.infoDisplay.completeAddStaminaBtnEventListener.gameObject == uieObj) ||
            (x.infoDisplay.functionBtnEventListener.gameObject == uieObj) ||
            (x.infoDisplay.equipBtnEventListener.gameObject == uieObj) ||
            (x.infoDisplay.simpleCostTapUnlockEventListener.gameObject == uieObj) ||
            (x.infoDisplay.simpleDirectTapUnlockEventListener.gameObject == uieObj) ||
            (x.infoDisplay.completeCostTapUnlockEventListener.gameObject == uieObj) ||
            (x.infoDisplay.completeDirectTapUnlockEventListener.gameObject == uieObj));
    }

    /// <summary>
    /// Updates the scroll field elements.
    /// </summary>
    public override void updateScrollFieldElements()
    {

    }

    private void Update()
    {
        // This also skips the check until setTowerEditPage has been called.
        if (towerEditPage == null || towerEditPage.isHiding()) { return; }

        for(int i = 0; i < peopleItems.Count; i++)
        {
            People people = peopleItems[i].getPeople();
            if (people != null)
            {
                // A shown person whose id is no longer listed in the tower triggers the refresh;
                // break limits it to once per frame.
                if (!tower.peopleInHouse.Contains(people.id))
                {
                    //當小人已被消滅時, 即圖示顯示中的小人並不存在塔內, 此時更新塔的防禦模式, 然後重整建築編輯Dialog工具欄位.
                    tower.updateDefenseSequence(dbManager.tribeInfo);
                    towerEditPage.towerEditDialog.updateInfo();

                    break;
                }
            }
        }
    }

    public override void updateInfo()
    {
        // count is the number of visible slots: the filled or empty living slots plus one unlock
        // slot.
        int livingAreaSize = tower.dynamicData.livingAreaSize, count;
        LivingAreaRequirement next;

        // The requirement for livingAreaSize + 1 describes the next expansion; when it is missing
        // the tower is at its largest size and no unlock slot is shown.
        if (dbManager.livingAreaRequirements[(HouseType)tower.type].ContainsKey(livingAreaSize + 1))
        {
            next = dbManager.livingAreaRequirements[(HouseType)tower.type][livingAreaSize + 1];
        }
        else
        {
            next = null;
        }

        // Example: livingAreaSize 3 with a requirement for 4 gives count 4; without one, count is
        // 3.
        count = livingAreaSize + (next == null ? 0 : 1);

        // Cards are created in ascending order because createNewElement places each one relative
        // to card i - 1.
        if (peopleItems.Count < count)
        {
            for (int i = peopleItems.Count; i < count; i++)
            {
                createNewElement(i);
            }
        }

        //讀取居民清單
        peopleList.Clear();
        for(int i = 0; i < tower.peopleInHouse.Count; i++)
        {
            // Find yields null for an id with no person, and that null still takes a slot.
            peopleList.Add(dbManager.tribeInfo.people.Find(x => x.id == tower.peopleInHouse[i]));
        }
        // The comparer places null entries after all residents.
        peopleList.Sort(sortByQuality);

        // Each card falls into exactly one case: resident, empty living slot, unlock slot (the
        // last of count), or hidden surplus.
        for (int i = 0; i < peopleItems.Count; i++)
        {
            if (i < peopleList.Count)
            {
                peopleItems[i].show();
                peopleItems[i].setDataType(PeopleInfoDisplay.DataType.People);
                peopleItems[i].setPeople(peopleList[i]);

                // A null entry fails both checks and ends in the kick-out case, with the equip
                // button disabled.
                if (peopleList[i] != null && peopleList[i].stamina > 0)
                {
                    //當有居民且居民還有體力時
                    peopleItems[i].infoDisplay.setFunctionBtnText(dbManager.localeString("dialogs", "moveAndKickout"));
                    peopleItems[i].infoDisplay.setEquipBtnEnabled(true);
                }
                else if (peopleList[i] != null && dbManager.tribeInfo.isHealingSomeone(peopleList[i].id))
                {
                    //已被送去治療
                    peopleItems[i].infoDisplay.setFunctionBtnText(dbManager.localeString("dialogs", "healingShrine", "title"));
                    peopleItems[i].infoDisplay.setEquipBtnEnabled(false);
                }
                else
                {
                    //當沒居民或居民的體力已經為0
                    peopleItems[i].infoDisplay.setFunctionBtnText(dbManager.localeString("dialogs", "barrack", "kickOut"));
                    peopleItems[i].infoDisplay.setEquipBtnEnabled(false);
                }

                showAnItem(peopleItems[i].transform);
            }
            else if(i < livingAreaSize)
            {
                //當沒居民但仍屬於可用空間時
                peopleItems[i].show();
                peopleItems[i].setDataType(PeopleInfoDisplay.DataType.Empty);
                peopleItems[i].setPeople(null);
                showAnItem(peopleItems[i].transform);
            }
            else if (next != null && i == (count - 1))
            {
                //當無居民且為最末一個
                peopleItems[i].show();
                // The unlock card holds no person, and its data type decides which unlock button
                // is shown.
                peopleItems[i].setPeople(null);
                int requireSoulGem = next.requiredSoulgem;

                //即使小於提早解鎖等級, 一旦達到原始解鎖條件就改為顯示直接解鎖按鈕
                if (dbManager.tribeInfo.tribalLevel >= next.requiredTribalLv)
                {
                    // Once the tribal level is reached, the regular cost with requiredSoulgem
                    // applies; below it, an earlyAccessRequiredSoulgem of -1 gives NextUnlock, and
                    // any other value gives DirectUnlock at that soul gem price.
                    peopleItems[i].setDataType(PeopleInfoDisplay.DataType.CostUnlock);
                }
                else if (next.earlyAccessRequiredSoulgem == -1)
                {
                    peopleItems[i].setDataType(PeopleInfoDisplay.DataType.NextUnlock);
                }
                else
                {
                    //提早解鎖要求的等級較原始較大, 因此會有提早解鎖按鈕.
                    peopleItems[i].setDataType(PeopleInfoDisplay.DataType.DirectUnlock);
                    requireSoulGem = next.earlyAccessRequiredSoulgem;
                }

                peopleItems[i].infoDisplay.setUnlockInfo(next.requiredTribalLv, dbManager.tribeInfo.wood, next.requiredWood, dbManager.tribeInfo.stone, next.requiredStone, requireSoulGem);
                showAnItem(peopleItems[i].transform);
            }
            else
            {
                // Cards past count stay in the list but are removed from the scroll layout.
                peopleItems[i].setPeople(null);
                peopleItems[i].hide();
                hideAnItem(peopleItems[i].transform);
            }
        }

        // With t = 1 the result is the end rect: simpleScrollRange when displayType is Complete,
        // completeScrollRange otherwise.
        resetScrollRange(displayType, 1);

        // Width = side padding + count × (card width + side margins), with the first card's width
        // used for all. Example: padding 10 and 10, width 100, margins 5 and 5, count 3 gives 350.
        content.width = padding.x + padding.z;
        if(count > 0)
        {
            content.width += (peopleItems[0].infoDisplay.getDisplayWidth() * count);
            content.width += ((margin.x + margin.z) * count);
        }

        // The content is never narrower than the field it scrolls in.
        if (content.width < scrollField.width)
        {
            content.width = scrollField.width;
        }
    }

    private int sortByQuality(People x, People y)
    {
        if (x == null || y == null)
        {
            // Gives 1 when only x is null, -1 when only y is null, and 0 when both are, so nulls
            // sink to the end.
            return (x == null ? 1 : 0) - (y == null ? 1 : 0);
        }

        float i, j;
        // Ties fall through rank, then maxStamina, hp and dps; j.CompareTo(i) orders from high to
        // low. Example: rank 3 against rank 2 gives -1, so x comes first.
        i = (int)x.rank;
        j = (int)y.rank;

        if (i == j)
        {
            i = x.maxStamina;
            j = y.maxStamina;
            if (i == j)
            {
                i = x.hp;
                j = y.hp;
                if (i == j)
                {
                    i = x.dps;
                    j = y.dps;
                }
            }
        }

        return j.CompareTo(i);
    }

    protected override void createNewElement(int i)
    {
        GameObject obj = ((GameObject)Instantiate(Resources.Load("UI/HouseDialog/PeopleInTowerDisplay")));
        PeopleInTowerDisplay item = obj.GetComponent<PeopleInTowerDisplay>();

        // The card's listeners are subscribed to towerEditPage methods below, so a null page here
        // would throw.
        item.initialize(towerEditPage); 

        peopleItems.Add(item);
        content.addChild(item);

        item.infoDisplay.simpleVillagerEventListener.OnDragStartDelegateList += towerEditPage.startDraggingVillager;
        item.infoDisplay.simpleProfessionIconEventListener.OnTouchStartDelegateList += towerEditPage.showAbilityInfo;
        item.infoDisplay.simpleProfessionIconEventListener.OnPressEndDelegateList += towerEditPage.hideAbilityInfo;
        item.infoDisplay.completeProfessionIconEventListener.OnTouchStartDelegateList += towerEditPage.showAbilityInfo;
        item.infoDisplay.completeProfessionIconEventListener.OnPressEndDelegateList += towerEditPage.hideAbilityInfo;
        item.infoDisplay.simpleAddStaminaBtnEventListener.OnTapDelegateList += towerEditPage.onTapDisplayAddStaminaBtn;
        item.infoDisplay.completeAddStaminaBtnEventListener.OnTapDelegateList += towerEditPage.onTapDisplayAddStaminaBtn;
        item.infoDisplay.functionBtnEventListener.OnTapDelegateList += towerEditPage.onTapDisplayFunctionBtn;
        item.infoDisplay.equipBtnEventListener.OnTapDelegateList += towerEditPage.onTapDisplayEquipBtn;
        item.infoDisplay.simpleCostTapUnlockEventListener.OnTapDelegateList += towerEditPage.onTapDisplayUnlockBtn;
        item.infoDisplay.simpleDirectTapUnlockEventListener.OnTapDelegateList += towerEditPage.onTapDisplayUnlockBtn;
        item.infoDisplay.completeCostTapUnlockEventListener.OnTapDelegateList += towerEditPage.onTapDisplayUnlockBtn;
        item.infoDisplay.completeDirectTapUnlockEventListener.OnTapDelegateList += towerEditPage.onTapDisplayUnlockBtn;
        
        Vector3 position;
        position = new Vector3();

        float diff = item.infoDisplay.getDisplayWidth();

        // Example: padding.x 10, margins 5 and 5, width 100 gives card 0 at x 15 and card 1 at x
        // 125.
        if (i == 0)
        {
            position.x = padding.x + margin.x;
        }
        else
        {
            position.x = peopleItems[i - 1].transform.localPosition.x;
            position.x += (diff + margin.z + margin.x);
        }

        position.y = -(padding.y + margin.y);
        // A slightly negative z keeps the card just in front of the content along the z axis.
        position.z = -0.1f;

        item.transform.localPosition = position;
    }
}
