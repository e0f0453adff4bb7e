/*
 * Timed action that animates the fillAmount of the Image on the target GameObject itself, not its
 * children. Unlike the alpha and color fades, the -1 start sentinel is resolved in
 * startWithTarget, so the fill is read when the action starts rather than when it is created.
 */
using UnityEngine;
using UnityEngine.UI;

public class CCuGUIImageFillTo : CCActionInterval
{
	protected Image imageTarget;
	protected float fromFill;
	protected float toFill;

	protected CCuGUIImageFillTo(float duration, GameObject targetObj, float from, float to)
	{
		this.initWithDuration(duration);
		// May be null. Both startWithTarget and update then do nothing.
		this.imageTarget = targetObj.GetComponent<Image>();
		this.fromFill = from;
		this.toFill = to;
	}
    
	public static CCuGUIImageFillTo Create(float duration, Image image, float to)
	{
		return CCuGUIImageFillTo.Create(duration, image, -1, to);
	}
	
	public static CCuGUIImageFillTo Create(float duration, Image image, float from, float to)
	{
		return CCuGUIImageFillTo.Create(duration, image.gameObject, from, to);
	}

	public static CCuGUIImageFillTo Create(float duration, GameObject target, float to)
	{
		return CCuGUIImageFillTo.Create(duration, target, -1, to);
	}

	public static CCuGUIImageFillTo Create(float duration, GameObject target, float from, float to)
	{
		return new CCuGUIImageFillTo(duration, target, from, to);
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);
		if (this.imageTarget != null) {
			// -1 records the current fill as the start. Any other value is applied to the image at
			// once. Because fromFill is overwritten, starting the same instance again reuses the
			// first recorded fill.
			if (this.fromFill == -1) {
				this.fromFill = this.imageTarget.fillAmount;
			} else {
				this.imageTarget.fillAmount = this.fromFill;
			}
		}
	}

	public override void update(float time)
	{
		if (this.imageTarget == null) {
			return;
		}
		float amout = Mathf.Lerp(this.fromFill, this.toFill, time);
		this.imageTarget.fillAmount = amout;
	}

	/// <summary>
	/// getInt(1)[0] equal to 0 keeps the current fill as the start. Otherwise getFloat(2)[0] is the
	/// start and getFloat(2)[1] is the end.
	/// </summary>
	public static CCuGUIImageFillTo Create(CCTask.Action actionData)
	{
		if (actionData.getInt(1)[0] == 0) {
			return CCuGUIImageFillTo.Create(
				actionData.duration, 
				(GameObject)actionData.getObject(1)[0], 
				actionData.getFloat(2)[1]
			);
		} else {
			return CCuGUIImageFillTo.Create(
				actionData.duration, 
				(GameObject)actionData.getObject(1)[0], 
				actionData.getFloat(2)[0], 
				actionData.getFloat(2)[1]
			);
		}
	}
}
