/*
 * Shows a dialog that follows the camera and announces something. The show coroutine sets the
 * message and button text, bounces the dialog, moves and spins the glow, then spawns confetti at
 * one anchor at a time. It finishes only once the OK button is tapped or released. A caller that
 * yields on show resumes after that button press.
 */
using UnityEngine;
using System.Collections;

public class AnnounceDialog : UIDialog
{
    public TextMeshEx label;
    public UIButton okBtn;
    public Transform glow;
    public Transform[] confettiAnchors;
    public Transform confettiPrefab;

    /// <summary>
    /// The button handlers set in initialize turn this trigger on. It is reset right before the
    /// wait loop in show, so the wait depends on presses that come after the intro animation.
    /// </summary>
    private CoroutineUtility.Trigger ok = new CoroutineUtility.Trigger();

    public override void initialize()
    {
        var uie = okBtn.GetComponent<UIEventListener>();
        uie.OnTapDelegateList += ok.turnOn;
        uie.OnPressEndDelegateList += ok.turnOn;
    }

    void Update()
    {
        if (!isHiding())
        {
            trackCamera();
        }
    }

    void trackCamera()
    {
        Vector3 pos = Camera.main.transform.position;
        // Keeps the dialog one unit further along z than the camera position, refreshed every
        // frame while shown.
        pos.z += 1.0f;
        transform.position = pos;
    }

    public IEnumerator show(string text, string btnText)
    {
        trackCamera();

        label.setText(text);

        okBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(btnText);

        gameObject.AddComponent<BouncyEffect>().begin(.4f, 1.5f, 1.5f, .05f, -.1f);

        yield return new WaitForSeconds(.1f);

        StartCoroutine(AnimationManager.smoothMove(glow, glow.localPosition, Vector3.one, .6f, .8f));

        glow.gameObject.AddComponent<SpinEffect>().begin(-1, -75);

        yield return new WaitForSeconds(.6f);

        // Each confetti instance is parented to its anchor so it moves with it. The 0.3 second
        // wait staggers the spawns one anchor at a time.
        for (int i = 0; i < confettiAnchors.Length; ++i)
        {
            Transform confetti = Instantiate(confettiPrefab, confettiAnchors[i].position, Quaternion.identity) as Transform;
            confetti.parent = confettiAnchors[i];

            yield return new WaitForSeconds(.3f);
        }

        ok.reset();
        while (true)
        {
            if (ok.isOn()) break;
            yield return null;
        }
    }
}
