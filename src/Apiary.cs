/*
 * Represents the house at fixed slot -3. Initialization sets up its harvest bubble, runs the base
 * house setup, makes the avatar open the house dialog for this house, and shows a people-count bar
 * that refreshes every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Apiary : House {
	public UIGeneralHouse avatar;
	public Transform glow;

	public PeopleNumberBar peopleNumberBar;
    public ProductionHouseHarvestBubbleControl harvestBubbleCtrl;

	//========================================
	//	implement/override
	//========================================
	public override int positionID{
		get{
			return -3;
		}
	}

    public bool isAnythingDone{
        get{
            // False when no harvest controller is assigned or when no harvested item is finished.
            return harvestBubbleCtrl != null && harvestBubbleCtrl.itemDoneCnt > 0;
        }
    }

	public override void initialize(TribalManager tribalManager, HouseDynamicInfoObject data){
        harvestBubbleCtrl.initialize(data.id, data.type);
		base.initialize(tribalManager, data);

		avatar.initialize(() => {
            WindowManager.getRuntime().open("houseDialogs", this);
		});

        peopleNumberBar.initialize(this);
		peopleNumberBar.show();
	}

	/// <summary>
	/// Refreshes the bar every frame, so counts change without any explicit notification.
	/// </summary>
	void Update(){
		peopleNumberBar.updateInfo();
	}
}
