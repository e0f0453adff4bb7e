/*
 * Drifts its object upward at speed units per second until ending destroys it.
 */
using UnityEngine;

public class BlessingAnim_04prefab : MonoBehaviour {
	public float speed;

	void Update(){
		transform.position += Vector3.up * Time.deltaTime * speed;
	}

	public void ending () {
		Destroy(gameObject);
	}
}
