/*
 * A swarm of three flies hangs over one target villager. Every 0.6 s, villagers within 2 units on
 * x run away from it. After the intro animation, a coroutine loop polls for a tap and for the
 * target's loss. A tap while the target is in AIcleanUpB reports cleaning and plays a shower
 * before removal. If the target disappears, the flies leave without the shower.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Flys : MonoBehaviour {
    const float effectRadius = 2f;

    float timer = applyAIperiod;
    const float applyAIperiod = 0.6f;

    SLGpeopleManager slgPeopleManager;

    public SkeletonAnimation fly1;
    public SkeletonAnimation fly2;
    public SkeletonAnimation fly3;
    public SkeletonAnimation shower;

    SLGpeople target;

    /// <summary>
    /// Set by onTap and read by the update loop, which starts the cleanup on its next iteration.
    /// </summary>
    CoroutineUtility.Trigger tapped = new CoroutineUtility.Trigger();
    /// <summary>
    /// Stays false during the intro, so taps before the loop starts have no effect.
    /// </summary>
    bool acceptingTaps = false;

    void OnDrawGizmosSelected() {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, effectRadius);
    }

    public void initialize(SLGpeople target) {
        slgPeopleManager = GameObject.Find("Managers").GetComponent<SLGpeopleManager>();

        this.target = target;

        UIEventListener listener = GetComponent<UIEventListener>();
        listener.OnTapDelegateList += onTap;

        StartCoroutine(startAnim());
    }

    IEnumerator startAnim() {
        fly1.gameObject.SetActive(true);
        fly1.state.SetAnimation(0, "start", false);
        fly1.state.AddAnimation(0, "loop", false, 0f);
        // After one non-looping loop, each fly starts its endless loop with its own random delay
        // between -0.8 and 0.
        fly1.state.AddAnimation(0, "loop", true, Random.Range(-0.8f, 0f));

        fly2.gameObject.SetActive(true);
        fly2.state.SetAnimation(0, "start", false);
        fly2.state.AddAnimation(0, "loop", false, 0f);
        fly2.state.AddAnimation(0, "loop", true, Random.Range(-0.8f, 0f));

        fly3.gameObject.SetActive(true);
        fly3.state.SetAnimation(0, "start", false);
        fly3.state.AddAnimation(0, "loop", false, 0f);
        fly3.state.AddAnimation(0, "loop", true, Random.Range(-0.8f, 0f));
        // Taps only start counting once this 0.96 s wait ends and the update loop begins.
        yield return new WaitForSeconds(0.96f);

        StartCoroutine(update());
    }

    IEnumerator update() {
        tapped.reset();
        acceptingTaps = true;
        while (true) {
            // A tap is checked before target loss, so if both happen the shower cleanup wins.
            if (tapped.isOn()) {
                StartCoroutine(cleanUpAnim());
                break;
            }

            if (target == null) {
                StartCoroutine(deadAnim());
                break;
            }

            // Same countdown as the other pests: the first scan runs one full period after the
            // loop starts.
            if ((timer -= Time.deltaTime) < 0f) {
                applyAI();
                timer = applyAIperiod;
            }
            yield return null;
        }
    }

    void applyAI() {
        // build list
         List<SLGpeople> cands = new List<SLGpeople>();
        foreach (Villager v in slgPeopleManager.peopleInTribe) {
            SLGpeople p = v.slgPeople;
            string currentAIname = p.aiCtrl.getCurrentAIname();
            // Unlike the bee, this also skips villagers running AIcleanUpA.
            if (p != target && currentAIname != "AIfadein" && currentAIname != "AIfadeout" && currentAIname != "AIbackpacker"
                && currentAIname != "AIcleanUpA") {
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

    public void onTap(GameObject go) {
        // cleaned is called on the villager's AI at once. The swarm's own cleanup waits for the
        // loop to see the trigger.
        if (acceptingTaps && target != null && target.aiCtrl.getCurrentAIname() == "AIcleanUpB") {
            (target.aiCtrl.getCurrentAI() as AIcleanUpB).cleaned();
            tapped.turnOn();
        }
    }

    /// <summary>
    /// Timeline: 1.2 s of shower, the water sound, 0.3 s, the bee sound and end animations, then
    /// destruction 1.2 s later, 2.7 s in all.
    /// </summary>
    IEnumerator cleanUpAnim() {
        shower.gameObject.SetActive(true);
        shower.state.SetAnimation(0, "shower", false);
        yield return new WaitForSeconds(1.2f);
        SFXspeaker.play(this.gameObject, "random_water");
        yield return new WaitForSeconds(0.3f);
        SFXspeaker.play(this.gameObject, "random_bee");

        fly1.state.SetAnimation(0, "end", false);
        fly2.state.SetAnimation(0, "end", false);
        fly3.state.SetAnimation(0, "end", false);
        yield return new WaitForSeconds(1.2f);
        Destroy(gameObject);
    }

    /// <summary>
    /// Used when the target is gone: the end animations play, and the object is destroyed 0.867 s
    /// later.
    /// </summary>
    IEnumerator deadAnim() {
        fly1.state.SetAnimation(0, "end", false);
        fly2.state.SetAnimation(0, "end", false);
        fly3.state.SetAnimation(0, "end", false);
        yield return new WaitForSeconds(0.867f);

        Destroy(gameObject);
    }
}
