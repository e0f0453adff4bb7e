/*
 * Fills the sorting bubble's vertical list with one filter button per formula catalog. Only
 * SortingCatalog values of 3000 or more that have a configured formula are listed. Each entry
 * carries its count of learned formulas and how many of those the backpack can craft. filterList,
 * okCnts and unlockCnts are cleared and refilled together, so one index means the same catalog in
 * all three. Buttons are pooled: created on demand, rebound, and the extras hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class SortingSelectBubbleScrollAdder : UIScrollFieldAdder
{
    DatabaseManager dbManager;
    SortingSelectBubble sortingSelectBubble;
    public Transform filterDisplayPrefab;

    List<int> filterList = new List<int>();
    List<int> okCnts = new List<int>();
    List<int> unlockCnts = new List<int>();
    List<Transform> items = new List<Transform>();
    public void initializingAdder(SortingSelectBubble sortingSelectBubble)
    {
        dbManager = DatabaseManager.getRuntime();
        this.sortingSelectBubble = sortingSelectBubble;
        initializingAdder();
    }

    public override void updateScrollFieldElements()
    {
    }

    public override void updateInfo()
    {
        getFilterList();
        if (items.Count < filterList.Count)
        {
            for (int i = items.Count; i < filterList.Count; i++)
            {
                createNewElement(i);
            }
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (i < filterList.Count)
            {
                items[i].GetComponent<BattleItemFormulaFilterButton>().setItem(filterList[i],okCnts[i],unlockCnts[i]);
                showAnItem(items[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }
        content.width = scrollField.width;
        // Up to three entries just fill the field. Beyond that the height is top plus bottom
        // padding, plus the item height and vertical margins for each entry. For example, height
        // 1, padding 0.1 and 0.1, margins 0.05 and 0.05 with 5 entries gives 0.2 + 5 + 0.5 = 5.7.
        if (filterList.Count <= 3)
        {
            content.height = scrollField.height;
        }
        else
        {
            content.height = padding.y + padding.w;
            content.height += items[0].GetComponent<UIComponent>().height * filterList.Count;
            content.height += (margin.y + margin.w) * filterList.Count;
        }
    }

    void getFilterList()
    {
        filterList.Clear();
        okCnts.Clear();
        unlockCnts.Clear();
        foreach (int c in System.Enum.GetValues(typeof(ManufacturePage.SortingCatalog)))
        {
            if (c < 3000 || !isAnyFormulaInThisCatalog(c))
            {
                continue;
            }
            Pair<int,int> p = getAvailable(c);
            // When showOKonly is set, a catalog is skipped unless at least one of its formulas can
            // be crafted now.
            if (sortingSelectBubble.showOKonly && !(sortingSelectBubble.showOKonly && p.first > 0))
            {
                continue;
            }
            filterList.Add(c);
            okCnts.Add(p.first);
            unlockCnts.Add(p.second);
        }
    }

    protected override void createNewElement(int i)
    {
        Transform t = Instantiate(filterDisplayPrefab);
        t.GetComponent<BattleItemFormulaFilterButton>().initialize(sortingSelectBubble);
        items.Add(t);
        content.addChild(t.GetComponent<UIComponent>());
        // x and z are fixed. The first y is -0.38 minus the top padding and margin; each later
        // button steps down from the previous one by height + margin.w + margin.y.
        Vector3 pos = new Vector3(3.55f, -0.38f, -0.1f);
        float height = t.GetComponent<UIComponent>().height;

        if (i == 0)
        {
            pos.y = -0.38f - (padding.y + margin.y);
        }
        else
        {
            pos.y = items[i - 1].localPosition.y;
            pos.y -= height + margin.w + margin.y;
        }
        t.localPosition = pos;
    }

    private bool isAnyFormulaInThisCatalog(int catalog)
    {
        // A catalog covers five consecutive formula ids starting at its value, such as 3000
        // through 3004.
        for (int offset = catalog; offset < catalog + 5; offset++)
        {
            if (dbManager.formulaSettings.ContainsKey(offset))
            {
                return true;
            }
        }
        return false;
    }

    private Pair<int, int> getAvailable(int filter)
    {
        int ok = 0;
        int cnt = 0;
        // Counts the catalog's ids found in formulaList and, of those, the ones checkAvailable
        // accepts. The pair returned is (craftable, learned).
        for (int offset = filter; offset < filter + 5; offset++)
        {
            if (dbManager.formulaList.Contains(offset))
            {
                cnt++;
                if (checkAvailable(offset))
                {
                    ok++;
                }
            }
        }
        return new Pair<int, int>(ok, cnt);
    }

    private bool checkAvailable(int type)
    {
        // type must be a key of formulaSettings. Ingredient ids are tallied into required counts,
        // so [7, 7, 9] becomes {7: 2, 9: 1}. Each count must be covered by a backpack entry of
        // that type, and the first shortfall stops the check.
        FormulaInfoObject info = dbManager.formulaSettings[type];
        Dictionary<int, int> ingredient = new Dictionary<int, int>();
        for (int i = 0; i < info.ingredientsId.Length; i++)
        {
            if (ingredient.ContainsKey(info.ingredientsId[i]))
            {
                ingredient[info.ingredientsId[i]]++;
            }
            else
            {
                ingredient.Add(info.ingredientsId[i], 1);
            }
        }
        bool hadEnoughResource = true;
        foreach (var pair in ingredient)
        {
            // Only the first backpack entry of each type is compared.
            ItemInfoObject backpackItem = dbManager.tribeInfo.backpack.Find(x => x.type == pair.Key);
            if (backpackItem == null || backpackItem.amount < pair.Value)
            {
                hadEnoughResource = false;
                break;
            }
        }
        return hadEnoughResource;
    }
}
