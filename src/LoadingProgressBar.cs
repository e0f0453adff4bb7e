/*
 * Wraps a HealthBar as a progress bar with a text label; setProgress jumps the bar to start at
 * once, then passes end to setHP.
 */
using UnityEngine;

public class LoadingProgressBar : UIIcon
{
  public HealthBar progressBar;
  public TextMeshEx label;

  void Start()
  {
    progressBar.initialize(0f);
  }

  public void setProgress(float start, float end)
  {
    progressBar.setHPimmed(start);
    progressBar.setHP(end);
  }

  public string text
  {
    set
    {
      label.setText(value);
    }
  }

  public override void show()
  {
    progressBar.show();
    base.show();
  }

  public override void hide()
  {
    progressBar.hide();
    base.hide();
  }

}
