/*
 * Builds an interval action that fades the color of a fixed set of sprite renderers. The
 * constructor collects the renderers and fixes the start color. startWithTarget snaps every
 * renderer to that start color, and update then writes one interpolated color to all of them, so
 * renderers that began with different colors move in lockstep.
 */
using UnityEngine;

public class CCSpriteRendererColorTo : CCActionInterval
{
	protected SpriteRenderer[] allRendererTargets;
	protected Color fromColor;
	protected Color toColor;
	protected bool isRecursively;

	protected CCSpriteRendererColorTo(float duration, GameObject targetObj, bool useCurrent, Color from, Color to, bool recursively)
	{
		initWithDuration(duration);

		if (recursively)
		{
			allRendererTargets = targetObj.GetComponentsInChildren<SpriteRenderer>(true);
		}
		else
		{
			allRendererTargets = new SpriteRenderer[]{ targetObj.GetComponent<SpriteRenderer>() };
		}
		// In current-color mode, the first renderer's color is used for the whole set. When the
		// array is empty or its first entry is null, the start color is white.
		fromColor = useCurrent ? ((allRendererTargets.Length == 0 || allRendererTargets[0] == null) ? Color.white : allRendererTargets[0].color) : from;
		toColor = to;
		isRecursively = recursively;
	}

	public static CCSpriteRendererColorTo Create(float duration, SpriteRenderer renderer, Color to, bool recursively = true)
	{
		return Create(duration, renderer.gameObject, to, recursively);
	}
	public static CCSpriteRendererColorTo Create(float duration, SpriteRenderer renderer, Color from, Color to, bool recursively = true)
	{
		return Create(duration, renderer.gameObject, from, to, recursively);
	}
	public static CCSpriteRendererColorTo Create(float duration, GameObject target, Color to, bool recursively = true)
	{
		// The from slot is ignored when useCurrent is true, so to simply fills it.
		return new CCSpriteRendererColorTo(duration, target, true, to, to, recursively);
	}
	public static CCSpriteRendererColorTo Create(float duration, GameObject target, Color from, Color to, bool recursively = true)
	{
		return new CCSpriteRendererColorTo(duration, target, false, from, to, recursively);
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);

		CCSpriteRenderer.SetColor(allRendererTargets, fromColor); 
	}

	public override void update(float time)
	{
		// Color.Lerp clamps time to 0..1. For example, black to white at time 0.5 gives
		// (0.5,0.5,0.5,1).
		Color interpolatedColor = Color.Lerp(fromColor, toColor, time); 
			 
		CCSpriteRenderer.SetColor(allRendererTargets, interpolatedColor);
	}
}
