/*
 * Drives a two-slot panel that pairs each soldier's portrait with a stamina display, and hides any
 * slot whose soldier is null. initialize stores the two soldiers and seeds both displays without
 * animation; show and hide apply the same null check again. playDeductStamina is a coroutine that
 * starts both displays counting down by the stamina each soldier spent, swaps a portrait to its
 * disabled version once its display is all empty, and reports completion through
 * animationCompleDelet after both displays stop changing.
 */
using UnityEngine;
using System.Collections;

public class PVPSoldierStaminaPanel : UIIcon {

	public SpriteRenderer soldierIcon01;
	public SpriteRenderer soldierIcon02;
	public PVPSoldierStaminaDisplay staminaDisplay01;
	public PVPSoldierStaminaDisplay staminaDisplay02;

	private People soldierInfo01;
	private People soldierInfo02;

	public VoidDelegate animationCompleDelet;

	public void initialize(People soldierInfo01 , People soldierInfo02){
		this.soldierInfo01 = soldierInfo01;
		this.soldierInfo02 = soldierInfo02;

		staminaDisplay01.initialize();
		staminaDisplay02.initialize();

		if(soldierInfo01 != null){
			staminaDisplay01.setStamina(soldierInfo01.maxStamina ,soldierInfo01.stamina, false);

			// Profession 7, for instance, loads Soldier/Icons/Soldier_007.
			soldierIcon01.sprite = Resources.Load<Sprite>("Soldier/Icons/Soldier_"+((int)soldierInfo01.profession).ToString("000"));
		}else{
			soldierIcon01.gameObject.SetActive(false);
			staminaDisplay01.hide();
		}

		if(soldierInfo02 != null){
			staminaDisplay02.setStamina(soldierInfo02.maxStamina , soldierInfo02.stamina, false);

			soldierIcon02.sprite = Resources.Load<Sprite>("Soldier/Icons/Soldier_"+((int)soldierInfo02.profession).ToString("000"));
		}else{
			soldierIcon02.gameObject.SetActive(false);
			staminaDisplay02.hide();
		}
	}

	public override void hide()
	{
		base.hide ();

		soldierIcon01.gameObject.SetActive(false);
		soldierIcon02.gameObject.SetActive(false);
		staminaDisplay01.hide();
		staminaDisplay02.hide();
	}

	public override void show()
	{
		base.show ();

		if(soldierInfo01 != null){
			soldierIcon01.gameObject.SetActive(true);
			staminaDisplay01.show();
		}else{
			soldierIcon01.gameObject.SetActive(false);
			staminaDisplay01.hide();
		}
		
		if(soldierInfo02 != null){
			soldierIcon02.gameObject.SetActive(true);
			staminaDisplay02.show();
		}else{
			soldierIcon02.gameObject.SetActive(false);
			staminaDisplay02.hide();
		}
	}

	public IEnumerator playDeductStamina(){

		if(soldierInfo01 != null){
			// The target is the soldier's stamina minus the runtime's use for that slot; the
			// display coroutines run on this panel, not on the caller.
			StartCoroutine(staminaDisplay01.changeStamina(soldierInfo01.stamina - PVPGameManager.getRuntime().soldierStaminaUse_01));
		}

		if(soldierInfo02 != null){
			StartCoroutine(staminaDisplay02.changeStamina(soldierInfo02.stamina - PVPGameManager.getRuntime().soldierStaminaUse_02));
		}

		// Polls once per frame until neither display reports a change in progress, checking on
		// each pass whether a display has just emptied.
		while(staminaDisplay01.checkStaminaChangeing || staminaDisplay02.checkStaminaChangeing){

			if(staminaDisplay01.checkStaminaChangeing && staminaDisplay01.isStaminaAllEmpty){
				soldierIcon01.sprite = Resources.Load<Sprite>("Soldier/Icons/Soldier_"+((int)soldierInfo01.profession).ToString("000")+"_disable");
			}

			if(staminaDisplay02.checkStaminaChangeing && staminaDisplay02.isStaminaAllEmpty){
				soldierIcon02.sprite = Resources.Load<Sprite>("Soldier/Icons/Soldier_"+((int)soldierInfo02.profession).ToString("000")+"_disable");
			}

			yield return null;
		}

		if(animationCompleDelet != null){
			// A failing callback is caught and logged as a warning, so the coroutine still ends
			// normally.
			try{
				animationCompleDelet(this.gameObject);
			}catch{
				Debug.LogWarning("animationCompleDelet is Error");
			}
		}
	}
}
