/*
 * Handles a draggable currency token in the gachapon scene. initialize picks the sprite pair for
 * the type and hides the glow. A press fades the glow in, and the coin then follows the mouse each
 * frame. On release over the totem's Glow trigger it turns on the parent animation's insertCoin
 * and destroys itself; otherwise it slides back to originPoint while the glow fades out. The
 * trigger callbacks keep onTotem in step with the overlap and light the totem's own glow.
 * Coroutines are started and stopped by name so a running one can be cancelled before the next
 * begins.
 */
using UnityEngine;
using System.Collections;

public class GachaponCoin : MonoBehaviour
{
    private GachaponAnimation gachaAnim;
    private Transform glow;
    public Sprite coin;
    public Sprite coinGlow;
    public Sprite soulgem;
    public Sprite soulgemGlow;
    public Sprite SummonPoint;
    public Sprite SummonPointGlow;
    public Sprite friendPoint;
    public Sprite friendPointGlow;
    public float glowSpeed = 3.0f;

    private bool mousePressing;
    private bool onTotem;

    private Vector3 originPoint;    // For back to origin point animation

    /// <summary>
    /// Type 1 is coin, 2 is soul gem and 3 is summon point; any other value, 0 included, gets the
    /// friend point sprites. Needs a parent with GachaponAnimation and a child named Glow.
    /// </summary>
    public void initialize(int type, Vector3 originPoint)
    {
        gachaAnim = transform.parent.GetComponent<GachaponAnimation>();
        glow = transform.Find("Glow");

        this.originPoint = originPoint;

        switch (type)
        {
            case 1:
                GetComponent<SpriteRenderer>().sprite = coin;
                glow.GetComponent<SpriteRenderer>().sprite = coinGlow;
                break;
            case 2:
                GetComponent<SpriteRenderer>().sprite = soulgem;
                glow.GetComponent<SpriteRenderer>().sprite = soulgemGlow;
                break;
            case 3:
                GetComponent<SpriteRenderer>().sprite = SummonPoint;
                glow.GetComponent<SpriteRenderer>().sprite = SummonPointGlow;
                break;
            default:
                GetComponent<SpriteRenderer>().sprite = friendPoint;
                glow.GetComponent<SpriteRenderer>().sprite = friendPointGlow;
                break;
        }

        mousePressing = false;
        onTotem = false;
        glow.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
    }

    // Update is called once per frame
    void Update()
    {
        // glow is set only in initialize, so a coin that was never initialized ignores the mouse.
        if (glow == null)
        {
            return;
        }

        if (mousePressing)
        {
            if (Input.GetMouseButtonUp(0))
            {
                StopCoroutine("startGlow");
                StopCoroutine("endGlow");
                if (onTotem)
                {
                    gachaAnim.insertCoin.turnOn();
                    // A coin dropped on the totem is consumed rather than sent back.
                    Destroy(gameObject, 0.01f);
                }
                else
                {
                    mousePressing = false;
                    // Back to origin point
                    StartCoroutine("startGoBack");
                    StartCoroutine("endGlow");
                }
            }
            else
            {
                // Maps the mouse into world space at the coin's own z so its depth does not change
                // while dragged.
                transform.position = CameraControl.convertMousePositionToWorld(Input.mousePosition, transform.position.z);
            }
        }
    }

    /// <summary>
    /// Stopping all three before the fade-in cancels a return slide or fade-out that is still
    /// running, so a grabbed coin is not pulled away.
    /// </summary>
    void OnMouseDown()
    {
        mousePressing = true;
        StopCoroutine("startGlow");
        StopCoroutine("endGlow");
        StopCoroutine("startGoBack");
        StartCoroutine("startGlow");
    }

    IEnumerator startGlow()
    {
        Color curColor = glow.GetComponent<SpriteRenderer>().color;
        float colorA = curColor.a;

        // The loop tests the renderer's alpha rather than the local value, so it ends once alpha
        // reaches 1; at glowSpeed 3 a fade from zero takes about a third of a second.
        while (glow.GetComponent<SpriteRenderer>().color.a < 1)
        {
            colorA += glowSpeed * Time.deltaTime;
            if (colorA > 1)
            {
                colorA = 1;
            }
            glow.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, colorA);

            yield return null;
        }
    }

    IEnumerator endGlow()
    {
        Color curColor = glow.GetComponent<SpriteRenderer>().color;
        float colorA = curColor.a;

        while (glow.GetComponent<SpriteRenderer>().color.a > 0)
        {
            colorA -= glowSpeed * Time.deltaTime;
            if (colorA < 0)
            {
                colorA = 0;
            }
            glow.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, colorA);

            yield return null;
        }
    }

    IEnumerator startGoBack()
    {
        yield return StartCoroutine(AnimationManager.smoothMove(transform, originPoint, Vector3.one, 0.3f, 0.8f));
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only a collider named Glow counts as the totem, and the totem lights only if its Glow
        // child carries TotemGlow.
        if (other.name == "Glow")
        {
            onTotem = true;
            TotemGlow totemGlow = gachaAnim.totem.transform.Find("Glow").GetComponent<TotemGlow>();
            if (totemGlow != null)
            {
                totemGlow.startGlow();
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.name == "Glow")
        {
            onTotem = false;
            TotemGlow totemGlow = gachaAnim.totem.transform.Find("Glow").GetComponent<TotemGlow>();
            if (totemGlow != null)
            {
                totemGlow.endGlow();
            }
        }
    }
}
