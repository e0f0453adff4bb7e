using UnityEngine;

/// <summary>
/// A villager of the defending village in a battle: stands by its house until the attack
/// frightens it, then flees to the totem.
/// </summary>
public class EnemyPeople : MonoBehaviour
{
    public DelegateList<VoidDelegate> onDestroyDelegateList = new DelegateList<VoidDelegate>();

    /// <summary>
    /// Flight speed in units per second.
    /// </summary>
    public float escapeSpeed = 3f;

    Villager villager;
    MoveController_Soldier mover;
    bool scared;
    float shelterX;

    /// <summary>
    /// Places the villager beside home and keeps where it would flee to: the totem, or far left
    /// of home when there is none.
    /// </summary>
    public void init(Tower home, Tower totem)
    {
        villager = GetComponent<Villager>();
        mover = GetComponent<MoveController_Soldier>();

        Vector3 pos = home.transform.position;
        pos.x += Random.Range(-1f, 1f);
        transform.position = pos;
        shelterX = totem != null ? totem.transform.position.x : pos.x - 20f;

        peopleIdle();
    }

    public void peopleIdle()
    {
        scared = false;
        playAnimation("idle_village");
    }

    public void peopleScared()
    {
        scared = true;
        playAnimation("escape");
    }

    void Update()
    {
        if (!scared)
            return;

        Vector3 pos = transform.position;
        if (mover != null)
        {
            mover.setMoveSpeed(escapeSpeed);
            mover.moveToPostion(new Vector3(shelterX, pos.y, pos.z));
        }
        else
        {
            pos.x = Mathf.MoveTowards(pos.x, shelterX, escapeSpeed * Time.deltaTime);
            transform.position = pos;
        }

        if (Mathf.Approximately(transform.position.x, shelterX))
        {
            peopleIdle();
        }
    }

    void playAnimation(string animationName)
    {
        if (villager != null && villager.sAnim != null)
        {
            villager.sAnim.state.SetAnimation(0, animationName, true);
        }
    }

    void OnDestroy()
    {
        foreach (VoidDelegate d in onDestroyDelegateList.ToArray())
        {
            d(gameObject);
        }
    }
}
