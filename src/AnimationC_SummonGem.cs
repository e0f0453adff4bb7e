/*
 * Plays a summon gem's Spine clips in one of three modes chosen by setSummonGemType. Modes 1 and 2
 * add a Rigidbody2D with gravity; in mode 2 the gem removes its body and plays an explode clip
 * once its vertical velocity goes negative. The object is destroyed when the explode clip ends.
 * The Spine events "explode" and "next" stop the physics or call the UI delegate.
 */
using UnityEngine;

public class AnimationC_SummonGem : MonoBehaviour
{
	public VoidDelegate uiNextDelegate;


    private SkeletonAnimation sAnim;

	/// <summary>
	/// Mode 1 plays pvp then idle, mode 2 plays pvp_loop, mode 3 plays ui then idle with a sound;
	/// other values set no clip.
	/// </summary>
	private int summonGemType;
	private Rigidbody2D summonGemRigidbody;

    void Awake()
    {
        sAnim = GetComponent<SkeletonAnimation>();
    }

    void Start()
    {
        sAnim.state.Event += onSpineEvent;
        sAnim.state.End += onSpineEnd;

    }
    
    void Update()
    {
		if (summonGemType == 2 && summonGemRigidbody!=null) {
			if (summonGemRigidbody.velocity.y < 0) {
				summonGemRigidbody = gameObject.GetComponent<Rigidbody2D>();
				summonGemRigidbody.velocity = new Vector3();
				summonGemRigidbody.gravityScale = 0;
				// After Destroy takes effect the field compares equal to null in Unity, so this
				// block stops running.
				Destroy (summonGemRigidbody);
				// Asks any component on the object with playSFX to play sound 1; nothing fails if
				// no component has it.
				SendMessage ("playSFX", 1, SendMessageOptions.DontRequireReceiver);
				sAnim.state.SetAnimation(0, "pvp_explode", false);
			}
		}
    }

	public void setSummonGemType(int type)
	{
		summonGemType = type;
		if (type == 1) {
			sAnim.state.SetAnimation (0, "pvp", false);
			sAnim.state.AddAnimation (0, "idle", false,0);
			summonGemRigidbody = gameObject.AddComponent<Rigidbody2D> ();
			summonGemRigidbody.gravityScale = 0.8f;
		} else if (type == 2) {
			sAnim.state.SetAnimation (0, "pvp_loop", false);
			summonGemRigidbody = gameObject.AddComponent<Rigidbody2D> ();
			summonGemRigidbody.gravityScale = 0.8f;
		} else if (type == 3) {
			SendMessage ("playSFX", 0, SendMessageOptions.DontRequireReceiver);
			sAnim.state.SetAnimation (0, "ui", false);
			sAnim.state.AddAnimation (0, "idle", false,0);
		}
	}

	public void onSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
		// Matches the event by its text containing "explode" and removes the body the same way
		// Update does.
		if (e.ToString().Contains("explode") && summonGemRigidbody != null) {
			summonGemRigidbody = gameObject.GetComponent<Rigidbody2D>();
			summonGemRigidbody.velocity = new Vector3();
			summonGemRigidbody.gravityScale = 0;
			Destroy(summonGemRigidbody);
		}
		// "next" events go to the UI delegate only when one has been assigned.
		if (e.ToString ().Contains ("next") && uiNextDelegate != null) {
			uiNextDelegate (gameObject);
		}
    }
    public void onSpineEnd(Spine.AnimationState state, int trackIndex)
    {
        // Destroys the gem only once the state's text shows pvp_explode.
        if (state.ToString().Contains("pvp_explode"))
        {
            Destroy(gameObject);
        }
    }
}
