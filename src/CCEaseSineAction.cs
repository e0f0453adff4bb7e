/*
 * Sine easing wrappers that map time through a quarter or half cosine wave, keeping 0 at 0 and 1
 * at 1.
 */
using UnityEngine;

// CCEaseSineIn
public class CCEaseSineIn : CCActionEase
{
	public static CCEaseSineIn Create(CCActionInterval pAction)
	{
		CCEaseSineIn pRetObject = new CCEaseSineIn();
		pRetObject.initWithAction(pAction);
		return pRetObject;
	}

	public override void update(float time)
	{
		// Time 0.5 gives 1 - cos(π/4), about 0.293.
		m_pInner.update(-1 * Mathf.Cos(time * Mathf.PI / 2) + 1);
	}
	
	// JSEvent用
	public static CCEaseSineIn Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]));
	}
}

// CCEaseSineOut
public class CCEaseSineOut : CCActionEase
{
	public static CCEaseSineOut Create(CCActionInterval pAction)
	{
		CCEaseSineOut pRetObject = new CCEaseSineOut();
		pRetObject.initWithAction(pAction);
		return pRetObject;
	}

	public override void update(float time)
	{
		// Time 0.5 gives sin(π/4), about 0.707.
		m_pInner.update(Mathf.Sin(time * Mathf.PI / 2));
	}
	
	// JSEvent用
	public static CCEaseSineOut Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]));
	}
}

// CCEaseSineInOut
public class CCEaseSineInOut : CCActionEase
{
	public static CCEaseSineInOut Create(CCActionInterval pAction)
	{
		CCEaseSineInOut pRetObject = new CCEaseSineInOut();
		pRetObject.initWithAction(pAction);
		return pRetObject;
	}

	public override void update(float time)
	{
		// Half a cosine period: time 0.5 gives 0.5, time 1 gives 1.
		m_pInner.update(-0.5f * (Mathf.Cos(Mathf.PI * time) - 1));
	}
	
	// JSEvent用
	public static CCEaseSineInOut Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]));
	}
}
