/*
 * Builds and animates the list of things a player unlocks on reaching the current tribal level.
 * updateInfo rebuilds unlockList through getUnlockList, grows a pool of prefab rows (items) to
 * match, writes each row's icon and text, hides every row and sizes the scroll content.
 * showUnlockListAnim then reveals the rows one by one. It relies on updateInfo having run first,
 * because it reads the same unlockList and items. The check methods read level data from
 * dbManager, append to the shared unlockList, and some set house hint flags in dbManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class LevelUpDialogScrollAdder : UIScrollFieldAdder
{
    private DatabaseManager dbManager;

    public Transform levelUnlockPrefab;
    private SpriteSheet levelUnlockSprites;

    /// <summary>
    /// type holds a house type cast to int, or -1 for entries not tied to a house;
    /// checkDefenseHouseUnlockSlot searches on it to avoid adding the same house type twice.
    /// </summary>
    private class UnlockInfo
    {
        public int type;
        public Sprite sprite;
        public string des;

        public UnlockInfo(int type, Sprite sprite, string des)
        {
            this.type = type;
            this.sprite = sprite;
            this.des = des;
        }
    }


    /// <summary>
    /// Cleared and refilled on every updateInfo, so it only ever reflects the current tribal level.
    /// </summary>
    private List<UnlockInfo> unlockList = new List<UnlockInfo>();

    /// <summary>
    /// Pool of instantiated rows that only grows; items[i] shows unlockList[i], and rows past
    /// unlockList.Count keep old data but stay hidden.
    /// </summary>
    private List<Transform> items = new List<Transform>();

    private string colorHead = "<color=#c8ff45>";
    private string colorEnd = "</color>";

    public override void initializingAdder()
    {
        // Both fields are assigned before the base initialization runs, since later calls read
        // them.
        dbManager = DatabaseManager.getRuntime();
        levelUnlockSprites = new SpriteSheet("UI/MenuDialog/Textures/levelUpDialog");
        base.initializingAdder();
    }

    public override void updateInfo()
    {
        // The list is rebuilt first so the pool size and content height below match the current
        // level.
        getUnlockList();

        if (items.Count < unlockList.Count)
        {
            // Rows are created strictly in index order because createNewElement(i) positions row i
            // from items[i-1].
            for (int i = items.Count; i < unlockList.Count; ++i)
            {
                createNewElement(i);
            }
        }

        for (int i = 0; i < items.Count; ++i)
        {
            if (i < unlockList.Count)
            {
                LevelUpUnlockDisplay display = items[i].GetComponent<LevelUpUnlockDisplay>();
                display.setData(unlockList[i].sprite, unlockList[i].des);
            }
            // Every row is hidden here, including rows that just got data; showUnlockListAnim is
            // what makes them visible.
            hideAnItem(items[i]);
        }

        // Resets the content to the top, undoing any scrolling left over from an earlier
        // showUnlockListAnim.
        content.transform.localPosition = new Vector3(0, 0, 0);
        content.width = scrollField.width;
        // Up to three rows need no scrolling, so the content simply matches the viewport.
        if (unlockList.Count <= 3)
        {
            content.height = scrollField.height;
        }
        else
        {
            // Height is top and bottom padding plus each row's height and vertical margins; with
            // padding 10 and 10, row height 100, margins 5 and 5 and five entries this gives 20 +
            // 500 + 50 = 570. items[0] exists here because the count is above three and the pool
            // was grown.
            content.height = (padding.y + padding.w);
            content.height += items[0].GetComponent<UIComponent>().height * unlockList.Count;
            content.height += (margin.y + margin.w) * unlockList.Count;
            // Clamped so the content is never shorter than the viewport.
            if (content.height < scrollField.height)
            {
                content.height = scrollField.height;
            }
        }
        
    }

    /// <summary>
    /// Coroutine that reveals rows one by one: wait 0.1 s, show the row, scale it from zero to one
    /// over 0.2 s with a back-out ease, play its particles, wait 0.2 s. At i = 3, 6, … the content
    /// first scrolls up by row height times (count − i); with seven entries that is four rows at i
    /// = 3 and one row at i = 6. ratio scales every duration.
    /// </summary>
    public IEnumerator showUnlockListAnim()
    {
        float ratio = 0.1f;

        for (int i = 0; i < unlockList.Count; ++i)
        {
            if (i % 3 == 0 && i > 0)
            {
                CocosAction.RunAction(content.gameObject, CCActionEase.Create(CCMoveBy.Create(content.gameObject, 2.0f * ratio, new Vector3(0, items[i].GetComponent<UIComponent>().height * (unlockList.Count - i), 0), CCCoordinate.Local)));

                yield return new WaitForSeconds(2.0f * ratio);
            }

            yield return new WaitForSeconds(1.0f * ratio);

            showAnItem(items[i]);
            CocosAction.RunAction(items[i].gameObject, CCEaseBackOut.Create(CCScaleTo.Create(items[i].gameObject, 2.0f * ratio, Vector3.one)));
            items[i].GetComponent<LevelUpUnlockDisplay>().playSpfx();

            yield return new WaitForSeconds(2.0f * ratio);
        }
    }

    /// <summary>
    /// The order of the checks sets the display order. The full-health entry is added
    /// unconditionally, so the list always has at least one entry.
    /// </summary>
    private void getUnlockList()
    {
        unlockList.Clear();

        checkUnlockProduceSlot();
        checkEvoUnlockItem();
        checkExploreUnlockZone();
        checkUnlockZoo();
        checkDefenseHouseUnlockSlot();
        checkUnlockSpace();
        checkUnlockBuildingUpgrade();

        showDinoFullHealth();

        dbManager.updateMemberData();
    }


    /// <summary>
    /// For each produce setting that unlocks at exactly the current level, skipping keys that
    /// isInHealingShrine accepts, adds one entry. The house is found by key / 10, so key 31 maps to
    /// house type 3, and only the first house of that type gets its hint flag set. Each matching
    /// setting adds its own entry.
    /// </summary>
    private void checkUnlockProduceSlot()
    {
        string produceString = string.Empty;

        foreach (KeyValuePair<int, ProduceSetting> setting in dbManager.produceSetting)
        {
            if(TribalInfoObject.isInHealingShrine(setting.Key)){
                continue;
            }

            if (setting.Value.tribalLv == dbManager.tribeInfo.tribalLevel)
            {
                HouseDynamicInfoObject house = dbManager.tribeInfo.houses.Find(m => m.type == setting.Key / 10);
                int houseID = house.id;
                HouseType houseType = (HouseType)house.type;
                produceString = getUnlockItemDes(dbManager.localeString("dialogs", houseType.ToString(), "title"));

                unlockList.Add(new UnlockInfo(house.type, getSpriteByType(houseType), string.Format(dbManager.localeString("dialogs", "tribelLevelUp", "produce"), produceString)));
                
                //設置紅點
			    dbManager.houseNewSpaceUnlockHint[houseID] = true;
            }
        }
    }

    /// <summary>
    /// Adds at most one entry per defense house type that has any area unlocking at the current
    /// level; the Find on type also skips a type already added by an earlier check. Every house of
    /// that type gets its hint flag set, once for each matching area.
    /// </summary>
    private void checkDefenseHouseUnlockSlot()
    {
        string houseString = string.Empty;

        foreach (KeyValuePair<HouseType, Dictionary<int, DefenseAreaRequirement>> defenseSetting in dbManager.defenseAreaRequirements)
        {
            foreach (KeyValuePair<int, DefenseAreaRequirement> area in defenseSetting.Value)
            {
                if (area.Value.requiredTribalLv == dbManager.tribeInfo.tribalLevel)
                {
                    if (unlockList.Find(x => x.type == (int)defenseSetting.Key) == null)
                    {
                        houseString = getUnlockItemDes(dbManager.localeString("dialogs", "tribe", defenseSetting.Key.ToString()));
                        unlockList.Add(new UnlockInfo((int)defenseSetting.Key, getSpriteByType(defenseSetting.Key), string.Format(dbManager.localeString("dialogs", "tribelLevelUp", "produce"), houseString)));
                    }

                    //設置紅點
                    List<HouseDynamicInfoObject> houses = dbManager.tribeInfo.houses.FindAll(m => m.type == (int)defenseSetting.Key);
                    foreach (HouseDynamicInfoObject house in houses)
                    {
                        dbManager.houseNewSpaceUnlockHint[house.id] = true;
                    }
                }   
            }
        }
    }

    /// <summary>
    /// The inner break stops at the first matching area in each group, but the outer loop
    /// continues, so each group with a match adds one entry.
    /// </summary>
    private void checkExploreUnlockZone()
    {
        string watchTowerString = string.Empty;

        foreach (KeyValuePair<int, Dictionary<int, DiscoveryStaticInfoObject>> setting in dbManager.discoverStaticInfoObject)
        {
            foreach (KeyValuePair<int, DiscoveryStaticInfoObject> area in setting.Value)
            {
                if (area.Value.requireTribalLV == dbManager.tribeInfo.tribalLevel)
                {
                    watchTowerString = getUnlockItemDes(dbManager.localeString("dialogs", "watchTower", "title"));
                    unlockList.Add(new UnlockInfo(-1, levelUnlockSprites.get("icon_NewMap"), string.Format(dbManager.localeString("dialogs", "tribelLevelUp", "explore"), watchTowerString)));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The break means at most one evo item entry is added. key % 10 picks the icon, so key 23
    /// gives "icon_LVupItem_03" through the "00" padding.
    /// </summary>
    private void checkEvoUnlockItem()
    {
        string houseString = string.Empty;

        foreach (var setting in dbManager.evoItemSettings)
        {
            if (setting.Value.tribalLv == dbManager.tribeInfo.tribalLevel)
            {
                int lv = setting.Key % 10;
                DatabaseManager.ItemType id = (DatabaseManager.ItemType)setting.Value.id;

                houseString = getUnlockItemDes(dbManager.localeString("houseNames", "evoWorkshop", "1"));
                string itemString = dbManager.localeString("items", id.ToString(), "name");
                unlockList.Add(new UnlockInfo((int)HouseType.evoWorkshop, levelUnlockSprites.get("icon_LVupItem_" + lv.ToString("00")), string.Format(dbManager.localeString("dialogs", "tribelLevelUp", "evoItem"), houseString, itemString)));
                break;
            }
        }
    }

    /// <summary>
    /// The requirement is looked up by the current tower count, and an entry is added only when
    /// that requirement unlocks at exactly the current level.
    /// </summary>
    private void checkUnlockSpace()
    {
        string houseString = string.Empty;

        if (dbManager.spaceRequirement.ContainsKey(dbManager.tribeInfo.getTowerCount()))
        {
            SpaceRequirement space = dbManager.spaceRequirement[dbManager.tribeInfo.getTowerCount()];
            if (space.requiredlv == dbManager.tribeInfo.tribalLevel)
            {
                houseString = getUnlockItemDes(dbManager.localeString("dialogs", "tribelLevelUp", "village"));
                unlockList.Add(new UnlockInfo(-1, levelUnlockSprites.get("icon_NewEmpty"), string.Format(dbManager.localeString("dialogs", "tribelLevelUp", "newEmpty"), houseString)));
            }
        }
    }

    /// <summary>
    /// The return ends the scan at the first house setting unlocked at this level, so at most one
    /// upgrade entry is added.
    /// </summary>
    private void checkUnlockBuildingUpgrade()
    {
        int tribalLevel = dbManager.tribeInfo.tribalLevel;

        string houseString = string.Empty;

        foreach (KeyValuePair<int, Dictionary<int, HouseStaticInfoObject>> dic in dbManager.houseSettings)
        {
            foreach (KeyValuePair<int, HouseStaticInfoObject> setting in dic.Value)
            {
                if (setting.Value.requiredTribalLv == tribalLevel)
                {
                    houseString = getUnlockItemDes(dbManager.localeString("dialogs", "tribelLevelUp", "village"));
                    unlockList.Add(new UnlockInfo(-1, levelUnlockSprites.get("icon_BuildingUpgrade"), string.Format(dbManager.localeString("dialogs", "tribelLevelUp", "houseUpgrade"), houseString)));
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Adds an entry when the zoo build limit rose from the previous level. Needs buildLimit
    /// entries for both tribalLevel and tribalLevel − 1.
    /// </summary>
    private void checkUnlockZoo()
    {
        string houseString = string.Empty;

        int tribalLevel = dbManager.tribeInfo.tribalLevel;

        if (dbManager.buildLimit[tribalLevel].dinoZoo > dbManager.buildLimit[tribalLevel - 1].dinoZoo)
        {
            houseString = getUnlockItemDes(dbManager.localeString("dialogs", "tribelLevelUp", "village"));
            unlockList.Add(new UnlockInfo(-1, levelUnlockSprites.get("icon_NewDinoZoo"), string.Format(dbManager.localeString("dialogs", "tribelLevelUp", "newDinoZoo"), houseString)));
        }
    }

    private void showDinoFullHealth()
    {
        unlockList.Add(new UnlockInfo(-1, levelUnlockSprites.get("icon_DinoSTAFull"), dbManager.localeString("dialogs", "tribelLevelUp", "fullHealth")));
    }

    /// <summary>
    /// Wraps the text in the colour tags and appends "&lt;p&gt;" and two spaces; the result is
    /// passed as a format argument to the localized sentences.
    /// </summary>
    private string getUnlockItemDes(string localeString)
    {
        return colorHead + localeString + colorEnd + "<p>  ";
    }

    /// <summary>
    /// Sprite name is "icon_" plus the enum name, so HouseType.evoWorkshop gives
    /// "icon_evoWorkshop".
    /// </summary>
    private Sprite getSpriteByType(HouseType type)
    {
        return levelUnlockSprites.get("icon_" + type.ToString());
    }

    /// <summary>
    /// Places the new row with its left edge at x = 0 and slightly forward in z. With padding.y 10,
    /// margin.y 5, margin.w 5 and height 100, row 0 sits at y = −65 and row 1 at −175. Spacing uses
    /// the new row's height, so rows are expected to share one height. The row starts at scale zero
    /// and stays invisible until showUnlockListAnim scales it up.
    /// </summary>
    protected override void createNewElement(int i)
    {
        Transform display = Instantiate(levelUnlockPrefab);
        items.Add(display);

        content.addChild(display.GetComponent<UIIcon>());

        Vector3 localPos = new Vector3(display.GetComponent<UIComponent>().width/2, 0, -0.1f);

        float height = display.GetComponent<UIComponent>().height;

        if (i == 0)
        {
            localPos.y = -(padding.y + margin.y + height / 2);
        }
        else
        {
            localPos.y = items[i-1].localPosition.y;
            localPos.y -= height + margin.w + margin.y;
        }

        display.localScale = Vector3.zero;
        display.localPosition = localPos;
    }

    public void hide()
    {
        scrollField.hide();
    }

    public void show()
    {
        scrollField.show();
    }
}
