/*
 * Tiles the active foreground strips sideways so they cover the tribe's horizontal bounds plus a
 * screen-width margin. initialize chooses the PvP or the normal foreground, adds it to
 * backComponents, initializes every component and seeds its segment counts. It then sets
 * tribeRightBound and tribeLeftBound, whose setters call updateWidth on each component.
 * updateWidth clones the component's segment transform outward in the direction of the bound's
 * sign. backComponents and the two count lists share indices, so they must grow together.
 */
using UnityEngine;
using System.Collections.Generic;

public class Background : MonoBehaviour
{
    public BackgroundComponent pvpForeground;
    public BackgroundComponent normalForeground;

    private float _tribeLeftBound;
    private float _tribeRightBound;

    public List<BackgroundComponent> backComponents = new List<BackgroundComponent>();
    /// <summary>
    /// Segments already placed per component, indexed like backComponents; updateWidth adds to the
    /// left list for a positive bound and to the right list for a negative one, and initialize
    /// seeds them with 1 and 0.
    /// </summary>
    private List<int> backComponentAmountsLeft = new List<int>();
    private List<int> backComponentAmountsRight = new List<int>();

    /// <summary>
    /// Holds -1 until initialize sets it to the world x of the screen's right edge, which is then
    /// used as a margin on both ends of the row.
    /// </summary>
    private float cameraWidth = -1;

    public float distanceFactorMax = 1.0f;
    public float maxZ = 1.0f;

    public float tribeLeftBound
    {
        get
        {
            return _tribeLeftBound;
        }
        set
        {
            _tribeLeftBound = value;
            for (int i = 0; i < backComponents.Count; ++i)
            {
                updateWidth(i, _tribeLeftBound);
            }
        }
    }

    public float tribeRightBound
    {
        get
        {
            return _tribeRightBound;
        }
        set
        {
            _tribeRightBound = value;
            for (int i = 0; i < backComponents.Count; ++i)
            {
                updateWidth(i, _tribeRightBound);
            }
        }
    }

    private void updateWidth(int i, float width)
    {
        BackgroundComponent backComponent = backComponents[i];

        float maxFactor = distanceFactorMax * -1;
        // With distanceFactorMax 1, maxZ 1 and z -0.5 the factor is -1 * -0.5 / 1 = 0.5; it is
        // capped at distanceFactorMax, and a positive z gives a negative factor that the Abs below
        // turns positive.
        float distanceFactor = maxFactor * backComponent.transform.localPosition.z / maxZ;
        if (distanceFactor > distanceFactorMax) { distanceFactor = distanceFactorMax; }

        float lineWidth = Mathf.Abs(width * distanceFactor);


        // Example: bound 10, factor 0.5, cameraWidth 8 and segment width 4 give lineWidth 5 and (5
        // + 16) / 4 = 5.25, so 5 segments.
        int repeatTime = Mathf.FloorToInt((lineWidth + cameraWidth * 2) / backComponent.width);

        float directionFactor = width / Mathf.Abs(width);
        int leftAmount = width < 0 ? backComponentAmountsRight[i] : backComponentAmountsLeft[i];

        // Indices below the stored count for that side are skipped; each clone is offset from the
        // original segment by width times its index in the bound's direction and is parented to
        // the component, so it moves with the layer.
        for (int i2 = 1; i2 <= repeatTime; ++i2)
        {
            if (i2 >= leftAmount)
            {
                Transform backSegment = Instantiate(backComponent.segment,
                    backComponent.segment.position + new Vector3(backComponent.width * i2 * directionFactor, 0, 0),
                    backComponent.segment.localRotation)
                    as Transform;
                backSegment.parent = backComponent.transform;
                if (width < 0)
                {
                    ++backComponentAmountsRight[i];
                }
                else
                {
                    ++backComponentAmountsLeft[i];
                }
            }
        }
    }

    public void initialize(bool usingPvPForeground = false, float _leftBound = 0.1f, float _rightBound = 0.1f)
    {
        cameraWidth = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x;

        if(usingPvPForeground)
        {
            if(pvpForeground != null) { pvpForeground.gameObject.SetActive(true); backComponents.Add(pvpForeground); }
            if(normalForeground != null) { normalForeground.gameObject.SetActive(false); }
        }
        else
        {
            if(pvpForeground != null) { pvpForeground.gameObject.SetActive(false); }
            if(normalForeground != null) { normalForeground.gameObject.SetActive(true); backComponents.Add(normalForeground); }
        }

        // Covers the foreground added above, if it was assigned, as well as any components already
        // placed in the list.
        for (int i = 0; i < backComponents.Count; ++i)
        {
            BackgroundComponent backComponent = backComponents[i];
            backComponent.initialize();
            backComponentAmountsLeft.Add(1);
            backComponentAmountsRight.Add(0);
        }

        // Both setters run updateWidth over every component, so the count lists must be seeded
        // first; the right bound is laid out before the left one.
        tribeRightBound = _rightBound;
        tribeLeftBound = _leftBound;
    }
}
