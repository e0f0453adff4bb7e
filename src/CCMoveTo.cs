using UnityEngine;

/// <summary>
/// Moves an object to a position over the duration; the distance is taken when the action starts.
/// </summary>
public class CCMoveTo : CCMoveBy
{
	protected Vector3 m_endPosition;

	public new static CCMoveTo Create(float duration, Vector3 position, CCCoordinate coord)
	{
		CCMoveTo pRet = new CCMoveTo();
		pRet.initWithDuration(duration, null, position, coord);
		pRet.m_endPosition = position;
		return pRet;
	}

	public new static CCMoveTo Create(GameObject target, float duration, Vector3 position, CCCoordinate coord)
	{
		CCMoveTo pRet = new CCMoveTo();
		pRet.initWithDuration(duration, target, position, coord);
		pRet.m_endPosition = position;
		return pRet;
	}

	public override void startWithTarget(GameObject target)
	{
		base.startWithTarget(target);
		m_positionDelta = m_endPosition - m_startPosition;
	}
}
