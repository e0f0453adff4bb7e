/*
 * Instant action that writes one full color, alpha included, to the Graphics of a GameObject, and
 * its children when recursive. Targets are gathered at creation.
 */
using UnityEngine;
using UnityEngine.UI;

public class CCuGUISetColor : CCActionInstant
{
	protected Graphic[] allGraphicTargets;
	protected Color graphicColor;
	protected bool isRecursively;

	protected CCuGUISetColor(GameObject targetObj, Color value, bool recursively)
	{
		if (recursively) {
			this.allGraphicTargets = targetObj.GetComponentsInChildren<Graphic>(true);
		} else {
			this.allGraphicTargets = new Graphic[] { targetObj.GetComponent<Graphic>() };
		}
		this.graphicColor = value;
		this.isRecursively = recursively;
	}

	public static CCuGUISetColor Create(Graphic graphic, Color value, bool recursively = true)
	{
		return CCuGUISetColor.Create(graphic.gameObject, value, recursively);
	}

	public static CCuGUISetColor Create(GameObject target, Color value, bool recursively = true)
	{
		return new CCuGUISetColor(target, value, recursively);
	}

	public override void update(float time)
	{
		CCuGUI.SetColor(this.allGraphicTargets, this.graphicColor);
	}

	/// <summary>
	/// Takes the target from getObject(1)[0], the color from getColor(1)[0] and the recursive flag
	/// from getBool(1)[0].
	/// </summary>
	public static CCuGUISetColor Create(CCTask.Action actionData)
	{
		return CCuGUISetColor.Create(
			(GameObject)actionData.getObject(1)[0], 
			actionData.getColor(1)[0], 
			actionData.getBool(1)[0]
		);
	}
}
