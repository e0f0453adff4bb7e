/*
 * Builds an instant action that sets one full Color on a fixed set of sprite renderers. The
 * renderers are collected once, in the constructor, and update hands the stored array to
 * CCSpriteRenderer.SetColor, which overwrites RGB and alpha together.
 */
using UnityEngine;

public class CCSetSpriteRendererColor : CCActionInstant
{
	protected SpriteRenderer[] allRendererTargets;
	protected Color rendererColor;
	protected bool isRecursively;

	protected CCSetSpriteRendererColor(GameObject targetObj, Color value, bool recursively)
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
			// SetColor skips.
			allRendererTargets = new SpriteRenderer[]{ targetObj.GetComponent<SpriteRenderer>() };
		}
		rendererColor = value;
		isRecursively = recursively;
	}

	public static CCSetSpriteRendererColor Create(SpriteRenderer renderer, Color value, bool recursively = true)
	{
		return Create(renderer.gameObject, value, recursively);
	}
	public static CCSetSpriteRendererColor Create(GameObject target, Color value, bool recursively = true)
	{
		return new CCSetSpriteRendererColor(target, value, recursively);
	}

	public override void update(float time)
	{ 
		CCSpriteRenderer.SetColor(allRendererTargets, rendererColor);
	}
}
