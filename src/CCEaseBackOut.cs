using UnityEngine;

// CCEaseBackOut
public class CCEaseBackOut : CCActionEase
{
	public static CCEaseBackOut Create(CCActionInterval pAction)
	{
		CCEaseBackOut pRetObject = new CCEaseBackOut();
		pRetObject.initWithAction(pAction);
		return pRetObject;
	}

	public override void update(float time)
	{
		// Runs a little past the end and comes back: 1 + (t-1)^2 ((s+1)(t-1) + s), about 1.1 at
		// its highest.
		float overshoot = 1.70158f;
		time = time - 1;
		m_pInner.update(time * time * ((overshoot + 1) * time + overshoot) + 1);
	}
	
	// JSEvent用
	public static CCEaseBackOut Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]));
	}
}
