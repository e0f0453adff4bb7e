/*
 * Timed action that fades the alpha of uGUI Graphics on a GameObject. The Graphic list is gathered
 * once, when the action is built. startWithTarget applies the start alpha, and update lerps toward
 * the end alpha through CCuGUI.SetAlpha, which keeps each Graphic's RGB and skips nulls. Besides
 * the typed Create overloads, a CCTask.Action record can describe the fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class CCuGUIAlphaTo : CCActionInterval
{
	protected Graphic[] allGraphicTargets;
	protected float fromAlpha;
	protected float toAlpha;
	protected bool isRecursively;

	protected CCuGUIAlphaTo(float duration, GameObject targetObj, float from, float to, bool recursively)
	{
		this.initWithDuration(duration);
		if (recursively) {
			this.allGraphicTargets = targetObj.GetComponentsInChildren<Graphic>(true);
		} else {
			this.allGraphicTargets = new Graphic[] { targetObj.GetComponent<Graphic>() };
		}
		// A from of -1 reads the current alpha of the first Graphic, or uses 0 when the list is
		// empty or its first entry is null.
		this.fromAlpha = (from == -1) ? ((this.allGraphicTargets.Length == 0 || this.allGraphicTargets[0] == null) ? 0 : this.allGraphicTargets[0].color.a) : from;
		this.toAlpha = to;
		this.isRecursively = recursively;
	}

	public static CCuGUIAlphaTo Create(float duration, Graphic graphic, float to, bool recursively = true)
	{
		return CCuGUIAlphaTo.Create(duration, graphic, -1, to, recursively);
	}
    
	public static CCuGUIAlphaTo Create(float duration, Graphic graphic, float from, float to, bool recursively = true)
	{
		return CCuGUIAlphaTo.Create(duration, graphic.gameObject, from, to, recursively);
	}

	public static CCuGUIAlphaTo Create(float duration, GameObject target, float to, bool recursively = true)
	{
		return CCuGUIAlphaTo.Create(duration, target, -1, to, recursively);
	}

	public static CCuGUIAlphaTo Create(float duration, GameObject target, float from, float to, bool recursively = true)
	{
		return new CCuGUIAlphaTo(duration, target, from, to, recursively);
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);
		CCuGUI.SetAlpha(this.allGraphicTargets, this.fromAlpha);
	}

	public override void update(float time)
	{
		float value = Mathf.Lerp(this.fromAlpha, this.toAlpha, time);
		CCuGUI.SetAlpha(this.allGraphicTargets, value);
	}

	/// <summary>
	/// The target comes from getObject(1)[0], the recursive flag from getBool(1)[0] and the end
	/// alpha from getFloat(2)[1]. When getInt(1)[0] is 0, the start is read from the Graphic. Any
	/// other value uses getFloat(2)[0] as the start.
	/// </summary>
	public static CCuGUIAlphaTo Create(CCTask.Action actionData)
	{
		if (actionData.getInt(1)[0] == 0) {
			return CCuGUIAlphaTo.Create(
				actionData.duration, 
				(GameObject)actionData.getObject(1)[0], 
				actionData.getFloat(2)[1], 
				actionData.getBool(1)[0]
			);
		} else {
			return CCuGUIAlphaTo.Create(
				actionData.duration, 
				(GameObject)actionData.getObject(1)[0], 
				actionData.getFloat(2)[0], 
				actionData.getFloat(2)[1], 
				actionData.getBool(1)[0]
			);
		}
	}
}
