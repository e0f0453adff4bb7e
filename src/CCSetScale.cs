using UnityEngine;

/// <summary>
/// Instant action that sets the given object's local scale.
/// </summary>
public class CCSetScale : CCActionInstant
{
	protected GameObject scaleTarget;
	protected Vector3 scale;

	protected CCSetScale(GameObject targetObj, Vector3 value)
	{
		scaleTarget = targetObj;
		scale = value;
	}

	public static CCSetScale Create(GameObject target, Vector3 scale)
	{
		return new CCSetScale(target, scale);
	}

	public override void update(float time)
	{
		if (scaleTarget != null)
		{
			scaleTarget.transform.localScale = scale;
		}
	}
}
