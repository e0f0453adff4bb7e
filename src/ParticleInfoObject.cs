using UnityEngine;

/// <summary>
/// A particle transform with the local position it started at, so tweens that move it can be
/// undone.
/// </summary>
public class ParticleInfoObject
{
	public Transform transform;
	public Vector3 originalPosition;

	public ParticleInfoObject(Transform transform)
	{
		this.transform = transform;
		originalPosition = transform.localPosition;
	}

	public void resetPos()
	{
		transform.localPosition = originalPosition;
	}
}
