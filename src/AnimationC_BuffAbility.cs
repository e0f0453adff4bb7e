using UnityEngine;

public class AnimationC_BuffAbility : MonoBehaviour
{
    private Animator animator;

	public bool loopAbility;

	public DelegateList<VoidDelegate> overDelegate = new DelegateList<VoidDelegate> ();



    private void Start()
    {
        animator = GetComponent<Animator>();
    }

    private void Update()
    {

    }

	private void OnDestroy()
	{
		// Each listener receives this object as it is destroyed, so anything waiting on the
		// ability's end is told even when the object is destroyed from outside.
		if (overDelegate.Count != 0) {
			foreach(VoidDelegate vo in overDelegate)
			{
				vo (gameObject);
			}
		}
	}

	#region 動畫事件
	public void setLoopTime(float time)
	{

	}

	/// <summary>
	/// Starts the step start.
	/// In timeline - Add an Animation Event when the animation starts.
	/// </summary>
    public void startStepEnd()
    {
        
    }
    
	/// <summary>
	/// Ends the step end.
	/// In timeline - Add an Animation Event when the animation ends.
	/// </summary>
    public void endStepEnd()
    {
        // Called from the timeline at the last frame, so the ability object lives exactly as long
        // as its animation.
        Destroy(gameObject);
    }
    
	/// <summary>
	/// Loops the step end.
	/// In timeline - Add an Animation Event at the last frame of the loop animation.
	/// </summary>
    public void loopSetpEnd()
    {
		if (!loopAbility) {
			// A non-looping ability leaves its loop at the first loop end; a looping one keeps
			// going until hitTarget or stopLoop sets the same flag.
			animator.SetBool ("LoopOver",true);
		}
    }

	/// <summary>
	/// Hits the target.
	/// In timeline - Add an Event on the frame when the ability hits the target.
	/// </summary>
	public void hitTarget()
	{
		animator.SetBool ("LoopOver",true);
	}

	public void stopLoop()
	{
		animator.SetBool ("LoopOver",true);
	}
	#endregion
}
