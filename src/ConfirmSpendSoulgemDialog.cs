/*
 * Shows a confirmation dialog for spending soulgems that stays in front of the main camera.
 * initialize localizes and wires the two buttons, then hides the dialog. The open coroutine fills
 * in the text, cost and optional hint, then shows the dialog with a bounce and a sound. It then
 * polls each frame until yes or no sets result, passes that value (1 confirm, 0 cancel) to the
 * caller's callback, and hides the dialog. While the dialog is visible, Update keeps it in front
 * of the camera.
 */
using UnityEngine;
using System.Collections;

public class ConfirmSpendSoulgemDialog : UIDialog
{

    public TextMeshEx label;
    public UILabel cost;
    public UIButton yesBtn;
    public UIButton noBtn;

    public UIIcon hintBoard;
    public TextMeshEx hintLabel;
    bool isShowingHint;

    /// <summary>
    /// Sentinel -1 means no answer yet; open resets it before showing and waits for yes or no to
    /// change it.
    /// </summary>
    public int result = -1;

    public override void initialize()
    {
        DatabaseManager dbManager = DatabaseManager.getRuntime();

        yesBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "confirm"));
        noBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "cancel"));

        // Tap and press-end both route to yes; either one only sets result, and the open loop sees
        // the answer on its next frame.
        yesBtn.GetComponent<UIEventListener>().OnTapDelegateList += yes;
        yesBtn.GetComponent<UIEventListener>().OnPressEndDelegateList += yes;

        noBtn.GetComponent<UIEventListener>().OnTapDelegateList += no;
        noBtn.GetComponent<UIEventListener>().OnPressEndDelegateList += no;

        hide();
    }

    void Update()
    {
        if (isHiding())
            return;

        trackCamera();
    }

    void trackCamera()
    {
        Vector3 l_trackPos = Camera.main.transform.position;

        // With a hint showing, the dialog sits 0.42 units above the camera; the z offset of 1
        // keeps it just in front of the camera.
        if (isShowingHint)
            l_trackPos.y += 0.42f;

        l_trackPos.z += 1;
        transform.position = l_trackPos;
    }

    public IEnumerator open(string text, int soulgemCost, string hint, System.Action<int> res)
    {
        isShowingHint = string.IsNullOrEmpty(hint) ? false : true;
        trackCamera();

        // text is a format string whose {0} receives the cost, e.g. a cost of 5 turns "Spend {0}?"
        // into "Spend 5?".
        label.setText(string.Format(text, soulgemCost));
        cost.text = soulgemCost.ToString();

        if (isShowingHint)
        {
            hintBoard.show();
            hintLabel.setText(hint);
        }

        result = -1;
        show();
        gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
        SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);

        while(true)
        {
            if(result != -1)
                break;

            yield return null;
        }

        res(result);
        hide();
    }

    public void yes(GameObject go)
    {
        result = 1;
    }

    public void no(GameObject go)
    {
        result = 0;
    }

    public override void hide()
    {
        hintBoard.hide();
        base.hide();
    }
}
