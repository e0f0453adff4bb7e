/*
 * Animates the consumed item's icon. It pops in with a hit effect and a spark, grows, then shrinks
 * away while two gray shadow copies appear, and the object destroys itself about 2.1 s after
 * begin.
 */
using UnityEngine;

using System.Collections;

public class GrowingItemAnimation : MonoBehaviour {
    private Transform icon;
    private SpriteRenderer shadow1;
    private SpriteRenderer shadow2;
    private SkeletonAnimation spark;

    private Transform effectPrefab;

    public void initialize() {
        icon = transform.Find("Icon");
        shadow1 = transform.Find("Icon/Shadow1").GetComponent<SpriteRenderer>();
        shadow2 = transform.Find("Icon/Shadow2").GetComponent<SpriteRenderer>();
        spark = transform.Find("Spark").GetComponent<SkeletonAnimation>();
        spark.GetComponent<Renderer>().enabled = false;

        effectPrefab = Resources.Load<Transform>("Animations/DinoGrowing/hitEffect2Base");
    }

    /// <summary>
    /// The shadows start hidden and are revealed one at a time near the end.
    /// </summary>
    public void begin(Sprite growingItemIcon, Sprite grayedGrowingItemIcon) {
        icon.GetComponent<SpriteRenderer>().sprite = growingItemIcon;
        shadow1.sprite = grayedGrowingItemIcon;
        shadow1.enabled = false;
        shadow2.sprite = grayedGrowingItemIcon;
        shadow2.enabled = false;
        StartCoroutine("update");
    }

    private IEnumerator update() {
        icon.localScale = new Vector3(0.1f, 0.1f, 1.0f);
        Instantiate(effectPrefab, transform.position, Quaternion.identity);

        // The destination equals the current position, so only the scale changes, reaching 2.6 in
        // 0.9 s.
        StartCoroutine(AnimationManager.smoothMove(icon, icon.transform.localPosition, new Vector3(2.6f, 2.6f, 1.0f), 0.90f, 0.8f));
        yield return new WaitForSeconds(0.15f);

        spark.GetComponent<Renderer>().enabled = true;
        spark.state.SetAnimation(0, "growitem_appear", false);
        yield return new WaitForSeconds(0.6f);
        spark.GetComponent<Renderer>().enabled = false;
        yield return new WaitForSeconds(0.45f);

        // An accelRate of 0.01 puts nearly all of the 0.9 s into slowing down, so the shrink
        // starts fast and eases out.
        StartCoroutine(AnimationManager.smoothMove(icon, icon.transform.localPosition, new Vector3(0.1f, 0.1f, 1.0f), 0.9f, 0.01f));
        SFXspeaker.play(gameObject, "dino_lvup_2", 0.5f);

        yield return new WaitForSeconds(0.15f);
        // The shadows are children of the icon, so they shrink with it.
        shadow1.enabled = true;

        yield return new WaitForSeconds(0.15f);
        shadow2.enabled = true;

        yield return new WaitForSeconds(0.6f);
        Destroy(gameObject);
    }
}
