using UnityEngine;

// CCEaseBackIn
public class CCEaseBackIn : CCActionEase
{
	public static CCEaseBackIn Create(CCActionInterval pAction)
	{
		CCEaseBackIn pRetObject = new CCEaseBackIn();
		pRetObject.initWithAction(pAction);
		return pRetObject;
	}

	public override void update(float time)
	{
		// Pulls back a little before going: with overshoot s = 1.70158, t*t*((s+1)t - s), about
		// -0.1 at its lowest and 1 at the end.
		float overshoot = 1.70158f;
		m_pInner.update(time * time * ((overshoot + 1) * time - overshoot));
	}
	
	// JSEvent用
	public static CCEaseBackIn Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]));
	}
}
