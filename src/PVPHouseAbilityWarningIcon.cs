/*
 * Holds the visibility state of one ability icon: hidden, shown, blinking warning, or shown
 * briefly. iconUpDate advances the timers on each call, and isHide reports isIconClose rather than
 * whether the object is active, so a warning icon in its off phase still counts as visible and
 * keeps its place in the row.
 */
using UnityEngine;

public class PVPHouseAbilityWarningIcon : MonoBehaviour
{
    public enum IconType { IconHide, IconShow, IconWarning, IconShowMoment }

    public SpriteRenderer iconSpriteRenderer;

    private IconType type;

    private bool isIconClose;
    /// <summary>
    /// Calls left before a momentary icon hides; iconShowMoment sets it to 30.
    /// </summary>
    private int showMomentTimer;
    private int warningTimer;

    public void initIcon(Sprite abilityIcon)
    {
        // The renderer is fetched again on every init, replacing whatever was assigned to the
        // field.
        iconSpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        iconSpriteRenderer.sprite = abilityIcon;
    }

    public void iconUpDate()
    {
        // Waits 6 ticks, then toggles visibility and restarts the count, so the icon blinks at a
        // steady interval.
        if (type == IconType.IconWarning)//持续闪烁
        {
            // warningTimer climbs from 0 to 6 over six calls, and the seventh toggles and resets,
            // so each on or off phase lasts seven calls.
            if (warningTimer <= 5)
            {
                warningTimer++;
            }
            else
            {
                if (!gameObject.activeInHierarchy)
                {
                    showIcon();
                }
                else
                {
                    hideIcon();
                }
                warningTimer = 0;
            }
        }

        if (type == IconType.IconShowMoment)//闪一下就好
        {
            showMomentTimer--;
            // From 30, the thirtieth call brings the timer to 0 and hides the icon for good.
            if (showMomentTimer <= 0)
            {
                iconHide();
            }
        }
    }

    private void showIcon()
    {
        gameObject.SetActive(true);
    }

    private void hideIcon()
    {
        gameObject.SetActive(false);
    }

    public void iconShowMoment()
    {
        type = IconType.IconShowMoment;
        showMomentTimer = 30;
        showIcon();
        isIconClose = false;
    }

    public void iconShow()
    {
        type = IconType.IconShow;
        showIcon();
        isIconClose = false;
    }

    public void iconWarning()
    {
        // The guard keeps a blink running in its current phase when the warning is requested
        // again.
        if (type != IconType.IconWarning)
        {
            type = IconType.IconWarning;
            showIcon();
            isIconClose = false;
            warningTimer = 0;
        }
    }

    public void iconHide()
    {
        type = IconType.IconHide;
        hideIcon();
        isIconClose = true;
    }

    public bool isHide()
    {
        return isIconClose;
    }
}
