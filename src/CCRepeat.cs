using UnityEngine;

/// <summary>
/// Runs an action a number of times in a row; each round restarts it on the same target, so a
/// relative action (MoveBy, RotateBy) adds up over the rounds.
/// </summary>
public class CCRepeat : CCActionInterval
{
	protected CCFiniteTimeAction m_pInnerAction;
	protected int m_uTimes;
	protected int m_uTotal;

	public static CCRepeat Create(CCFiniteTimeAction pAction, int times)
	{
		CCRepeat pRet = new CCRepeat();
		pRet.initWithAction(pAction, times);
		return pRet;
	}

	public void initWithAction(CCFiniteTimeAction pAction, int times)
	{
		initWithDuration(pAction.duration * times);
		m_pInnerAction = pAction;
		m_uTimes = times;
		m_uTotal = 0;
	}

	public override void startWithTarget(GameObject target)
	{
		base.startWithTarget(target);
		m_uTotal = 0;
		if (m_uTimes > 0)
		{
			m_pInnerAction.startWithTarget(target);
		}
	}

	public override void stop()
	{
		if (m_uTotal < m_uTimes)
		{
			m_pInnerAction.stop();
		}
		m_uTotal = m_uTimes;
		base.stop();
	}

	/// <summary>
	/// Example: 3 times, time 0.5 means round 2 at half way; rounds passed in one frame still
	/// end with update(1) each.
	/// </summary>
	public override void update(float time)
	{
		float rounds = (time >= 1) ? m_uTimes : time * m_uTimes;

		while (m_uTotal < m_uTimes && rounds >= m_uTotal + 1)
		{
			int round = m_uTotal;
			m_pInnerAction.update(1);
			// A callback that stopped or restarted this repeat has already dealt with the action.
			if (m_uTotal != round) return;
			m_pInnerAction.stop();

			m_uTotal++;
			if (m_uTotal < m_uTimes)
			{
				m_pInnerAction.startWithTarget(m_pTarget);
			}
		}

		if (m_uTotal < m_uTimes)
		{
			m_pInnerAction.update(rounds - m_uTotal);
		}
	}
}
