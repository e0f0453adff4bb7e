/*
 * Sets the village gate to open or closed and plays a one-time break-in: the door slides sideways,
 * pieces fly off, smoke appears and an explosion animation runs. initialize must run first. It
 * looks up the child objects, hides every effect and hooks the explosion's end event, which
 * destroys the explosion object once it finishes.
 */
using UnityEngine;
using System.Collections;
using Spine;

public class Frontgate : MonoBehaviour {

    private Transform door;
    private float doorOpenY = 2.24f;
    private float doorCloseY = 0.11f;
    private float doorForegroundZ = -30.0f;

    private Transform doorSmoke;
    private Transform breakPiece;
    private Transform foreground;
    private Transform doorExplosion;
    private Transform backgroundPiece;
    private Transform foregroundPiece;

    private SkeletonAnimation explosionAnimation;

    public bool isBreakIn;

    // Use this for initialization
    public void initialize(bool isOpen = true) {
        door = transform.FindChild("Door");
        doorSmoke = transform.FindChild("door_smoke");
        breakPiece = transform.FindChild("BreakPiece");
        foreground = transform.FindChild("Foreground");
        doorExplosion = transform.FindChild("DoorExplosion");
        backgroundPiece = transform.FindChild("BackgroundPiece");
        foregroundPiece = transform.FindChild("ForegroundPiece");

        explosionAnimation = doorExplosion.GetComponent<SkeletonAnimation>();
        explosionAnimation.state.End += onSpineEndEvent;

        float topBottom = isOpen ? doorOpenY : doorCloseY;
        // A closed gate moves the foreground to z -30 and its foreground piece 0.1 lower, to z
        // -30.1.
        if (!isOpen)
        {
            foreground.localPosition = new Vector3(foreground.localPosition.x, foreground.localPosition.y, doorForegroundZ);
            foregroundPiece.localPosition = new Vector3(foregroundPiece.localPosition.x, foregroundPiece.localPosition.y, doorForegroundZ - 0.1f);
        }
        door.localPosition = new Vector3(door.localPosition.x, topBottom, door.localPosition.z);
        // The explosion sits 0.1 further along z than the door.
        doorExplosion.localPosition = new Vector3(doorExplosion.localPosition.x, doorExplosion.localPosition.y, door.localPosition.z + 0.1f);

        doorSmoke.gameObject.SetActive(false);
        breakPiece.gameObject.SetActive(false);
        doorExplosion.gameObject.SetActive(false);
        backgroundPiece.gameObject.SetActive(false);
        foregroundPiece.gameObject.SetActive(false);
    }

    public bool test = false;
    // Update is called once per frame
    void Update()
    {
        // Setting test from the inspector triggers one break-in and then clears itself.
        if (test)
        {
            startBreakIn();
            test = false;
        }
    }

    public void onSpineEndEvent(AnimationState state, int trackIndex)
    {
        Destroy(doorExplosion.gameObject);
    }

    public void startBreakIn()
    {
        // Only the first call acts; isBreakIn stays true afterwards.
        if (isBreakIn)
        {
            return;
        }
        isBreakIn = true;

        // Slides the door to local x -0.22 over 0.05 seconds; iTween then calls moveEnd on this
        // object by name, which is how that private method is reached.
        Hashtable doorParams = iTween.Hash(
            "x", -0.22f, "easeType", "easeInQuad", "loopType", "none", "delay", 0f, "time", 0.05f, "islocal", true,
            "oncomplete", "moveEnd", "oncompletetarget", gameObject);
        iTween.MoveTo(door.gameObject, doorParams);
        breakPiece.gameObject.SetActive(true);
        doorExplosion.gameObject.SetActive(true);
        // Any component on this object that has playSFX receives 0; a receiver is not required.
        SendMessage("playSFX", 0, SendMessageOptions.DontRequireReceiver);
    }

    private void moveEnd()
    {
        // Swaps the door for the break pieces, smoke and explosion; the explosion plays once
        // without looping, so its end event fires and removes it.
        door.gameObject.SetActive(false);

        BreakPieceEffectController bp = breakPiece.GetComponent<BreakPieceEffectController>();
        bp.initialize();
        bp.breakPiece();

        doorSmoke.gameObject.SetActive(true);
        explosionAnimation.state.SetAnimation(0, "door_explosion", false);
    }
}
