using UnityEngine;

/// <summary>
/// Moves an object by a distance in a number of hops of the given height, in local or world
/// coordinates. The object is the one given to Create, or else the one the action runs on.
/// </summary>
public class CCJumpBy : CCActionInterval
{
	protected GameObject m_jumpTarget;
	protected bool m_bOwnTarget;
	protected Vector3 m_delta;
	protected Vector3 m_startPosition;
	protected float m_height;
	protected int m_nJumps;
	protected CCCoordinate m_coord;

	public static CCJumpBy Create(float duration, Vector3 delta, float height, int jumps, CCCoordinate coord)
	{
		CCJumpBy pRet = new CCJumpBy();
		pRet.initWithDuration(duration, null, delta, height, jumps, coord);
		return pRet;
	}

	protected void initWithDuration(float duration, GameObject target, Vector3 delta, float height, int jumps, CCCoordinate coord)
	{
		initWithDuration(duration);
		m_jumpTarget = target;
		m_bOwnTarget = !ReferenceEquals(target, null);
		m_delta = delta;
		m_height = height;
		m_nJumps = jumps;
		m_coord = coord;
	}

	public override void startWithTarget(GameObject target)
	{
		base.startWithTarget(target);
		if (!m_bOwnTarget) m_jumpTarget = target;
		if (m_jumpTarget != null)
		{
			m_startPosition = (m_coord == CCCoordinate.World) ? m_jumpTarget.transform.position : m_jumpTarget.transform.localPosition;
		}
	}

	/// <summary>
	/// Each hop is a parabola on y that peaks at the height half way through the hop, added to the
	/// straight move; every hop lands on the straight line.
	/// </summary>
	public override void update(float time)
	{
		if (m_jumpTarget == null) return;

		float frac = (time * m_nJumps) % 1.0f;
		float y = m_height * 4 * frac * (1 - frac) + m_delta.y * time;
		Vector3 position = m_startPosition + new Vector3(m_delta.x * time, y, m_delta.z * time);

		if (m_coord == CCCoordinate.World)
		{
			m_jumpTarget.transform.position = position;
		}
		else
		{
			m_jumpTarget.transform.localPosition = position;
		}
	}
}
