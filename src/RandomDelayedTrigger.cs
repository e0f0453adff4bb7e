/*
 * Fires an animator trigger after a random delay each time its state is entered: OnStateEnter
 * draws timeLeft between min and max seconds and OnStateUpdate counts it down.
 */
using UnityEngine;

public class RandomDelayedTrigger : StateMachineBehaviour
{
    public string triggerName;
    public float min;
    public float max;

    private float timeLeft; 

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        timeLeft = Random.Range(min, max);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        timeLeft -= Time.deltaTime;

        // Once below zero, the trigger is set again on every later update while the state lasts.
        if (timeLeft < 0)
        {
            animator.SetTrigger(triggerName);
        }
    }
}
