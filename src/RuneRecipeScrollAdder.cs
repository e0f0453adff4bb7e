/*
 * Lists the rune recipes the backpack can pay for as a grid, rebuilt whenever its rune entries
 * change while the craft page shows. Update compares a text signature of those entries with the
 * last one shown and calls updateInfo on any difference. updateInfo gathers recipes through
 * getRecipes, adds missing displays, fills or hides each one and sizes the scroll content.
 * initializingAdder must run first to set the database and page.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rune recipes the tribe can craft now: a rune of level 2 or more whose rune one level
/// below the backpack holds at least two of. While the page is open the list follows the
/// backpack.
/// </summary>
public class RuneRecipeScrollAdder : UIScrollFieldAdder
{
    /// <summary>
    /// Runes of the level below that one craft takes.
    /// </summary>
    public const int runesPerCraft = 2;

    private DatabaseManager dbManager;
    private CraftRunePage craftRunePage;
    public Transform runeRecipeDisplayPrefab;
    public int itemInRow = 4;
    public int visibleRows = 2;

    private List<ItemStaticInfoObject> recipes = new List<ItemStaticInfoObject>();
    public List<Transform> items = new List<Transform>();
    private string shownRunes;

    public void initializingAdder(CraftRunePage craftRunePage)
    {
        dbManager = DatabaseManager.getRuntime();
        this.craftRunePage = craftRunePage;
        base.initializingAdder();
    }

    void Update()
    {
        if (craftRunePage == null || craftRunePage.isHiding())
        {
            // Clearing the signature while hidden forces a rebuild when the page shows again, even
            // if the backpack has not changed.
            shownRunes = null;
            return;
        }
        string runes = runeSignature();
        if (runes != shownRunes)
        {
            shownRunes = runes;
            updateInfo();
        }
    }

    public override void updateInfo()
    {
        getRecipes();

        // Displays are only ever added; existing ones are reused and those past the recipe count
        // are hidden.
        for (int i = items.Count; i < recipes.Count; ++i)
        {
            createNewElement(i);
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (i < recipes.Count)
            {
                items[i].GetComponent<RuneRecipeDisplay>().setItem(recipes[i]);
                showAnItem(items[i]);
                items[i].GetComponent<RuneRecipeDisplay>().show();
            }
            else
            {
                hideAnItem(items[i]);
                items[i].GetComponent<RuneRecipeDisplay>().hide();
            }
        }

        content.width = scrollField.width;
        // With 9 recipes and 4 in a row, rows is 3; above a visibleRows of 2, the content takes
        // padding plus three item heights and three margins, so it scrolls.
        int rows = Mathf.CeilToInt((float)recipes.Count / itemInRow);
        if (rows <= visibleRows)
        {
            content.height = scrollField.height;
        }
        else
        {
            content.height = padding.y + padding.w;
            content.height += items[0].GetComponent<UIComponent>().height * rows;
            content.height += (margin.y + margin.w) * rows;
        }
    }

    private void getRecipes()
    {
        recipes.Clear();
        foreach (ItemStaticInfoObject item in dbManager.itemSettings.Values)
        {
            // Only types 100 to 500 at level 2 or above count; the ingredient is the backpack
            // entry whose type equals the recipe's id minus one.
            if (item.type < 100 || item.type >= 501 || item.level < 2)
                continue;
            ItemInfoObject ingredient = dbManager.tribeInfo.backpack.Find(x => x.type == item.id - 1);
            if (ingredient != null && ingredient.amount >= runesPerCraft)
            {
                recipes.Add(item);
            }
        }
        // Sorting by id keeps the grid order stable whatever order the settings dictionary yields.
        recipes.Sort((x, y) => x.id.CompareTo(y.id));
    }

    private string runeSignature()
    {
        System.Text.StringBuilder s = new System.Text.StringBuilder();
        foreach (ItemInfoObject item in dbManager.tribeInfo.backpack)
        {
            if (100 <= item.type && item.type < 501)
            {
                s.Append(item.type).Append(':').Append(item.amount).Append(';');
            }
        }
        return s.ToString();
    }

    protected override void createNewElement(int i)
    {
        Transform newItem = (Transform)Instantiate(runeRecipeDisplayPrefab);
        newItem.GetComponent<RuneRecipeDisplay>().initialize(craftRunePage);

        items.Add(newItem);
        content.addChild(newItem.GetComponent<UIIcon>());

        Vector3 position = new Vector3(0, 0, -0.1f);
        float width = newItem.GetComponent<UIComponent>().width;
        float height = newItem.GetComponent<UIComponent>().height;
        int column = i % itemInRow;
        int row = i / itemInRow;

        if (column == 0)
        {
            position.x = padding.x + margin.x + width / 2;
        }
        else
        {
            // Positions come from neighbours already placed, so elements must be made in index
            // order: with 4 in a row, element 5 takes x from element 4 and y from element 1.
            position.x = items[i - 1].localPosition.x + width + margin.z + margin.x;
        }

        if (row == 0)
        {
            position.y = -(padding.y + margin.y + height / 2);
        }
        else
        {
            position.y = items[i - itemInRow].localPosition.y - (height + margin.w + margin.y);
        }

        newItem.localPosition = position;
    }
}
