/*
 * Fills the backpack dialog's scroll field with a grid of item displays, `itemInRow` to a row.
 * `updateInfo` resets the scroll, rebuilds the filtered list from the tribe backpack using the
 * dialog's `sortingOption`, grows the pool of displays, then fills and shows or hides each one. It
 * then sizes the content to the grid and sets an empty-state hint. Displays are laid out once when
 * created, each relative to its left and upper neighbours.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackpackItemScrollAdder : UIScrollFieldAdder
{
    private DatabaseManager dbManager;
    private BackpackDialog backpackDialog;
    public Transform backpackItemDisplayPrefab;
    public TextMeshEx emptyHint;
    /// <summary>
    /// Column count, used both for the grid layout and for the row count in the content height.
    /// </summary>
    public int itemInRow = 7;
    private List<ItemInfoObject> backpackList = new List<ItemInfoObject>();
    /// <summary>
    /// Pooled item displays; entries are never removed, and surplus ones are hidden.
    /// </summary>
    private List<Transform> items = new List<Transform>();

    //=========================================================
    public override void initializingAdder()
    {
        dbManager = DatabaseManager.getRuntime();
        backpackDialog = transform.parent.GetComponent<BackpackDialog>();
        base.initializingAdder();
    }
    //=========================================================
    public override void updateScrollFieldElements()
    {
        //no need
    }
    //=========================================================
    public override void updateInfo()
    {
        // Moves the content back to the top-left on each refresh, keeping its depth.
        content.transform.localPosition = new Vector3(0, 0, content.transform.localPosition.z);
        
        getItemList();

        if (items.Count < backpackList.Count)
        {
            for (int i = items.Count; i < backpackList.Count; ++i)
            {
                // Elements are created in ascending order, which `createNewElement` depends on
                // because it reads positions of already-placed items.
                createNewElement(i);
            }
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (i < backpackList.Count)
            {
                items[i].GetComponent<ItemDisplay>().setItem(backpackList[i]);
                showAnItem(items[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }

        content.width = scrollField.width;                
        // Up to 21 items, the content simply matches the field height. Beyond that, the height is
        // padding plus one item height and one margin pair per row, e.g. 22 items with 7 per row
        // gives Ceil(22/7) = 4 rows.
        if(backpackList.Count <= 21)
        {
            content.height = scrollField.height;
        }
        else
        {
            content.height = padding.y + padding.w;
            // `items[0]` always exists on this branch, because more than 21 items means at least
            // that many displays were created.
            content.height += items[0].GetComponent<UIComponent>().height * Mathf.Ceil((float)backpackList.Count / itemInRow);
            content.height += (margin.x + margin.z) * Mathf.Ceil((float)backpackList.Count / itemInRow);
        }        
        
        if (backpackList.Count > 0)
        {
            emptyHint.setText(string.Empty);
        }
        else
        {
            // Any category other than 0 uses the category-specific empty message.
            emptyHint.setText(dbManager.localeString("dialogs", "backPack", (backpackDialog.sortingOption > 0 ? "emptyCatagory" : "empty")));
        }    
    }

    private void getItemList()
    {
        backpackList.Clear();
        foreach (ItemInfoObject backpackItem in dbManager.tribeInfo.backpack)
        {
            // Stacks with zero or negative amount are skipped in every category.
            if (backpackItem.amount <= 0)
            {
                continue;
            }
            switch (backpackDialog.sortingOption)
            {
                case 1://evo item or growing material
                    // Items are grouped by `type` ranges, e.g. type 50 or 700 lands in category 1
                    // and type 250 in category 2. Unknown option values fall to the default case
                    // and show everything.
                    if (backpackItem.type < 100 || 
                        501 <= backpackItem.type && backpackItem.type < 1000)
                    {
                        backpackList.Add(backpackItem);
                    }
                    break;
                case 2://Rune
                    if (100 <= backpackItem.type && backpackItem.type < 501)
                    {
                        backpackList.Add(backpackItem);
                    }
                    break;
                case 3://Equipment
                    if (4111 <= backpackItem.type && backpackItem.type <= 4353)
                    {
                        backpackList.Add(backpackItem);
                    }
                    break;                
                case 4://Hybrid Dino Piece
                    if (1000 <= backpackItem.type && backpackItem.type < 3001)
                    {
                        backpackList.Add(backpackItem);
                    }
                    break;
                case 5://Battle item
                    if (3001 <= backpackItem.type && backpackItem.type < 3510)
                    {
                        backpackList.Add(backpackItem);
                    }
                    break;                
                default:
                    backpackList.Add(backpackItem);
                    break;
            }
        }
    }

    //=========================================================
    protected override void createNewElement(int i)
    {               
        Transform newItemTransform = (Transform)Instantiate(backpackItemDisplayPrefab);
        newItemTransform.GetComponent<ItemDisplay>().initialize(true, false);

        items.Add(newItemTransform);
        content.addChild(newItemTransform.GetComponent<UIIcon>());

        Vector3 position = new Vector3(0, 0, -0.1f);
        float width;
        float height;
        int index;
        width = newItemTransform.GetComponent<UIComponent>().width;
        height = newItemTransform.GetComponent<UIComponent>().height;

        // Column and row come from the index, e.g. i = 9 with 7 per row gives column 2, row 1.
        index = i % itemInRow;
        int row = i / itemInRow;

        if (index == 0)
        {
            position.x = padding.x + margin.x + width / 2;
        }
        else
        {
            // The x position chains from the previous item: its x plus one width and both
            // horizontal margins.
            position.x = items[i - 1].localPosition.x;
            position.x += width + margin.z + margin.x;
        }

        if (row == 0)
        {
            position.y = -(padding.y + margin.y + height / 2);
        }
        else
        {
            // The y position chains from the item one row up, e.g. i = 9 takes item 2's y and
            // moves down by the height plus `margin.w` and `margin.y`.
            position.y = items[i - itemInRow].localPosition.y;
            position.y -= height + margin.w + margin.y;
        }

        newItemTransform.localPosition = position;
    }
}
