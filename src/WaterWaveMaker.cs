/*
 * Passes a wave level to the scene's WaterEffectManager, found by name on Start, which uses it as
 * the kick velocity.
 */
using UnityEngine;

public class WaterWaveMaker : MonoBehaviour {

    WaterEffectManager waterEffectManager;

	// Use this for initialization
	void Start () {


        waterEffectManager = GameObject.Find("WaterEffectManager").GetComponent<WaterEffectManager>();
	
	}

    public void makeWaterWave(float level)
    {

        waterEffectManager.makeWaterWave(level);
    
    }


}
