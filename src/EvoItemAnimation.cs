/*
 * Animates one relic icon for the evolution cutscene. The icon pops in on a ring around its
 * parent, rolls a quarter turn into depth, then spirals ever faster around the vertical axis while
 * its blinker flashes. moveToPosition turns an angle and radius into a position on the plane
 * picked by axis, and scaleZ fakes depth by resizing the icon. blinker is public so other code can
 * read its alpha.
 */
using UnityEngine;

using System.Collections;

public class EvoItemAnimation : MonoBehaviour {
    private const float defaultRadius = 2.4f;

    private DatabaseManager dbManager;

    private Transform icon;
    private SkeletonAnimation spark;
    public SpriteRenderer blinker;

    private Transform effectPrefab;

    private float angle;

    public void initialize() {
        dbManager = DatabaseManager.getRuntime();
        
        icon = transform.Find("Icon");
        spark = transform.Find("Spark").GetComponent<SkeletonAnimation>();
        spark.GetComponent<Renderer>().enabled = false;
        blinker = transform.Find("Icon/Blinker").GetComponent<SpriteRenderer>();
        effectPrefab = Resources.Load<Transform>("Animations/DinoEvoluting/hitEffect1Base");
    }

    public void begin(DatabaseManager.ItemType itemType, float startAngle) {
        icon.GetComponent<SpriteRenderer>().sprite = dbManager.getItemIcon((int)itemType);

        angle = startAngle;
        StartCoroutine("update");
    }

    private IEnumerator update() {
        icon.localScale = new Vector3(0.1f, 0.1f, 1.0f);
        moveToPosition(angle, defaultRadius, Vector3.forward);
        spark.transform.localPosition = icon.localPosition + Vector3.back * 0.05f;
        Instantiate(effectPrefab, icon.position, Quaternion.identity);

        StartCoroutine(AnimationManager.smoothMove(icon, icon.transform.localPosition, new Vector3(2.0f, 2.0f, 1.0f), 0.90f, 0.8f));
        yield return new WaitForSeconds(0.15f);
        spark.GetComponent<Renderer>().enabled = true;
        spark.state.SetAnimation(0, "growitem_appear", false);
        yield return new WaitForSeconds(0.6f);
        spark.GetComponent<Renderer>().enabled = false;
        yield return new WaitForSeconds(0.55f);

        // The roll uses the icon's current height: an icon above the center turns from 90 to 180
        // degrees and one below from 270 to 360, at 90 degrees per second. Example: y 2.4 ends at
        // y 0 and z 2.4, with scale 1.65.
        float radius = icon.localPosition.y;
        float startR = radius > 0.0f ? 90 : 270, endR = radius > 0.0f ? 180 : 360;
        float roll = startR;
        radius = Mathf.Abs(radius);
        float timer = 0.0f;
        while (roll < endR) {
            roll = timer / 1.0f * 90 + startR;
            if (roll >= endR)
                roll = endR;
            moveToPosition(roll, radius, Vector3.right);
            timer += Time.deltaTime;
            yield return null;
        }
        startBlink();
        yield return new WaitForSeconds(0.1f);
        float speed = 0.0f;
        timer = 0.0f;
        // Negating the angle keeps its cosine, so x continues from the ring position when the
        // motion switches to the horizontal plane.
        angle *= -1;
        radius = defaultRadius;
        while (timer < 4.5f) {
            angle += speed * Time.deltaTime;
            moveToPosition(angle, radius, Vector3.up);
            // Angular speed grows by 630 degrees per second every second, while the radius shrinks
            // by 0.6 per second.
            speed += 630.0f * Time.deltaTime;
            radius -= 0.6f * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        stopBlink();
    }

    private void moveToPosition(float angle, float radius, Vector3 axis) {
        angle *= Mathf.PI / 180;

        Vector3 newPos = icon.localPosition;

        // axis is expected to be forward, right or up; the forward case leaves z unchanged.
        if (axis.z == 1.0f) {
            newPos.x = Mathf.Cos(angle) * radius;
            newPos.y = Mathf.Sin(angle) * radius;
        } else if (axis.x == 1.0f) {
            newPos.y = Mathf.Sin(angle) * radius;
            newPos.z = -Mathf.Cos(angle) * radius;
        } else {
            newPos.x = Mathf.Cos(angle) * radius;
            newPos.z = -Mathf.Sin(angle) * radius;
        }

        // Depth sets the scale, then z is flattened to 0.2 for positive depth and to 0 otherwise.
        if (newPos.z != 0.0f) {
            scaleZ(newPos.z);
            if (newPos.z > 0.001f) {
                newPos.z = 0.2f;
            } else {
                newPos.z = 0.0f;
            }
        }

        icon.localPosition = newPos;
    }

    private void scaleZ(float z) {
        // Scale is 2 at depth 0, 1.65 at +2.4 and 2.35 at −2.4.
        float scale = z / defaultRadius * -0.35f + 2.0f;
        icon.localScale = new Vector3(scale, scale, 1.0f);
    }

    private void startBlink() {
        blinker.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        blinker.enabled = true;
        StartCoroutine("blinkAnim");
    }

    private IEnumerator blinkAnim() {
        float timer = 0.0f;
        while (true) {
            // Alpha starts at 0 and swings between 0 and 1 about every 0.21 s, until stopBlink
            // halts the coroutine by name.
            float alpha = Mathf.Sin(timer * 30 - Mathf.PI / 2) * 0.5f + 0.5f;
            blinker.color = new Color(1.0f, 1.0f, 1.0f, alpha);
            timer += Time.deltaTime;
            yield return null;
        }
    }

    private void stopBlink() {
        StopCoroutine("blinkAnim");
        blinker.enabled = false;
    }
}
