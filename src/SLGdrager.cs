/*
 * Lets the player pick a villager up by the head and throw it. A drag start turns on tracking:
 * each frame the body hangs from the cursor, tilts with horizontal motion and pulls the camera
 * along, while route records recent moves. On release the averaged move becomes a throw speed.
 * freefall then applies gravity until touchDown snaps the villager onto the ground. dragLock
 * blocks both the drag start and Update.
 */
using UnityEngine;


public class SLGdrager : MonoBehaviour {

	const float						cameraMoveThres		= 1f;
	const float						swingThres			= 0.5f;
	const float						maxAngle			= 1.2566371f;	// 72*pi/180
	const float						throwSpeedLimit		= 20f;
	const float						fallingHighThres	= 3f;
	
	CameraControl					cameraCtrl;
	Villager						villager;
	SkeletonAnimation				sAnim;
	SLGpeople						slgPeople;

	Vector3							headOffset;

	Vector3							lastPosition;
	Vector2							speed;

	float							highestPoint;
	float							gravity;
	float							ground;

	bool							tracking;

	public bool						dragLock;

	public AverageTrack				route	= new AverageTrack(8);



	public void initialize(SLGpeople slgPeople){
		cameraCtrl = CameraControl.getRuntime();
		this.slgPeople = slgPeople;
		villager = slgPeople.villager;
		sAnim = villager.sAnim;
		headOffset = slgPeople.slgTalker.head.localPosition;
		ground = slgPeople.peopleManager.ground;
		gravity = Physics2D.gravity.y;
		highestPoint = ground;
		UIEventListener listener = GetComponent<UIEventListener>();
		listener.OnDragStartDelegateList += startTrackMouse;
	}

	void Update () {
		if(dragLock) return;
		// tracking
		if(tracking){
			Vector3 p = CameraControl.convertMousePositionToWorld(Input.mousePosition, transform.position.z);
			// The move amount is old minus new, so route and speed hold the reverse of the motion;
			// freefall subtracts speed, which carries the body the way it was thrown.
			Vector3 cp = lastPosition - (p-headOffset);		// move amount
			route.add(cp);
			if(Input.GetMouseButtonUp(0)){					// released
				tracking = false;
				startFalling(route.value()/Time.deltaTime);
				return;
			}else{
				// rotation
				float angle = Mathf.Abs(cp.x/swingThres);	// within -pi/2 to pi/2
				// Tilt grows with horizontal motion and caps at 72 degrees: a 0.25 move gives 0.5
				// times maxAngle, about 36 degrees, and any move of 0.5 or more gives the full
				// tilt.
				angle = (angle>=1f? Mathf.Sign(cp.x): Mathf.Sign(cp.x)*angle) * maxAngle;
				villager.transform.rotation = Quaternion.Euler(0f, 0f, angle/3.1415927f*180f);
				// position
				villager.transform.position = p - new Vector3(headOffset.magnitude*Mathf.Sin(-1f*angle),
					headOffset.magnitude*Mathf.Cos(-1f*angle), 0f);
				// camera follow
				float cameraDeltaX = cameraCtrl.transform.position.x-p.x;
				// The camera keeps the cursor within 1 unit: camera x=5 and cursor x=2 give a
				// delta of 3, which moves the camera to x=3.
				if(Mathf.Abs(cameraDeltaX)>cameraMoveThres){
					Vector3 cp2 = cameraCtrl.transform.position;
					cp2.x -= (Mathf.Abs(cameraDeltaX)-cameraMoveThres) * Mathf.Sign(cameraDeltaX);
					cameraCtrl.moveTo(cp2, false);
				}
			}
			// record
			lastPosition = p - headOffset;
		}else{
			freefall();
		}
	}

	void startTrackMouse(GameObject go, Vector2 delta){
		if(dragLock) return;
		tracking = true;
		lastPosition = transform.position - headOffset;
		route.clear();
		// SFX
		SFXspeaker.play(gameObject, "villager_drag", 0.5f);
		// animation
		int state = AIcontroller.normalSelect(slgPeople.aiCtrl.neuroticism, 1f, 3, 7, 9) + 1;
		sAnim.state.SetAnimation(0, "hang_0"+state, true);
		// sudden panic
		if(slgPeople.aiCtrl.getCurrentAIname()!="AImoveHouse" && slgPeople.aiCtrl.getCurrentAIname()!="AIenterTribe"){
			slgPeople.aiCtrl.setAI("AIpanic");
			slgPeople.aiCtrl.addAI("AIhesitate", Random.Range(0.5f, 1f));
		}
	}

	void startFalling(Vector2 initialSpeed){
		sAnim.state.SetAnimation(0, "falling", true);
		// Throw speed is clamped to 20 units per second with its direction kept.
		speed = initialSpeed.magnitude>throwSpeedLimit? initialSpeed.normalized*throwSpeedLimit: initialSpeed;
		highestPoint = transform.position.y;
	}

	void touchDown(){
		speed = Vector2.zero;
		villager.transform.rotation = Quaternion.identity;
		villager.transform.position = new Vector3(villager.transform.position.x, ground, villager.transform.position.z);
		// animation
		if(highestPoint<fallingHighThres){
			sAnim.state.SetAnimation(0, "put_player_low", false);
		}else{
			sAnim.state.SetAnimation(0, "put_player_high", false);
		}
		highestPoint = ground;
	}

	void freefall(){
		// if stick to ground, do nothing
		if(villager.transform.position.y==ground){
			if(highestPoint>ground){
				touchDown();
			}
			return;
		}
		// if under ground
		if(villager.transform.position.y<ground){
			touchDown();
			return;
		}
		// calculate speed
		speed.y -= gravity*Time.deltaTime;		// 'gravity' is negative
		float distance = ground-villager.transform.position.y;
		// track highest position
		if(speed.y<0 && speed.y+gravity*Time.deltaTime>=0){
			highestPoint = transform.position.y;
		}
		// if cannot complete this step, treat as reaching ground
		if(Mathf.Abs(distance) < speed.y*Time.deltaTime){
			touchDown();
			return;
		}
		// normal fall
		villager.transform.position -= new Vector3(speed.x, speed.y)*Time.deltaTime;
	}
}
