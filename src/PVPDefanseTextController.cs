/*
 * Floating combat label. Each init overload fills the attached image text, pushes the body upward
 * with negative gravity and starts a one-second timer. Update fades the text during the last 0.6 s
 * and destroys the object once the timer passes 0.
 */
using UnityEngine;

public class PVPDefanseTextController : MonoBehaviour {

	private float				timer;
	private float				lifeTime = 1;

	public ImageText			defanseImageText;
	public ImageFloatText		imageFloatText;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Without an init call the timer starts at 0, and the object is destroyed on its first
		// frame.
		timer -= Time.deltaTime;

		// Alpha is multiplied by 0.95 per frame, so the fade depends on frame rate: at 60 frames
		// per second, about 36 frames leave roughly 0.16 of the starting alpha.
		if (timer < 0.6f)
		{
			if (defanseImageText != null)
			{
				defanseImageText.setTextColor(defanseImageText.r, defanseImageText.g, defanseImageText.b, defanseImageText.a * 0.95f);
			}

			if (imageFloatText != null)
			{
				imageFloatText.setTextColor(imageFloatText.r, imageFloatText.g, imageFloatText.b, imageFloatText.a * 0.95f);
			}
		}

		if (timer < 0)
		{
			Destroy(gameObject);
		}
	}

	public void init(int defenseType)
	{
		if (defanseImageText != null)
		{
			defanseImageText.anchor = ImageText.AnchorType.Right;
			defanseImageText.init(defenseType, "Defense");
		}

		Rigidbody2D fallBody = GetComponent<Rigidbody2D>();
		fallBody.velocity = new Vector3(0, 0.1f, 0);
		// A small negative gravity scale makes the label drift upward ever faster.
		fallBody.gravityScale = -0.01f;

		timer = lifeTime;
	}

	public void init(int defenseType, int defensesHit)
	{
		if (defanseImageText != null)
		{
			defanseImageText.anchor = ImageText.AnchorType.Right;
			defanseImageText.init(defenseType, "Defense");
		}
		if (imageFloatText != null)
		{
			imageFloatText.anchor = ImageText.AnchorType.Left;
			imageFloatText.init(3, "PVP/Textures/number");

			// The hit count is shown negated.
			imageFloatText.setTextInt(defensesHit * -1, false, true);
			imageFloatText.setTextLocalScale(new Vector3(2.0f, 2.0f));
		}

		Rigidbody2D fallBody = GetComponent<Rigidbody2D>();
		fallBody.velocity = new Vector3(0, 0.1f, 0);
		fallBody.gravityScale = -0.01f;

		timer = lifeTime;
	}

	public void init(enumCastEffect castEffect)
	{
		if (defanseImageText != null)
		{
			defanseImageText.anchor = ImageText.AnchorType.Center;
			defanseImageText.init(castEffect, "DinoSoulActive");
		}

		Rigidbody2D fallBody = GetComponent<Rigidbody2D>();
		fallBody.velocity = new Vector3(0, 0.1f, 0);
		fallBody.gravityScale = -0.01f;

		timer = lifeTime;
	}
}
