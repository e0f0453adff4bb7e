/*
 * Lets the player drag a tower along the row of tower slots. Start shifts the tower by 2 toward
 * negative z, disables its bumper and starts a coroutine. The coroutine waits for a press or drag
 * on the SLG tower's listener and plays the pull-up. While the left button is held, it follows the
 * mouse each frame and marks the nearest slot. On release the tower glides to that slot, and
 * destroy() unhooks the listeners, undoes the z shift, clears glows, re-enables the bumper and
 * removes this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TowerDrager : MonoBehaviour 
{
	const float moveSpeed = 10;
	const float swingThres = 0.08f;
	const float cameraMoveThres = 1;
	const float pullupSpeed = 20;
	const float putDownSpeed = 30;
	CameraControl cameraCtrl;
	HouseManager houseManager;
	Tower tower;
	SLGHouseManager slgHouseManager;
	SLGTower slgTower;
	public int targetPositionID;
	Vector3 originPosition;
	Vector3 targetPosition;
	float doorOffset;
	float dragHeight;
	AverageTrack route = new AverageTrack(8);
	public bool tracking = false;//控制更新house的position
	
	bool dragged = false;
	
	void Start()
	{
		cameraCtrl = CameraControl.getRuntime();
		houseManager = GameObject.Find("Managers").GetComponent<HouseManager>();
		tower = GetComponent<Tower>();
		slgHouseManager = GameObject.Find("Managers").GetComponent<SLGHouseManager>();
		slgTower = transform.Find("SLGTower(Clone)").GetComponent<SLGTower>();
		
		tower.transform.position += Vector3.back * 2;
		
		originPosition = tower.transform.position;
		
		dragHeight = originPosition.y + 0.6f;
		
		// Door x minus tower x, so trackMouse lines the door up with the pointer rather than the
		// tower's origin.
		doorOffset = tower.getDoorPosition().x - transform.position.x;
		
		slgTower.GetComponent<HouseBumper>().enable = false;
		
		StartCoroutine(update());
	}
	
	
	IEnumerator update()
	{
		slgHouseManager.turnOnGlow(slgTower.tower.positionID);
		
		var uie = slgTower.GetComponent<UIEventListener>();
		uie.OnDragStartDelegateList += startTrackMouse;
		uie.OnPressStartDelegateList += pressStart;
		while(!dragged)
		{
			yield return null;
		}
		
		yield return StartCoroutine(pullupAnim());
		
		tracking = true;//控制更新house的position
		
		route.clear();
		
		while(true)
		{
			slgHouseManager.turnOffGlows();
			trackMouse();
			findTarget();
			
			if(Input.GetMouseButton(0))
				yield return null;
			else
			{
				tracking = false;//控制更新house的position
				break;
			}
		}

		yield return StartCoroutine(putDownAnim());
		
		destroy();
	}
	
	void startTrackMouse(GameObject go, Vector2 delta)
	{
		dragged = true;
	}
	
	void pressStart(GameObject go, float delta)
	{
		dragged = true;
	}
	
	IEnumerator pullupAnim()
	{
		var newPosition = tower.transform.position;
		newPosition.y = originPosition.y;
		tower.transform.position = newPosition;
		
		float timer = 0;
		while(timer < 0.3f)
		{
			timer += Time.deltaTime;
			// Over 0.3 s the tower squashes up to 4% narrower and 5% taller; halfway, at 0.15 s,
			// the scale is (0.98, 1.025).
			var newScale = new Vector3(1 - (timer / 0.3f * 0.04f), 1 + (timer / 0.3f * 0.05f), 1);
			tower.transform.localScale = newScale;
			yield return null;
		}
		
		while(tower.transform.position.y < dragHeight)
		{
			tower.transform.position += Vector3.up * pullupSpeed * Time.deltaTime;
			yield return null;
		}
		
		newPosition = tower.transform.position;
		newPosition.y = dragHeight;
		tower.transform.position = newPosition;
		tower.transform.localScale = Vector3.one;
		
		tower.gameObject.AddComponent<BouncyEffect>().begin(0.7f, 3.5f, 3.5f, -0.05f, swingThres);
	}
	
	void trackMouse()
	{
		Vector3 mousePosition = CameraControl.convertMousePositionToWorld(Input.mousePosition, transform.position.z);
		// Steps toward the mouse by at most moveSpeed per second, snapping when closer than one
		// step; route collects each frame's signed pull.
		float distance = mousePosition.x - (tower.transform.position.x + doorOffset);
		
		Vector3 newTowerPosition = tower.transform.position;
		
		route.add(Vector3.right * distance * Time.deltaTime);
		
		if(Mathf.Abs(distance) < moveSpeed * Time.deltaTime)
			newTowerPosition.x = mousePosition.x - doorOffset;
		else
			newTowerPosition.x += Mathf.Sign(distance) * moveSpeed * Time.deltaTime;
		newTowerPosition.y = dragHeight;
			
		// Tilt in radians is the route value over swingThres, clamped to ±0.08, which the next
		// line turns into degrees (about ±4.6°). y is then offset by doorOffset times the sine of
		// the tilt.
		float rotationDegree = route.value().x / swingThres;
		
		if(rotationDegree > swingThres)
			rotationDegree = swingThres;
		else if(rotationDegree < -1f * swingThres)
			rotationDegree = -1f * swingThres;
		tower.transform.rotation = Quaternion.Euler(0, 0, ((rotationDegree / Mathf.PI) * 180f));
		
		
		tower.transform.position = newTowerPosition + new Vector3(0, doorOffset * Mathf.Sin(-1f * rotationDegree), 0);
		
		float cameraDistance = cameraCtrl.transform.position.x - mousePosition.x;
		// The camera follows only past 1 unit of separation and keeps the mouse at that distance:
		// camera x 10 and mouse x 12.5 move the camera to 11.5.
		if(Mathf.Abs(cameraDistance) > cameraMoveThres)
		{
			Vector3 newCameraPos = cameraCtrl.transform.position;
			newCameraPos.x -= (Mathf.Abs(cameraDistance) - cameraMoveThres) * Mathf.Sign(cameraDistance);
			cameraCtrl.moveTo(newCameraPos, false);
		}
	}
	
	IEnumerator putDownAnim()
	{
		var delta = new Vector3(1, 1, 0);
		// Moves x and y toward the target at 30 units per second, leaving z alone. The last step
		// equals the remaining offset, which makes the magnitude exactly 0 and ends the loop.
		while(delta.magnitude != 0)
		{
			delta.x = (targetPosition - transform.position).x;
			delta.y = (targetPosition - transform.position).y;
			if(delta.magnitude > putDownSpeed * Time.deltaTime)
				delta = delta.normalized * putDownSpeed * Time.deltaTime;
			transform.position += delta;
			yield return null;
		}
		
		tower.transform.rotation = Quaternion.identity;
		tower.gameObject.AddComponent<BouncyEffect>().begin(0.6f, 3.5f, 3.5f, 0.05f, -0.05f);
	}
	
	void findTarget()
	{
		float x = tower.transform.position.x;
		
		int minPositionID = 1;
		// Scans slots 1 to towers.Count by x distance only; the strict < keeps the lower id on a
		// tie.
		float minDistanceX = Mathf.Abs(HouseManager.getPositionX(1) - x);
		for(int i = 2 ; i <= houseManager.towers.Count; i++)
		{
			float distanceX = Mathf.Abs(HouseManager.getPositionX(i) - x);
			if(distanceX < minDistanceX)
			{
				minPositionID = i;
				minDistanceX = distanceX;
			}
		}
		
		targetPositionID = minPositionID;
		targetPosition = houseManager.getPosition(minPositionID);
		slgHouseManager.turnOnGlow(targetPositionID);
	}
	
	public void destroy()
	{
		var uie = slgTower.GetComponent<UIEventListener>();
		uie.OnDragStartDelegateList -= startTrackMouse;
		uie.OnPressStartDelegateList -= pressStart;
		
		// Subtracting back * 2 reverses the shift Start added.
		tower.transform.position -= Vector3.back * 2;
		
		slgHouseManager.turnOffGlows();
		
		slgTower.GetComponent<HouseBumper>().enable = true;
		
		Destroy(this);
	}
}
