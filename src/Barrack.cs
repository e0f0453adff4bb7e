/*
 * Represents the house at fixed slot -4: after the base house setup, clicking its avatar opens the
 * house dialog for this house.
 */
using UnityEngine;

public class Barrack : House {
	public UIGeneralHouse avatar;
	public Transform glow;

	//========================================
	//	implement/override
	//========================================
	public override int positionID{
		get{
			return -4;
		}
	}

	public override void initialize(TribalManager tribalManager, HouseDynamicInfoObject data){
		base.initialize(tribalManager, data);

		avatar.initialize(() => {
            WindowManager.getRuntime().open("houseDialogs", this);
		});
	}
}
