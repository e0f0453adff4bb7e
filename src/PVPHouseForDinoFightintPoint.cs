using System.Collections.Generic;

/// <summary>
/// The charm and anger points one house gives in a battle: at each HP level (a fraction of its
/// max HP, highest first) it reached, the points of that level. hpPointLevel counts the levels
/// already passed.
/// </summary>
public class PVPHouseForDinoFightintPoint
{
    public int hpPointLevel = 0;

    List<float> hpLevelList = new List<float>();
    List<int> charmPointNumberList = new List<int>();
    List<int> angerPointNumberList = new List<int>();
    List<int> totalCharmPointNumberList = new List<int>();
    List<int> totalAngerPointNumberList = new List<int>();

    public void setHpLevelList(List<float> list)
    {
        hpLevelList = list;
    }

    public void setCharmPointNumberList(List<int> list)
    {
        charmPointNumberList = list;
    }

    public void setAngerPointNumberList(List<int> list)
    {
        angerPointNumberList = list;
    }

    /// <summary>
    /// Running totals: entry i is the sum of the charm points of levels 0 to i.
    /// </summary>
    public void setTotalCharmPointNumberList(List<int> list)
    {
        totalCharmPointNumberList = list;
    }

    public void setTotalAngerPointNumberList(List<int> list)
    {
        totalAngerPointNumberList = list;
    }

    public int getMaxLevelCount
    {
        get { return hpLevelList.Count; }
    }

    /// <summary>
    /// The HP fraction at or below which the next level gives its points.
    /// </summary>
    public float getLevelHp
    {
        get { return hpPointLevel < hpLevelList.Count ? hpLevelList[hpPointLevel] : float.MinValue; }
    }

    public int getLevelCharmPointNumber
    {
        get { return hpPointLevel < charmPointNumberList.Count ? charmPointNumberList[hpPointLevel] : 0; }
    }

    public int getLevelAngerPointNumber
    {
        get { return hpPointLevel < angerPointNumberList.Count ? angerPointNumberList[hpPointLevel] : 0; }
    }

    /// <summary>
    /// Charm points given so far, over the levels passed.
    /// </summary>
    public int getLevelTotalCharmPointNumber
    {
        get { return passedTotal(totalCharmPointNumberList); }
    }

    public int getLevelTotalAngerPointNumber
    {
        get { return passedTotal(totalAngerPointNumberList); }
    }

    int passedTotal(List<int> totals)
    {
        int passed = System.Math.Min(hpPointLevel, totals.Count);
        return passed > 0 ? totals[passed - 1] : 0;
    }
}
