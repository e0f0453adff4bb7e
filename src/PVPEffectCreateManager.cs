/*
 * Tracks live ability effects in two lists, dinosaur-ability effects and all others, and steps
 * both every frame. The frames come from Update when useUpdate is set, or from an external
 * onGamePlayUpDate call. Each effect leaves the lists through the destroy delegate hooked up in
 * creatEffect.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPEffectCreateManager : MonoBehaviour
{
	int framNumber = 0;

	public bool useUpdate = false;
	public bool stopEffectCtreat = false;

	List<AbilityEffectController> effectList = new List<AbilityEffectController>();
	List<AbilityEffectController> dinoAbilityEffectList = new List<AbilityEffectController>();

	void Update()
	{
		if (useUpdate == true)
		{
			onGamePlayUpDate(framNumber);
			framNumber++;
		}
	}

	public void onGamePlayUpDate(int frame)
	{
		framNumber = frame;
		for (int i = 0; i < effectList.Count; i++)
		{
			effectList[i].onGamePlayUpDate(frame);
		}

		onDinoSkillAnimationUseUpDate(frame);
	}

	public void onDinoSkillAnimationUseUpDate(int frame)
	{
		for (int i = 0; i < dinoAbilityEffectList.Count; i++)
		{
			dinoAbilityEffectList[i].onGamePlayUpDate(frame);
		}
	}

	public void creatEffect(AbilityEffectController effectController)
	{
		// While stopEffectCtreat is set, new effects are destroyed at once and never tracked.
		if (stopEffectCtreat == true)
		{
			Destroy(effectController.gameObject);
			return;
		}

		if (effectController != null)
		{
			if (effectController.isDinoAbility == true)
				dinoAbilityEffectList.Add(effectController);
			else
				effectList.Add(effectController);

			effectController.abilityEffectyDelegate += effectDestroy;
		}
	}

	public void removeAllEffect()
	{
		// The loops run over a copy because destroying an effect can fire its delegate into
		// effectDestroy, which removes entries from the live lists.
		var effectsCopy = new List<AbilityEffectController>(effectList);

		for (int i = 0; i < effectsCopy.Count; i++)
		{
			effectsCopy[i].destroyAbliltyEffect();
		}
		effectsCopy.Clear();

		effectsCopy.AddRange(dinoAbilityEffectList);
		for (int i = 0; i < effectsCopy.Count; i++)
		{
			effectsCopy[i].destroyAbliltyEffect();
		}
		effectsCopy.Clear();
		effectsCopy = null;
	}

	void effectDestroy(GameObject p)
	{
		effectList.Remove(p.GetComponent<AbilityEffectController>());
		dinoAbilityEffectList.Remove(p.GetComponent<AbilityEffectController>());
	}
}
