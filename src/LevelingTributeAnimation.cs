/*
 * Animates one tribute icon that pops in on a circle of radius 2.4 around its parent, orbits, then
 * spirals inward while shrinking before destroying itself. initialize must run first to find the
 * icon and spark children and load the hit effect. begin then sets the skin, start angle and orbit
 * index, and starts the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelingTributeAnimation : MonoBehaviour
{
    private const float defaultRadius = 2.4f;

    private Transform icon;
    private SkeletonAnimation spark;

    private Transform effectPrefab;

    private float angle;
    private int n;

    public void initialize()
    {
        icon = transform.Find("Icon");
        spark = transform.Find("Spark").GetComponent<SkeletonAnimation>();
        spark.GetComponent<Renderer>().enabled = false;
        effectPrefab = Resources.Load<Transform>("Animations/DinoLeveling/hitEffect3Base");
    }

    public void begin(int dinoSkin, float startAngle, int n)
    {
        // The skin number is zero-padded to five digits, so skin 42 loads "DinoPick_No00042".
        icon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + dinoSkin.ToString("00000"));
        angle = startAngle;
        this.n = n;
        StartCoroutine("update");
    }

    private IEnumerator update()
    {
        icon.localScale = new Vector3(0.1f, 0.1f, 1);
        moveToPosition(angle, defaultRadius);
        Instantiate(effectPrefab, icon.transform.position, Quaternion.identity);
        // Moves to its current local position with target scale one, so the icon grows from 0.1 in
        // place.
        StartCoroutine(AnimationManager.smoothMove(icon, icon.transform.localPosition
            , Vector3.one, 0.9f, 0.8f));

        yield return new WaitForSeconds(0.15f);


        spark.GetComponent<Renderer>().enabled = true;
        spark.state.SetAnimation(0, "growitem_appear", false);

        yield return new WaitForSeconds(0.74f);

        float radius = defaultRadius;
        radius = Mathf.Abs(radius);
        //Orbit on screen
        float timer = n * 0.8f;
        while (timer >= 0) {
            angle += Time.deltaTime * 175;
            moveToPosition(angle, radius);
            timer -= Time.deltaTime;
            yield return null;
        }

        //Into target dino
        timer = 0.75f;
        float s = 1;
        while (timer >= 0) {
            angle += Time.deltaTime * 175;
            radius -= Time.deltaTime * 3;
            s -= Time.deltaTime * 0.5f;
            moveToPosition(angle, radius);
            icon.localScale = new Vector3(s, s, 1);
            timer -= Time.deltaTime;
            yield return null;
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Converts degrees to radians and places the icon on the circle in local space. The spark
    /// follows at a z 0.05 lower.
    /// </summary>
    private void moveToPosition(float angle, float radius)
    {
        angle = angle * Mathf.PI / 180f;
        Vector3 pos = icon.localPosition;
        pos.x = Mathf.Cos(angle) * radius;
        pos.y = Mathf.Sin(angle) * radius;
        icon.localPosition = pos;
        spark.transform.localPosition = pos + Vector3.back * 0.05f;
    }
}
