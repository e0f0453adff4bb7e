/*
 * Moves a target along a cubic Bezier curve. The target is either given at creation or taken from
 * the action's target when it starts. The start point is read at start, and each update blends it
 * with the two control points and the end point.
 */
using UnityEngine;

/// <summary>
/// Moves an object along a cubic Bezier curve from where it stands, through the two control
/// points' pull, to the end point, in local or world coordinates.
/// </summary>
public class CCBezierTo : CCActionInterval
{
	protected GameObject m_moveTarget;
	protected bool m_bOwnTarget;
	protected ccBezierConfig m_config;
	protected Vector3 m_startPosition;
	protected CCCoordinate m_coord;

	public static CCBezierTo Create(float duration, ccBezierConfig config, CCCoordinate coord)
	{
		return Create(null, duration, config, coord);
	}

	public static CCBezierTo Create(GameObject target, float duration, ccBezierConfig config, CCCoordinate coord)
	{
		CCBezierTo pRet = new CCBezierTo();
		pRet.initWithDuration(duration);
		pRet.m_moveTarget = target;
		// A target given here is kept; otherwise startWithTarget fills it in.
		pRet.m_bOwnTarget = !ReferenceEquals(target, null);
		pRet.m_config = config;
		pRet.m_coord = coord;
		return pRet;
	}

	public override void startWithTarget(GameObject target)
	{
		base.startWithTarget(target);
		if (!m_bOwnTarget) m_moveTarget = target;
		if (m_moveTarget != null)
		{
			// The start point is captured when the action starts, so the curve begins wherever the
			// object stands then, in the same space as the control points.
			m_startPosition = (m_coord == CCCoordinate.World) ? m_moveTarget.transform.position : m_moveTarget.transform.localPosition;
		}
	}

	public override void update(float time)
	{
		if (m_moveTarget == null) return;

		float u = 1 - time;
		// At time 0.5 the weights are 0.125, 0.375, 0.375 and 0.125; at time 1 only the end point
		// counts.
		Vector3 position = m_startPosition * (u * u * u)
			+ m_config.controlPoint_1 * (3 * time * u * u)
			+ m_config.controlPoint_2 * (3 * time * time * u)
			+ m_config.endPoint * (time * time * time);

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
