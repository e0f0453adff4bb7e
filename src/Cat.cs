/*
 * A pet cat picks a weighted random movement each time its current walk reaches its target or its
 * timer runs out. Its state decides which movements are possible. Wandering slowly tilts toward
 * going home. During a tribal event it stays near the issuer until tapped, then walks back to the
 * owner. Leaving with the owner heads toward x = -100. In the goHome and leaveWithOwner states, a
 * pick made while CameraControl reports the cat off screen (margin 5) destroys it.
 */
using UnityEngine;

public class Cat : MonoBehaviour {
    const float movementTime = 5f;

    enum PetStates {
        wandering,
        goHome,
        tribalEvent,
        backToOwner,
        leaveWithOwner
    }

    /// <summary>
    /// A negative start forces a pick on the first Update after initialize.
    /// </summary>
    float movementTimer = -1f;
    /// <summary>
    /// Index into the weight arrays: 0 to 2 are walks with different ranges and modes, 3 is idle, 4
    /// and 5 are one-shot actions, 6 is going home and 7 is returning to the owner.
    /// </summary>
    int currentMovement = -1;

    SLGpeopleManager slgPeopleManager;
    SkeletonAnimation sAnim;
    PetWalker petWalker;

    PetStates currentState;
    bool playing;
    SLGpeople eventIssuer;
    int movementCounter;
    bool usingAnchor;
    float positionAnchor;

    public void initialize() {
        slgPeopleManager = GameObject.Find("Managers").GetComponent<SLGpeopleManager>();

        // get basic components
        sAnim = transform.Find("Cat").GetComponent<SkeletonAnimation>();
        petWalker = GetComponent<PetWalker>();
        petWalker.initialize(sAnim, new WalkParameter("walk", 1f), new WalkParameter("run", 1.7f), new WalkParameter("run_afraid", 3f));

        UIEventListener listener = GetComponent<UIEventListener>();
        listener.OnTapDelegateList += onTap;

        currentState = PetStates.wandering;
    }

    void Update() {
        if (slgPeopleManager == null) {
            return;
        }

        // ai
        movementTimer -= Time.deltaTime;
        // Walk movements end when the walker reaches its target. Every movement also ends when its
        // timer expires.
        if (((currentMovement == 0 || currentMovement == 1 || currentMovement == 2 || currentMovement == 7) && petWalker.isReachTarget) 
            || movementTimer < 0f) {
            // pick new movement
            pickMovement();
        }
    }

    public void setEventIssuer(SLGpeople eventIssuer) {
        this.eventIssuer = eventIssuer;
        // Clearing playing lets the return-to-owner action play again for a new event.
        playing = false;

        if (eventIssuer != null) {
            currentState = PetStates.tribalEvent;
        } else {
            currentState = PetStates.wandering;
        }
    }

    public void leaveWithOwner() {
        currentState = PetStates.leaveWithOwner;
        // Movement 3 only plays idle, so Update waits on the 3 to 5 s timer, not on arrival,
        // before picking again.
        petWalker.setTarget(-100f, 2);
        currentMovement = 3;
        movementTimer = Random.Range(3f, 5f);
    }

    public void setPositionAnchor(float x, bool useAnchor) {
        positionAnchor = x;
        usingAnchor = useAnchor;
    }

