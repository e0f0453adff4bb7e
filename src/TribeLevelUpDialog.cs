/*
 * Plays the tribe level-up celebration. open refills every dino's stamina and places the dialog
 * just ahead of the main camera. It turns on a full-screen filter whose listener takes every kind
 * of touch event. It then plays a timed sequence: bounce and sound, arrows, glow growth and spin,
 * the level number, and the scroll adder's unlock list animation. After that it waits for the
 * Confirm trigger, hides, and resets the arrows, spin and glow scale so the next open starts from
 * the same state. Update keeps the dialog on the camera while it is visible.
 */
using UnityEngine;
using System.Collections;

public class TribeLevelUpDialog : UIDialog
{
	// My components
	private DatabaseManager 	dbManager;
	public LevelUpDialogScrollAdder  scrollAdder;
	private ImageFloatText		level;
	private Transform			glow;
	public BoxCollider2D        filter;
    private Animator            arrows;
    /// <summary>
    /// Cached hashes for the animator's reset and go triggers, filled once in initialize.
    /// </summary>
    private int                 arrowResetHash;
    private int                 arrowGoHash;

	// Flag
	public CoroutineUtility.Trigger confirm = new CoroutineUtility.Trigger();

	public override void initialize ()
	{
		// My components
		dbManager					= DatabaseManager.getRuntime ();
        scrollAdder.initializingAdder ();
        level                       = transform.Find ("LevelLabel").GetComponent<ImageFloatText> ();
        level.init(0, "PVP/Textures/number_white");
        glow                        = transform.Find ("LVupGlow");
        arrows                      = transform.Find ("LevelUpArrow").GetComponent<Animator> ();
        arrowResetHash              = Animator.StringToHash ("reset");
        arrowGoHash                 = Animator.StringToHash ("go");

        // String
        transform.Find ("Confirm/Label").GetComponent<TextMeshEx> ().setText (dbManager.localeString ("dialogs", "confirm"));

		// Listner
        UIEventListener listener         = transform.Find ("Confirm").GetComponent<UIEventListener> ();
		listener.OnTapDelegateList      += confirm.turnOn;
		listener.OnPressEndDelegateList += confirm.turnOn;

        listener                         = filter.GetComponent<UIEventListener>();
        // Registers the UIEventListener block handlers for every event kind on the filter
        // collider.
        listener.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
        listener.OnPressStartDelegateList += UIEventListener.blockPressStartEvent;
        listener.OnDragStartDelegateList += UIEventListener.blockDragEvent;
        listener.OnTapDelegateList       += UIEventListener.blockTapEvent;
        listener.OnPressEndDelegateList  += UIEventListener.blockPressEndEvent;
        listener.OnDeepPressDelegateList += UIEventListener.blockDeepPressEvent;

		// Initial State
		hide ();
	}

    private void Update()
    {
        if (!isHiding ())
        {
            trackCamera ();
        }
    }

    private void trackCamera()
    {
        Vector3 newPosition = Camera.main.transform.position;
        // Same x and y as the camera, one unit further along z.
        newPosition.z = newPosition.z + 1;
        transform.position = newPosition;
    }

	public IEnumerator open()
	{

#region // Refill stamina for all dinos
        foreach (DinoDynamicInfoObject dio in dbManager.tribeInfo.dinos) {
            // Stamina goes to the maximum, and the healing timer restarts from now.
            dio.staminaBase         = dbManager.dinoMaxStamina;
            dio.startHealingTime    = DatabaseManager.now;
        }
#endregion

        trackCamera ();
        filter.gameObject.SetActive (true);
        // The filter is stretched to the whole screen while the dialog is open.
        UIEventListener.setToFullScreen (filter);

        scrollAdder.updateInfo ();

        show ();
		gameObject.AddComponent<BouncyEffect> ().begin (0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
		SFXspeaker.play (gameObject, "levelup", 0.3f);

        arrows.SetTrigger(arrowGoHash);

		yield return new WaitForSeconds (0.2f);

		StartCoroutine( AnimationManager.smoothMove(glow, glow.localPosition, Vector3.one, 0.6f, 0.8f));
		// The spin component is kept in sp so it can be destroyed once the player confirms.
		SpinEffect sp = glow.gameObject.AddComponent<SpinEffect>().begin (-1f, -75);

		yield return new WaitForSeconds (0.6f);

		// Moves the label from the parked spot set in hide (z 50) into view.
		level.transform.localPosition = new Vector3 (0, 2.5f, -0.3f);
		level.setTextInt (dbManager.tribeInfo.tribalLevel, Element.none, enumElementRelation.None);

		yield return new WaitForSeconds (0.3f);

        yield return StartCoroutine (scrollAdder.showUnlockListAnim ());

		// Cleared before waiting, so a tap made during the animations does not skip the wait.
		confirm.reset ();
		while (true) {
			if (confirm.isOn ()) {
				break;
			}
			yield return null;
		}

		hide ();
        arrows.SetTrigger(arrowResetHash);
        Destroy (sp);
		// Puts the glow back to 0.5 scale, since smoothMove grew it toward Vector3.one.
		glow.localScale = new Vector3 (0.5f, 0.5f, 1f);
	}

	public override void hide ()
	{
		// Parks the label at z 50 until open moves it back to y 2.5, z -0.3.
		level.transform.localPosition = new Vector3 (0, 2.1f, 50f);
        filter.gameObject.SetActive (false);
		base.hide ();
	}
}
