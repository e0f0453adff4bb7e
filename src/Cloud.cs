/*
 * Scrolls a cloud horizontally at speed units per second and wraps it around, jumping it back to
 * the start edge once it passes the far edge in its direction of travel. Both edges come from the
 * camera controller's mouse boundary scaled by zFactor, widened by half the cloud's width and half
 * the screen boundary width.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
    private CameraControl cameraCtrl;

    private Rect boundary;

    public float zFactor;
    public float speed;

    public float width;

    void Start()
    {
        cameraCtrl = CameraControl.getRuntime();
    }

    void Update()
    {
        // A zero speed also skips the boundary refresh, so the cloud stays where it is.
        if (speed == 0)
        {
            return;
        }

        Vector3 position = transform.localPosition;

        boundary = cameraCtrl.mouseBoundary;

        if (speed > 0)
        {
            if (position.x > getEndPos())
            {
                position.x = getStartPos();
            }
        }
        else
        {
            if (position.x < getEndPos())
            {
                position.x = getStartPos();
            }
        }

        position.x += speed * Time.deltaTime;
        transform.localPosition = position;
    }

    float getEndPos()
    {
        if (speed > 0)
        {
            return boundary.xMax * zFactor + width / 2 + CameraControl.screenBoundary.width / 2;
        }
        else
        {
            return boundary.xMin * zFactor - width / 2 - CameraControl.screenBoundary.width / 2;
        }
    }

    /// <summary>
    /// The start edge is the end edge for the opposite direction. With xMin -10, zFactor 0.5, width
    /// 2 and screen width 8, a rightward cloud restarts at -5 - 1 - 4 = -10.
    /// </summary>
    float getStartPos()
    {
        if (speed < 0)
        {
            return boundary.xMax * zFactor + width / 2 + CameraControl.screenBoundary.width / 2;
        }
        else
        {
            return boundary.xMin * zFactor - width / 2 - CameraControl.screenBoundary.width / 2;
        }
    }
}
