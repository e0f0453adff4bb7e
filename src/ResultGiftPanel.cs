using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One reward panel of the battle result: a title and up to items.Length rewards, revealed one by
/// one by itemShow. A black cover can hide the rewards (a reward not yet earned), and an empty
/// black one stands for no reward at all.
/// </summary>
public class ResultGiftPanel : MonoBehaviour
{
    public TextMeshEx title;
    public ItemDisplay[] items = new ItemDisplay[0];
    public Renderer black;
    public Renderer emptyBlack;

    /// <summary>
    /// Seconds between two rewards appearing.
    /// </summary>
    public float itemShowInterval = 0.15f;

    private List<ItemInfoObject> itemInfos = new List<ItemInfoObject>();
    private bool showItems;

    public void initialize()
    {
        foreach (ItemDisplay item in items)
        {
            item.initialize(true, false);
        }
        hide();
    }

    /// <summary>
    /// Keeps the rewards to show. showItems false leaves them covered; showInfo lets a touch open
    /// each reward's info bubble.
    /// </summary>
    public void setItemInfo(List<ItemInfoObject> itemInfoList, bool showItems, bool showInfo)
    {
        itemInfos.Clear();
        if (itemInfoList != null)
        {
            // Empty slots (null entries) are skipped.
            itemInfos.AddRange(itemInfoList.FindAll(x => x != null));
        }
        this.showItems = showItems;

        for (int i = 0; i < items.Length; i++)
        {
            UIEventListener listener = items[i].GetComponent<UIEventListener>();
            if (listener != null) listener.enabled = showInfo;
            if (i < itemInfos.Count)
            {
                items[i].setItem(itemInfos[i]);
            }
            items[i].hide();
        }
        setCover(black, false);
        setCover(emptyBlack, false);
    }

    public void setTitle(string text)
    {
        if (title != null) title.setText(text);
    }

    public void showBlack()
    {
        setCover(black, true);
    }

    public void showEmptyBlack()
    {
        setCover(emptyBlack, true);
    }

    public void show()
    {
        gameObject.SetActive(true);
    }

    public void hide()
    {
        foreach (ItemDisplay item in items)
        {
            item.hide();
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Reveals the rewards one after another; nothing when they stay covered.
    /// </summary>
    public IEnumerator itemShow()
    {
        if (!showItems)
            yield break;

        for (int i = 0; i < items.Length && i < itemInfos.Count; i++)
        {
            items[i].show();
            items[i].gameObject.AddComponent<BouncyEffect>().begin(0.3f, 1.3f, 1.3f, 0.05f, -0.1f);
            yield return new WaitForSeconds(itemShowInterval);
        }
    }

    void setCover(Renderer cover, bool on)
    {
        if (cover != null) cover.enabled = on;
    }
}
