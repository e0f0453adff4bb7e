/*
 * Manages a "connecting" overlay. show enables an input-blocking collider at once and starts a
 * looping skeleton animation. The splash sprite and camera filter appear only after the given
 * delay, so if hide comes first nothing is ever drawn. hide cancels a pending reveal and turns off
 * the filter, sprite and blocker. Both methods check isHiding, so repeated show or hide calls do
 * nothing.
 */
using UnityEngine;
using System.Collections;

public class ConnectingSplash : MonoBehaviour
{
    /// <summary>
    /// The flag starts false, so the hide call at the end of initialize runs its full body and
    /// leaves the splash hidden.
    /// </summary>
    private bool isHiding;
    private Renderer sprite;
    private SkeletonFixedAnimation sAnim;
    private BoxCollider2D uiblocker;

    private Coroutine splashAnim;

    public void initialize()
    {
        sprite = transform.Find("ConnectingSplash").GetComponent<Renderer>();
        sAnim = sprite.GetComponent<SkeletonFixedAnimation>();
        uiblocker = transform.Find("UIBlocker").GetComponent<BoxCollider2D>();

        UIEventListener inputBlocker = uiblocker.GetComponent<UIEventListener>();
        inputBlocker.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
        inputBlocker.OnPressStartDelegateList += UIEventListener.blockPressStartEvent;
        inputBlocker.OnDragStartDelegateList += UIEventListener.blockDragEvent;
        inputBlocker.OnTapDelegateList += UIEventListener.blockTapEvent;
        inputBlocker.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
        inputBlocker.OnDeepPressDelegateList += UIEventListener.blockDeepPressEvent;

        hide();
    }

    void Update()
    {
        if (!isHiding)
        {
            // The skeleton animation is advanced manually with the frame time, and only while the
            // splash is shown.
            sAnim.Update(Time.deltaTime);
            trackCamera();
        }
    }

    void trackCamera()
    {
        Vector3 pos = Camera.main.transform.position;
        // Sits 1.1 units further along z than the camera, slightly beyond the 1.0 offset the
        // dialogs use.
        pos.z += 1.1f;
        transform.position = pos;
    }


    public void show(float delay)
    {
        if (isHiding)
        {
            uiblocker.enabled = true;
            isHiding = false;
            sAnim.state.SetAnimation(0, "animation", true);

            // The handle is kept so hide can cancel the delayed reveal.
            splashAnim =StartCoroutine(showSplashAnim(delay));
        }
    }

    private IEnumerator showSplashAnim(float delay)
    {
        yield return new WaitForSeconds(delay);
        SystemDialog.showCameraFilter();
        sprite.enabled = true;
    }

    public void hide()
    {
        if (!isHiding)
        {
            // Stopping the pending coroutine prevents a late reveal from turning the sprite and
            // camera filter back on after hiding.
            if (splashAnim != null)
            {
                StopCoroutine(splashAnim);
                splashAnim = null;
            }

            isHiding = true;
            SystemDialog.hideCameraFilter();
            sprite.enabled = false;
            uiblocker.enabled = false;
        }
    }
}
