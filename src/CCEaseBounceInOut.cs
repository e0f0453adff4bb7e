/*
 * Remaps the wrapped action's progress through the shared bounce curve twice, squeezing each half
 * into half the output range before passing it on.
 */
using UnityEngine;

// CCEaseBounceInOut
public class CCEaseBounceInOut : CCEaseBounce
{
	public static CCEaseBounceInOut Create(CCActionInterval pAction)
	{
		CCEaseBounceInOut pRetObject = new CCEaseBounceInOut();
		pRetObject.initWithAction(pAction);
		return pRetObject;
	}

	public override void update(float time)
	{
		// Bounce-in over the first half and bounce-out over the second.
		float newT;
		if (time < 0.5f)
		{
			newT = (1 - bounceTime(1 - time * 2)) * 0.5f;
		}
		else
		{
			// At time 0.5 this gives bounceTime(0) * 0.5 + 0.5 = 0.5, the value the first branch
			// nears, so the halves meet.
			newT = bounceTime(time * 2 - 1) * 0.5f + 0.5f;
		}
		m_pInner.update(newT);
	}
	
	// JSEvent用
	public static CCEaseBounceInOut Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]));
	}
}
