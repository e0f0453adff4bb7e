/*
 * An ability effect that rides on the water. layerSet parents it to the water surface through
 * WaterEffectManager.addEffect, or deactivates it when no manager exists. Update keeps its x on
 * the follow transform when one is set.
 */
using UnityEngine;

public class WaterEffectController : AbilityEffectController {

    public float createX;

    public Transform followTransForm;

    private WaterEffectManager waterEffectManager;

	// Update is called once per frame
	void Update () {

        if(followTransForm!=null){
            // Only x follows, and y and z stay where the water parent put them.
            transform.position = new Vector3(followTransForm.position.x, transform.position.y, transform.position.z);
        }
	}

    public void removeWaterEffect(GameObject go = null)
    {

        if (gameObject != null) {
            Destroy(gameObject);
        }

    }

    protected override void layerSet()
    {

        GameObject go = GameObject.Find("WaterEffectManager");
        
        if (go != null) { 
        
            waterEffectManager = go.GetComponent<WaterEffectManager>();


            waterEffectManager.addEffect(this);

            
        }else{

            this.gameObject.SetActive(false);
         }



   
        
    }




}
