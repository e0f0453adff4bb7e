/*
 * Exponential easing wrappers that remap time with powers of 2 before passing it to the inner
 * action.
 */
using UnityEngine;
// CCEaseExponentialIn
public class CCEaseExponentialIn : CCActionEase
{
	public static CCEaseExponentialIn Create(CCActionInterval pAction)
	{
		CCEaseExponentialIn pRetObject = new CCEaseExponentialIn();
		pRetObject.initWithAction(pAction);
		return pRetObject;
	}

	public override void update(float time)
	{
		// Time 0 is passed as exactly 0.
		m_pInner.update((time == 0) ? 0 : Mathf.Pow(2, 10 * (time / 1 - 1)) - 1 * 0.001f);
	}
	
	// JSEvent用
	public static CCEaseExponentialIn Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]));
	}
}

// CCEaseExponentialOut
public class CCEaseExponentialOut : CCActionEase
{
	public static CCEaseExponentialOut Create(CCActionInterval pAction)
	{
		CCEaseExponentialOut pRetObject = new CCEaseExponentialOut();
		pRetObject.initWithAction(pAction);
		return pRetObject;
	}

	public override void update(float time)
	{
		// Time 0.5 gives 1 - 2⁻⁵ = 0.96875; time 1 is forced to exactly 1 because the formula
		// would give 1 - 2⁻¹⁰.
		m_pInner.update((time == 1) ? 1 : -Mathf.Pow(2, -10 * time / 1) + 1);
	}
	
	// JSEvent用
	public static CCEaseExponentialOut Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]));
	}
}

// CCEaseExponentialInOut
public class CCEaseExponentialInOut : CCActionEase
{
	public static CCEaseExponentialInOut Create(CCActionInterval pAction)
	{
		CCEaseExponentialInOut pRetObject = new CCEaseExponentialInOut();
		pRetObject.initWithAction(pAction);
		return pRetObject;
	}

	public override void update(float time)
	{
		// Dividing by 0.5 doubles time, so each branch covers half the run: 0.25 becomes 0.5 and
		// gives 0.5 * 2⁻⁵ = 0.015625, and time 0.5 gives exactly 0.5.
		time /= 0.5f;
		if (time < 1)
		{
			time = 0.5f * Mathf.Pow(2, 10 * (time - 1));
		}
		else
		{
			time = 0.5f * (-Mathf.Pow(2, -10 * (time - 1)) + 2);
		}
		m_pInner.update(time);
	}
	
	// JSEvent用
	public static CCEaseExponentialInOut Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]));
	}
}
