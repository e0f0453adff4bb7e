using UnityEngine;

/// <summary>
/// Instant action that activates or deactivates the given object.
/// </summary>
public class CCSetActive : CCActionInstant
{
	protected GameObject activeTarget;
	protected bool isActive;

	protected CCSetActive(GameObject targetObj, bool active)
	{
		activeTarget = targetObj;
		isActive = active;
	}

	public static CCSetActive Create(GameObject target, bool active)
	{
		return new CCSetActive(target, active);
	}

	public override void update(float time)
	{
		if (activeTarget != null)
		{
			activeTarget.SetActive(isActive);
		}
	}
}
