/*
 * Lifts an object to the depth of the HightLightLayer object for half a second, then returns it to
 * its start z. setHealthBarShow arms the timer that Update counts down. showFloatText ignores its
 * hp argument and only calls setHealthBarShow.
 */
using UnityEngine;

public class HealthBarShow : MonoBehaviour 
{
    private bool isHealthShow = false;
    private Vector3 startPosition;
    private float displayTime = 0.5f;
    private float displayTimer = -1f;

    private void Start() 
    {
        startPosition = transform.position;
    }

    private void Update()
    {
        if (!isHealthShow)
            return;

        displayTimer -= Time.deltaTime;
        if (displayTimer < 0)
        {
            resetHealthBar();
        }
    }

    public void showFloatText(int hp) 
    {
        setHealthBarShow();
    }

    public void setHealthBarShow()
    {
        GameObject _highLightObj = GameObject.Find("HightLightLayer");
        GameObject _hpBarObj = GameObject.Find("HPBarLayer");
        if (_highLightObj == null || _hpBarObj == null)
        {
            return;
        }
        Transform _highLightLayer = _highLightObj.transform;
        Transform _hpBarLayer = _hpBarObj.transform;

        // Keeps the object's offset from HPBarLayer: a start z of -1 with HPBarLayer at -0.5 gives
        // -0.5, so with the highlight layer at -5 the object goes to -5.5.
        float diffPositionZ = startPosition.z - _hpBarLayer.position.z;
        transform.position = new Vector3(transform.position.x, transform.position.y,_highLightLayer.position.z + diffPositionZ);
        displayTimer = displayTime;
        isHealthShow = true;
    }

    public void resetHealthBar()
    {
        Transform _highLightLayer = GameObject.Find("HightLightLayer").transform;
        if (_highLightLayer == null)
        {
            return;
        }
        transform.position = new Vector3(transform.position.x, transform.position.y, startPosition.z);
    }

}
