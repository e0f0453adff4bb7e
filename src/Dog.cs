/*
 * Dog is a small state machine that Update drives. When a walk reaches its target, or a randomly
 * stretched timer runs out, pickMovement draws a movement from weights set by the current state,
 * resets the timer and carries the movement out through PetWalker or the Spine animation.
 * setEventIssuer, onTap and leaveWithOwner switch states from outside, and movements 5 and 6
 * switch the state themselves. initialize must run first, because Update does nothing while
 * slgPeopleManager is null.
 */
using UnityEngine;

/// <summary>
/// Dog that wanders the village, joins a lost-dog event and follows its owner off screen; the
/// dog's counterpart of Cat.
/// </summary>
public class Dog : MonoBehaviour {
    /// <summary>
    /// Each pick scales this by 0.8 to 1.2, so a movement lasts 4 to 6 seconds unless a walk ends
    /// sooner.
    /// </summary>
    const float movementTime = 5f;

    enum PetStates {
        wandering,
        goHome,
        tribalEvent,
        backToOwner,
        leaveWithOwner
    }

    /// <summary>
    /// Starting below zero makes the first Update pick a movement at once.
    /// </summary>
    float movementTimer = -1f;
    /// <summary>
    /// 0 to 2 walk or run, 3 idle, 4 action, 5 go home, 6 back to owner.
    /// </summary>
    int currentMovement = -1;

    SLGpeopleManager slgPeopleManager;
    SkeletonAnimation sAnim;
    PetWalker petWalker;

    PetStates currentState;
    bool playing;
    SLGpeople eventIssuer;
    /// <summary>
    /// Counts picks in every state and is never reset, so a dog that has wandered for 10 picks goes
    /// home with weight 30 out of 120, a 25% chance.
    /// </summary>
    int movementCounter;
    float positionAnchor;
    bool usingAnchor;

    public void initialize() {
        slgPeopleManager = GameObject.Find("Managers").GetComponent<SLGpeopleManager>();

        sAnim = transform.Find("Dog").GetComponent<SkeletonAnimation>();
        petWalker = GetComponent<PetWalker>();
        petWalker.initialize(sAnim, new WalkParameter("walk", 1.2f), new WalkParameter("run", 2f), new WalkParameter("run_afraid", 3f));

        UIEventListener listener = GetComponent<UIEventListener>();
        listener.OnTapDelegateList += onTap;

        currentState = PetStates.wandering;
    }

    void Update() {
        if (slgPeopleManager == null) {
            return;
        }

        movementTimer -= Time.deltaTime;
        // Walks (0 to 2 and 6) end on arrival; idle, action and go home end only when the timer
        // runs out.
        if (((currentMovement >= 0 && currentMovement <= 2) || currentMovement == 6) && petWalker.isReachTarget
            || movementTimer < 0f) {
            pickMovement();
        }
    }

    public void setEventIssuer(SLGpeople eventIssuer) {
        this.eventIssuer = eventIssuer;
        playing = false;
        // A null issuer ends the event and returns the dog to wandering.
        currentState = eventIssuer != null ? PetStates.tribalEvent : PetStates.wandering;
    }

    public void leaveWithOwner() {
        currentState = PetStates.leaveWithOwner;
        // x = -100 sends the dog off the left side with its owner.
        petWalker.setTarget(-100f, 2);
        // Movement 3 keeps arrival from triggering a pick, so the dog keeps heading left until the
        // 3 to 5 second timer runs out.
        currentMovement = 3;
        movementTimer = Random.Range(3f, 5f);
    }

