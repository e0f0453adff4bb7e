/*
 * Lays out reward entries in a grid inside a scroll field. setItem chooses the item scale and
 * margins from the reward count. updateInfo creates any missing ItemDisplay instances, then places
 * and fills each one, hides spare ones left from earlier calls and sizes the scroll content.
 * Instances are kept for reuse rather than destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ExploreItemScrollAdder : UIScrollFieldAdder {    
    public ItemDisplay itemDisplay;
    private List<ItemDisplay> items = new List<ItemDisplay>();

    private List<ItemInfoObject> rewardDisplys = new List<ItemInfoObject>();
    public int itemInRow = 4;
    private float itemSize = 1f;

    private Vector4 x4Margin = new Vector4(0.068f, 0.3f, 0, 0);
    private Vector4 x7Margin = new Vector4(0.1f, 0.04f, 0, 0);

    public void setItem(List<ItemInfoObject> rewardDisplays) {
        rewardDisplys = rewardDisplays;
        // More than itemInRow rewards switches to 0.8 scale and the tighter margins.
        if (rewardDisplys.Count > itemInRow) {
            itemSize = 0.8f;
            margin = x7Margin;

        }
        else {
            margin = x4Margin;
            itemSize = 1f;
        }
        updateInfo();
    }

    public override void updateInfo () {
        if (items.Count < rewardDisplys.Count) {
            for (int i = items.Count; i < rewardDisplys.Count; i ++) {
                createNewElement(i);
            }
        }
        
        for (int i = 0; i < items.Count; i ++) {
            placeElement(i);
            if (i < rewardDisplys.Count) {
                items[i].setItem(rewardDisplys[i]);
                items[i].transform.localScale = Vector3.one * itemSize;
                // The info bubble gets the inverse scale, 1.25 at 0.8, so it cancels the item's
                // shrink.
                items[i].setInfoBubbleSize(Vector3.one / itemSize);
                showAnItem(items[i].transform);
            }
            else {
                hideAnItem(items[i].transform);
            }
        }
        
        content.width = scrollField.width;
        // A single row makes the content a square with the field's width. Otherwise the height is
        // padding plus rows × (item height + margin.x + margin.z); for example, 7 rewards at 4 per
        // row make 2 rows.
        if ( rewardDisplys.Count <= itemInRow ) {
            content.height = scrollField.width;
        }
        else {
            content.height = padding.y + padding.w;
            content.height += items[0].height * Mathf.Ceil( (float)rewardDisplys.Count / (float)itemInRow );
            content.height += ( margin.x + margin.z) * Mathf.Ceil((float)rewardDisplys.Count / (float)itemInRow);
        }
    }

    protected override void createNewElement(int i) {
        ItemDisplay newElement = Instantiate(itemDisplay);
        newElement.initialize(true);
        items.Add(newElement);        
        content.addChild(newElement);
        placeElement(i);
    }

    private void placeElement(int i) {
        Vector3 newPos = new Vector3(0, 0, -0.1f);    
        float width = items[i].width * itemSize;
        float height = items[i].height * itemSize;    
        // Each entry is placed from its left and upper neighbours, so entries must be placed in
        // index order. Positions use the current item size.
        int col = i % itemInRow ;
        int row = i / itemInRow ;
        if (col == 0) {
            newPos.x = padding.x + margin.x + width / 2;
        }
        else {
            newPos.x = items[i - 1].transform.localPosition.x ;
            newPos.x += width + margin.z + margin.x;
        }

        if (row == 0) {
            newPos.y = -(padding.y + margin.y + height / 2);
        }
        else {
            newPos.y = items[i - itemInRow].transform.localPosition.y ;
            newPos.y -= (height + margin.w + margin.y);
        }

        items[i].transform.localPosition = newPos;
    }
}
