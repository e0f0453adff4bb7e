/*
 * Plays a bubble particle system while its object is below the water surface reported by
 * WaterEffectManager, and pauses it above that surface; without that manager in the scene it stays
 * idle.
 */
using UnityEngine;

public class WaterBreatheBubble : MonoBehaviour {

    private ParticleSystem bubbleParticleSystem;

    private WaterEffectManager waterEffectManager;


	// Use this for initialization
	void Start () {

        GameObject go = GameObject.Find("WaterEffectManager");

        if (go != null) { 
        
            waterEffectManager = go.GetComponent<WaterEffectManager>();

        }

        bubbleParticleSystem = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
		
        if (waterEffectManager == null) {
            return;
        }

        if (waterEffectManager.waveHeight > transform.position.y)
        {
            // The isPlaying and isPaused checks stop Play and Pause from being called again every
            // frame.
            if (!bubbleParticleSystem.isPlaying)
            {
                bubbleParticleSystem.Play();
            }
        }
        else
        {
            if (!bubbleParticleSystem.isPaused)
            {
                bubbleParticleSystem.Pause();
                
            }
        }

	}




}
