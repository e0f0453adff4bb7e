/*
 * A floating flame that the player taps to collect. initialize finds the "Ghostfire" child and
 * hooks the tap to harvest. Start plays the intro animation and picks a random bob phase, and
 * Update bobs the child. harvest runs once: it plays a sound, calls harvestAllGhostfire with this
 * x position, plays "end" and destroys the object after 1.6 s.
 */
using UnityEngine;
using System.Collections;

public class SLGghostfire : MonoBehaviour {
	
	SLGtribalManager slgTribalManager;
	Transform ghostfire;
	SkeletonAnimation sAnim;
	bool dying = false;
	
	// floating animation
	float timer = 0;
	private float period = 4.6f;
	private float amp = 0.08f;
	Vector3 startPos;
	
	/// <summary>
	/// Start reads ghostfire, which only initialize assigns, so initialize has to be called before
	/// Start runs.
	/// </summary>
	void Start ()
	{
		sAnim = ghostfire.GetComponent<SkeletonAnimation>();
		sAnim.state.SetAnimation(0, "start", false);
		sAnim.state.AddAnimation(0, "loop", true, 0);
		startPos = ghostfire.localPosition;
		
		timer = UnityEngine.Random.Range(0f, 1f) * period;
	}
	
	public void initialize()
	{
		slgTribalManager = GameObject.Find("Managers").GetComponent<SLGtribalManager>();
		
		UIEventListener listener = GetComponent<UIEventListener>();
		listener.OnTapDelegateList += new VoidDelegate(harvest);
		ghostfire = transform.Find("Ghostfire");
	}
	
	void Update () 
	{
		float distOffset = Mathf.Cos(timer / period * Mathf.PI * 2f) * amp;
		
		timer += Time.deltaTime;
		if (timer > period) timer -= period;
		
		ghostfire.localPosition = startPos + Vector3.up * distOffset;
	}
	
	public void harvest(GameObject go) 
	{
		if (!dying)
		{
			dying = true; 
			SFXspeaker.play(gameObject, "gfire_collect", 1);
			StartCoroutine("dyingAnim");
			slgTribalManager.harvestAllGhostfire(transform.position.x);
		}
	}
	
	IEnumerator dyingAnim()
	{
		GetComponent<Collider2D>().enabled = false;
		
		sAnim.state.SetAnimation(0, "end", false);
		
		yield return new WaitForSeconds(1.6f);
		
		Destroy(gameObject);
	}
}
