/*
 * Blessing effect that shows two sets of three flags, with sprites chosen by the tribe's country.
 * If the weather object has a Wind component, the third flag of each set is registered with it.
 * The effect starts at full opacity without fading in.
 */
using UnityEngine;

public class BlessingAnim_201 : BlessingAnim {

	public SpriteRenderer flagA1;
	public SpriteRenderer flagA2;
	public SpriteRenderer flagA3;
	public SpriteRenderer flagB1;
	public SpriteRenderer flagB2;
	public SpriteRenderer flagB3;

	public Sprite[] flagTextureA;
	public Sprite[] flagTextureB;
	public Sprite[] flagTextureC;

	public override void initialize (TribalManager tribalManager){
		int country = tribalManager.tribe.country;

		// country is 1-based: country 1 uses index 0, so each sprite array needs at least country
		// entries.
		flagA1.sprite = flagTextureA[country - 1];
		flagB1.sprite = flagTextureA[country - 1];

		flagA2.sprite = flagTextureB[country - 1];
		flagB2.sprite = flagTextureB[country - 1];

		flagA3.sprite = flagTextureC[country - 1];
		flagB3.sprite = flagTextureC[country - 1];

		Wind wind = tribalManager.weatherCtrl.GetComponent<Wind>();
		if(wind != null){
			wind.registerWindTarget(flagA3.GetComponent<Rigidbody2D>());
			wind.registerWindTarget(flagB3.GetComponent<Rigidbody2D>());
		}

		alpha = 1.0f;
	}
}
