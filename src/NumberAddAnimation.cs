/*
 * Animated number label. targetNumber is where the display should end, and couuntNumber is what
 * targetLable shows. Each Update moves the count one intervalAddNumber step toward the target,
 * optionally pulsing a transform's scale, and on arrival snaps and notifies
 * numberAddAnimationOver. changeTargetNumber sets a new target and can spawn a float-text prefab
 * under the TextCreatPoint child showing the change, while setNumber and soonToTargetNumber jump
 * without animating.
 */
using UnityEngine;

public class NumberAddAnimation : MonoBehaviour {

	public UILabel targetLable;
	private int					targetNumber;
	private int					couuntNumber;

	private int intAddSection = 20;
	private int					intervalAddNumber;
	private bool				setTarget;

	public bool	showFloatText;
	public Transform numberAddAnimationFloatText;
	public Transform numberReduceAnimationnFloatText;
	private Transform textCreatPoint;

	public bool useSizeChangeAnimation;
	public Transform sizeChangeAnimationTarget;

	private bool setSizeBig;
	private Vector3 startLoalSize;
	private int addTime;

	/// <summary>
	/// Invoked with this object each time the count snaps onto its target in Update.
	/// </summary>
	public DelegateList<VoidDelegate> numberAddAnimationOver = new DelegateList<VoidDelegate>();


	// Use this for initialization
	void Start () {
		// Prefabs left unassigned are loaded from Resources, and the starting scale is recorded
		// for the pulse with its z at 0.
		if (numberAddAnimationFloatText == null)
		{
			numberAddAnimationFloatText = Resources.Load<Transform>("UI/PVPItem/FloatText/NumberAddAnimation");
		}
		if (numberReduceAnimationnFloatText == null)
		{
			numberReduceAnimationnFloatText = Resources.Load<Transform>("UI/PVPItem/FloatText/NumberReduceAnimation");
		}
		if (textCreatPoint == null)
		{
			textCreatPoint = transform.FindChild("TextCreatPoint");
		}
		if (sizeChangeAnimationTarget != null)
		{
			startLoalSize = new Vector3(sizeChangeAnimationTarget.localScale.x, sizeChangeAnimationTarget.localScale.y);
		}

	}
	
	// Update is called once per frame
	void Update () {


		// Nothing to count once the values match; a pulse left enlarged is reset.
		if (couuntNumber == targetNumber || setTarget)
		{
			if (setSizeBig)
			{
				stopChangeSize();
			}
			return;
		}

		// When the remaining gap fits in one step, the count snaps to the target instead of
		// overshooting it.
		if (Mathf.Abs(targetNumber - couuntNumber) <= Mathf.Abs(intervalAddNumber))
		{
			couuntNumber = targetNumber;
			stopChangeSize();

			if (numberAddAnimationOver.Count != 0)
			{
				foreach (VoidDelegate del in numberAddAnimationOver)
				{
					del(gameObject);
				}
			}
		}
		else
		{
			couuntNumber += intervalAddNumber;
			changeSize();
		}

		if (targetLable != null)
			targetLable.text = couuntNumber.ToString();
	}

	/// <summary>
	/// Can run before Start, so it loads the prefabs and finds the creation point itself.
	/// </summary>
	public void init(int startNumber, Transform parent = null)
	{
		setNumber(startNumber);
		if (numberAddAnimationFloatText == null)
		{
			numberAddAnimationFloatText = Resources.Load<Transform>("UI/PVPItem/FloatText/NumberAddAnimation");
		}
		if (numberReduceAnimationnFloatText == null)
		{
			numberReduceAnimationnFloatText = Resources.Load<Transform>("UI/PVPItem/FloatText/NumberReduceAnimation");
		}
		textCreatPoint = transform.FindChild("TextCreatPoint");
	}

	public void setNumber(int start)
	{
		setTarget = true;
		couuntNumber = start;
		targetNumber = start;

		addTime++;

		if (targetLable != null)
			targetLable.text = couuntNumber.ToString();

		setTarget = false;
	}

	public int getTargetNumber()
	{
		return targetNumber;
	}

