/*
 * Gives an avatar a squash-and-bounce scale animation when it is pressed with the mouse.
 * initialize must run first to record the avatar and its starting scale and to read the drag
 * threshold from the main camera's Raycaster. A press starts pressDownAnim toward minimumScale.
 * Releasing, or moving the pointer past the threshold, starts popUpAnim back to the starting
 * scale, and each start stops both coroutines first so only one runs.
 */
using UnityEngine;
using System.Collections;

public class HouseBumper : MonoBehaviour {
    /// <summary>
    /// This is an absolute target scale, not relative to the avatar's starting scale: wider in x
    /// and shorter in y.
    /// </summary>
    public Vector3 minimumScale = new Vector3(1.05f, 0.95f, 1);
    public float pressDownTime = 0.1f;
    public float popUpTime = 0.6f;
    
    private float dragThres;
    private Transform avatar;
    private Vector3 originScale;
    private Vector3 mousePos;
    private bool isPressed = false;
    private bool isEnable = true;
    public bool enable {
        get { return isEnable; } 
        set { 
            isEnable = value;
            // Toggling resets the avatar to its starting scale and cancels any press or bounce in
            // progress.
            if (avatar != null) {
                avatar.localScale = originScale;
                isPressed = false;
                StopCoroutine("pressDownAnim");
                StopCoroutine("popUpAnim");
            } 
        }
    }

    public void initialize(Transform avatar) {
        this.avatar = avatar;
        this.originScale = avatar.localScale;
        this.dragThres = Camera.main.GetComponent<Raycaster>().dragThres;
    }

    void Update() {
        if (isPressed && isEnable) {
            // Dragging beyond the threshold counts as a release.
            if ((Input.mousePosition - mousePos).magnitude > dragThres)
                OnMouseUp();
        }
    }

    void OnMouseDown() {
        if (!isPressed && isEnable) {
            isPressed = true;
            mousePos = Input.mousePosition;
            startPress();
        }
    }

    void OnMouseUp() {
        if (isPressed && isEnable) {
            isPressed = false;
            endPress();
        }
    }

    private void startPress() {
        StopCoroutine("pressDownAnim");
        StopCoroutine("popUpAnim");
        StartCoroutine("pressDownAnim");
    }

    private IEnumerator pressDownAnim() {
        // Prevents the division by zero below.
        if (originScale.y - minimumScale.y == 0) yield break;

        Vector3 delta = avatar.localScale - minimumScale;
        // The press resumes from the current scale. With origin y 1, minimum y 0.95 and current y
        // 0.975, rate is 0.5, so the press takes half of pressDownTime.
        float rate = delta.y / (originScale.y - minimumScale.y);
        float timer = pressDownTime * rate;

        while (timer > 0) {
            avatar.localScale = minimumScale + (originScale - minimumScale) * (timer / pressDownTime);
            timer -= Time.deltaTime;
            yield return null;
        }
        avatar.localScale = minimumScale;
    }

    private void endPress() {
        StopCoroutine("pressDownAnim");
        StopCoroutine("popUpAnim");
        StartCoroutine("popUpAnim");   
    }

    private IEnumerator popUpAnim() {
        if (originScale.y - minimumScale.y == 0) yield break;

        Vector3 curScale = avatar.localScale;
        Vector3 delta = originScale - curScale;

        float timer = 0;
        while (timer < popUpTime) {
            // The cosine, damped by a linearly shrinking delta, starts at the pressed scale and
            // swings past originScale before settling. The phase ends where the cosine is zero, so
            // the final frame is close to originScale before the scale is set exactly.
            avatar.localScale = originScale - delta * Mathf.Cos(timer / popUpTime * 10.995575f);// 7*pi/2
            delta = (originScale - curScale) * (1 - (timer / popUpTime));
            timer += Time.deltaTime;
            yield return null;
        }
        avatar.localScale = originScale;
    }

}
