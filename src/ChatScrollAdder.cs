/*
 * Holds a scrolling chat text block whose content height follows the rendered text, never less
 * than the field height. New text that arrives while the view is at the bottom scrolls it to the
 * new bottom. If the view was scrolled up, the position is left unchanged.
 */
using UnityEngine;

public class ChatScrollAdder : UIScrollFieldAdder
{
    TextMeshEx text;
    public override void initializingAdder()
    {
        base.initializingAdder();
        text = content.transform.Find("Text").GetComponent<TextMeshEx>();
    }

    public void setText(string t)
    {
        // Unchanged text returns early, so the layout and scroll position are not touched.
        if (text.text == t)
        {
            return;
        }

        text.setText(t);

        // Captured before the height changes, because the bottom test depends on the content
        // height.
        bool prevIsBottom = isBottom;

        float height = text.renderer.bounds.size.y;

        content.width = scrollField.width;

        if (height > scrollField.height)
        {
            content.height = height;
        }
        else
        {
            content.height = scrollField.height;
        }

        //yIRC load new info, if not at the newest position, scrollField do not jump to newest.
        isBottom = prevIsBottom;
    }

    public bool isBottom
    {
        get
        {
            // Content that fits counts as bottom; otherwise bottom means y offset ≥ content minus
            // field height, e.g. content 500 and field 200 needs y ≥ 300.
            return content.height <= scrollField.height ||
                content.transform.localPosition.y >= content.height - scrollField.height;
        }
        set
        {
            // Setting false does nothing, which is how `setText` leaves a scrolled-up view alone.
            if (value)
            {
                if (content.height > scrollField.height)
                {
                    content.transform.localPosition = new Vector3(0,
                        content.height - scrollField.height, -0.1f);
                }
                else
                {
                    content.transform.localPosition = new Vector3(0, 0, -0.1f);
                }
            }
        }
    }
}
