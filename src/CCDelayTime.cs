using UnityEngine;

/// <summary>
/// Does nothing for its duration; used to wait inside a sequence.
/// </summary>
public class CCDelayTime : CCActionInterval
{
	public static CCDelayTime Create(float d)
	{
		CCDelayTime pRet = new CCDelayTime();
		pRet.initWithDuration(d);
		return pRet;
	}

	public override void update(float time)
	{
	}

	// JSEvent用
	public static CCDelayTime Create(CCTask.Action actionData)
	{
		return Create(actionData.duration);
	}
}
