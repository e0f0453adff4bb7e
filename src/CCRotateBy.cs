/*
 * Each run reads the object's angles once at start and then writes start plus a growing share of
 * the delta every update, reaching the full delta at time 1. The angles are read and written in
 * the same space, world or local, as chosen at creation.
 */
using UnityEngine;

/// <summary>
/// Turns an object by Euler angles in degrees over the duration, in local or world coordinates.
/// The object is the one given to Create, or else the one the action runs on.
/// </summary>
public class CCRotateBy : CCActionInterval
{
	protected GameObject m_rotateTarget;
	/// <summary>
	/// True when Create was given an object; startWithTarget then keeps that object rather than the
	/// one the action runs on.
	/// </summary>
	protected bool m_bOwnTarget;
	protected Vector3 m_deltaAngles;
	protected Vector3 m_startAngles;
	protected CCCoordinate m_coord;

	public static CCRotateBy Create(float duration, float deltaX, float deltaY, float deltaZ, CCCoordinate coord)
	{
		CCRotateBy pRet = new CCRotateBy();
		pRet.initWithDuration(duration, null, new Vector3(deltaX, deltaY, deltaZ), coord);
		return pRet;
	}

	public static CCRotateBy Create(GameObject target, float duration, Vector3 deltaAngles, CCCoordinate coord)
	{
		CCRotateBy pRet = new CCRotateBy();
		pRet.initWithDuration(duration, target, deltaAngles, coord);
		return pRet;
	}

	public static CCRotateBy Create(GameObject target, float duration, Vector3 deltaAngles)
	{
		return Create(target, duration, deltaAngles, CCCoordinate.Local);
	}

	protected void initWithDuration(float duration, GameObject target, Vector3 deltaAngles, CCCoordinate coord)
	{
		initWithDuration(duration);
		m_rotateTarget = target;
		m_bOwnTarget = !ReferenceEquals(target, null);
		m_deltaAngles = deltaAngles;
		m_coord = coord;
	}

	public override void startWithTarget(GameObject target)
	{
		base.startWithTarget(target);
		if (!m_bOwnTarget) m_rotateTarget = target;
		if (m_rotateTarget != null)
		{
			// Read at each start, so a rerun (by CCRepeat, for example) turns onward from wherever
			// the last run left it.
			m_startAngles = (m_coord == CCCoordinate.World) ? m_rotateTarget.transform.eulerAngles : m_rotateTarget.transform.localEulerAngles;
		}
	}

	public override void update(float time)
	{
		if (m_rotateTarget == null) return;

		// Added straight, not the short way round: start y 30, delta 360, time 0.5 gives 210, so a
		// full turn is possible.
		Vector3 angles = m_startAngles + m_deltaAngles * time;
		if (m_coord == CCCoordinate.World)
		{
			m_rotateTarget.transform.eulerAngles = angles;
		}
		else
		{
			m_rotateTarget.transform.localEulerAngles = angles;
		}
	}
}
