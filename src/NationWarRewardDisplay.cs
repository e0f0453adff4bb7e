/*
 * Draws one row of the nation-war reward table: a trophy for the place, the standings and
 * ranking-point thresholds, and up to itemDisplays.Length reward items. initialize must run once
 * before setData. The hide and setCutoff calls are also passed on to every item display.
 */
using UnityEngine;

public class NationWarRewardDisplay : UIIcon {
    private SpriteRenderer background;
    private SpriteRenderer trophyIcon;
    private UILabel standingsLabel;
    private UILabel rankingLabel;

    public ItemDisplay[] itemDisplays;

    public Sprite selfBG;
    public Sprite normalBG;
    public Sprite firstPlace;
    public Sprite secondPlace;
    /// <summary>
    /// Used for third place; places 4 and beyond use otherPlace.
    /// </summary>
    public Sprite thridPlace;
    public Sprite otherPlace;

    public void initialize() {
        DatabaseManager dbManager = DatabaseManager.getRuntime();
        background = GetComponent<SpriteRenderer>();
        trophyIcon = transform.Find("TrophyIcon").GetComponent<SpriteRenderer>();
        standingsLabel = transform.Find("Standings").GetComponent<UILabel>();
        rankingLabel = transform.Find("RankPoint").GetComponent<UILabel>();

        for (int i = 0; i < itemDisplays.Length; i++)
            itemDisplays[i].initialize(true, false);

        transform.Find("Condition").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "ranking", "condition"));
        transform.Find("Reward").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "ranking", "reward"));
    }

    /// <summary>
    /// Rows with isCurrentPlace set get selfBG, so the player's own bracket stands out.
    /// </summary>
    public void setData(RankRewardInfoObject data, int place, bool isCurrentPlace) {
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

        // Values of zero or below have no threshold and are shown as "--".
        rankingLabel.text = data.rankingPoint > 0 ? data.rankingPoint.ToString() : "--";
        standingsLabel.text = data.standings > 0 ? data.standings.ToString() : "--";

        // Gifts beyond the number of item slots are not shown. Slots with no matching gift are
        // hidden, so a row with 2 gifts and 4 slots shows two items and hides two.
        for (int i = 0; i < itemDisplays.Length; i++) {
            if (i < data.gifts.Count) {
                itemDisplays[i].setItem(data.gifts[i]);
                itemDisplays[i].show();
            } else
                itemDisplays[i].hide();
        }
    }

    public override void hide() {
        for (int i = 0; i < itemDisplays.Length; i++)
            itemDisplays[i].hide();

        base.hide();
    }

    /// <summary>
    /// Clipping is pushed to the child item displays so they are masked with the row while
    /// scrolling.
    /// </summary>
    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea) {
        for (int i = 0; i < itemDisplays.Length; i++)
            itemDisplays[i].setCutoff(_cutoff, _cutoffArea);
        base.setCutoff(_cutoff, _cutoffArea);
    }
}
