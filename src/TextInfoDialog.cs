/*
 * Scrollable text dialog: open sets the text, sizes the scroll content to fit and shows it,
 * optionally with a bounce and sound; a tap or press-end on the close button hides it.
 */
using UnityEngine;

public class TextInfoDialog : UIDialog
{
  public TextMeshEx textField;
  public UIEventListener closeBtn;
  public UIScrollField scrollField;

  public override void initialize()
  {
    closeBtn.OnTapDelegateList += close;
    closeBtn.OnPressEndDelegateList += close;

    this.hide();
  }

  public void open(bool animated, string message)
  {
    textField.setText(message);
    // Text height plus 0.2, never less than the field's own height.
    scrollField.scrollContent.height = Mathf.Max(textField.GetComponent<Renderer>().bounds.size.y + 0.2f, scrollField.height);
    show();

    if (animated)
    {
      gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
      SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
    }
  }

  void close(GameObject obj)
  {
    close();
  }
  public void close()
  {
    hide();
  }
}
