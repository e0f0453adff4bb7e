using UnityEngine;

/// <summary>
/// The fire mask on a soldier's armour: plays the animation named by the effect that hits it.
/// </summary>
public class FireManMaskAnimation : MonoBehaviour
{
    public Spine.Unity.SkeletonAnimation sAnim;

    void Awake()
    {
        if (sAnim == null)
            sAnim = GetComponent<Spine.Unity.SkeletonAnimation>();
    }

    public void effectMakeWithName(string name)
    {
        if (sAnim == null)
            return;
        sAnim.state.SetAnimation(0, name, false);
    }
}
