/*
 * Fades and grows an object for 0.2 s, then removes only this component and calls every end
 * delegate with its game object. Each frame multiplies the skeleton alpha by 0.95 and the x and y
 * scale by 1.005; at 60 fps that lasts about 12 frames and leaves alpha near 0.54.
 */
using UnityEngine;

public class UIFadeOutEffect : MonoBehaviour {

	private float timer = 0;
	private SkeletonAnimation sAnimation;
	private float hideTime = 0.2f;

	public DelegateList<VoidDelegate> effectEndDelegate = new DelegateList<VoidDelegate>();

	private void Awake(){
		sAnimation = GetComponent<SkeletonAnimation>();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	void Update () {
		if(sAnimation != null){
			sAnimation.skeleton.A *= 0.95f;
		}

		transform.localScale = new Vector3(transform.localScale.x * 1.005f, transform.localScale.y * 1.005f , 0);

		timer += Time.deltaTime;

		if(timer > hideTime){
			Destroy(this);
		}
	}

	void OnDestroy(){
		if(effectEndDelegate.Count != 0){
			for(int i=0;i<effectEndDelegate.Count;i++){
				effectEndDelegate[i](gameObject);
			}
		}
	}

	public void begin(VoidDelegate _effectEndDelegate = null){
		if(_effectEndDelegate != null){
			effectEndDelegate += _effectEndDelegate;
		}
	}
}
