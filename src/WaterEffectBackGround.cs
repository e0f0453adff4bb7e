/*
 * Builds a scrolling water strip whose width follows waterBound. Setting waterBound scales the
 * background sprite and spawns ripple and wave tiles in a row to the left of this transform. Each
 * frame, Update moves every tile right and wraps any tile that passes one tile width back behind
 * the rest, which makes the row loop. Wave tiles start inactive and are shown or hidden when
 * isStartType changes, which Update checks every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaterEffectBackGround : MonoBehaviour {
    /// <summary>
    /// Holds the last isStartType value Update acted on, so visibility is set only on a change, not
    /// every frame.
    /// </summary>
    bool _isStartType;
    public bool isStartType;

    float _waterBound;
    public float waterBound {
        get { return _waterBound; }
        // Every assignment calls createWaterEffectBackGround, so backGround must already be set
        // when waterBound is assigned.
        set {
            _waterBound = value;
            createWaterEffectBackGround(_waterBound);
        }
    }

    public Transform backGround;
    public Transform ripplePrefab;
    public Transform wavePrefab;

    float rippleWidth;
    float waveWidth;

    List<Transform> ripplesList = new List<Transform>();
    List<Transform> waveList = new List<Transform>();
    
    // Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {
        if (_isStartType != isStartType) {
            _isStartType = isStartType;
            if (isStartType) {
                for (int i = 0; i < waveList.Count; i++) {
                    Transform waves = waveList[i];
                    if (waves != null) {
                        waves.gameObject.SetActive(true);
                    }
                }

            } else {
                for (int i = 0; i < waveList.Count; i++) {
                    Transform waves = waveList[i];
                    if (waves != null) {
                        waves.gameObject.SetActive(false);
                    }
                }
            }
        }

        for (int i = 0; i < ripplesList.Count; i++) {
            Transform ripple = ripplesList[i];
            // A destroyed Unity object compares equal to null; it is removed and i is stepped back
            // so the next tile is not skipped.
            if(ripple == null) {
                ripplesList.RemoveAt(i);
                i--;
                continue;
            }
            ripple.localPosition += new Vector3(0.02f, 0, 0);
            // Moving back by count × width puts the tile behind the last one. For example, with 5
            // ripples of width 4, a tile that reaches x = 4 moves to 4 − 20 = −16.
            if (ripple.localPosition.x >= rippleWidth) {
                ripple.localPosition -= new Vector3(ripplesList.Count * rippleWidth, 0, 0);
            }
        }
        for (int i = 0; i < waveList.Count; i++) {
            Transform wave = waveList[i];
            if (wave == null) {
                waveList.RemoveAt(i);
                i--;
                continue;
            }
            wave.localPosition += new Vector3(0.05f, 0, 0);
            if (wave.localPosition.x >= waveWidth) {
                wave.localPosition -= new Vector3(waveList.Count * waveWidth, 0, 0);
            }
        }
	}

    void createWaterEffectBackGround(float bound) {
        if (ripplePrefab == null) {
            ripplePrefab = Resources.Load<Transform>("PVP/Water/Ripple");
        }
        if (wavePrefab == null) {
            wavePrefab = Resources.Load<Transform>("PVP/Water/Firstwave");
        }
        // Pixel width divided by 25 gives the sprite's width in units at 25 pixels per unit. For
        // example, 100 px gives 4 units, so a bound of 20 gives an x scale of 5.
        float ppu = backGround.GetComponent<SpriteRenderer>().sprite.texture.width / 25f;
        backGround.localScale = new Vector3(bound / ppu, backGround.localScale.y, 1);

        rippleWidth = ripplePrefab.GetComponent<SpriteRenderer>().sprite.texture.width / 25f;

        float banAmount = bound / rippleWidth;

        // The loop runs from 0 to int(count + 2) inclusive, adding extra tiles beyond the bound.
        // For example, a bound of 20 with ripple width 4 gives 8 ripples, and a wave width of 2
        // gives 13 waves.
        for (int i = 0; i <= (int)(banAmount + 2); i++) {
            Transform ripple = (Transform)Instantiate(ripplePrefab, new Vector3(transform.position.x - i * rippleWidth, transform.position.y, 0), Quaternion.identity);
            ripple.SetParent(transform);
            ripplesList.Add(ripple);
        }

        waveWidth = 2f;

        banAmount = bound / waveWidth;

        for (int i = 0; i <= (int)(banAmount + 2); i++) {
            Transform wave = (Transform)Instantiate(wavePrefab, new Vector3(transform.position.x - i * waveWidth, transform.position.y, 0), Quaternion.identity);
            wave.SetParent(transform);
            waveList.Add(wave);
            wave.gameObject.SetActive(false);
        }

    }
}
