/*
 * Drives the wolf of the wolf event: once initialize has set the issuer, Update alternates
 * PetWalker moves toward the issuer's x with idle pauses. A tap, received through the
 * UIEventListener on this object, freezes the wolf, drops both cages, reports the arrest to the
 * issuer's current AI and starts a fade that destroys the object. cancelEvent instead sends a
 * hunting wolf off to the left until it is off screen.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Wolf of the wolf event: stalks the visitor until tapped, then is caged and fades out; leaves
/// the village when the event is given up.
/// </summary>
public class Wolf : MonoBehaviour {
    enum WolfStates {
        hunting,
        getCaught,
        leaving
    }

    SkeletonAnimation sAnim;
    PetWalker petWalker;
    SkeletonAnimation cageF;
    SkeletonAnimation cageR;

    WolfStates currentState;
    SLGpeople eventIssuer;
    float movementTimer;
    bool walking;

    public void initialize(SLGpeople eventIssuer) {
        this.eventIssuer = eventIssuer;

        sAnim = transform.Find("Wolf").GetComponent<SkeletonAnimation>();
        petWalker = GetComponent<PetWalker>();
        petWalker.initialize(sAnim, new WalkParameter("walk", 1.5f), new WalkParameter("run", 3f));

        Transform cage = transform.Find("CageFront");
        if (cage != null) {
            cageF = cage.GetComponent<SkeletonAnimation>();
            // The cages stay hidden until onTap shows them.
            cageF.GetComponent<Renderer>().enabled = false;
        }
        cage = transform.Find("CageRear");
        if (cage != null) {
            cageR = cage.GetComponent<SkeletonAnimation>();
            cageR.GetComponent<Renderer>().enabled = false;
        }

        UIEventListener listener = GetComponent<UIEventListener>();
        listener.OnTapDelegateList += onTap;

        currentState = WolfStates.hunting;
    }

    void Update() {
        // Nothing moves before initialize, and a caught wolf is left to the fadeout coroutine.
        if (eventIssuer == null || currentState == WolfStates.getCaught) {
            return;
        }

        // While walking, this waits for the walker to reach its target. While paused, it counts
        // movementTimer down and waits while the timer stays above zero. The decrement sits in the
        // ternary's second branch, so the timer only runs during pauses.
        if (walking ? !petWalker.isReachTarget : (movementTimer -= Time.deltaTime) > 0f) {
            return;
        }

        // A leaving wolf is removed once more than 5 units off screen.
        if (currentState == WolfStates.leaving) {
            if (!CameraControl.isInScreen(transform.position, 5f)) {
                Destroy(gameObject);
                return;
            }
            // The wolf is not yet far enough, so it aims far left again and checks once more when
            // that target is reached.
            petWalker.setTarget(-100f, 1);
            walking = true;
            return;
        }

        if (walking) {
            // Pauses between dashes, so the visitor can get away.
            walking = false;
            sAnim.state.SetAnimation(0, "idle", true);
            movementTimer = Random.Range(1f, 2f);
        } else {
            // Runs at the visitor when near, otherwise walks towards it.
            float distance = eventIssuer.transform.position.x - transform.position.x;
            // A visitor 4 units away gives mode 1, and one 10 units away gives mode 0.
            petWalker.setTarget(eventIssuer.transform.position.x, Mathf.Abs(distance) < 6f ? 1 : 0);
            walking = true;
        }
    }

    public void cancelEvent() {
        // Only a hunting wolf leaves; a caught one stays caught.
        if (currentState == WolfStates.hunting) {
            currentState = WolfStates.leaving;
            walking = false;
            // The timer is below zero, so the next Update skips the pause and starts leaving at
            // once.
            movementTimer = -1f;
        }
    }

    public void onTap(GameObject go) {
        // Only the first tap on a hunting wolf counts; a leaving wolf cannot be caught.
        if (currentState != WolfStates.hunting) {
            return;
        }
        currentState = WolfStates.getCaught;

        petWalker.stop();
        sAnim.state.SetAnimation(0, "idle", true);
        if (cageF != null) {
            cageF.GetComponent<Renderer>().enabled = true;
            cageF.state.SetAnimation(0, "fall", false);
        }
        if (cageR != null) {
            cageR.GetComponent<Renderer>().enabled = true;
            cageR.state.SetAnimation(0, "fall", false);
        }

        (eventIssuer.aiCtrl.getCurrentAI() as AIwolfAttack).wolfArrested();

        StartCoroutine(fadeout());
    }

    IEnumerator fadeout() {
        // The wait gives the cage's fall time to play. Alpha then drops by deltaTime / 0.3 each
        // frame, so the fade lasts about 0.3 seconds (about 18 frames at 60 fps) before the object
        // is destroyed.
        yield return new WaitForSeconds(2.4f);

        float alpha = 1f;
        while (alpha > 0) {
            alpha = Mathf.Max(0f, alpha - Time.deltaTime / 0.3f);
            sAnim.skeleton.a = alpha;
            if (cageF != null) cageF.skeleton.a = alpha;
            if (cageR != null) cageR.skeleton.a = alpha;
            yield return null;
        }

        Destroy(gameObject);
    }
}
