/*
 * Drives a Spine dinosaur that carries a villager into the tribe. startMoveInPeopleAnim resets it
 * off-screen left of the tribe boundary and walks it right to the drop point. It then plays a
 * random put-down followed by a random high or low waiting pose, and waits for the startDrag and
 * then endDrag triggers before returning and walking off to the left. initialize must be called
 * first, because reset uses the cached managers and skeleton.
 */
using UnityEngine;
using System.Collections;

public class Maiasaura : MonoBehaviour{
    public const float dinoWidth = 4f;
    public const float enterSpeed = 4f;
    public const float leaveSpeed = 6f;
    public const float dropPositionOffset = -2f;

    public CoroutineUtility.Trigger startDrag = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger endDrag = new CoroutineUtility.Trigger();

    private TribalManager tribalManager;
    private SLGpeopleManager slgPeopleManager;

    private SkeletonAnimation sAnim;

    private float startLocation;

    public void initialize(TribalManager tribalManager){
        this.tribalManager = tribalManager;
        slgPeopleManager = tribalManager.gameObject.GetComponent<SLGpeopleManager>();

        sAnim = GetComponent<SkeletonAnimation>();
    }

    IEnumerator moveInPeopleAnim(Villager villager){
        reset();

        // The drop point is 2 units left of the boundary's left edge, because dropPositionOffset
        // is negative.
        while(transform.position.x < tribalManager.tribalBoundary.xMin + dropPositionOffset){
            transform.position += Vector3.right * enterSpeed * Time.deltaTime;
            yield return null;
        }

        // Integer Random.Range excludes the upper bound, so action is 1 or 2, selecting
        // put_down_01 or put_down_02.
        int action = Random.Range(1, 3);
        sAnim.state.SetAnimation(0, "put_down_" + action.ToString("00"), false);
        sAnim.state.AddAnimation(0, "haha", false, 0);

        // The chosen pose suffix is reused for the bend, waiting, transition, shaking and return
        // clips, so they all match.
        string pose = Random.Range(0, 2) == 0 ? "higher" : "lower";
        sAnim.state.AddAnimation(0, "bend_" + pose, false, 0);
        sAnim.state.AddAnimation(0, "waiting_" + pose, true, 0);

        // Pauses here until startDrag fires, then plays the shaking loop until endDrag fires.
        yield return StartCoroutine(startDrag.wait());
        sAnim.state.SetAnimation(0, "transition_" + pose, false);
        sAnim.state.AddAnimation(0, "shaking_" + pose, true, 0);

        yield return StartCoroutine(endDrag.wait());
        sAnim.state.SetAnimation(0, "return_" + pose, false);
        yield return new WaitForSeconds(0.3f);

        SFXspeaker.play(gameObject, "villager_live_abandon", 0.8f);

        // The exit point is half a screen width plus 4 units left of the current position.
        float endLocation = transform.position.x - CameraControl.screenBoundary.width / 2 - 4f;
        while(transform.position.x > endLocation){
            transform.position += Vector3.left * leaveSpeed * Time.deltaTime;
            yield return null;
        }
    }

    public void startMoveInPeopleAnim(Villager villager){
        // Started by name so stopMoveInPeopleAnim can stop it by the same name.
        StartCoroutine("moveInPeopleAnim", villager);
    }

    public void stopMoveInPeopleAnim(){
        StopCoroutine("moveInPeopleAnim");

        reset();
    }

    void reset(){
        // Places the dino half a screen width plus dinoWidth left of the boundary, on the people
        // ground line, with z offset 0.01 from the people layer.
        startLocation = tribalManager.tribalBoundary.xMin - CameraControl.screenBoundary.width / 2 - dinoWidth;
        transform.position = new Vector3(startLocation, slgPeopleManager.ground, slgPeopleManager.layer + 0.01f);

        // Both triggers are reset at the start of every run and when stopped.
        startDrag.reset();
        endDrag.reset();

        // Plays enter once, then queues it again as a loop until the put-down replaces it.
        sAnim.state.SetAnimation(0, "enter", false);
        sAnim.state.AddAnimation(0, "enter", true, 0);
    }
}
