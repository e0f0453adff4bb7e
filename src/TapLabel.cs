/*
 * Blinks the label while shown, switching it every blinkPeriod seconds.
 */
using UnityEngine;

public class TapLabel : UIIcon
{
    public UILabel label;
    public float blinkPeriod;

    private float timer;
    private bool blinkOn;

    void Update()
    {
        if (isHiding())
        {
            return;
        }

        timer -= Time.deltaTime;

        if (timer < 0)
        {
            if (blinkOn)
            {
                label.hide();
            }
            else
            {
                label.show();
            }

            timer = blinkPeriod;
            blinkOn = !blinkOn;
        }
    }

    /// <summary>
    /// Resets only when hidden, so repeated show calls don't restart the cycle. The label starts
    /// visible and hides after the first period.
    /// </summary>
    public override void show()
    {
        if (isHiding())
        {
            blinkOn = true;
            timer = blinkPeriod;
            label.show();

            base.show();
        }
    }

    public override void hide()
    {
        label.hide();

        base.hide();
    }
}
