/*
 * Shows a glowing object, plays the configured Spine clip on it once, and can destroy its own
 * object.
 */
using UnityEngine;

public class TribalHealingAnimation : MonoBehaviour {
    public GameObject glowing;
    public string clipName;

    public void startSpineAnimation() {
        glowing.SetActive(true);
        glowing.GetComponent<SkeletonAnimation>().state.SetAnimation(0, clipName, false);
    }

    public void destroy() {
        Destroy(gameObject);
    }
}
