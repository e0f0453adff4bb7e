using UnityEngine;

/// <summary>
/// Restarts its action each time it ends and never finishes; stop it through CocosAction.
/// </summary>
public class CCRepeatForever : CCActionInterval
{
	protected CCActionInterval m_pInnerAction;

	public static CCRepeatForever Create(CCActionInterval pAction)
	{
		CCRepeatForever pRet = new CCRepeatForever();
		pRet.m_pInnerAction = pAction;
		return pRet;
	}

	public override void startWithTarget(GameObject target)
	{
		base.startWithTarget(target);
		m_pInnerAction.startWithTarget(target);
	}

	public override void stop()
	{
		m_pInnerAction.stop();
		base.stop();
	}

	/// <summary>
	/// Time left over past the end of a round is carried into the next one.
	/// </summary>
	public override void step(float dt)
	{
		m_pInnerAction.step(dt);

		// A callback in the action may have stopped this repeat.
		if (m_pTarget == null) return;

		if (m_pInnerAction.isDone())
		{
			float diff = m_pInnerAction.getElapsed() - m_pInnerAction.duration;
			m_pInnerAction.startWithTarget(m_pTarget);
			// The first step after a start counts as time 0; the second carries the leftover.
			m_pInnerAction.step(0);
			if (m_pTarget == null) return;
			m_pInnerAction.step(diff);
		}
	}

	public override bool isDone()
	{
		return false;
	}

	public CCActionInterval getInnerAction()
	{
		return m_pInnerAction;
	}

	// JSEvent用
	public static CCRepeatForever Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]));
	}
}
