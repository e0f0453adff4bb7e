/*
 * Lays out gift item displays in a grid below a mail body inside a scroll field. getGiftList
 * stores the gifts and the mail body height, then calls updateInfo. updateInfo creates any missing
 * displays through createNewElement, gives each gift to a display, places it with setGiftPosition,
 * hides spare displays and sizes the content. Displays are pooled in items and reused across
 * calls, and every size is the first item's width or height times adjustSize.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReadMailScrollAdder : UIScrollFieldAdder
{
    public Transform				giftDisplayPrefab;
    public int						itemInRow = 5;

    private List<Transform>			items = new List<Transform>();
    private float					mailSize;
    private List<ItemInfoObject>	giftList = new List<ItemInfoObject>();
    /// <summary>
    /// Scale applied to each gift display, so 0.7 draws it at 70 percent of the prefab size.
    /// </summary>
    private float					adjustSize = 0.7f;


    public override void initializingAdder(){
        base.initializingAdder();
    }

    public override void updateScrollFieldElements(){

    }

    public override void updateInfo(){

        // Check whether we need to create new items
        if (items.Count < giftList.Count)
        {
            // Only indices past the current pool get a new display, so the pool grows but never
            // shrinks.
            for (int i = items.Count; i < giftList.Count; i++)
            {
                createNewElement (i);
            }
        }

        if (giftList.Count > 0)
        {
            // items[0] exists here because the pool was just grown to at least giftList.Count,
            // which is above zero in this branch.
            float sizeReduction = items [0].GetComponent<UIComponent> ().height * adjustSize;
            float spacing		= padding.y + padding.w + (sizeReduction + margin.y + margin.w);

            // Raises mailSize so the body plus padding and one row of gifts fills the field: with
            // a field height of 10 and spacing of 3, mailSize becomes at least 7.
            if (mailSize < scrollField.height - spacing) {
                mailSize = scrollField.height - spacing;
            }

            // See which items can be shown
            for (int i = 0; i < items.Count; i ++)
            {
                if (i < giftList.Count)
                {
                    items [i].GetComponent<ItemDisplay> ().setItem (giftList [i]);
                    items [i].localPosition = setGiftPosition (i);
                    showAnItem (items [i]);
                }
                else
                {
                    hideAnItem (items [i]);
                }
            }

            // Rounds up, so 7 gifts with 5 per row give 2 rows.
            int row = Mathf.CeilToInt ((float)giftList.Count / (float)itemInRow);

            content.height = mailSize;
            content.height += padding.y + padding.w;
            content.height += (((items [0].GetComponent<UIComponent> ().height * adjustSize) + margin.y + margin.w) * row);
        }
        else
        {
            foreach (Transform displayT in items)
            {
                hideAnItem (displayT);
            }

            content.height = mailSize;
            content.height += padding.y + padding.w;
        }

        content.transform.localPosition = new Vector3 (0, 0, 0);
        content.width = scrollField.width;

        // The content is never shorter than the visible field.
        if (content.height < scrollField.height) {
            content.height = scrollField.height;
        }
    }

    public void getGiftList(ItemInfoObject[] gifts, float mailSize)
    {
        giftList.Clear ();
        giftList.AddRange (gifts);
        this.mailSize = mailSize;
        updateInfo ();
    }

    protected override void createNewElement(int i)
    {
        Transform newGift = Object.Instantiate (giftDisplayPrefab) as Transform;
        // The whole display shrinks by adjustSize, then the ItemInfo child is divided by the same
        // factor so that child keeps its prefab size on screen.
        newGift.localScale = newGift.localScale * adjustSize;

        Transform itemInfo = newGift.Find ("ItemInfo");
        itemInfo.localScale = itemInfo.localScale / adjustSize;

        newGift.GetComponent<ItemDisplay> ().initialize (true, false);
        items.Add (newGift);
        content.addChild (newGift.GetComponent<UIIcon> ());

        // Positioned only after the Add, because setGiftPosition reads items[0] and earlier items.
        newGift.localPosition = setGiftPosition (i);
    }

    private Vector3 setGiftPosition(int i)
    {
        Vector3 newPosition	= new Vector3 (0, 0, -0.1f);
        float sizeReduction = items[0].GetComponent<UIComponent> ().width * adjustSize;
        float sizeReduction_height = items[0].GetComponent<UIComponent> ().height * adjustSize;

        // Set new item's position
        int column = i % itemInRow;
        int row = i / itemInRow;

        if (column == 0)
        {
            // The first column is centred half an item width past the left padding and margin.
            newPosition.x = padding.x + margin.x + (sizeReduction / 2);
        }
        else
        {
            // Later columns step one item width plus both horizontal margins from the previous
            // item, so item i-1 must already be placed.
            newPosition.x = items [i-1].localPosition.x;
            newPosition.x += sizeReduction + margin.z + margin.x;
        }

        if (row == 0)
        {
            // y starts at 0, so the first row sits below the mail body by padding, margin and half
            // an item height.
            newPosition.y -= mailSize + (padding.y + margin.y + (sizeReduction_height / 2));
        }
        else
        {
            // Later rows sit one item height plus vertical margins below the item in the same
            // column of the row above.
            newPosition.y = items [i - itemInRow].localPosition.y;
            newPosition.y -= sizeReduction_height + margin.y + margin.w;
        }


        return newPosition;
    }
}
