/*
 * Clamps percent to the range 0 to 1 and scales the progress transform's x by it, setting y and z
 * to 1.
 */
using UnityEngine;

public class UIProgressBar : UIComponent {

	public Transform progress;

	private float _percent = 1;
	public float percent{
		get{
			return _percent;
		}
		set{
			if(value > 1){
				_percent = 1;
			}else if(value < 0){
				_percent = 0;
			}else{
				_percent = value;
			}
			Vector3 scale = Vector3.one;
			scale.x *= _percent;
			progress.localScale = scale;
		}
	}

}
