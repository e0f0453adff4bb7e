/*
 * Fades the alpha of one SpriteRenderer, or of every SpriteRenderer under a GameObject, as a timed
 * CCActionInterval. The constructor collects the renderers once. startWithTarget snaps them to the
 * start alpha, and update then lerps from the start alpha to the end alpha by the time value it is
 * given.
 */
using UnityEngine;

public class CCSpriteRendererAlphaTo : CCActionInterval
{
	protected SpriteRenderer[] allRendererTargets;
	protected float fromAlpha;
	protected float toAlpha;
	protected bool isRecursively;

	protected CCSpriteRendererAlphaTo(float duration, GameObject targetObj, float from, float to, bool recursively)
	{
		this.initWithDuration(duration);
		if (recursively) {
			// Inactive children and the object itself are included. The list is fixed here, so
			// renderers added later are not faded.
			this.allRendererTargets = targetObj.GetComponentsInChildren<SpriteRenderer>(true);
		} else {
			this.allRendererTargets = new SpriteRenderer[] { targetObj.GetComponent<SpriteRenderer>() };
		}
		// A from of -1 means use the current alpha of the first collected renderer, or 0 when
		// there is none. For example, Create(1f, go, 0.5f) on a sprite at alpha 1 fades from 1 to
		// 0.5.
		this.fromAlpha = (from == -1) ? ((this.allRendererTargets.Length == 0 || this.allRendererTargets[0] == null) ? 0 : this.allRendererTargets[0].color.a) : from;
		this.toAlpha = to;
		this.isRecursively = recursively;
	}

	/// <summary>
	/// The overloads without a start value pass -1, so the start is read from the sprite.
	/// </summary>
	public static CCSpriteRendererAlphaTo Create(float duration, SpriteRenderer renderer, float to, bool recursively = true)
	{
		return CCSpriteRendererAlphaTo.Create(duration, renderer, -1, to, recursively);
	}

	public static CCSpriteRendererAlphaTo Create(float duration, SpriteRenderer renderer, float from, float to, bool recursively = true)
	{
		return CCSpriteRendererAlphaTo.Create(duration, renderer.gameObject, from, to, recursively);
	}

	public static CCSpriteRendererAlphaTo Create(float duration, GameObject target, float to, bool recursively = true)
	{
		return CCSpriteRendererAlphaTo.Create(duration, target, -1, to, recursively);
	}

	public static CCSpriteRendererAlphaTo Create(float duration, GameObject target, float from, float to, bool recursively = true)
	{
		return new CCSpriteRendererAlphaTo(duration, target, from, to, recursively);
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);
		CCSpriteRenderer.SetAlpha(this.allRendererTargets, this.fromAlpha);
	}

	public override void update(float time)
	{
		// Mathf.Lerp clamps time to 0..1, so values outside that range hold the start or end
		// alpha.
		float value = Mathf.Lerp(this.fromAlpha, this.toAlpha, time);
		CCSpriteRenderer.SetAlpha(this.allRendererTargets, value);
	}
}
