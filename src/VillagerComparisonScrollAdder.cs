/*
 * Fills the scroll content with VillagerComparisonDisplay cards for the dialog's current sorting
 * option. Cards are created when needed and reused; this class never destroys them. Unneeded cards
 * are hidden and an empty-list hint is shown. updateScrollFieldElements watches the tribe's people
 * count and rebuilds when it changes. The content width grows with the card count so the list can
 * scroll.
 */
using System.Collections.Generic;
using UnityEngine;

public class VillagerComparisonScrollAdder : UIScrollFieldAdder
{
    DatabaseManager dbManager;
    VillagerComparisonDialog villagerComparisonDialog;
    List<People> data = new List<People>();
    List<Transform> items = new List<Transform>();
    public UILabel hint;
    public Transform villagerComparisonDisplay;

    int prvVillagerCount = 0;

    public void initialize(VillagerComparisonDialog villagerComparisonDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.villagerComparisonDialog = villagerComparisonDialog;

        // Starts from the current count so the first poll does not rebuild right away.
        prvVillagerCount = dbManager.tribeInfo.people.Count;

        initializingAdder();
    }

    public override void updateScrollFieldElements()
    {
        // Only a change in the count triggers a rebuild here. Changes that keep the same count
        // take effect only when updateInfo is called directly.
        if (dbManager.tribeInfo.people.Count != prvVillagerCount)
        {
            updateInfo();
            prvVillagerCount = dbManager.tribeInfo.people.Count;
        }
    }

    public override void updateInfo()
    {
        getPeopleList();

        // Create new slot if necessary.
        if (items.Count < data.Count)
        {
            // Adds cards for indices items.Count through data.Count - 1, in order.
            for (int i = items.Count; i < data.Count; i++)
            {
                createNewElement(i);
            }
        }

        if (data.Count > 0)
        {
            hint.hide();
        }
        else
        {
            // An empty house filter gets the empty-house hint, and the unfiltered list gets the
            // general one.
            if (villagerComparisonDialog.sortingOption > 0)
                hint.textEx = dbManager.localeString("dialogs", "villagerCompare", "emptyHouseHint");
            else
                hint.textEx = dbManager.localeString("dialogs", "villagerCompare", "noHint");
            hint.show();
        }

        // Arrange elements.
        for (int i = 0; i < items.Count; i++)
        {
            if (i < data.Count)
            {
                items[i].GetComponent<VillagerComparisonDisplay>().setData(data[i]);
                showAnItem(items[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }
        // Calculate content dimension.
        content.height = scrollField.height;
        if (data.Count <= 4)
        {
            // More then 4 items means we can't see the edge and rest of the items are out of our vision.
            // Need to scroll the contents to have a look.
            content.width = scrollField.width;
        }
        else
        {
            // Width is the padding on both sides plus each card's width and margins. For example,
            // padding 10 + 10, card width 100, margins 5 + 5 and 6 cards give 20 + 600 + 60 = 680.
            // items[0] exists here because more than 4 cards were needed.
            content.width = padding.x + padding.z;
            content.width += items[0].GetComponent<VillagerComparisonDisplay>().width * data.Count;
            content.width += (margin.x + margin.z) * data.Count;
        }
    }

    void getPeopleList()
    {
        data.Clear();
        // A sorting option above 0 is an index into sortingTargets, offset by the "all" button. It
        // lists only people whose id is in that house.
        if (villagerComparisonDialog.sortingOption > 0)
        {
            House targetHouse = villagerComparisonDialog.sortingTargets[villagerComparisonDialog.sortingOption - 1];
            foreach (People people in dbManager.tribeInfo.people)
            {
                if (targetHouse.peopleInHouse.Exists(x => x == people.id))
                    data.Add(people);
            }
        }
        else
        {
            foreach (People people in dbManager.tribeInfo.people)
            {
                if (people.livesIn == villagerComparisonDialog.newComer.data.livesIn)
                    data.Add(people);
            }
        }

        // Sorts ascending by ivTotal, so the lowest totals come first.
        data.Sort(delegate(People x, People y)
        {
            return x.ivTotal.CompareTo(y.ivTotal);
        });
    }

    protected override void createNewElement(int i)
    {
        Transform item = Instantiate(villagerComparisonDisplay);
        item.GetComponent<VillagerComparisonDisplay>().initialize(villagerComparisonDialog);
        items.Add(item);
        content.addChild(item.GetComponent<UIIcon>());

        Vector3 itemPos = new Vector3(0f, -padding.y - margin.y, -0.1f);
        float itemWidth = item.GetComponent<VillagerComparisonDisplay>().width;
        // The first card starts at padding.x + margin.x. Each later card starts one card width
        // plus both side margins after the previous one. This relies on items[i - 1] already
        // existing, which the in-order loop in updateInfo guarantees.
        switch (i)
        {
            case 0:
                itemPos.x = padding.x + margin.x;
                break;
            default:
                itemPos.x = items[i - 1].localPosition.x;
                itemPos.x += itemWidth + margin.z + margin.x;
                break;
        }
        itemPos.y = 0 - (padding.y + margin.y);

        item.localPosition = itemPos;
    }
}
