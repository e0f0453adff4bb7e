/*
 * Charm variant whose use adds points through addDinoAP instead of addDinoCP, and whose collect
 * animation flies toward the AngryPointTarget UI anchor. Its Start and Update repeat the base
 * class's logic, so a change to one of them should usually be mirrored in the other.
 */
using UnityEngine;

public class PVPAngryPointButton : PVPCharmButton {

	// Use this for initialization
	void Start () {

		gameManager = GameObject.Find("PVPManagers").GetComponent<PVPGameManager>();
		showLayer = GameObject.Find("AbilityLayer").transform;
		moveTarget = GameObject.Find("CameraPivot/UIAnchors/BottomLeft/SoldierUIContent/AngryPointTarget").transform;

		touchPointer = gameManager.touchPointer;
	}
	
	// Update is called once per frame
	void Update () {

		if (autoPressUse)
		{
			autoPressUseTimerUse();
		}

		if (touchPointer.getIsTouching() == false)
		{
			return;
		}

		Vector3 mousePos = (Camera.main.ScreenToWorldPoint(Input.mousePosition));

		if (inUse)
			return;

		Vector3 charmPosInView = Camera.main.WorldToViewportPoint(transform.position);

		//화면에 오브젝트가 뷰포트에 나왓는지 채크하고
		//참 오브젝트가 나왓으면 그 사실을 GM 에게 전달
		if (charmPosInView.x >= 0 && charmPosInView.x <= 1 && charmPosInView.y >= 0 && charmPosInView.y <= 1)
		{
			PVPGameManager.getRuntime().addCharm(this);
		}
		Bounds bounds = GetComponent<Collider2D>().bounds;

		if (bounds.Contains(new Vector3(mousePos.x,mousePos.y,transform.position.z))) 
		{
			useCharm();
		}

		if (GetComponent<Rigidbody2D>().gravityScale == 0 && disappearTime > 0)
		{
			if (timer >= disappearTime)
			{
				if (inDisappear == false)
				{
					startDisappear();
				}
			}
			else
			{
				timer += Time.deltaTime;
			}
		}
	}

	// 마우스를 클릭한 처리
	void OnMouseDown()
	{
		useCharm(); 
	}

	/// <summary>
	/// Same guard as the base: inUse, set by useCharmAnimation, turns away a second use from Update
	/// or OnMouseDown.
	/// </summary>
	public override void	useCharm()
	{
		if(inUse || blockUserTaouch)
			return;

		gameManager.addDinoAP(pointNumber);
		useCharmAnimation();

		for(int i = 0; i < useCharmDelegateList.Count; ++i)
		{
			useCharmDelegateList[i](gameObject);
		}
	}
}
