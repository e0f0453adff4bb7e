/*
 * The object and position are fixed at creation; update ignores its time argument and the object
 * the action runs on, and writes the position each time it is called.
 */
using UnityEngine;

/// <summary>
/// Instant action that places the given object, in local or world coordinates.
/// </summary>
public class CCSetPosition : CCActionInstant
{
	protected GameObject positionTarget;
	protected Vector3 position;
	protected CCCoordinate coordinate;

	protected CCSetPosition(GameObject targetObj, Vector3 value, CCCoordinate coord)
	{
		positionTarget = targetObj;
		position = value;
		coordinate = coord;
	}

	public static CCSetPosition Create(GameObject target, Vector3 position, CCCoordinate coord)
	{
		return new CCSetPosition(target, position, coord);
	}

	public override void update(float time)
	{
		// Skips a destroyed or missing object.
		if (positionTarget == null) return;

		if (coordinate == CCCoordinate.World)
		{
			positionTarget.transform.position = position;
		}
		else
		{
			positionTarget.transform.localPosition = position;
		}
	}
}
