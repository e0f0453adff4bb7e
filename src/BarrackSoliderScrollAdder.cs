/*
 * Builds the barrack's soldier cards in one horizontal row, one card per living slot of the bound
 * house. An extra card is added when a next slot size is defined in the database's requirements.
 * Slots are filled with the tribe's attackers sorted by the dialog's `sortingOption`. The extra
 * card shows the unlock state and costs for the next slot, and any remaining cards are empty. A
 * change in tribe population, checked in `updateScrollFieldElements`, triggers a rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BarrackSoliderScrollAdder : UIScrollFieldAdder
{
    private DatabaseManager dbManager;
    private BarrackDialog barrackDialog;
    public Transform soldierInfoDisplay;
    private List<People> soliderList = new List<People>();
    private List<SoldierInfoDisplay> soliderItems = new List<SoldierInfoDisplay>();
    /// <summary>
    /// Population size at the last rebuild, used to notice arrivals or departures.
    /// </summary>
    private int prvVillagerCount;
    private House house;

    public void initialize(BarrackDialog barrackDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.barrackDialog = barrackDialog;
        initializingAdder();
    }

    public void setHouseTarget(House house)
    {
        this.house = house;
    }

    public override void updateScrollFieldElements()
    {
        // The comparison is on count only, so a swap that keeps the same number of people does not
        // rebuild here.
        if (dbManager.tribeInfo.people.Count != prvVillagerCount)
        {
            updateInfo();
            prvVillagerCount = dbManager.tribeInfo.people.Count;
        }
    }

    public override void updateInfo()
    {
        int currentAreaSize = house.dynamicData.livingAreaSize;

        // Looks up the requirement for one slot beyond the current size. It is null when the table
        // has no larger size for this house type, which means the house cannot grow further.
        LivingAreaRequirement nextRequirement = dbManager.livingAreaRequirements[(HouseType)house.type].ContainsKey(currentAreaSize + 1) ? dbManager.livingAreaRequirements[(HouseType)house.type][currentAreaSize + 1] : null;
        // For example, a house with 4 slots and a requirement for 5 gets 5 cards: indices 0 to 3
        // hold soldiers or empty slots, and index 4 is the unlock card.
        int nextNullItem = currentAreaSize + (nextRequirement == null ? 0 : 1);

        for (int i = soliderItems.Count; i < nextNullItem; ++i)
        {
            createNewElement(i);
        }

        getSoliderList();

        for (int i = 0; i < soliderItems.Count; i++)
        {
            if (i < soliderList.Count)
            {
                soliderItems[i].setDataType(PeopleInfoDisplay.DataType.People);
                soliderItems[i].setPeople(soliderList[i]);
            }
            else if (nextRequirement != null && i == nextNullItem - 1)
            {
                int requiredSoulgem = nextRequirement.requiredSoulgem;

                // Tribal level high enough gives a paid unlock. Otherwise an early-access cost of
                // -1 gives a locked "next" card, and any other value gives a direct unlock at the
                // early-access soulgem price.
                if (dbManager.tribeInfo.tribalLevel >= nextRequirement.requiredTribalLv)
                {
                    soliderItems[i].setDataType(PeopleInfoDisplay.DataType.CostUnlock);
                }
                else if (nextRequirement.earlyAccessRequiredSoulgem == -1)
                {
                    soliderItems[i].setDataType(PeopleInfoDisplay.DataType.NextUnlock);
                }
                else
                {
                    soliderItems[i].setDataType(PeopleInfoDisplay.DataType.DirectUnlock);
                    requiredSoulgem = nextRequirement.earlyAccessRequiredSoulgem;
                }

                soliderItems[i].setPeople(null);
                // The costs shown include the tribe's current wood and stone beside the required
                // amounts.
                soliderItems[i].setUnlockInfo(nextRequirement.requiredTribalLv, dbManager.tribeInfo.wood, nextRequirement.requiredWood, dbManager.tribeInfo.stone, nextRequirement.requiredStone, requiredSoulgem);
            }
            else
            {
                soliderItems[i].setDataType(PeopleInfoDisplay.DataType.Empty);
                soliderItems[i].setPeople(null);
            }

            soliderItems[i].show();
            showAnItem(soliderItems[i].transform);
        }

        content.height = scrollField.height;
        // Width is padding plus one card width and one margin pair per card, e.g. 5 cards each
        // contribute width + `margin.x` + `margin.z`. The result is never narrower than the field.
        content.width = padding.x + padding.z;
        content.width += soliderItems[0].getDisplayWidth() * nextNullItem;
        content.width += (margin.x + margin.z) * nextNullItem;

        if (content.width < scrollField.width)
        {
            content.width = scrollField.width;
        }
    }

    private void getSoliderList()
    {
        soliderList.Clear();

        foreach (People people in dbManager.tribeInfo.people)
        {
            if (people.type == People.Type.attacker)
            {
                soliderList.Add(people);
            }
        }

        switch (barrackDialog.sortingOption)
        {
            case 0:
                soliderList.Sort(
                    delegate(People x, People y)
                    {
                        // `y` is compared against `x`, so all three sorts are descending. Option
                        // values other than 0 to 2 keep the database order.
                        return y.profession.CompareTo(x.profession);
                    }
                );
                break;
            case 1:
                soliderList.Sort(
                    delegate(People x, People y)
                    {
                        return y.rank.CompareTo(x.rank);
                    }
                );
                break;
            case 2:
                soliderList.Sort(
                    delegate(People x, People y)
                    {
                        return y.stamina.CompareTo(x.stamina);
                    }
                );
                break;
        }
        // Recorded here as well, so any rebuild keeps the count check in
        // `updateScrollFieldElements` in step.
        prvVillagerCount = dbManager.tribeInfo.people.Count;
    }

    protected override void createNewElement(int i)
    {
        SoldierInfoDisplay newSoldierInfoDisplay = ((Transform)Instantiate(soldierInfoDisplay)).GetComponent<SoldierInfoDisplay>();
        newSoldierInfoDisplay.initialize(barrackDialog);

        soliderItems.Add(newSoldierInfoDisplay);
        content.addChild(newSoldierInfoDisplay);

        Vector3 position;
        position = new Vector3();
        float width = newSoldierInfoDisplay.getDisplayWidth();

        // Cards chain left to right: the first sits at x 0 and each later card is one width and
        // both horizontal margins right of the card before it, all on one row.
        if (i == 0)
        {
            position.x = 0;
        }
        else
        {
            position.x = soliderItems[i - 1].transform.localPosition.x;
            position.x += width + margin.z + margin.x;
        }
        position.y = -(padding.y + margin.y);

        position.z = -0.1f;

        newSoldierInfoDisplay.transform.localPosition = position;
    }
}
