/*
 * Fills and sizes the horizontal scroll list of villagers for WarriorSelectionDialog. updateInfo
 * rebuilds the data list from the tribe's people and grows a pool of entry objects as needed. It
 * then fills and shows one entry per person, hides the rest, and sets the content width.
 * updateScrollFieldElements repeats this only when the tribe's head count changes. sizeAnimation,
 * driven by the dialog's toggle tween, blends position and size between the simple and complete
 * layouts.
 */
using UnityEngine;
using System.Collections.Generic;

public class WarriorSelectionScrollAdder : UIScrollFieldAdder
{
    DatabaseManager dbManager;
    WarriorSelectionDialog warriorSelectionDialog;

    /// <summary>
    /// The entry pool only grows; entries past data.Count are hidden rather than destroyed.
    /// </summary>
    List<Transform> items = new List<Transform>();
    List<People> data = new List<People>();

    public Transform warriorDisplayPrefab;
    /// <summary>
    /// The head count seen at the last refresh. A change of people that keeps the same count is not
    /// caught here.
    /// </summary>
    int prvVillagerCount;

    public Rect simpleScrollSize;
    public Rect completeScrollSize;

    public void initialize(WarriorSelectionDialog warriorSelectionDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.warriorSelectionDialog = warriorSelectionDialog;

        prvVillagerCount = dbManager.tribeInfo.people.Count;
        initializingAdder();
    }

    public override void updateScrollFieldElements()
    {
        if (dbManager.tribeInfo.people.Count != prvVillagerCount)
        {
            updateInfo();
            prvVillagerCount = dbManager.tribeInfo.people.Count;
        }
    }

    /* Collection price interface operations.
     * 1. updateInfo: Update information content by DBManager.
     * 2. createNewElement: when the item is not enough for displaying.
     * 3. setDisplayType: switch display type.
    */
    public override void updateInfo()
    {
        getPeopleList();

        // Creates entries only for indices the pool does not have yet.
        if (items.Count < data.Count)
        {
            for (int i = items.Count; i < data.Count; i++)
                createNewElement(i);
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (i < data.Count)
            {
                items[i].GetComponent<WarriorSelectionDisplay>().setData(data[i]);
                items[i].GetComponent<WarriorSelectionDisplay>().setType(warriorSelectionDialog.displayType);
                showAnItem(items[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }

        content.height = scrollField.height;
        // With up to five people the content matches the scroll field width. Beyond that it is the
        // padding plus each entry's width and side margins: padding 0.1 and 0.1, width 1 and
        // margins 0.05 and 0.05 with 8 people give 0.2 + 8 + 0.8 = 9.0.
        if (data.Count <= 5)
        {
            content.width = scrollField.width;
        }
        else
        {
            content.width = padding.x + padding.z;
            // items[0] exists here, since more than five people guarantees at least that many
            // entries.
            content.width += items[0].GetComponent<WarriorSelectionDisplay>().width * data.Count;
            content.width += (margin.x + margin.z) * data.Count;
        }
    }

    static System.Comparison<People> byProfessionThenIvDescending = delegate(People x, People y)
    {
        // The key is the profession value times 10 plus ivTotal, compared y to x for descending
        // order. Profession 2 with ivTotal 5 (key 25) comes before profession 1 with ivTotal 14
        // (key 24), so an ivTotal above 10 can outrank a higher profession.
        return ((int)y.profession * 10f + y.ivTotal).CompareTo((int)x.profession * 10f + x.ivTotal);
    };

    // Update the collection passage according to the byProfessionThenIvDescending.
    void getPeopleList()
    {
        data.Clear();

        foreach (People p in dbManager.tribeInfo.people)
        {
            // 1. filter type in attacker.
            // 2. filter equipped targets.
            if (p.type == People.Type.attacker && !isEquippedByTargetDino(p.id) && p.stamina > 0)
            {
                // Stamina must also be above zero. "Equipped" here means listed in this dino's
                // slots only, so people equipped on other dinos stay in the list.
                data.Add(p);
            }
        }
        data.Sort(byProfessionThenIvDescending);
    }

    bool isEquippedByTargetDino(int peopleID)
    {
        return warriorSelectionDialog.dinoInfo.equipPeopleIds.Contains(peopleID);
    }

    protected override void createNewElement(int i)
    {
        // Create the Dino display.
        Transform item = Instantiate(warriorDisplayPrefab);
        item.GetComponent<WarriorSelectionDisplay>().initialize(warriorSelectionDialog);
        // The entry is filled here so its width and position can be set; updateInfo fills it again
        // afterwards.
        item.GetComponent<WarriorSelectionDisplay>().setData(data[i]);

        items.Add(item);
        content.addChild(item.GetComponent<WarriorSelectionDisplay>());

        // Set the localPosition of next item.
        Vector3 newPos = new Vector3(0, -padding.y - margin.y, -0.1f);
        float displayWidth = item.GetComponent<WarriorSelectionDisplay>().width;
        // The first entry starts at padding.x + margin.x. Each later entry sits at the previous x
        // plus the display width and both side margins, e.g. 0.15, then 0.15 + 1 + 0.05 + 0.05 =
        // 1.25.
        switch (i)
        {
            case 0:
                newPos.x = padding.x + margin.x;
                break;
            default:
                newPos.x = items[i - 1].localPosition.x;
                newPos.x += displayWidth + margin.z + margin.x;
                break;
        }
        newPos.y = -(padding.y + margin.y);
        // Every entry shares one row at y = -(padding.y + margin.y) and z = -0.1.
        item.localPosition = newPos;
    }

    // Change Display type. Simple/Complete
    public void setDisplayType(PeopleInfoDisplay.Type displayType)
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].GetComponent<WarriorSelectionDisplay>().setType(displayType);
        }
    }

    public void sizeAnimation(double value, object arg)
    {
        float fValue = (float)value;
        // arg carries the target display type, and value runs from 0 to 1 over the tween.
        PeopleInfoDisplay.Type type = (PeopleInfoDisplay.Type)(int)arg;

        Rect start = new Rect(), end = new Rect();
        // Going to Simple blends from the complete rect to the simple rect; going to Complete
        // blends the other way.
        if (type == PeopleInfoDisplay.Type.Simple)
        {
            start = completeScrollSize;
            end = simpleScrollSize;
        }
        else
        {
            start = simpleScrollSize;
            end = completeScrollSize;
        }
        transform.localPosition = new Vector3(Mathf.Lerp(start.x, end.x, fValue), Mathf.Lerp(start.y, end.y, fValue), transform.localPosition.z);
        scrollField.width = Mathf.Lerp(start.width, end.width, fValue);
        scrollField.height = Mathf.Lerp(start.height, end.height, fValue);
        content.height = scrollField.height;
        // The collider is resized to match, so touches cover the current scroll area.
        scrollField.GetComponent<BoxCollider2D>().size = new Vector2(scrollField.width, scrollField.height);
    }
}
