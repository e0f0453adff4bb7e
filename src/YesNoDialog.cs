/*
 * Two-button dialog that stores the pressed button in result as a SystemDialogButtonID and hides;
 * SystemDialog.yesNoDialog polls that field. While shown it follows the main camera every frame.
 */
using UnityEngine;

public class YesNoDialog : UIDialog
{
  TextMeshEx label;
  UIButton yesBtn;
  UIButton noBtn;

  /// <summary>
  /// -1 means no answer yet; show(text, ...) resets it before each use.
  /// </summary>
  public int result = -1;

  public override void initialize()
  {
    label = transform.Find("Label").GetComponent<TextMeshEx>();
    yesBtn = transform.Find("YesButton").GetComponent<UIButton>();
    // Both tap and press-end count as an answer.
    yesBtn.GetComponent<UIEventListener>().OnTapDelegateList += yes;
    yesBtn.GetComponent<UIEventListener>().OnPressEndDelegateList += yes;
    noBtn = transform.Find("NoButton").GetComponent<UIButton>();
    noBtn.GetComponent<UIEventListener>().OnTapDelegateList += no;
    noBtn.GetComponent<UIEventListener>().OnPressEndDelegateList += no;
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
    // Sits one unit beyond the camera's z, so the dialog keeps a fixed offset from the camera.
    ++pos.z;
    transform.position = pos;
  }
  public void show(string text, string yesBtnText, string noBtnText)
  {
    trackCamera();
    label.setText(text);
    yesBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(yesBtnText);
    noBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(noBtnText);
    result = -1;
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
    base.hide();
  }

  public void yes(GameObject go)
  {
    result = SystemDialog.SystemDialogButtonID.YES;
    hide();
  }

  public void no(GameObject go)
  {
    result = SystemDialog.SystemDialogButtonID.NO;
    hide();
  }
}
