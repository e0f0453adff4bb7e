using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs its actions at the same time; its duration is the longest of theirs. A shorter action
/// gets update(1) and stop once when its own time is up.
/// </summary>
public class CCSpawn : CCActionInterval
{
	protected CCFiniteTimeAction[] m_pActions;
	protected bool[] m_finished;

	/// <summary>
	/// Null entries are left out.
	/// </summary>
	public static CCSpawn Create(params CCFiniteTimeAction[] actions)
	{
		CCSpawn pRet = new CCSpawn();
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
		m_finished = new bool[m_pActions.Length];
		float longest = 0;
		for (int i = 0; i < m_pActions.Length; ++i)
		{
			longest = Mathf.Max(longest, m_pActions[i].duration);
		}
		initWithDuration(longest);
	}

	public override void startWithTarget(GameObject target)
	{
		base.startWithTarget(target);
		for (int i = 0; i < m_pActions.Length; ++i)
		{
			m_finished[i] = false;
			m_pActions[i].startWithTarget(target);
		}
	}

	public override void stop()
	{
		for (int i = 0; i < m_pActions.Length; ++i)
		{
			if (!m_finished[i])
			{
				m_finished[i] = true;
				m_pActions[i].stop();
			}
		}
		base.stop();
	}

	public override void update(float time)
	{
		float now = time * m_fDuration;

		for (int i = 0; i < m_pActions.Length; ++i)
		{
			if (m_finished[i]) continue;

			float d = m_pActions[i].duration;
			float t = (time >= 1 || d <= 0) ? 1 : Mathf.Min(1, now / d);
			m_pActions[i].update(t);

			// A callback that stopped this spawn has already stopped the others.
			if (m_pTarget == null) return;

			if (t >= 1 && !m_finished[i])
			{
				m_finished[i] = true;
				m_pActions[i].stop();
			}
		}
	}

	// JSEvent用
	public static CCSpawn Create(CCTask.Action actionData)
	{
		CCFiniteTimeAction[] actions = new CCFiniteTimeAction[actionData.children.Count];
		for (int i = 0; i < actions.Length; ++i)
		{
			actions[i] = (CCFiniteTimeAction)CCTask.Create(actionData.children[i]);
		}
		return Create(actions);
	}
}
