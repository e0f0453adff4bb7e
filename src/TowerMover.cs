/*
 * Glides a tower horizontally to the x and z of its slot from HouseManager, keeping y. Update
 * moves it at a speed that brakes near the target. Once it reaches or passes the target, or speed
 * drops to 0, it snaps there and removes this component.
 */
using UnityEngine;

[RequireComponent(typeof(Tower))]
public class TowerMover : MonoBehaviour 
{
	const float startSpeed = 7;
	const float friction = 14;
	HouseManager houseManager;
	Tower tower;
	bool isMovingLeft;//正在往左移動嗎
	
	float speed;
	Vector3 target;
	
	void Start()
	{
		tower = GetComponent<Tower>();
		houseManager = GameObject.Find("Managers").GetComponent<HouseManager>();
		
		//目標的位置 ＝ 目前的住所的位置
		Vector3 targetPositoin = houseManager.getPosition(tower.positionID);
		target = transform.position;
		target.x = targetPositoin.x;
		target.z = targetPositoin.z;
		
		//正在往左?
		isMovingLeft = target.x < transform.position.x;
		speed = startSpeed;
	}
	
	void Update()
	{
		if(isMovingLeft && target.x >= transform.position.x || speed <= 0)
		{
			transform.position = target;
			Destroy(this);
		}
		else if(!isMovingLeft && target.x <= transform.position.x || speed <= 0)
		{
			transform.position = target;
			Destroy(this);
		}
		else
		{
			// Braking starts once the distance falls under speed² / friction: at the start speed
			// of 7 with friction 14, that is within 3.5 units.
			float distance = target.x - transform.position.x;
			
			//像煞車一樣,慢慢減緩直到停下來
			if(Mathf.Abs(distance) < speed * speed / friction)
				speed -= friction * Time.deltaTime;
				
			Vector3 newPos = transform.position;
			
			if(Mathf.Abs(distance) < speed * Time.deltaTime) 
				newPos.x = target.x;
			else
				newPos.x += Mathf.Sign(distance) * speed * Time.deltaTime;//Sign函數讓移動方向朝向目標
			
			transform.position = newPos;
		}
	}
}
