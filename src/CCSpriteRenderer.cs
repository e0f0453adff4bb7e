/*
 * Static helpers set a color or an alpha on sprite renderers. Each single-target overload first
 * builds an array, either the whole child hierarchy or just the one renderer, and then passes it
 * to the array overload that does the writing.
 */
using UnityEngine;

public class CCSpriteRenderer 
{
	public static void SetColor(SpriteRenderer renderer, Color value, bool recursively = true)
	{
		SpriteRenderer[] renderers;
		if (recursively)
		{
			// GetComponentsInChildren includes the renderer's own GameObject, and the true
			// argument also picks up inactive children.
			renderers = renderer.GetComponentsInChildren<SpriteRenderer>(true);
		}
		else
		{
			renderers = new SpriteRenderer[]{ renderer };
		}

		SetColor(renderers, value);
	}
	public static void SetColor(GameObject targetObj, Color value, bool recursively = true)
	{
		SpriteRenderer[] renderers;
		if (recursively)
		{
			renderers = targetObj.GetComponentsInChildren<SpriteRenderer>(true);
		}
		else
		{
			// Holds a null entry when targetObj has no SpriteRenderer; the array overload skips
			// it.
			renderers = new SpriteRenderer[]{ targetObj.GetComponent<SpriteRenderer>() };
		}

		SetColor(renderers, value);
	}
	public static void SetColor(SpriteRenderer[] renderers, Color value)
	{
		for (int i=0; i<renderers.Length; ++i)
		{
			// Null entries, such as a missing component in non-recursive mode, are skipped instead
			// of throwing.
			if (renderers[i] == null) continue;

			renderers[i].color = value;
		}
	}

	public static void SetAlpha(SpriteRenderer renderer, float alpha, bool recursively = true)
	{
		SpriteRenderer[] renderers;
		if (recursively)
		{
			renderers = renderer.GetComponentsInChildren<SpriteRenderer>(true);
		}
		else
		{
			renderers = new SpriteRenderer[]{ renderer };
		}

		SetAlpha(renderers, alpha);
	}
	public static void SetAlpha(GameObject targetObj, float alpha, bool recursively = true)
	{
		SpriteRenderer[] renderers;
		if (recursively)
		{
			renderers = targetObj.GetComponentsInChildren<SpriteRenderer>(true);
		}
		else
		{
			renderers = new SpriteRenderer[]{ targetObj.GetComponent<SpriteRenderer>() };
		}

		SetAlpha(renderers, alpha);
	}
	public static void SetAlpha(SpriteRenderer[] renderers, float alpha)
	{
		for (int i=0; i<renderers.Length; ++i)
		{
			if (renderers[i] == null) continue;

			// Color is a struct and the color property returns a copy, so the copy is changed and
			// then assigned back. For example, (1,0,0,1) with alpha 0.3 becomes (1,0,0,0.3).
			Color clr = renderers[i].color;
			clr.a = alpha;
			renderers[i].color = clr;
		}
	}
}
