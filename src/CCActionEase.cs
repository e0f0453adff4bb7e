/*
 * Wraps an inner interval action with the same duration, passing start, stop and time updates on
 * to it, so subclasses only remap the 0 to 1 time before it reaches the inner action.
 */
using UnityEngine;

public class CCActionEase : CCActionInterval
{
	protected CCActionInterval m_pInner;
	
	public static CCActionEase Create(CCActionInterval pAction)
	{
		CCActionEase pRetObject = new CCActionEase();
		pRetObject.initWithAction(pAction);
		return pRetObject;
	}
	
	public void initWithAction(CCActionInterval pAction)
	{
		initWithDuration(pAction.duration);
		m_pInner = pAction;
	}
	
	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);
		m_pInner.startWithTarget(m_pTarget);
	}
	
	public override void stop()
	{
		// Stops the inner action before base.stop clears the target.
		m_pInner.stop();
		base.stop();
	}
	
	public override void update(float time)
	{
		m_pInner.update(time);
	}
	
	public virtual CCActionInterval getInnerAction()
	{
		return m_pInner;
	}
}
