/*
 * One row of a ranking reward list, showing a trophy, a standing limit, a point threshold, an
 * optional blessing icon and the gift items. initialize finds the child renderers and labels by
 * name and sets the localized headings, and it must run before setData. setData chooses the
 * background and trophy from the place and fills the item slots from the reward's gifts. hide and
 * setCutoff pass through to every item display before the base behavior runs.
 */
using UnityEngine;
using System;

public class RankingRewardDisplay : UIIcon
{
    SpriteRenderer background;
    SpriteRenderer trophyIcon;
    UILabel standingsLabel;
    UILabel rankingLabel;
    public ItemDisplay[] itemDisplays;
    SpriteRenderer blessingIcon;

    /// <summary>
    /// selfBG marks the row where the player currently stands, and normalBG is used for every other
    /// row.
    /// </summary>
    public Sprite selfBG;
    public Sprite normalBG;

    public Sprite firstPlace;
    public Sprite secondPlace;
    public Sprite thridPlace;
    public Sprite otherPlace;

    public Sprite[] blessingIcons;

    public void initialize()
    {
        DatabaseManager dbManager = DatabaseManager.getRuntime();

        background = GetComponent<SpriteRenderer>();
        trophyIcon = transform.Find("TrophyIcon").GetComponent<SpriteRenderer>();
        standingsLabel = transform.Find("Standings").GetComponent<UILabel>();
        rankingLabel = transform.Find("RankPoint").GetComponent<UILabel>();
        for (int i = 0; i < itemDisplays.Length; i++)
        {
            itemDisplays[i].initialize(true, false);
        }

        blessingIcon = transform.Find("BlessingIcon").GetComponent<SpriteRenderer>();

        transform.Find("Condition").GetComponent<TextMeshEx>().setText(dbManager.localeString(new object[3] { "dialogs", "ranking", "condition" }));
        transform.Find("Reward").GetComponent<TextMeshEx>().setText(dbManager.localeString(new object[3] { "dialogs", "ranking", "reward" }));
    }

    public void setData(RankRewardInfoObject data, int countryID, int place, bool isCurrentPlace)
    {
        if (isCurrentPlace)
            background.sprite = selfBG;
        else
            background.sprite = normalBG;
        if (place == 1)
            trophyIcon.sprite = firstPlace;
        else if (place == 2)
            trophyIcon.sprite = secondPlace;
        else if (place == 3)
            trophyIcon.sprite = thridPlace;
        else
            trophyIcon.sprite = otherPlace;
        // A standings value of zero or less is shown as "--".
        standingsLabel.text = data.standings > 0? data.standings.ToString() : "--";
        rankingLabel.text = data.rankingPoint.ToString();
        int startIndex = 0;
        // Places 1 to 3 take a blessing icon from three per country, e.g. countryID 2 and place 3
        // give index 2*3+3-1=8; slot 0 is then hidden and the gifts start at slot 1.
        if (place <= 3)
        {
            blessingIcon.sprite = blessingIcons[countryID * 3 + place - 1];
            itemDisplays[0].hide();
            startIndex = 1;
        }
        else
        {
            blessingIcon.sprite = null;
        }
        // Gift j goes into slot startIndex+j, slots without a gift are hidden, and gifts beyond
        // the last slot are not shown. For example, with 4 slots, place 2 and 2 gifts, slot 0 is
        // hidden, slots 1 and 2 are filled and slot 3 is hidden.
        for (int i = startIndex; i < itemDisplays.Length; i++)
        {
            if (i - startIndex < data.gifts.Count)
            {
                itemDisplays[i].setItem(data.gifts[i - startIndex]);
                itemDisplays[i].show();
            }
            else
                itemDisplays[i].hide();
        }
    }

    public override void hide()
    {
        for (int i = 0; i < itemDisplays.Length; i++)
        {
            itemDisplays[i].hide();
        }
        base.hide();
    }

    /// <summary>
    /// The item displays get the same cutoff as the row, so they are clipped to the same area.
    /// </summary>
    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
    {
        for (int i = 0; i < itemDisplays.Length; i++)
        {
            itemDisplays[i].setCutoff(_cutoff, _cutoffArea);
        }
        base.setCutoff(_cutoff, _cutoffArea);
    }
}
