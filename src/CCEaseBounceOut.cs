using UnityEngine;

// CCEaseBounceOut
public class CCEaseBounceOut : CCEaseBounce
{
	public static CCEaseBounceOut Create(CCActionInterval pAction)
	{
		CCEaseBounceOut pRetObject = new CCEaseBounceOut();
		pRetObject.initWithAction(pAction);
		return pRetObject;
	}

	public override void update(float time)
	{
		// Falls to the end and bounces on it three times, each lower than the last.
		m_pInner.update(bounceTime(time));
	}
	
	// JSEvent用
	public static CCEaseBounceOut Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]));
	}
}
