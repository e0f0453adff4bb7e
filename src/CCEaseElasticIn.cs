using UnityEngine;

// CCEaseElasticIn
public class CCEaseElasticIn : CCEaseElastic
{
	public new static CCEaseElasticIn Create(CCActionInterval pAction, float fPeriod)
	{
		CCEaseElasticIn pRetObject = new CCEaseElasticIn();
		pRetObject.initWithAction(pAction, fPeriod);
		return pRetObject;
	}

	public new static CCEaseElasticIn Create(CCActionInterval pAction)
	{
		return Create(pAction, 0.3f);
	}

	public override void update(float time)
	{
		// A spring wound up before release: swings grow as 2^(10(t-1)) with one swing per period,
		// ending at 1. The ends are kept exact.
		float newT;
		if (time == 0 || time == 1)
		{
			newT = time;
		}
		else
		{
			float s = m_fPeriod / 4;
			time = time - 1;
			newT = -Mathf.Pow(2, 10 * time) * Mathf.Sin((time - s) * (Mathf.PI * 2) / m_fPeriod);
		}
		m_pInner.update(newT);
	}
	
	// JSEvent用
	public static CCEaseElasticIn Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]));
	}
}
