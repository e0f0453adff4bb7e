/*
 * Hides the child health bar on start and advances the skeleton animation itself every frame.
 */
using UnityEngine;

public class DinoLevelingTributeDino : MonoBehaviour
{
    private SkeletonFixedAnimation sAnim;

    private void Start()
    {
        sAnim = GetComponent<SkeletonFixedAnimation>();

        transform.Find("HPBar").GetComponent<HealthBar>().hide();

    }

    private void Update()
    {
        sAnim.Update(Time.deltaTime);
    }
}
