/*
 * Provides a text-entry dialog with confirm and cancel buttons. initialize looks up its child
 * parts by name, wires both buttons, sets their localized labels, and hides the dialog. show fills
 * the input box, its limit and keyboard type, remembers the default text, and resets result.
 * Confirm stores the typed content with result 1, while cancel restores the default text with
 * result 0, and both hide the dialog. While visible, Update keeps the dialog at the camera and
 * refreshes the length counter.
 */
using UnityEngine;

public class InputDialog : UIDialog
{
    public TextMeshEx label;
    public UILabel lengthLabel;
    public UIInputBox inputBox;
    public UIButton yesBtn;
    public UIButton noBtn;

    /// <summary>
    /// The text passed to show is kept so that cancelling hands it back as content.
    /// </summary>
    private string defaultText = string.Empty;
    /// <summary>
    /// The value is -1 while unanswered, 1 after confirm, and 0 after cancel.
    /// </summary>
    public int result = -1;
    public string content = string.Empty;

    public override void initialize()
    {
        DatabaseManager dbManager = GameObject.Find("Database").GetComponent<DatabaseManager>();

        label = transform.Find("Label").GetComponent<TextMeshEx>();
        lengthLabel = transform.Find("Length").GetComponent<UILabel>();
        inputBox = transform.Find("InputBox").GetComponent<UIInputBox>();

        yesBtn = transform.Find("YesButton").GetComponent<UIButton>();
        yesBtn.GetComponent<UIEventListener>().OnTapDelegateList += yes;
        yesBtn.GetComponent<UIEventListener>().OnPressEndDelegateList += yes;

        noBtn = transform.Find("NoButton").GetComponent<UIButton>();
        noBtn.GetComponent<UIEventListener>().OnTapDelegateList += no;
        noBtn.GetComponent<UIEventListener>().OnPressEndDelegateList += no;

        yesBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "confirm"));
        noBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "cancel"));

        hide();
    }

    void Update()
    {
        if (!isHiding())
        {
            trackCamera();

            // The counter counts in units of two bytes, rounding up. For example, 7 bytes of
            // content with maxLength 20 reads "4/10".
            if (inputBox.maxLength > 0)
                lengthLabel.text = Mathf.CeilToInt(UIInputBox.getByteLength(inputBox.content) / 2.0f).ToString() + "/" + Mathf.CeilToInt(inputBox.maxLength/2.0f).ToString();
            else lengthLabel.hide();
        }
    }

    void trackCamera()
    {
        Vector3 pos = Camera.main.transform.position;
        pos.z += 1.0f;
        transform.position = pos;
    }

    /// <summary>
    /// A maxLength of zero or less hides the length counter.
    /// </summary>
    public void show(string desc, string defaultText, TouchScreenKeyboardType keyBoardType, int maxLength=-1)
    {
        trackCamera();

        label.setText(desc);

        // The content must be set before the counter below is computed, since the counter reads
        // inputBox.content.
        inputBox.content = defaultText;
        inputBox.maxLength = maxLength;
        inputBox.keyBoardType = keyBoardType;

        this.defaultText = defaultText;

        result = -1;

        if (maxLength > 0)
        {
            lengthLabel.text = Mathf.CeilToInt(UIInputBox.getByteLength(inputBox.content) / 2.0f).ToString() + "/" + Mathf.CeilToInt(inputBox.maxLength / 2.0f).ToString();
            lengthLabel.show();
        }
        else
            lengthLabel.hide();

        show();
    }

    public override void show()
    {
        label.renderer.enabled = true;

        base.show();
    }

    public override void hide()
    {
        label.renderer.enabled = false;
        // The length label is hidden explicitly because it is toggled separately from the base
        // dialog.
        lengthLabel.hide();

        base.hide();
    }

    public void yes(GameObject go)
    {
        result = 1;
        // Copies the input box text at the moment of confirmation.
        content = inputBox.content;
        hide();
    }

    public void no(GameObject go)
    {
        result = 0;
        content = defaultText;
        hide();
    }

}
