/*
 * Instant action that sets one alpha on the Graphics of a GameObject, and on its children when
 * recursive. Targets are collected at creation, and the value is written each time update runs,
 * keeping each Graphic's RGB.
 */
using UnityEngine;
using UnityEngine.UI;

public class CCuGUISetAlpha : CCActionInstant
{
	protected Graphic[] allGraphicTargets;
	protected float graphicAlpha;
	protected bool isRecursively;

	protected CCuGUISetAlpha(GameObject targetObj, float alpha, bool recursively)
	{
		if (recursively) {
			this.allGraphicTargets = targetObj.GetComponentsInChildren<Graphic>(true);
		} else {
			this.allGraphicTargets = new Graphic[] { targetObj.GetComponent<Graphic>() };
		}
		this.graphicAlpha = alpha;
		this.isRecursively = recursively;
	}

	public static CCuGUISetAlpha Create(Graphic graphic, float alpha, bool recursively = true)
	{
		return CCuGUISetAlpha.Create(graphic.gameObject, alpha, recursively);
	}

	public static CCuGUISetAlpha Create(GameObject target, float alpha, bool recursively = true)
	{
		return new CCuGUISetAlpha(target, alpha, recursively);
	}

	public override void update(float time)
	{
		CCuGUI.SetAlpha(this.allGraphicTargets, this.graphicAlpha);
	}

	/// <summary>
	/// Takes the target from getObject(1)[0], the alpha from getFloat(1)[0] and the recursive flag
	/// from getBool(1)[0].
	/// </summary>
	public static CCuGUISetAlpha Create(CCTask.Action actionData)
	{
		return CCuGUISetAlpha.Create(
			(GameObject)actionData.getObject(1)[0], 
			actionData.getFloat(1)[0], 
			actionData.getBool(1)[0]
		);
	}
}
