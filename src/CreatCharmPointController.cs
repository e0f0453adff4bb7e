using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Throws charm and anger point pickups out of a house or battle item; each is worth
/// oneCharmPointGetPoint or oneAngryPointGetPoint. items keeps the pickups still lying about.
/// </summary>
public class CreatCharmPointController : MonoBehaviour
{
    public enum DirectionType
    {
        Forth,
        Center,
        Back,
    }

    public Transform charmPointPrefab;
    public Transform angerPointPrefab;

    public int oneCharmPointGetPoint = 1;
    public int oneAngryPointGetPoint = 1;

    /// <summary>
    /// Launch speed range; the direction adds its own sideways speed.
    /// </summary>
    public Vector2 eruptSpeedMin = new Vector2(0.5f, 4f);
    public Vector2 eruptSpeedMax = new Vector2(2f, 6f);

    public List<Transform> items = new List<Transform>();

    DirectionType direction = DirectionType.Forth;

    public void setEruptDirction(DirectionType direction)
    {
        this.direction = direction;
    }

    public void eruptCharmPoint(int count)
    {
        eruptPoint(2, count);
    }

    public void eruptAngeryPoint(int count)
    {
        eruptPoint(1, count);
    }

    /// <summary>
    /// Throws count pickups: type 1 anger points (red balls), any other type charm points.
    /// </summary>
    public void eruptPoint(int type, int count)
    {
        items.RemoveAll(t => t == null);

        Transform prefab = type == 1 ? angerPointPrefab : charmPointPrefab;
        if (prefab == null)
        {
            prefab = Resources.Load<Transform>(type == 1 ? "PVP/AngryPoint" : "PVP/CharmPoint");
        }
        if (prefab == null)
            return;

        for (int i = 0; i < count; i++)
        {
            Transform item = Instantiate(prefab, transform.position, Quaternion.identity) as Transform;
            PVPCharmButton button = item.GetComponent<PVPCharmButton>();
            if (button != null)
            {
                button.pointNumber = type == 1 ? oneAngryPointGetPoint : oneCharmPointGetPoint;
            }
            Rigidbody2D body = item.GetComponent<Rigidbody2D>();
            if (body != null)
            {
                body.velocity = eruptVelocity();
            }
            items.Add(item);
        }
    }

    Vector2 eruptVelocity()
    {
        float x = Random.Range(eruptSpeedMin.x, eruptSpeedMax.x);
        float y = Random.Range(eruptSpeedMin.y, eruptSpeedMax.y);
        switch (direction)
        {
            case DirectionType.Forth:
                return new Vector2(x, y);
            case DirectionType.Back:
                return new Vector2(-x, y);
            default:
                return new Vector2(Random.Range(-x, x) * 0.5f, y);
        }
    }
}
