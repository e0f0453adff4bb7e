/*
 * Stores a period, 0.3 by default, next to the wrapped action; update is inherited, so time
 * reaches the inner action unchanged.
 */
using UnityEngine;

public class CCEaseElastic : CCActionEase
{
	protected float m_fPeriod;
	
	public static CCEaseElastic Create(CCActionInterval pAction, float fPeriod)
	{
		CCEaseElastic pRetObject = new CCEaseElastic();
		pRetObject.initWithAction(pAction, fPeriod);
		return pRetObject;
	}

	public static CCEaseElastic Create(CCActionInterval pAction)
	{
		return Create(pAction, 0.3f);
	}
	
	public float getPeriod()
	{
		return m_fPeriod;   
	}

	public void setPeriod(float fPeriod)
	{
		m_fPeriod = fPeriod;
	}
	
	public void initWithAction(CCActionInterval pAction, float fPeriod = 0.3f)
	{
		base.initWithAction(pAction);
		m_fPeriod = fPeriod;
	}
}
