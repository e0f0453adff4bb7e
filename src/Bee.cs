/*
 * A bee flies toward one target villager and, every 0.8 s, makes other villagers within 1.2 units
 * on the x axis escape from it. When it first lines up with the target's x position, it turns on
 * the target's AIbeeAttack beeArrive trigger. After that, taps move it through a two-step
 * sequence. It dies when the target is gone or after the second tap.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bee : MonoBehaviour {
    const float effectRadius = 1.2f;
    const float movementSpeed = 2.9f;

    /// <summary>
    /// Starts at the full period, so the first escape scan runs 0.8 s after spawning.
    /// </summary>
    float timer = applyAIperiod;
    const float applyAIperiod = 0.8f;

    SLGpeopleManager slgPeopleManager;
    SkeletonAnimation sAnim;

    SLGpeople target;
    bool informBeeArrive;
    bool dying;

    int tapCount;

    void OnDrawGizmosSelected() {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, effectRadius);
    }

    public void initialize(SLGpeople target) {
        slgPeopleManager = GameObject.Find("Managers").GetComponent<SLGpeopleManager>();

        this.target = target;

        Vector3 pos = transform.position;
        // Places the bee 0.1 in front of its target on z.
        pos.z = target.transform.position.z - 0.1f;
        transform.position = pos;

        // Update does nothing until sAnim is set here, so a bee that was never initialized stays
        // inert.
        sAnim = transform.Find("Bee").GetComponent<SkeletonAnimation>();
        sAnim.state.SetAnimation(0, "start", false);
        sAnim.state.AddAnimation(0, "loop", true, 0f);

        UIEventListener listener = GetComponent<UIEventListener>();
        listener.OnTapDelegateList += onTap;
    }

    void Update() {
        if (sAnim == null) {
            return;
        }

        if (target == null) {
            die();
            return;
        }

        // follow target
        Vector3 movement = new Vector3(target.transform.position.x - transform.position.x, target.transform.position.y - transform.position.y, 0f);
        float tickTime = Time.deltaTime * movementSpeed;
        // Snaps onto the target once the remaining distance is less than one frame's step. For
        // example, at 0.02 s per frame the step is 0.058 units.
        if (movement.magnitude < tickTime) {
            transform.position = target.transform.position + Vector3.back * 0.1f;
        } else {
            transform.position += movement.normalized * tickTime;
        }

        // inform target when reach
        if (!informBeeArrive) {
            // Exact float equality on x holds only once the snap above has copied the target's x,
            // so arrival is reported on the snap frame, at most once.
            if (transform.position.x == target.transform.position.x) {
                (target.aiCtrl.getCurrentAI() as AIbeeAttack).beeArrive.turnOn();
                informBeeArrive = true;
            }
        }

        if ((timer -= Time.deltaTime) < 0f) {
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
            // Skips the target itself and villagers whose current AI is AIfadein, AIfadeout or
            // AIbackpacker.
            if (p != target && currentAIname != "AIfadein" && currentAIname != "AIfadeout" && currentAIname != "AIbackpacker") {
                cands.Add(p);
            }
        }

        // check cands
        foreach (SLGpeople p in cands) {
            // Distance is measured on x only, not by the sphere drawn as a gizmo.
            if (Mathf.Abs(p.transform.position.x - transform.position.x) < effectRadius) {
                p.aiCtrl.setAI("AIescape", -1, transform);
            }
        }
    }

    /// <summary>
    /// Taps are ignored until arrival. The first tap starts gossiping and turns on acceptMission,
    /// and the second turns on beeLeave and kills the bee. Later taps only raise the count.
    /// </summary>
    public void onTap(GameObject go) {
        if (!informBeeArrive) {
            return;
        }

        if (tapCount == 0) {
            target.startGossiping(go);
            (target.aiCtrl.getCurrentAI() as AIbeeAttack).acceptMission.turnOn();
        } else if (tapCount == 1) {
            (target.aiCtrl.getCurrentAI() as AIbeeAttack).beeLeave.turnOn();
            die();
            SFXspeaker.play(this.gameObject, "random_bee");
        }
        ++tapCount;
    }

    public void die() {
        // The dying flag keeps repeated calls from restarting the end animation or scheduling a
        // second Destroy, which runs 0.9 s later.
        if (!dying) {
            dying = true;
            sAnim.state.SetAnimation(0, "end", false);
            Destroy(gameObject, 0.9f);
        }
    }
}
