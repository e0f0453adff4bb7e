/*
 * Once harvest is called, fades this object's sprite from opaque to clear over about one second
 * and then destroys it; dying stops repeat calls from restarting the fade.
 */
using UnityEngine;
using System.Collections;

public class SLGfireAndDirt : MonoBehaviour {
	private SpriteRenderer spriteRender;
	private bool dying = false;
	
	void Start ()
	{
		spriteRender = GetComponent<SpriteRenderer>();
	}

	public void harvest(GameObject go) 
	{
		if (!dying)
		{
			dying = true; 
			StartCoroutine("dyingAnim");
		}
	}

	IEnumerator dyingAnim()
	{
		float alpha = 1;
		Color c = spriteRender.color;
		while (alpha > 0)
		{
			c = spriteRender.color;
			c.a = alpha;
			spriteRender.color = c;

			alpha -= Time.deltaTime; 
			yield return null; 
		}
		// The loop ends without applying the final alpha, so this sets the fully clear frame.
		c.a = 0;
		spriteRender.color = c;
				
		Destroy(gameObject);
	}
}
