/*
 * Background behind the dino highlight reel. begin hides the colour layer and fades the spinning
 * god light in over 0.4s. The colour animation then plays for 1.84s before its track is cleared.
 * end stops that coroutine, hides both layers and resets the light's spin.
 */
using UnityEngine;
using System.Collections;

public class GachaponBackground : MonoBehaviour {
	public Transform colorBG;
	public Transform godlight;
	
	private Vector3 origin;
	
	public void begin() {
		colorBG.GetComponent<Renderer>().enabled = false;
		godlight.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,0f);
		StartCoroutine("update");
	}
	
	IEnumerator update() {
		godlight.gameObject.AddComponent<SpinEffect>().begin(-1f, 270f);
		float a = 0f;
		while(a < 1f) {
			// At 2.5 per second, the alpha goes from 0 to 1 in about 0.4s and is clamped at 1.
			a += Time.deltaTime * 2.5f;
			if(a > 1f) a = 1f;
			godlight.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,a);
			yield return null;
		}
		
		colorBG.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "color_bg", true);
		colorBG.GetComponent<Renderer>().enabled = true;
		
		yield return new WaitForSeconds(1.84f);
		colorBG.GetComponent<SkeletonAnimation>().state.ClearTrack(0);
	}
	
	public void end() {
		StopCoroutine("update");
		colorBG.GetComponent<Renderer>().enabled = false;
		godlight.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,0f);
		Destroy(godlight.GetComponent<SpinEffect>());
		godlight.localRotation = Quaternion.identity;
	}
}
