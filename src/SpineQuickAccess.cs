/*
 * Starts a looping animation on track 0 of anim unless the current entry there already matches
 * that name, so repeated calls do not restart it.
 */
using UnityEngine;

public class SpineQuickAccess : MonoBehaviour
{
    public SkeletonAnimation anim;

    private void setLoopedAnimation(string animation)
    {
        if(anim != null && (anim.state.GetCurrent(0) == null || anim.state.GetCurrent(0).ToString() != animation))
        {
            anim.state.SetAnimation(0, animation, true);
        }
    }
}
