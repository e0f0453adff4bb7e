using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Row of reward displays that takes over from the plus reward display once its one-by-one
/// reveal ends: every reward in gifts then appears in a row, each popping in a little after the
/// one before.
/// </summary>
public class PVPGiftDisplayListScrollAdder : UIScrollFieldAdder
{
    public Transform giftDisplayPrefab;
    public AbilityInfoSmall abilityInfoSmall;
    /// <summary>
    /// The rewards to list; the owner sets them with those it gives the plus display.
    /// </summary>
    public List<ItemInfoObject> gifts = new List<ItemInfoObject>();
    /// <summary>
    /// Seconds between two rewards appearing.
    /// </summary>
    public float displayInterval = 0.1f;

    private List<PVPGiftDisplay> items = new List<PVPGiftDisplay>();

    public void endDisplayAnimationPlay()
    {
        if (scrollField == null)
            initializingAdder();
        updateInfo();
    }

    public override void updateInfo()
    {
        for (int i = items.Count; i < gifts.Count; i++)
        {
            createNewElement(i);
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (i < gifts.Count)
            {
                items[i].setGift(gifts[i]);
                items[i].setDisplayForAnimation();
                showAnItem(items[i].transform);
                items[i].show();
                StartCoroutine(items[i].playDisplayAnimation(i * displayInterval));
            }
            else
            {
                hideAnItem(items[i].transform);
            }
        }

        content.height = scrollField.height;
        if (items.Count > 0)
        {
            content.width = Mathf.Max(scrollField.width, padding.x + padding.z
                + (items[0].width + margin.x + margin.z) * gifts.Count);
        }
    }

    protected override void createNewElement(int i)
    {
        PVPGiftDisplay display = ((Transform)Instantiate(giftDisplayPrefab)).GetComponent<PVPGiftDisplay>();
        display.initialize(abilityInfoSmall);
        items.Add(display);
        content.addChild(display);

        Vector3 pos = new Vector3(0, -scrollField.height / 2, -0.1f);
        if (i == 0)
        {
            pos.x = padding.x + margin.x + display.width / 2;
        }
        else
        {
            pos.x = items[i - 1].transform.localPosition.x + display.width + margin.z + margin.x;
        }
        display.transform.localPosition = pos;
    }
}
