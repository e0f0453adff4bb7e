using UnityEngine;

/* Announcement:
 * For some platform, you have to set the animator component in the GameObject which uses this StateMachineBehaviour
 * to non-deterministic mode. (Need to recorded)
 * */
public class RamdomSelectedParameter : StateMachineBehaviour
{
    public string integerName;
    public int min;
    public int max;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Integer Random.Range never returns max, so the value lies in min to max - 1.
        animator.SetInteger(integerName, Random.Range(min, max));
    }
}
