using UnityEngine;

// CCEaseElasticOut
public class CCEaseElasticOut : CCEaseElastic
{
	public new static CCEaseElasticOut Create(CCActionInterval pAction, float fPeriod)
	{
		CCEaseElasticOut pRetObject = new CCEaseElasticOut();
		pRetObject.initWithAction(pAction, fPeriod);
		return pRetObject;
	}

	public new static CCEaseElasticOut Create(CCActionInterval pAction)
	{
		return Create(pAction, 0.3f);
	}

	public override void update(float time)
	{
		// Shoots past the end and settles on it like a spring: swings shrink as 2^(-10t), one
		// swing per period. The ends are kept exact.
		float newT;
		if (time == 0 || time == 1)
		{
			newT = time;
		}
		else
		{
			float s = m_fPeriod / 4;
			newT = Mathf.Pow(2, -10 * time) * Mathf.Sin((time - s) * (Mathf.PI * 2) / m_fPeriod) + 1;
		}
		m_pInner.update(newT);
	}
	
	// JSEvent用
	public static CCEaseElasticOut Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]));
	}
}
