/*
 * Keeps a pooled grid of backpack rune cells in step with the backpack while the rune editor is
 * open. Each frame Update builds a text signature of every rune stack and calls updateInfo only
 * when it changes. updateInfo filters the rune list, creates any missing cells in index order,
 * fills and shows one cell per rune and hides the rest. It then sizes the content so the grid can
 * scroll.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grid of the runes in the backpack for the rune editor, itemInRow per row. While the editor is
/// open the list follows the backpack: installing or removing a rune refreshes it.
/// </summary>
public class BackpackRuneScrollAdder : UIScrollFieldAdder
{
    private DatabaseManager dbManager;
    private RuneEditDialog runeEditDialog;
    public Transform backpackRuneDisplayPrefab;
    public int itemInRow = 4;
    /// <summary>
    /// Rows that fit the visible field.
    /// </summary>
    public int visibleRows = 3;

    private List<ItemInfoObject> runeList = new List<ItemInfoObject>();
    private List<Transform> items = new List<Transform>();
    private string shownRunes;

    public void initializingAdder(RuneEditDialog runeEditDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.runeEditDialog = runeEditDialog;
        base.initializingAdder();
    }

    void Update()
    {
        if (runeEditDialog == null || runeEditDialog.isHiding())
        {
            // Clearing the signature while the editor is hidden makes the next opening refresh
            // even if the backpack is unchanged.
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
        getRuneList();

        // Cells are only ever added, never destroyed; spare ones are hidden below, so the pool
        // grows to the largest list seen.
        for (int i = items.Count; i < runeList.Count; ++i)
        {
            createNewElement(i);
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (i < runeList.Count)
            {
                items[i].GetComponent<BackpackRuneDisplay>().setItem(runeList[i]);
                showAnItem(items[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }

        content.width = scrollField.width;
        // With 4 per row, 10 runes need 3 rows and keep the field's height, while 13 runes need 4
        // rows and get a computed height. items[0] exists here because more rows than visibleRows
        // means at least one rune.
        int rows = Mathf.CeilToInt((float)runeList.Count / itemInRow);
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

    /// <summary>
    /// Runes are the backpack items from type 100 up to 500; empty stacks are left out.
    /// </summary>
    private void getRuneList()
    {
        runeList.Clear();
        foreach (ItemInfoObject item in dbManager.tribeInfo.backpack)
        {
            if (item.amount > 0 && 100 <= item.type && item.type < 501)
            {
                runeList.Add(item);
            }
        }
    }

    private string runeSignature()
    {
        System.Text.StringBuilder s = new System.Text.StringBuilder();
        foreach (ItemInfoObject item in dbManager.tribeInfo.backpack)
        {
            if (100 <= item.type && item.type < 501)
            {
                // Stacks with zero amount are kept in the signature, so a stack running out still
                // changes it and triggers a refresh.
                s.Append(item.type).Append(':').Append(item.amount).Append(';');
            }
        }
        return s.ToString();
    }

    protected override void createNewElement(int i)
    {
        Transform newItem = (Transform)Instantiate(backpackRuneDisplayPrefab);
        newItem.GetComponent<BackpackRuneDisplay>().initialize(runeEditDialog);

        items.Add(newItem);
        content.addChild(newItem.GetComponent<UIIcon>());

        Vector3 position = new Vector3(0, 0, -0.1f);
        float width = newItem.GetComponent<UIComponent>().width;
        float height = newItem.GetComponent<UIComponent>().height;
        int column = i % itemInRow;
        int row = i / itemInRow;

        // Cells are placed from the previous one, so they must be created in index order.
        if (column == 0)
        {
            // With padding.x 10, margin.x 5, margin.z 5 and width 100, column 0 is centred at 65
            // and column 1 at 175.
            position.x = padding.x + margin.x + width / 2;
        }
        else
        {
            position.x = items[i - 1].localPosition.x + width + margin.z + margin.x;
        }

        if (row == 0)
        {
            position.y = -(padding.y + margin.y + height / 2);
        }
        else
        {
            // y grows downward as negative values, measured from the cell directly above.
            position.y = items[i - itemInRow].localPosition.y - (height + margin.w + margin.y);
        }

        newItem.localPosition = position;
    }
}
