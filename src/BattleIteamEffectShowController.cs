/*
 * Lays out the effects attached to one point in a row centred on it, and redoes the layout each
 * time an effect is added or its destroy callback removes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleIteamEffectShowController : MonoBehaviour {

	List<BattleIteamEffectController> effectList = new List<BattleIteamEffectController>();
	float width = 0.55f;

	void Update () {
	
	}

	public void addBattleIteamEffect(BattleIteamEffectController effect)
	{
		effectList.Add (effect);
		// Subscribing here lets a destroyed effect leave the list and close the gap.
		effect.abilityEffectyDelegate += effectDestroy;
		setEffectPostion ();
	}

	public void effectDestroy(GameObject obj)
	{
		BattleIteamEffectController effect = obj.GetComponent<BattleIteamEffectController> ();
		effectList.Remove (effect);
		setEffectPostion ();
	}

	public void setEffectPostion()
	{
		// Example: three effects give count 1 and startX -0.55, so their x values are -0.55, 0 and
		// 0.55.
		float count = (effectList.Count-1) / 2.0f;
		float startX = - (count * width);
		for (int i = 0; i < effectList.Count; i++) {
			float x = startX + (i * width);
			effectList [i].transform.localPosition = new Vector3 (x, effectList [i].transform.localPosition.y, effectList [i].transform.localPosition.z);
		}
	}
}
