/*
 * Spawns a hit effect on an assigned target after a short delay, then destroys itself; nothing
 * happens until setHitTarget supplies a target.
 */
using UnityEngine;

public class BattleItemCreatEffect : MonoBehaviour {

    public Transform target;
	// Use this for initialization


	void Start () {
	
	}

    public Transform hitEffect;
    public SpriteRenderer imageSpriteRanderer;
    float timer = 0;
    float time = 0.1f;

	// Update is called once per frame
	void Update () {
        if (target != null) { 
            timer += Time.deltaTime;
            // The timer only runs while a target is set, so the effect fires on the first frame at
            // least 0.1 seconds after that.
            if (timer >= time) {
                Transform effect = Instantiate(hitEffect, target.position, Quaternion.identity) as Transform;
                effect.parent = target;
                Destroy(gameObject);
            }
        
        }
    }

    public void setImage(Sprite image) {
        imageSpriteRanderer.sprite = image;
    }

    public void setHitTarget(Transform hitTarget) {
        target = hitTarget;
    }



}
