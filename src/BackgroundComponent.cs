/*
 * Gives one background layer a parallax shift. initialize caches the root Background, the main
 * camera, the layer's start position and a factor taken from its z. Update then sets local x to
 * the camera's x distance from the root times that factor; before initialize the factor is 0 and
 * the layer stays put.
 */
using UnityEngine;

public class BackgroundComponent : MonoBehaviour
{
    private Background bg;
    private Transform mainCamera;

    public float width;
    public Transform segment;

    private Vector3 vanishingPoint;
    private Vector3 originPosition;

    private float distanceFactor;

    public void initialize()
    {
        bg = transform.root.GetComponent<Background>();
        mainCamera = Camera.main.transform;

        originPosition = transform.localPosition;
        vanishingPoint = transform.root.position;
        // With distanceFactorMax 1 and maxZ 1, a z of 0.5 gives 1 + 0.5 = 1.5, and a z of -1 gives
        // 0, so that layer never moves.
        distanceFactor = 1 - bg.distanceFactorMax * -1 * originPosition.z / bg.maxZ;
    }

    void Update()
    {
        if (distanceFactor > 0)
        {
            float offset = (mainCamera.position - vanishingPoint).x * distanceFactor;
            transform.localPosition = new Vector3(offset, originPosition.y, originPosition.z);
        }
    }
}
