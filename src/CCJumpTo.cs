using UnityEngine;

/// <summary>
/// Hops an object to a position; the distance is taken when the action starts.
/// </summary>
public class CCJumpTo : CCJumpBy
{
	protected Vector3 m_endPosition;

	public new static CCJumpTo Create(float duration, Vector3 position, float height, int jumps, CCCoordinate coord)
	{
		return Create(null, duration, position, height, jumps, coord);
	}

	public static CCJumpTo Create(GameObject target, float duration, Vector3 position, float height, int jumps, CCCoordinate coord)
	{
		CCJumpTo pRet = new CCJumpTo();
		pRet.initWithDuration(duration, target, position, height, jumps, coord);
		pRet.m_endPosition = position;
		return pRet;
	}

	public override void startWithTarget(GameObject target)
	{
		base.startWithTarget(target);
		m_delta = m_endPosition - m_startPosition;
	}
}
