/*
 * Gives the base house setup a callback that opens the house dialog window for this lab.
 */
using UnityEngine;

public class DinoLab : UIGeneralHouse
{
	#region Unity methods
	void Start() {
		base.initialize(()=>{
			WindowManager windows = WindowManager.getRuntime();
			windows.open("houseDialogs", new object[]{this});
		});
	}
	#endregion
}
