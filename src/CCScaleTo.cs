using UnityEngine;

/// <summary>
/// Scales an object to a local scale over the duration; the start scale is read when the action
/// starts. Values past 0..1 from an ease overshoot the end, as they should.
/// </summary>
public class CCScaleTo : CCActionInterval
{
	protected GameObject m_scaleTarget;
	protected bool m_bOwnTarget;
	protected Vector3 m_startScale;
	protected Vector3 m_endScale;

	public static CCScaleTo Create(GameObject target, float duration, Vector3 scale)
	{
		CCScaleTo pRet = new CCScaleTo();
		pRet.initWithDuration(duration);
		pRet.m_scaleTarget = target;
		pRet.m_bOwnTarget = !ReferenceEquals(target, null);
		pRet.m_endScale = scale;
		return pRet;
	}

	/// <summary>
	/// One value for all three axes.
	/// </summary>
	public static CCScaleTo Create(GameObject target, float duration, float scale)
	{
		return Create(target, duration, new Vector3(scale, scale, scale));
	}

	public override void startWithTarget(GameObject target)
	{
		base.startWithTarget(target);
		if (!m_bOwnTarget) m_scaleTarget = target;
		if (m_scaleTarget != null) m_startScale = m_scaleTarget.transform.localScale;
	}

	public override void update(float time)
	{
		if (m_scaleTarget == null) return;

		m_scaleTarget.transform.localScale = m_startScale + (m_endScale - m_startScale) * time;
	}
}
