/*
 * Holds the scene's five per-effect animation components, forwards initialize and destroy to
 * whichever of them are assigned, and supplies smoothMove, a coroutine the effect classes use to
 * glide a transform's local position and scale to a target. initialize must run before any
 * effect's play, because the effects cache their managers and prefabs there.
 */
using UnityEngine;

using System.Collections;

public class AnimationManager : MonoBehaviour {
    public GachaponAnimation gachaponAnim;
    public DinoLevelingAnimation dinoLevelingAnim;
    public DinoEvolutingAnimation dinoEvolutingAnim;
    public DinoGrowingAnimation dinoGrowingAnim;
    public PeopleCreateAnimation peopleCreateAnim;

    /// <summary>
    /// Each slot is null-checked, so an unassigned component is skipped.
    /// </summary>
    public void initialize() {
        if (gachaponAnim != null)
            gachaponAnim.initialize();
        if (dinoLevelingAnim != null)
            dinoLevelingAnim.initialize();
        if (dinoEvolutingAnim != null)
            dinoEvolutingAnim.initialize();
        if (dinoGrowingAnim != null)
            dinoGrowingAnim.initialize();
        if (peopleCreateAnim != null)
            peopleCreateAnim.initialize();
    }

    public void destroy() {
        if (gachaponAnim != null)
            gachaponAnim.destroy();
        if (dinoLevelingAnim != null)
            dinoLevelingAnim.destroy();
        if (dinoEvolutingAnim != null)
            dinoEvolutingAnim.destroy();
        if (dinoGrowingAnim != null)
            dinoGrowingAnim.destroy();
        if (peopleCreateAnim != null)
            peopleCreateAnim.destroy();
    }

    /// <summary>
    /// Velocity rises linearly to a peak of 2·distance/eta over the first eta·accelRate seconds,
    /// then falls linearly to zero. The two phases cover accelRate and 1−accelRate of the distance.
    /// Example: 10 units with eta 1 and accelRate 0.3 gives a peak of 20, 3 units by 0.3 s and the
    /// other 7 in 0.7 s.
    /// </summary>
    public static IEnumerator smoothMove(Transform obj, Vector3 destPos, Vector3 destScale, float eta, float accelRate) {
        // A zero or negative duration snaps to the target without waiting a frame.
        if (eta <= 0.0f) {
            obj.localPosition = destPos;
            obj.localScale = destScale;
            yield break;
        }

        Vector3 originPos = obj.localPosition;
        Vector3 originScale = obj.localScale;
        Vector3 topSpeed = (destPos - originPos) * 2 / eta;
        Vector3 topScale = (destScale - originScale) * 2 / eta;

        float accelTime = eta * accelRate;
        Vector3 accel = topSpeed / accelTime;
        Vector3 scale = topScale / accelTime;

        float timer = 0.0f;
        while (timer <= accelTime) {
            yield return null;
            obj.localPosition = originPos + accel * (timer * timer) * 0.5f;
            obj.localScale = originScale + scale * (timer * timer) * 0.5f;
            timer += Time.deltaTime;
        }

        float breakTime = eta - accelTime;
        Vector3 checkpoint = originPos + (destPos - originPos) * accelRate;
        Vector3 checkScale = originScale + (destScale - originScale)* accelRate;
        accel = topSpeed / breakTime * -1;
        scale = topScale / breakTime * -1;

        while (timer <= eta) {
            yield return null;
            float breakTimer = timer - accelTime;
            obj.localPosition = checkpoint + topSpeed * breakTimer + accel * (breakTimer * breakTimer) * 0.5f;
            obj.localScale = checkScale + topScale * breakTimer + scale * (breakTimer * breakTimer) * 0.5f;
            timer += Time.deltaTime;
        }

        // Frame steps rarely land exactly on eta, so the end values are set exactly.
        obj.localPosition = destPos;
        obj.localScale = destScale;
    }
}
