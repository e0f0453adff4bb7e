/*
 * Shows up to five rune icons, each with a description bubble. initialize binds five fixed child
 * slots by name, and show fills them from the given ids. Pressing a filled icon opens its bubble,
 * and Update closes all bubbles on the next release of the primary mouse button, so a bubble stays
 * up only while the press lasts. hide closes the bubbles and turns off the icons and their
 * colliders.
 */
using UnityEngine;

public class RuneDisplay : MonoBehaviour
{
    private DatabaseManager dbManager;
    private bool isHiding = false;
    private bool isShowingBubble = false;
    /// <summary>
    /// Fixed five-slot arrays, paired by index with children Rune0 to Rune4 and RuneInfo0 to
    /// RuneInfo4. Each bubble holds a Desc text.
    /// </summary>
    private SpriteRenderer[] runeIcons = new SpriteRenderer[5];
    private UIIcon[] bubbles = new UIIcon[5];
    private TextMeshEx[] infos = new TextMeshEx[5];

    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();

        for (int i = 0; i < 5; i++)
        {
            runeIcons[i] = transform.Find("Rune" + i.ToString("0")).GetComponent<SpriteRenderer>();
            bubbles[i] = transform.Find("RuneInfo" + i.ToString("0")).GetComponent<UIIcon>();
            infos[i] = bubbles[i].transform.Find("Desc").GetComponent<TextMeshEx>();
        }

        runeIcons[0].GetComponent<UIEventListener>().OnTouchStartDelegateList += showRuneInfo0;
        runeIcons[1].GetComponent<UIEventListener>().OnTouchStartDelegateList += showRuneInfo1;
        runeIcons[2].GetComponent<UIEventListener>().OnTouchStartDelegateList += showRuneInfo2;
        runeIcons[3].GetComponent<UIEventListener>().OnTouchStartDelegateList += showRuneInfo3;
        runeIcons[4].GetComponent<UIEventListener>().OnTouchStartDelegateList += showRuneInfo4;

        hide();
    }

    private void Update()
    {
        // Bubbles are not closed while the whole display is hidden or when no bubble is open.
        if (!isHiding && isShowingBubble)
        {
            if (Input.GetMouseButtonUp(0))
            {
                hideAllInfoBubbles();
            }
        }
    }

    public void show(System.Collections.Generic.List<int> runeIDs)
    {
        System.Collections.Generic.List<int> validItems = new System.Collections.Generic.List<int>();
        foreach (int id in runeIDs)
        {
            if (id > 0)
            {
                validItems.Add(id);
            }
        }

        // Valid ids are packed from slot 0. Ids [3, 0, 7] fill slots 0 and 1, and slots 2 to 4 get
        // a null sprite; valid ids beyond the fifth are ignored.
        for (int i = 0; i < 5; i++)
        {
            if (i < validItems.Count)
            {
                runeIcons[i].sprite = dbManager.getItemIcon(validItems[i]);
                infos[i].setText(dbManager.getItemDesc(validItems[i]));
            }
            else
            {
                // Empty slots keep their old description text, but the null sprite prevents their
                // bubble from opening, so that text is never shown.
                runeIcons[i].sprite = null;
            }
            // Empty slots still have their icon and collider enabled.
            runeIcons[i].enabled = true;
            runeIcons[i].GetComponent<BoxCollider2D>().enabled = true;
        }
        isHiding = false;
    }

    public void hideAllInfoBubbles()
    {
        for (int i = 0; i < 5; i++)
        {
            bubbles[i].hide();
        }
        isShowingBubble = false;
    }

    public void hide()
    {
        hideAllInfoBubbles();
        for (int i = 0; i < 5; i++)
        {
            runeIcons[i].enabled = false;
            runeIcons[i].GetComponent<BoxCollider2D>().enabled = false;
        }
        isHiding = true;
    }

    public void showRuneInfo0(GameObject go)
    {
        // Only a slot that has an icon opens its bubble.
        if (runeIcons[0].sprite != null)
        {
            bubbles[0].show();
            isShowingBubble = true;
        }
    }

    public void showRuneInfo1(GameObject go)
    {
        if (runeIcons[1].sprite != null)
        {
            bubbles[1].show();
            isShowingBubble = true;
        }
    }

    public void showRuneInfo2(GameObject go)
    {
        if (runeIcons[2].sprite != null)
        {
            bubbles[2].show();
            isShowingBubble = true;
        }
    }

    public void showRuneInfo3(GameObject go)
    {
        if (runeIcons[3].sprite != null)
        {
            bubbles[3].show();
            isShowingBubble = true;
        }
    }

    public void showRuneInfo4(GameObject go)
    {
        if (runeIcons[4].sprite != null)
        {
            bubbles[4].show();
            isShowingBubble = true;
        }
    }
}
