using UnityEngine;

/// <summary>
/// Moves an object by a distance over the duration, in local or world coordinates. The object is
/// the one given to Create, or else the one the action runs on; its start is read when the action
/// starts.
/// </summary>
public class CCMoveBy : CCActionInterval
{
	protected GameObject m_moveTarget;
	protected bool m_bOwnTarget;
	protected Vector3 m_positionDelta;
	protected Vector3 m_startPosition;
	protected CCCoordinate m_coord;

	public static CCMoveBy Create(float duration, Vector3 delta, CCCoordinate coord)
	{
		CCMoveBy pRet = new CCMoveBy();
		pRet.initWithDuration(duration, null, delta, coord);
		return pRet;
	}

	public static CCMoveBy Create(GameObject target, float duration, Vector3 delta, CCCoordinate coord)
	{
		CCMoveBy pRet = new CCMoveBy();
		pRet.initWithDuration(duration, target, delta, coord);
		return pRet;
	}

	protected void initWithDuration(float duration, GameObject target, Vector3 delta, CCCoordinate coord)
	{
		initWithDuration(duration);
		m_moveTarget = target;
		m_bOwnTarget = !ReferenceEquals(target, null);
		m_positionDelta = delta;
		m_coord = coord;
	}

	public override void startWithTarget(GameObject target)
	{
		base.startWithTarget(target);
		if (!m_bOwnTarget) m_moveTarget = target;
		if (m_moveTarget != null) m_startPosition = getPosition();
	}

	public override void update(float time)
	{
		// A destroyed object is skipped rather than throwing.
		if (m_moveTarget == null) return;

		setPosition(m_startPosition + m_positionDelta * time);
	}

	protected Vector3 getPosition()
	{
		return (m_coord == CCCoordinate.World) ? m_moveTarget.transform.position : m_moveTarget.transform.localPosition;
	}

	protected void setPosition(Vector3 position)
	{
		if (m_coord == CCCoordinate.World)
		{
			m_moveTarget.transform.position = position;
		}
		else
		{
			m_moveTarget.transform.localPosition = position;
		}
	}
}
