using UnityEngine;

// CCEaseElasticInOut
public class CCEaseElasticInOut : CCEaseElastic
{
	public new static CCEaseElasticInOut Create(CCActionInterval pAction, float fPeriod)
	{
		CCEaseElasticInOut pRetObject = new CCEaseElasticInOut();
		pRetObject.initWithAction(pAction, fPeriod);
		return pRetObject;
	}

	public new static CCEaseElasticInOut Create(CCActionInterval pAction)
	{
		return Create(pAction, 0.3f);
	}

	public override void update(float time)
	{
		// Elastic-in over the first half and elastic-out over the second, each at half height. A
		// zero period falls back to 0.45.
		float newT;
		if (time == 0 || time == 1)
		{
			newT = time;
		}
		else
		{
			float period = (m_fPeriod == 0) ? 0.3f * 1.5f : m_fPeriod;
			float s = period / 4;
			time = time * 2 - 1;
			if (time < 0)
			{
				newT = -0.5f * Mathf.Pow(2, 10 * time) * Mathf.Sin((time - s) * (Mathf.PI * 2) / period);
			}
			else
			{
				newT = Mathf.Pow(2, -10 * time) * Mathf.Sin((time - s) * (Mathf.PI * 2) / period) * 0.5f + 1;
			}
		}
		m_pInner.update(newT);
	}
	
	// JSEvent用
	public static CCEaseElasticInOut Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]));
	}
}
