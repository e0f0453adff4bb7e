/*
 * Plays a start clip and then a looping clip on a Spine skeleton while bobbing the object up and
 * down. After three seconds it sets the end clip, and it destroys the object when that clip's end
 * event arrives.
 */
using UnityEngine;
using System;

public class AnimationC_GhostFire : MonoBehaviour {

	private SkeletonAnimation sAnim;

	private float time;

	private bool ending;

	void Awake()
	{
        sAnim = GetComponent<SkeletonAnimation>();
	

    }

	void Start() {

		int ran = UnityEngine.Random.Range(1, 5);
		sAnim.state.SetAnimation(0, "start", false);
		// The integer Range excludes its upper bound, so the loop is queued with a delay of 0.01
		// to 0.04 seconds.
		sAnim.state.AddAnimation(0, "loop", true,ran*0.01f);
		sAnim.state.Event += onSpineEvent;
		sAnim.state.End += onSpineEndEvent;
		sAnim.state.Start += onSpineStartEvent;

		
	}

    void Update()
    {
		time+=UnityEngine.Time.deltaTime;	
		transform.position += new Vector3(0,Mathf.Sin((time/2)*UnityEngine.Mathf.PI)*0.01f,0);

		if (time >= 3 && !ending)
		{
			// The flag makes the end clip start only once.
			ending = true;
			sAnim.state.SetAnimation(0, "end", false);

		}

    }
	public virtual void onSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
	}
	public  virtual void onSpineEndEvent(Spine.AnimationState state, int trackIndex)
	{
		
		if (state.ToString() == "end")
		{
			Destroy(gameObject);
		}
		
	}
	public virtual void onSpineStartEvent(Spine.AnimationState state, int trackIndex)
	{
	}
}
