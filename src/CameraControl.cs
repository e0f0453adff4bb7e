using UnityEngine;
using System.Collections;

/// <summary>
/// The scene camera's pivot ("CameraPivot"). Pans within mouseBoundary, by moveTo or by the
/// player's drag, fades the screen, dims it with the filter and remembers the last touch event
/// that the Raycaster reported.
/// </summary>
public class CameraControl : MonoBehaviour
{
    public delegate Vector2 CameraSnapSetting(Vector2 currentpos);

    /// <summary>
    /// The screen is always this wide in world units; the orthographic size follows the aspect.
    /// At 16:9 the size is 3.6, at 3:2 it is 3.84 and at 2:1 it is 3.2.
    /// </summary>
    public const float screenWidth = 12.8f;
    const float moveSpeed = 20f;
    const float minMoveTime = 0.3f;
    const float maxMoveTime = 1f;

    /// <summary>
    /// Range the pivot's x and y are kept in by moveTo and by drags. Setting it does not move the
    /// camera.
    /// </summary>
    public Rect mouseBoundary;
    /// <summary>
    /// While set, the player's drags do not pan the camera; moveTo still works.
    /// </summary>
    public bool mouseLock;
    /// <summary>
    /// Where a drag comes to rest, when set (the PvE map snaps to its nearest map).
    /// </summary>
    public CameraSnapSetting snapTo;
    public Wind wind;
    /// <summary>
    /// Seconds since the screen was last touched.
    /// </summary>
    public float idleTimer;

    public Transform top;
    public Transform bottomRight;
    public Transform left;
    public Transform right;

    static CameraControl currentRuntime = null;

    CameraFader fader;
    CameraFilter filter;

    Transform lastObject;
    string lastEvent;

    bool moving;
    bool dragging;
    Vector3 moveFrom;
    Vector3 moveDest;
    float moveTime;
    float moveTimer;

    /// <summary>
    /// Finds the object named "CameraPivot" and caches its component; retried while absent.
    /// </summary>
    public static CameraControl getRuntime()
    {
        if (currentRuntime == null)
        {
            GameObject pivot = GameObject.Find("CameraPivot");
            if (pivot != null)
            {
                currentRuntime = pivot.GetComponent<CameraControl>();
            }
        }
        return currentRuntime;
    }

    /// <summary>
    /// The screen in world units, centred on the camera.
    /// </summary>
    public static Rect screenBoundary
    {
        get
        {
            float h = screenWidth * Screen.height / Mathf.Max(1, Screen.width);
            Camera cam = Camera.main;
            if (cam != null)
            {
                h = cam.orthographicSize * 2f;
            }
            float w = h * Screen.width / Mathf.Max(1, Screen.height);
            return new Rect(-w / 2f, -h / 2f, w, h);
        }
    }

    /// <summary>
    /// Sizes the main camera to the fixed screen width, places the UI anchors on the screen edges
    /// and sets up the fader and the filter.
    /// </summary>
    public void initialize()
    {
        Camera cam = Camera.main;
        if (cam != null && Screen.width > 0)
        {
            cam.orthographicSize = screenWidth / 2f * Screen.height / Screen.width;
        }

        placeAnchors();

        fader = GetComponentInChildren<CameraFader>();
        if (fader != null) fader.initialize();
        filter = GetComponentInChildren<CameraFilter>();
        if (filter != null) filter.initialize();

        moving = false;
        dragging = false;
        idleTimer = 0;
        clearLastEvent();
    }