    void pickMovement() {
        int[] weights;
        switch (currentState) {
            case PetStates.wandering:
                // The longer it wanders, the likelier it goes home.
                weights = new int[] { 10, 10, 10, 30, 30, movementCounter * 3 };
                break;
            case PetStates.goHome:
                weights = new int[] { 0, 0, 0, 0, 0, 10 };
                break;
            case PetStates.tribalEvent:
                // Only five weights, so movements 5 and 6 are never drawn during the event.
                weights = new int[] { 10, 10, 10, 30, 10 };
                break;
            case PetStates.leaveWithOwner:
                // Only movements 0 to 3 can follow once the dog leaves with its owner.
                weights = new int[] { 10, 30, 10, 5 };
                break;
            default:
                // backToOwner always draws 6, which aims the dog at the owner's current position
                // again on every pick.
                weights = new int[] { 0, 0, 0, 0, 0, 0, 10 };
                break;
        }

        currentMovement = AIcontroller.selectFromWeights(weights);
        movementTimer = movementTime * Random.Range(0.8f, 1.2f);
        ++movementCounter;

        if (currentState == PetStates.tribalEvent) {
            // Keeps 7 units from the owner looking for it; too close, it runs off to 6 units.
            float x = eventIssuer.transform.position.x;
            positionAnchor = transform.position.x < x ? x - 7f : x + 7f;
            usingAnchor = true;
            // With the owner at 10 and the dog at 12, the target becomes 16 and the anchor 17; the
            // return skips the drawn movement.
            if (Mathf.Abs(x - transform.position.x) < 5f) {
                x += x > transform.position.x ? -6f : 6f;
                petWalker.setTarget(x, 2);
                return;
            }
        } else if (currentState == PetStates.leaveWithOwner) {
            positionAnchor = -100f;
            usingAnchor = true;
        } else {
            usingAnchor = false;
        }

        if (currentState == PetStates.goHome || currentState == PetStates.leaveWithOwner) {
            // Removed once more than 5 units off screen.
            if (!CameraControl.isInScreen(transform.position, 5f)) {
                Destroy(gameObject);
            }
        }

        float anchor = usingAnchor ? positionAnchor : transform.position.x;
        switch (currentMovement) {
            case 0:
                petWalker.setTarget(transform.position.x + AIcontroller.potentialWalk(transform.position.x, anchor, 1.5f, 3.5f), 0);
                break;
            case 1:
                petWalker.setTarget(transform.position.x + AIcontroller.potentialWalk(transform.position.x, anchor, 2f, 4f), 1);
                break;
            case 2:
                petWalker.setTarget(transform.position.x + AIcontroller.potentialWalk(transform.position.x, anchor, 2.5f, 4.5f), 2);
                break;
            case 3:
                // A looping idle that is already playing is not restarted.
                if (sAnim.state.GetCurrent(0) == null || sAnim.state.GetCurrent(0).ToString() != "idle") {
                    sAnim.state.SetAnimation(0, "idle", true);
                }
                break;
            case 4:
                sAnim.state.SetAnimation(0, "action_01", false);
                sAnim.state.AddAnimation(0, "idle", true, 0f);
                // Gives the one-shot action 2.5 seconds before the next pick, replacing the usual
                // timer.
                movementTimer = 2.5f;
                break;
            case 5:
                currentState = PetStates.goHome;
                petWalker.setTarget(CameraControl.nearestOffscreenPosition(transform.position, 1f).x, 2);
                break;
            case 6:
                currentState = PetStates.backToOwner;
                float x = eventIssuer.transform.position.x;
                // Stops 0.6 units short of the owner, on its own side.
                x += x > transform.position.x ? -0.6f : 0.6f;
                petWalker.setTarget(x, 1);
                // playing makes the greeting play once per event; setEventIssuer clears it.
                if (petWalker.isReachTarget && !playing) {
                    sAnim.state.SetAnimation(0, "action_01", false);
                    sAnim.state.AddAnimation(0, "idle", true, 0f);
                    playing = true;
                }
                break;
        }
    }

    public void onTap(GameObject go) {
        if (currentState == PetStates.tribalEvent) {
            // The new state makes every later pick draw movement 6.
            currentState = PetStates.backToOwner;
            (eventIssuer.aiCtrl.getCurrentAI() as AIlostDog).tapDog.turnOn();
            // A new pick next frame heads to the owner.
            movementTimer = -1f;
            SFXspeaker.play(this.gameObject, "random_dog");
        }
    }
}
