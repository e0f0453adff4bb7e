using UnityEngine;

/// <summary>
/// A ruin uses the general house setup with a tap callback that does nothing.
/// </summary>
public class Ruin : UIGeneralHouse {
	
	void Start(){
		base.initialize(() => {});
		// tell SkeletonAnimation that one frame passed, otherwise transform will be reset to represent the default transform
		this.GetComponent<SkeletonAnimation>().Update(Time.deltaTime);
	}
}