    void pickMovement() {
        int[] weights;
        switch (currentState) {
            case PetStates.wandering:
                // The go-home weight grows with every pick. After 10 picks it is 30, equal to each
                // idle or action weight.
                weights = new int[] { 10, 10, 10, 30, 30, 30, movementCounter * 3 };
                break;
            case PetStates.goHome:
                weights = new int[] { 0, 0, 0, 0, 0, 0, 10 };
                break;
            case PetStates.tribalEvent:
                // Six weights cover only indices 0 to 5, so a cat in an event never heads home or
                // back to the owner by chance.
                weights = new int[] { 10, 10, 10, 30, 10, 5 };
                break;
            case PetStates.leaveWithOwner:
                // Only indices 0 to 3 can be chosen while leaving, so the cat walks or idles with
                // the anchor at -100.
                weights = new int[] { 10, 30, 10, 5 };
                break;
            default:
                // Reached in the goHome and backToOwner states. With weights of 0 for indices 0 to
                // 6 in backToOwner, only movement 7 can be chosen.
                weights = new int[] { 0, 0, 0, 0, 0, 0, 0, 10 };
                break;
        }

        currentMovement = AIcontroller.selectFromWeights(weights);
        movementTimer = movementTime * Random.Range(0.8f, 1.2f);
        ++movementCounter;

        // set destination anchor
        float minDistance;
        // Anchors the cat 7 units from the issuer on its current side. For example, with the
        // issuer at x = 10 and the cat at 12, the anchor is 17.
        if (currentState == PetStates.tribalEvent) {
            float x = eventIssuer.transform.position.x;
            if (transform.position.x < x) {
                setPositionAnchor(x - 7f, true);
            } else {
                setPositionAnchor(x + 7f, true);
            }

            // If the cat is closer than 5, it is sent directly to 6 units away on its own side and
            // the rest of the pick is skipped. In the example above, the target is 16.
            if (Mathf.Abs(x - transform.position.x) < 5f) {
                x += x > transform.position.x ? -6f : 6f;
                petWalker.setTarget(x, 2);
                return;
            }

        } else if (currentState == PetStates.leaveWithOwner) {
            setPositionAnchor(-100f, true);
        } else {
            setPositionAnchor(0f, false);
        }

        // try disappear
        if (currentState == PetStates.goHome || currentState == PetStates.leaveWithOwner) {
            if (!CameraControl.isInScreen(transform.position, 5f)) {
                // Destroy takes effect at the end of the frame, so the switch below still runs
                // once.
                Destroy(gameObject);
            }
        }

        // normal
        switch (currentMovement) {
            case 0:
                // Without an anchor, the cat's own x is passed, so the walk is centered on where
                // it stands.
                minDistance = usingAnchor ? positionAnchor : transform.position.x;
                petWalker.setTarget(transform.position.x + AIcontroller.potentialWalk(transform.position.x, minDistance, 1.5f, 3.5f), 0);
                break;
            case 1:
                minDistance = usingAnchor ? positionAnchor : transform.position.x;
                petWalker.setTarget(transform.position.x + AIcontroller.potentialWalk(transform.position.x, minDistance, 2f, 4f), 1);
                break;
            case 2:
                minDistance = usingAnchor ? positionAnchor : transform.position.x;
                petWalker.setTarget(transform.position.x + AIcontroller.potentialWalk(transform.position.x, minDistance, 2.5f, 4.5f), 2);
                break;
            case 3:
                // Compares the current track's string form to idle so an idle loop already playing
                // is not restarted.
                if (sAnim.state.GetCurrent(0) == null || sAnim.state.GetCurrent(0).ToString() != "idle") {
                    sAnim.state.SetAnimation(0, "idle", true);
                }
                break;
            case 4:
                sAnim.state.SetAnimation(0, "action_01", false);
                // A fixed timer schedules the next pick after this one-shot, not after a random
                // movement time.
                movementTimer = 2.43f;
                break;
            case 5:
                sAnim.state.SetAnimation(0, "action_02", false);
                movementTimer = 8.37f;
                break;
            case 6:
                // Once goHome is set, later picks take the default weights.
                currentState = PetStates.goHome;
                Vector3 np = CameraControl.nearestOffscreenPosition(transform.position, 1f);
                petWalker.setTarget(np.x, 2);
                break;
            case 7:
                currentState = PetStates.backToOwner;
                minDistance = eventIssuer.transform.position.x;
                // Stops 0.3 units short of the owner, on the cat's side.
                minDistance += minDistance > transform.position.x ? -0.3f : 0.3f;
                petWalker.setTarget(minDistance, 1);
                // The action plays only if the walker already reports arrival during this pick,
                // and at most once per event because of playing.
                if (petWalker.isReachTarget && !playing) {
                    sAnim.state.SetAnimation(0, "action_01", false);
                    sAnim.state.AddAnimation(0, "idle", true, 0f);
                    playing = true;
                }
                break;
        }
    }

    public void onTap(GameObject go) {
        // Tapping matters only during the event. The timer set to -1 forces an immediate repick
        // under backToOwner, which can only choose movement 7.
        if (currentState == PetStates.tribalEvent) {
            currentState = PetStates.backToOwner;
            (eventIssuer.aiCtrl.getCurrentAI() as AIlostCat).tapCat.turnOn();
            movementTimer = -1f;
            SFXspeaker.play(this.gameObject, "random_cat");
        }
    }
}
