/*
 * Fills the daily bonus scroll field with one slot per configured bonus, laid out in a grid of
 * itemInRow columns. updateInfo copies the bonus list and creates any missing slots. It then
 * passes each slot its bonus, one-based day and claimed state, and hides the surplus slots. Slots
 * are reused across calls and not destroyed here.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyBonusScrollAdder : UIScrollFieldAdder
{

    DatabaseManager dbManager;
    public Transform dailyBonusDisplayPrefab;
    public Transform dailyBonusBarPrefab;

    public int itemInRow = 5;

    List<DailyBonusStaticInfo> dailyBonusList = new List<DailyBonusStaticInfo>();

    /// <summary>
    /// Slots in creation order; slot i shows bonus i, and DailyBonusDialog indexes this list by the
    /// tribe's claim count.
    /// </summary>
    public List<Transform> items = new List<Transform>();
    
    public override void initializingAdder()
    {
        dbManager = DatabaseManager.getRuntime();

        base.initializingAdder();
    }

    public override void updateInfo()
    {
        getItemList();

        if (items.Count < dailyBonusList.Count)
        {
            for (int i = items.Count; i < dailyBonusList.Count; i++)
            {
                createNewElement(i);
            }
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (i < dailyBonusList.Count)
            {
                // A day counts as claimed when its index is below the claim count, e.g. with 3
                // claimed, indices 0 to 2 show as claimed.
                items[i].GetComponent<DailyBonusDisplay>().setDailyBonus(dailyBonusList[i].bonus, i + 1, dbManager.tribeInfo.dailyBonusTimes > i ? true : false);
                showAnItem(items[i]);
            }
            else
                hideAnItem(items[i]);
        }

        content.width = scrollField.width;
        content.height = scrollField.height;
    }

    void getItemList()
    {
        dailyBonusList.Clear();
        dailyBonusList.AddRange(dbManager.dailyBonusList);
    }
    
    protected override void createNewElement(int i)
    {
        Transform obj = (Transform)Transform.Instantiate(dailyBonusDisplayPrefab);
        obj.GetComponent<DailyBonusDisplay>().initialize(this);
        items.Add(obj);
        content.addChild(obj.GetComponent<UIIcon>());

        Vector3 pos = new Vector3(0, 0, -0.1f);
        float width = obj.GetComponent<UIComponent>().width;
        // Row spacing uses the height of the inner ItemDisplay rather than the whole slot.
        float height = obj.GetComponent<Transform>().Find("ItemDisplay").GetComponent<UIComponent>().height;

        // With 5 per row, slot 7 sits in column 2 of row 1.
        int x = i % itemInRow;
        int y = i / itemInRow;

        if (x == 0)
            pos.x = padding.x + margin.x + width / 2;
        else
        {
            // Later columns step right from the previous slot and later rows step down from the
            // slot one row above. Slots therefore have to be created in index order, as updateInfo
            // does.
            pos.x = items[i - 1].localPosition.x;
            pos.x += width + margin.z + margin.x;
        }

        if (y == 0)
            pos.y = -(padding.y + margin.y + height / 2);
        else
        {
            pos.y = items[i - itemInRow].localPosition.y;
            pos.y -= height + margin.w + margin.y;
        }

        obj.localPosition = pos;
    }

}
