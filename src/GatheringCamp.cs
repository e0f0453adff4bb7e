/*
 * A house whose position id always reads -2. It prepares its harvest bubble before the base data,
 * opens the house dialog from its avatar, and updates its people bar each frame.
 */
using UnityEngine;

public class GatheringCamp : House
{

    public UIGeneralHouse avatar;
    public Transform glow;
    public PeopleNumberBar peopleNumberBar;
    public ProductionHouseHarvestBubbleControl harvestBubbleCtrl;

    public override int positionID
    {
        get
        {
            return -2;
        }
    }

    public bool isAnythingDone
    {
        get
        {
            // Returns false when no harvest bubble is attached.
            return harvestBubbleCtrl != null && harvestBubbleCtrl.itemDoneCnt > 0;
        }
    }

    public override void initialize(TribalManager tribalManager, HouseDynamicInfoObject data)
    {
        harvestBubbleCtrl.initialize(data.id, data.type);
        base.initialize(tribalManager, data);

        avatar.initialize(() =>
        {
            WindowManager.getRuntime().open("houseDialogs", this);
        });

        peopleNumberBar.initialize(this);
        peopleNumberBar.show();
    }

    private void Update()
    {
        peopleNumberBar.updateInfo();
    }
}
