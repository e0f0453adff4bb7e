/*
 * Owns the water surface object and animates its height. initialize must run first: it creates the
 * water background under WaterLayer and sets its bound. controlWaterWaveStartSurface tweens the
 * surface up to waterWaveStartY. Once inStart is cleared, Update runs a two-part spring model each
 * frame, and makeWaterWave kicks it by setting a velocity. Other water components read waveHeight
 * or are parented to the surface.
 */
using UnityEngine;
using System.Collections;

public class WaterEffectManager : MonoBehaviour {

    public Transform waterTransform;
    public Transform waterLayer;
    private const float springconstant = 0.08f;
    private const float damping = 0.09f;
    private float waterSurfaceVelocity = 10f;

    private float waterWaveForce;
    private float waterSurfaceLine = 0;
    private float waterSurfaceLineCount = 0;
    private float powerForce;
    private float powerForceCount = 0;
    private float powerForceVelocity = 0;


    public bool inStart = true;
    private float _waterWaveStartY = .7f;
    public float waterWaveStartY {

        get
        {

            return _waterWaveStartY;

        }
        set {

            _waterWaveStartY = value;
        
        }
    }

    public float waveHeight
    {
        get
        {

            if (waterTransform != null)
            {
                return waterTransform.position.y;
            }
            else
            {
                return 0;
            }


        }
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        if (waterTransform != null && inStart==false)
        {

            controlWaterWaveSurface();

        }
	
	}
    public void controlWaterWaveStartSurface()
    {

        waterTransform.GetComponent<WaterEffectBackGround>().isStartType=true;

        Hashtable waveMoveUp = iTween.Hash("y", waterWaveStartY, "easeType", "easeOutBack", "loopType", "none", "time",2.5f);
        iTween.MoveTo(waterTransform.gameObject, waveMoveUp);  


    }


    void controlWaterWaveSurface()
    {

            waterWaveForce = -springconstant * waterSurfaceLineCount;
            waterSurfaceLineCount += waterSurfaceVelocity;
            waterSurfaceVelocity += waterWaveForce;

        // The kick spring is damped. With velocity v from makeWaterWave and a count of 0, the
        // force is 0.09v, so the count rises by v and the velocity falls to 0.91v, decaying over
        // later frames.
        powerForce = (springconstant * powerForceCount) + (powerForceVelocity * damping);
        powerForceCount += powerForceVelocity;
        powerForceVelocity -= powerForce;

        // The kick is subtracted from the base wave, and the result is scaled by 0.001, so a line
        // of 100 lifts the surface 0.1 above waterWaveStartY.
        waterSurfaceLine = waterSurfaceLineCount - powerForceCount;

        waterTransform.localPosition = new Vector3(waterTransform.localPosition.x, waterWaveStartY + (waterSurfaceLine * 0.001f), waterTransform.localPosition.z);


        // The cap applies after the step, so the first frame still moves the count by the starting
        // 10 before the velocity drops to 5.
        waterSurfaceVelocity = waterSurfaceVelocity > 5? 5: waterSurfaceVelocity;


    }


    public void initialize() {

        GameObject go = Instantiate(Resources.Load("PVP/Water/WaterBackGround")) as GameObject;

        waterTransform = go.transform;

        waterLayer = GameObject.Find("WaterLayer").transform;


       

        Rect tribalBoundary = PVPGameManager.getRuntime().tribalManager.tribalBoundary;

        // The surface starts at y -3, below the .7 default that the start tween raises it to.
        waterTransform.position = new Vector3(10, -3, waterLayer.position.z);
        
        waterTransform.GetComponent<WaterEffectBackGround>().waterBound = tribalBoundary.width + CameraControl.screenBoundary.width;
        waterTransform.parent = waterLayer;
    }

    public void addEffect(WaterEffectController waterEffect) {


        waterEffect.transform.parent = waterTransform;
        waterEffect.transform.localPosition = new Vector3(waterEffect.transform.localPosition.x, 0, -.1f);
      

    }

    public void addWaterSoldier(WaterSoldierMove waterMove) { 
    
        waterMove.flowWaterWave = waterTransform;

    }

    public void makeWaterWave(float faceLevel) {



        powerForceVelocity = faceLevel;
    
    
    }

    public void setEndWaterLevelPosition() {

        waterLayer.position = new Vector3(waterLayer.position.x, waterLayer.position.y,-55);
    
    }




}
