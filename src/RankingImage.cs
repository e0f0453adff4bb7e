/*
 * Shows a rank badge for rankingLevel. Ranks 1 to 3 each get a dedicated icon; 4 to 50 get a level
 * icon with a number, 51 to 100 a second icon with a number, and anything above 100 only a second
 * number label. setRankLevel only stores the value; the badge changes when setImageShow runs,
 * which show calls after base.show. initialize must run first to cache the seven child elements.
 */
using UnityEngine;

public class RankingImage : UIIcon
{
    UIIcon iconNo1;
    UIIcon iconNo2;
    UIIcon iconNo3;
    UIIcon iconLevel1;
    UIIcon iconLevel2;
    UILabel levelLabel;
    UILabel levelLabel2;

    /// <summary>
    /// Values below 1 hide every badge element.
    /// </summary>
    public int rankingLevel;

    public void initialize()
    {
        iconNo1 = transform.Find("IconNO1").GetComponent<UIIcon>();
        iconNo2 = transform.Find("IconNO2").GetComponent<UIIcon>();
        iconNo3 = transform.Find("IconNO3").GetComponent<UIIcon>();
        iconLevel1 = transform.Find("IconLevel1").GetComponent<UIIcon>();
        iconLevel2 = transform.Find("IconLevel2").GetComponent<UIIcon>();
        levelLabel = transform.Find("Level").GetComponent<UILabel>();
        levelLabel2 = transform.Find("Level2").GetComponent<UILabel>();
    }

    public void setRankLevel(int level)
    {
        this.rankingLevel = level;
    }

    /// <summary>
    /// Each branch sets all seven elements, so nothing from a previous level stays visible. For
    /// example, 37 shows iconLevel1 with Level reading 37, while 150 shows only Level2 reading 150.
    /// </summary>
    public void setImageShow()
    {
        if (rankingLevel < 1)
        {
            iconNo1.hide();
            iconNo2.hide();
            iconNo3.hide();
            iconLevel1.hide();
            iconLevel2.hide();
            levelLabel.hide();
            levelLabel2.hide();
        }
        else if (rankingLevel == 1)
        {
            iconNo1.show();
            iconNo2.hide();
            iconNo3.hide();
            iconLevel1.hide();
            iconLevel2.hide();
            levelLabel.hide();
            levelLabel2.hide();
        }
        else if (rankingLevel == 2)
        {
            iconNo1.hide();
            iconNo2.show();
            iconNo3.hide();
            iconLevel1.hide();
            iconLevel2.hide();
            levelLabel.hide();
            levelLabel2.hide();
        }
        else if (rankingLevel == 3)
        {
            iconNo1.hide();
            iconNo2.hide();
            iconNo3.show();
            iconLevel1.hide();
            iconLevel2.hide();
            levelLabel.hide();
            levelLabel2.hide();
        }
        else if (rankingLevel > 3 && rankingLevel <= 50)
        {
            iconNo1.hide();
            iconNo2.hide();
            iconNo3.hide();
            iconLevel1.show();
            iconLevel2.hide();
            levelLabel.show();
            levelLabel2.hide();
            levelLabel.text = rankingLevel.ToString();
        }
        else if (rankingLevel > 50 && rankingLevel <= 100)
        {
            iconNo1.hide();
            iconNo2.hide();
            iconNo3.hide();
            iconLevel1.hide();
            iconLevel2.show();
            levelLabel.show();
            levelLabel2.hide();
            levelLabel.text = rankingLevel.ToString();
        }
        else
        {
            iconNo1.hide();
            iconNo2.hide();
            iconNo3.hide();
            iconLevel1.hide();
            iconLevel2.hide();
            levelLabel.hide();
            levelLabel2.show();
            levelLabel2.text = rankingLevel.ToString();
        }
    }

    /// <summary>
    /// Hides every child explicitly as well as the base element.
    /// </summary>
    public override void hide()
    {
        iconNo1.hide();
        iconNo2.hide();
        iconNo3.hide();
        iconLevel1.hide();
        iconLevel2.hide();
        levelLabel.hide();
        levelLabel2.hide();
        base.hide();
    }

    public override void show()
    {
        base.show();
        setImageShow();
    }

    /// <summary>
    /// Forwards the cutoff settings to all seven children, then to this icon.
    /// </summary>
    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
    {
        iconNo1.setCutoff(_cutoff, _cutoffArea);
        iconNo2.setCutoff(_cutoff, _cutoffArea);
        iconNo3.setCutoff(_cutoff, _cutoffArea);
        iconLevel1.setCutoff(_cutoff, _cutoffArea);
        iconLevel2.setCutoff(_cutoff, _cutoffArea);
        levelLabel.setCutoff(_cutoff, _cutoffArea);
        levelLabel2.setCutoff(_cutoff, _cutoffArea);
        base.setCutoff(_cutoff, _cutoffArea);
    }
}
