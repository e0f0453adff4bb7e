using UnityEngine;

/// <summary>
/// The sign-carrying man who strolls through the village: walks to a random spot within the
/// village, stands a while, and walks on.
/// </summary>
public class Sandwichman : MonoBehaviour
{
    const float walkSpeed = 0.8f;

    SkeletonAnimation sAnim;
    TribalManager tribalManager;
    float targetX;
    float idleTimer;

    public void initialize()
    {
        sAnim = GetComponentInChildren<SkeletonAnimation>();
        tribalManager = GameObject.Find("Managers").GetComponent<TribalManager>();
        targetX = transform.position.x;
        idleTimer = 0f;
    }

    void Update()
    {
        if (tribalManager == null)
            return;

        float x = transform.position.x;
        if (x == targetX)
        {
            if ((idleTimer -= Time.deltaTime) > 0f)
                return;
            // Next stop anywhere in the village, after a stand of 3 to 6 seconds there.
            targetX = Random.Range(tribalManager.tribalBoundary.xMin, tribalManager.tribalBoundary.xMax);
            idleTimer = Random.Range(3f, 6f);
            setAnimation("walk");
            Vector3 scale = transform.localScale;
            scale.x = Mathf.Abs(scale.x) * (targetX < x ? -1f : 1f);
            transform.localScale = scale;
            return;
        }

        float step = walkSpeed * Time.deltaTime;
        if (Mathf.Abs(targetX - x) <= step)
        {
            x = targetX;
            setAnimation("idle");
        }
        else
        {
            x += Mathf.Sign(targetX - x) * step;
        }
        transform.position = new Vector3(x, transform.position.y, transform.position.z);
    }

    void setAnimation(string name)
    {
        if (sAnim != null)
            sAnim.state.SetAnimation(0, name, true);
    }
}
