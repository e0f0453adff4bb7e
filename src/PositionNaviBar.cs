/*
 * Lets the player open and close a location panel through an animator trigger. It also jumps the
 * camera to the tribe's left or right boundary, the totem or the lab. show and hide only switch
 * privot on and off, and initialize must run before the other methods.
 */
using UnityEngine;

public class PositionNaviBar : MonoBehaviour {
	
	TribalManager tribalManager;
	CameraControl cameraCtrl;
    
	public GameObject privot;
	public UIButton openBtn;
	public UIButton closeBtn;
	public UIScreenButton locationBtn;
	public UIScreenButton goToFrontDoorBtn;
	
	Animator anim;
	int toggleHash;

	public float size;
	
	public void initialize(TribalManager tribalManager) {
		this.tribalManager = tribalManager;
		this.cameraCtrl = tribalManager.cameraCtrl;
		
		anim = GetComponent<Animator>();
		toggleHash = Animator.StringToHash("toggle");


        // Both tap and press-end on either button call toggleEx, which ignores its GameObject and
        // calls toggle.
        var listener = openBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += toggleEx;
        listener.OnPressEndDelegateList += toggleEx;
        listener = closeBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += toggleEx;
        listener.OnPressEndDelegateList += toggleEx;
    }
	
    public void show()
    {
        privot.SetActive(true);
    }

    public void hide()
    {
        privot.SetActive(false);
    }

    public void toggleEx(GameObject go)
    {
        toggle();
    }

    public void toggle() {
        SFXspeaker.play(locationBtn.gameObject, "click");
        anim.SetTrigger(toggleHash);
    }
	
	public void goLeft() {
		cameraCtrl.moveTo(Vector3.right * tribalManager.tribalBoundary.xMin, false);
	}
	
	/// <summary>
	/// Targets sit one unit right of the building, as MissionGuideBar does for towers.
	/// </summary>
	public void goTotem() {
        cameraCtrl.moveTo(tribalManager.houseManager.totem.transform.position + Vector3.right, false);
	}
	
	public void goLab() {
        cameraCtrl.moveTo(tribalManager.zooManager.dinoLab.transform.position + Vector3.right, false);
	}
	
	public void goRight() {
		cameraCtrl.moveTo(Vector3.right * tribalManager.tribalBoundary.xMax, false);
	}
}
