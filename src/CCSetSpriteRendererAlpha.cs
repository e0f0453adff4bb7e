/*
 * Builds an instant action that sets one alpha value on a fixed set of sprite renderers. The
 * renderers are collected once, in the constructor, and update hands them to
 * CCSpriteRenderer.SetAlpha, which changes only the alpha and keeps each renderer's RGB.
 */
using UnityEngine;

public class CCSetSpriteRendererAlpha : CCActionInstant
{
	protected SpriteRenderer[] allRendererTargets;
	protected float rendererAlpha;
	protected bool isRecursively;

	protected CCSetSpriteRendererAlpha(GameObject targetObj, float alpha, bool recursively)
	{
		if (recursively)
		{
			// The true argument includes inactive children, but renderers added after creation are
			// never touched.
			allRendererTargets = targetObj.GetComponentsInChildren<SpriteRenderer>(true);
		}
		else
		{
			// When the object has no SpriteRenderer, this one-element array holds null, which
			// SetAlpha skips.
			allRendererTargets = new SpriteRenderer[]{ targetObj.GetComponent<SpriteRenderer>() };
		}
		rendererAlpha = alpha;
		isRecursively = recursively;
	}

	public static CCSetSpriteRendererAlpha Create(SpriteRenderer renderer, float alpha, bool recursively = true)
	{
		return Create(renderer.gameObject, alpha, recursively);
	}
	public static CCSetSpriteRendererAlpha Create(GameObject target, float alpha, bool recursively = true)
	{
		return new CCSetSpriteRendererAlpha(target, alpha, recursively);
	}

	public override void update(float time)
	{ 
		CCSpriteRenderer.SetAlpha(allRendererTargets, rendererAlpha);
	}
}
