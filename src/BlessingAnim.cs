/*
 * Base blessing effect. On initialize it fades itself and every child sprite or Spine skeleton in
 * over transitionTime seconds. End fades it back out from whatever opacity it reached, then
 * destroys its object. Subclasses can override initialize to skip the fade and set alpha directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class BlessingAnim : MonoBehaviour {
	public float transitionTime = 1.0f;

	protected float alpha;
	protected TribalManager tribalManager;

	public virtual void initialize(TribalManager tribalManager){
		this.tribalManager = tribalManager;

		// Started by name so End can stop it by the same name.
		StartCoroutine("fadeIn");
	}

	public virtual void End(){
		StopCoroutine("fadeIn");

		StartCoroutine(fadeOut());
	}

	protected virtual IEnumerator fadeIn(){
		float timer = 0;
		while(timer <= transitionTime){
			alpha = timer / transitionTime;
			setAlpha(transform, alpha);

			timer += Time.deltaTime;
			yield return null;
		}

		// Records full opacity so a later fadeOut runs for the whole transitionTime.
		alpha = 1;
	}

	protected virtual IEnumerator fadeOut(){
		// Starting from alpha * transitionTime makes the fade-out resume from the current opacity:
		// with transitionTime 1 and alpha 0.4 it lasts 0.4 s rather than a full second.
		float timer = alpha * transitionTime;
		while(timer > 0){
			alpha = timer / transitionTime;
			setAlpha(transform, alpha);
			
			timer -= Time.deltaTime;
			yield return null;
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// Recurses into all descendants, setting both Spine skeleton alpha and sprite colour alpha
	/// wherever those components exist.
	/// </summary>
	void setAlpha(Transform target, float alpha){
		if(target.GetComponent<SkeletonAnimation>() != null){
			target.GetComponent<SkeletonAnimation>().skeleton.a = alpha;
		}
		if(target.GetComponent<SpriteRenderer>() != null){
			Color color = target.GetComponent<SpriteRenderer>().color;
			color.a = alpha;
			target.GetComponent<SpriteRenderer>().color = color;
		}
		foreach(Transform child in target){
			setAlpha(child, alpha);
		}
	}
}
