using UnityEngine;

// CCEaseBounceIn
public class CCEaseBounceIn : CCEaseBounce
{
	public static CCEaseBounceIn Create(CCActionInterval pAction)
	{
		CCEaseBounceIn pRetObject = new CCEaseBounceIn();
		pRetObject.initWithAction(pAction);
		return pRetObject;
	}

	public override void update(float time)
	{
		// The bounce played backwards: small hops first, the big one last.
		m_pInner.update(1 - bounceTime(1 - time));
	}
	
	// JSEvent用
	public static CCEaseBounceIn Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]));
	}
}
