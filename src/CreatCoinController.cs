using UnityEngine;

/// <summary>
/// Throws the loot of a destroyed house into the air: coins, wood or stone pieces, one piece per
/// amountPerPiece of the amount and at most maxPieces.
/// </summary>
public class CreatCoinController : MonoBehaviour
{
    public Transform coinPrefab;
    public Transform woodPrefab;
    public Transform stonePrefab;

    public int amountPerPiece = 10;
    public int maxPieces = 10;
    public Vector2 eruptSpeedMin = new Vector2(-2f, 4f);
    public Vector2 eruptSpeedMax = new Vector2(2f, 7f);

    public void targetEruptCoin(int amount)
    {
        erupt(coinPrefab, amount);
    }

    public void targetEruptWood(int amount)
    {
        erupt(woodPrefab, amount);
    }

    public void targetEruptStone(int amount)
    {
        erupt(stonePrefab, amount);
    }

    void erupt(Transform prefab, int amount)
    {
        if (prefab == null || amount <= 0)
            return;

        // Any amount shows at least one piece; 25 coins at 10 a piece show three.
        int pieces = Mathf.Clamp(Mathf.CeilToInt((float)amount / amountPerPiece), 1, maxPieces);
        for (int i = 0; i < pieces; i++)
        {
            Transform piece = Instantiate(prefab, transform.position, Quaternion.identity) as Transform;
            Rigidbody2D body = piece.GetComponent<Rigidbody2D>();
            if (body != null)
            {
                body.velocity = new Vector2(Random.Range(eruptSpeedMin.x, eruptSpeedMax.x), Random.Range(eruptSpeedMin.y, eruptSpeedMax.y));
            }
        }
    }
}
