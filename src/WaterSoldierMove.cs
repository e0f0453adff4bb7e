/*
 * Pins a soldier's height to the water surface. On Start it registers with WaterEffectManager to
 * get the surface transform, then every frame it copies the surface's y while keeping its own x
 * and z.
 */
using UnityEngine;

public class WaterSoldierMove : MonoBehaviour {

    private WaterEffectManager waterEffectManager;

    public Transform flowWaterWave;

	// Use this for initialization
	void Start () {

        GameObject go = GameObject.Find("WaterEffectManager");

        if (go != null) { 
        
            waterEffectManager = go.GetComponent<WaterEffectManager>();

            waterEffectManager.addWaterSoldier(this);

            // This relies on addWaterSoldier having just set flowWaterWave, so the soldier already
            // sits on the water in its first frame.
            transform.position = new Vector3(transform.position.x, flowWaterWave.position.y, transform.position.z);
        
        }
	    
	}
	
	// Update is called once per frame
	void Update () {

        if (flowWaterWave != null) { 
        
            transform.position = new Vector3(transform.position.x, flowWaterWave.position.y , transform.position.z);
        
        }
	}


    public void setWaterSoldierPosition()
    {

        transform.position = new Vector3(transform.position.x, flowWaterWave.position.y, transform.position.z);
    
    }



}
