/*
 * Fills a horizontal scroll field with one display for each dino skin whose dinoBookList entry is
 * true. initializingAdder(ChangeTotemSkinPage) must run first so the database and the page are set
 * before any display is created. updateInfo rebuilds the skin list and creates displays only when
 * the pool is too small. It then binds each needed display to a skin, hides the leftovers and
 * sizes the content.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectTotemScrollAdder : UIScrollFieldAdder
{
    DatabaseManager dbManager;
    ChangeTotemSkinPage changeTotemSkinPage;

    public Transform selectTotemDisplayPrefab;

    List<int> availableSkins = new List<int>();
    List<Transform> items = new List<Transform>();
    public void initializingAdder(ChangeTotemSkinPage changeTotemSkinPage)
    {
        dbManager = DatabaseManager.getRuntime();
        this.changeTotemSkinPage = changeTotemSkinPage;
        initializingAdder();
    }

    public override void updateScrollFieldElements()
    {
    }

    public override void updateInfo()
    {
        getAvailableSkins();
        // The pool only grows. With 5 skins and 3 pooled items, indices 3 and 4 are created; later
        // refreshes with fewer skins hide the extra items instead of destroying them.
        if (items.Count < availableSkins.Count)
        {
            for (int i = items.Count; i < availableSkins.Count; i++)
            {
                createNewElement(i);
            }
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (i < availableSkins.Count)
            {
                items[i].GetComponent<SelectTotemDisplay>().setDino(availableSkins[i]);
                showAnItem(items[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }
        content.height = scrollField.height;
        // With three or fewer skins the content just matches the field. Otherwise the width is
        // left plus right padding, plus the item width and horizontal margins for each pooled
        // item. For example, padding 0.1 and 0.1, width 2, margins 0.2 and 0.2 with 5 items gives
        // 0.2 + 10 + 2 = 12.2.
        if (availableSkins.Count <= 3)
        {
            content.width = scrollField.width;
        }
        else
        {
            content.width = padding.x + padding.z;
            if (items.Count > 0)
            {
                content.width += items[0].GetComponent<UIComponent>().width * items.Count;
                content.width += (margin.x + margin.z) * items.Count;
            }
        }
    }

    void getAvailableSkins()
    {
        availableSkins.Clear();
        foreach(KeyValuePair<int, bool> pair in dbManager.dinoBookList)
        {
            if (pair.Value)
            {
                availableSkins.Add(pair.Key);
            }
        }
    }

    protected override void createNewElement(int i)
    {
        SelectTotemDisplay display = Instantiate(selectTotemDisplayPrefab).GetComponent<SelectTotemDisplay>();
        display.initialize(changeTotemSkinPage,i);
        items.Add(display.transform);
        content.addChild(display);
        Vector3 pos;

        pos = new Vector3();
        float width = display.GetComponent<UIComponent>().width;
        float height = display.GetComponent<UIComponent>().height;

        // Items must be created in index order, because each one is placed from the previous
        // item's x. The first center sits at padding.x + margin.x + width/2; each later one is
        // that x plus width + margin.z + margin.x. With width 2 and all gaps 0.1, x is 1.2, then
        // 3.4.
        if (i == 0)
        {
            pos.x = padding.x + margin.x + width / 2;
        }
        else
        {
            pos.x = items[i - 1].transform.localPosition.x;
            pos.x += width + margin.z + margin.x;
        }

         // The vertical center is half an item height below the top padding and margin.
         pos.y = -(padding.y + margin.y + height / 2);
        display.transform.localPosition = pos;
    }
}
