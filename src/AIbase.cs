/*
 * Base for villager behaviours that an AIcontroller runs one at a time on the villager's object.
 * begin caches the managers found on the "Managers" object, plus this villager's SLGpeople and
 * controller, stores the timeout and arguments, then applies the mood change. ending hands control
 * to the controller's next behaviour and removes this component. Subclasses override begin,
 * applyMood, the gossip group name and the UI result hook.
 */
using UnityEngine;

public abstract class AIbase : MonoBehaviour
{
	protected HouseManager 			houseManager;
	protected SLGtribalManager		slgTribalManager;
	protected SLGHouseManager		slgHouseManager;
	protected PeopleManager			peopleManager;
	protected SLGpeopleManager		slgPeopleManager;
	protected SLGpeople 			slgPeople;
	
	protected AIcontroller			aiCtrl;

	protected float					duration;
	protected object[]				param;

	protected float					timer;

	/// <summary>
	/// Subclasses call this first, because their own setup reads slgPeople and aiCtrl, which are
	/// set here.
	/// </summary>
	public virtual void begin(float duration, params object[] param)
	{
		GameObject managers = GameObject.Find("Managers");
		if (managers != null) {
			houseManager = managers.GetComponent<HouseManager>();
			slgTribalManager = managers.GetComponent<SLGtribalManager>();
			slgHouseManager = managers.GetComponent<SLGHouseManager>();
			peopleManager = managers.GetComponent<PeopleManager>();
			slgPeopleManager = managers.GetComponent<SLGpeopleManager>();
		}
		slgPeople = GetComponent<SLGpeople>();
		aiCtrl = slgPeople.aiCtrl;
		this.duration = duration;
		this.param = param;

		applyMood();
	}

	protected virtual void applyMood()
	{
		aiCtrl.updateMoods();
	}

	public virtual string getGossipGroupName()
	{
		return GetType().Name;
	}

	public virtual void uiEventEnds(int result) {}
	
	public virtual void ending()
	{
		aiCtrl.nextAI();
		UnityEngine.Object.Destroy(this);
	}

	protected void faceToTarget(Transform target)
	{
		faceToTarget(target, Vector3.zero);
	}
	
	protected void faceToTarget(Transform target, Vector3 offset)
	{
		faceToTarget(target.transform.position + offset);
	}
	
	/// <summary>
	/// Faces left by making the parent's x scale negative when the point lies left of this object,
	/// and positive otherwise; the magnitude of the scale is kept.
	/// </summary>
	protected void faceToTarget(Vector3 position)
	{
		Vector3 scale = transform.parent.localScale;
		if (position.x < transform.position.x) {
			scale.x = Mathf.Abs(scale.x) * -1;
		} else {
			scale.x = Mathf.Abs(scale.x);
		}
		transform.parent.localScale = scale;
	}
}
