using UnityEngine;

/// <summary>
/// Instant action that sets the given object's rotation from Euler angles in degrees, in local or
/// world coordinates.
/// </summary>
public class CCSetRotation : CCActionInstant
{
	protected GameObject rotationTarget;
	protected Vector3 eulerAngles;
	protected CCCoordinate coordinate;

	protected CCSetRotation(GameObject targetObj, Vector3 value, CCCoordinate coord)
	{
		rotationTarget = targetObj;
		eulerAngles = value;
		coordinate = coord;
	}

	public static CCSetRotation Create(GameObject target, Vector3 eulerAngles, CCCoordinate coord)
	{
		return new CCSetRotation(target, eulerAngles, coord);
	}

	public override void update(float time)
	{
		if (rotationTarget == null) return;

		if (coordinate == CCCoordinate.World)
		{
			rotationTarget.transform.eulerAngles = eulerAngles;
		}
		else
		{
			rotationTarget.transform.localEulerAngles = eulerAngles;
		}
	}
}
