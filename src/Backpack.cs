/*
 * Attaches a sprite accessory to a villager by parenting it and pointing its BoneFollower at the
 * villager's skeleton and targetBone. setAlpha changes only the sprite's alpha, and setCutoff
 * passes the clipping area to its material.
 */
using UnityEngine;


public class Backpack : VillagerAccessory {

	public	SpriteRenderer	sprite;


	public override void initialize(Villager v){
		base.transform.parent = v.transform;
		base.transform.localPosition = Vector3.zero;
		BoneFollower bf = GetComponent<BoneFollower>();
		bf.skeletonRenderer = v.sAnim;
		bf.boneName = targetBone;
	}

	public override void setAlpha(float f){
		Color c = sprite.color;
		c.a = f;
		sprite.color = c;
	}

	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea){
		sprite.material.SetVector("_ClippingArea", _cutoffArea);
	}

	public override void destroy(){
		Destroy(gameObject);
	}
}
