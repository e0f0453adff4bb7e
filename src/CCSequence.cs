using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs its actions one after another; its duration is the sum of theirs. Each action is started
/// only when its turn comes, so it reads the target as the one before it left it.
/// </summary>
public class CCSequence : CCActionInterval
{
	protected CCFiniteTimeAction[] m_pActions;
	// Start time of each action within the sequence, in seconds.
	protected float[] m_startTimes;
	// Index of the running action: -1 before the first starts, m_pActions.Length after the last ends.
	protected int m_nCurrent;

	/// <summary>
	/// Null entries are left out, so callers can pass an optional callback as null.
	/// </summary>
	public static CCSequence Create(params CCFiniteTimeAction[] actions)
	{
		CCSequence pRet = new CCSequence();
		pRet.initWithActions(actions);
		return pRet;
	}

	public void initWithActions(CCFiniteTimeAction[] actions)
	{
		List<CCFiniteTimeAction> list = new List<CCFiniteTimeAction>();
		if (actions != null)
		{
			for (int i = 0; i < actions.Length; ++i)
			{
				if (actions[i] != null) list.Add(actions[i]);
			}
		}

		m_pActions = list.ToArray();
		m_startTimes = new float[m_pActions.Length];
		float total = 0;
		for (int i = 0; i < m_pActions.Length; ++i)
		{
			m_startTimes[i] = total;
			total += m_pActions[i].duration;
		}
		initWithDuration(total);
		m_nCurrent = -1;
	}

	public override void startWithTarget(GameObject target)
	{
		base.startWithTarget(target);
		m_nCurrent = -1;
	}

	public override void stop()
	{
		if (m_nCurrent >= 0 && m_nCurrent < m_pActions.Length)
		{
			m_pActions[m_nCurrent].stop();
		}
		m_nCurrent = m_pActions.Length;
		base.stop();
	}

	/// <summary>
	/// Every action passed on the way gets update(1) and stop exactly once, so a callback in a long
	/// frame still runs once and in order. A callback that stopped this sequence (a dialog's hide
	/// stopping its own actions) leaves the rest of this step to run; one that restarted it ends it.
	/// </summary>
	public override void update(float time)
	{
		float now = time * m_fDuration;

		if (m_nCurrent < 0)
		{
			if (m_pActions.Length == 0) return;
			m_nCurrent = 0;
			m_pActions[0].startWithTarget(m_pTarget);
		}

		while (m_nCurrent < m_pActions.Length)
		{
			CCFiniteTimeAction action = m_pActions[m_nCurrent];
			float start = m_startTimes[m_nCurrent];
			float d = action.duration;

			if (time < 1 && now < start + d)
			{
				action.update(d > 0 ? (now - start) / d : 1);
				return;
			}

			int index = m_nCurrent;
			action.update(1);
			// A callback that stopped or restarted this sequence has already dealt with the action.
			if (m_nCurrent < 0) return;
			if (m_nCurrent == index) action.stop();

			m_nCurrent = index + 1;
			if (m_nCurrent < m_pActions.Length)
			{
				m_pActions[m_nCurrent].startWithTarget(m_pTarget);
			}
		}
	}

	// JSEvent用
	public static CCSequence Create(CCTask.Action actionData)
	{
		CCFiniteTimeAction[] actions = new CCFiniteTimeAction[actionData.children.Count];
		for (int i = 0; i < actions.Length; ++i)
		{
			actions[i] = (CCFiniteTimeAction)CCTask.Create(actionData.children[i]);
		}
		return Create(actions);
	}
}
