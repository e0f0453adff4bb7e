/*
 * Fades a sprite's alpha up to 1 or down to 0 at glowSpeed per second and resets its colour to
 * white on each step. Each starter stops both named coroutines before it begins, so a fade-in and
 * a fade-out never run together. Fading starts from the current alpha; at 1.5 per second, a full
 * fade from 0 takes about 0.67 s.
 */
using UnityEngine;
using System.Collections;

public class TotemGlow : MonoBehaviour
{
	public SpriteRenderer spriteRenderer = null;
	public float glowSpeed = 1.5f;

	public void startGlow ()
	{
		StopCoroutine("startGlowAnim");
		StopCoroutine("endGlowAnim");
		StartCoroutine("startGlowAnim");
	}

	IEnumerator startGlowAnim()
	{
		float alpha = spriteRenderer.color.a;
		
		while (spriteRenderer.color.a < 1)
		{
			alpha += glowSpeed * Time.deltaTime;
			if (alpha > 1)
			{
				// Clamping to 1 makes the loop condition fail on the next check, which ends the
				// coroutine.
				alpha = 1;
			}
			spriteRenderer.color = new Color(1, 1, 1, alpha);

			yield return null;
		}
	}

	public void endGlow ()
	{
		StopCoroutine("startGlowAnim");
		StopCoroutine("endGlowAnim");
		StartCoroutine("endGlowAnim");
	}

	IEnumerator endGlowAnim()
	{
		float alpha = spriteRenderer.color.a;
		
		while (spriteRenderer.color.a > 0)
		{
			alpha -= glowSpeed * Time.deltaTime;
			if (alpha < 0)
			{
				alpha = 0;
			}
			spriteRenderer.color = new Color(1, 1, 1, alpha);
			
			yield return null;
		}
	}
}
