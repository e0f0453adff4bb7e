/*
 * Shows a dinosaur in the gachapon reveal. initialize caches the camera controller, subscribes to
 * Spine events and hides the health bar. Update advances the skeleton by hand with the frame time.
 * begin grows the dino from a tiny scale near origin to its final size and place. Spine events
 * play a roar sound or start a camera shake whose strength comes from a number in the event name.
 */
using UnityEngine;
using Spine;

public class GachaponDino : MonoBehaviour
{
    private CameraControl cameraCtrl;

    private SkeletonFixedAnimation sAnim;

    public void initialize()
    {
        cameraCtrl = CameraControl.getRuntime();

        sAnim = GetComponent<SkeletonFixedAnimation>();
        sAnim.state.Event += onSpineEvent;

        transform.Find("HPBar").GetComponent<HealthBar>().hide();
    }

    // Update is called once per frame
    void Update()
    {
        // While animating, there is no time changed
        sAnim.Update(Time.deltaTime);
    }

    /// <summary>
    /// Example: center x 2 and origin x 0 start the dino at x -0.04 and end it at -2, while it
    /// moves down from origin y - 0.4 to origin y - 1.6 and scales from 0.001 to 0.035.
    /// </summary>
    public void begin(Vector3 origin)
    {
        Vector3 center = DinoUIDisplay.getDinoCenter(transform.GetComponent<Dino>());

        float originX = center.x * (-0.02f) + origin.x;
        float destX = center.x * (-1) + origin.x;

        transform.localScale = new Vector3(0.001f, 0.001f, 1);
        transform.position = new Vector3(originX, origin.y - 0.4f, -9.65f);

        StartCoroutine(AnimationManager.smoothMove(transform, new Vector3(destX, origin.y - 1.6f, -9.65f), new Vector3(0.035f, 0.035f, 1), 0.6f, 0.3f));
    }

    void OnDestroy()
    {
        // Unsubscribes so the Spine state stops calling back into a destroyed component.
        sAnim.state.Event -= onSpineEvent;
    }

    public void onSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.ToString() == "roar")
        {
            SendMessage("playSFX", e.Int, SendMessageOptions.DontRequireReceiver);
        }
        if (e.ToString().Contains("shake"))
        {
            string[] strings = e.ToString().Split(new string[] { "_" }, System.StringSplitOptions.RemoveEmptyEntries);
            // A name like shake_3 gives 3 and a bare shake gives 1; s scales the first shake
            // argument linearly and the last by its square, so 3 gives 0.3 and 0.9.
            int s = strings.Length >= 2 ? System.Convert.ToInt32(strings[1]) : 1;
            cameraCtrl.gameObject.AddComponent<ShakeEffect>().begin(0.1f * s, null, 0.01f, 0.01f, 0, 0.1f * s * s);
        }
    }
}
