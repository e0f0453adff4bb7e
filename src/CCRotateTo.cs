using UnityEngine;

/// <summary>
/// Turns an object to Euler angles in degrees over the duration, each axis the short way round
/// (at most 180 degrees).
/// </summary>
public class CCRotateTo : CCActionInterval
{
	protected Vector3 m_endAngles;
	protected Vector3 m_startAngles;
	protected Vector3 m_diffAngles;
	protected CCCoordinate m_coord;

	public static CCRotateTo Create(float duration, float angleX, float angleY, float angleZ, CCCoordinate coord)
	{
		CCRotateTo pRet = new CCRotateTo();
		pRet.initWithDuration(duration);
		pRet.m_endAngles = new Vector3(angleX, angleY, angleZ);
		pRet.m_coord = coord;
		return pRet;
	}

	public override void startWithTarget(GameObject target)
	{
		base.startWithTarget(target);
		m_startAngles = (m_coord == CCCoordinate.World) ? target.transform.eulerAngles : target.transform.localEulerAngles;
		m_diffAngles = new Vector3(shortDiff(m_startAngles.x, m_endAngles.x), shortDiff(m_startAngles.y, m_endAngles.y), shortDiff(m_startAngles.z, m_endAngles.z));
	}

	/// <summary>
	/// Example: from 350 to 10 gives +20, not -340.
	/// </summary>
	static float shortDiff(float from, float to)
	{
		float diff = (to - from) % 360f;
		if (diff > 180f) diff -= 360f;
		if (diff < -180f) diff += 360f;
		return diff;
	}

	public override void update(float time)
	{
		if (m_pTarget == null) return;

		Vector3 angles = m_startAngles + m_diffAngles * time;
		if (m_coord == CCCoordinate.World)
		{
			m_pTarget.transform.eulerAngles = angles;
		}
		else
		{
			m_pTarget.transform.localEulerAngles = angles;
		}
	}
}
