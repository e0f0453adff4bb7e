using UnityEngine;

public class AutoRotatoinEffect : MonoBehaviour {

	public float rotationSpeed;

	private float startZ = 0;

	private float timer;
	// Use this for initialization
	void Start ()
	{
		startZ = transform.rotation.eulerAngles.z;
	}
	
	// Update is called once per frame
	void Update () {

		timer += Time.deltaTime;

		// Degrees are added each frame, not per second, so the speed depends on the frame rate.
		startZ += rotationSpeed;
		transform.rotation = Quaternion.Euler(new Vector3(0,0,startZ));
	}
}
