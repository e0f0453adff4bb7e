/*
 * On start, gives its base class a callback that opens the house dialog for this shrine.
 */
using UnityEngine;

public class HealingShrine : UIGeneralHouse {

	// Use this for initialization
	void Start () {
        base.initialize(() =>
        {
            WindowManager.getRuntime().open("houseDialogs", this);
        });
	}
}
