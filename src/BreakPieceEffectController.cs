using System.Collections;
using UnityEngine;

/// <summary>
/// The pieces of a broken gate: breakPiece throws each child piece out and lets it fall, and
/// removes them after lifeTime seconds.
/// </summary>
public class BreakPieceEffectController : MonoBehaviour
{
    public Vector2 speedMin = new Vector2(-3f, 2f);
    public Vector2 speedMax = new Vector2(3f, 6f);
    public float spinMax = 360f;
    public float lifeTime = 2f;

    Rigidbody2D[] pieces = new Rigidbody2D[0];

    public void initialize()
    {
        pieces = GetComponentsInChildren<Rigidbody2D>();
    }

    public void breakPiece()
    {
        foreach (Rigidbody2D piece in pieces)
        {
            piece.gravityScale = 1f;
            piece.velocity = new Vector2(Random.Range(speedMin.x, speedMax.x), Random.Range(speedMin.y, speedMax.y));
            piece.angularVelocity = Random.Range(-spinMax, spinMax);
        }
        StartCoroutine(removeLater());
    }

    IEnumerator removeLater()
    {
        yield return new WaitForSeconds(lifeTime);
        Destroy(gameObject);
    }
}
