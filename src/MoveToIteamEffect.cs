/*
 * Flies this object toward target with iTween while startMove is set. Once it is within 0.7 in x
 * and 0.4 in y of a point 0.01 below target, it adds one fade-out and destroys itself when the
 * fade ends.
 */
using UnityEngine;

public class MoveToIteamEffect : MonoBehaviour {

	public Transform target;
	public float moveTime = 1;
	public bool startMove = false;

	private UIFadeOutEffect fadeOut;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (startMove)
		{
			iTween.MoveUpdate(gameObject, target.position, moveTime);
		}

		if (System.Math.Abs(transform.position.y - (target.position.y - 0.01f)) <= 0.4f)
		{
			if (System.Math.Abs(transform.position.x - target.position.x) <= 0.7f)
			{
				if (fadeOut == null)
				{
					fadeOut = gameObject.AddComponent<UIFadeOutEffect>();
					fadeOut.begin(endEffect);
				}
			}
		}
	}

	public void endEffect(GameObject go)
	{
		Destroy(gameObject);
	}
}
