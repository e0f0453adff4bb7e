/*
 * Instant action that sets the fillAmount of the Image on the target GameObject itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class CCuGUISetImageFill : CCActionInstant
{
	protected Image imageTarget;
	protected float fillAmount;

	protected CCuGUISetImageFill(GameObject targetObj, float fillAmount)
	{
		this.imageTarget = targetObj.GetComponent<Image>();
		this.fillAmount = fillAmount;
	}

	public static CCuGUISetImageFill Create(Image image, float fillAmount)
	{
		return CCuGUISetImageFill.Create(image.gameObject, fillAmount);
	}
	
	public static CCuGUISetImageFill Create(GameObject target, float fillAmount)
	{
		return new CCuGUISetImageFill(target, fillAmount);
	}
	
	public override void update(float time)
	{
		// Does nothing when the object had no Image at creation.
		if (this.imageTarget != null) {
			this.imageTarget.fillAmount = this.fillAmount;
		}
	}

	public static CCuGUISetImageFill Create(CCTask.Action actionData)
	{
		return CCuGUISetImageFill.Create(
			(GameObject)actionData.getObject(1)[0], 
			actionData.getFloat(1)[0]
		);
	}
}
