using UnityEngine;

// CCEaseBackInOut
public class CCEaseBackInOut : CCActionEase
{
	public static CCEaseBackInOut Create(CCActionInterval pAction)
	{
		CCEaseBackInOut pRetObject = new CCEaseBackInOut();
		pRetObject.initWithAction(pAction);
		return pRetObject;
	}

	public override void update(float time)
	{
		// Back-in on the first half and back-out on the second, with the overshoot scaled by 1.525
		// since each half covers half the distance.
		float overshoot = 1.70158f * 1.525f;
		time = time * 2;
		if (time < 1)
		{
			m_pInner.update((time * time * ((overshoot + 1) * time - overshoot)) / 2);
		}
		else
		{
			time = time - 2;
			m_pInner.update((time * time * ((overshoot + 1) * time + overshoot)) / 2 + 1);
		}
	}
	
	// JSEvent用
	public static CCEaseBackInOut Create(CCTask.Action actionData)
	{
		return Create((CCActionInterval)CCTask.Create(actionData.children[0]));
	}
}
