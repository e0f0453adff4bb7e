/*
 * Lays out the dino list as a grid of DinoListDisplay tiles. updateInfo filters the tribe's dinos
 * through the dialog's filter and grows a pool of tiles as needed. It then binds and shows one
 * tile per dino, hides the rest, and sizes the content. Tiles are never destroyed, so the pool
 * only grows and extras stay hidden for reuse.
 */
using UnityEngine;
using System.Collections.Generic;

public class DinoListScrollAdder : UIScrollFieldAdder
{
    DatabaseManager dbManager;
    DinoListDialog dinoListDialog;

    public Transform dinoDisplayPrefab;
    /// <summary>
    /// Columns per grid row. createNewElement uses it for tile positions and updateInfo uses it for
    /// the row count.
    /// </summary>
    public int itemInRow = 6;

    private List<DinoDynamicInfoObject> dinoList = new List<DinoDynamicInfoObject>();
    public List<Transform> items = new List<Transform>();

    public void initializingAdder(DinoListDialog dinoListDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.dinoListDialog = dinoListDialog;

        base.initializingAdder();
    }

    public override void updateScrollFieldElements()
    {
    }

    public override void updateInfo()
    {
        getDinoList();

        if (items.Count < dinoList.Count)
        {
            // New tiles are created in index order, because createNewElement places each one
            // relative to earlier items.
            for (int i = items.Count; i < dinoList.Count; i++)
            {
                createNewElement(i);
            }
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (i < dinoList.Count)
            {
                // Binding comes before showAnItem, so the tile already holds its record when it
                // becomes visible.
                items[i].GetComponent<DinoListDisplay>().setDino(dinoList[i]);
                showAnItem(items[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }

        content.width = scrollField.width;

        // With 12 or fewer dinos the content matches the scroll field. Otherwise it is the padding
        // plus rows times the sum of tile height and vertical margins; e.g. 13 dinos at 6 per row
        // give 3 rows. A further 0.25 is added in listing mode, 0.5 otherwise.
        if (dinoList.Count <= 12)
        {
            content.height = scrollField.height;
        }
        else
        {
            content.height = padding.y + padding.w;

            content.height += items[0].GetComponent<UIComponent>().height * Mathf.Ceil((float)dinoList.Count / (float)itemInRow);
            content.height += (margin.x + margin.z) * Mathf.Ceil((float)dinoList.Count / (float)itemInRow);

            if (dinoListDialog.action == DinoListDialog.DinoListDialogAction.listing)
                content.height += 0.25f;
            else
                content.height += 0.5f;
        }
    }

    /// <summary>
    /// A null filter keeps every dino. Otherwise only those whose test returns true are kept, in
    /// tribe order.
    /// </summary>
    private void getDinoList()
    {
        dinoList.Clear();

        DinoFilter dinoFilter = dinoListDialog.dinoFilter;
        foreach (DinoDynamicInfoObject dinoInfo in dbManager.tribeInfo.dinos)
        {
            if (dinoFilter == null)
            {
                dinoList.Add(dinoInfo);
            }
            else
            {
                if (dinoFilter.test(dinoInfo))
                {
                    dinoList.Add(dinoInfo);
                }
            }
        }
    }

    /// <summary>
    /// Places tile i at column i % itemInRow and row i / itemInRow, each offset from its left or
    /// upper neighbour. E.g. with 6 per row, i=7 is column 1, row 1. Its x is item 6's x plus the
    /// width and both side margins, and its y is item 1's y minus the height and both vertical
    /// margins.
    /// </summary>
    protected override void createNewElement(int i)
    {
        Transform adderItem = Instantiate(dinoDisplayPrefab);
        adderItem.GetComponent<DinoListDisplay>().initialize(dinoListDialog);
        items.Add(adderItem);

        content.addChild(adderItem.GetComponent<UIIcon>());

        Vector3 newPos = new Vector3(0f, 0f, -0.1f);
        float w = adderItem.GetComponent<UIComponent>().width;
        float h = adderItem.GetComponent<UIComponent>().height;

        int x, y;
        x = i % itemInRow;
        y = i / itemInRow;


        if (x  == 0)
        {
            newPos.x = padding.x + margin.x + w / 2f;
        }
        else
        {
            newPos.x = items[i - 1].localPosition.x;
            newPos.x += w + margin.z + margin.x;
        }

        if (y == 0)
        {
            // The first row sits below the top padding and margin, with y growing negative
            // downward.
            newPos.y = 0f-(padding.y + margin.y + h / 2f);
        }
        else
        {
            newPos.y = items[i - itemInRow].localPosition.y;
            newPos.y -= h + margin.w + margin.y;
        }

        adderItem.localPosition = newPos;
    }
}
