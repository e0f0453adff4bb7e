/*
 * Passes the icon's animation events on to its parent effect controller and spawns glow prefabs.
 * Once the start glow has appeared, it bobs the icon up and down.
 */
using UnityEngine;

public class BattleIteamIconEffectController : MonoBehaviour {

	public BattleIteamEffectController parentEvent;
	public Transform startGlow;
	public Transform endGlow;

	private bool loopStart;
	private float radian;


	void Start () {
	
	}

	void Update () {
		if (loopStart) {
			upDownMove ();
		}
	}

	public void endStepEnd()
	{
		parentEvent.endStepEnd ();
	}

	public void startGlowShow()
	{
		// The glow is spawned slightly in front (z -0.01) and parented so it moves with the icon.
		Transform glow = Instantiate (startGlow, transform.position + new Vector3(0,0,-0.01f), Quaternion.identity)as Transform;
		glow.parent = transform;
		loopStart = true;
	}

	public void endGlowShow()
	{
		Transform glow = Instantiate (endGlow, transform.position + new Vector3(0,0,-0.01f), Quaternion.identity)as Transform;
		glow.parent = transform;
	}

	public void loopSetpEnd()
	{
		parentEvent.loopSetpEnd ();
	}

	private void upDownMove()
	{
		// Steps 0.05 radians each frame, so the speed depends on the frame rate; the swing is 0.1
		// units up and down.
		radian += 0.05f;
		float y = 0.1f * Mathf.Sin (radian);
		transform.localPosition = new Vector3 (0, y, 0);
	}
}
