/*
 * Collectible charm on the battlefield. Start finds the game manager, the ability layer and the
 * CharmPointTarget UI anchor. While a touch is active and the charm is unused, Update reports it
 * to the game manager whenever it is in the viewport and uses it when the pointer falls inside its
 * collider. A click or the auto-press timer also uses it. Use adds points, fades the charm out,
 * stops its physics and sends a small point sprite to the target; a charm left long enough blinks
 * and destroys itself.
 */
using UnityEngine;

public class PVPCharmButton : MonoBehaviour {

	public PVPGameManager	gameManager;

	public float			timer = 0;

	public Transform		showLayer;
	public float			disappearTime = 4;

	public int				pointNumber = 2;

	public bool				blockUserTaouch;

	protected bool			inDisappear;

	protected bool			inUse;//버튼이 눌렷을때 2번씩 실행되는 문제에 대한 조치

	public Transform smailCharmPoint;

	public Transform moveTarget;

	public DelegateList<VoidDelegate> useCharmDelegateList = new DelegateList<VoidDelegate>();
	public VoidDelegate destroyDelegate;

	public CharmPointTouchPointer touchPointer;

	protected bool autoPressUse;
	private float autoPressTimer = 0.5f;

	// Use this for initialization
	void Start () {
		
		gameManager = GameObject.Find("PVPManagers").GetComponent<PVPGameManager>();
		showLayer = GameObject.Find("AbilityLayer").transform;
		moveTarget = GameObject.Find("CameraPivot/UIAnchors/BottomLeft/SoldierUIContent/CharmPointTarget").transform;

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

		// The pointer gets the charm's own z, so camera depth does not affect the hit test.
		if (bounds.Contains(new Vector3(mousePos.x,mousePos.y,transform.position.z))) 
		{
			useCharm();
		}

		// This sits after the touching and inUse returns, so the timer advances only on frames
		// with an active touch, while unused and with gravity scale 0.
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

	/// <summary>
	/// Lets an owner learn of the charm's removal, whatever destroyed it.
	/// </summary>
	protected void	OnDestroy()
	{
		if (destroyDelegate != null)
		{
			destroyDelegate(gameObject);
		}
	}

	void OnMouseDown()
	{
		useCharm(); 
	}

	public virtual void	useCharm()
	{
		if(inUse || blockUserTaouch)
			return;

		gameManager.addDinoCP(pointNumber);
		useCharmAnimation();

		for(int i = 0; i < useCharmDelegateList.Count; ++i)
		{
			useCharmDelegateList[i](gameObject);
		}
	}

	public void	setAutoPressUse()
	{
		autoPressUse = true;
	}

	protected void autoPressUseTimerUse()
	{
		autoPressTimer -= Time.deltaTime;
		// After setAutoPressUse the charm uses itself 0.5 s later; further calls are turned away
		// by inUse.
		if (autoPressTimer <= 0)
		{
			useCharm();
		}
	}

	protected void useCharmAnimation()
	{
		SendMessage("playSFX", 0, SendMessageOptions.DontRequireReceiver);

		gameObject.AddComponent<UIFadeOutEffect>().begin(endEffect);

		GetComponent<Rigidbody2D>().gravityScale = 0;
		GetComponent<Rigidbody2D>().velocity = new Vector2();

		Destroy(GetComponent<BounceWithGroundEffect>());

		// The point sprite starts at the charm's x and y, with z 0.01 beyond the target's.
		Vector3 createPoint = new Vector3(transform.position.x, transform.position.y , moveTarget.position.z + 0.01f);
		Transform instantiateObj = Instantiate(smailCharmPoint, createPoint , Quaternion.identity) as Transform;

		instantiateObj.GetComponent<MoveToIteamEffect>().target = moveTarget;
		instantiateObj.GetComponent<MoveToIteamEffect>().startMove = true;

		inUse = true;
	}
	
	protected void startDisappear()
	{
		gameObject.AddComponent<WinkEffect>().begin(0.5f, 10 , 0.8f, true, endEffect);
		inDisappear = true;
	}

	protected void endEffect(GameObject go)
	{
		Destroy(gameObject);
	}

	public	void	gameStepUse(PVPGameManager.PVPGameStep targerGameStep)
	{
		// Only GameOver removes the charm; other steps do nothing.
		if (targerGameStep == PVPGameManager.PVPGameStep.GameOver)
		{
			Destroy(gameObject);
		}
	}
}
