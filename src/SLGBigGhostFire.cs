/*
 * Shows a bobbing flame with an attacker name plate and picture that the player collects with a
 * tap. initialize finds the child objects, applies the type, records their rest positions and
 * hooks the tap to harvest. Update then bobs the flame and the plate around those positions.
 * harvest runs once: it plays a sound, calls harvestAllGhostfire with this x position and starts
 * dyingAnim, which fades the plate and picture and then destroys the object.
 */
using UnityEngine;
using System.Collections;

public class SLGBigGhostFire : MonoBehaviour {

	// The server's battle results (1: the attacker won); also the flame's type, 1 hiding the flame.
	public static class BattleResult { public const int Win = 1, Lose = 2; }

	SLGtribalManager slgTribalManager;
	
	Transform ghostfire;
	Transform fbImage;
	Transform attackerBG;
	public SpriteRenderer imageRenderer;
	SkeletonAnimation sAnim;
	
	bool dying = false;
	public int type;//type 1 是純bg，ghostfire沒出現，type 2 有ghostfire 和 bg

	Vector3 ghostfireStartPos;
	Vector3 attackerNameBGStartPos;

	// floating animation
	float timer = 0;
	private float period = 4.6f;
	private float amp = 0.08f;
		
	/// <summary>
	/// The child lookups come first because setGhostFireType reads ghostfire and attackerBG and
	/// sets attackerNameBGStartPos. Until this runs, ghostfire is null and Update moves nothing.
	/// </summary>
	public void initialize(int typeID)
	{
		slgTribalManager = GameObject.Find("Managers").GetComponent<SLGtribalManager>();
		type = typeID;
		ghostfire = transform.Find("Ghostfire");
		fbImage = transform.Find("AttackerNameBG/FBImage");
		attackerBG = transform.Find("AttackerNameBG");
		imageRenderer = fbImage.GetComponent<SpriteRenderer>();

		ghostfireStartPos = ghostfire.localPosition;
	
		setGhostFireType(type);
		
		sAnim = ghostfire.GetComponent<SkeletonAnimation>();
		sAnim.state.SetAnimation(0, "start", false);
		sAnim.state.AddAnimation(0, "loop", true, 0);
		
		// Picks a random phase within the 4.6 s cycle so that several flames do not bob in step.
		timer = UnityEngine.Random.Range(0f, 1f) * period;

		UIEventListener listener = GetComponent<UIEventListener>();
		listener.OnTapDelegateList += new VoidDelegate(harvest);
	}
	
	void Update () 
	{
		// At timer 0 the offset is +0.08, and at 2.3 s it is -0.08.
		float distOffset = Mathf.Cos(timer / period * Mathf.PI * 2f) * amp;
		
		timer += Time.deltaTime;
		if (timer > period) timer -= period;
		
		if (ghostfire != null)
			ghostfire.localPosition = ghostfireStartPos + Vector3.up * distOffset;

		if (ghostfire != null)
			attackerBG.localPosition = attackerNameBGStartPos + Vector3.up * distOffset;
	}

	public void setGhostFireType(int type)
	{
		// Type 1 deactivates the flame and leaves only the plate; both types place the plate at
		// local y 1.7.
		if(type == 1)
		{
			if(attackerBG != null)
				attackerBG.localPosition = new Vector3(attackerBG.localPosition.x, 1.7f, attackerBG.localPosition.z);   
			ghostfire.gameObject.SetActive(false);
		}
		else
		{
			if(attackerBG != null)
				attackerBG.localPosition = new Vector3(attackerBG.localPosition.x, 1.7f, attackerBG.localPosition.z);   
		}
		attackerNameBGStartPos = attackerBG.localPosition;
	}

	public void setAttackerName(string attackerName)
	{
		if(attackerName.Length >= 10)
			attackerName = attackerName.Substring(0, 10);   
	}

	public void setImageSizeHaveFBImage(bool haveFBImage)
	{
		float imageScale = (haveFBImage)? 0.45f:0.5f;
		fbImage.localScale = new Vector3(imageScale, imageScale, 1);  
	}

	public void setFBImage(Sprite image)
	{
		if(fbImage != null)
		{
			fbImage.GetComponent<SpriteRenderer>().sprite = image;  
		}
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
		
		if(sAnim != null)
		{
			// Only type 2 shows a flame, so only it plays "end" and waits 0.75 s before the fade.
			if(type == 2)
			{
				sAnim.state.SetAnimation(0, "end", false);
				yield return new WaitForSeconds(0.75f);  
			}
		}
		
		SpriteRenderer bgRenderer = attackerBG.GetComponent<SpriteRenderer>();
		SpriteRenderer iconRenderer = fbImage.GetComponent<SpriteRenderer>();
		
		float alpha = 1;
		// Alpha drops by the frame time, so the fade takes about one second; the clamp makes the
		// last frame fully clear.
		while (alpha > 0)
		{
			alpha -= Time.deltaTime;
			if (alpha < 0) alpha = 0;
			Color c = bgRenderer.color;
			c.a = alpha;
			bgRenderer.color = c;
			
			c = iconRenderer.color;
			c.a = alpha;
			iconRenderer.color = c;
			
			yield return null; 
		}
		
		Destroy(gameObject);
	}
}
