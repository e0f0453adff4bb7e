using UnityEngine;

/// <summary>
/// Walks a pet along x to a target in one of its walking styles (animation and speed), facing
/// the way it goes, and idles on arrival.
/// </summary>
public class PetWalker : MonoBehaviour
{
    public float targetX;
    public bool isReachTarget = true;

    SkeletonAnimation sAnim;
    WalkParameter[] walkParameters;
    int walkingStyle;

    /// <summary>
    /// The styles are indexed by setTarget's style: with (walk, run), 0 walks and 1 runs.
    /// </summary>
    public void initialize(SkeletonAnimation sAnim, params WalkParameter[] walkParameters)
    {
        this.sAnim = sAnim;
        this.walkParameters = walkParameters;
        targetX = transform.position.x;
        isReachTarget = true;
    }

    public void setTarget(float targetX, int walkingStyle)
    {
        this.targetX = targetX;
        this.walkingStyle = Mathf.Clamp(walkingStyle, 0, walkParameters.Length - 1);
        isReachTarget = targetX == transform.position.x;
    }

    public void stop()
    {
        targetX = transform.position.x;
        isReachTarget = true;
    }

    void Update()
    {
        if (sAnim == null || isReachTarget)
            return;

        WalkParameter style = walkParameters[walkingStyle];
        if (sAnim.state.GetCurrent(0) == null || sAnim.state.GetCurrent(0).ToString() != style.animationName)
        {
            sAnim.state.SetAnimation(0, style.animationName, true);
        }

        float step = style.speed * Time.deltaTime;
        float deltaX = targetX - transform.position.x;

        // The skeleton faces the way the pet walks.
        Vector3 scale = sAnim.transform.localScale;
        scale.x = Mathf.Abs(scale.x) * (deltaX < 0f ? -1f : 1f);
        sAnim.transform.localScale = scale;

        if (Mathf.Abs(deltaX) <= step)
        {
            transform.position = new Vector3(targetX, transform.position.y, transform.position.z);
            isReachTarget = true;
            sAnim.state.SetAnimation(0, "idle", true);
        }
        else
        {
            transform.position += Mathf.Sign(deltaX) * step * Vector3.right;
        }
    }
}