	/// <summary>
	/// Equal targets are ignored. The float text shows the signed difference from the old target,
	/// but the step is computed from the current displayed count.
	/// </summary>
	public void changeTargetNumber(int target, float lifeTime = 0)
	{
		if (target == targetNumber)
		{
			return;
		}

		addTime++;
		setTarget = true;

		if (showFloatText)
		{
			if (target > targetNumber)
			{
				addNumberAddAnimationFloatText(target - targetNumber, lifeTime);
			}
			else if(target < targetNumber)
			{
				reduceNumberAnimationFloatText(target - targetNumber, lifeTime);
			}
		}

		targetNumber = target;
		setIntervalAddNumber(couuntNumber, target);

		setTarget = false;
	}

	/// <summary>
	/// Zero counts as an increase and uses the add prefab.
	/// </summary>
	public void showFloatTextAnimation(int floatNumber)
	{
		if (floatNumber >= 0)
		{
			addNumberAddAnimationFloatText(floatNumber);
		}
		else if (floatNumber < 0)
		{
			reduceNumberAnimationFloatText(floatNumber);
		}
	}

	/// <summary>
	/// After this jump Update finds no gap and stops counting.
	/// </summary>
	public void soonToTargetNumber()
	{
		couuntNumber = targetNumber;

		if (targetLable != null)
			targetLable.text = couuntNumber.ToString();
	}

	public int getNumber()
	{
		return couuntNumber;	
	}

	private void setIntervalAddNumber(int start, int target)
	{
		int distance = target - start;
		// Gaps under 20 move by 1 per frame in the gap's direction, and larger gaps move by a
		// twentieth, truncated toward zero. From 0 to 100 the step is 5; from 0 to -45 it is -2.
		intervalAddNumber = Mathf.Abs(distance) < intAddSection ? (1 * (distance == 0 ? 0 : distance / Mathf.Abs(distance))) : (target - start) / intAddSection;
	}

	private void addNumberAddAnimationFloatText(int addNumber, float lifeTime = 0)
	{
		if (numberAddAnimationFloatText == null)
			return;

		// Spawns at the creation point if found, else at this object, then parents under the
		// creation point so destroyFloatText can remove it.
		Vector3 createPos = textCreatPoint != null ? textCreatPoint.position : transform.position;
		Transform instantiateObj = Instantiate(numberAddAnimationFloatText, createPos , Quaternion.identity) as Transform;

		instantiateObj.GetComponent<PVPFloatTextController>().init(addNumber , true , false, lifeTime);

		instantiateObj.parent = textCreatPoint;
	}

	private void reduceNumberAnimationFloatText(int number, float lifeTime = 0)
	{
		if (numberReduceAnimationnFloatText == null)
			return;

		Vector3 createPos = textCreatPoint != null ? textCreatPoint.position : transform.position;
		Transform instantiateObj = Instantiate(numberReduceAnimationnFloatText, createPos , Quaternion.identity) as Transform;

		instantiateObj.GetComponent<PVPFloatTextController>().init(number , true , false, lifeTime);

		instantiateObj.parent = textCreatPoint;
	}
	
	public void destroyFloatText()
	{
		if (textCreatPoint != null)
		{
			foreach (Transform tran in textCreatPoint)
			{
				Destroy(tran.gameObject);
			}
		}
	}

	//여기서부터 폰트 크기 변경을 위한 처리
	private void changeSize()
	{
		if (!useSizeChangeAnimation || sizeChangeAnimationTarget == null)
			return;

		// Alternates on every counting frame between 1.2 times the starting x and y scale and the
		// starting scale.
		sizeChangeAnimationTarget.localScale = !setSizeBig ? new Vector3(startLoalSize.x * 1.2f, startLoalSize.y * 1.2f) : startLoalSize;
		setSizeBig = !setSizeBig;
	}

	private void stopChangeSize()
	{
		if (!useSizeChangeAnimation || sizeChangeAnimationTarget == null)
			return;

		setSizeBig = false;
		sizeChangeAnimationTarget.localScale = startLoalSize;
	}
}
