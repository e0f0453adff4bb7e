/*
 * Rate-based easing wrappers; each update raises the time to a power set by the stored rate before
 * passing it on.
 */
using UnityEngine;
// Base class for Easing actions
public class CCEaseRateAction : CCActionEase
{
	protected float m_fRate;

	public static CCEaseRateAction Create(CCActionInterval pAction, float fRate)
	{
		CCEaseRateAction pRetObject = new CCEaseRateAction();
		pRetObject.initWithAction(pAction, fRate);
		return pRetObject;
	}

	public void initWithAction(CCActionInterval pAction, float fRate)
	{
		initWithAction(pAction);
		m_fRate = fRate;
	}

	public void setRate(float rate)
	{
		m_fRate = rate;
	}

	public float getRate()
	{ 
		return m_fRate;
	}
}

// CCEaseIn
public class CCEaseIn : CCEaseRateAction
{
	public static CCEaseIn Create(CCActionInterval pAction, float fRate)
	{
		CCEaseIn pRetObject = new CCEaseIn();
		pRetObject.initWithAction(pAction, fRate);
		return pRetObject;
	}

	public override void update(float time)
	{
		// Slow start: rate 2 turns time 0.5 into 0.25.
		m_pInner.update(Mathf.Pow(time, m_fRate));
	}
	
	// JSEvent用
	public static CCEaseIn Create(CCTask.Action actionData)
	{
		// The JSON action's first child becomes the inner action, and its duration field is passed
		// as the rate.
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]), actionData.duration);
	}
}

// CCEaseOut
public class CCEaseOut : CCEaseRateAction
{
	public static CCEaseOut Create(CCActionInterval pAction, float fRate)
	{
		CCEaseOut pRetObject = new CCEaseOut();
		pRetObject.initWithAction(pAction, fRate);
		return pRetObject;
	}

	public override void update(float time)
	{
		// Uses the reciprocal exponent for a fast start: rate 2 turns 0.5 into about 0.707.
		m_pInner.update(Mathf.Pow(time, 1 / m_fRate));
	}
	
	// JSEvent用
	public static CCEaseOut Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]), actionData.duration);
	}
}

// CCEaseInOut
public class CCEaseInOut : CCEaseRateAction
{
	public static CCEaseInOut Create(CCActionInterval pAction, float fRate)
	{
		CCEaseInOut pRetObject = new CCEaseInOut();
		pRetObject.initWithAction(pAction, fRate);
		return pRetObject;
	}

	public override void update(float time)
	{
		// Doubles time so each half of the curve uses the 0 to 1 range. With rate 2, time 0.25
		// becomes 0.5 and gives 0.125, while 0.75 becomes 1.5 and gives -0.5 * 0.5² + 1 = 0.875.
		time *= 2f;
		if (time < 1)
		{
			m_pInner.update(0.5f * Mathf.Pow(time, m_fRate));
		}
		else
		{
			m_pInner.update(-0.5f * Mathf.Pow((2 - time), m_fRate) + 1);
		}
	}
	
	// JSEvent用
	public static CCEaseInOut Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]), actionData.duration);
	}
}
