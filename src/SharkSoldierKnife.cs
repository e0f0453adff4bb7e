/*
 * Knife flash driven by the soldier's game-play tick: onHit shows the sprite, then each tick fades
 * its alpha over about 20 ticks before hiding it again.
 */
using UnityEngine;

public class SharkSoldierKnife : MonoBehaviour {
	public SpriteRenderer knifeSprite;
	public int hitLevel = 0;
	bool isHit = false;
	int timer = 0;
	// Use this for initialization
	void Start () {
		knifeSprite.gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void onGamePlayUpDate(){
		if (isHit) {
			timer++;
			hitLevel = hitLevel < 20 ? hitLevel : 20;
			// Alpha is 0.05 times hitLevel times (20 - timer)/20; for example hitLevel 10 at timer
			// 5 gives 0.05*10*0.75 = 0.375, and only level 20 starts near full opacity.
			knifeSprite.color = new Color (knifeSprite.color.r, knifeSprite.color.g, knifeSprite.color.b, 0.05f * hitLevel * ((20f - (float)timer) / 20f));
			if (timer > 20) {
				isHit = false;
				knifeSprite.gameObject.SetActive (false);
			}
		} else {
			knifeSprite.gameObject.SetActive (false);
		}

	}

	public void onHit(){
		isHit = true;
		timer = 0;
		knifeSprite.gameObject.SetActive (true);
	}
}