    void placeAnchors()
    {
        Transform anchors = transform.Find("UIAnchors");
        if (anchors != null)
        {
            Rect screen = screenBoundary;
            foreach (Transform a in anchors)
            {
                float x = a.name.Contains("Left") ? screen.xMin : (a.name.Contains("Right") ? screen.xMax : 0f);
                float y = a.name.Contains("Top") ? screen.yMax : (a.name.Contains("Bottom") ? screen.yMin : 0f);
                a.localPosition = new Vector3(x, y, a.localPosition.z);
            }
            if (top == null) top = anchors.Find("Top");
            if (bottomRight == null) bottomRight = anchors.Find("BottomRight");
            if (left == null) left = anchors.Find("Left");
            if (right == null) right = anchors.Find("Right");
        }
    }

    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            idleTimer = 0;
        }
        else
        {
            idleTimer += Time.deltaTime;
        }

        if (moving)
        {
            moveTimer += Time.deltaTime;
            float t = Mathf.Clamp01(moveTimer / moveTime);
            // Eases out: fast at the start, slowing into the destination.
            t = 1f - (1f - t) * (1f - t);
            transform.position = Vector3.Lerp(moveFrom, moveDest, t);
            if (moveTimer >= moveTime)
            {
                transform.position = moveDest;
                moving = false;
            }
        }
    }

    #region Movement
    /// <summary>
    /// Moves the pivot to pos, kept within mouseBoundary, at once or smoothly. Returns the
    /// seconds the move takes (0 when immediate).
    /// </summary>
    public float moveTo(Vector2 pos, bool immediately = false)
    {
        Vector3 dest = clampToBoundary(new Vector3(pos.x, pos.y, transform.position.z));
        if (immediately || transform.position == dest)
        {
            moving = false;
            transform.position = dest;
            return 0f;
        }

        float distance = Vector2.Distance(transform.position, dest);
        moveFrom = transform.position;
        moveDest = dest;
        moveTime = Mathf.Clamp(distance / moveSpeed, minMoveTime, maxMoveTime);
        moveTimer = 0;
        moving = true;
        return moveTime;
    }

    public void stop()
    {
        moving = false;
        dragging = false;
    }

    /// <summary>
    /// True when neither a move nor a drag is under way.
    /// </summary>
    public bool isStop()
    {
        return !moving && !dragging;
    }

    Vector3 clampToBoundary(Vector3 p)
    {
        p.x = Mathf.Clamp(p.x, mouseBoundary.xMin, mouseBoundary.xMax);
        p.y = Mathf.Clamp(p.y, mouseBoundary.yMin, mouseBoundary.yMax);
        return p;
    }
    #endregion

    #region Input
    /// <summary>
    /// Called by the Raycaster for each touch event it dispatches ("OnTouchStart", "OnPressStart",
    /// "OnDragStart", "OnTap", "OnPressEnd", "OnDeepPress"), with the transform that took it or
    /// null. A press end finishes a drag, which then comes to rest at snapTo's point.
    /// </summary>
    public void onTouchEvent(Transform dest, string eventName)
    {
        idleTimer = 0;
        lastObject = dest;
        lastEvent = eventName;

        if (eventName == "OnPressEnd" && dragging)
        {
            dragging = false;
            if (snapTo != null)
            {
                moveTo(snapTo(transform.position));
            }
        }
    }

    /// <summary>
    /// Called by the Raycaster while a drag that no object took moves by delta (world units):
    /// the camera pans against the finger unless mouseLock is set.
    /// </summary>
    public void drag(Vector2 delta)
    {
        if (mouseLock)
            return;
        dragging = true;
        moving = false;
        transform.position = clampToBoundary(transform.position - (Vector3)delta);
    }

    public Transform getLastObject()
    {
        return lastObject;
    }

    public string getLastEvent()
    {
        return lastEvent;
    }

    public void clearLastEvent()
    {
        lastObject = null;
        lastEvent = null;
    }
    #endregion

    #region Screen helpers
    /// <summary>
    /// The world point under a screen point, at depth z.
    /// </summary>
    public static Vector3 convertMousePositionToWorld(Vector3 mousePosition, float z = 0f)
    {
        Rect screen = screenBoundary;
        Vector3 center = Vector3.zero;
        Camera cam = Camera.main;
        if (cam != null)
        {
            center = cam.transform.position;
        }
        float x = center.x + (mousePosition.x / Mathf.Max(1, Screen.width) - 0.5f) * screen.width;
        float y = center.y + (mousePosition.y / Mathf.Max(1, Screen.height) - 0.5f) * screen.height;
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// True when pos.x lies on the screen widened by margin on each side.
    /// </summary>
    public static bool isInScreen(Vector3 pos, float margin = 0f)
    {
        float cx = cameraX();
        return Mathf.Abs(pos.x - cx) < screenBoundary.width / 2f + margin;
    }

    /// <summary>
    /// pos itself when it is off the screen by margin; otherwise pos moved along x to the nearer
    /// side, margin past the screen's edge.
    /// </summary>
    public static Vector3 nearestOffscreenPosition(Vector3 pos, float margin = 0f)
    {
        if (!isInScreen(pos, margin))
            return pos;
        float cx = cameraX();
        float half = screenBoundary.width / 2f + margin;
        pos.x = pos.x < cx ? cx - half : cx + half;
        return pos;
    }

    static float cameraX()
    {
        CameraControl ctrl = getRuntime();
        if (ctrl != null)
            return ctrl.transform.position.x;
        return Camera.main != null ? Camera.main.transform.position.x : 0f;
    }
    #endregion

    #region Fader and filter
    public IEnumerator fadeIn()
    {
        return fadeTo(new Color(0, 0, 0, 0));
    }

    public IEnumerator fadeOut()
    {
        return fadeTo(Color.black);
    }

    public IEnumerator fadeTo(Color color)
    {
        if (fader == null)
            yield break;
        yield return StartCoroutine(fader.fadeTo(color));
    }

    public void resetFaderToBlack()
    {
        setFader(Color.black);
    }

    public void resetFaderToTransparent()
    {
        setFader(new Color(0, 0, 0, 0));
    }

    void setFader(Color color)
    {
        if (fader == null)
            return;
        // A zero-length fade finishes without yielding.
        IEnumerator e = fader.fadeTo(color, 0f);
        while (e.MoveNext()) { }
    }

    public void showFilter(float zOverride = CameraFilter.defaultZ)
    {
        if (filter != null) filter.show(zOverride);
    }

    public void hideFilter()
    {
        if (filter != null) filter.hide();
    }
    #endregion
}
