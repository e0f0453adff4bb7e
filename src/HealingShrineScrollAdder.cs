/*
 * Builds and lays out the patient list of the healing shrine. getData picks villagers whose
 * stamina is spent, who were exhausted recently and who are not already being healed, then sorts
 * them. updateInfo reuses, creates or hides entries to match. updateScrollFieldElements reruns
 * updateInfo only when the villager count changes. The dialog drives sizeAnimation as a tween
 * callback when the list switches between simple and complete mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class HealingShrineScrollAdder : UIScrollFieldAdder
{
    DatabaseManager dbManager;

    private HealingShrineDialog healingShrineDialog;
    public Transform healingShrineDisplayPrefab;
    private List<Transform> items = new List<Transform>();
    private List<People> data = new List<People>();
    /// <summary>
    /// Count snapshot; a change in villagers that keeps the total the same does not trigger a
    /// rebuild.
    /// </summary>
    private int prvVillagerCount;
    public Rect simpleScrollSize;
    public Rect completeScrollSize;

    public void initialize(HealingShrineDialog healingShrineDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.healingShrineDialog = healingShrineDialog;
        prvVillagerCount = dbManager.tribeInfo.people.Count;
        base.initializingAdder();
    }

    public override void updateScrollFieldElements()
    {
        if (dbManager.tribeInfo.people.Count != prvVillagerCount) {
            updateInfo();
            prvVillagerCount = dbManager.tribeInfo.people.Count;
        }
    }

    public override void updateInfo()
    {
        getData();

        // Entries are only ever added; surplus entries are hidden rather than destroyed.
        if (items.Count < data.Count) {
            for (int i = items.Count; i < data.Count; i++) {
                createNewElement(i);
            }
        }

        for (int i = 0; i < items.Count; i++) {
            if (i < data.Count) {
                items[i].GetComponent<HealingShrineDisplay>().setData(data[i]);
                items[i].GetComponent<HealingShrineDisplay>().show();
                showAnItem(items[i]);
            } else {
                items[i].GetComponent<HealingShrineDisplay>().hide();
                hideAnItem(items[i]);
            }
        }

        content.height = scrollField.height;

        // Up to five entries use the scroll field's width. Beyond that, the width is the side
        // paddings plus each entry's width and side margins: with 6 entries of width 2, paddings
        // 0.1+0.1 and margins 0.05+0.05, that is 0.2 + 12 + 0.6 = 12.8.
        if (data.Count <= 5) {
            content.width = scrollField.width;
        } else {
            content.width = padding.x + padding.z;
            // Every entry is assumed to have the first entry's width.
            content.width += items[0].GetComponent<HealingShrineDisplay>().width * data.Count;
            content.width += (margin.x + margin.z) * data.Count;
        }
    }

    private void getData()
    {
        data.Clear();
        // Select villagers in healing shrine
        foreach (People p in dbManager.tribeInfo.people) {
            // Selected villagers have stamina at or below zero, were exhausted no longer ago than
            // the keep time, and are not already in a healing slot.
            if (p.stamina <= 0 && 
                    DatabaseManager.now - p.staminaUpdateTime <= dbManager.peopleStaminaExhaustedKeepTime && 
                    ! dbManager.tribeInfo.isHealingSomeone(p.id)) {
                data.Add(p);
            }
        }

        // Sort all people
        data.Sort(sortByQuality);
    }

    /// <summary>
    /// Sorts by rank, highest first, and breaks ties by maxStamina, highest first; two equal ranks
    /// with max stamina 80 and 120 put the 120 villager first.
    /// </summary>
    private int sortByQuality(People x, People y) {
        float quality1 = (int)x.rank, quality2 = (int)y.rank;
        if (quality1 == quality2) {
            quality1 = x.maxStamina;
            quality2 = y.maxStamina;
        }
        return quality2.CompareTo(quality1);
    }

    protected override void createNewElement(int i)
    {
        Transform item = Object.Instantiate(healingShrineDisplayPrefab);
        item.GetComponent<HealingShrineDisplay>().initialize(healingShrineDialog);

        // add into item set
        items.Add(item);

        // add to addField, parent is included in it
        content.addChild(item.GetComponent<UIIcon>());

        // set local position
        Vector3 localPosition = new Vector3(0f, - padding.y - margin.y, -0.1f);
        float width = item.GetComponent<HealingShrineDisplay>().width;
        // The first entry sits at padding.x + margin.x. Each later entry sits at the previous x
        // plus this entry's width plus margin.z + margin.x, so entries must be created in index
        // order.
        if (i == 0) {
            localPosition.x = padding.x + margin.x;
        } else {
            localPosition.x = items[i - 1].localPosition.x;
            localPosition.x += width + margin.z + margin.x;
        }
        localPosition.y = - (padding.y + margin.y);
        item.localPosition = localPosition;
    }

    public void setDisplayType(PeopleInfoDisplay.Type displayType)
    {
        for (int i = 0; i < items.Count; i++) {
            items[i].GetComponent<HealingShrineDisplay>().setType(displayType);
        }
    }

    public void sizeAnimation(double value, object arg)
    {
        float faValue = (float)value;
        // arg is the display type the dialog passes to the tween. For Complete, value 0 maps to
        // completeScrollSize and 1 to simpleScrollSize; for any other type the mapping is
        // reversed.
        PeopleInfoDisplay.Type nextType = (PeopleInfoDisplay.Type)(int)arg;
        Rect from, to;
        if (nextType == PeopleInfoDisplay.Type.Complete) {
            from = completeScrollSize;
            to = simpleScrollSize;
        } else {
            from = simpleScrollSize;
            to = completeScrollSize;
        }

        transform.localPosition = new Vector3(
            Mathf.Lerp(from.x, to.x, faValue),
            Mathf.Lerp(from.y, to.y, faValue),
            transform.localPosition.z);

        scrollField.width = Mathf.Lerp(from.width, to.width, faValue);
        scrollField.height = Mathf.Lerp(from.height, to.height, faValue);

        content.height = scrollField.height;

        // The collider is resized along with the field so the touch area matches the visible list.
        scrollField.GetComponent<BoxCollider2D>().size = new Vector2(scrollField.width, scrollField.height);
    }
}
