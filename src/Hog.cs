/*
 * A boar alternates between walking and idling. It sometimes charges at the first villager found
 * nearby and, every 0.6 s, makes villagers within 1.6 units on x escape. Tapping it while it
 * wanders drops a cage, tells the issuer's AIhogAttack that it was arrested and fades everything
 * out. cancelEvent switches a wandering hog to leaving. In that state its walks are anchored at
 * -100, and it is destroyed on a pick made while off screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Hog : MonoBehaviour {
    const float movementTime = 5f;

    enum PetStates {
        wandering,
        getCaught,
        leaving
    }

    float movementTimer = -1f;
    int currentMovement = -1; // 0: walk; 1: still

    const float effectRadius = 1.6f;

    float timer = applyAIperiod;
    /// <summary>
    /// The timer starts at the full period, so the first scare comes 0.6 s after spawning.
    /// </summary>
    const float applyAIperiod = 0.6f;

    SLGpeopleManager slgPeopleManager;
    SkeletonAnimation sAnim;
    PetWalker petWalker;

    SkeletonAnimation cageF;
    SkeletonAnimation cageR;

    PetStates currentState;

    SLGpeople eventIssuer;

    void OnDrawGizmosSelected() {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, effectRadius);
    }

    public void initialize(SLGpeople eventIssuer) {
        slgPeopleManager = GameObject.Find("Managers").GetComponent<SLGpeopleManager>();
        this.eventIssuer = eventIssuer;

        // get basic components
        sAnim = transform.Find("Hog").GetComponent<SkeletonAnimation>();
        petWalker = GetComponent<PetWalker>();
        petWalker.initialize(sAnim, new WalkParameter("walk", 1.5f), new WalkParameter("run", 2.5f));

        // get cage
        cageF = transform.Find("CageFront").GetComponent<SkeletonAnimation>();
        // The cage renderers stay hidden until the hog is caught.
        cageF.GetComponent<Renderer>().enabled = false;
        cageR = transform.Find("CageRear").GetComponent<SkeletonAnimation>();
        cageR.GetComponent<Renderer>().enabled = false;

        UIEventListener listener = GetComponent<UIEventListener>();
        listener.OnTapDelegateList += onTap;

        currentState = PetStates.wandering;
    }

    void Update() {
        if (slgPeopleManager == null) {
            return;
        }

        // Walks end on arrival and idles end on their timer, so each pick toggles between the two.
        if (currentMovement == 0) {
            // rush to destination
            if (petWalker.isReachTarget) {
                pickMovement();
            }
        } else {
            if ((movementTimer -= Time.deltaTime) < 0f) {
                pickMovement();
            }
        }

        // The countdown keeps running while the hog is caught, but no scan happens in that state.
        if ((timer -= Time.deltaTime) < 0f && currentState != PetStates.getCaught) {
            applyAI();
            timer = applyAIperiod;
        }
    }

    void applyAI() {
        // build list
        List<SLGpeople> cands = new List<SLGpeople>();
        foreach (Villager v in slgPeopleManager.peopleInTribe) {
            SLGpeople p = v.slgPeople;
            string currentAIname = p.aiCtrl.getCurrentAIname();
            // Skips the issuer and villagers fading or backpacking.
            if (p != eventIssuer && currentAIname != "AIfadein" && currentAIname != "AIfadeout" && currentAIname != "AIbackpacker") {
                cands.Add(p);
            }
        }

        // check cands
        foreach (SLGpeople p in cands) {
            if (Mathf.Abs(p.transform.position.x - transform.position.x) < effectRadius) {
                p.aiCtrl.setAI("AIescape", -1, transform);
            }
        }
    }

    public void cancelEvent() {
        // A caught hog keeps its capture sequence. Only a wandering one switches to leaving.
        if (currentState == PetStates.wandering) {
            currentState = PetStates.leaving;
        }
    }

    void pickMovement() {
        if (currentState == PetStates.getCaught) {
            // The largest float keeps the idle timer from ever expiring, so a caught hog makes no
            // further picks.
            movementTimer = float.MaxValue;
            return;
        }

        if (currentState == PetStates.leaving && !CameraControl.isInScreen(transform.position, 5f)) {
            Destroy(gameObject);
            return;
        }

        if (currentMovement == 0) {
            pickIdleMovement();
        } else {
            pickWalkingMovement();
        }
    }

    void pickIdleMovement() {
        // Two-thirds of idles are plain idle. The rest play action_01 and the boar sound before
        // returning to idle.
        int[] weights = { 20, 10 };
        int selected = AIcontroller.selectFromWeights(weights);
        if (selected == 0) {
            sAnim.state.SetAnimation(0, "idle", true);
            movementTimer = Random.Range(1.2f, 1.4f);
        } else {
            sAnim.state.SetAnimation(0, "action_01", false);
            SFXspeaker.play(this.gameObject, "random_boar");

            sAnim.state.AddAnimation(0, "idle", true, 0f);
            movementTimer = Random.Range(1.33f, 1.6f);
        }

        currentMovement = 1;
    }

    void pickWalkingMovement() {
        float minDistance;
        if (currentState == PetStates.wandering) {
            // The range for noticing villagers is 6 while wandering and 2 while leaving.
            minDistance = 6;
        } else {
            minDistance = 2;
        }

        Villager closestPerson = null;
        // Takes the first villager in list order within range, not necessarily the nearest.
        foreach (Villager v in slgPeopleManager.peopleInTribe) {
            if (Mathf.Abs(v.transform.position.x - transform.position.x) < minDistance) {
                closestPerson = v;
                break;
            }
        }

        if (closestPerson != null) {
            // Even with a villager in range, 1 pick in 10 ignores it and wanders instead.
            int[] cand = { 90, 10 };
            if (AIcontroller.selectFromWeights(cand) == 1) {
                closestPerson = null;
            }
        }

        // Anchor for the random walk: 0 while wandering and -100 while leaving.
        float anchor = currentState == PetStates.wandering ? 0 : -100;
        if (closestPerson != null) {
            petWalker.setTarget(closestPerson.transform.position.x, 1);
        } else {
            petWalker.setTarget(transform.position.x + AIcontroller.potentialWalk(transform.position.x, anchor, 1.5f, 3.5f), 0);
        }

        currentMovement = 0;
    }
  
    public void onTap(GameObject go) {
        // Only a wandering hog can be caught, so a leaving or already caught hog ignores taps.
        if (currentState == PetStates.wandering) {
            currentState = PetStates.getCaught;

            petWalker.stop();
            sAnim.state.SetAnimation(0, "idle", true);

            cageF.GetComponent<Renderer>().enabled = true;
            cageR.GetComponent<Renderer>().enabled = true;
            cageF.state.SetAnimation(0, "fall", false);
            cageR.state.SetAnimation(0, "fall", false);

            (eventIssuer.aiCtrl.getCurrentAI() as AIhogAttack).hogArrested();

            // Started by name, which Unity allows for coroutines.
            StartCoroutine("fadeout");
        }
    }

    IEnumerator fadeout() {
        // Timeline: the cage falls for 1.4 s, the hog plays cage_fall and then cage_inside for 1
        // s, then everything fades.
        yield return new WaitForSeconds(1.4f);

        sAnim.state.SetAnimation(0, "cage_fall", false);
        SFXspeaker.play(gameObject, "random_boar");
        sAnim.state.AddAnimation(0, "cage_inside", true, 0f);

        yield return new WaitForSeconds(1f);

        float alpha = 1f;
        while (alpha > 0) {
            // Alpha drops by deltaTime over 0.3 s. At 60 frames per second that is about 0.056 per
            // frame, so the fade takes about 18 frames.
            alpha -= Time.deltaTime / 0.3f;
            if (alpha < 0) {
                // Clamping makes the last frame set alpha to exactly 0 before the loop ends.
                alpha = 0;
            }

            sAnim.skeleton.a = alpha;
            cageF.skeleton.a = alpha;
            cageR.skeleton.a = alpha;
            yield return null;
        }

        Destroy(gameObject);
    }
}
