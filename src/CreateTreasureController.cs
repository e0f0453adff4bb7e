using UnityEngine;

/// <summary>
/// Under the totem: when the totem falls (the "eruptTreasure" message), throws out one chest for
/// each reward the win gives.
/// </summary>
public class CreateTreasureController : MonoBehaviour
{
    public int treasureNum;
    public Transform treasurePrefab;
    public Vector2 eruptSpeedMin = new Vector2(-1.5f, 5f);
    public Vector2 eruptSpeedMax = new Vector2(1.5f, 7f);

    public void eruptTreasure()
    {
        if (treasurePrefab == null)
            return;

        for (int i = 0; i < treasureNum; i++)
        {
            Transform chest = Instantiate(treasurePrefab, transform.position, Quaternion.identity) as Transform;
            Rigidbody2D body = chest.GetComponent<Rigidbody2D>();
            if (body != null)
            {
                body.velocity = new Vector2(Random.Range(eruptSpeedMin.x, eruptSpeedMax.x), Random.Range(eruptSpeedMin.y, eruptSpeedMax.y));
            }
        }
        // Thrown once.
        treasureNum = 0;
    }
}
