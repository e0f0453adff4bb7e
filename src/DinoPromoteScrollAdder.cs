/*
 * Runs the horizontal strip of stage portraits in the promote dialog. updateInfo grows the pool of
 * DinoUIDisplay items to match the dialog's dynamicData and sizes the content so each stage can be
 * centred. snapTo rounds a scroll position to the nearest stage and reports it to the dialog
 * through setCenter. Every measure uses a pitch of the item width plus both side margins.
 */
using UnityEngine;
using System.Collections.Generic;

public class DinoPromoteScrollAdder : UIScrollFieldAdder {
    private DinoPromoteDialog dinoPromoteDialog;

    public Transform dinoUIPrefab;
    /// <summary>
    /// Set only when an item is created, so it stays zero until the first updateInfo adds one.
    /// </summary>
    private float itemWidth;

    private List<DinoDynamicInfoObject> dinoList;
    private List<Transform> items = new List<Transform>();
 
    public void initializingAdder(DinoPromoteDialog dinoPromoteDialog)
    {
        this.dinoPromoteDialog = dinoPromoteDialog;

        base.initializingAdder();
    }

    public override void updateInfo()
    {
        dinoList = dinoPromoteDialog.dynamicData;

        if (items.Count < dinoList.Count)
        {
            for (int i = items.Count; i < dinoList.Count; i++)
            {
                createNewElement(i);
            }
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (i < dinoList.Count)
            {
                items[i].GetComponent<DinoUIDisplay>().setDino(dinoList[i].staticDataID, dinoList[i].curSkin);
                showAnItem(items[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }


        if (dinoList.Count <= 1)
        {
            content.width = scrollField.width;
        }
        else
        {
            // Leaves room for every stage to reach the centre. E.g. field 4, item 1, margins 0.1
            // each and 3 stages give 4 - 1 + 1.2 * 3 - 0.1 = 6.5.
            content.width = scrollField.width - itemWidth + (itemWidth + margin.x + margin.z) * dinoList.Count - margin.x;
        }
        
        content.height = scrollField.height;
        
    }

    /// <summary>
    /// updateInfo runs first, so the items exist and itemWidth is set before the target of -x
    /// pitches is snapped. The snap also tells the dialog that stage x is centred.
    /// </summary>
    public void resetScroll(int x)
    {
        updateInfo();
        Vector2 pos = snapTo(new Vector2((itemWidth + margin.x + margin.z) * (-x), 0f));
        content.transform.localPosition = new Vector3(pos.x, 0f, 0f);
    }

    public override Vector2 snapTo(Vector2 currentPos)
    {
		// Pages are measured in item pitches, and the result is rounded to the nearest stage.
		float x = currentPos.x / ( itemWidth + margin.x + margin.z );
		int cur = setCenter(x);
		if (cur >= 0) x = ( itemWidth + margin.x + margin.z ) * (-cur);
		// y comes back as NaN. resetScroll uses only x.
		return new Vector2(x, float.NaN);                                                                                                         
    }

	/// <summary>
	/// The content moves left as later stages come in, so the rounded position is negated: x of
	/// -2.4 pitches gives stage 2. Values past either end clamp to 0 or the last index. An empty
	/// list returns -1, and snapTo then keeps the raw x.
	/// </summary>
	private int setCenter(float x) {
		int newCenter = Mathf.RoundToInt(x) * -1;
		if(dinoList.Count == 0) return -1;
		if(newCenter < 0) newCenter = 0;
		else if(newCenter >= dinoList.Count) newCenter = dinoList.Count - 1;
		dinoPromoteDialog.setCenter(newCenter);
		return newCenter;
	}

    protected override void createNewElement(int i)
    {
        Transform adderItem = Instantiate(dinoUIPrefab);
        adderItem.GetComponent<DinoUIDisplay>().initialize();
        items.Add(adderItem);

        content.addChild(adderItem.GetComponent<UIIcon>());

        Vector3 newPos = new Vector3(0f, -1f * scrollField.height + 0.18f, -0.1f);
        itemWidth = adderItem.GetComponent<UIComponent>().width;

        // The first item is centred in the field. Each later one sits one pitch right of the
        // previous, which needs the items created in index order.
        if (i == 0)
        {
            newPos.x = scrollField.width / 2f;
        }
        else
        {
            newPos.x = items[i-1].localPosition.x + itemWidth + margin.x + margin.z;
        }

        adderItem.localPosition = newPos;
    }
}
