/*
 * Beam that rises from the totem, coloured by type: 1 is gold, 2 purple, 3 red, and any other
 * value green. initialize swaps in the sprite, spawns that colour's lines and smoke at fixed
 * offsets as hidden children, and starts update. update grows the beam to full scale, then shows
 * the lines and, 0.1s later, the smoke.
 */
using UnityEngine;
using System.Collections;

public class GachaponBeam : MonoBehaviour {

	public Sprite goldBeam;
	public Sprite purpleBeam;
	public Sprite greenBeam;
	public Sprite redBeam;
	public Transform goldLines;
	public Transform goldSmoke;
	public Transform purpleLines;
	public Transform purpleSmoke;
	public Transform redLines;
	public Transform redSmoke;
	public Transform greenLines;
	public Transform greenSmoke;

	private Transform lines;
	private Transform smoke;

	/// <summary>
	/// Returns its own GameObject, so the caller can parent it and later destroy it.
	/// </summary>
	public GameObject initialize(int type) {
		
		switch(type) {
		case 1:
			GetComponent<SpriteRenderer>().sprite = goldBeam;
			lines = Instantiate(goldLines, transform.position + new Vector3(0f, 1.22f, -0.03f), Quaternion.identity) as Transform;
			smoke = Instantiate(goldSmoke, transform.position + new Vector3(-0.02f, 0.16f, -0.03f), Quaternion.identity) as Transform;
			break;
		case 2:
			GetComponent<SpriteRenderer>().sprite = purpleBeam;
			lines = Instantiate(purpleLines, transform.position + new Vector3(0f, 1.22f, -0.03f), Quaternion.identity) as Transform;
			smoke = Instantiate(purpleSmoke, transform.position + new Vector3(-0.02f, 0.16f, -0.03f), Quaternion.identity) as Transform;
			break;
		case 3:
			GetComponent<SpriteRenderer>().sprite = redBeam;
			lines = Instantiate(redLines, transform.position + new Vector3(0f, 1.22f, -0.03f), Quaternion.identity) as Transform;
			smoke = Instantiate(redSmoke, transform.position + new Vector3(-0.02f, 0.16f, -0.03f), Quaternion.identity) as Transform;
			break;
		default:
			GetComponent<SpriteRenderer>().sprite = greenBeam;
			lines = Instantiate(greenLines, transform.position + new Vector3(0f, 1.22f, -0.03f), Quaternion.identity) as Transform;
			smoke = Instantiate(greenSmoke, transform.position + new Vector3(-0.02f, 0.16f, -0.03f), Quaternion.identity) as Transform;
			break;
		}
		// As children, the lines and smoke scale with the beam and are destroyed together with it.
		lines.parent = transform;
		smoke.parent = transform;

		transform.localScale = new Vector3(0.01f, 0.01f, 1f);
		lines.GetComponent<Renderer>().enabled = false;
		smoke.GetComponent<Renderer>().enabled = false;

		StartCoroutine("update");
		return gameObject;
	}

	IEnumerator update() {
		float t = 8f;
		float s = 0.2f;

		// The first frame jumps the scale from 0.01 to 0.2, then grows it by 8 per second, so full
		// size takes about 0.1s. The loop only ends on the frame after s has been clamped to 1 and
		// applied.
		while(transform.localScale.x < 1f) {
			transform.localScale = new Vector3(s, s, 1f);
			s += t * Time.deltaTime;
			if(s > 1f) s = 1f;
			yield return null;
		}
		lines.GetComponent<Renderer>().enabled = true;

		yield return new WaitForSeconds(0.1f);
		smoke.GetComponent<Renderer>().enabled = true;
	}
}
