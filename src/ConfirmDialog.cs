/*
 * Shows a one-button dialog that follows the camera. show sets the message and button label,
 * resets result, and displays the dialog. Tapping or releasing OK sets result to 0 and hides it.
 */
using UnityEngine;

public class ConfirmDialog : UIDialog
{
    public TextMeshEx label;
    public UIButton okBtn;

    /// <summary>
    /// The value is -1 while unanswered, and becomes 0 once OK is pressed.
    /// </summary>
    public int result = -1;

    public override void initialize()
    {
        okBtn.GetComponent<UIEventListener>().OnTapDelegateList += ok;
        okBtn.GetComponent<UIEventListener>().OnPressEndDelegateList += ok;

        hide();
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
        pos.z += 1.0f;
        transform.position = pos;
    }

    public void show(string text, string btnText)
    {
        trackCamera();

        label.setText(text);

        okBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(btnText);

        result = -1;

        show();
    }

    public override void show()
    {
        // The label renderer is switched on and off here alongside the base show and hide, so the
        // text appears and disappears with the dialog.
        label.renderer.enabled = true;

        base.show();
    }

    public override void hide()
    {
        label.renderer.enabled = false;

        base.hide();
    }


    public void ok(GameObject go)
    {
        result = 0;
        hide();
    }
}
