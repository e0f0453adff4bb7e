/*
 * Shows a newly created villager over a highlight-reel backdrop until the player touches the
 * screen. play lazily builds one anchor tree and then reuses it: a background, a full-screen touch
 * catcher, the villager and its status bubble. It fills the tree with the given People, scales the
 * info in with an ease-back tween and waits while the anchor stays active. A tap or a press end
 * calls stop, which ends the backdrop, deactivates the anchor and cancels its actions, letting
 * play finish. initialize must run first so dbManager is set.
 */
using UnityEngine;
using System.Collections;

public class PeopleCreateAnimation : MonoBehaviour
{
    private DatabaseManager dbManager;

    private GachaponBackground highlightReelBG;
    private Villager villager;
    private StatusBubble statusBubble;

    private GameObject animeAnchor;
    private GameObject infoAnchor;

    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
    }

    /// <summary>
    /// Children go with the anchor; Unity's null comparison then reports the destroyed cached
    /// objects as null, so a later play builds a fresh tree.
    /// </summary>
    public void destroy()
    {
        if (animeAnchor != null)
        {
            Destroy(animeAnchor);
        }
    }

    public IEnumerator play(People people, Vector3 origin)
    {
        if (animeAnchor == null)
        {
            animeAnchor = new GameObject("PeopleCreateAnimationAnchor");
            animeAnchor.transform.localEulerAngles = Vector3.zero;
            animeAnchor.transform.localScale = Vector3.one;
        }
        animeAnchor.SetActive(true);
        // The anchor is reused, so it is moved to the new origin on every call.
        animeAnchor.transform.position = origin;

        if (highlightReelBG == null)
        {
            highlightReelBG = (Instantiate(Resources.Load<Transform>("Animations/Gachapon/HighlightReelBackground")) as Transform).GetComponent<GachaponBackground>();
            highlightReelBG.transform.SetParent(animeAnchor.transform);
            highlightReelBG.transform.localEulerAngles = Vector3.zero;
            highlightReelBG.transform.localPosition = Vector3.zero;
            highlightReelBG.transform.localScale = Vector3.one;
        }
        highlightReelBG.begin();

        if (infoAnchor == null)
        {
            infoAnchor = new GameObject("Anchor");
            infoAnchor.transform.SetParent(animeAnchor.transform);
            infoAnchor.transform.localEulerAngles = Vector3.zero;
            // Sits 0.01 lower in z than the backdrop's god light.
            infoAnchor.transform.localPosition = new Vector3(0, 0, highlightReelBG.godlight.transform.localPosition.z - 0.01f);
            infoAnchor.transform.localScale = Vector3.one;

            BoxCollider2D box = infoAnchor.AddComponent<BoxCollider2D>();
            box.isTrigger = true;

            UIEventListener uie = infoAnchor.AddComponent<UIEventListener>();
            uie.OnTapDelegateList += onScreenTouch;
            uie.OnPressEndDelegateList += onScreenTouch;
            // The trigger box is sized to the screen, so a tap anywhere reaches onScreenTouch and
            // stops the display.
            UIEventListener.setToFullScreen(box);
        }

        if (villager == null)
        {
            villager = (Instantiate(Resources.Load<GameObject>("People/People")) as GameObject).GetComponent<Villager>();
            villager.transform.SetParent(infoAnchor.transform);
            villager.transform.localEulerAngles = Vector3.zero;
            villager.transform.localPosition = new Vector3(0, -1.85f, 0);
            villager.transform.localScale = Vector3.one;
        }
        villager.initialize(people, dbManager.tribeInfo.country, false);
        villager.sAnim.state.SetAnimation(0, "idle_village", true);

        if (statusBubble == null)
        {
            GameObject statusBubbleWindow = Instantiate(Resources.Load<GameObject>("UI/DialogBubbles/StatusBubble")) as GameObject;
            statusBubble = statusBubbleWindow.GetComponentInChildren<StatusBubble>();

            statusBubble.transform.SetParent(infoAnchor.transform);
            statusBubble.transform.localEulerAngles = Vector3.zero;
            statusBubble.transform.localPosition = new Vector3(0, 1f, -0.01f);
            statusBubble.transform.localScale = Vector3.one;

            UIEventListener uie = statusBubble.gameObject.AddComponent<UIEventListener>();
            uie.OnTapDelegateList += (GameObject o) => { return; };
            uie.OnPressEndDelegateList += (GameObject o) => { return; };
        }
        statusBubble.initialize(villager, true);
        statusBubble.compareBtn.hide();

        // Starts at zero scale so the ease-back tween grows it to full size over 0.8 s.
        infoAnchor.transform.localScale = new Vector3(0, 0, 1);
        SFXspeaker.play(animeAnchor, "dinofirstget");

        yield return StartCoroutine(CocosAction.RunCoroutineAction(animeAnchor, CCEaseBackOut.Create((CCActionInterval)CCScaleTo.Create(infoAnchor, 0.8f, Vector3.one))));

        // Waits until stop deactivates the anchor, so a caller yielding on play resumes only after
        // the touch.
        while (animeAnchor.activeSelf)
        {
            yield return null;
        }
    }

    private void stop()
    {
        // Before the first play there is no anchor and nothing to stop.
        if (animeAnchor == null)
        {
            return;
        }

        highlightReelBG.end();
        animeAnchor.SetActive(false);
        CocosAction.StopAllActions(animeAnchor);
    }

    void Update()
    {
        if (animeAnchor != null && animeAnchor.activeSelf && villager != null)
        {
            // The villager's skeleton is advanced by hand, and only while it is on screen.
            villager.sAnim.Update(Time.deltaTime);
        }
    }

    private void onScreenTouch(GameObject go)
    {
        stop();
    }
}
