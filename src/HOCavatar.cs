/*
 * A press on the avatar opens the houseOfChiefs portal window. If the weather controller has a
 * Wind, the flag body is registered with it. All of this happens before the base class
 * initializes.
 */
using UnityEngine;

public class HOCavatar : HouseOfChiefs
{
	#region CachedComponents
	public UIGeneralHouse avatar;
	public Rigidbody2D flag;
	#endregion

	#region Override methods
	public override void initialize(TribalManager tribalManager) {
		avatar.initialize(()=>{
			WindowManager windows = WindowManager.getRuntime();
			windows.open(WindowManager.Portal.houseOfChiefs);
		});

		Wind wind = tribalManager.weatherCtrl.GetComponent<Wind>();
		if (wind != null) {
			wind.registerWindTarget(flag);
		}

		base.initialize(tribalManager);
	}
	#endregion
}
