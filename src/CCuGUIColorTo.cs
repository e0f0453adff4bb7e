/*
 * Timed action that blends the full color, alpha included, of uGUI Graphics on a GameObject from a
 * start color to an end color. Targets are collected at construction. startWithTarget writes the
 * start color, and update writes Color.Lerp of the two through CCuGUI.SetColor. A flag rather than
 * a sentinel value selects whether the start color is read from the Graphic.
 */
using UnityEngine;
using UnityEngine.UI;

public class CCuGUIColorTo : CCActionInterval
{
	protected Graphic[] allGraphicTargets;
	protected Color fromColor;
	protected Color toColor;
	protected bool isRecursively;

	protected CCuGUIColorTo(float duration, GameObject targetObj, bool useCurrent, Color from, Color to, bool recursively)
	{
		this.initWithDuration(duration);
		if (recursively) {
			this.allGraphicTargets = targetObj.GetComponentsInChildren<Graphic>(true);
		} else {
			this.allGraphicTargets = new Graphic[] { targetObj.GetComponent<Graphic>() };
		}
		// When useCurrent is set, the start color is the first Graphic's color, or white if the
		// list is empty or its first entry is null.
		this.fromColor = (useCurrent) ? ((this.allGraphicTargets.Length == 0 || this.allGraphicTargets[0] == null) ? Color.white : this.allGraphicTargets[0].color) : from;
		this.toColor = to;
		this.isRecursively = recursively;
	}

	public static CCuGUIColorTo Create(float duration, Graphic graphic, Color to, bool recursively = true)
	{
		return CCuGUIColorTo.Create(duration, graphic.gameObject, to, recursively);
	}

	public static CCuGUIColorTo Create(float duration, Graphic graphic, Color from, Color to, bool recursively = true)
	{
		return CCuGUIColorTo.Create(duration, graphic.gameObject, from, to, recursively);
	}

	public static CCuGUIColorTo Create(float duration, GameObject target, Color to, bool recursively = true)
	{
		// to is passed twice only to fill the from parameter. With useCurrent true the constructor
		// ignores it.
		return new CCuGUIColorTo(duration, target, true, to, to, recursively);
	}

	public static CCuGUIColorTo Create(float duration, GameObject target, Color from, Color to, bool recursively = true)
	{
		return new CCuGUIColorTo(duration, target, false, from, to, recursively);
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);
		CCuGUI.SetColor(this.allGraphicTargets, this.fromColor);
	}
	
	public override void update(float time)
	{
		// Color.Lerp clamps time and blends all four channels. Fading from white to clear, for
		// example, passes through (1,1,1,0.5) at time 0.5.
		Color color = Color.Lerp(this.fromColor, this.toColor, time);
		CCuGUI.SetColor(this.allGraphicTargets, color);
	}

	/// <summary>
	/// Uses the same slots as the alpha fade but reads colors. getInt(1)[0] equal to 0 starts from
	/// the current color.
	/// </summary>
	public static CCuGUIColorTo Create(CCTask.Action actionData)
	{
		if (actionData.getInt(1)[0] == 0) {
			return CCuGUIColorTo.Create(
				actionData.duration, 
				(GameObject)actionData.getObject(1)[0], 
				actionData.getColor(2)[1], 
				actionData.getBool(1)[0]
			);
		} else {
			return CCuGUIColorTo.Create(
				actionData.duration, 
				(GameObject)actionData.getObject(1)[0], 
				actionData.getColor(2)[0], 
				actionData.getColor(2)[1], 
				actionData.getBool(1)[0]
			);
		}
	}
}
