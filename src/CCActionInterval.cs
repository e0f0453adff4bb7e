using UnityEngine;

/// <summary>
/// An action that runs over its duration: step adds the frame time and passes update the elapsed
/// fraction, from 0 to 1. The first step after start counts as time 0, so update(0) always runs.
/// </summary>
public class CCActionInterval : CCFiniteTimeAction
{
	protected float m_elapsed;
	protected bool m_bFirstTick;

	/// <summary>
	/// A zero duration is stored as a tiny one, so the elapsed fraction never divides by zero.
	/// </summary>
	public void initWithDuration(float d)
	{
		m_fDuration = d;
		if (m_fDuration == 0)
		{
			m_fDuration = float.Epsilon;
		}
		m_elapsed = 0;
		m_bFirstTick = true;
	}

	public float getElapsed()
	{
		return m_elapsed;
	}

	public override bool isDone()
	{
		return m_elapsed >= m_fDuration;
	}

	public override void startWithTarget(GameObject target)
	{
		base.startWithTarget(target);
		m_elapsed = 0;
		m_bFirstTick = true;
	}

	public override void step(float dt)
	{
		if (m_bFirstTick)
		{
			m_bFirstTick = false;
			m_elapsed = 0;
		}
		else
		{
			m_elapsed += dt;
		}

		update(Mathf.Max(0, Mathf.Min(1, m_elapsed / Mathf.Max(m_fDuration, float.Epsilon))));
	}
}
